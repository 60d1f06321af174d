using EVRALIX.Enums;
using System;
using System.Reflection;

namespace EVRALIX.Project.Scripting {
    /// <summary>
    /// Extensions for ScriptScopeRule enum
    /// </summary>
    public static class ScriptScopeRuleExtensions {
        /// <summary>
        /// Convert a value to an XML string
        /// </summary>
        public static String ToXmlString(this ScriptScopeRule val) {
            // GetField finds nothing when the value is not a declared member, such as an integer
            // cast to the enum, so such values come back as an empty string instead of throwing.
            FieldInfo fi = val.GetType().GetField(val.ToString());
            if (fi == null) {
                return string.Empty;
            }

            // Only the first StringValueAttribute is used, and a member without one writes an
            // empty string, which ParseXMLString will not read back as that member.
            StringValueAttribute[] attributes = ((StringValueAttribute[])fi.GetCustomAttributes(typeof(StringValueAttribute), false));

            return attributes.Length > 0 ? attributes[0].StringValue : "";
        }

        /// <summary>
        /// Convert a value to a display string
        /// </summary>
        public static String ToDisplayString(this ScriptScopeRule val) {
            // Same lookup as ToXmlString, but it reads the on-screen label, so saved text and
            // labels can change independently.
            FieldInfo fi = val.GetType().GetField(val.ToString());
            if (fi == null) {
                return string.Empty;
            }

            DisplayValueAttribute[] attributes = ((DisplayValueAttribute[])fi.GetCustomAttributes(typeof(DisplayValueAttribute), false));

            return attributes.Length > 0 ? attributes[0].DisplayValue : "";
        }

        /// <summary>
        /// Return bool indicating whether or not IDs are required for Scope rule
        /// </summary>
        public static Boolean RequiresIDs(this ScriptScopeRule val) {
            // Only SpecifiedSteps needs a list of step identifiers. Every other rule picks its
            // steps without one.
            return val == ScriptScopeRule.SpecifiedSteps;
        }
    }

    /// <summary>
    /// Class for interaction with ScriptScopeRule
    /// </summary>
    public class ScriptScopeRuleClass {
        /// <summary>
        /// This function returns the appropriate enum from an xml string value
        /// </summary>
        public static ScriptScopeRule ParseXMLString(String val) {
            foreach (ScriptScopeRule obj in Enum.GetValues(typeof(ScriptScopeRule))) {
                // The match is exact and case-sensitive, and Enum.GetValues yields members in
                // order of their underlying values, so if two members share a saved text the
                // lower-valued one wins.
                if (obj.ToXmlString().Equals(val)) return obj;
            }
            // Any text that matches no member, including a null argument, reads as AllSucceeding,
            // so an old or hand-edited file still loads rather than failing.
            return ScriptScopeRule.AllSucceeding;
        }
        /// <summary>
        /// This function returns the appropriate enum from a display string value
        /// </summary>
        public static ScriptScopeRule ParseDisplayString(String val) {
            foreach (ScriptScopeRule obj in Enum.GetValues(typeof(ScriptScopeRule))) {
                // Labels are matched exactly as shown, so any change to a display label must also
                // go through this method.
                if (obj.ToDisplayString().Equals(val)) return obj;
            }
            // An unmatched label falls back to the same default as the file parser, so both
            // directions agree.
            return ScriptScopeRule.AllSucceeding;
        }
    }

    /// <summary>
    /// Extensions for ViewScope enum
    /// </summary>
    public static class ViewScopeExtensions {
        /// <summary>
        /// Convert a value to an XML string
        /// </summary>
        public static String ToXmlString(this ViewScope val) {
            FieldInfo fi = val.GetType().GetField(val.ToString());
            if (fi == null) {
                return string.Empty;
            }

            StringValueAttribute[] attributes = ((StringValueAttribute[])fi.GetCustomAttributes(typeof(StringValueAttribute), false));

            return attributes.Length > 0 ? attributes[0].StringValue : "";
        }

        /// <summary>
        /// Convert a value to a display string
        /// </summary>
        public static String ToDisplayString(this ViewScope val) {
            FieldInfo fi = val.GetType().GetField(val.ToString());
            if (fi == null) {
                return string.Empty;
            }

            DisplayValueAttribute[] attributes = ((DisplayValueAttribute[])fi.GetCustomAttributes(typeof(DisplayValueAttribute), false));

            return attributes.Length > 0 ? attributes[0].DisplayValue : "";
        }
    }

    /// <summary>
    /// Class for interaction with ViewScope
    /// </summary>
    public class ViewScopeClass {
        /// <summary>
        /// This function returns the appropriate enum from an xml string value
        /// </summary>
        public static ViewScope ParseXMLString(String val) {
            foreach (ViewScope obj in Enum.GetValues(typeof(ViewScope))) {
                // The match is exact and case-sensitive. The first member in underlying-value
                // order whose saved text matches is returned.
                if (obj.ToXmlString().Equals(val)) return obj;
            }
            // Unrecognised saved text reads as AllSucceedingSteps.
            return ViewScope.AllSucceedingSteps;
        }
        /// <summary>
        /// This function returns the appropriate enum from a display string value
        /// </summary>
        public static ViewScope ParseDisplayString(String val) {
            foreach (ViewScope obj in Enum.GetValues(typeof(ViewScope))) {
                if (obj.ToDisplayString().Equals(val)) return obj;
            }
            // Unrecognised labels fall back to the same default as ParseXMLString.
            return ViewScope.AllSucceedingSteps;
        }
    }

    /// <summary>
    /// Extensions for ViewSelectionType enum
    /// </summary>
    public static class ViewSelectionTypeExtensions {
        /// <summary>
        /// Convert a value to an XML string
        /// </summary>
        public static String ToXmlString(this ViewSelectionType val) {
            FieldInfo fi = val.GetType().GetField(val.ToString());
            if (fi == null) {
                return string.Empty;
            }

            StringValueAttribute[] attributes = ((StringValueAttribute[])fi.GetCustomAttributes(typeof(StringValueAttribute), false));

            return attributes.Length > 0 ? attributes[0].StringValue : "";
        }

        /// <summary>
        /// Convert a value to a display string
        /// </summary>
        public static String ToDisplayString(this ViewSelectionType val) {
            FieldInfo fi = val.GetType().GetField(val.ToString());
            if (fi == null) {
                return string.Empty;
            }

            DisplayValueAttribute[] attributes = ((DisplayValueAttribute[])fi.GetCustomAttributes(typeof(DisplayValueAttribute), false));

            return attributes.Length > 0 ? attributes[0].DisplayValue : "";
        }
    }

    /// <summary>
    /// Class for interaction with ViewSelectionType
    /// </summary>
    public class ViewSelectionTypeClass {

        /// <summary>
        /// This function returns the appropriate enum from an xml string value
        /// </summary>
        public static ViewSelectionType ParseXMLString(String val) {
            foreach (ViewSelectionType obj in Enum.GetValues(typeof(ViewSelectionType))) {
                // The match is exact and case-sensitive. The first member in underlying-value
                // order whose saved text matches is returned.
                if (obj.ToXmlString().Equals(val)) return obj;
            }
            // Unrecognised saved text reads as NextAvailable.
            return ViewSelectionType.NextAvailable;
        }
        /// <summary>
        /// This function returns the appropriate enum from a display string value
        /// </summary>
        public static ViewSelectionType ParseDisplayString(String val) {
            foreach (ViewSelectionType obj in Enum.GetValues(typeof(ViewSelectionType))) {
                if (obj.ToDisplayString().Equals(val)) return obj;
            }
            // Unrecognised labels fall back to the same default as ParseXMLString.
            return ViewSelectionType.NextAvailable;
        }
    }
}
