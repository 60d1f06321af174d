/*
 * Maps ShapeDirection values to their XML text through the StringValueAttribute on each enum
 * field. ParseString maps text back by checking every enum value.
 */
using System;
using System.Linq;
using System.Reflection;
using EVRALIX.Enums;

namespace EVRALIX.Draw.Shapes
{
	public static class ShapeDirectionExtensions
	{
		public static string ToXmlString(this ShapeDirection val)
		{
			// Use Reflection to get StringValue string from attribute
			FieldInfo info = val.GetType().GetField(val.ToString());
			if (info == null)
				return string.Empty;
			StringValueAttribute[] attr = (StringValueAttribute[])info.GetCustomAttributes(typeof(StringValueAttribute), false);
			// A field without the attribute maps to the empty string rather than throwing.
			if (attr.Length == 0)
				return string.Empty;
			return attr[0].StringValue;
		}
	}

	public class ShapeDirectionClass
	{
		public static ShapeDirection ParseString(string val)
		{
			foreach (ShapeDirection dir in Enum.GetValues(typeof(ShapeDirection)))
			{
				if (dir.ToXmlString().Equals(val))
				{
					return dir;
				}
			}
			// Text that matches no value exactly, including null or text in a different case,
			// falls back to Left.
			return ShapeDirection.Left;
		}
	}
}
