/*
 * Indexes subfunctions by function name through buckets kept in ascending hash-code order. A name
 * lookup hashes the name, binary-searches for the bucket with that hash, then lets the bucket
 * compare exact names. FindOrAdd follows the same path and creates a new bucket at the search
 * position when no bucket has the hash, so each hash has at most one bucket and the order is kept.
 */
using System.Collections;
using System.Collections.Generic;

namespace EVRALIX.DataConverters.DASH.eXpressML
{
    public class DASH_SubfunctionSortedCollection : IEnumerable<DASH_SubfunctionHashCodeList>
    {
        private readonly List<DASH_SubfunctionHashCodeList> _hashList = [];

        public DASH_SubfunctionSortedCollection()
        { }

        public int Count => _hashList.Count;

        public DASH_SubfunctionHashCodeList this[int index] => _hashList[index];

        /// <summary>
        /// functionName must not be null, because its hash code is taken first. Returns null when
        /// no bucket or no entry matches.
        /// </summary>
        public DASH_Subfunction this[string functionName]
        {
            get
            {
                DASH_SubfunctionHashCodeList hashList = Find(functionName.GetHashCode());

                if (hashList == null)
                {
                    return null;
                }

                return hashList.Find(functionName);
            }
        }

        #region Clone

        /// <summary>
        /// Clone Constructor.
        /// </summary>
        /// <param name="orig">Original Object.</param>
        private DASH_SubfunctionSortedCollection(DASH_SubfunctionSortedCollection orig)
        {
            foreach (DASH_SubfunctionHashCodeList item in orig)
            {
                _hashList.Add(item.Clone());
            }

            return;
        }

        public DASH_SubfunctionSortedCollection Clone()
        {
            return new DASH_SubfunctionSortedCollection(this);
        }

        #endregion Clone

        /// <summary>
        /// Returns null for a null argument, the already indexed subfunction when one with the same
        /// name exists, and otherwise the argument after storing it.
        /// </summary>
        public DASH_Subfunction FindOrAdd(DASH_Subfunction subfunction)
        {
            if (subfunction == null)
            {
                return null;
            }

            int hashCode = subfunction.FunctionName.GetHashCode();

            // Binary Search for the correct index
            int lb = 0, ub, guess;

            ub = _hashList.Count;

            // Lower-bound search over bucket hashes. With hashes [-40, 12, 900] and 50, guess 1
            // (12 < 50) sets lb to 2, and guess 2 (900 >= 50) sets ub to 2. A new bucket is then
            // inserted at 2, before 900.
            while (lb < ub)
            {
                guess = lb + (ub - lb) / 2;

                if (_hashList[guess].HashCode < hashCode)
                {
                    lb = guess + 1;
                }
                else  // val <= collection[guess], so continue searching in [lb, guess - 1].
                {
                    ub = guess;
                }
            }

            // Same hash found: the bucket decides whether this name is already present.
            if (lb < _hashList.Count && _hashList[lb].HashCode == hashCode)
            {
                return _hashList[lb].FindOrAdd(subfunction);
            }

            if (lb >= _hashList.Count)
            {
                _hashList.Add(new DASH_SubfunctionHashCodeList(subfunction));
            }
            else
            {
                _hashList.Insert(lb, new DASH_SubfunctionHashCodeList(subfunction));
            }

            return subfunction;
        }

        /// <summary>
        /// ID is compared with bucket hash codes, not subfunction IDs; returns the matching bucket
        /// or null.
        /// </summary>
        public DASH_SubfunctionHashCodeList Find(int ID)
        {
            // Binary Search for the correct index
            int lb = 0, ub, guess;

            ub = _hashList.Count;

            while (lb < ub)
            {
                guess = lb + (ub - lb) / 2;

                if (_hashList[guess].HashCode < ID)
                {
                    lb = guess + 1;
                }
                else  // val <= collection[guess], so continue searching in [lb, guess - 1].
                {
                    ub = guess;
                }
            }

            if (lb < _hashList.Count && _hashList[lb].HashCode == ID)
            {
                return _hashList[lb];
            }

            return null;
        }

        public void Clear() => _hashList.Clear();

        #region IEnumerable<Step> Members

        public IEnumerator<DASH_SubfunctionHashCodeList> GetEnumerator() => _hashList.GetEnumerator();

        #endregion IEnumerable<Step> Members

        #region IEnumerable Members

        IEnumerator IEnumerable.GetEnumerator() => _hashList.GetEnumerator();

        #endregion IEnumerable Members
    }
}
