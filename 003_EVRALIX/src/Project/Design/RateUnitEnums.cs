/*
 * Maps RateUnit values to the text held in each member's StringValueAttribute, read by reflection,
 * and parses that text back.
 */
namespace EVRALIX.Project.Design;

using System;
using EVRALIX.Enums;

    public static class RateUnitExtensions
    {
        public static string ToXmlString(this RateUnit val)
        {
            System.Reflection.FieldInfo? fieldInfo = val.GetType().GetField(val.ToString());
            if (fieldInfo == null)
                return string.Empty;

            StringValueAttribute[] attribs = (StringValueAttribute[])fieldInfo.GetCustomAttributes(typeof(StringValueAttribute), false);

            if (attribs.Length == 0)
                return "";
            else
                return attribs[0].StringValue;
        }
    }

    public class RateUnitClass 
    {
        public static RateUnit ParseString(string val)
        {
            foreach (RateUnit op in Enum.GetValues(typeof(RateUnit)))
            {
                // Only the input is lowercased, so an attribute string must itself be lowercase to
                // match; when no value matches, parsing falls back to Specified instead of
                // failing.
                if (op.ToXmlString().Equals(val.ToLower()))
                    return op;
            }

            return RateUnit.Specified;
        }
    }
