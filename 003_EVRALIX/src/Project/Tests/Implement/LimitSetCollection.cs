using System;
using System.Collections;
using System.Collections.Generic;
using EVRALIX.Serialization;
using EVRALIX.Xml;

namespace EVRALIX.Project.Tests.Implement
{
    /// <summary>
    /// A Collection of LimitSet elements representing a set of limits and their associated outcomes.
    /// </summary>
    public class LimitSetCollection : IEnumerable<LimitSet>, IDSISerializer, IXmlReader
    {
        /// <summary>
        /// Holds the limit sets in the order they were added or imported.
        /// </summary>
        private readonly List<LimitSet> _list = [];
        public int Count => _list.Count;
        public LimitSet this[int index] => _list[index];

        /// <summary>
        /// A simple constructor initializing a Limit_Set_List
        /// </summary>
        public LimitSetCollection()
        {

        }

        /// <summary>
        /// A method to add a limit_set to the lit_set_list
        /// </summary>
        /// <param name="limitSet">The limit_set to add</param>
        public void Add(LimitSet limitSet)
        {
            _list.Add(limitSet);
        }

        /// <summary>
        /// An enumerator to enumerate the Limit_Sets 
        /// in the Limit_Set_List
        /// </summary>
        /// <returns>An enumerator to enumerate all the Limit_Sets</returns>
        public IEnumerator<LimitSet> GetEnumerator()
        {
            return _list.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return _list.GetEnumerator();
        }

        #region --- IXmlReader implementation ---
        /// <summary>
        /// Only LimitSet children are handled. Any other node returns false and is left to the
        /// caller.
        /// </summary>
        public bool Import(MlReader reader, string NodeName)
        {
            if (NodeName.Equals("LimitSet"))
            {
                LimitSet? ls = reader.ReadClassData<LimitSet>(NodeName);
                // A set that fails to parse is dropped without notice.
                if (ls != null)
                    _list.Add(ls);
            }
            else
                return false;
            return true;
        }
        #endregion

        private static readonly Int16 FILEVER = 100;

        public void Read(ProjectReader reader)
        {
            short ver = reader.ReadInt16(); // ignore for backwards compatibility
            int count = reader.ReadInt32();
            // Reads exactly count entries. Null entries are skipped, so Count may be lower than
            // the stored value.
            for (int i = 0; i++ < count;)
            {
                var limitSet = reader.ReadObject<LimitSet>();
                if (limitSet != null)
                    _list.Add(limitSet);
            }
        }

        public Int32 Write(ProjectWriter writer)
        {
            writer.Write(FILEVER);
            int cnt = _list.Count;
            writer.Write(cnt);
            // 6 is the 2-byte version plus the 4-byte count.
            int len = 6;
            for (int i = 0; i < cnt; ++i)
            {
                len += writer.WriteObject(_list[i]);
            }
            return len;
        }
    }
}
