/*
 * Provides the XML and description strings of ImageScaling members, read by reflection from their
 * StringValue and Description attributes, and the reverse lookup from XML text. ParseString
 * compares each member's ToXmlString output in value order and returns the first exact match.
 */
using System;
using EVRALIX.Enums;

namespace EVRALIX.Project.Banners
{
    public static class ImageScalingExtensions
    {
        public static string ToXmlString(this ImageScaling val) {


            System.Reflection.FieldInfo fieldInfo = val.GetType().GetField(val.ToString());

            if (fieldInfo == null) return string.Empty;

            StringValueAttribute[] attributes = (StringValueAttribute[])fieldInfo.GetCustomAttributes(typeof(StringValueAttribute), false);

            if (attributes.Length == 0) return string.Empty;

            return attributes[0].StringValue;
        }

        /// <summary>
        /// Only the first Description attribute is used. An empty result means the member had none
        /// or the value was not a declared member.
        /// </summary>
        public static string ToDescription(this ImageScaling val) {
            System.Reflection.FieldInfo fieldInfo = val.GetType().GetField(val.ToString());

            if (fieldInfo == null) return string.Empty;

            DescriptionAttribute[] attributes = (DescriptionAttribute[])fieldInfo.GetCustomAttributes(typeof(DescriptionAttribute), false);

            if (attributes.Length == 0) return string.Empty;

            return attributes[0].Description;
        }

    }
    public class ImageScalingClass
    {
        public static ImageScaling ParseString(string val) {
            
            foreach (ImageScaling vl in Enum.GetValues(typeof(ImageScaling))) {

                if (vl.ToXmlString().Equals(val)) return vl;

            }
            // Unmatched input, including null, falls back to None.
            return ImageScaling.None;
        }
    }
}
