namespace EVRALIX.Project.Views
{
	using System;
	using System.Reflection;

	using EVRALIX.Enums;

	/// <summary>
	/// Extension methods for the DefaultViewType Enum that will allow us to convert the Enum to and from a string value.  We use a string value here
	/// as the .Net Enum values contain spaces which cannot be used in XML elements or attributes for the Enum's values.
	/// </summary>
	public static class DefaultViewTypeExtensions
	{
		/// <summary>
		/// Given a DefaultViewType Enum this method returns a string that represents the Enum which can be used in XML
		/// </summary>
		/// <param name="val"></param>
		/// <returns></returns>
		public static string ToXmlString(this DefaultViewType val)
		{
			// A value with no named field, such as an integer cast to the enum, gives null here
			// and maps to an empty string.
			var info = val.GetType().GetField(val.ToString());

			if (info == null)
			{
				return string.Empty;
			}

			// Only the first StringValueAttribute counts; a member without one also maps to an
			// empty string.
			var attributes = (StringValueAttribute[]) info.GetCustomAttributes(typeof(StringValueAttribute), false);
			return attributes.Length > 0 ? attributes[0].StringValue : string.Empty;
		}
	}

	/// <summary>
	/// Converts the string form of a DefaultViewType back to the Enum.
	/// </summary>
	public class DefaultViewTypeClass
	{
		/// <summary>
		/// Given a string that represents an DefaultViewType value, returns the DefaultViewType Enum that corresponds
		/// to that string.
		/// </summary>
		/// <param name="val">A string that represents a Default ViewType.</param>
		/// <returns>The correct DefaultViewType corresponding to the given string.</returns>
		public static DefaultViewType ParseString(string val)
		{
			// Matching is exact and case-sensitive against each member's XML string. Since null
			// and unknown text match nothing, they fall back to Design.
			foreach (DefaultViewType item in Enum.GetValues(typeof(DefaultViewType)))
			{
				if (item.ToXmlString().Equals(val))
				{
					return item;
				}
			}

			// An unmatched string is never reported as an error; it silently becomes Design.
			return DefaultViewType.Design;
		}
	}
}
