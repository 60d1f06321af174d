/*
 * Converts MatrixOrientation values to their XML and display strings, read from the
 * StringValueAttribute and DisplayValueAttribute on the matching enum field, and parses an XML
 * string back into a value.
 */
using System;
using System.Reflection;

using EVRALIX.Utility;
using EVRALIX.Enums;
using EVRALIX.Serialization;
using EVRALIX.Project;
using EVRALIX.Project.IDs;
using EVRALIX.Project.Design;

namespace EVRALIX.DataConverters.DependencyMatrix
{
    /// <summary>
    ///  Extension method used to retrieve an XML formatted string and display formatted value for a given MatrixOrientation.
    /// </summary>
    public static class MatrixOrientationExtensions
    {
        public static string ToXmlString(this MatrixOrientation val)
        {
            // A value that is not a named member, such as a cast integer, has no field, so an
            // empty string is returned.
            FieldInfo fi = val.GetType().GetField(val.ToString());
            if (null == fi)
            {
                return (string.Empty);
            }
            StringValueAttribute[] attributes = (StringValueAttribute[])fi.GetCustomAttributes(typeof(StringValueAttribute), false);

            if (attributes.Length == 0)
            {
                return ("");
            }
            return attributes[0].StringValue;
        }
        public static string ToDisplayValue(this MatrixOrientation val)
        {
            FieldInfo fi = val.GetType().GetField(val.ToString());
            if (null == fi)
            {
                return (string.Empty);
            }
            // Display strings come from the first DisplayValueAttribute, and a member without one
            // yields an empty string.
            DisplayValueAttribute[] attributes = (DisplayValueAttribute[])fi.GetCustomAttributes(typeof(DisplayValueAttribute), false);

            if (attributes.Length == 0)
            {
                return ("");
            }
            return attributes[0].DisplayValue;
        }

    }

    public class MatrixOrientationClass
    {
        /// <summary>
        ///  Function is used to determine if a string representation of MatrixOrientation is valid, also returns parsed value if true
        /// </summary>
        public static bool TryParseString(string s, out MatrixOrientation result)
        {
            // Members are tried in enum value order, and the first whose XML string exactly equals
            // s wins. When nothing matches, result is TestsOnTop and false is returned, so callers
            // must check the return value and not the result.
            foreach (MatrixOrientation type in Enum.GetValues(typeof(MatrixOrientation)))
            {
                if (type.ToXmlString().Equals(s))
                {
                    result = type;
                    return true;
                }
            }

            result = MatrixOrientation.TestsOnTop;
            return false;
        }
    }
}
