/*
 * Maps DetectionApproach values to and from the text in each member's StringValueAttribute;
 * ParseString reverses ToXmlString by trying every enum value.
 */
using System;
using EVRALIX.Enums;

namespace EVRALIX.Project.Diagnostics
{

    public static class DetectionApproachExtensions
    {
        public static string ToXmlString(this DetectionApproach val)
        {
            System.Reflection.FieldInfo fi = val.GetType().GetField(val.ToString());
            // A value that is not a single named member has no field and maps to an empty string,
            // as does a member without the attribute.
            if (fi == null)
                return string.Empty;

            StringValueAttribute[] attr =
                (StringValueAttribute[])fi.GetCustomAttributes(typeof(StringValueAttribute), false);
            if (attr.Length == 0)
                return "";

            return attr[0].StringValue;
        }
    }
    public class DetectionApproachClass
    {
        public static DetectionApproach ParseString(string val)
        {
            foreach(DetectionApproach app in Enum.GetValues(typeof(DetectionApproach)))
            {
                if(app.ToXmlString().Equals(val))
                {
                    return app;
                }
            }
            // Input that is null or unmatched falls back to Sequence; the comparison is
            // case-sensitive.
            return DetectionApproach.Sequence;
        }
    }
}
