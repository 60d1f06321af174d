/*
 * Keeps Stimulus objects in a list that can be sorted by integer ID and binary-searched, and
 * writes them as a version short, an int count, then each stimulus. Add appends in arrival order,
 * so Sort must run before Find gives correct results. Import handles no element names.
 */
using System.Collections;
using EVRALIX.Serialization;
using EVRALIX.Xml;

namespace EVRALIX.Project.Tests.Implement
{
    public class StimulusCollection : IEnumerable<Stimulus>, IDSISerializer, IXmlReader
    {
        //file format
        private static readonly short FILEVER = 100;

        //An internal list to use for storage
        private readonly List<Stimulus> _list = new List<Stimulus>();
        
        //number of Stimuli in collection
        public int Count => _list.Count;

        //index to access a stimulus in the collection
        public Stimulus this[int index] => _list[index];

        public StimulusCollection()
        {
        }

        //find stimulus from id
        public Stimulus? Find(int ID)
        {
            int low = 0;
            int high, mid;
            int count = high = Count;

            while (low < high)
            {
                // Computed from the difference so that large indices cannot overflow.
                mid = low + ((high - low) >> 1);
                if (this[mid].ID < ID)
                    low = mid + 1;
                else
                    high = mid;
            }
            // The bounds check covers an empty list or a target above every ID, where low equals
            // the count.
            if ((low < count) && (this[low].ID == ID)) return this[low];

            return null;
        }

        //Add a stimulus to the collection
        public void Add(Stimulus Stimulus)
        {
            _list.Add(Stimulus);
        }

        //
        //  IEnumerable<Stimulus> implementation
        //
        public IEnumerator<Stimulus> GetEnumerator()
        {
            return ((IEnumerable<Stimulus>)_list).GetEnumerator();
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
            // Always false: no child element is handled here.
            return false;
        }
        public void Read(ProjectReader reader)
        {

            short ver = reader.ReadInt16();
            int count = reader.ReadInt32();
            for (int i = 0; i < count; i++)
            {
                // Null results from the reader are dropped rather than stored.
                Stimulus? s = reader.ReadObject<Stimulus>();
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
            // The total counts only what WriteObject returns for each stimulus.
            int byteCount = 0;
            for (int i = 0; i < count; i++)
            {
                byteCount += writer.WriteObject(_list[i]);
            }
            return byteCount;
        }

        public void Sort()
        {
            // Sorts ascending by ID to meet Find's ordering precondition; equal IDs have no
            // guaranteed relative order.
            _list.Sort(delegate (Stimulus s1, Stimulus s2)
            {
                return s1.ID.CompareTo(s2.ID);
            });
        }

    }
}
