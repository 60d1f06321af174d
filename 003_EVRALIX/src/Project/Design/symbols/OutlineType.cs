using System;
using EVRALIX.Enums;


namespace EVRALIX.Project.Design.symbols
{
     #region OutlineTypeExtensions Class 
     /// <summary>
     /// The Outline Extensions Class to extend methods of the OutlineType defined for an object
     /// </summary>
     public static class OutlineTypeExtensions
     {
          /// <summary>
          /// Convert OutlineType to a String for XML use
          /// </summary>
          /// <param name="val"> The current OutlineType value </param>
          /// <returns> Value of OutlineType as a string </returns> 
          public static string ToXmlString(this OutlineType val)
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
          /// Boolean function to indicate whether this value indicates OutlineType
          /// </summary>
          /// <param name="val"> The current OutlineType value </param>
          /// <returns> Boolean value which is false if OutlineType is None and true otherwise </returns> 

          public static bool IsOutlined(this OutlineType val)
          {
               // Every value other than None counts as outlined.
               return val != OutlineType.None;
          }
     }
     #endregion OutlineType Extensions Class

     /// <summary>
	/// Class to handle Outline Type Enumerator
	/// Call to convert a string to an OutlineType ;Description;
	/// </summary>
	public class OutlineTypeClass
	{

          #region OutlineType ParseString(string val)
          public static OutlineType ParseString(string val)
          {
               // Matching is exact and case-sensitive; an unmatched string yields None.
               foreach (OutlineType vt in Enum.GetValues(typeof(OutlineType)))
               {
                    if (vt.ToXmlString().Equals(val))
                    { return vt; }
               }
               return OutlineType.None;
          }
          #endregion OutlineType ParseString(string val)
     }
}
