/*
 * Converts ImageAlignment values to their StringValue text for XML and their Description text for
 * display, both read by reflection from attributes on the enum fields. ParseString turns the
 * StringValue text back into a value.
 */
using System;
using EVRALIX.Enums;

namespace EVRALIX.Project.Banners
{
    public static class ImageAlignmentExtensions
    {
        /// <summary>
        /// A value outside the declared members has no matching field, so GetField returns null and
        /// the result is empty.
        /// </summary>
        public static string ToXmlString(this ImageAlignment val) {

            System.Reflection.FieldInfo fieldInfo = val.GetType().GetField(val.ToString());

            if (fieldInfo == null) return string.Empty;

            StringValueAttribute[] attributes = (StringValueAttribute[])fieldInfo.GetCustomAttributes(typeof(StringValueAttribute), false);

            if (attributes.Length == 0) return string.Empty;

            return attributes[0].StringValue;
        }

        public static string ToDescription(this ImageAlignment val) {
            System.Reflection.FieldInfo fieldInfo = val.GetType().GetField(val.ToString());

            if (fieldInfo == null) return string.Empty;

            DescriptionAttribute[] attributes = (DescriptionAttribute[])fieldInfo.GetCustomAttributes(typeof(DescriptionAttribute), false);

            if (attributes.Length == 0) return string.Empty;

            return attributes[0].Description;
        }

    }
    public class ImageAlignmentClass
    {
        public static ImageAlignment ParseString(string val) {

            foreach (ImageAlignment vl in Enum.GetValues(typeof(ImageAlignment))) {

                if (vl.ToXmlString().Equals(val)) return vl;

            }

            // Any unrecognised, null or differently cased string gives ImageBeforeText rather than
            // an error.
            return ImageAlignment.ImageBeforeText;//Default
        }
    }
}
