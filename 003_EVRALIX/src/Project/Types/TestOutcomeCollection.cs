/*
 * Holds the outcomes of one test in a list kept in ascending ID order, with lookups for pass and
 * fail outcomes. Add inserts by binary search and ignores duplicate IDs. The binary readers append
 * entries and then re-sort by ID, so both paths leave the list ordered. The list can be written in
 * a versioned full form, an older list form or an embedded form. It can also be rebuilt from a
 * diagnostic procedure's outcomes when the counts differ.
 */
using EVRALIX.Serialization;
using System;
using System.Collections;
using System.Collections.Generic;
using EVRALIX.Project.Diagnostics;
using System.IO;
using System.Xml;

namespace EVRALIX.Project.Types
{
    public class TestOutcomeCollection : IDSISerializer, IEnumerable<TestOutcome>, IDSIEmbeddedSerializer
    {
        public readonly List<TestOutcome> _list = new List<TestOutcome>();

        public TestOutcomeCollection() : base()
        {
        }

        public int Count
        {
            get { return _list.Count; }
        }

        public bool HasOutcomes
        {
            get { return (_list.Count > 0); }
        }

        /// <summary>
        /// Counts outcomes whose IsPass is false and is true only for two or more, so an empty list
        /// or a single fail outcome gives false.
        /// </summary>
        public bool HasMultipleFailureOutcomes
        {
            get
            {
                int failCount = 0;
                foreach (TestOutcome outcome in _list)
                {
                    if (outcome.IsPass == false)
                    {
                        failCount++;
                    }
                }
                return (failCount > 1);
            }
        }

        /// <summary>
        /// Binary search for the first index whose ID is not less than the new ID; it relies on the
        /// list already being sorted by ID. Example with IDs 2, 5, 9 and new ID 7: mid 1 (5 &lt; 7)
        /// moves imin to 2, then mid 2 (9 &gt;= 7) sets imax to 2. The loop ends at 2, 9 is not 7,
        /// so 7 is inserted there, giving 2, 5, 7, 9.
        /// </summary>
        public void Add(TestOutcome outcome)
        {
            int outcomeID = outcome.ID;
            int imin = 0;
            int imax;
            int i = _list.Count;
            int midIndex;
            // continually narrow search until just one element remains
            imax = i;
            while (imin < imax)
            {
                midIndex = imin + ((imax - imin) / 2);
                if (this[midIndex].ID < outcomeID)
                {
                    // the next starting index at imid+1 */
                    imin = midIndex + 1;
                }
                else
                {
                    // the next ending index at midi
                    imax = midIndex;
                }
            }
            // should never be bigger, but check anyway
            if (imin < i)
            {
                // An equal ID at the insertion point means a duplicate; the new outcome is dropped
                // and the existing one kept.
                if (this[imin].ID == outcomeID)
                {
                    // Outcome Already exists, return
                    return;
                }
            }

            // When every existing ID is smaller, imin equals the count and the outcome is
            // appended.
            if (imin == i)
            {
                // Not found, add at end
                _list.Add(outcome);
            }
            else
            {
                // Not found, insert at index
                _list.Insert(imin, outcome);
            }
        }

        public List<TestOutcome> GetFailOutcomes()
        {
            List<TestOutcome> outcomes = new List<TestOutcome>();
            foreach (TestOutcome outcome in _list)
            {
                if (!outcome.IsPass)
                {
                    outcomes.Add(outcome);
                }
            }
            return outcomes;
        }

        public TestOutcome GetFirstFailOutcome()
        {
            foreach (TestOutcome outcome in _list)
            {
                if (!outcome.IsPass)
                {
                    return outcome;
                }
            }
            return null;
        }

        public TestOutcome GetFailOutcome(string failOutcomeID)
        {
            // A null or empty identifier falls back to the first fail outcome in ID order.
            // Otherwise matching is by Name, not by ID, and no match gives null.
            if (String.IsNullOrEmpty(failOutcomeID))
            {
                return GetFirstFailOutcome();
            }

            foreach (TestOutcome outcome in _list)
            {
                if (outcome.Name.Equals(failOutcomeID))
                {
                    return outcome;
                }
            }
            return null;
        }

        public TestOutcome GetPassOutcome()
        {
            foreach (TestOutcome outcome in _list)
            {
                if (outcome.IsPass)
                {
                    return outcome;
                }
            }
            return null;
        }

        public TestOutcome this[int index]
        {
            get { return (_list[index]); }
        }

        /// <summary>
        /// Linear scan by ID; returns null when nothing matches.
        /// </summary>
        public TestOutcome Find(Int32 ID)
        {
            foreach (TestOutcome outComeVal in _list)
            {
                if (outComeVal.ID == ID)
                {
                    return outComeVal;
                }
            }
            return null;
        }

        private const Int16 FILEVER = 100;
        private static readonly Int16 EmbeddedFILEVER = 100;

        public void Read(ProjectReader reader)
            {
            reader.ReadInt16();                             // File version
            Int32 listCount = reader.ReadInt32();
            TestOutcome currentOutcome;
            for (int i = 0; i < listCount; ++i)
                {
                // Null results from the reader are skipped, so the in-memory count can be below
                // the stored count.
                currentOutcome = reader.ReadObject<TestOutcome>();
                if (currentOutcome != null)
                    {
                    _list.Add(currentOutcome);
                    }
                }
            // Entries are appended to whatever the list already holds, then sorted by ID so Add's
            // binary search stays valid.
            _list.Sort(delegate (TestOutcome to1, TestOutcome to2) { return to1.ID.CompareTo(to2.ID); });
            }

        public void ReadOld(ProjectReader reader)
            {
            reader.ReadList(_list);
            // This is the same post-read sort as Read; this older form goes through ReadList with
            // no version or count read here.
            _list.Sort(delegate (TestOutcome to1, TestOutcome to2) { return to1.ID.CompareTo(to2.ID); });
            }

        public Int32 Write(ProjectWriter writer)
        {
            writer.Write(FILEVER);  // Format version
            Int32 listCount = _list.Count;
            writer.Write(listCount);
            // Six bytes cover the Int16 version and the Int32 count, then each outcome's reported
            // length is added.
            Int32 length = 6; // File version (2), list count (4);
            for (int i = 0; i < listCount; ++i)
            {
                length += writer.WriteObject(_list[i]);
            }
            return length;
        }

        public Int32 WriteOld(ProjectWriter writer)
            {
            return writer.WriteList(_list);
            }

        public void ReadEmbeddedFormat(ProjectReader reader)
            {
            reader.ReadInt16();                             // File version
            Int32 listCount = reader.ReadInt32();
            TestOutcome currentOutcome;
            for (int i = 0; i < listCount; ++i)
                {
                currentOutcome = reader.ReadObject<TestOutcome>();
                if (currentOutcome != null)
                    {
                    _list.Add(currentOutcome);
                    }
                }
            _list.Sort(delegate (TestOutcome to1, TestOutcome to2) { return to1.ID.CompareTo(to2.ID); });
            }

        public Int32 WriteEmbeddedFormat(ProjectWriter writer)
            {
            writer.Write(EmbeddedFILEVER);                  // Format version
            Int32 listCount = _list.Count;                  // List Count
            writer.Write(listCount);

            Int32 length = 6; // File version (2), list count (4);
            for (int i = 0; i < listCount; ++i)             // List Data
                {
                // Each outcome uses its embedded form (flag, Name and Description) rather than the
                // full Outcome data.
                length += writer.WriteEmbeddedObject(_list[i]);
                }
            // length already starts at 6 for the version and count, so the value returned is the
            // bytes counted inside this method.
            return length;
            }

        public string GetFailOutcomeNameForOutcomeID(Int32 id)
            {
            foreach (TestOutcome to in _list)
                {
                if (to.ID == id)
                    {
                    return to.Name;
                    }
                }
            // An unknown ID returns an empty string, not null.
            return string.Empty;
            }

        public void WriteXml(XmlWriter writer)
        {
            foreach (TestOutcome outcome in _list)
            {
                // Each outcome is written as an element named Outcome, in list order.
                outcome.WriteXml(writer, "Outcome");
            }
        }

        #region IEnumerable<TestOutcome> Members

        public IEnumerator<TestOutcome> GetEnumerator()
        {
            return ((IEnumerable<TestOutcome>)_list).GetEnumerator();
        }

        #endregion IEnumerable<TestOutcome> Members

        #region IEnumerable Members

        IEnumerator IEnumerable.GetEnumerator()
        {
            return ((IEnumerable<TestOutcome>)_list).GetEnumerator();
        }

        #endregion IEnumerable Members
        public void UpdateAsRequired(DiagnosticProcedure diagnosticProcedure)
            {
            // Update the outcomes if different
            if (diagnosticProcedure.Outcomes.Count != _list.Count)
                {
                _list.Clear();
                foreach (ProcedureOutcome outcome in diagnosticProcedure.Outcomes)
                    {
                    _list.Add(new TestOutcome(outcome));
                    }
                }
            }
        }
    }
