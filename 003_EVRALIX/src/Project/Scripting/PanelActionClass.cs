/*
 * Converts PanelAction values to and from text tags attached to each enum member. The extension
 * methods use reflection to read the member's StringValueAttribute or DisplayValueAttribute, and
 * the parser methods test every enum value against the input text. Parsing relies on the extension
 * methods, so a member whose tag is missing or shared with another member cannot be found reliably
 * from its text.
 */
using System.Reflection;
using System;
using EVRALIX.Enums;

    namespace EVRALIX.Project.Scripting
    {

    public static class PanelActionExtensions
        {
            public static string ToXmlString(this PanelAction val)
            {
                // Enum.ToString returns the member name, which is also the name of its backing
                // static field. A value that matches no defined member prints as a number, finds
                // no field and gives an empty string.
                FieldInfo fi = val.GetType().GetField(val.ToString());
                if (fi == null)
                    return string.Empty;

                StringValueAttribute[] attributes = (StringValueAttribute[])fi.GetCustomAttributes(typeof(StringValueAttribute), false);

                if (attributes.Length == 0)
                    return "";
                else
                    return attributes[0].StringValue;

            }

            public static string ToDisplayString(this PanelAction val)
            {
                FieldInfo fi = val.GetType().GetField(val.ToString());
                if (fi == null)
                    return string.Empty;

                DisplayValueAttribute[] attributes = (DisplayValueAttribute[])fi.GetCustomAttributes(typeof(DisplayValueAttribute), false);

                if (attributes.Length == 0)
                    return "";
                else
                    return attributes[0].DisplayValue;

            }
        }


        public class PanelActionClass
        {
            public static PanelAction ParseXMLString(string val)
            {
                // The comparison is an exact, case-sensitive ordinal match. If two members share a
                // tag, the one that comes first in Enum.GetValues order is returned.
                foreach (PanelAction myAct in Enum.GetValues(typeof(PanelAction)))
                {
                    if (myAct.ToXmlString().Equals(val))
                    {
                        return myAct;
                    }
                }
                // When nothing matches, including null input, the method returns
                // OpenAtSpecifiedPosition instead of throwing, so callers cannot tell unknown text
                // from that action.
                return PanelAction.OpenAtSpecifiedPosition;
            }
            public static PanelAction ParseDisplayString(string val)
            {
                foreach (PanelAction myAct in Enum.GetValues(typeof(PanelAction)))
                {
                    if (myAct.ToDisplayString().Equals(val))
                    {
                        return myAct;
                    }
                }

                return PanelAction.OpenAtSpecifiedPosition;
            }


        }
    }
