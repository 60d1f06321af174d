using EVRALIX.Enums;
using System.Reflection;

namespace EVRALIX.Project.Tests.Results
{

	/// <summary>
	/// Extensions for the TestResultsType Enum
	/// </summary>
	public static class TestResultsTypeExtensions
	{
		/// <summary>
		///	Gets the XML string value from the stringValue attribute for the specified enum.
		/// </summary>
		/// <param name="val">The enum.</param>
		/// <returns>The string attribute or String.Empty</returns>
		public static string ToXmlString(this TestResultsType val)
		{
			// Enum fields and their attributes are found by reflection on the member name, so
			// renaming a member changes nothing here but moving an attribute does.
			FieldInfo? fieldInfo = val.GetType().GetField(val.ToString());

			if (fieldInfo == null) return string.Empty;

			StringValueAttribute[] attributes = (StringValueAttribute[])fieldInfo.GetCustomAttributes(typeof(StringValueAttribute), false);

			// An entry without a StringValue attribute yields an empty string, so ParseString can
			// never return it by match.
			if (attributes.Length == 0) return "";

			return attributes[0].StringValue;
		}

		/// <summary>
		///	Gets the display value from the DescriptionAttribute for the specified enum, which is a string for UI.
		/// </summary>
		/// <param name="value">The value to get for.</param>
		/// <returns></returns>
		public static string ToDescription(this TestResultsType val)
		{
			FieldInfo? fieldInfo = val.GetType().GetField(val.ToString());

			if (fieldInfo == null) return string.Empty;

			DescriptionAttribute[] attributes = (DescriptionAttribute[])fieldInfo.GetCustomAttributes(typeof(DescriptionAttribute), false);

			// An entry without a Description yields an empty string, so ParseDisplayString matches
			// it only against an empty input.
			if (attributes.Length == 0) return "";

			return attributes[0].Description;
		}
	}

	/// <summary>
	/// Static class of helper methods to parse TestResultsType from strings  
	/// </summary>
	public class TestResultsTypeClass
	{

		/// <summary>
		/// Test Results Type Parse XML string
		/// </summary>
		/// <param name="val"></param>
		/// <returns></returns>
		public static TestResultsType ParseString(string val)
		{
			// Matching is ordinal and case-sensitive; the first member whose XML string equals the
			// input wins.
			foreach (TestResultsType t in Enum.GetValues(typeof(TestResultsType)))
			{
				if (t.ToXmlString().Equals(val))
					return t;
			}
			// Unknown or null input falls back to the first member rather than failing, so a bad
			// XML value is silently read as EVRALIX.
			return TestResultsType.EVRALIX;
		}

		/// <summary>
		/// Test Results Type Parse via display string
		/// </summary>
		/// <param name="val"></param>
		/// <returns></returns>
		public static TestResultsType ParseDisplayString(string val)
		{
			foreach (TestResultsType t in Enum.GetValues(typeof(TestResultsType)))
			{
				if (t.ToDescription().Equals(val))
					return t;
			}
			// Same fallback as ParseString: an unrecognised display string maps to EVRALIX.
			return TestResultsType.EVRALIX;
		}
	}

}
