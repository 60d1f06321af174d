using EVRALIX.Enums;
using System.Reflection;
/*
 * ExpressionOperator.cs 
 * 
 * Description:
 *      This class is used to encapsulate a set of related expressions and the 
 *      ability to evaluate values against these expressions.   This allows 
 *      for multiple values against a range, and multiple values against a set
 *      of enumerations.
 * 
*/
namespace EVRALIX.Project.Tests
{

    /// <summary>
    /// Extension methods for ExpressionOperator
    /// </summary>
    public static class ExpressionOperatorClass
    {
        /// <summary>
        /// Parses an operator from its Xml string (case insensitive).
        /// </summary>
        /// <param name="svalue">string input</param>
        /// <param name="value">parsed operator</param>
        /// <returns>true - an operator was found</returns>
        public static bool TryParse(string svalue, ref ExpressionOperator value)
        {
            // Upper-casing makes the match case insensitive, but it only succeeds where the
            // StringValue attribute text is itself upper case.
            string uval = svalue.ToUpper();
            // Values are tried in declaration order and the first whose Xml string matches wins; a
            // null svalue throws here.
            foreach (ExpressionOperator eo in Enum.GetValues(typeof(ExpressionOperator)))
            {
                string name = ToXmlString(eo);
                // An operator with no StringValue attribute maps to an empty string, so it can
                // never match a non-empty input.
                if (uval.Equals(name))
                {
                    value = eo;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns the value of the String value attribute or the string value
        /// of the Enum value.
        /// </summary>
        /// <param name="value">enum value</param>
        /// <returns>string value</returns>
        public static string ToXmlString(this ExpressionOperator value)
        {
            // Gets the Attribute Instance
            FieldInfo fieldInfo = value.GetType().GetField(value.ToString());
            // GetField returns null for a value that is not a declared member, such as a cast
            // integer; that case yields an empty string.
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
        /// This method returns the Display string for the option.
        /// </summary>
        /// <param name="value">enum value</param>
        /// <returns>display value</returns>
        public static string ToDisplayValue(this ExpressionOperator value)
        {
            //Get Field Info for the give Enumeration value
            FieldInfo fieldInfo = value.GetType().GetField(value.ToString());
            // Undeclared values and members without a DisplayValue attribute both produce an empty
            // display string.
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
}
