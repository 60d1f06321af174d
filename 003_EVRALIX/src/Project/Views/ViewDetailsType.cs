using EVRALIX.Enums;
using Avalonia.Collections;
using System.Reflection;
using System;

namespace EVRALIX.Project.Views;

public static class ViewDetailsTypeExtensions
{
	/// <summary>
	/// Extension method to encapsulate the logic required to obtain the enum string value.
	/// </summary>
	/// <param name="val">The val.</param>
	public static string ToXmlString(this ViewDetailsType val)
	{
		// Looks up the enum field by name; a value not declared on the enum finds no field and
		// yields an empty string.
		FieldInfo? info = val.GetType().GetField(val.ToString());

		if (info == null)
		{
			return string.Empty;
		}

		StringValueAttribute[]
			attributes = (StringValueAttribute[])info.GetCustomAttributes(
				typeof(StringValueAttribute), false);
		// Members without a StringValue attribute also map to an empty string, so several values
		// may share it.
		if (attributes.Length <= 0)
		{
			return "";
		}
		else
		{
			return attributes[0].StringValue;
		}
	}
}

/// <summary> provides additional management functions for a viewDetailsType instance.</summary>
public class ViewDetailsTypeClass
{
	/// <summary>
	/// Returns the first member whose stored text matches exactly, case-sensitively.
	/// </summary>
	public static ViewDetailsType ParseString(string val)
	{
		foreach (ViewDetailsType type in Enum.GetValues(typeof(ViewDetailsType)))
		{
			if (type.ToXmlString().Equals(val))
			{
				return type;
			}
		}

		// Unmatched, null or empty text falls back to Design rather than failing.
		return ViewDetailsType.Design;
	}
}
