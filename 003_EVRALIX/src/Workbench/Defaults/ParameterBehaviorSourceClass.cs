/*
 * Converts ParameterBehaviorSource values to their attribute-defined XML and display strings, and
 * parses such strings back. The To methods read the attributes through reflection, while the
 * TryParse methods compare against fixed lowercase literals. Changing an attribute string
 * therefore changes the output without changing what parsing accepts.
 */
using System;

using EVRALIX.Enums;

namespace EVRALIX.Workbench.Defaults
{
    public static class ParameterBehaviorSourceClass
    {
        public static string ToXmlString(this ParameterBehaviorSource val)
        {
            // A value that is not a named member has no matching field and gives an empty string.
            System.Reflection.FieldInfo fi = val.GetType().GetField(val.ToString());

            if (fi == null)
            {
                return String.Empty;
            }

            Enums.StringValueAttribute[] attributes = fi.GetCustomAttributes(typeof(Enums.StringValueAttribute), false) as Enums.StringValueAttribute[];

            if (attributes.Length == 0)
            {
                return "";
            }

            return attributes[0].StringValue;
        }

        public static string ToDisplayValue(this ParameterBehaviorSource value)
        {
            System.Reflection.FieldInfo fi = value.GetType().GetField(value.ToString());

            if (fi == null)
            {
                return String.Empty;
            }

            Enums.DisplayValueAttribute[] attributes = fi.GetCustomAttributes(typeof(Enums.DisplayValueAttribute), false) as Enums.DisplayValueAttribute[];

            if (attributes.Length == 0)
            {
                return "";
            }

            return attributes[0].DisplayValue;
        }

        /// <summary>
        /// Accepts "explicitly" or "attribute" in any letter case; for example, "Attribute" gives
        /// DefinedByAttribute and true. s must not be null, because ToLower is called on it
        /// directly.
        /// </summary>
        public static bool TryParseStringValue(string s, out ParameterBehaviorSource result)
        {
            string text = s.ToLower();

            if (text.Equals("explicitly"))
            {
                result = ParameterBehaviorSource.ExplicitlyDefined;

                return true;
            }
            else if (text.Equals("attribute"))
            {
                result = ParameterBehaviorSource.DefinedByAttribute;

                return true;
            }
            else
            {
                // On failure, result is still set to ExplicitlyDefined, the same as a successful
                // "explicitly" parse, so the return value is the only way to tell the two apart.
                result = ParameterBehaviorSource.ExplicitlyDefined;

                return false;
            }
        }

        public static bool TryParseDisplayValue(string s, out ParameterBehaviorSource result)
        {
            // Only whole display phrases match, so "explicitly" alone, which TryParseStringValue
            // accepts, fails here.
            string text = s.ToLower();

            if (text.Equals("explicitly defined"))
            {
                result = ParameterBehaviorSource.ExplicitlyDefined;

                return true;
            }
            else if (text.Equals("defined by attribute"))
            {
                result = ParameterBehaviorSource.DefinedByAttribute;

                return true;
            }
            else
            {
                result = ParameterBehaviorSource.ExplicitlyDefined;

                return false;
            }
        }
    }
}
