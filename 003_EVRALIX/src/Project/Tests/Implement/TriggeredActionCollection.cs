/*
 * An ordered list of triggered actions that can be looked up by numeric ID with a binary search.
 * Add only appends, so Sort must run before Find whenever actions were added out of ID order. Read
 * and Write use a version short, an Int32 count and one serialized object per action.
 */
using System.Collections;
using EVRALIX.Serialization;
using EVRALIX.Xml;

namespace EVRALIX.Project.Tests.Implement
{
    public class TriggeredActionCollection : IEnumerable<TriggeredAction>, IDSISerializer, IXmlReader
    {
        private readonly List<TriggeredAction> _list = new List<TriggeredAction>();
        private static readonly short FILEVER = 100;

        public int Count => _list.Count;

        public TriggeredAction this[int index] => _list[index];

        public TriggeredActionCollection()
        {
        }

        /// <summary>
        /// Lower-bound binary search, which requires the list to be sorted by ascending ID. For
        /// example, with IDs [1,4,7,10] and a search for 7, mid 2 sets upper to 2 and mid 1 sets
        /// searchIndex to 2, where ID 7 matches. A search for 11 ends at index 4, which equals
        /// Count, so it returns null. With duplicates, the first matching entry is returned.
        /// </summary>
        public TriggeredAction? Find(int ID)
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

        public void Add(TriggeredAction TriggeredAction)
        {
            _list.Add(TriggeredAction);
        }

        public IEnumerator<TriggeredAction> GetEnumerator()
        {
            return ((IEnumerable<TriggeredAction>)_list).GetEnumerator();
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
                // Null objects are skipped, so Count can end up below the stored count.
                TriggeredAction? TriggeredAction = reader.ReadObject<TriggeredAction>();
                if (TriggeredAction != null)
                {
                    _list.Add(TriggeredAction);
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

            // Returns only the summed sizes that WriteObject reports for the actions.
            return size;
        }

        #endregion

        public void Sort()
        {
            // Sorts by ascending ID, the order Find requires.
            _list.Sort((TriggeredAction s1, TriggeredAction s2) => (s1.ID.CompareTo(s2.ID)));
        }
    }
}
