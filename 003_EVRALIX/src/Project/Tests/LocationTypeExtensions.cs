using EVRALIX.Enums;
using System.Reflection;

/*
 * LocationType.cs 
 * 
 * Description:
 *      This class defines the enumerations and extension methods for the 
 *      <Location Type=""> XML items.
 * 
 ***********************************************************************/
namespace EVRALIX.Project.Tests
{

    /// <summary>
    /// This class defines the extension methods to convert from the enumerations 
    /// to the XML actual strings.
    /// </summary>
    public static class LocationTypeExtensions
    {
        /// <summary>
        /// This method returns the string value of the option.
        /// </summary>
        /// <param name="val">enumeration input</param>
        /// <returns>string found in XML</returns>
        public static string ToXmlString(this LocationType val)
        {
            // Gets the Attribute Instance
            FieldInfo fieldInfo = val.GetType().GetField(val.ToString());
            // Every member has a StringValue attribute or none; a member without one maps to an
            // empty string.
            if (fieldInfo == null)
                return string.Empty;
            // Gets the StringValue Attributes
            StringValueAttribute[] attribs 
                = (StringValueAttribute[])fieldInfo.GetCustomAttributes(
                typeof(StringValueAttribute), false);

            // Return the first if there was a match.
            return attribs.Length > 0 ? attribs[0].StringValue : "";
        }
    }

    /// <summary>
    /// This class is a static class implementation to convert FROM
    /// xml strings TO enumerations.  This class is used in the
    /// reading of Xml files.
    /// </summary>
    public class LocationTypeClass
    {
        /// <summary>
        /// This method converts an Xml Location Type to an enumeration.
        /// Default is IoObject when no match is found.
        /// </summary>
        /// <param name="val">Xml string value</param>
        /// <returns>LocationType enumeration</returns>
        public static LocationType ParseString(string val)
        {
            // Matching is exact and case sensitive, in declaration order.
            foreach (LocationType lt in Enum.GetValues(typeof(LocationType)))
            {
                if (LocationTypeExtensions.ToXmlString(lt).Equals(val))
                {
                    return lt;
                }
            }
            // Unknown or empty strings fall back silently to IoObject, so a bad value cannot be
            // told from a real IoObject.
            return LocationType.IoObject;
        }
    }
}
