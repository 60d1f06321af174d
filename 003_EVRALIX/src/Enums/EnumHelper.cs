using System.Reflection;

namespace EVRALIX.Enums
{
    /// <summary>
    /// Reads the attributes set on enum members.
    /// </summary>
    public static class EnumHelper
    {
        /// <summary>
        /// The member's DisplayValue, or its name when it has none.
        /// </summary>
        public static string GetDisplayValue(Enum value)
        {
            return Attribute<DisplayValueAttribute>(value)?.DisplayValue ?? value.ToString();
        }

        /// <summary>
        /// The member's DefaultBooleanValue, or false when it has none.
        /// </summary>
        public static bool GetDefaultBooleanValue(Enum value)
        {
            return Attribute<DefaultBooleanValueAttribute>(value)?.DefaultBooleanValue ?? false;
        }

        private static T Attribute<T>(Enum value) where T : Attribute
        {
            FieldInfo field = value.GetType().GetField(value.ToString());
            return field?.GetCustomAttribute<T>();
        }
    }
}
