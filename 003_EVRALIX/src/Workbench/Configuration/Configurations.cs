/*
 * Converts IndependentModeListType values to and from text, and reads flag attributes on
 * ProjectRights values. Parsing walks every defined enum value and compares its name. Each
 * extension method turns the value into its name, looks up the enum field with that name by
 * reflection, and reads the first matching attribute. A missing field or attribute yields false or
 * an empty string instead of throwing.
 */
using System;
using System.Reflection;
using EVRALIX.Enums;

namespace EVRALIX.Workbench.Configuration
{
    public class IndependentModeListTypeClass
    {
        public static IndependentModeListType ParseString(string val)
        {

            // The comparison is exact and case-sensitive, so "grouped" or a null val matches
            // nothing; any unmatched input falls through to Grouped.
            foreach (var each in Enum.GetValues(typeof(IndependentModeListType)))
            {
                if (each.ToString().Equals(val))
                {
                    return (IndependentModeListType)each;
                }
            }

            return IndependentModeListType.Grouped;
        }

    }
    public static class ProjectRightsClass
    {


        public static bool IsWorkbench5(this ProjectRights val)
        {

            // An undefined value such as (ProjectRights)99 gives the name "99", so GetField
            // returns null and the result is false.
            FieldInfo fieldInfo = val.GetType().GetField(val.ToString());
            if (fieldInfo == null)
            {
                return false;
            }
            else
            {
                // Inherited attributes are not searched, and only the first one found is read.
                IsWorkbench5Attribute[] attributes =
                    (IsWorkbench5Attribute[])fieldInfo.GetCustomAttributes(
                        typeof(IsWorkbench5Attribute), false
                    );

                if (attributes.Length > 0)
                {
                    return attributes[0].IsWorkbench5;
                }
                else
                {
                    return false;
                }
            }
        }

        public static bool IsWorkbench4(this ProjectRights val)
        {
            // This repeats the IsWorkbench5 lookup using IsWorkbench4Attribute, so the two checks
            // do not depend on each other.
            FieldInfo fieldInfo = val.GetType().GetField(val.ToString());
            if (fieldInfo == null)
            {
                return false;
            }
            else
            {
                IsWorkbench4Attribute[] attributes =
                    (IsWorkbench4Attribute[])fieldInfo.GetCustomAttributes(
                        typeof(IsWorkbench4Attribute), false
                    );

                if (attributes.Length > 0)
                {
                    return attributes[0].IsWorkbench4;
                }
                else
                {
                    return false;
                }
            }
        }
    }

    public static class IndependentModeListTypeExtensions
    {
        public static string ToDescription(this IndependentModeListType val)
        {
            FieldInfo fieldInfo = val.GetType().GetField(val.ToString());
            if (fieldInfo == null)
            {
                return string.Empty;
            }
            else
            {
                DescriptionAttribute[] attributes =
                    (DescriptionAttribute[])fieldInfo.GetCustomAttributes(
                        typeof(DescriptionAttribute), false
                    );

                // A member without the attribute returns an empty string, the same as an undefined
                // value, so callers cannot tell the two cases apart.
                if (attributes.Length == 0)
                {
                    return "";
                }
                else
                {
                    return attributes[0].Description;
                }
            }
        }


    }
}
