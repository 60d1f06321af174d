/*
 * Converts ProcedureLevel values to and from the text in their StringValueAttribute. ToXmlString
 * finds the enum field by name through reflection and returns an empty string when no field or
 * attribute exists; ParseString tries every value in turn and falls back to Primary when none
 * matches, including for null input.
 */
using EVRALIX.Enums;

using System;

namespace EVRALIX.Project.Diagnostics
{

    public static class ProcedureLevelExtensions
    {
        public static string ToXmlString(this ProcedureLevel val)
        {
            System.Reflection.FieldInfo fi = val.GetType().GetField(val.ToString());
            if (fi == null)
                return string.Empty;
            StringValueAttribute[] attributes = (StringValueAttribute[])fi.GetCustomAttributes(typeof(StringValueAttribute), false);
            if (attributes.Length > 0)
                return attributes[0].StringValue;
            else
                return "";
        }
    }

    public class ProcedureLevelClass
    {
        public static ProcedureLevel ParseString(string val)
        {
            foreach (object value in Enum.GetValues(typeof(ProcedureLevel)))
            {
                if (
                 ((ProcedureLevel)value).ToXmlString().Equals(val))
                    return (ProcedureLevel)value;

            }
            return ProcedureLevel.Primary;
        }
    }
}
