using EVRALIX.Project.Tests;

namespace EVRALIX.Project.Tests
{
    /// <summary>
    /// A list of TestProcedures sorted by external ID suitable for 
    /// quick random access.
    /// </summary>
    public class SortedTestProcedureExtIDHashList
    {
        // The underlying List of TestProcedures.
        private readonly List<TestProcedure> _list = new();

        /// <summary>
        /// Creates an empty list.
        /// </summary>
        public SortedTestProcedureExtIDHashList()
        {
        }

        /// <summary>
        /// Adds a TestProcedure to the list if it is not already there.
        /// </summary>
        /// <param name="testProcedure">TestProcedure to add.</param>
        /// <returns>Whether or not it was added to the list.</returns>
        public bool Add(TestProcedure testProcedure)
        {
            // The list stays ordered by Ext_ID_Hash. Equal hashes may belong to different IDs, so
            // equality is decided on String_Ext_ID.
            int hash = testProcedure.Ext_ID_Hash;

            int lo = 0, idx;
            int hi = _list.Count;

            // This lower-bound search leaves lo at the first entry whose hash is not below the new
            // one, or at Count.
            while (lo < hi)
            {
                idx = lo + (hi - lo) / 2;
                if (_list[idx].Ext_ID_Hash < hash)
                    lo = idx + 1;
                else
                    hi = idx;
            }

            // has to be added, but check to make sure it isn't.
            if (lo < _list.Count && _list[lo].String_Ext_ID == testProcedure.String_Ext_ID)
                return false;

            // but test procedures extremely-close to the one 
            // we are adding should have hash keys of equal distance,
            // so we check both ways.
            idx = lo - 1;
            // Entries with the same hash are grouped next to lo, so the duplicate scans walk that
            // group.
            int head = lo + 1;
            while (idx >= 0 && _list[idx].Ext_ID_Hash == hash)
            {
                if (_list[idx].String_Ext_ID == testProcedure.String_Ext_ID)
                    return false;

                idx--;
            }

            // This scan starts one after lo and moves upward through the equal-hash entries.
            while (head >= 0 && head < _list.Count && _list[head].Ext_ID_Hash == hash)
            {
                if (_list[head].String_Ext_ID == testProcedure.String_Ext_ID)
                    return false;

                head++;
            }

            // If it got through all that without returning false, it can be added
            if (lo >= _list.Count)
                _list.Add(testProcedure);
            else
                _list.Insert(lo, testProcedure);

            // Inserting at lo keeps the hash order without a full sort.
            return true;
        }

        /// <summary>
        /// Adds a collection of TestProcedures and sorts the list.
        /// </summary>
        /// <param name="collection">TestProcedures to add</param>
        public virtual void AddRange(IEnumerable<TestProcedure> collection)
        {
            // Bulk adds are not checked for duplicates; the sort only restores hash order.
            _list.AddRange(collection);
            Sort();
        }

        /// <summary>
        /// This method is used to revert changes that can affect
        /// the sort order.  This way you can add a whole list and 
        /// will not need to rely on the auto-sort if it has been
        /// disabled.
        /// </summary>
        public void Sort()
        {
            // List.Sort is not stable, so entries with equal hashes may change relative order.
            _list.Sort(
                delegate (TestProcedure t1, TestProcedure t2)
                {
                    // Look up by the keys, since they are known to be 32 bit ints
                    // this is a safe bet
                    return t1.Ext_ID_Hash.CompareTo(t2.Ext_ID_Hash);
                }
            );
        }

        /// <summary>
        /// Finds a TestProcedure by name
        /// </summary>
        /// <param name="string_Ext_ID">External ID of the TestProcedure</param>
        /// <returns>The found TestProcedure</returns>
        public TestProcedure Find(string string_Ext_ID)
        {
            if (string.IsNullOrWhiteSpace(string_Ext_ID))
                return null;
            // This assumes Ext_ID_Hash equals string.GetHashCode of the ID. That hash is
            // randomised per process in .NET, so stored hashes are only meaningful within one run.
            int hash = string_Ext_ID.GetHashCode();
            int lo = 0, idx, up;
            int hi = _list.Count;

            // Same lower-bound search as Add; lo lands on the first entry of the hash group.
            while (lo < hi)
            {
                idx = lo + (hi - lo) / 2;
                if (_list[idx].Ext_ID_Hash < hash)
                    lo = idx + 1;
                else
                    hi = idx;
            }

            // Blank input returns null, and so does a failed search.
            if (lo < _list.Count && _list[lo].String_Ext_ID == string_Ext_ID)
                return _list[lo];

            // but test procedures extremely-close to the one 
            // we are looking for should have hash keys of equal distance,
            // so we check both ways.
            idx = lo - 1;
            up = lo + 1;
            // Entries below lo have smaller hashes, so this loop ends at once; the upward scan
            // does the real search.
            while (idx >= 0 && _list[idx].Ext_ID_Hash == hash)
            {
                if (_list[idx].String_Ext_ID == string_Ext_ID)
                    return _list[idx];

                idx--;
            }

            while (up < _list.Count && _list[up].Ext_ID_Hash == hash)
            {
                if (_list[up].String_Ext_ID == string_Ext_ID)
                    return _list[up];

                up++;
            }

            return null;
        }
    }
}
