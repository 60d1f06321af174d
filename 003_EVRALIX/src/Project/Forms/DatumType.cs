using System;
using EVRALIX.Enums;

namespace EVRALIX.Project.Forms
{
	/// <summary>
	/// Values 0 to 3 are missing-data codes and 101 onward are valid data types; the numbers are
	/// explicit and should stay fixed.
	/// </summary>
	public enum DatumType
	{
		[StringValue("Missing Values")] MissingValues = 0,
		[StringValue("Not Applicable")] NotApplicable = 1,
		[StringValue("No Response")] NoResponse = 2,
		[StringValue("Inconsistent")] Inconsistent = 3,
		[StringValue("Valid Boolean")] ValidBoolean = 101,
		[StringValue("Valid Character")] ValidCharacter = 102,
		[StringValue("Valid DateAndTime")] ValidDateAndTime = 103,
		[StringValue("Valid Integer")] ValidInteger = 104,
		[StringValue("Valid Number")] ValidNumber = 105,
		[StringValue("Valid Text")] ValidText = 106,
		[StringValue("Valid Time")] ValidTime = 107,
	}

	public static class DatumTypeExtensions
	{
		/// <summary>
		/// Returns the string associated with the Enum value.
		/// </summary>
		public static String ToDescription(this DatumType val)
		{
			// Looks up the enum field by name, so a numeric value with no declared member returns
			// an empty string.
			var field = val.GetType().GetField(val.ToString());
			if (field == null) return string.Empty;
			var attributes = (StringValueAttribute[])field.GetCustomAttributes(typeof(StringValueAttribute), false);
			// Members without a StringValue attribute return an empty string, not their name.
			return (attributes.Length > 0) ? attributes[0].StringValue : string.Empty;
		}
	}
}
