/*
 * Maps PortShape values to XML text through StringValueAttribute and back again; PortAppearance
 * calls ParseString when it imports its Shape node and ToXmlString when it writes XML.
 */
using EVRALIX.Enums;
using System;
using System.Reflection;


namespace EVRALIX.Project.Design.ports;

    /// <summary>
    /// Extensions with Enum
    /// </summary>
    public static class PortShapeExtensions
    {
        public static string ToXmlString(this PortShape val)
        {
            // Values without a named member produce no field, so they get an empty string.
            FieldInfo fi = val.GetType().GetField(val.ToString());
            if(fi == null)
             return  string.Empty;

            StringValueAttribute[] attributes =
               (StringValueAttribute[])fi.GetCustomAttributes(
                       typeof(StringValueAttribute),
                       false
               );
            if(attributes.Length==0)return "";
           return  attributes[0].StringValue;
        }
    }

    public class PortShapeClass
    {
        public static PortShape ParseString(string val)
        {
            PortShape[] vals = (PortShape[])Enum.GetValues(typeof(PortShape));

            foreach(PortShape val1 in vals)
            {
                 // The match is exact and case-sensitive, and the first equal member is returned.
                 if( val1.ToXmlString().Equals(val))
                   return val1;
            }

            // Unknown or null text gives Circle, the same shape that PortAppearance.Initialize
            // sets.
            return PortShape.Circle;
        }
    }
