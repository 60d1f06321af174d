using System.Reflection;
using EVRALIX.Enums;

namespace EVRALIX.Project.Media
{
    public static class MimeTypeExtensions
    {
        /// <summary>
        /// The StringValue text stored in files; empty for a value with no named member or no
        /// attribute.
        /// </summary>
        public static string ToXmlString(this MimeType val)
        {
            FieldInfo fieldInfo = val.GetType().GetField(val.ToString());
            if (fieldInfo == null)
                return string.Empty;
            StringValueAttribute[] attributes = (StringValueAttribute[])fieldInfo.GetCustomAttributes(typeof(StringValueAttribute), false);
            return attributes.Length > 0 ? attributes[0].StringValue : string.Empty;
        }
    }
}
