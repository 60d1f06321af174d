/*
 * Converts ArrowType values to and from XML text through the StringValueAttribute on each member;
 * parsing scans all members and compares the input with ToXmlString.
 */
using EVRALIX.Enums;
using System;
using System.Reflection;


namespace EVRALIX.Project.Design.nets;

    /// <summary>
    /// Extensions with Enum
    /// </summary>
    public static class ArrowTypeExtensions
    {
        public static string ToXmlString(this ArrowType val)
        {
            FieldInfo fi = val.GetType().GetField(val.ToString());
            if(fi == null)
             return  string.Empty;

            StringValueAttribute[] attributes =
               (StringValueAttribute[])fi.GetCustomAttributes(
                       typeof(StringValueAttribute),
                       false
               );
            // Members that lack the attribute map to an empty string.
            if(attributes.Length==0)return "";
           return  attributes[0].StringValue;
        }
    }

    public class ArrowTypeClass
    {
        public static ArrowType ParseString(string val)
        {
            ArrowType[] vals = (ArrowType[])Enum.GetValues(typeof(ArrowType));

            foreach(ArrowType val1 in vals)
            {
                 // This is a case-sensitive ordinal match, and the first member in Enum.GetValues
                 // order wins.
                 if( val1.ToXmlString().Equals(val))
                   return val1;
            }

            // No match falls back to None.
            return ArrowType.None;
        }
    }
