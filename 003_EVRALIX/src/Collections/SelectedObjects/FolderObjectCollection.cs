/*
 * Groups FolderObject instances into FolderObjectHashList buckets keyed by the hash of
 * DirectoryName, kept in a list sorted by ascending HashCode. Each lookup runs a lower-bound
 * binary search over that list and then delegates to the matching bucket. Adds and removals are
 * reported through FolderObjectAdded and FolderObjectRemoved only when the bucket confirms the
 * change. Disposing detaches those subscribers and empties every bucket.
 */
using System.Collections;

namespace EVRALIX.Collections.SelectedObjects
{
    public class FolderObjectCollection : IEnumerable<FolderObjectHashList>, IDisposable
    {
        public event FolderObjectAddedHandler? FolderObjectAdded;
        private void OnFolderObjectAdded(FolderObjectArgs e)
        {
            FolderObjectAdded?.Invoke(this, e);
        }

        public event FolderObjectRemovedHandler? FolderObjectRemoved;
        private void OnFolderObjectRemoved(FolderObjectArgs e)
        {
            FolderObjectRemoved?.Invoke(this, e);
        }

        public event FolderObjectChangedHandler? FolderObjectChanged;
        private void OnFolderObjectChanged(FolderObjectArgs e)
        {
            FolderObjectChanged?.Invoke(this, e);
        }

        /// <summary>
        /// Sorted by ascending HashCode; Add inserts rather than appends, which keeps the binary
        /// searches in Add, Find and Remove valid.
        /// </summary>
        private readonly List<FolderObjectHashList> _list = new();
        /// <summary>
        /// Assigning through the setter bypasses ordering, so a bucket whose hash breaks the
        /// ascending order makes later searches miss it.
        /// </summary>
        public FolderObjectHashList this[int index]
        {
            get => _list[index];
            set => _list[index] = value;
        }
        public int Count => _list.Count;
        public int Capacity {
            get => _list.Capacity;
            set => _list.Capacity = value;
        }

        public FolderObjectCollection()
        {
        }

        public void Add(FolderObject item)
        {
            // Keyed by the same string hash that Find and Remove compute from their argument, so a
            // folder is found under its DirectoryName.
            int hashCode = item.DirectoryName.GetHashCode();
            int lo = 0;
            int hi = Count;
            int mid = 0;
            // Finds the first bucket whose hash is not below hashCode. For hashes 5, 15, 25 and
            // hashCode 15, mid 1 sets hi to 1, mid 0 sets lo to 1, and the bucket at 1 matches.
            while (lo < hi)
            {
                mid = lo + (hi - lo) / 2;
                if (this[mid].HashCode < hashCode)
                    lo = mid + 1;
                else
                    hi = mid;
            }
            if (lo < Count && this[lo].HashCode == hashCode)
            {
                // The event is raised only when the bucket's Add returns true.
                if (this[lo].Add(item))
                    OnFolderObjectAdded(new FolderObjectArgs(item));
            }
            else
            {
                // With no bucket for this hash, a new bucket holding item is placed at lo. Hash 30
                // against 5, 15, 25 gives lo equal to Count and is appended; hash 10 is inserted
                // at 1.
                FolderObjectHashList hashList = new(item);
                if (lo >= Count) 
                    _list.Add(hashList);
                else 
                    _list.Insert(lo, hashList);
                OnFolderObjectAdded(new FolderObjectArgs(item));
            }
        }

        public FolderObject? Find(string directoryName)
        {
            int hashCode = directoryName.GetHashCode();
            int lo = 0;
            int hi = Count;
            int mid = 0;
            while (lo < hi)
            {
                mid = lo + (hi - lo) / 2;
                if (this[mid].HashCode < hashCode)
                    lo = mid + 1;
                else
                    hi = mid;
            }
            // Returns null when no bucket has the hash, or when the bucket's Find returns null for
            // this name.
            if (lo < Count && this[lo].HashCode == hashCode)
            {
                return this[lo].Find(directoryName);
            }
            return null;
        }
        public FolderObject Add(FolderObject parent, DirectoryInfo subdirectoryInfo)
        {
            // Creates the folder with null as the third constructor argument, then adds it through
            // the ordered Add.
            FolderObject folder = new(parent, subdirectoryInfo, null);
            Add(folder);
            return folder;
        }

        public void Clear()
        {
            // Every bucket is cleared before the list itself is emptied.
            foreach (FolderObjectHashList list in _list)
            {
                list.Clear();
            }
            _list.Clear();
        }

        public bool Remove(string directory)
        {
            int hashCode = directory.GetHashCode();
            int lo = 0;
            int hi = Count;
            int mid = 0;
            while (lo < hi)
            {
                mid = lo + (hi - lo) / 2;
                if (this[mid].HashCode < hashCode)
                    lo = mid + 1;
                else
                    hi = mid;
            }
            if (lo < Count && this[lo].HashCode == hashCode)
            {
                FolderObject? folder = this[lo].Remove(directory);
                // A bucket's Remove gives back the removed folder or null; only a non-null result
                // raises FolderObjectRemoved and returns true.
                if (folder != null)
                {
                    OnFolderObjectRemoved(new FolderObjectArgs(folder));
                    return true;
                }
            }
            return false;
        }

        public IEnumerator<FolderObjectHashList> GetEnumerator()
        {
            return _list.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return _list.GetEnumerator();
        }
        #region IDisposable Support
        private bool disposedValue = false;

        protected virtual void Dispose(bool disposing)
        {
            // The disposedValue flag means repeated Dispose calls have no further effect.
            if (!disposedValue)
            {
                if (disposing)
                {
                    // Handlers are removed one by one from each invocation list so that no
                    // subscriber is kept alive through the collection.
                    if (FolderObjectAdded != null)
                        foreach (FolderObjectAddedHandler d in FolderObjectAdded.GetInvocationList())
                            FolderObjectAdded -= d;
                    if (FolderObjectRemoved != null)
                        foreach (FolderObjectRemovedHandler d in FolderObjectRemoved.GetInvocationList())
                            FolderObjectRemoved -= d;
                    Clear();
                }
                disposedValue = true;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion
    }

    /// <summary>
    /// Event data that carries the FolderObject being added or removed.
    /// </summary>
    public class FolderObjectArgs : EventArgs
    {
        private readonly FolderObject _item;
        public FolderObjectArgs(FolderObject item)
        {
            _item = item;
        }
        public FolderObject Item { get => _item; }
    }
}
