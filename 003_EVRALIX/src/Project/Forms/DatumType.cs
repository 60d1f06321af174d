using System;
using EVRALIX.Enums;

namespace EVRALIX.Project.Forms
{
	/// <summary>
	/// Values 0 to 3 are missing-data codes and 101 onward are valid data types; the numbers are
	/// explicit and should stay fixed.
	/// </summary>
	// enum DatumType is declared once, in Project/Design/Enums.cs (the members the callers use).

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
