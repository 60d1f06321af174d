using EVRALIX.Enums;
using System.Reflection;

namespace EVRALIX.Project.Tests
{
    /// <summary>
    /// Defines the different sources containing a test procedure.
    /// </summary>
    public enum TestProcedureSource : byte
    {
        /// <summary>
        /// Default : test record
        /// </summary>
        [StringValue(""), Description("Test Description")]
        TestDescription,
        /// <summary>
        /// Value that indicates a diag ml test is needed.
        /// </summary>
        [StringValue("DiagMlTest"), Description("DiagML Test Procedure")]
        DiagMlTest,
        /// <summary>
        /// Value that indicates a PDF test is needed.
        /// </summary>
        [StringValue("ExternalPdfTest"), Description("PDF Test Procedure")]
        ExternalPdfTest,
        /// <summary>
        /// External GFR Test Procedure
        /// </summary>
        [StringValue("ExternalGfrTest"), Description("GFR Test Procedure")]
        ExternalGfrTest,
        /// <summary>
        /// Value that indicates an ATML "document-based" Test Procedure is needed.
        /// </summary>
        [StringValue("AtmlDocPas"), Description("ATML document-based Test Procedure")]
        AtmlDocPas,
        /// <summary>
        /// Value that indicates an external "single" PASS file containing a test procedure.
        /// </summary>
        [StringValue("ExternalSinglePas"), Description("PAS file containing a single Test Procedure")]
        ExternalSinglePas,
        /// <summary>
        /// Value that indicates an external PASS file containing mulitiple test procedures is required.
        /// </summary>
        [StringValue("ExternalMultiPas"), Description("PAS file containing multiple Test Procedures")]
        ExternalMultiPas
    }

    /// <summary>
    /// These methods turn enum values into their stored XML token and their display text, both read
    /// from attributes on the enum field.
    /// </summary>
    public static class TestProcedureSourceExtensions
    {
        public static string ToXmlString(this TestProcedureSource val)
        {
            // GetField yields null for numeric values that have no named member, so those return
            // an empty string.
            FieldInfo? fi = val.GetType().GetField(val.ToString());
            if (fi == null)
                return string.Empty;

            StringValueAttribute[]? attributes =
                (StringValueAttribute[]?)fi.GetCustomAttributes(typeof(StringValueAttribute),
                                                                false);

            // A member without the attribute returns an empty string. If the attribute array were
            // null, the `!` index below would throw.
            if (attributes?.Length == 0)
                return string.Empty;


            return attributes![0].StringValue;
        }

        public static string ToDescription(this TestProcedureSource val)
        {
            FieldInfo? fi = val.GetType().GetField(val.ToString());
            if (fi == null)
                return string.Empty;

            DescriptionAttribute[]? attributes =
                (DescriptionAttribute[]?)fi.GetCustomAttributes(typeof(DescriptionAttribute),
                                                                false);

            if (attributes?.Length == 0)
                return string.Empty;


            return attributes![0].Description;
        }
    }

    /// <summary>
    /// Maps a stored XML token back to its enum value. TestDescription's token is the empty string,
    /// so "" succeeds and returns TestDescription.
    /// </summary>
    public static class TestProcedureSourceClass
    {
        public static bool TryParseString(string s, out TestProcedureSource result)
        {
            foreach (TestProcedureSource val in Enum.GetValues(typeof(TestProcedureSource)))
            {
                if (val.ToXmlString().Equals(s))
                {
                    result = val;
                    return true;
                }
            }

            // Falls back to the default value. Callers must check the return value to tell a miss
            // from a real TestDescription.
            result = TestProcedureSource.TestDescription;
            return false;
        }
    }

}
