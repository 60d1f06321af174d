/*
 * An ordered list of test actions that can be looked up by numeric ID with a binary search. Add
 * only appends, so Sort must run before Find whenever actions were added out of ID order. Read
 * fills the list from a version short, a count and one object per action. Write emits the same
 * layout.
 */
using System.Collections;
using EVRALIX.Serialization;
using EVRALIX.Xml;

namespace EVRALIX.Project.Tests.Implement
{
    public class TestActionCollection : IEnumerable<TestAction>, IDSISerializer, IXmlReader
    {
        private readonly List<TestAction> _list = new List<TestAction>();
        private static readonly short FILEVER = 100;

        public int Count => _list.Count;

        public TestAction this[int index] => _list[index];

        public TestActionCollection()
        {
        }

        /// <summary>
        /// Lower-bound binary search, which requires the list to be sorted by ascending ID. For
        /// example, with IDs [2,5,9] and a search for 5, mid is 1 and upper becomes 1, then mid is
        /// 0 and searchIndex becomes 1. Entry 1 matches. A search for 6 stops on index 2, whose ID
        /// is 9, so it returns null. With duplicate IDs, the first one is returned.
        /// </summary>
        public TestAction? Find(int ID)
        {
            int searchIndex = 0, mid;
            int collLen = this.Count;
            int collUpper = collLen;
            while (searchIndex < collUpper)
            {
                mid = (searchIndex + (collUpper - searchIndex) / 2);
                if (this[mid].ID < ID)
                    searchIndex = mid + 1;
                else
                    collUpper = mid;
            }

            if (searchIndex < collLen)
            {
                if (this[searchIndex].ID == ID)
                    return this[searchIndex];
            }

            return null;
        }

        public void Add(TestAction TestAction)
        {
            _list.Add(TestAction);
        }

        public IEnumerator<TestAction> GetEnumerator()
        {
            return ((IEnumerable<TestAction>)_list).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return ((System.Collections.IEnumerable)_list).GetEnumerator();
        }

        #region IMLReader Members

        public bool Import(MlReader reader, string NodeName)
        {
            return false;
        }

        #endregion

        #region IDSIReader Members

        public void Read(ProjectReader reader)
        {
            short fileVer = reader.ReadInt16();
            int count = reader.ReadInt32();
            for (int i = 0; i < count; i++)
            {
                TestAction? TestAction = reader.ReadObject<TestAction>();
                // Null objects are dropped, so Count can end up lower than the stored count.
                if (TestAction != null)
                {
                    _list.Add(TestAction);
                }
            }
        }

        #endregion

        #region IDSIWriter Members

        public int Write(ProjectWriter writer)
        {
            writer.Write(FILEVER);
            int count = _list.Count;
            writer.Write(count);

            int size = 0;
            for (int i = 0; i < count; i++)
            {
                size += writer.WriteObject(_list[i]);
            }

            // Returns only the sum of the per-action sizes that WriteObject reports.
            return size;
        }

        #endregion

        public void Sort()
        {
            // Orders the list by ascending ID, which is the precondition for Find.
            _list.Sort((TestAction s1, TestAction s2) => (s1.ID.CompareTo(s2.ID)));
        }
    }
}
