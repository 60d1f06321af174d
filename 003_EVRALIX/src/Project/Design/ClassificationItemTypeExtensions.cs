/*
 * Extension methods that turn a ClassificationItemType into text. ToXmlString builds the
 * '|'-joined form that TryParseXmlString reads back. ToDisplayString uses reflection to look up a
 * DisplayValueAttribute on the enum member.
 */
using EVRALIX.Enums;
using System.Reflection;
using System.Text;

namespace EVRALIX.Project.Design
{
    public static class ClassificationItemTypeExtensions
    {
        /// <summary>
        /// Flags are written in the fixed order Item, Function, FailureMode, Tests, joined by '|'.
        /// Example: Item plus FailureMode gives "Item|FailureMode". With none of these bits set the
        /// result is "None".
        /// </summary>
        public static string ToXmlString(this ClassificationItemType val)
        {
            StringBuilder sb = new StringBuilder(50);
            // Each test needs every bit of its flag to be set, and bits outside these four named
            // flags never reach the output.
            if ((val & ClassificationItemType.Item) == ClassificationItemType.Item)
            {
                sb.Append("Item");
            }
            if ((val & ClassificationItemType.Function) == ClassificationItemType.Function)
            {
                if (sb.Length > 0)
                {
                    sb.Append("|");
                }
                sb.Append("Function");
            }
            if ((val & ClassificationItemType.FailureMode) == ClassificationItemType.FailureMode)
            {
                if (sb.Length > 0)
                {
                    sb.Append("|");
                }
                sb.Append("FailureMode");
            }
            if ((val & ClassificationItemType.Tests) == ClassificationItemType.Tests)
            {
                if (sb.Length > 0)
                {
                    sb.Append("|");
                }
                sb.Append("Tests");
            }
            if (sb.Length == 0)
            {
                return "None";
            }
            return sb.ToString();
        }
        
         public static string ToDisplayString(this ClassificationItemType val)
        {
            // A value that combines several flags has a ToString that names no single field, so fi
            // is null and an empty string is returned.
            FieldInfo fi = val.GetType().GetField(val.ToString());

            if (fi == null)
            {
                return string.Empty;
            }

            // The attribute is read without inheritance. A member that lacks it also gives an
            // empty string.
            DisplayValueAttribute[] attributes =
                (DisplayValueAttribute[])fi.GetCustomAttributes(
                typeof(DisplayValueAttribute),
                false);

            if (attributes.Length == 0)
            {
                return "";
            }
            return attributes[0].DisplayValue;
        }
    }
}
