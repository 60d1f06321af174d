/*
 * Wraps a list of HeaderFooter entries, reachable by list position or by the HeaderFooterIndex
 * each entry carries. Lookups by HeaderFooterIndex scan from the front and act on the first match,
 * so a duplicate added through Add or Insert is never reached that way. All other members pass
 * straight to the inner list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using EVRALIX.DataConverters.MSWordReports.Enums;

namespace EVRALIX.DataConverters.MSWordReports.DataFields
{
    public class HeadersFooters : IEnumerable<HeaderFooter>
    {
        readonly List<HeaderFooter> headersFooters = new List<HeaderFooter>();

        public HeaderFooter this[int index]
        {
            // Positions outside 0..Count-1 throw ArgumentOutOfRangeException, as the inner list
            // does.
            get => headersFooters[index];
            set => headersFooters[index] = value;
        }

        public HeaderFooter this[HeaderFooterIndex index]
        {
            get
            {
                // The getter returns the first entry whose Index matches, or null when none does.
                foreach (HeaderFooter hf in headersFooters)
                {
                    if (hf.Index == index)
                        return hf;
                }

                //no such header footer at this index
                return null;
            }
            set
            {
                // Assigning null to an existing slot puts a fresh HeaderFooter with that Index in
                // its place rather than removing the slot.
                for (int cnt = 0; cnt < headersFooters.Count; cnt++)
                {
                    if (headersFooters[cnt].Index == index)
                    {
                        headersFooters[cnt] = (value == null) ? new HeaderFooter() { Index = index } : value;
                        return;
                    }
                }
                
                // With no match, a non-null value is appended as given; its own Index is neither
                // checked nor set to the key, and null is ignored.
                if (value != null)
                    headersFooters.Add(value);
            }
        }

        public int Count => headersFooters.Count;

        public void Add(HeaderFooter headerFooter) => headersFooters.Add(headerFooter);

        public void Remove(HeaderFooter headerFooter) => headersFooters.Remove(headerFooter);

        public void Clear() => headersFooters.Clear();

        public bool Contains(HeaderFooter headerFooter) => headersFooters.Contains(headerFooter);

        public int IndexOf(HeaderFooter headerFooter) => headersFooters.IndexOf(headerFooter);

        public void Insert(int index, HeaderFooter headerFooter) => headersFooters.Insert(index, headerFooter);

        public void RemoveAt(int index) => headersFooters.RemoveAt(index);

        public void Sort(Comparison<HeaderFooter> comparison) => headersFooters.Sort(comparison);

        public void Sort(IComparer<HeaderFooter> comparer) => headersFooters.Sort(comparer);

        public void Sort() => headersFooters.Sort();

        public IEnumerator<HeaderFooter> GetEnumerator() => ((IEnumerable<HeaderFooter>)headersFooters).GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => ((IEnumerable)headersFooters).GetEnumerator();
    }
}
