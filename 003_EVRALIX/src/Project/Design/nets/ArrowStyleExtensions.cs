/*
 * Converts ArrowStyle values to and from their XML text, which comes from each member's
 * StringValueAttribute; ParseString matches its input against ToXmlString output, so both
 * directions agree.
 */
using EVRALIX.Enums;
using System;
using System.Reflection;


namespace EVRALIX.Project.Design.nets;

    /// <summary>
    /// Extensions with Enum
    /// </summary>
    public static class ArrowStyleExtensions
    {
        public static string ToXmlString(this ArrowStyle val)
        {
            // A value with no named member, such as a cast integer, gets a numeric name here, so
            // no field is found.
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

    public class ArrowStyleClass
    {
        public static ArrowStyle ParseString(string val)
        {
            ArrowStyle[] vals = (ArrowStyle[])Enum.GetValues(typeof(ArrowStyle));

            foreach(ArrowStyle val1 in vals)
            {
                 if( val1.ToXmlString().Equals(val))
                   return val1;
            }

            // Text that matches no member, including null, falls back to FilledArrows rather than
            // failing.
            return ArrowStyle.FilledArrows;
        }
    }
