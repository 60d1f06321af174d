/*
 * Maps HexOrientation values to their XML text through the StringValueAttribute on each enum
 * field. Text is mapped back by comparing it with every value's string.
 */
using System;
using System.Reflection;
using EVRALIX.Enums;

namespace EVRALIX.Draw.Shapes
{
	public static class HexOrientationExtensions
	{
		public static string ToXmlString(this HexOrientation val)
		{
			// Use Reflection to get StringValue string from attribute
			FieldInfo info = val.GetType().GetField(val.ToString());
			if (info == null)
				return string.Empty;
			StringValueAttribute[] attr = (StringValueAttribute[])info.GetCustomAttributes(typeof(StringValueAttribute), false);
			// An enum field without the attribute gives an empty string. An empty input can
			// therefore match such a value in ParseString.
			if (attr.Length == 0)
				return "";
			return attr[0].StringValue;
		}
	}

	public class HexOrientationClass
	{
		public static HexOrientation ParseString(string val)
		{
			foreach (HexOrientation orient in Enum.GetValues(typeof(HexOrientation)))
			{
				if (orient.ToXmlString().Equals(val))
				{
					return orient;
				}
			}
			// Unknown text, null, or text differing only in case falls back to Flat.
			return HexOrientation.Flat;
		}
	}
}
