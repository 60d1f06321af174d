namespace EVRALIX.Project.Views
{
	using System;
	using System.Reflection;
	using System.Text;

	using EVRALIX.Enums;

	/// <summary>
	/// Extension methods for the DiagnosticOpenMode Enum that will allow us to convert the Enum to and from a string value.  We use a string value here
	/// as the .Net Enum values contain spaces which cannot be used in XML elements or attributes for the Enum's values.
	/// </summary>
	public static class DiagnosticOpenModeClass
	{
		/// <summary>
		/// Given a DiagnosticOpenMode Enum this method returns a string that represents the Enum which can be used in XML.
		/// Combined modes are separated by '|' chars.
		/// </summary>
		/// <param name="val"></param>
		/// <returns>A string that when converted will represent the modes in the DiagnosticOpenMode enum.</returns>
		public static string ToXmlString(this DiagnosticOpenMode val)
		{
			StringValueAttribute[] attributes;

			// None has no bits set, so the bit loop would produce nothing for it; its own
			// attribute text is looked up directly.
			if (val == DiagnosticOpenMode.None)
			{
				var info = val.GetType().GetField(val.ToString());

				if (info == null)
				{
					return string.Empty;
				}

				attributes = (StringValueAttribute[]) info.GetCustomAttributes(typeof(StringValueAttribute), false);

				return attributes.Length > 0 ? attributes[0].StringValue : "";
			}

			var sb = new StringBuilder();

			#region Bits combined as a flag
			var flag = 1;
			// Only the four single-bit values 1, 2, 4 and 8 are checked, in that order. For
			// example, 5 gives the strings for 1 and 4 joined as "a|b". Bits at 16 and above are
			// dropped.
			for (var i = 1; i < 5; i++)
			{
				var mode = (DiagnosticOpenMode) flag;
				flag *= 2;

				if (HasMode(val, mode))
				{
					var info = mode.GetType().GetField(mode.ToString());

					// A set bit with no named member ends the whole conversion with an empty
					// string, discarding any names already built.
					if (info == null)
					{
						return string.Empty;
					}

					attributes = (StringValueAttribute[])info.GetCustomAttributes(typeof(StringValueAttribute), false);

					// Members without a StringValueAttribute are left out of the output.
					if (attributes.Length == 0)
					{
						continue;
					}

					if (sb.Length > 0)
					{
						sb.Append('|');
					}

					sb.Append(attributes[0].StringValue);
				}
			}
			#endregion

			return sb.ToString();
		}

		/// <summary>
		/// Determines if a mode exists within a bitnumber representation of DiagnosticOpenMode.
		/// </summary>
		/// <param name="val">The bitset to check.</param>
		/// <param name="mode">The mode to look for in the bitset.</param>
		/// <returns>True if the mode is in the bitset, false if not.</returns>
		public static bool HasMode(this DiagnosticOpenMode val, DiagnosticOpenMode mode) => (val & mode) > 0;

		/// <summary>
		/// Given a string that represents an DiagnosticOpenMode value, returns the DiagnosticOpenMode Enum that corresponds
		/// to that string.
		/// </summary>
		/// <param name="val">A string that represents a DiagnosticOpenMode.</param>
		/// <returns>The correct DiagnosticOpenMode corresponding to the given string.</returns>
		public static DiagnosticOpenMode ParseString(string val)
		{
			// Throws on null. Each piece is compared exactly, so pieces with spaces or different
			// case add nothing.
			var list = val.Split('|');
			StringValueAttribute[] attributes;

			var ret = DiagnosticOpenMode.None;

			// Unknown pieces and the None text add no bits, so a fully unrecognised string parses
			// to None.
			foreach (var item in list)
			{
				#region Bits combined as a flag
				int flag = 1;
				// Only the same four single bits that ToXmlString writes are recognised, keeping
				// the two conversions symmetric.
				for (int i = 1; i < 5; i++)
				{
					var mode = (DiagnosticOpenMode) flag;
					flag *= 2;

					var info = mode.GetType().GetField(mode.ToString());

					if (info != null)
					{
						attributes = (StringValueAttribute[])info.GetCustomAttributes(typeof(StringValueAttribute), false);
						if (attributes.Length > 0 && attributes[0].StringValue.Equals(item))
						{
							ret = ret | mode;
						}
					}
				}
				#endregion
			}

			return ret;
		}
	}
}
