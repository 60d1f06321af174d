using System.Collections;
using System.Xml;
using EVRALIX.Collections;
using EVRALIX.Project.Maintenance;
using EVRALIX.Xml;

namespace EVRALIX.Workbench
{
    /// <summary>
    /// All fault groups of a diagnostic, in buckets by FaultGroupHashCode kept in ascending hash
    /// order, so a group with given repair items and root failures is found by a binary search
    /// and a compare within its bucket. Written as the FaultGroupHash element.
    /// </summary>
    public class FaultGroupHashListCollection : IEnumerable<FaultGroupHashList>, IXmlReader, IDisposable
    {
        private readonly List<FaultGroupHashList> _list = new List<FaultGroupHashList>();

        public event EventHandler UpdateStateChanged;

        private int IndexOf(int hashCode)
        {
            int lo = 0, hi = _list.Count;
            while (lo < hi)
            {
                int mid = lo + (hi - lo) / 2;
                if (_list[mid].HashCode < hashCode)
                    lo = mid + 1;
                else
                    hi = mid;
            }
            return lo;
        }

        /// <summary>
        /// Puts the group in the bucket of its hash code (working the code out if it has none);
        /// a group already there is not added twice.
        /// </summary>
        public void Add(FaultGroup faultGroup)
        {
            if (faultGroup.FaultGroupHashCode == 0)
                faultGroup.CalculateFaultGroupHashCode();
            int hashCode = faultGroup.FaultGroupHashCode;
            int index = IndexOf(hashCode);
            if (index == _list.Count || _list[index].HashCode != hashCode)
                _list.Insert(index, new FaultGroupHashList(hashCode));
            if (!_list[index].FaultGroups.Contains(faultGroup))
            {
                _list[index].FaultGroups.Add(faultGroup);
                UpdateStateChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public void Add(FaultGroupCollection faultGroups)
        {
            foreach (FaultGroup faultGroup in faultGroups)
                Add(faultGroup);
        }

        /// <summary>
        /// The group with this hash code and exactly these repair items, root functions and root
        /// failure modes, or null.
        /// </summary>
        public FaultGroup Find(int hashCode, SortedIntList repairItems, SortedIntList rootFunctions, SortedIntList rootFailureModes)
        {
            int index = IndexOf(hashCode);
            if (index == _list.Count || _list[index].HashCode != hashCode)
                return null;
            return _list[index].FaultGroups.Find(fg => fg.Equals(repairItems, rootFunctions, rootFailureModes));
        }

        public void SetFound(bool found)
        {
            foreach (FaultGroupHashList bucket in _list)
                foreach (FaultGroup faultGroup in bucket.FaultGroups)
                    faultGroup.FoundFaultGroup = found;
        }

        /// <summary>
        /// Drops the groups not marked found, and buckets left empty.
        /// </summary>
        public void PurgeNotFound()
        {
            int removed = 0;
            foreach (FaultGroupHashList bucket in _list)
                removed += bucket.FaultGroups.RemoveAll(fg => !fg.FoundFaultGroup);
            _list.RemoveAll(bucket => bucket.FaultGroups.Count == 0);
            if (removed > 0)
                UpdateStateChanged?.Invoke(this, EventArgs.Empty);
        }

        public void Clear()
        {
            _list.Clear();
        }

        public bool Import(MlReader reader, string NodeName)
        {
            if (!NodeName.Equals("FaultGroup"))
                return false;
            FaultGroup faultGroup = reader.ReadClassData<FaultGroup>(NodeName);
            if (faultGroup != null)
                Add(faultGroup);
            return true;
        }

        public void WriteXml(XmlWriter writer)
        {
            writer.WriteStartElement("FaultGroupHash");
            foreach (FaultGroupHashList bucket in _list)
                foreach (FaultGroup faultGroup in bucket.FaultGroups)
                    faultGroup.WriteXml(writer);
            writer.WriteEndElement();
        }

        public void Dispose()
        {
            UpdateStateChanged = null;
            _list.Clear();
        }

        public IEnumerator<FaultGroupHashList> GetEnumerator() => _list.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => _list.GetEnumerator();
    }
}
