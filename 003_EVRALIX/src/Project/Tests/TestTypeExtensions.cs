/*
 * Converts TestType to and from its XML text through the StringValue attributes on the enum's
 * fields. Parsing maps the text "MaintenanceProc" to TemplateBased before the scan. Otherwise it
 * takes the first member whose attribute text matches exactly, and unmatched text gives
 * Unspecified.
 */
using EVRALIX.Enums;
using System.Reflection;

namespace EVRALIX.Project.Tests
{
    #region TestType Types  Values represent Schema enumeration

    public static class TestTypeExtensions
    {
        public static string ToXmlString(this TestType val)
        {
            FieldInfo? fi = val.GetType().GetField(val.ToString());
            if (fi == null)
                return string.Empty;

            StringValueAttribute[]? attributes =
                (StringValueAttribute[]?)fi.GetCustomAttributes(typeof(StringValueAttribute),
                                                                false);

            // A member with no StringValue attribute yields an empty string instead of indexing an
            // empty array.
            if (attributes?.Length == 0)
                return string.Empty;


            return attributes![0].StringValue;
        }
    }

    public class TestTypeClass
    {
        public static TestType ParseString(string val)
        {
            // Hack to make sure that pre-schema version files are mapped back properly
            if (val.Equals("MaintenanceProc"))
                return TestType.TemplateBased;

            foreach (TestType tt in Enum.GetValues(typeof(TestType)))
            {
                if (tt.ToXmlString().Equals(val))
                    return tt;
            }
            return TestType.Unspecified;
        }
    }
    #endregion
}
