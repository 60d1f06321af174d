/*
 * Reads XML nodes from a shared reader up to the closing tag named by EndNode, reports any
 * exception along with the last element name seen, and then sorts the list. Lookups by Test_ID use
 * a binary search.
 */
using EVRALIX.Xml;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace EVRALIX.Project.Tests.Results
{
    /// <summary>
    /// Collection of <see cref="TestResult"/>s
    /// </summary>
    public class TestResultCollection : List<TestResult>
    {
        /// <summary>
        /// Creates a new instance
        /// </summary>
        /// <param name="reader">Reader to read from</param>
        /// <param name="EndNode">Node to stop at</param>
        public TestResultCollection(XmlReader reader, ref string EndNode)
        {
            // Read first node
            string nodeName = "";
            // Exceptions thrown while reading go to ErrorMessages.ErrorMessage and are not
            // rethrown, so construction still reaches Sort.
            try
            {
                do
                {
                    reader.Read();

                    if (reader.EOF) break;

                    if (reader.NodeType == XmlNodeType.Element)
                    {
                        nodeName = reader.LocalName;
                    }
                    else if (reader.NodeType == XmlNodeType.EndElement)
                    {
                        // Other end tags are skipped.
                        if (reader.LocalName.Equals(EndNode)) break;
                        // Invalid location. Continue.
                        continue;
                    }
                }
                while (!reader.EOF);
            }
            catch (Exception ex)
            {
                ErrorMessages.ErrorMessage(ex, $"NodeName: {nodeName}");
            }

            // Sort array
            Sort();
        }

        public TestResult? FindTestResultByID(string test_ID)
        {
            int start = 0;
            int mid;

            int end = Count;
            int count = end;
            while (start < end)
            {
                // Finds the first index whose Test_ID is not less than test_ID, so the list must
                // be ordered by Test_ID using string CompareTo.
                mid = start + (end - start) / 2;

                if (this[mid].Test_ID.CompareTo(test_ID) < 0)
                {
                    start = mid + 1;
                }
                else
                {
                    end = mid;
                }
            }
            // For IDs A, C, E and test_ID D, the loop ends with start 2, and E does not match. An
            // empty list ends with start 0. Both return null.
            if (start < count && this[start].Test_ID == test_ID)
            {
                return this[start];
            }

            return null;
        }
    }
}
