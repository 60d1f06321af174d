/*
 * Maps TestBehavior values to and from two strings attached to each enum member as attributes: the
 * stored XML string (StringValueAttribute) and a display string (DisplayValueAttribute). Lookups
 * use reflection on the enum field named by the value. The parse methods scan all members and
 * return the first one whose string matches.
 */
using EVRALIX.Enums;

namespace EVRALIX.Project.Tests
{
    // IMPORTANT!!!
    // DO NOT CHANGE THE VALUES IN THE StringValueAttribute!!!
    // IF THEY ARE CHANGED DESIGNS THAT USE THEM WILL FAIL TO LOAD!!!
    // CHANGE IS REFLECTED IN THE TEST!!!

    public static class TestBehaviorExtensions
    {
        /// <summary>
        /// Returns an empty string when the value has no named field, for example an undefined
        /// number whose ToString is digits, or when the field has no StringValueAttribute.
        /// </summary>
        public static string ToXmlString(this TestBehavior val)
        {
            System.Reflection.FieldInfo? fieldInfo = val.GetType().GetField(val.ToString());
            if (fieldInfo == null)
                return string.Empty;
            StringValueAttribute[] attributes = (StringValueAttribute[])fieldInfo.GetCustomAttributes(typeof(StringValueAttribute), false);

            if (attributes.Length > 0)
            {
                return attributes[0].StringValue;
            }
            else
            {
                return "";
            }
        }

        /// <summary>
        /// Display counterpart of ToXmlString, with the same empty-string cases.
        /// </summary>
        public static string ToDisplayValue(this TestBehavior value)
        {
            System.Reflection.FieldInfo? fieldInfo = value.GetType().GetField(value.ToString());
            if (fieldInfo == null)
                return string.Empty;
            DisplayValueAttribute[] attributes = (DisplayValueAttribute[])fieldInfo.GetCustomAttributes(typeof(DisplayValueAttribute), false); 
            if (attributes.Length > 0)
            {
                return attributes[0].DisplayValue;
            }
            else
            {
                return "";
            }
        }
    }

    public class TestBehaviorClass
    {
        /// <summary>
        /// Case-sensitive ordinal match against each member's XML string; when nothing matches,
        /// result is Normal and false is returned. Members without the attribute give an empty
        /// string, so an empty s matches the first such member.
        /// </summary>
        public static bool TryParseStringValue(string s, out TestBehavior result)
        {
            foreach (TestBehavior item in System.Enum.GetValues(typeof(TestBehavior)))
            {
                if (item.ToXmlString().Equals(s))
                {
                    result = item;
                    return true;
                }
            }

            result = TestBehavior.Normal;
            return false;
        }

        /// <summary>
        /// Same scan against display strings, with the same Normal fallback on failure.
        /// </summary>
        public static bool TryParseDisplayValue(string s, out TestBehavior result)
        {
            foreach (TestBehavior item in System.Enum.GetValues(typeof(TestBehavior)))
            {
                if (item.ToDisplayValue().Equals(s))
                {
                    result = item;
                    return true;
                }
            }

            result = TestBehavior.Normal;
            return false;
        }
    }
}
