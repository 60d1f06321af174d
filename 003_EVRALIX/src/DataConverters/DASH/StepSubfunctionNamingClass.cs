/*
 * Converts StepSubfunctionNaming to and from text. Parsing compares against fixed words ignoring
 * case rather than reading attributes. ToXmlString, ToDisplayValue and ToDescription each read one
 * attribute of the member through reflection and fall back to an empty string.
 */
using EVRALIX.Enums;
using System;
using System.Reflection;

namespace EVRALIX.DataConverters.DASH
{
    public static class  StepSubfunctionNamingClass
    {
        public static StepSubfunctionNaming Parse(string svalue)
        {
            // Upper-casing lets "StepName" or "stepname" match; a null input throws.
            if (svalue.ToUpper().Equals("STEPNAME"))
            {
                return StepSubfunctionNaming.StepName;
            }
            if (svalue.ToUpper().Equals("SEQUENCE"))
            {
                return StepSubfunctionNaming.Sequence;
            }
            // Parse falls back to StepName, so "stepname" and an unknown word give the same
            // result; TryParse tells them apart.
            return StepSubfunctionNaming.StepName;
        }

        public static bool TryParse(string svalue, out StepSubfunctionNaming value)
        {
            if (svalue.ToUpper().Equals("STEPNAME"))
            {
                value = StepSubfunctionNaming.StepName;
                return true;
            }
            if (svalue.ToUpper().Equals("SEQUENCE"))
            {
                value = StepSubfunctionNaming.Sequence;
                return true;
            }
            // The out value is StepName on failure, so callers must check the returned flag.
            value = StepSubfunctionNaming.StepName;
            return false;
        }

        public static string ToXmlString(this StepSubfunctionNaming value)
        {
            // A value that is not a named member finds no field and yields an empty string.
            FieldInfo fi = value.GetType().GetField(value.ToString());

            if (fi == null) return string.Empty;

            StringValueAttribute[] attributes = (StringValueAttribute[])
                fi.GetCustomAttributes(typeof(StringValueAttribute), false);

            return attributes.Length == 0 ? "" : attributes[0].StringValue;
        }

        public static string ToDisplayValue(this StepSubfunctionNaming value)
        {
            FieldInfo fi = value.GetType().GetField(value.ToString());

            if (fi == null) return string.Empty;

            DisplayValueAttribute[] attributes = (DisplayValueAttribute[])
                fi.GetCustomAttributes(typeof(DisplayValueAttribute), false);

            // Only the first DisplayValueAttribute is used; a member without one gives an empty
            // string.
            return attributes.Length == 0 ? "" : attributes[0].DisplayValue;
        }

        public static string ToDescription(this StepSubfunctionNaming value)
        {
            FieldInfo fi = value.GetType().GetField(value.ToString());

            if (fi == null) return string.Empty;

            DescriptionAttribute[] attributes = (DescriptionAttribute[])
                fi.GetCustomAttributes(typeof(DescriptionAttribute), false);

            return attributes.Length == 0 ? "" : attributes[0].Description;
        }
    }
}
