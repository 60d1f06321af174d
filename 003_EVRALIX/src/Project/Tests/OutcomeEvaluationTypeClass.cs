using EVRALIX.Enums;
using System.Reflection;

/*
 * OutcomeEvaluationType.cs 
 * 
 * Description:
 *      This is the class used to store the actual Outcome.  The outcome 
 *      defines within the ESS file what the outcome of the procedure was 
 *      provided a time span.
 * 
 ***********************************************************************/

namespace EVRALIX.Project.Tests
{

    /// <summary>
    /// This is extension method for the ExpressionOutputType class.
    /// </summary>
    public static class OutcomeEvaluationTypeClass
    {
        /// <summary>
        /// Return the string in the StringValueAttribute for the enumeration.
        /// </summary>
        /// <param name="val">enumeration value</param>
        /// <returns>string value found in the StringValue attribute</returns>
        public static string ToXmlString(this OutcomeEvaluationType val)
        {
            // Gets the Attribute Instance
            FieldInfo fieldInfo = val.GetType().GetField(val.ToString());
            // Undeclared values, such as cast integers, yield an empty string.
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
        /// This method returns the display value from the enumeration.
        /// </summary>
        /// <param name="value">enumeration value</param>
        /// <returns>display value</returns>
        public static string ToDisplayValue(this OutcomeEvaluationType value)
        {
            //Get Field Info for the give Enumeration value
            FieldInfo fieldInfo = value.GetType().GetField(value.ToString());
            // A member without a DisplayValue attribute gives an empty display string.
            if (fieldInfo == null)
                return string.Empty;

            // Gets the Attribute Instance
            DisplayValueAttribute[] attribs
                = (DisplayValueAttribute[])fieldInfo.GetCustomAttributes(
                typeof(DisplayValueAttribute), false);

            // Return the first if there was a match.
            return attribs.Length > 0 ? attribs[0].DisplayValue : "";
        }

        /// <summary>
        /// This method tries to parse a enumeration from a string value.
        /// </summary>
        /// <param name="s">string input</param>
        /// <param name="result">Enumeration output</param>
        /// <returns>true - conversion was successful, false - conversion failed, uses default</returns>
        public static bool TryParseStringValue(string s, out OutcomeEvaluationType result)
        {
            // Exact, case-sensitive match against the Xml strings in declaration order.
            foreach (OutcomeEvaluationType oe in Enum.GetValues(typeof(OutcomeEvaluationType)))
            {
                if (ToXmlString(oe).Equals(s))
                {
                    result = oe;
                    return true;
                }
            }
            // did not parse any
            result = OutcomeEvaluationType.EvaluatePassOutcome;
            // On failure the result is still EvaluatePassOutcome, so callers that ignore the
            // return value get that kind.
            return false;
        }
    }
}
