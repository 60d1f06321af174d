using System;
using System.Reflection;

using EVRALIX.Enums;

namespace EVRALIX.Project.Design
{
	#region ViewTypeExtensions Class

     /// <summary>
     /// The View Type Class to extend methods of the ViewType defined for an object
     /// </summary>
	public static class ViewTypeExtensions
	{
          /// <summary>
          /// Convert ViewType to a String for XML use
          /// </summary>
          /// <param name="val"> The current ViewType value </param>
          /// <returns> Value of ViewType as a string </returns> 
		public static string ToXmlString(this ViewType val)
		{
			// GetField returns null for a value with no named member, such as a cast integer,
			// which maps to an empty string.
			FieldInfo fi = val.GetType().GetField(val.ToString());
			if (fi == null)
			{ return string.Empty; }

			StringValueAttribute[] attributes = (StringValueAttribute[])fi.GetCustomAttributes(typeof(StringValueAttribute),false);
			// A member without a StringValue attribute also maps to an empty string, so it can
			// never be parsed back.
			if (attributes.Length > 0)
			{ return attributes[0].StringValue; }
			else
			{ return "";}
		}
	}
	#endregion ViewTypeExtensions Class

	/// <summary>
	/// Class to handle ViewType Enumerator
	/// Call to convert a string to a ViewType ;Description;
	/// </summary>
	public class ViewTypeClass
	{
		#region ViewType ParseString(string val)
		public static ViewType ParseString(string val)
		{
			// Comparison is exact and case-sensitive; any string that matches no member falls back
			// to Other.
			foreach (ViewType vt in Enum.GetValues(typeof(ViewType)))
			{
				if (vt.ToXmlString().Equals(val))
				{ return vt; }
			}
			return ViewType.Other;
		}
		#endregion ViewType ParseString(string val)
	}

}
