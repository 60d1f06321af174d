/*
 * Keeps item references in a list sorted by ascending 64-bit ID, so Add, Contains, Find and Remove
 * can all locate entries with the same lower-bound binary search. Changes made through Add,
 * Remove(IReferenceObject) and RemoveAt set UpdateRequired, which raises UpdateStateChanged for
 * listeners, while ResetUpdateRequired clears the flag silently. Keys for item objects put the
 * object's eXpressID in the high 32 bits and the parent item's eXpressID in the low 32 bits. The
 * collection is stored as a version, a count and each reference in turn, and SetDesignReferences
 * later rebuilds StatusItemIDs from the loaded references.
 */
using EVRALIX.Collections;
using System.Collections;
using System.Collections.Generic;

namespace EVRALIX.Project.Design
{
    public class ItemReferenceCollection : IEnumerable<ItemReference>, Serialization.IDSISerializer
    {
        private bool updateRequired;
        public event EventHandler UpdateStateChanged;
        /// <summary>
        /// Raised on every assignment to UpdateRequired, even when the value does not change.
        /// </summary>
        private void OnUpdateStateChanged(EventArgs e)
        {
            UpdateStateChanged?.Invoke(this, e);
        }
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
        /// This is to be used only during a file save to remove out of date object references
        /// </summary>
        public void ResetUpdateRequired()
        {
            // Writes the field directly, so no UpdateStateChanged event is raised.
            updateRequired = false;
        }

        /// <summary>
        /// Kept sorted by ItemReference.ID in ascending order with no duplicate IDs; every binary
        /// search below depends on this.
        /// </summary>
        readonly List<ItemReference> _list = new List<ItemReference>();        
        
        /// <summary>
        /// Filled only by SetDesignReferences, which clears it and lets each reference add to it.
        /// </summary>
        public SortedIntList StatusItemIDs { get; private set; } = new SortedIntList();
        
        private static readonly short FILEVER = 100;

        public ItemReferenceCollection()
        {
        }

        public ItemReference this[int index]
        {
            get
            {
                return _list[index];
            }
        }

        /// <summary>
        /// The binary search finds the first position whose ID is not less than the new one. For
        /// IDs 3, 7, 9, adding 7 gives lo 1, which matches, so it returns false and leaves the list
        /// unchanged; adding 8 gives lo 2 and inserts there, giving 3, 7, 8, 9.
        /// </summary>
        public bool Add(ItemReference reference)
        {
            ulong ID = reference.ID;
            //Look for an exsting
            int lo = 0, mid;
            int hi = _list.Count, end = hi;
            while (lo < hi)
            {
                mid = lo + (hi - lo) / 2;
                if (_list[mid].ID < ID)
                    lo = mid + 1;
                else
                    hi = mid;
            }

            //If we found one return false
            if (lo < end && _list[lo].ID == reference.ID)
                return false;

            //Insert into the correct location
            if (lo >= end)
                _list.Add(reference);
            else
                _list.Insert(lo, reference);

            // Only a real insertion marks the collection as changed.
            UpdateRequired = true;
            return true;
        }

        public bool Contains(ulong ID)
        {
            int lo = 0, mid;
            int hi = _list.Count, end = hi;
            while (lo < hi)
            {
                mid = lo + (hi - lo) / 2;
                if (_list[mid].ID < ID)
                    lo = mid + 1;
                else
                    hi = mid;
            }
            if (lo < end && _list[lo].ID == ID)
                return true;

            return false;
        }

        /// <summary>
        /// Returns null when there is no matching reference, when the match is relative, and for
        /// any object that is neither an Item nor an ItemObject.
        /// </summary>
        public ItemReference FindReferenceForIItemObject(IItemObject iItemObject)
        {
            if (iItemObject is Item item)
            {
                var r = Find((ulong)(item).eXpressID);
                if (r == null || r.IsRelative == true) return null;
                return r;
            }
            else if (iItemObject is ItemObject itemObject)
            {
                // A missing parent item puts 0 in the low half of the key.
                long itemID = itemObject.ParentItem?.eXpressID ?? 0;
                ulong ID = (ulong)itemObject.eXpressID;
                // For parent item 5 and object 2 the key is (2 << 32) | 5 = 8589934597.
                ulong fullID = (ulong)itemID | (ID << 32);
                var r = Find(fullID);
                if (r == null || r.IsRelative == true) return null;
                return r;
            }

            return null;

        }

        public ItemReference Find(ulong ID)
        {
            int lo = 0, mid;
            int hi = _list.Count, end = hi;
            while (lo < hi)
            {
                mid = lo + (hi - lo) / 2;               
                if (_list[mid].ID < ID)
                    lo = mid + 1;
                else
                    hi = mid;
            }
            if (lo < end && _list[lo].ID == ID)
                return _list[lo];

            return null;
        }

        /// <summary>
        /// With no ReferenceObject, the entry is removed by List equality. This path returns true
        /// whether or not the entry was present and leaves UpdateRequired as it was. Otherwise the
        /// removal goes through the ID search below.
        /// </summary>
        public bool Remove(ItemReference reference)
        {
            if (reference.ReferenceObject is null)
            {
                _list.Remove(reference);
                return true;
            }
            else
                return Remove(reference.ReferenceObject);
        }

        public bool Remove(IReferenceObject referenceObject)
        {

            // Starts from the object's own ID converted to ulong; the Item and ItemObject branches
            // replace it with the same keys that FindReferenceForIItemObject searches for.
            ulong nID = Convert.ToUInt64(referenceObject.ID);
            if (referenceObject is Item itm)
            {
                nID = (ulong)itm.eXpressID;
            }
            else if (referenceObject is ItemObject itmObj)
            {
                nID = 0;
                nID += (ulong)itmObj.eXpressID << 32;
                nID += (ulong)(itmObj.ParentItem?.eXpressID ?? 0);
            }
            else if (referenceObject is ItemAspect)
            {
                nID = Convert.ToUInt64(referenceObject.ID);
            }

            int lo = 0, mid;
            int hi = _list.Count, end = hi;
            while (lo < hi)
            {
                mid = lo + (hi - lo) / 2;
                if (_list[mid].ID < nID)
                    lo = mid + 1;
                else
                    hi = mid;
            }

            if (lo < end && _list[lo].ID == nID)
            {
                _list.RemoveAt(lo);
                UpdateRequired = true;
                return true;
            }

            return false;
        }

        public void RemoveAt(int index)
        {
            // Out-of-range indexes are ignored rather than thrown on.
            if (index < 0 || index > _list.Count - 1)
                return;
            
            _list.RemoveAt(index);
            UpdateRequired = true;
        }

        public IEnumerator<ItemReference> GetEnumerator()
        {
            return _list.GetEnumerator();
        }

        IEnumerator<ItemReference> IEnumerable<ItemReference>.GetEnumerator()
        {
            return _list.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return _list.GetEnumerator();
        }

        public int Count
        {
            get { return _list.Count; }
        }

        /// <summary>
        /// Empties the list without setting UpdateRequired.
        /// </summary>
        public void Clear()
        {
            _list.Clear();
        }

        public void Read(Serialization.ProjectReader reader)
        {
            // The stored version is read and discarded. References are appended in file order, so
            // the list is sorted only if it was written in ID order, as Write does, and null
            // results are skipped.
            reader.ReadInt16();
            int size = reader.ReadInt32();
            _list.Capacity = size;
            for (int i = 0; i < size; i++)
            {
                ItemReference item = reader.ReadObject<ItemReference>();
                if (item != null)
                    _list.Add(item);
            }
        }

        public int Write(Serialization.ProjectWriter writer)
        {
            writer.Write(FILEVER);
            int byteCount = 0;
            int count = _list.Count;
            writer.Write(count);
            for (int i = 0; i < count; i++)
            {
                byteCount += _list[i].Write(writer);
            }

            // Adds 2 bytes for the version and 4 for the count to the bytes the references report.
            return byteCount + 2 + 4;
        }

        /// <summary>
        /// Set the Object reference form the verything in list.
        /// </summary>
        /// <param name="design"></param>
        public void SetDesignReferences(ProjectData design, ItemAspectCollection itemAspects, int hierID)
        {

            // Cleared first so IDs from an earlier call do not remain.
            StatusItemIDs.Clear();

            foreach (var reference in _list)
            {
                reference.SetDesignReferences(StatusItemIDs, design, itemAspects, hierID);
            }
        }
    }
}
