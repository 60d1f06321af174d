/*
 * Maps Status values to and from the text in their StringValueAttribute. ToXmlString reads that
 * attribute through reflection, returning an empty string when the value has no declared field or
 * no attribute, and ParseString compares each value's text against the input, returning Unknown
 * when nothing matches.
 */
using EVRALIX.Enums;

using System;

namespace EVRALIX.Project.Diagnostics
{

    public static class StatusExtensions
    {
        public static string ToXmlString(this Status val)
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

    public class StatusClass
    {
        public static Status ParseString(string val)
        {
            foreach (object value in Enum.GetValues(typeof(Status)))
            {
                if (
                ((Status)value).ToXmlString().Equals(val))
                    return (Status)value;

            }
            return Status.Unknown;
        }
    }
}
