using EVRALIX.Enums;
using System.Reflection;

/*
 * RetestBehavior.cs 
 * 
 * Description:
 *      This is a simple file containing definitions for the translations 
 *      between the Enumeration Retest Behaviour and the Xml Strings.
 * 
 ***********************************************************************/

namespace EVRALIX.Project.Tests
{


    /// <summary>
    /// This extension method adds the ability to transition between the 
    /// Xml and the enumeration.
    /// </summary>
    public static class RetestBehaviorExtensions
    {
        /// <summary>
        /// This method converts the enumeration to a string
        /// </summary>
        /// <param name="val">input enumeration value</param>
        /// <returns>Xml specified string</returns>
        public static string ToXmlString(this RetestBehavior val)
        {
            // Gets the Attribute Instance
            FieldInfo fieldInfo = val.GetType().GetField(val.ToString());
            // An undeclared value gives an empty string and so cannot be written back
            // meaningfully.
            if (fieldInfo == null)
                return string.Empty;
            // Gets the StringValue Attributes
            StringValueAttribute[] attribs 
                = (StringValueAttribute[])fieldInfo.GetCustomAttributes(
                typeof(StringValueAttribute), false);

            // Return the first if there was a match.
            return attribs.Length > 0 ? attribs[0].StringValue : "";

        }

        /// <summary>
        /// Extension method to access the display string from the enumeration.
        /// </summary>
        /// <param name="value">enumeration value</param>
        /// <returns>diisplay string value</returns>
        public static string ToDisplayValue(this RetestBehavior value)
        {
            //Get Field Info for the give Enumeration value
            FieldInfo fieldInfo = value.GetType().GetField(value.ToString());
            // An undeclared value, or one without a DisplayValue attribute, gives an empty display
            // string.
            if (fieldInfo == null)
                return string.Empty;

            // Gets the Attribute Instance
            DisplayValueAttribute[] attribs
                = (DisplayValueAttribute[])fieldInfo.GetCustomAttributes(
                typeof(DisplayValueAttribute), false);

            // Return the first if there was a match.
            return attribs.Length > 0 ? attribs[0].DisplayValue : "";
        }
    }

    /// <summary>
    /// This is the class to allow Xml-to-enumeration translations.
    /// </summary>
    public class RetestBehaviorClass
    {
        /// <summary>
        /// This method tries to translate from an xml string value to an enumeration value.
        /// </summary>
        /// <param name="s">input string</param>
        /// <param name="result">output enumeration</param>
        /// <returns>true - conversion could be accomplished, false - copay to default using results</returns>
        public static bool TryParseStringValue(string s, out RetestBehavior result)
        {
            // Exact, case-sensitive Xml string match in declaration order; the first match wins.
            foreach (RetestBehavior rt in Enum.GetValues(typeof(RetestBehavior)))
            {
                if (RetestBehaviorExtensions.ToXmlString(rt).Equals(s))
                {
                    result = rt;
                    return true;
                }
            }
            // The fallback is ResetLastFailedTestAsUnknown, not the first member, even though the
            // return is false.
            result = RetestBehavior.ResetLastFailedTestAsUnknown;
            return false;
        }

        /// <summary>
        /// This method tries to translate from a display value to an enumeration.
        /// </summary>
        /// <param name="s">input string</param>
        /// <param name="result">output enumeration</param>
        /// <returns>true - conversion could be accomplished, false - copay to default using results</returns>
        public static bool TryParseDisplayValue(string s, out RetestBehavior result)
        {
            // Matching on UI text means any change to display strings breaks the parse of stored
            // display values.
            foreach (RetestBehavior rt in Enum.GetValues(typeof(RetestBehavior)))
            {
                if (RetestBehaviorExtensions.ToDisplayValue(rt).Equals(s))
                {
                    result = rt;
                    return true;
                }
            }
            // Same fallback as the Xml parse, so unknown display text chooses the last-failed-test
            // reset.
            result = RetestBehavior.ResetLastFailedTestAsUnknown;
            return false;
         }
    }
}
