/*
 * Maps DescriptionSourceType members to their XML and display texts, read by reflection from
 * StringValue and DisplayValue attributes, and parses XML text back to a member. It also relates
 * each member to its TextSourceType counterpart, either by converting one into the other or by
 * comparing the two without converting.
 */
using System;
using EVRALIX.Enums;
using System.Reflection;

namespace EVRALIX.Project.Text
{
    /// <summary>
    /// The StringValue texts are stored in project XML, so renaming one breaks reading older files.
    /// </summary>
    // enum DescriptionSourceType is declared once, in DescriptionSourceType.cs.

    public static class DescriptionSourceTypeExtensions
    {
        public static string ToXmlString(this DescriptionSourceType val)
        {
            // An undefined numeric value has no field and gives String.Empty; a defined member
            // with no attribute also gives an empty string.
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

        /// <summary>
        /// Same lookup as ToXmlString, but against DisplayValue, so it gives the text shown to
        /// users rather than the stored text.
        /// </summary>
        public static string ToDisplayString(this DescriptionSourceType val)
        {
            FieldInfo fieldInfo = val.GetType().GetField(val.ToString());

            if (fieldInfo == null)
            {
                return String.Empty;
            }

            DisplayValueAttribute[] attributes = (DisplayValueAttribute[])fieldInfo.GetCustomAttributes(typeof(DisplayValueAttribute), false);

            if (attributes.Length == 0)
            {
                return "";
            }
            else
            {
                return attributes[0].DisplayValue;
            }
        }

        /// <summary>
        /// NotUsed becomes NotShown, while DefaultDescription and any unlisted value fall through
        /// to Default. Example: DetectionAttribute returns TextSourceType.DetectionAttribute.
        /// </summary>
        public static TextSourceType ToTextSourceType(this DescriptionSourceType val)
        {
            switch (val)
            {
                case DescriptionSourceType.NotUsed:
                    return TextSourceType.NotShown;
                case DescriptionSourceType.Attribute:
                    return TextSourceType.Attribute;
                case DescriptionSourceType.DetectionAttribute:
                    return TextSourceType.DetectionAttribute;
                case DescriptionSourceType.ReferenceDocument:
                    return TextSourceType.ReferenceDocument;
                case DescriptionSourceType.DetectionReferenceDocument:
                    return TextSourceType.DetectionReferenceDocument;
                default:
                    return TextSourceType.Default;
            }
        }

        /// <summary>
        /// Unlike ToTextSourceType, an unlisted member matches nothing here and returns false.
        /// DefaultDescription is named explicitly and matches only Default.
        /// </summary>
        public static bool EqualsTextSourceType(this DescriptionSourceType value, TextSourceType textSourceType)
        {
            switch (value)
            {
                case DescriptionSourceType.NotUsed:
                    return textSourceType == TextSourceType.NotShown;
                case DescriptionSourceType.DefaultDescription:
                    return textSourceType == TextSourceType.Default;
                case DescriptionSourceType.Attribute:
                    return textSourceType == TextSourceType.Attribute;
                case DescriptionSourceType.DetectionAttribute:
                    return textSourceType == TextSourceType.DetectionAttribute;
                case DescriptionSourceType.ReferenceDocument:
                    return textSourceType == TextSourceType.ReferenceDocument;
                case DescriptionSourceType.DetectionReferenceDocument:
                    return textSourceType == TextSourceType.DetectionReferenceDocument;
                default:
                    return false;
            }
        }
    }

    public class DescriptionSourceTypeClass
    {
        /// <summary>
        /// Checks members in ascending value order with an exact, case-sensitive comparison.
        /// Unknown or null text yields DefaultDescription.
        /// </summary>
        public static DescriptionSourceType ParseXmlString(string val)
        {
            foreach (DescriptionSourceType value in Enum.GetValues(typeof(DescriptionSourceType)))
            {
                if (value.ToXmlString().Equals(val))
                {
                    return value;
                }
            }

            // The fallback is a real member, so callers cannot tell unreadable text from an
            // explicit DefaultDescription.
            return DescriptionSourceType.DefaultDescription;
        }
    }
}
