/*
 * Builds caption and value records for report headers from a collection of test results. A header
 * value is found by the reference name of a result set and a header field name, with a default
 * used when either is missing. Both record builders pick the caption and value from the header
 * options or from the defaults, then wrap them in a report record or a list record.
 */
using System;
using EVRALIX.Workbench.Session.Report;
using EVRALIX.Workbench.Reports;
using EVRALIX.Reports;

namespace EVRALIX.Project.Tests.Results
{
    public static class TestResultsCollectionExtensions
    {
        public static String GetHeaderValue(this TestResultsCollection results, String source, String sourceField, String defaultValue)
        {
            TestResults header = results.FindResultsByReferenceName(source);
            if (header != null)
            {
                // Takes the first header whose name matches exactly, using case-sensitive ordinal
                // equality. If no header matches, the method falls through to the default.
                ResultHeader result = header.Headers.Find(h => h.Name.Equals(sourceField));
                if (result != null)
                    return result.Value;
            }
            return defaultValue;
        }

        public static Workbench.Reports.ReportRecord GetReportRecord(this TestResultsCollection results, SessionHeaderOption headerOptions, String defaultCaption, String defaultValue)
        {
            string caption;
            string value;
            // When the options are null or Display is false, both the caption and the value come
            // from the defaults.
            if (headerOptions != null && headerOptions.Display)
            {
                // A "Design" source skips the lookup but still uses the configured caption. For
                // example, Display true, Source "Design" and Caption "Operator" give ("Operator",
                // defaultValue).
                if (!headerOptions.Source.Equals("Design"))
                    value = results.GetHeaderValue(headerOptions.Source, headerOptions.SourceField, defaultValue);
                else
                    value = defaultValue;
                caption = headerOptions.Caption;
            }
            else
            {
                value = defaultValue;
                caption = defaultCaption;
            }
            return new Workbench.Reports.ReportRecord(caption, value, true, null);
        }

        public static TestResults GetCurrentResultsOfType(this TestResultsCollection resultsCollection, ResultBy resultBy)
        {
            return resultsCollection.GetCurrentResultsOfType(resultBy);
        }

        public static EVRALIX.Reports.ListRecord GetListRecord(this TestResultsCollection results, SessionHeaderOption headerOptions, String defaultCaption, String defaultValue)
        {
            string caption;
            string value;
            if (headerOptions != null && headerOptions.Display)
            {
                // This uses the same selection rules as GetReportRecord, including the "Design"
                // case.
                if (!headerOptions.Source.Equals("Design"))
                    value = results.GetHeaderValue(headerOptions.Source, headerOptions.SourceField, defaultValue);
                else
                    value = defaultValue;
                caption = headerOptions.Caption;
            }
            else
            {
                value = defaultValue;
                caption = defaultCaption;
            }
            // Unlike GetReportRecord, this passes an empty string as the last argument instead of
            // null.
            return new EVRALIX.Reports.ListRecord(caption, value, true, "");
        }
    }
}
