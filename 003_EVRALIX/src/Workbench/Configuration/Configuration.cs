using EVRALIX.Enums;
using System;
using System.Reflection;

namespace EVRALIX.Workbench.Configuration
{
    /// <summary>
    /// Class to convert ResolutionHistoryMethod enum to string
    /// </summary>
    public static class ResolutionHistoryMethodExtensions
    {
        /// <summary>
        /// Converts the ResolutionHistoryMethod enum to a string value
        /// </summary>
        /// <param name="val"></param>
        /// <returns></returns>
        public static string ToDisplayValue(this ResolutionHistoryMethod val)
        {
            // GetField returns null for a value with no named member, such as a cast integer or a
            // combination of flags, which is why the null check follows.
            FieldInfo fieldInfo = val.GetType().GetField(val.ToString());

            if (fieldInfo == null)
            {
                return string.Empty;
            }

            // The attribute is read without inheritance; only the first instance is used if
            // several are present.
            DisplayValueAttribute[] att = (DisplayValueAttribute[])fieldInfo.GetCustomAttributes(typeof(DisplayValueAttribute), false);

            if (att.Length == 0)
            {
                // Members without a DisplayValue attribute show as an empty string, the same
                // result as an unnamed value.
                return "";
            }

            return att[0].DisplayValue;
        }
    }

    /// <summary>
    /// Class to convert string to ResolutionHistoryMethod enum
    /// </summary>
    public class ResolutionHistoryMethodClass
    {
        /// <summary>
        /// Converts a string to a resolution history method enum
        /// </summary>
        /// <param name="val"></param>
        /// <returns></returns>
        public static ResolutionHistoryMethod ParseString(string val)
        {
            foreach (ResolutionHistoryMethod res in Enum.GetValues(typeof(ResolutionHistoryMethod)))
            {
                if (res.ToString().Equals(val))
                {
                    return res;
                }
            }
            // Matching is case-sensitive and against the enum member name, not its display text,
            // so a display string passed here always falls through to ByQuantity; null or unknown
            // input also lands here.
            return ResolutionHistoryMethod.ByQuantity;//Default back to Age Old method
        }
    }

    /// <summary>
    /// Functions that provide helper functions to the enum
    /// </summary>
    public static class RightsTypeExtensions
    {
        /// <summary>
        /// Returns the enum associated with the rights type
        /// </summary>
        /// <param name="rightsType">Rights Type Enum value</param>
        /// <returns></returns>
        public static Type GetEnumType(this RightsType rightsType)
        {
            // Any rights type not listed here returns null, so callers must check the result
            // before using it as an enum type; adding a RightsType member needs a matching arm.
            return rightsType switch
            {
                RightsType.Project => typeof(ProjectRights),
                RightsType.Menu => typeof(MenuRights),
                RightsType.Toolbar => typeof(ToolbarRights),
                RightsType.View => typeof(ViewRights),
                RightsType.Panel => typeof(PanelRights),
                RightsType.Database => typeof(DatabaseRights),
                _ => null,
            };
        }
    }

    /// <summary>
    /// Class that provides functions to the SortOrder enum
    /// </summary>
    public static class SortOrderExtensions
    {
        /// <summary>
        /// Converts the SortOrder to an XML string representation
        /// </summary>
        /// <param name="val">The SortOrder value</param>
        /// <returns></returns>
        public static string ToXmlString(this SortOrder val)
        {
            // Same reflection lookup as the display conversion, but reads the stored StringValue
            // text instead.
            FieldInfo sortInfo = val.GetType().GetField(val.ToString());

            if (sortInfo == null)
            {
                return string.Empty;
            }

            StringValueAttribute[] att = (StringValueAttribute[])sortInfo.GetCustomAttributes(typeof(StringValueAttribute), false);

            if (att.Length == 0)
            {
                return "";
            }

            return att[0].StringValue;
        }
    }

    /// <summary>
    /// Class that provides functions to the SortOrder enum
    /// </summary>
    public class SortOrderByClass
    {
        /// <summary>
        /// Converts a string into a sort order
        /// </summary>
        /// <param name="val">string value</param>
        /// <returns></returns>
        public static SortOrder ParseString(string val)
        {
            foreach (SortOrder res in Enum.GetValues(typeof(SortOrder)))
            {
                // Comparison is against the StringValue attribute text, not the member name, so
                // renaming a member keeps stored values readable but changing its attribute text
                // does not. A member without the attribute yields an empty string, so an empty
                // input matches the first such member in declaration order.
                if (res.ToXmlString().Equals(val))
                {
                    return res;
                }
            }
            // Unknown, null or unmatched text falls back to Ascending rather than throwing.
            return SortOrder.Ascending;
        }
    }

    /// <summary>
    /// Static class to help convert the sort tests by enum
    /// </summary>
    public static class SortTestsByExtensions
    {
        /// <summary>
        /// Converts the SortTestsBy enum into the string representation
        /// </summary>
        /// <param name="val">Sort Tests By Value</param>
        /// <returns></returns>
        public static string ToXmlString(this SortTestsBy val)
        {
            // An unnamed value returns an empty string, which ParseString cannot map back to it.
            FieldInfo sortInfo = val.GetType().GetField(val.ToString());

            if (sortInfo == null)
            {
                return string.Empty;
            }

            StringValueAttribute[] att = (StringValueAttribute[])sortInfo.GetCustomAttributes(typeof(StringValueAttribute), false);

            if (att.Length == 0)
            {
                return "";
            }

            return att[0].StringValue;
        }

        /// <summary>
        ///  Gets the display value of the sort tests by enum
        /// </summary>
        /// <param name="val">Sort Tests By Value</param>
        /// <returns></returns>
        public static string ToDisplayValue(this SortTestsBy val)
        {
            // Returns the display text shown to the user; it is not accepted by ParseString, which
            // expects the stored text.
            FieldInfo sortInfo = val.GetType().GetField(val.ToString());

            if (sortInfo == null)
            {
                return string.Empty;
            }

            DisplayValueAttribute[] att = (DisplayValueAttribute[])sortInfo.GetCustomAttributes(typeof(DisplayValueAttribute), false);

            if (att.Length == 0)
            {
                return "";
            }

            return att[0].DisplayValue;
        }
    }

    /// <summary>
    /// Class that provides the ParseString method to the SortTestsBy enum
    /// </summary>
    public class SortTestsByClass
    {
        /// <summary>
        /// Takes the Xml String representation instead of the Display value
        /// </summary>
        /// <param name="val">Xml String representation</param>
        /// <returns></returns>
        public static SortTestsBy ParseString(string val)
        {
            foreach (SortTestsBy res in Enum.GetValues(typeof(SortTestsBy)))
            {
                // Matches the stored attribute text, not the display value; several members
                // sharing the same text resolve to whichever is declared first, and a null input
                // falls through to Probability.
                if (res.ToXmlString().Equals(val))
                {
                    return res;
                }
            }
            return SortTestsBy.Probability;
        }
    }
}
