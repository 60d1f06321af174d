/*
 * Maps enum values to and from the text and flags stored on them. Two attribute types mark enum
 * fields with Workbench 4 or Workbench 5 flags. Extension methods read those marks, or the
 * DisplayValueAttribute, through reflection on the field whose name matches the value.
 * ConfigurationLevel is tested with bit masks instead. The ParseString helpers do the reverse
 * lookup by member name and fall back to a fixed default.
 */
using EVRALIX.Enums;
using System;
using System.Reflection;

namespace EVRALIX.Workbench.Configuration
{
    /// <summary>
    /// Flags an enum field for Workbench 5. AllowMultiple is false, so a field carries at most one,
    /// which is why the readers below look only at the first result.
    /// </summary>
    [AttributeUsage(AttributeTargets.Enum | AttributeTargets.Field, AllowMultiple = false)]
    public sealed class IsWorkbench5Attribute : Attribute
    {
        public bool IsWorkbench5 { get; private set; }

        public IsWorkbench5Attribute(bool isWorkbench5)
        {
            IsWorkbench5 = isWorkbench5;
        }
    }


    /// <summary>
    /// Flags an enum field for Workbench 4 and is read by DatabaseRightsClass.IsWorkbench4, under
    /// the same one-per-field rule.
    /// </summary>
    [AttributeUsage(AttributeTargets.Enum | AttributeTargets.Field, AllowMultiple = false)]
    public sealed class IsWorkbench4Attribute : Attribute
    {
        public bool IsWorkbench4 { get; private set; }

        public IsWorkbench4Attribute(bool isWorkbench4)
        {
            IsWorkbench4 = isWorkbench4;
        }
    }

    /// <summary>
    /// Extension class to allow for filtering by different levels.
    /// Use IsWorkbench5, if the property is visible/used in workbench 5, IsWorkbench4 if the property is visible/used in Workbench 4
    /// </summary>
    public static class ConfigurationLevelClass
    {

        /// <summary>
        /// True only when every bit of ConfigurationLevel.Workbench4 is set in level, so a combined
        /// value such as Workbench4 | Workbench5 passes both checks.
        /// </summary>
        public static bool IsWorkbench4(this ConfigurationLevel level)
        {
            return (level & ConfigurationLevel.Workbench4) == ConfigurationLevel.Workbench4;
        }

        public static bool IsWorkbench5(this ConfigurationLevel level)
        {
            return (level & ConfigurationLevel.Workbench5) == ConfigurationLevel.Workbench5;
        }

    }

    /// <summary>
    /// Extension Class to handle translating the connections list type to xml displayable values
    /// </summary>
    public static class ConnectionsListTypeClass
    {
        public static string ToXmlString(this ConnectionsListType val)
        {
            // Resolves the enum member by its name. A value that is not a single named member (a
            // number, or a comma-joined flag list) finds no field and yields an empty string.
            FieldInfo fi = val.GetType().GetField(val.ToString());
            if (fi == null)
            {
                return string.Empty;
            }

            // Only the first DisplayValueAttribute is used. A named member without one maps to an
            // empty string, like an unknown value.
            DisplayValueAttribute[] attributes = (DisplayValueAttribute[])fi.GetCustomAttributes(typeof(DisplayValueAttribute), false);
            if (attributes.Length == 0)
            {
                return "";
            }
            else
            {
                return attributes[0].DisplayValue;
            }

        }

        /// <summary>
        /// Matches val against member names with a case-sensitive comparison, not against the
        /// display text. Null or unmatched input returns FlatConnectionsList.
        /// </summary>
        public static ConnectionsListType ParseString(string val)
        {
            foreach (ConnectionsListType listType in Enum.GetValues(typeof(ConnectionsListType)))
            {
                if (listType.ToString().Equals(val)) { return listType; }
            }

            return ConnectionsListType.FlatConnectionsList;
        }
    }


    /// <summary>
    /// Extension class to allow display values as enumerations
    /// </summary>
    public static class DatabaseRightsClass
    {
        public static bool IsWorkbench5(this DatabaseRights val)
        {
            FieldInfo? fi = val.GetType().GetField(val.ToString());
            if (fi == null)
            {
                return false;
            }

            IsWorkbench5Attribute[]? attributes = (IsWorkbench5Attribute[])fi.GetCustomAttributes(typeof(IsWorkbench5Attribute), false);

            // A missing attribute counts as false, and so does an attribute constructed with
            // false, so a field can be explicitly excluded.
            return attributes.Length != 0 && attributes[0].IsWorkbench5;
        }

        public static bool IsWorkbench4(this DatabaseRights val)
        {
            FieldInfo? fi = val.GetType().GetField(val.ToString());
            if (fi == null)
            {
                return false;
            }

            IsWorkbench4Attribute[]? attributes = (IsWorkbench4Attribute[])fi.GetCustomAttributes(typeof(IsWorkbench4Attribute), false);

            return attributes.Length != 0 && attributes[0].IsWorkbench4;
        }

    }

    /// <summary>
    /// Extension Class to handle translating the date range options into display values and string values for XML.
    /// </summary>
    public static class DateRangeExtensions
    {
        /// <summary>
        /// Uses the same reflection lookup as ConnectionsListTypeClass.ToXmlString: it returns an
        /// empty string for unnamed values or fields with no DisplayValueAttribute.
        /// </summary>
        public static string ToDisplayValue(this DateRange val)
        {
            FieldInfo fi = val.GetType().GetField(val.ToString());
            if (fi == null)
            {
                return string.Empty;
            }

            DisplayValueAttribute[] attributes = (DisplayValueAttribute[])fi.GetCustomAttributes(typeof(DisplayValueAttribute), false);
            if (attributes.Length == 0)
            {
                return "";
            }
            else
            {
                return attributes[0].DisplayValue;
            }
        }
    }
    public class DateRangeClass
    {
        /// <summary>
        /// Compares against member names case-sensitively. Null or unknown text falls back to
        /// Last90Days.
        /// </summary>
        public static DateRange ParseString(string val)
        {
            foreach (DateRange range in Enum.GetValues(typeof(DateRange)))
            {
                if (range.ToString().Equals(val)) { return range; }
            }

            return DateRange.Last90Days;
        }
    }
}
