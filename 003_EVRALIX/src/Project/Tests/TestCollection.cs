/*
 * Holds a project's tests as a list and moves them to and from the binary project format in two
 * layouts, a regular one and an embedded one. Each layout is a 16-bit version, a 32-bit count and
 * then the objects. Both writers leave out every DiagnosticProcedureTest and count the remaining
 * tests first, so the stored count matches the objects that follow. Read sorts the list after
 * loading, and the binary search in FindTestByID depends on that order; the other finders scan
 * linearly from the end of the list.
 */
using EVRALIX.Project.Diagnostics;
using EVRALIX.Project.Types;
using EVRALIX.Serialization;
using System.Collections.Generic;

namespace EVRALIX.Project.Tests
{
    public sealed class TestCollection : List<Test>, IDSISerializer, IDSIEmbeddedSerializer
    {
        private static readonly short FILEVER = 100;
        private static readonly short EmbededFILEVER = 100;

        public TestCollection() : base() { }

        /// <summary>
        /// The new Add, Remove and Clear hide the List members, so calls made through a
        /// List&lt;Test&gt; reference go straight to List; Add appends without keeping any order.
        /// </summary>
        public new void Add(Test test)
        {
            base.Add(test);
        }

        public new bool Remove(Test test) { return base.Remove(test); }

        public new void Clear() { base.Clear(); }

        #region ISerializable Methods

        public void Read(ProjectReader reader)
        {
            // The version is read and discarded; the same layout is read whatever its value.
            reader.ReadInt16(); //VER;
            int Count = reader.ReadInt32();
            for (int i = 0; i < Count; i++)
            {
                Test? obj = reader.ReadObject<Test>();
                // Null objects are skipped, so the list can end up shorter than the stored count.
                if (obj != null) Add(obj);
            }
            // Sort uses Test's default comparison; FindTestByID's binary search needs the result
            // in ascending ID order.
            Sort();
        }

        public int Write(ProjectWriter writer)
        {
            writer.Write(FILEVER);
            int count = this.Count;
            int writtenCount = 0;
            foreach (var item in this)
                if (!(item is DiagnosticProcedureTest)) writtenCount++;

            // The count excludes DiagnosticProcedureTest items so a reader expects exactly the
            // objects written below.
            writer.Write(writtenCount);
            // Six bytes cover the 2-byte version and the 4-byte count, and each WriteObject adds
            // its returned size. For example, three tests with one DiagnosticProcedureTest store a
            // count of 2 and return 6 plus the sizes of the two written objects.
            int size = 6;
            for (int i = 0; i < count; i++)
            {
                var s = this[i];
                if (!(s is DiagnosticProcedureTest)) size += writer.WriteObject(s);
            }
            return size;
        }

        public void ReadEmbeddedFormat(ProjectReader reader)
        {
            // Same layout as Read, but objects use the embedded form and the list is not sorted
            // afterwards.
            reader.ReadInt16(); //VER;
            int Count = reader.ReadInt32();
            for (int i = 0; i < Count; i++)
            {
                Test? obj = reader.ReadEmbeddedObject<Test>();
                if (obj != null) Add(obj);
            }
        }

        public int WriteEmbeddedFormat(ProjectWriter writer)
        {
            writer.Write(EmbededFILEVER);
            int count = this.Count;
            int writtenCount = 0;
            foreach (var item in this)
                if (!(item is DiagnosticProcedureTest)) writtenCount++;

            writer.Write(writtenCount);
            int size = 6;
            for (int i = 0; i < count; i++)
            {
                var s = this[i];
                if (!(s is DiagnosticProcedureTest)) size += writer.WriteEmbeddedObject(s);
            }
            return size;
        }

        #endregion

        /// <summary>
        /// Lower-bound binary search over a list in ascending ID order; computing middle as lower +
        /// (upper - lower) / 2 avoids int overflow from lower + upper. With IDs 2, 5, 9 and ID 6:
        /// middle 1 (5 &lt; 6) sets lower to 2, middle 2 (9 is not &lt; 6) sets upper to 2, and the
        /// loop ends at index 2, whose ID 9 differs, so null. An empty list returns null at once.
        /// </summary>
        public Test? FindTestByID(int ID)
        {
            int lower = 0;
            int count = this.Count;
            int upper = count;
            while (lower < upper)
            {
                int middle = lower + (upper - lower) / 2;
                if (this[middle].ID < ID) lower = middle + 1;
                else upper = middle;
            }
            return (lower < count && this[lower].ID == ID) ? this[lower] : null;
        }

        public Test? FindTestByStepExecution(StepExecution? execution)
        {
            // A null execution, like a step without an Execution below, yields null instead of a
            // lookup.
            if (execution == null) return null;
            return FindTestByID(execution.TestID);
        }

        public Test? FindTestByDiagnosticStep(AbstractStep? step)
        {
            if (step == null || step.Execution == null) return null;
            return FindTestByID(step.Execution.TestID);
        }

        public Test? FindTestByName(string name)
        {
            // Scanning from the last element means the last test with a duplicate name wins; the
            // comparison is ordinal and case-sensitive.
            int i = Count;
            while (--i >= 0)
            {
                if (this[i].Name.Equals(name)) return this[i];
            }
            return null;
        }

        public Test? FindTestByNameIgnoreCase(string name)
        {
            // Both sides are lowered with the current culture before comparing.
            string tempName = name.ToLower();
            int i = Count;
            while (--i >= 0)
            {
                if (this[i].Name.ToLower().Equals(tempName)) return this[i];
            }
            return null;
        }

        public bool ContainsExtID(int ExtID)
        {
            TestProcedure? procedure;
            int i = Count;
            while (--i >= 0)
            {
                procedure = this[i].Procedure;
                if (procedure != null) if (procedure.Ext_ID.Equals(ExtID)) return true;
            }
            return false;
        }

        public Test? FindTestByAttributeValue(string attribute, string value)
        {
            Attr? attr;
            int i = Count;
            while (--i >= 0)
            {
                if ((attr = this[i].Attributes.FindAttibuteByName(attribute)) != null)
                {
                    // The value is compared as its ToString text; a null value or null text makes
                    // the test false instead of throwing.
                    if (attr.Value?.ToString()?.Equals(value) == true) return this[i];
                }
            }
            return null;
        }

        public Test? FindTestByAttributeValueIgnoreCase(string attribute, string value)
        {
            Attr? attr;
            string lValue = value.ToLower();
            int i = Count;
            while (--i >= 0)
            {
                if ((attr = this[i].Attributes.FindAttibuteByName(attribute)) != null)
                {
                    if (attr.Value?.ToString()?.ToLower().Equals(lValue) == true) return this[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the matches in reverse list order. A test with an Appearance is checked only
        /// against the Appearance's locations, never its own Locations; break keeps a test from
        /// being added twice.
        /// </summary>
        public List<Test> FindTestsByLocationID(int Location_ID)
        {
            Test test;
            TestAppearance? appearance;
            List<Location>? locations;
            List<Test> tests = new List<Test>();
            int i = Count;
            while (--i >= 0)
            {
                test = this[i];
                appearance = test.Appearance;
                if (appearance != null)
                {
                    locations = appearance.Locations;
                    int j = locations.Count;
                    while (--j >= 0)
                    {
                        if (locations[j].ID == Location_ID)
                        {
                            tests.Add(test);
                            break;
                        }
                    }
                }
                else
                {
                    locations = test.Locations;
                    int j = locations.Count;
                    while (--j >= 0)
                    {
                        if (locations[j].ID == Location_ID)
                        {
                            tests.Add(test);
                            break;
                        }
                    }
                }
            }
            return tests;
        }

        public List<Test> FindTestsByStimulusID(int Stimulus_ID)
        {
            Test test;
            TestAppearance? appearance;
            List<Test> tests = new List<Test>();
            int i = Count;
            while (--i >= 0)
            {
                test = this[i];
                appearance = test.Appearance;
                // Tests without an Appearance never match, here and in FindTestsByRelatedNetID.
                if (appearance != null && appearance.Stimuli.Contains(Stimulus_ID))
                {
                    tests.Add(test);
                }
            }
            return tests;
        }

        public List<Test> FindTestsByRelatedNetID(int RelatedNet_ID)
        {
            Test test;
            TestAppearance? appearance;
            List<Test> tests = new List<Test>();
            int i = Count;
            while (--i >= 0)
            {
                test = this[i];
                appearance = test.Appearance;
                if (appearance != null && appearance.RelatedNets.Contains(RelatedNet_ID))
                {
                    tests.Add(test);
                }
            }
            return tests;
        }
    }
}
