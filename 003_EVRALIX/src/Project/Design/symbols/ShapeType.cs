using System;

using EVRALIX.Enums;

namespace EVRALIX.Project.Design.symbols
{
	#region ShapeTypeExtensions Class 
     /// <summary>
     /// The Shape Extensions Class to extend methods of the ShapeType defined for an object
     /// </summary>
     public static class ShapeTypeExtensions
	{
          /// <summary>
          /// Convert ShapeType to a String for XML use
          /// </summary>
          /// <param name="val"> The current ShapeType value </param>
          /// <returns> Value of ShapeType as a string </returns> 
          public static string ToXmlString(this ShapeType val)
		{
			// A value with no named member returns an empty string rather than throwing.
			System.Reflection.FieldInfo fi = val.GetType().GetField(val.ToString());
			if (fi == null)
			{ return string.Empty; }

			// Only the first StringValue attribute is used; a member without one maps to an empty
			// string.
			StringValueAttribute[] attributes = (StringValueAttribute[])fi.GetCustomAttributes(typeof(StringValueAttribute), false);
			if (attributes.Length > 0)
			{ return attributes[0].StringValue; }
			else
			{ return "";}
		}
	}
	#endregion ShapeType Extensions Class
	/// <summary>
	/// Class to handle Shape Type Enumerator
	/// Call to convert a string to an ShapeType ;Description;
	/// </summary>
	public class ShapeTypeClass
	{
		#region ShapeType ParseString(string val)
		public static ShapeType ParseString(string val)
		{
			// Matching is exact and case-sensitive; an unmatched string falls back to Frame.
			foreach (ShapeType vt in Enum.GetValues(typeof(ShapeType)))
			{
				if (vt.ToXmlString().Equals(val))
				{ return vt; }
			}
			return ShapeType.Frame;
		}
		#endregion ShapeType ParseString(string val)
	}
}
