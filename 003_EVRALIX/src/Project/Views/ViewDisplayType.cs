using EVRALIX.Enums;
using Avalonia.Collections;
using System.Reflection;
using System;

namespace EVRALIX.Project.Views;

public static class ViewDisplayTypeExtensions
{
	/// <summary>
	/// Extension method to encapsulate the logic required to obtain the enum string value.
	/// </summary>
	/// <param name="val">The val.</param>
	public static string ToXmlString(this ViewDisplayType val)
	{
		// An undeclared enum value has no field, so it yields an empty string.
		FieldInfo? info = val.GetType().GetField(val.ToString());

		if (info == null)
		{
			return string.Empty;
		}

		StringValueAttribute[] attributes = (StringValueAttribute[])info.GetCustomAttributes(
				typeof(StringValueAttribute), false);
		return attributes.Length <= 0
			? ""
			: attributes[0].StringValue;
	}

	/// <summary>
	/// Reads the Description attribute as the display label, kept apart from the stored text.
	/// </summary>
	public static string ToDisplayString(this ViewDisplayType val)
	{
		FieldInfo? info = val.GetType().GetField(val.ToString());

		if (info == null)
		{
			return string.Empty;
		}

		DescriptionAttribute[] attributes = (DescriptionAttribute[])info.GetCustomAttributes(
			typeof(DescriptionAttribute), false);
		// Members without a Description give an empty label, not the enum name.
		return attributes.Length <= 0
			? ""
			: attributes[0].Description;
	}
}

/// <summary> provides additional management functions for a viewDisplayType instance.</summary>
public class ViewDisplayTypeClass
{
	/// <summary>
	/// Matching is exact and case-sensitive; the first member in declaration order wins.
	/// </summary>
	public static ViewDisplayType ParseString(string val)
	{
		foreach (ViewDisplayType type in Enum.GetValues(typeof(ViewDisplayType)))
		{
			if (type.ToXmlString().Equals(val))
			{
				return type;
			}
		}

		// Unknown or empty text defaults to Visible.
		return ViewDisplayType.Visible;
	}
}
