using System;
using System.Reflection;

using EVRALIX.Utility;
using EVRALIX.Enums;
using EVRALIX.Serialization;
using EVRALIX.Project;
using EVRALIX.Project.IDs;
using EVRALIX.Project.Design;

namespace EVRALIX.DataConverters.DependencyMatrix
{
    /// <summary>
    ///  Extension method used to retrieve an XML formatted string and display formatted value for a given SelectionType.
    /// </summary>
    public static class SelectionTypeExtensions
    {
        /// <summary>
        /// Returns the StringValueAttribute text for storage, or an empty string when the value has
        /// no named field or no such attribute.
        /// </summary>
        public static string ToXmlString(this SelectionType val)
        {
            // A value that is not a named member yields a null field, and so an empty string.
            FieldInfo fi = val.GetType().GetField(val.ToString());
            if (null == fi)
            {
                return (string.Empty);
            }
            StringValueAttribute[] attributes = (StringValueAttribute[])fi.GetCustomAttributes(typeof(StringValueAttribute), false);

            if (attributes.Length == 0)
            {
                return ("");
            }
            return attributes[0].StringValue;
        }
        /// <summary>
        /// Returns the DisplayValueAttribute label, with the same empty-string fallback as
        /// ToXmlString.
        /// </summary>
        public static string ToDisplayString(this SelectionType val)
        {
            FieldInfo fi = val.GetType().GetField(val.ToString());
            if (null == fi)
            {
                return (string.Empty);
            }
            DisplayValueAttribute[] attributes = (DisplayValueAttribute[])fi.GetCustomAttributes(typeof(DisplayValueAttribute), false);

            if (attributes.Length == 0)
            {
                return ("");
            }
            return attributes[0].DisplayValue;
        }

    }

    public class SelectionTypeClass
    {
        /// <summary>
        ///  Function is used to determine if a string representation of SelectionType is valid, also returns parsed value if true
        /// </summary>
        public static bool TryParseString(string s, out SelectionType result)
        {
            foreach (SelectionType type in Enum.GetValues(typeof(SelectionType)))
            {
                // Exact, case-sensitive match on the stored text. A null s never matches because
                // Equals is called on the member's string.
                if (type.ToXmlString().Equals(s))
                {
                    result = type;
                    return true;
                }
            }

            // Everything is what callers receive whenever false is returned, so check the return
            // value rather than the out value.
            result = SelectionType.Everything;
            return false;
        }
    }
}
