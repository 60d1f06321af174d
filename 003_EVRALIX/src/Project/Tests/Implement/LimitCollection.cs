using EVRALIX.Serialization;
using System;
using System.Collections;
using System.Collections.Generic;

namespace EVRALIX.Project.Tests.Implement
{
    /// <summary>
    /// The limit collection collects together the different limits that will be combined 
    /// to determine whether a measurement is good or bad.
    /// </summary>
    public class LimitCollection : IEnumerable<Limit>, IDSISerializer
    {
        /// <summary>
        /// Keeps insertion order. Duplicate limits are accepted.
        /// </summary>
        private readonly List<Limit> _list = [];
        public int Count => _list.Count;
        public Limit this[int index] => _list[index];

        /// <summary>
        /// A simple constructor that creates an empty collection
        /// </summary>
        public LimitCollection()
        {
        }

        /// <summary>
        /// A method to add a limit to the collection
        /// </summary>
        /// <param name="limit">The limit to add</param>
        public void Add(Limit limit)
        {
            _list.Add(limit);
        }

        /// <summary>
        /// An enumerator to enumerate the set of Limits present
        /// </summary>
        /// <returns>An enumerator to traverse the set of limits</returns>
        public IEnumerator<Limit> GetEnumerator()
        {
            return _list.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return _list.GetEnumerator();
        }

        private static readonly Int16 FILEVER = 100;

        public void Read(ProjectReader reader)
        {
            // The version is ignored, so every version is parsed with the same layout.
            short ver = reader.ReadInt16(); // ignore for backwards compatibility
            int count = reader.ReadInt32();
            // Runs exactly count times. A count of zero or a negative count reads nothing.
            for (int i = 0; i++ < count;)
            {
                var limit = reader.ReadObject<Limit>();
                // A null limit is skipped, so Count after Read can be lower than the stored count.
                if (limit != null)
                    _list.Add(limit);
            }
        }

        public Int32 Write(ProjectWriter writer)
        {
            writer.Write(FILEVER);
            int cnt = _list.Count;
            writer.Write(cnt);
            // 2 bytes for the version plus 4 for the count. An empty collection returns 6.
            int len = 2 + 4;
            for (int i = 0; i < cnt; ++i)
            {
                len += writer.WriteObject(_list[i]);
            }
            return len;
        }
    }
}
