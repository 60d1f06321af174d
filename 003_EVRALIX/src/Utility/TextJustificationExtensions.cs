using System.Reflection;
using EVRALIX.Enums;

namespace EVRALIX.Utility
{
    public static class TextJustificationExtensions
    {
        /// <summary>
        /// The member's StringValue, the text stored in files; empty for a value with no member.
        /// </summary>
        public static string ToXmlString(this TextJustification val)
        {
            FieldInfo field = val.GetType().GetField(val.ToString());
            return field?.GetCustomAttribute<StringValueAttribute>()?.StringValue ?? string.Empty;
        }
    }
}
