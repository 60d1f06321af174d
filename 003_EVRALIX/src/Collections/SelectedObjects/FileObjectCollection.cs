/*
 * Keeps FileObject instances in FileObjectHashList buckets, held in a list sorted by ascending
 * HashCode. Add, Find and Remove each locate a bucket by binary search and then pass the item or
 * name to that bucket. FileObjectAdded and FileObjectRemoved are raised only after a bucket
 * reports that something changed. Clear and Dispose empty every bucket before dropping it from the
 * list.
 */
using System.Collections;

namespace EVRALIX.Collections.SelectedObjects
{
    public class FileObjectCollection : IEnumerable<FileObjectHashList>, IDisposable
    {
        public event FileObjectAddedHandler? FileObjectAdded;
        private void OnFileObjectAdded(FileObjectArgs e)
        {
            FileObjectAdded?.Invoke(this, e);
        }

        public event FileObjectRemovedHandler? FileObjectRemoved;
        private void OnFileObjectRemoved(FileObjectArgs e)
        {
            FileObjectRemoved?.Invoke(this, e);
        }

        public event FileObjectChangedHandler? FileObjectChanged;
        private void OnFileObjectChanged(FileObjectArgs e)
        {
            FileObjectChanged?.Invoke(this, e);
        }

        /// <summary>
        /// Buckets in ascending HashCode order; Add creates a bucket only when no bucket with the
        /// same hash exists, and every search here depends on that order.
        /// </summary>
        private readonly List<FileObjectHashList> _list = new();
        /// <summary>
        /// The setter stores a bucket without checking its hash, so a caller must keep the
        /// ascending order or later searches will miss buckets.
        /// </summary>
        public FileObjectHashList this[int index]
        {
            get => _list[index];
            set => _list[index] = value;
        }
        public int Count => _list.Count;
        public int Capacity
        {
            get => _list.Capacity;
            set => _list.Capacity = value;
        }

        public FileObjectCollection()
        {
        }

        public void Add(FileObject item)
        {
            int hashCode = item.FilenameHash;
            int lo = 0;
            int hi = Count;
            int mid = 0;
            // Lower-bound search: lo ends at the first bucket whose hash is not below hashCode.
            // With bucket hashes 10, 20, 30 and hashCode 25, mid 1 moves lo to 2, then mid 2 moves
            // hi to 2, so lo is 2.
            while(lo < hi)
            {
                mid = lo + (hi - lo) / 2;
                if (this[mid].HashCode < hashCode)
                    lo = mid + 1;
                else
                    hi = mid;
            }
            if (lo < Count && this[lo].HashCode == hashCode)
            {
                // An item is counted as added only when the existing bucket's Add returns true;
                // otherwise no event is raised.
                if (this[lo].Add(item))
                    OnFileObjectAdded(new FileObjectArgs(item));
            }
            else
            {
                // No bucket has this hash, so a new one seeded with item goes in at lo. In the
                // example above, 25 lands between 20 and 30; a hash above every bucket leaves lo
                // equal to Count and is appended.
                FileObjectHashList hashList = new(item);
                if (lo >= Count)
                    _list.Add(hashList);
                else
                    _list.Insert(lo, hashList);
                OnFileObjectAdded(new FileObjectArgs(item));
            }
        }

        public FileObject? Find(string fileName)
        {
            int hashCode = fileName.GetHashCode();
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
            // Null comes back both when no bucket has the hash and when the matching bucket's Find
            // returns null for this name.
            if (lo < Count && this[lo].HashCode == hashCode)
            {
                return this[lo].Find(fileName);
            }
            return null;
        }

        /// <summary>
        /// Builds the FileObject, adds it through the hash-ordered Add, and returns the new object
        /// even if its bucket did not take it.
        /// </summary>
        public FileObject Add(FolderObject parent, FileInfo fileInfo, FileObjectType fileType)
        {
            FileObject file = new(parent, fileInfo, fileType);
            Add(file);
            return file;
        }

        public void Clear()
        {
            // Each bucket is emptied before the outer list is cleared.
            foreach(FileObjectHashList list in _list)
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
                FileObject? file = this[lo].Remove(directory);
                // A matching bucket may still hold nothing under this name; in that case no event
                // is raised and false is returned.
                if(file != null)
                {
                    OnFileObjectRemoved(new FileObjectArgs(file));
                    return true;
                }
            }
            return false;
        }

        public IEnumerator<FileObjectHashList> GetEnumerator()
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
            // After the first call, disposedValue makes any further call do nothing.
            if (!disposedValue)
            {
                if (disposing)
                {
                    // Detaches every subscriber of the added and removed events so the collection
                    // stops referencing them, then empties all buckets.
                    if (FileObjectAdded != null)
                        foreach (FileObjectAddedHandler d in FileObjectAdded.GetInvocationList())
                            FileObjectAdded -= d;
                    if (FileObjectRemoved != null)
                        foreach (FileObjectRemovedHandler d in FileObjectRemoved.GetInvocationList())
                            FileObjectRemoved -= d;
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
    /// Event data that carries the FileObject being added or removed.
    /// </summary>
    public class FileObjectArgs : EventArgs
    {
        private readonly FileObject _item;
        public FileObject Item { get => _item; }
        public FileObjectArgs(FileObject item)
        {
            _item = item;
        }
    }
}
