/*
 * Pairs each LabelStyle value with the XML text in its StringValueAttribute, and parses that text
 * back by comparing it with every member's ToXmlString result.
 */
using EVRALIX.Enums;
using System;
using System.Reflection;


namespace EVRALIX.Project.Design.nets;

    /// <summary>
    /// Extensions with Enum
    /// </summary>
    public static class LabelStyleExtensions
    {
        public static string ToXmlString(this LabelStyle val)
        {
            FieldInfo fi = val.GetType().GetField(val.ToString());
            if(fi == null)
             return  string.Empty;

            // Inherited attributes are not searched, and only the first attribute found is used.
            StringValueAttribute[] attributes =
               (StringValueAttribute[])fi.GetCustomAttributes(
                       typeof(StringValueAttribute),
                       false
               );
            if(attributes.Length==0)return "";
           return  attributes[0].StringValue;
        }
    }

    public class LabelStyleClass
    {
        public static LabelStyle ParseString(string val)
        {
            LabelStyle[] vals = (LabelStyle[])Enum.GetValues(typeof(LabelStyle));

            foreach(LabelStyle val1 in vals)
            {
                 // The scan covers all members and reads their attributes by reflection again on
                 // every call.
                 if( val1.ToXmlString().Equals(val))
                   return val1;
            }

            // Anything unmatched becomes NoLabels.
            return LabelStyle.NoLabels;
        }
    }
