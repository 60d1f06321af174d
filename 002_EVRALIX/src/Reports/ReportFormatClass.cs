/*
 * Parses a format tag such as "DOCX" into a ReportFormat by matching each member's ToXmlString
 * value case-sensitively.
 */
using System;

namespace EVRALIX.Reports
{
    public class ReportFormatClass
    {
        public static ReportFormat ParseString(String val)
        {
            foreach(ReportFormat value in Enum.GetValues(typeof(ReportFormat)))
            {
                if (value.ToXmlString().Equals(val)) {
                    return value;
                }
            }
            // Null or unknown tags yield PDF.
            return ReportFormat.PDF;
        }
    }
}
