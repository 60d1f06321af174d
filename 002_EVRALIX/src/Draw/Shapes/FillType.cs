/*
 * Maps FillType values to their XML text through the StringValueAttribute on each enum field, and
 * maps text back by scanning every value.
 */
using System;
using EVRALIX.Enums;
using System.Reflection;

namespace EVRALIX.Draw.Shapes
{
	public static class FillTypeExtensions
	{
		public static string ToXmlString(this FillType val)
		{
			// Use Reflection to get StringValue string from attribute
			FieldInfo info = val.GetType().GetField(val.ToString());
			// A value with no matching enum field, or with no attribute, maps to the empty string.
			if (info == null)
				return string.Empty;
			StringValueAttribute[] attr = (StringValueAttribute[])info.GetCustomAttributes(typeof(StringValueAttribute), false);
			if (attr.Length == 0)
				return string.Empty;
			return attr[0].StringValue;
		}
	}

	public class FillTypeClass
	{
		public static FillType ParseString(string val)
		{
			foreach (FillType type in Enum.GetValues(typeof(FillType)))
			{
				if (type.ToXmlString().Equals(val))
				{
					return type;
				}
			}
			// Text that matches nothing, or null, falls back to Solid. Matching is exact and
			// case-sensitive.
			return FillType.Solid;
		}
	}
}
