using System;
using EVRALIX.Enums;

namespace EVRALIX.Workbench.Session.Report
{
    /// <summary>
    /// Determines how test results are shown on session reports
    /// </summary>
    public enum SessionReportTestResults
    {
        /// <summary>
        /// Tests are in display order as they occur during a session
        /// </summary>
		[StringValue("ChronologicalOrder")]
		[DisplayValue("Session Ordered")]
		ChronologicalOrder = 0,

        /// <summary>
        /// Tests are ordered like in the Cert
        /// </summary>
		[StringValue("CertOrder")]
		[DisplayValue("Cert Ordered")]
		CertOrder = 1,

        /// <summary>
        /// The summary report showing tests that failed
        /// </summary>
		[StringValue("ProblemsOnly")]
		[DisplayValue("Session Problems Only")]
		ProblemsOnly = 2,

        /// <summary>
        /// The cert summary showing tests that failed, ordered like in the Cert
        /// </summary>
		[StringValue("CertOrderProblemsOnly")]
		[DisplayValue("Cert Problems Only")]
		CertOrderProblemsOnly = 3,

        /// <summary>
        /// The summary report showing tests that passed
        /// </summary>
        [StringValue("PassedTestsOnly")]
        [DisplayValue("Session Passed Tests Only")]
        PassedTestsOnly = 4,

        /// <summary>
        /// The cert summary showing tests that passed, ordered like in the Cert
        /// </summary>
        [StringValue("CertPassedTestsOnly")]
		[DisplayValue("Cert Passed Tests Only")]
		CertPassedTestsOnly = 5,

        /// <summary>
        /// ParseString turns stored text back into values by matching each StringValue. These
        /// strings must stay unique and unchanged, or saved settings will read back as DisplayNone.
        /// </summary>
        [StringValue("DisplayNone")]
        [DisplayValue("Display None")]
        [DescriptionAttribute("Use this display setting for those report outputs that do not include results data.")]
        DisplayNone = 6,

        /// <summary>
        /// Only the results of tests that show their results on the Technician's screen.
        /// </summary>
        [StringValue("DisplayUseful")]
        [DisplayValue("Display Useful Test Results")]
        DisplayUseful = 7,

        /// <summary>
        /// All test results.
        /// </summary>
        [StringValue("DisplayAll")]
        [DisplayValue("Display All Test Results")]
        DisplayAll = 8
    }

    /// <summary>
    /// Extensions for enum values and strings.
    /// </summary>
	public static class SessionReportTestResultsExtensions
	{
        /// <summary>
        /// When called from an enum value, returns the xml string.
        /// </summary>
        /// <param name="val">An enum value</param>
        /// <returns>The xml string.</returns>
		public static string ToXmlString(this SessionReportTestResults val)
		{
			// A cast number with no member, such as (SessionReportTestResults)9, gives "9" from
			// ToString(). GetField then returns null, so the result is empty rather than an
			// exception.
			var field = val.GetType().GetField(val.ToString());
			if (field == null) { return string.Empty; }
			// Only attributes declared directly on the field are read. A member without
			// StringValue maps to an empty string.
			var attributes = (StringValueAttribute[])field.GetCustomAttributes(typeof(StringValueAttribute), false);
			return attributes.Length == 0 ? string.Empty : attributes[0].StringValue;
		}

        /// <summary>
        /// When called from an enum value, returns the display value.
        /// </summary>
        /// <param name="val">An enum value</param>
        /// <returns>The display value.</returns>
        public static string ToDisplayValue(this SessionReportTestResults val)
        {
            // A value with no member, or with no DisplayValue, gives an empty label.
            var field = val.GetType().GetField(val.ToString());
            if (field == null) { return string.Empty; }
            var attributes = (DisplayValueAttribute[])field.GetCustomAttributes(typeof(DisplayValueAttribute), false);
            return attributes.Length == 0 ? string.Empty : attributes[0].DisplayValue;
        }
    }

    /// <summary>
    /// Class for SessionReportTestResults
    /// </summary>
    public static class SessionReportTestResultsClass
    {
        /// <summary>
        /// Parses a string to create a SessionReportTestResults value
        /// </summary>
        /// <param name="val">A string</param>
        /// <returns>A SessionReportTestResults value, possibly SessionReportTestResults.DisplayNone</returns>
        public static SessionReportTestResults ParseString(string val)
        {
            // Members are tried in ascending value order, and the first matching stored string
            // wins.
            foreach (SessionReportTestResults sertr in Enum.GetValues(typeof(SessionReportTestResults)))
            {
                // String.Equals is ordinal and case-sensitive, so "certorder" does not match
                // CertOrder. A null val never matches.
                if (sertr.ToXmlString().Equals(val)) { return sertr; }
            }

            // Unknown, null or differently cased text all fall back to DisplayNone, which shows no
            // results data.
            return SessionReportTestResults.DisplayNone;

        }
    }
}
