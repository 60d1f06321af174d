/*
 * Defines the roles a condition can play, plus extension methods that turn a role into its XML
 * text or display text through attributes, and back again. ToXmlString and TryParseString are
 * inverses: parsing compares the given text against each member's StringValue.
 */
using System;
using EVRALIX.Xml;
using EVRALIX.Enums;
using EVRALIX.Serialization;
using System.Security.AccessControl;
using MsBox.Avalonia.Enums;

namespace EVRALIX.Project.Tests.Implement
{
    /// <summary>
    /// No explicit numbers, so the members are numbered 0 to 3 in declaration order; ConditionMatch
    /// stores them as a byte, so reordering would change what stored numbers mean.
    /// </summary>
    public enum ConditionType
    {
        [DisplayValue("Precondition")]
        [StringValue("Precondition")]
        Precondition,
        [DisplayValue("Hysteresis")]
        [StringValue("Hysteresis")]
        Hysteresis,
        [DisplayValue("Postcondition")]
        [StringValue("Postcondition")]
        Postcondition,
        [DisplayValue("Abortcondition")]
        [StringValue("Abortcondition")]
        Abortcondition
    }
    public static class ConditionTypeClass
    {
        public static String ToXmlString(this ConditionType val)
        {
            // Reflection finds the enum field by name; a value that is not a declared member has
            // no field and yields an empty string.
            var fieldInfo = val.GetType().GetField(val.ToString());

            if (fieldInfo == null) return String.Empty;
            var attributes = (StringValueAttribute[])fieldInfo.GetCustomAttributes(typeof(StringValueAttribute), false);

            if (attributes.Length == 0) return "";
            return attributes[0].StringValue;
        }

        public static String ToDisplayValue(this ConditionType val)
        {
            var fieldInfo = val.GetType().GetField(val.ToString());

            if (fieldInfo == null) return String.Empty;
            var attributes = (DisplayValueAttribute[])fieldInfo.GetCustomAttributes(typeof(DisplayValueAttribute), false);

            if (attributes.Length == 0) return "";
            return attributes[0].DisplayValue;
        }

        public static Boolean TryParseString(String val, out ConditionType conditionType)
        {
            foreach (ConditionType value in Enum.GetValues(typeof(ConditionType)))
            {
                // Matching is exact and case-sensitive, so "precondition" is not recognised.
                if (value.ToXmlString().Equals(val))
                {
                    conditionType = value;
                    return true;
                }
            }
            // On no match the out value is Precondition, the first member.
            conditionType = ConditionType.Precondition;
            return false;
        }
    }
}
