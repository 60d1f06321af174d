using System;
using EVRALIX.Enums;

namespace EVRALIX.Project.Diagnostics
{
    /// <summary>
    /// Conversions between DiagProcType and its Xml string.
    /// </summary>
    public static class DiagProcTypeClass
    {
        public static string ToXmlString(this DiagProcType val)
        {
            System.Reflection.FieldInfo? fieldInfo = val.GetType().GetField(val.ToString());
            if (fieldInfo == null) return string.Empty;
            StringValueAttribute[] attributes = (StringValueAttribute[])fieldInfo.GetCustomAttributes(typeof(StringValueAttribute), false);
            return attributes.Length > 0 ? attributes[0].StringValue : string.Empty;
        }

        /// <summary>
        /// Unmatched text gives FaultTree, the type a new procedure starts with.
        /// </summary>
        public static DiagProcType ParseString(string val)
        {
            foreach (DiagProcType t in Enum.GetValues(typeof(DiagProcType)))
            {
                if (t.ToXmlString().Equals(val))
                    return t;
            }
            return DiagProcType.FaultTree;
        }
    }
}
