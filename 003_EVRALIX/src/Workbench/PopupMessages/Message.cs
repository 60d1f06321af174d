/*
 * Converts MessageDisplayStyle values to and from strings, using the StringValueAttribute and
 * DisplayValueAttribute placed on each enum field. The extension methods find the field that
 * matches the value's name and return the first attribute's text. If the field or the attribute is
 * missing, they return an empty string. The parse methods try every enum value and compare its
 * ToXmlString result with the input. If nothing matches, they fall back to CaptionAndText.
 */
using System;
using System.ComponentModel.Design;
using System.Text.Json;
using EVRALIX.Enums;
using EVRALIX.Utility;
using SkiaSharp;

namespace EVRALIX.Workbench.PopupMessages
{
	public static class MessageDisplayStyleExtensions
	{
		public static string ToXmlString(this MessageDisplayStyle val)
		{
			// GetField returns null when the value is not a declared member, for example an
			// integer cast to the enum, so that case returns an empty string.
			System.Reflection.FieldInfo fieldInfo = val.GetType().GetField(val.ToString());
			if (fieldInfo == null)
			{
				return string.Empty;
			}

			// Inherited attributes are not searched, and only the first match is read.
			StringValueAttribute[] attributes = (StringValueAttribute[])fieldInfo.GetCustomAttributes(typeof(StringValueAttribute), false);

			if (attributes.Length == 0)
			{
				return "";
			}
			else
			{
				return attributes[0].StringValue;
			}
		}

		public static string ToDisplayValue(this MessageDisplayStyle val)
		{
			System.Reflection.FieldInfo fieldInfo = val.GetType().GetField(val.ToString());
			if (fieldInfo == null)
			{
				return string.Empty;
			}

			DisplayValueAttribute[] attributes = (DisplayValueAttribute[])fieldInfo.GetCustomAttributes(typeof(DisplayValueAttribute), false);

			if (attributes.Length == 0)
			{
				return "";
			}
			else
			{
				return attributes[0].DisplayValue;
			}
		}
	}

	public class MessageDisplayStyleClass
	{
		public static MessageDisplayStyle ParseString(string val)
		{
			// The comparison is ordinal and case-sensitive. A null input never matches and falls
			// through to the CaptionAndText default.
			foreach (MessageDisplayStyle output in Enum.GetValues(typeof(MessageDisplayStyle)))
			{
				if (output.ToXmlString().Equals(val))
				{
					return output;
				}
			}

			return MessageDisplayStyle.CaptionAndText;
		}

		public static bool TryParseString(string s, out MessageDisplayStyle result)
		{
			foreach (MessageDisplayStyle output in Enum.GetValues(typeof(MessageDisplayStyle)))
			{
				if (output.ToXmlString().Equals(s))
				{
					result = output;
					return true;
				}
			}

			// CaptionAndText is set even on a miss, so callers must check the returned bool to
			// tell a miss from a real match.
			result = MessageDisplayStyle.CaptionAndText;
			return false;
		}
	}
}
