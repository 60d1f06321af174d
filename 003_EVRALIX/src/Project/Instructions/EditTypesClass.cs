/*
 * Converts EditType values to and from XML text using the StringValueAttribute on each member,
 * which it reads by reflection. Parsing tries every member in turn, so both directions rely on the
 * same attribute.
 */
using System;
using System.Reflection;

namespace EVRALIX.Project.Instructions
{
    public static class EditTypeExtensions
    {
        public static string ToXmlString(this EditType val)
        {
            // GetField gives null for a value that is not a single named member, such as a cast
            // out of range.
            FieldInfo fi = val.GetType().GetField(val.ToString());
            if (fi == null)
            {
                return string.Empty;
            }
            Enums.StringValueAttribute[] attributes = (Enums.StringValueAttribute[])fi.GetCustomAttributes(typeof(Enums.StringValueAttribute), false);
            if (attributes.Length == 0)
            {
                return "";
            }
            else
            {
                return attributes[0].StringValue;
            }
        }
    }

    public class EditTypeClass
    {
        public static EditType ParseString(string val)
        {
            foreach (EditType editType in Enum.GetValues(typeof(EditType)))
            {
                // Members without the attribute give empty text, so empty input matches the first
                // of them. No match, or null input, yields Unspecified.
                if (editType.ToXmlString().Equals(val))
                {
                    return editType;
                }
            }

            return EditType.Unspecified;
        }
    }
}
