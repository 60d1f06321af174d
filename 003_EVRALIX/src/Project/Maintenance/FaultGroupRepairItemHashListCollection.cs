/*
 * Keeps repair-item groups in a list sorted ascending by HashCode, with at most one group per
 * hash, because every insertion path first runs the same lower-bound binary search and reuses a
 * matching group. Add places fault groups into the group with their repair-item hash, creating a
 * group with the next free ID when none exists, and Find looks groups up by hash. Each group
 * inserted here has its UpdateStateChanged routed to this collection's UpdateRequired; Clear and
 * Dispose detach those handlers. WriteXml wraps each group's RepairItemGroup element in
 * RepairItemGroups, and Import reads them back, keeping the first group met for each hash.
 */
using EVRALIX.Workbench.Defaults;
using EVRALIX.Workbench.PopupMessages;
using EVRALIX.Xml;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace EVRALIX.Project.Maintenance
{
    public class FaultGroupRepairItemHashListCollection : IXmlReader, IDisposable, IEnumerable<FaultGroupRepairItemHashList>
    {
        public event EventHandler UpdateStateChanged;
        private bool updateRequired = false;
        private void OnUpdateStateChanged(EventArgs e)
        {
            if (UpdateStateChanged != null)
            {
                UpdateStateChanged(this, e);
            }
        }

        /// <summary>
        /// Index order is ascending HashCode order, not the order groups were added.
        /// </summary>
        public FaultGroupRepairItemHashList this[int index]
        {
            get
            {
                return _list[index];
            }
        }
        /// <summary>
        /// Kept sorted by HashCode; every insertion finds its index by binary search, and removals
        /// do not disturb the order.
        /// </summary>
        readonly List<FaultGroupRepairItemHashList> _list = new List<FaultGroupRepairItemHashList>();

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Removes outside subscribers, then detaches and disposes each group before emptying the
        /// list.
        /// </summary>
        public void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (UpdateStateChanged != null)
                {
                    foreach (EventHandler d in UpdateStateChanged.GetInvocationList().Cast<EventHandler>())
                    {
                        UpdateStateChanged -= d;
                    }
                }
                foreach (FaultGroupRepairItemHashList item in _list)
                {
                    item.UpdateStateChanged -= FaultGroupRepairItemHashList_UpdateStateChanged;
                    item.Dispose();
                }
                _list.Clear();
            }
        }

        /// <summary>
        /// One more than the largest ID present, or 0 for an empty list: IDs 0, 3 and 1 give 4.
        /// After the group holding the largest ID is removed, that ID can be handed out again.
        /// </summary>
        public int NextStepID
        {
            get
            {
                return _list.Count == 0 ? 0 : _list.Max(item => item.ID) + 1;
            }
        }

        /// <summary>
        /// The setter raises UpdateStateChanged on every assignment, even when the value does not
        /// change.
        /// </summary>
        public bool UpdateRequired
        {
            get
            {
                return updateRequired;
            }
            set
            {
                updateRequired = value;
                OnUpdateStateChanged(EventArgs.Empty);
            }
        }

        /// <summary>
        /// Clears this flag and every group's flag without raising UpdateStateChanged.
        /// </summary>
        public void ResetUpdateRequired()
        {
            updateRequired = false;
            foreach (FaultGroupRepairItemHashList item in _list)
            {
                item.ResetUpdateRequired();
            }
        }

        /// <summary>
        /// A hash of 0 is taken as not yet calculated and computed first. The search stops at the
        /// first index whose hash is not less than the fault group's: with hashes 5, 9, 12, hash 9
        /// stops at index 1 and joins that group, while hash 10 stops at index 2 and a new group is
        /// inserted there.
        /// </summary>
        public void Add(FaultGroup faultGroup, EVRALIX.Project.ProjectData design)
        {
            int hashCode = faultGroup.RepairItemsHashCode;
            if (hashCode == 0)
            {
                faultGroup.CalculateFaultGroupHashCode();
                hashCode = faultGroup.RepairItemsHashCode;
            }
            int low = 0;
            int mid;
            int size = _list.Count;
            int high = size;
            while (low < high)
            {
                mid = (high + low) / 2;
                if (_list[mid].HashCode < hashCode)
                {
                    low = mid + 1;
                }
                else
                {
                    high = mid;
                }
            }
            if (low < size && _list[low].HashCode == hashCode)
            {
                _list[low].AddIfRequired(faultGroup);
            }
            else
            {
                FaultGroupRepairItemHashList repairItemGroup = new FaultGroupRepairItemHashList(NextStepID, faultGroup, design);
                if (low == size)
                {
                    _list.Add(repairItemGroup);
                }
                else
                {
                    _list.Insert(low, repairItemGroup);
                }
                // The handler is hooked after insertion, and the group's constructor never sets
                // UpdateRequired, so creating a group does not mark the collection.
                repairItemGroup.UpdateStateChanged += FaultGroupRepairItemHashList_UpdateStateChanged;
            }
        }

        private void FaultGroupRepairItemHashList_UpdateStateChanged(object sender, EventArgs e)
        {
            UpdateRequired = true;
        }

        /// <summary>
        /// Walks the fault groups from the last to the first and places each as the single-group
        /// Add does, except that a hash of 0 is used as stored rather than recalculated.
        /// </summary>
        public void Add(FaultGroupCollection faultGroupCollection, EVRALIX.Project.ProjectData design)
        {
            FaultGroup faultGroup;
            int groupCount = faultGroupCollection.Count;
            while (--groupCount >= 0)
            {
                faultGroup = faultGroupCollection[groupCount];
                int hashCode = faultGroup.RepairItemsHashCode;
                int low = 0;
                int mid;
                int size = _list.Count;
                int high = size;
                while (low < high)
                {
                    mid = (high + low) / 2;
                    if (_list[mid].HashCode < hashCode)
                    {
                        low = mid + 1;
                    }
                    else
                    {
                        high = mid;
                    }
                }
                if (low < size && _list[low].HashCode == hashCode)
                {
                    _list[low].AddIfRequired(faultGroup);
                }
                else
                {
                    FaultGroupRepairItemHashList repairItemGroup = new FaultGroupRepairItemHashList(NextStepID, faultGroup, design);
                    if (low == size)
                    {
                        _list.Add(repairItemGroup);
                    }
                    else
                    {
                        _list.Insert(low, repairItemGroup);
                    }
                    repairItemGroup.UpdateStateChanged += FaultGroupRepairItemHashList_UpdateStateChanged;
                }
            }
        }

        /// <summary>
        /// Returns the group whose HashCode equals the given value, or null when there is none.
        /// </summary>
        public FaultGroupRepairItemHashList Find(int repairItemHashCode)
        {
            int low = 0;
            int mid;
            int size = _list.Count;
            int high = size;
            while (low < high)
            {
                mid = (high + low) / 2;
                if (_list[mid].HashCode < repairItemHashCode)
                {
                    low = mid + 1;
                }
                else
                {
                    high = mid;
                }
            }
            if (low < size && _list[low].HashCode == repairItemHashCode)
            {
                return _list[low];
            }
            return null;
        }

        /// <summary>
        /// Detaches the forwarding handlers before emptying the list; the groups themselves are not
        /// disposed.
        /// </summary>
        public void Clear()
        {
            foreach (FaultGroupRepairItemHashList item in _list)
            {
                item.UpdateStateChanged -= FaultGroupRepairItemHashList_UpdateStateChanged;
            }
            _list.Clear();
        }

        /// <summary>
        /// Walks from the end so RemoveAt does not shift unvisited entries, and removal keeps the
        /// sorted order. Groups without fault groups are dropped; the rest are validated against
        /// design, defaults and allMessages.
        /// </summary>
        public void ClearEmptyGroupsAndValidate(EVRALIX.Project.ProjectData design, FaultGroupDefaults defaults, MessagesCollection allMessages)
        {
            int count = _list.Count;
            while (--count >= 0)
            {
                if (_list[count].FaultGroups.Count == 0)
                {
                    _list.RemoveAt(count);
                }
                else
                {
                    _list[count].ValidateGroup(design, defaults, allMessages);
                }
            }
        }

        /// <summary>
        /// Reads a RepairItemGroup and inserts it at its sorted position; when a group with the
        /// same HashCode is already present the newly read one is discarded, so the first one read
        /// wins. Any other node name returns false.
        /// </summary>
        public bool Import(MlReader reader, string NodeName)
        {
            if (NodeName.Equals("RepairItemGroup"))
            {
                var item = reader.ReadClassData<FaultGroupRepairItemHashList>(NodeName);
                if (item != null)
                {
                    int hashCode = item.HashCode;
                    int low = 0;
                    int mid;
                    int size = _list.Count;
                    int high = size;
                    while (low < high)
                    {
                        mid = (high + low) / 2;
                        if (_list[mid].HashCode < hashCode)
                        {
                            low = mid + 1;
                        }
                        else
                        {
                            high = mid;
                        }
                    }
                    if (low >= size || _list[low].HashCode != hashCode)
                    {
                        // If not found, list[i] > item.
                        if (low == size)
                        {
                            _list.Add(item);
                        }
                        else
                        {
                            _list.Insert(low, item);
                        }
                        item.UpdateStateChanged += FaultGroupRepairItemHashList_UpdateStateChanged;
                    }
                }
            }
            else
            {
                return false;
            }
            return true;
        }

        public void WriteXml(XmlWriter writer)
        {
            writer.WriteStartElement("RepairItemGroups");
            foreach (FaultGroupRepairItemHashList item in _list)
            {
                item.WriteXml(writer);
            }
            writer.WriteEndElement();
        }

        public IEnumerator<FaultGroupRepairItemHashList> GetEnumerator()
        {
            return _list.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return _list.GetEnumerator();
        }
    }
}
