/*
 * Keeps reasoner test statuses in a list sorted by ascending TestID. The list is filled from Test
 * child elements during XML import and enumerates in that order.
 */
using EVRALIX.Xml;
using System.Collections;

namespace EVRALIX.Project.Tests.Results
{
    public class ReasonerTestStatuses : IXmlReader, IEnumerable<Results.ReasonerTestStatus>
    {
        public ReasonerTestStatuses() => _list = [];

        public bool Import(MlReader reader, string NodeName)
        {
            if (NodeName.Equals("Test"))
            {
                this.Add(reader.ReadClassData<ReasonerTestStatus>(NodeName));
            }
            else
            {
                return false;
            }
            return true;
        }

        public void Add(ReasonerTestStatus reasonerTestStatus)
        {
            if (reasonerTestStatus == null)
            {
                return;
            }
            var testId = reasonerTestStatus.TestID;
            var min = 0;
            int mid;
            var len = _list.Count;
            var max = len;
            // Binary search for the first entry whose TestID is not less than the new one. For
            // example, with IDs 2, 5 and 9 and a new 5, min ends at 1.
            while (min < max)
            {
                mid = min + ((max - min) / 2);
                if (_list[mid].TestID < testId)
                    min = mid + 1;
                else
                    max = mid;
            }
            // An entry with the same TestID keeps its object and takes only the new Status, so a
            // TestID never appears twice.
            if (min < len && _list[min].TestID == testId)
            {
                _list[min].Status = reasonerTestStatus.Status;
            }
            else if (min >= len)
            {
                // min equals the count only when every stored TestID is smaller, so appending
                // keeps the order; otherwise inserting at min does.
                _list.Add(reasonerTestStatus);
            }
            else
            {
                _list.Insert(min, reasonerTestStatus);
            }

        }
        public IEnumerator<Results.ReasonerTestStatus> GetEnumerator() => _list.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => _list.GetEnumerator();
        private List<ReasonerTestStatus> _list;
    }
}
