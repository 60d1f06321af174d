/*
 * Holds overlay references in a list ordered by FilenameHash, where several references may share
 * one hash. Contains, Add and Remove binary-search for the first entry with the target hash, then
 * compare that entry and its equal-hash neighbours with ==, so all three rely on the list being
 * sorted. Add inserts in order and rejects a reference already present. NonSortedAdd appends
 * without ordering, and AddRange appends and then calls Sort, so after NonSortedAdd the caller
 * must call Sort before searching.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using EVRALIX.Project.Overlays;

namespace EVRALIX.Collections.SelectedObjects
{
    public class SelectedOverlayReferenceCollection : IEnumerable<OverlayReference>
    {
        private readonly List<OverlayReference> _list = new List<OverlayReference>(); 
        public SelectedOverlayReferenceCollection()
        {
        }

        public OverlayReference this[int index] => _list[index];

        /// <summary>
        /// After the loop, lo is the first index whose hash is not less than the target. That entry
        /// is checked first, then its neighbours in both directions for as long as their hash still
        /// matches.
        /// </summary>
        public bool Contains(OverlayReference overlayReference)
        {
            var filenameHash = overlayReference.FilenameHash;
            var min = 0;
            var max = _list.Count;
            var lo = min;

            var hi = max;
            while (lo < hi)
            {
                var mid = lo + ((hi - lo) >> 1);

                if (_list[mid].FilenameHash < filenameHash)
                {
                    lo = mid + 1;
                }
                else
                {
                    hi = mid;
                }
            }

            var loopCount = lo;
            if (loopCount < max && _list[loopCount] == overlayReference)
            {
                return true;
            }

            loopCount = lo - 1;
            var startPosition = lo + 1;
            // In a sorted list the entry at lo - 1 has a smaller hash, so this backward scan stops
            // at once; the forward scan from lo + 1 covers the rest of the equal-hash run.
            for (; loopCount >= 0 && _list[loopCount].FilenameHash == filenameHash; --loopCount)
            {
                if (_list[loopCount] == overlayReference)
                {
                    return true;
                }
            }

            for (; startPosition < max && _list[startPosition].FilenameHash == filenameHash; ++startPosition)
            {
                if (_list[startPosition] == overlayReference)
                {
                    return true;
                }
            }

            return false;
        }

        public int Count => _list.Count;

        /// <summary>
        /// Passes through to List&lt;T&gt;.Capacity; setting it below Count throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public int Capacity
        {
            get => _list.Capacity;
            set => _list.Capacity = value;
        }

        /// <summary>
        /// Example with hashes [10, 20, 20, 30] and a new reference with hash 20: lo=1 and index 1
        /// is checked, the backward scan stops at 10, and the forward scan checks index 2 and stops
        /// at 30. With no match, the reference is inserted at index 1, ahead of the existing 20s.
        /// </summary>
        public virtual bool Add(OverlayReference overlayReference)
        {
            var filenameHash = overlayReference.FilenameHash;
            var min = 0;
            var max = _list.Count;
            var lo = min;
            var hi = max;
            while (lo < hi)
            {
                var mid = lo + ((hi - lo) >> 1);

                if (_list[mid].FilenameHash < filenameHash)
                {
                    lo = mid + 1;
                }
                else
                {
                    hi = mid;
                }
            }

            var loopCount = lo;
            if (loopCount < max && _list[loopCount] == overlayReference)
            {
                return false;
            }

            loopCount = lo - 1;
            var startPosition = lo + 1;
            for (; loopCount >= 0 && _list[loopCount].FilenameHash == filenameHash; --loopCount)
            {
                if (_list[loopCount] == overlayReference)
                {
                    return false;
                }
            }

            for (; startPosition < max && _list[startPosition].FilenameHash == filenameHash; ++startPosition)
            {
                if (_list[startPosition] == overlayReference)
                {
                    return false;
                }
            }

            if (lo >= max)
            {
                _list.Add(overlayReference);
            }
            else
            {
                _list.Insert(lo, overlayReference);
            }

            return true;
        }

        /// <summary>
        /// List&lt;T&gt;.Sort is not stable, so entries with equal hashes may change order;
        /// searches still find them because they scan the whole equal-hash run.
        /// </summary>
        public virtual void AddRange(IEnumerable<OverlayReference> collection)
        {
            _list.AddRange(collection);
            Sort();
        }

        /// <summary>
        /// Can leave the list out of hash order; call Sort before Contains, Add or Remove.
        /// </summary>
        public virtual void NonSortedAdd(OverlayReference overlayReference) => _list.Add(overlayReference);

        public void Sort() => _list.Sort((o1, o2) => o1.FilenameHash.CompareTo(o2.FilenameHash));

        public virtual bool Remove(OverlayReference overlayReference)
        {
            var filenameHash = overlayReference.FilenameHash;
            var min = 0;
            var max = _list.Count;
            var lo = min;

            var hi = max;
            while (lo < hi)
            {
                var mid = lo + ((hi - lo) >> 1);

                if (_list[mid].FilenameHash < filenameHash)
                {
                    lo = mid + 1;
                }
                else
                {
                    hi = mid;
                }
            }

            var loopCount = lo;
            if (loopCount < max && _list[loopCount] == overlayReference)
            {
                _list.RemoveAt(loopCount);
                return true;
            }

            var index = lo - 1;
            for (; index >= 0 && _list[index].FilenameHash == filenameHash; --index)
            {
                if (_list[index] == overlayReference)
                {
                    _list.RemoveAt(index);
                    return true;
                }
            }

            // After the search loop hi equals lo, so this scan starts at lo + 1, as in Contains
            // and Add.
            var startPosition = 1 + hi;
            for (; startPosition < max && _list[startPosition].FilenameHash == filenameHash; ++startPosition)
            {
                if (_list[startPosition] == overlayReference)
                {
                    _list.RemoveAt(startPosition);
                    return true;
                }
            }

            return false;
        }

        public virtual void Clear() => _list.Clear();

        public IEnumerator<OverlayReference> GetEnumerator() => _list.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => _list.GetEnumerator();

        /// <summary>
        /// Orders by the same key as the comparison used in Sort.
        /// </summary>
        internal static int CompareByFilenameHash(OverlayReference obj1, OverlayReference obj2) => obj1.FilenameHash.CompareTo(obj2.FilenameHash);
    }
}
