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
        public static string GetDisplayValue(this Enum value)
        {
            return Attribute<DisplayValueAttribute>(value)?.DisplayValue ?? value.ToString();
        }

        /// <summary>
        /// The member's DefaultBooleanValue, or false when it has none.
        /// </summary>
        public static bool GetDefaultBooleanValue(this Enum value)
        {
            return Attribute<DefaultBooleanValueAttribute>(value)?.DefaultBooleanValue ?? false;
        }

        /// <summary>
        /// The member's DefaultAdminValue (a bool), or null when it has none.
        /// </summary>
        public static object GetDefaultAdminValue(this Enum value)
        {
            return Attribute<DefaultAdminValueAttribute>(value)?.DefaultAdminValue;
        }

        private static T Attribute<T>(Enum value) where T : Attribute
        {
            FieldInfo field = value.GetType().GetField(value.ToString());
            return field?.GetCustomAttribute<T>();
        }
    }
}
