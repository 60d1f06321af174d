using EVRALIX.Enums;
using EVRALIX.Serialization;
using EVRALIX.Xml;

namespace EVRALIX.Project.Tests.Implement
{

	public static class ArithmeticComparisonTypeClass
	{
		/// <summary>
		///	Gets the XML string value from the stringValue attribute for the specified enum.
		/// </summary>
		/// <param name="value">The value to get for.</param>
		/// <returns></returns>
		public static string ToXmlString(this ArithmeticComparisonType val)
		{
			System.Reflection.FieldInfo? fieldInfo = val.GetType().GetField(val.ToString());

			if (fieldInfo == null) return string.Empty;

			StringValueAttribute[] attributes = (StringValueAttribute[])fieldInfo.GetCustomAttributes(typeof(StringValueAttribute), false);

			if (attributes.Length == 0)
				return "";

			return attributes[0].StringValue;
		}

		/// <summary>
		///	Gets the display value from the DescriptionAttribute for the specified enum, which is a string for UI.
		/// </summary>
		/// <param name="value">The value to get for.</param>
		/// <returns></returns>
		public static string ToDisplayValue(this ArithmeticComparisonType val)
		{
			System.Reflection.FieldInfo? fieldInfo = val.GetType().GetField(val.ToString());

			if (fieldInfo == null) return string.Empty;

			// No member of this enum carries a DisplayValue attribute, so this returns an empty
			// string for every value.
			DisplayValueAttribute[] attributes = (DisplayValueAttribute[])fieldInfo.GetCustomAttributes(typeof(DisplayValueAttribute), false);

			if (attributes.Length == 0) return "";

			return attributes[0].DisplayValue;
		}

		/// <summary>
		/// Attempts to parse the XML string.
		/// </summary>
		/// <param name="val"></param>
		/// <param name="comparisonType"></param>
		/// <returns></returns>
		public static bool TryParseString(string val, out ArithmeticComparisonType comparisonType)
		{
			// Case-sensitive match on the XML string; null or unknown input returns false.
			foreach (ArithmeticComparisonType t in Enum.GetValues(typeof(ArithmeticComparisonType)))
			{
				if (ToXmlString(t).Equals(val))
				{
					comparisonType = t;
					return true;
				}
			}

			// The out value is Unspecified whenever parsing fails, so callers should check the
			// return value before using it.
			comparisonType = ArithmeticComparisonType.Unspecified;
			return false;
		}
	}
}
