using EVRALIX.Enums;
using System;
using System.Linq;

namespace EVRALIX.Project.Diagnostics
{

  /// <summary>
  /// Provides a method of linking a "string" to a enum values. Useful when parsing an Xml file, or searching for a enum by string instead of value.
  /// </summary>
  public static class InputTypeExtensions
  {
    /// <summary>
    /// Provides a method to return the string value assigned to the InputType. Useful when trying to save the enum as a string in a text file.
    /// </summary>
    /// <param name="val">The InputType enum to evaluate.</param>
    /// <returns></returns>
    public static string ToXmlString(this InputType val)
    {
      // Values not declared in the enum have no field and map to an empty string.
      System.Reflection.FieldInfo fi = val.GetType().GetField(val.ToString());
      if (fi == null)
        return string.Empty;
      var attributes = (StringValueAttribute[])fi.GetCustomAttributes(typeof(StringValueAttribute), false);
      return (attributes.Length > 0) ? attributes[0].StringValue : "";
    }
  }

  /// <summary>
  /// A class used to convert a input type string to a input type enum.
  /// </summary>
  public class InputTypeClass
  {
    /// <summary>
    /// Interprets a string (typically parsed from the xml file) and find the input type enum that matches the string.
    /// </summary>
    /// <param name="val">The string to parse.</param>
    /// <returns></returns>
    public static InputType ParseString(string val)
    {
      // Matching is exact and case-sensitive; null or unmatched text gives Unknown.
      foreach (InputType value in (InputType[])Enum.GetValues(typeof(InputType)))
      {
        if (value.ToXmlString().Equals(val))
          return value;
      }
      return InputType.Unknown;
    }
  }
}
