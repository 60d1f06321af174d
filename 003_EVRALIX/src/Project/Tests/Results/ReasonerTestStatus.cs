/*
 * Reads one test's reasoner status from the ID and Status attributes of its XML element. Child
 * elements are never taken, because Import always returns false.
 */
using EVRALIX.Xml;
using System;

namespace EVRALIX.Project.Tests.Results
{
    public class ReasonerStatusClass
    {
        /// <summary>
        /// Matches case-sensitive member names; any unknown text gives Undetermined.
        /// </summary>
        public static ReasonerStatus ParseString(string val)
        {
            foreach (ReasonerStatus status in Enum.GetValues(typeof(ReasonerStatus)))
            {
                if (status.ToString().Equals(val))
                    return status;
            }

            return ReasonerStatus.Undetermined;
        }
    }

    public class ReasonerTestStatus : IXmlReader, IXmlReaderPreProcess
    {
        /// <summary>
        /// Stays -1 when the ID attribute is missing, blank or not an integer.
        /// </summary>
        public int TestID { get; private set; } = -1;
        public ReasonerStatus Status { get; set; }

        public ReasonerTestStatus()
        {
        }

        public void InitializeReader(MlReader reader)
        {
            var rdr = reader.Reader;
            var attr = rdr.GetAttribute("ID");
            if (!string.IsNullOrWhiteSpace(attr))
            {
                if (int.TryParse(attr, out var testId))
                {
                    TestID = testId;
                }
            }
            attr = rdr.GetAttribute("Status");
            // A missing or blank Status attribute leaves Status unchanged.
            if (!string.IsNullOrWhiteSpace(attr))
            {

                Status = ReasonerStatusClass.ParseString(attr);
            }
        }

        public bool Import(MlReader reader, string NodeName)
        {
            return false;
        }
    }
}
