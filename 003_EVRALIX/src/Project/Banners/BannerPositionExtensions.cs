/*
 * Maps BannerPosition values to and from the text in their StringValue attributes. ToXmlString
 * reads that attribute by reflection. ParseString scans every enum value for a match on that text,
 * so the two round-trip for each attributed member.
 */
using System;
using EVRALIX.Enums;

namespace EVRALIX.Project.Banners
{
    public static class BannerPositionExtensions
    {
        public static string ToXmlString(this BannerPosition val) {

            System.Reflection.FieldInfo fieldInfo = val.GetType().GetField(val.ToString());

            if (fieldInfo == null) return string.Empty;

            StringValueAttribute[] attributes = (StringValueAttribute[])fieldInfo.GetCustomAttributes(typeof(StringValueAttribute), false);

            if (attributes.Length == 0) return string.Empty;

            return attributes[0].StringValue;

        }

    }
    public class BannerPositionClass
    {
        public static BannerPosition ParseString(string val) {

            foreach (BannerPosition vl in Enum.GetValues(typeof(BannerPosition))) {

                if (vl.ToXmlString().Equals(val)) return vl;

            }

            // Unmatched, null or differently cased input falls back to Top instead of failing.
            return BannerPosition.Top;//Default

        }
    }
}
