/*
 * Converts PortType values to and from the XML text held in each member's StringValueAttribute;
 * ParseString reverses ToXmlString by trying members in Enum.GetValues order.
 */
using EVRALIX.Enums;
using System;
using System.Reflection;


namespace EVRALIX.Project.Design.ports;

    /// <summary>
    /// Extensions with Enum
    /// </summary>
    public static class PortTypeExtensions
    {
        public static string ToXmlString(this PortType val)
        {
            FieldInfo fi = val.GetType().GetField(val.ToString());
            if(fi == null)
             return  string.Empty;

            StringValueAttribute[] attributes =
               (StringValueAttribute[])fi.GetCustomAttributes(
                       typeof(StringValueAttribute),
                       false
               );
            // A member with no attribute has empty XML text.
            if(attributes.Length==0)return "";
           return  attributes[0].StringValue;
        }
    }

    public class PortTypeClass
    {
        public static PortType ParseString(string val)
        {
            PortType[] vals = (PortType[])Enum.GetValues(typeof(PortType));

            foreach(PortType val1 in vals)
            {
                 // Equals here is ordinal and case-sensitive, and a null input never matches.
                 if( val1.ToXmlString().Equals(val))
                   return val1;
            }

            // Unmatched text falls back to Unused.
            return PortType.Unused;
        }
    }
