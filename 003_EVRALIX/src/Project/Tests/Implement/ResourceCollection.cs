/*
 * Keeps Resource objects in a list that can be sorted by integer ID and searched by binary search,
 * and serializes them as a version short, an int count, then each resource. Find assumes the list
 * is in ascending ID order, because Add appends without ordering; Sort restores that order. Import
 * recognises no element names and always returns false.
 */
using System.Collections;
using EVRALIX.Serialization;
using EVRALIX.Xml;

namespace EVRALIX.Project.Tests.Implement
{
    public class ResourceCollection : IEnumerable<Resource>, IDSISerializer, IXmlReader
    {
        //File Format
        private static readonly short FILEVER = 100;

        //An internal list to use for storage
        private readonly List<Resource> _list = new List<Resource>();
        
        //number of Resources in collection
        public int Count => _list.Count;

        //index to access a resource in the collection
        public Resource this[int index] => _list[index];

        public ResourceCollection()
        {
        }

        //find Resource from id
        public Resource? Find(int ID)
        {
            int low = 0;
            int high, mid;
            int count = high = Count;

            while (low < high)
            {
                // Halving the difference avoids the overflow that low+high could cause.
                mid = low + ((high - low) >> 1);
                if (this[mid].ID < ID)
                    low = mid + 1;
                else
                    high = mid;
            }
            // low is the first index whose ID is not below the target, so among duplicate IDs the
            // lowest-indexed one is returned.
            if ((low < count) && (this[low].ID == ID)) return this[low];

            return null;
        }

        //Add a resource to the collection
        public void Add(Resource Resource)
        {
            _list.Add(Resource);
        }

        //
        //  IEnumerable<Resource> implementation
        //
        public IEnumerator<Resource> GetEnumerator()
        {
            return ((IEnumerable<Resource>)_list).GetEnumerator();
        }

        //
        //  IEnumerable implementation
        //
        IEnumerator IEnumerable.GetEnumerator()
        {
            return ((IEnumerable)_list).GetEnumerator();
        }

        public bool Import(MlReader reader, string NodeName)
        {
            // Reports every element name as unhandled.
            return false;
        }
        public void Read(ProjectReader reader)
        {
            short ver = reader.ReadInt16();
            int count = reader.ReadInt32();
            for (int i = 0; i < count; i++)
            {
                // Null results are skipped, so the loaded count can be smaller than the stored
                // count.
                Resource? s = reader.ReadObject<Resource>();
                if (s != null)
                {
                    _list.Add(s);
                }
            }
        }

        public int Write(ProjectWriter writer)
        {
            writer.Write(FILEVER);
            int count = _list.Count;
            writer.Write(count);
            // Starts at 6 bytes for the version and count, whose writes return no size.
            int byteCount = sizeof(short) + sizeof(int);
            for (int i = 0; i < count; i++)
            {
                byteCount += writer.WriteObject(_list[i]);
            }
            return byteCount;
        }

        public void Sort()
        {
            // Orders ascending by ID, as Find requires; List.Sort is not stable, so resources with
            // equal IDs may change relative order.
            _list.Sort(delegate (Resource s1, Resource s2)
            {
                return s1.ID.CompareTo(s2.ID);
            });
        }

    }
}
