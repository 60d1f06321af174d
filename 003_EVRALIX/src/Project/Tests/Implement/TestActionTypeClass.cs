/*
 * Extension helpers that map TestActionType members to the strings set by their StringValue and
 * DisplayValue attributes, using reflection. TryParseString does the reverse for XML strings.
 */
using EVRALIX.Enums;
using EVRALIX.Project.Tests.Implement.Details;
using System.Reflection;

namespace EVRALIX.Project.Tests.Implement
{
    public static class TestActionTypeClass
    {
        public static string ToXmlString(this TestActionType val)
        {
            // A value with no named enum field, such as an integer cast to the enum, finds no
            // field and yields an empty string.
            if (val.GetType().GetField(val.ToString()) is not FieldInfo fi)
                return string.Empty;

            StringValueAttribute[] attributes = (StringValueAttribute[])fi.GetCustomAttributes(typeof(StringValueAttribute), false);
            if (attributes.Length == 0)
                return "";
            else
                return attributes[0].StringValue;
        }

        public static string ToDisplayValue(this TestActionType val)
        {
            if (val.GetType().GetField(val.ToString()) is not FieldInfo fi)
                return string.Empty;

            DisplayValueAttribute[] attributes = (DisplayValueAttribute[])fi.GetCustomAttributes(typeof(DisplayValueAttribute), false);
            if (attributes.Length == 0)
                return "";
            else
                return attributes[0].DisplayValue;
        }

        /// <summary>
        /// Linear scan over every member, comparing case-sensitively against each XML string. The
        /// first match wins. If none matches, the result is Unspecified and the method returns
        /// false.
        /// </summary>
        public static bool TryParseString(string val, out TestActionType TestActionType)
        {
            foreach (TestActionType t in Enum.GetValues(typeof(TestActionType)))
            {
                if (ToXmlString(t).Equals(val))
                {
                    TestActionType = t;
                    return true;
                }
            }

            TestActionType = TestActionType.Unspecified;
            return false;
        }
    }
}
