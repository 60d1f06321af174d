/*
 * Lookups scan the list and compare names with ordinal string equality, so FindOrAdd returns the
 * first held entry with a matching name and appends only new names. Clone gives a new list over
 * the same subfunction instances.
 */
using System.Collections;
using System.Collections.Generic;

namespace EVRALIX.DataConverters.DASH.eXpressML
{
    /// <summary>
    /// Bucket of subfunctions whose names share one hash code; entries are told apart by exact
    /// name.
    /// </summary>
    public class DASH_SubfunctionHashCodeList : IEnumerable<DASH_Subfunction>
    {
        private readonly List<DASH_Subfunction> _list = [];

        /// <summary>
        /// Taken from the first subfunction's name. String hash codes in .NET are randomized per
        /// process, so this value and the bucket order built on it hold only within one run.
        /// </summary>
        public int HashCode { get; set; }

        public DASH_SubfunctionHashCodeList(DASH_Subfunction subfunction)
        {
            HashCode = subfunction.FunctionName.GetHashCode();

            _list.Add(subfunction);
        }

        /// <summary>
        /// Returns the held entry on a name match; otherwise it adds and returns the argument.
        /// Callers can compare the result with the argument to learn whether it was added.
        /// </summary>
        public DASH_Subfunction FindOrAdd(DASH_Subfunction subfunction)
        {
            int cnt = _list.Count;
            for (int i = 0; i < cnt; i++)
            {
                // A different instance with the same name finds the entry already held.
                if (_list[i].FunctionName == subfunction.FunctionName)
                {
                    return _list[i];
                }
            }

            _list.Add(subfunction);

            return subfunction;
        }

        /// <summary>
        /// Returns null when no entry has the name.
        /// </summary>
        public DASH_Subfunction Find(string functionName)
        {
            int cnt = _list.Count;
            for (int i = 0; i < cnt; i++)
            {
                if (_list[i].FunctionName == functionName)
                {
                    return _list[i];
                }
            }

            return null;
        }

        public IEnumerator<DASH_Subfunction> GetEnumerator() => _list.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => _list.GetEnumerator();

        #region Clone

        /// <summary>
        /// Clone Constructor
        /// </summary>
        /// <param name="org">Original Object</param>
        private DASH_SubfunctionHashCodeList(DASH_SubfunctionHashCodeList org)
        {
            HashCode = org.HashCode;

            foreach (DASH_Subfunction item in org)
            {
                _list.Add(item);
            }

            return;
        }

        public DASH_SubfunctionHashCodeList Clone()
        {
            return new DASH_SubfunctionHashCodeList(this);
        }

        #endregion Clone
    }
}
