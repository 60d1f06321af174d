using System;
using Avalonia;
using EVRALIX.Project;
using EVRALIX.Project.Design;
using EVRALIX.Project.Types;
using System.Reflection;
using EVRALIX.Enums;

namespace EVRALIX.Project.Design.symbols
{
     #region ImageTypeExtensions Class 
     /// <summary>
     /// The Image Extensions Class to extend methods of the ImageType defined for an object
     /// </summary>
     public static class ImageTypeExtensions
    {
          /// <summary>
          /// Convert ImageType to a String for XML Use
          /// </summary>
          /// <param name="val"> The current ImageType value </param>
          /// <returns> Value of ImageType as a string </returns> 
          public static string ToXmlString(this ImageType val)
          {
               // A value with no named member returns an empty string rather than throwing.
               FieldInfo fi = val.GetType().GetField(val.ToString());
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
     }
     #endregion ImageType Extensions Class

     /// <summary>
     /// Class to handle Image Type Enumerator
     /// Call to convert a string to a Image Type ;Description;
     /// </summary>
     public class ImageTypeClass
	{
          #region ImageType ParseString(string val)
          public static ImageType ParseString(string val)
          {
               // Input is lowercased before matching, so this only finds members whose StringValue
               // is all lowercase. A null val throws here.
               string lower = val.ToLowerInvariant();
               foreach (ImageType vt in Enum.GetValues(typeof(ImageType)))
               {
                    if (vt.ToXmlString().Equals(lower))
                    { return vt; }
               }
               // Any unmatched string falls back to BMP.
               return ImageType.BMP;
          }
          #endregion ImageType ParseString(string val)
     }
}
