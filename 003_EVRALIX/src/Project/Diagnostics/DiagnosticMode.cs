using System;
using System.Reflection;

using EVRALIX.Enums;
using EVRALIX.Project.Diagnostics;

namespace EVRALIX.Project.Diagnostics
{
    /// <summary>
    /// Extension Methods for the DiagnosticMode Enum
    /// </summary>
    public static class DiagnosticModeExtensions
    {
        /// <summary>
        /// Converts the given enum (val) to its display string
        /// </summary>
        /// <param name="val">Value.</param>
        public static string ToDisplayString(this DiagnosticMode val)
        {
            // Reflection finds the enum field by its name; a value with no named member (such as a
            // cast integer) has no field, so it yields an empty string.
            FieldInfo fi = val.GetType().GetField(val.ToString());
            if (fi == null)
            {
                return string.Empty;
            }
            // Only the first DisplayValueAttribute is used; members without one display as an
            // empty string.
            DisplayValueAttribute[] attr = (DisplayValueAttribute[])fi.GetCustomAttributes(typeof(DisplayValueAttribute), false);
            if (attr.Length == 0)
            {
                return "";
            }
            return attr[0].DisplayValue;
        }
    }

    /// <summary>
    /// DiagnosticModeClass
    /// </summary>
    public class DiagnosticModeClass
    {
        /// <summary>
        /// Returns the DiagnosticMode enum for the given string
        /// </summary>
        /// <param name="val">val.</param>
        public static DiagnosticMode ParseString(string val)
        {
            // Linear scan comparing display strings exactly and case-sensitively; an unmatched or
            // empty-display input falls back to None.
            foreach (DiagnosticMode mode in Enum.GetValues(typeof(DiagnosticMode)))
            {
                if (DiagnosticModeExtensions.ToDisplayString(mode).Equals(val))
                {
                    return mode;
                }
            }
            return DiagnosticMode.None;
        }
        /// <summary>
        /// DiagnosticModeClass
        /// </summary>
        /// <returns></returns>
        public DiagnosticModeClass()
        {
        }
    }
}
