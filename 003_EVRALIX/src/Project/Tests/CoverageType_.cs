/*
 * Defines the coverage result kinds and maps each to and from its StringValue text by reflection.
 * CoverageTypeClass.ParseString is the parser Coverage uses for the Type node when it reads XML.
 */
using System;
using EVRALIX.Enums;
using System.Reflection;

namespace EVRALIX.Project.Tests
{
    // Enum representing Possible Test Result Interpretation Conditions
    public enum CoverageType
    {
        [StringValue("Pass")]
        Pass,
        [StringValue("Warning")]
        Warning,
        [StringValue("Fail")]
        Fail,
        // A coverage that covers nothing; the diagnostic flow gives it no fail step.
        [StringValue("None")]
        None,
    }

    public static class CoverageTypeExtensions
    {
        public static string ToXmlString(this CoverageType val)
        {
            // A value outside the declared members has no field, so it maps to an empty string.
            FieldInfo fieldInfo = val.GetType().GetField(val.ToString());

            if (fieldInfo == null)
            {
                return String.Empty;
            }

            StringValueAttribute[] attributes = (StringValueAttribute[])fieldInfo.GetCustomAttributes(typeof(StringValueAttribute), false);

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

    public class CoverageTypeClass
    {
        public static CoverageType ParseString(string val)
        {
            foreach (CoverageType value in Enum.GetValues(typeof(CoverageType)))
            {
                if (value.ToXmlString().Equals(val))
                {
                    return value;
                }
            }
            // Matching is exact and case-sensitive. Any unknown or null text silently becomes Pass
            // instead of failing, so a bad value cannot be told apart from a real Pass.
            return CoverageType.Pass;
        }
    }
}
