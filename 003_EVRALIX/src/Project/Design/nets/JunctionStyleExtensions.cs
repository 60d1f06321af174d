/*
 * Translates JunctionStyle values to and from their XML spelling, which is read by reflection from
 * StringValueAttribute; ParseString inverts ToXmlString by trying every member in turn.
 */
using EVRALIX.Enums;
using System;
using System.Reflection;


namespace EVRALIX.Project.Design.nets;

    /// <summary>
    /// Extensions with Enum
    /// </summary>
    public static class JunctionStyleExtensions
    {
        public static string ToXmlString(this JunctionStyle val)
        {
            // Looks up the member by its name, so a value that names no member finds no field.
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

    public class JunctionStyleClass
    {
        public static JunctionStyle ParseString(string val)
        {
            JunctionStyle[] vals = (JunctionStyle[])Enum.GetValues(typeof(JunctionStyle));

            foreach(JunctionStyle val1 in vals)
            {
                 // Only the first member whose text equals the input is returned, so duplicate
                 // attribute text makes later members unreachable by parsing.
                 if( val1.ToXmlString().Equals(val))
                   return val1;
            }

            // Unknown or null text yields NoJunctions.
            return JunctionStyle.NoJunctions;
        }
    }
