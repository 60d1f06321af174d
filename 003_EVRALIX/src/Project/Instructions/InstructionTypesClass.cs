/*
 * Converts InstructionType values to and from XML text through each member's StringValueAttribute.
 * ToXmlString reads the attribute by reflection, and ParseString scans every member for an exact,
 * case-sensitive match.
 */
using System;
using System.Reflection;

namespace EVRALIX.Project.Instructions
{
    public static class InstructionTypeExtensions
    {
        public static string ToXmlString(this InstructionType val)
        {
            FieldInfo fi = val.GetType().GetField(val.ToString());
            if (fi == null)
            {
                return string.Empty;
            }
            // Only the first attribute is used, and a member without one maps to empty text.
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

    public class InstructionTypeClass
    {
        public static InstructionType ParseString(string val)
        {
            foreach (InstructionType instructionType in Enum.GetValues(typeof(InstructionType)))
            {
                if (instructionType.ToXmlString().Equals(val))
                {
                    return instructionType;
                }
            }

            // Reached for null or unknown text, so callers cannot tell that case from an explicit
            // Unspecified.
            return InstructionType.Unspecified;
        }
    }
}
