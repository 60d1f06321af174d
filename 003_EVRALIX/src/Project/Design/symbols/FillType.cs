using System;
using Avalonia;
using EVRALIX.Project;
using EVRALIX.Enums;
using EVRALIX.Project.Design;



namespace EVRALIX.Project.Design.symbols
{
     #region FillTypeExtensions Class 
     /// <summary>
     /// The Fill Extensions Class to extend methods of the FillType defined for an object
     /// </summary>
     public static class FillTypeExtensions
    {
          /// <summary>
          /// Convert FillType to a String for XML Use
          /// </summary>
          /// <param name="val"> The current FillType value </param>
          /// <returns> Value of FillType as a string </returns> 
          public static string ToXmlString(this FillType val)
          {
               // A value with no named member returns an empty string rather than throwing.
               System.Reflection.FieldInfo fi = val.GetType().GetField(val.ToString());
               if (fi == null)
               { return string.Empty; }

               // Only the first StringValue attribute is used; a member without one maps to an
               // empty string.
               StringValueAttribute[] attributes = (StringValueAttribute[])fi.GetCustomAttributes(typeof(StringValueAttribute), false);
               if (attributes.Length > 0)
               { return attributes[0].StringValue; }
               else
               { return ""; }
          }

          /// <summary>
          /// Boolean function to indicate whether this value indicates FillType
          /// </summary>
          /// <param name="val"> The current FillType value </param>
          /// <returns> Boolean value which is false if FillType is None and true otherwise </returns> 

          public static bool IsFilled(this FillType val)
        {
            // Every value other than None counts as filled.
            return val != FillType.None;
        }
    }

     #endregion FillType Extensions Class

     /// <summary>
	/// Class to handle Fill Type Enumerator
	/// Call to convert a string to a Fill Type ;Description;
	/// </summary>
	public class FillTypeClass
	{

		#region FillType ParseString(string val)
		public static FillType ParseString(string val)
		{
			// Matching is exact and case-sensitive; an unmatched or empty string yields None.
			foreach (FillType vt in Enum.GetValues(typeof(FillType)))
			{
				if (vt.ToXmlString().Equals(val))
				{ return vt; }
			}
			return FillType.None;
		}
		#endregion FillType ParseString(string val)
     }
}
