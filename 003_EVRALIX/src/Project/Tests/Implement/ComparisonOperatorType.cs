using EVRALIX.Enums;
using EVRALIX.Serialization;
using EVRALIX.Xml;

namespace EVRALIX.Project.Tests.Implement
{

	public static class ComparisonOperatoreClass
	{
		/// <summary>
		///	Gets the XML string value from the stringValue attribute for the specified enum.
		/// </summary>
		/// <param name="value">The value to get for.</param>
		/// <returns></returns>
		public static string ToXmlString(this ComparisonOperator val)
		{
			System.Reflection.FieldInfo? fieldInfo = val.GetType().GetField(val.ToString());

			if (fieldInfo == null) return string.Empty;

			StringValueAttribute[] attributes = (StringValueAttribute[])fieldInfo.GetCustomAttributes(typeof(StringValueAttribute), false);

			if (attributes.Length == 0) return "";

			return attributes[0].StringValue;
		}

		/// <summary>
		///	Gets the display value from the DescriptionAttribute for the specified enum, which is a string for UI.
		/// </summary>
		/// <param name="value">The value to get for.</param>
		/// <returns></returns>
		public static string ToDisplayValue(this ComparisonOperator val)
		        {
					System.Reflection.FieldInfo? fieldInfo = val.GetType().GetField(val.ToString());

					if (fieldInfo == null) return string.Empty;

					DisplayValueAttribute[] attributes = (DisplayValueAttribute[])fieldInfo.GetCustomAttributes(typeof(DisplayValueAttribute), false);

					if (attributes.Length == 0) return "";

					return attributes[0].DisplayValue;
				}
		/// <summary>
		/// Attempts to parse the XML string.
		/// </summary>
		/// <param name="val"></param>
		/// <param name="comparisonOperator"></param>
		/// <returns></returns>
		public static bool TryParseString(string val, out ComparisonOperator comparisonOperator)
        {
            foreach (ComparisonOperator t in Enum.GetValues(typeof(ComparisonOperator)))
            {
                // Case-sensitive match; an empty input matches the first member with no
                // StringValue, which is LT.
                if (ToXmlString(t).Equals(val))
                {
                    comparisonOperator = t;
                    return true;
                }
            }

            // On failure the out value is Unspecified and the caller keeps its existing operator.
            comparisonOperator = ComparisonOperator.Unspecified;
            return false;
        }

	}
}
