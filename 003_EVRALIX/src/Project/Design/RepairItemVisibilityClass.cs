/*
 * Converts RepairItemVisibility values to and from two text forms, read from the member's field by
 * reflection: the StringValueAttribute text used in XML and the DisplayValueAttribute text used
 * for display. Each Try-parse method scans every enum value, converts it with the matching
 * extension and compares the result to the input.
 */
namespace EVRALIX.Project.Design;

using System;
using EVRALIX.Enums;


public static class RepairItemVisibilityClass
    {
        /// <summary>
        /// The comparison is exact and case-sensitive; on failure the out value is still set to
        /// PrimarySuspect, so callers must check the return value before using it.
        /// </summary>
        public static bool TryParseXmlString(string s, out RepairItemVisibility result)
        {
            foreach (RepairItemVisibility op in Enum.GetValues(typeof(RepairItemVisibility)))
            {
                if (op.ToXmlString().Equals(s))
                {
                    result = op;
                    return true;
                }
            }
            result = RepairItemVisibility.PrimarySuspect;
            return false;
        }

    public static bool TryParseDisplayString(string s, out RepairItemVisibility result)
    {
        foreach (RepairItemVisibility op in Enum.GetValues(typeof(RepairItemVisibility)))
        {
            if (op.ToDisplayString().Equals(s))
            {
                result = op;
                return true;
            }
        }
        result = RepairItemVisibility.PrimarySuspect;
        return false;
    }
}

    /// <summary>
    /// Extension methods are fun
    /// </summary>
    public static class RepairItemVisibilityExtensions
    {
        public static string ToXmlString(this RepairItemVisibility val)
        {
            // A value with no named member, such as a cast integer, has no field and yields an
            // empty string, as does a member without the attribute.
            System.Reflection.FieldInfo? fieldInfo = val.GetType().GetField(val.ToString());
            if (fieldInfo == null) return string.Empty;

            StringValueAttribute[] attribs = (StringValueAttribute[])
                fieldInfo.GetCustomAttributes(typeof(StringValueAttribute), false);

            if (attribs.Length == 0)
            {
                return "";
            }
            else
            {
                return attribs[0].StringValue;
            }
        }

        public static string ToDisplayString(this RepairItemVisibility val)
        {
            System.Reflection.FieldInfo? fieldInfo = val.GetType().GetField(val.ToString());
            if (fieldInfo == null) return string.Empty;

            DisplayValueAttribute[] attribs = (DisplayValueAttribute[])
                fieldInfo.GetCustomAttributes(typeof(DisplayValueAttribute), false);

            if (attribs.Length == 0)
            {
                return "";
            }
            else
            {
                return attribs[0].DisplayValue;
            }
        }
    }
