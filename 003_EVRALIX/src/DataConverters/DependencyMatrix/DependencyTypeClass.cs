/*
 * Maps DependencyType values to and from the strings stored in their StringValueAttribute and
 * DisplayValueAttribute. It does this through reflection on the enum field whose name matches the
 * value.
 */
using System;
using System.Linq;
using System.Reflection;

using EVRALIX.Utility;
using EVRALIX.Enums;
using EVRALIX.Serialization;
using EVRALIX.Project;
using EVRALIX.Project.IDs;
using EVRALIX.Project.Design;

namespace EVRALIX.DataConverters.DependencyMatrix
{
    // Extension to add values from Enum types, defined by Attributes StringValueAttribute and DisplayValueAttribute
    public static class DependencyTypeExtensions
    {
        public static string ToXmlString(this DependencyType val)
        {
            // A value with no named member, such as a cast integer, makes GetField return null, so
            // an empty string comes back. A member that lacks the attribute also gives an empty
            // string.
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
        public static string ToDisplayValue(this DependencyType val)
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

    
    public class DependencyTypeClass
    {
        /// <summary>
        /// The input is compared with each member's XML string using case-sensitive ordinal
        /// equality. With no match, including null input, FailureModes is returned. An empty input
        /// matches the first member without a StringValueAttribute, if there is one.
        /// </summary>
        public static DependencyType ParseString(string val)
        {
            foreach (DependencyType type in Enum.GetValues(typeof(DependencyType)))
            {
                if (type.ToXmlString().Equals(val))
                    return type;
            }
            return DependencyType.FailureModes;
        }
    }
}
