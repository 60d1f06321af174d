/*
 * Converts MessageIcon values to and from strings and icon indexes. Each conversion reads an
 * attribute from the enum field named by the value. ToXmlString uses StringValueAttribute,
 * ToDisplayValue uses DisplayValueAttribute, and ToMessageIndex uses IndexAttribute. When the
 * field or attribute is missing, the string methods return an empty string and the index method
 * returns -1. Both parse methods try every enum value against the XML string and fall back to
 * None.
 */
using EVRALIX.Enums;

namespace EVRALIX.Workbench.PopupMessages
{
	public static class MessageIconExtensions
	{
		public static string ToXmlString(this MessageIcon val)
		{
			System.Reflection.FieldInfo fieldInfo = val.GetType().GetField(val.ToString());
			if (fieldInfo == null)
			{
				return string.Empty;
			}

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

		public static string ToDisplayValue(this MessageIcon val)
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

		/// <summary>
		/// A result of -1 covers two cases: the value is not a declared member, or its field has no
		/// IndexAttribute.
		/// </summary>
		public static int ToMessageIndex(this MessageIcon val)
		{
			System.Reflection.FieldInfo fieldInfo = val.GetType().GetField(val.ToString());
			if (fieldInfo == null)
			{
				return -1;
			}

			IndexAttribute[] attributes = (IndexAttribute[])fieldInfo.GetCustomAttributes(typeof(IndexAttribute), false);

			if (attributes.Length == 0)
			{
				return -1;
			}
			else
			{
				return attributes[0].Index;
			}
		}
	}

	public class MessageIconClass
	{
		public static MessageIcon ParseString(string val)
		{
			foreach (MessageIcon output in System.Enum.GetValues(typeof(MessageIcon)))
			{
				// Both sides are lowercased, so this match ignores case, unlike TryParseString.
				// The call to val.ToLower() means val must not be null here.
				if (output.ToXmlString().ToLower().Equals(val.ToLower()))
				{
					return output;
				}
			}

			return MessageIcon.None;
		}

		public static bool TryParseString(string s, out MessageIcon result)
		{
			foreach (MessageIcon output in System.Enum.GetValues(typeof(MessageIcon)))
			{
				// This comparison is exact and case-sensitive, so an input that ParseString would
				// accept with different letter case fails here and returns false with None.
				if (output.ToXmlString().Equals(s))
				{
					result = output;
					return true;
				}
			}

			result = MessageIcon.None;
			return false;
		}
	}
}
