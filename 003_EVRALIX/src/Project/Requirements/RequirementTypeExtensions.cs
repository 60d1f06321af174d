/*
 * Maps RequirementType members to and from the string in each member's StringValueAttribute;
 * parsing scans every member and compares its mapped string.
 */
using EVRALIX.Enums;
using System.Reflection;

namespace EVRALIX.Project.Requirements
{
  public static class RequirementTypeExtensions
  {
    public static string ToXmlString(this RequirementType val)
    {
      // A value with no named member, such as a cast integer, gives null here and so an empty
      // string.
      FieldInfo? fi = val.GetType().GetField(val.ToString());

      if (fi == null)
      {
        return string.Empty;
      }

      StringValueAttribute[]? attributes = (StringValueAttribute[]?)fi.GetCustomAttributes(typeof(StringValueAttribute), false);

      if (attributes?.Length == 0)
      {
        return "";
      }

      return attributes![0].StringValue;
    }
  }

  public class RequirementTypeClass
  {
    public static RequirementType ParseString(string val)
    {
      foreach (RequirementType value in Enum.GetValues(typeof(RequirementType)))
      {
        // string.Equals is ordinal and case-sensitive; the first match wins, otherwise
        // Unspecified.
        if (value.ToXmlString().Equals(val))
        {
          return value;
        }
      }
      return RequirementType.Unspecified;
    }
  }
}
