/*
 * Provides string conversions for three subset enums: SelectionSetItemType, SubsetOperator and
 * SubsetRootFailureType. Each extension class reads an enum field's StringValue or DisplayValue
 * attribute through reflection. It returns an empty string when the field or attribute is absent.
 * Each TryParseString scans the members for an exact, case-sensitive match on the XML token. On a
 * failed match it still assigns a fallback to the out parameter but returns false, so callers can
 * tell a real match from the default. No display-string parsing is offered here, unlike the
 * scripting enums.
 */
namespace EVRALIX.Project.Subsets
{
    public static class SelectionSetItemTypeExtensions
    {
        public static string ToXmlString(this SelectionSetItemType val)
        {
            // For an undefined numeric value, ToString gives digits, no field carries that name,
            // and the method returns empty.
            System.Reflection.FieldInfo fieldInfo = val.GetType().GetField(val.ToString());
            if (fieldInfo == null)
                return string.Empty;

            EVRALIX.Enums.StringValueAttribute[] s = (EVRALIX.Enums.StringValueAttribute[])fieldInfo.GetCustomAttributes(typeof(EVRALIX.Enums.StringValueAttribute), false);

            // Only the first attribute counts; with none, the token is empty.
            if (s.Length == 0)
                return "";
            else
                return s[0].StringValue;
        }

        public static string ToDisplayValue(this SelectionSetItemType val)
        {
            System.Reflection.FieldInfo fieldInfo = val.GetType().GetField(val.ToString());
            if (fieldInfo == null)
                return string.Empty;

            EVRALIX.Enums.DisplayValueAttribute[] s = (EVRALIX.Enums.DisplayValueAttribute[])fieldInfo.GetCustomAttributes(typeof(EVRALIX.Enums.DisplayValueAttribute), false);

            if (s.Length == 0)
                return "";
            else
                return s[0].DisplayValue;
        }
    }

    public static class SelectionSetItemTypeClass
    {
        /// <summary>
        /// The first member in declaration order whose token equals s wins, so a duplicated token
        /// always resolves to the earlier member.
        /// </summary>
        public static bool TryParseString(string s, out SelectionSetItemType result)
        {
            foreach (SelectionSetItemType value in System.Enum.GetValues(typeof(SelectionSetItemType)))
            {
                if (value.ToXmlString().Equals(s))
                {
                    result = value;
                    return true;
                }
            }
            // Item is assigned only because out parameters must be set; the false return is what
            // signals failure.
            result = SelectionSetItemType.Item;
            return false;
        }
    }

    public static class SubsetOperatorExtensions
    {
        public static string ToXmlString(this SubsetOperator val)
        {
            System.Reflection.FieldInfo fieldInfo = val.GetType().GetField(val.ToString());
            if (fieldInfo == null)
                return string.Empty;

            EVRALIX.Enums.StringValueAttribute[] s = (EVRALIX.Enums.StringValueAttribute[])fieldInfo.GetCustomAttributes(typeof(EVRALIX.Enums.StringValueAttribute), false);

            if (s.Length == 0)
                return "";
            else
                return s[0].StringValue;
        }

        /// <summary>
        /// Display labels serve presentation only; none of the TryParse methods accept them.
        /// </summary>
        public static string ToDisplayValue(this SubsetOperator val)
        {
            System.Reflection.FieldInfo fieldInfo = val.GetType().GetField(val.ToString());
            if (fieldInfo == null)
                return string.Empty;

            EVRALIX.Enums.DisplayValueAttribute[] s = (EVRALIX.Enums.DisplayValueAttribute[])fieldInfo.GetCustomAttributes(typeof(EVRALIX.Enums.DisplayValueAttribute), false);

            if (s.Length == 0)
                return "";
            else
                return s[0].DisplayValue;
        }
    }

    public static class SubsetOperatorClass
    {
        /// <summary>
        /// Works like the item-type parser, applied to SubsetOperator tokens.
        /// </summary>
        public static bool TryParseString(string s, out SubsetOperator result)
        {
            foreach (SubsetOperator value in System.Enum.GetValues(typeof(SubsetOperator)))
            {
                if (value.ToXmlString().Equals(s))
                {
                    result = value;
                    return true;
                }
            }
            // A failed parse gives Add, which only the return value separates from a genuine Add.
            result = SubsetOperator.Add;
            return false;
        }
    }

    public static class SubsetRootFailureTypeExtensions
    {
        public static string ToXmlString(this SubsetRootFailureType val)
        {
            System.Reflection.FieldInfo fieldInfo = val.GetType().GetField(val.ToString());
            if (fieldInfo == null)
                return string.Empty;

            EVRALIX.Enums.StringValueAttribute[] s = (EVRALIX.Enums.StringValueAttribute[])fieldInfo.GetCustomAttributes(typeof(EVRALIX.Enums.StringValueAttribute), false);

            if (s.Length == 0)
                return "";
            else
                return s[0].StringValue;
        }

        public static string ToDisplayValue(this SubsetRootFailureType val)
        {
            System.Reflection.FieldInfo fieldInfo = val.GetType().GetField(val.ToString());
            if (fieldInfo == null)
                return string.Empty;

            EVRALIX.Enums.DisplayValueAttribute[] s = (EVRALIX.Enums.DisplayValueAttribute[])fieldInfo.GetCustomAttributes(typeof(EVRALIX.Enums.DisplayValueAttribute), false);

            if (s.Length == 0)
                return "";
            else
                return s[0].DisplayValue;
        }
    }

    public static class SubsetRootFailureTypeClass
    {
        public static bool TryParseString(string s, out SubsetRootFailureType result)
        {
            foreach (SubsetRootFailureType value in System.Enum.GetValues(typeof(SubsetRootFailureType)))
            {
                if (value.ToXmlString().Equals(s))
                {
                    result = value;
                    return true;
                }
            }
            // Function is the fallback here, so check the return value before using result.
            result = SubsetRootFailureType.Function;
            return false;
        }
    }
}
