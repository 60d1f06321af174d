/*
 * Wraps a list of Operation objects so it can be counted, indexed, enumerated and serialized as
 * one block. The binary layout is a version short, an int count, then each operation through the
 * writer's object routine. Read appends to the existing list and skips any entry the reader
 * returns as null, so fewer operations than the stored count can be loaded.
 */
using System.Collections;
using EVRALIX.Serialization;

namespace EVRALIX.Project.Tests.Implement
{
    public class OperationCollection : IEnumerable<Operation>, IDSISerializer
    {
        //File Format
        private static readonly short FILEVER = 100;
        
        //An internal list to use for storage
        private readonly List<Operation> _list = new List<Operation>();

        //number of operations in collection
        public int Count => _list.Count;

        //index to access an operation in the collection
        public Operation this[int index] => _list[index];

        public OperationCollection()
        {
        }

        //Add an operation to the collection
        public void Add(Operation operation)
        {
            _list.Add(operation);
        }

        //
        //  IEnumerable<Operation> implementation
        //
        public IEnumerator<Operation> GetEnumerator()
        {
            return ((IEnumerable<Operation>)_list).GetEnumerator();
        }

        //
        //  IEnumerable implementation
        //
        IEnumerator IEnumerable.GetEnumerator()
        {
            return ((IEnumerable)_list).GetEnumerator();
        }

        public void Read(ProjectReader reader)
        {
            // Consumes the version short; the layout does not vary by version here.
            short ver = reader.ReadInt16();
            int count = reader.ReadInt32();
            for (int i = 0; i < count; i++)
            {
                // A null result is dropped rather than stored, keeping the list free of null
                // entries.
                Operation? s = reader.ReadObject<Operation>();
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
            // Starts at 6 for the 2-byte version and 4-byte count, whose writes return no size.
            int byteCount = 6;
            for (int i = 0; i < count; i++)
            {
                // Each WriteObject call returns the byte size of one operation, which is added to
                // the total.
                byteCount += writer.WriteObject(_list[i]);
            }
            return byteCount;
        }
    }
}
