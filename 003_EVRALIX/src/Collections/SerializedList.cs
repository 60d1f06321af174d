using System.Collections.Generic;
using EVRALIX.Serialization;

namespace EVRALIX.Collections
{
    /// <summary>
    /// A list saved as a version, then its items as ProjectWriter.WriteList (or WriteEmbeddedList) writes them.
    /// </summary>
    public class SerializedList<T> : List<T>, IDSISerializer, IDSIEmbeddedSerializer where T : IDSISerializer, IDSIEmbeddedSerializer, new()
    {
        static readonly short FILEVER = 100;

        public void Read(ProjectReader reader)
        {
            reader.ReadInt16(); // file version
            reader.ReadList(this);
        }

        public int Write(ProjectWriter writer)
        {
            writer.Write(FILEVER);
            return 2 + writer.WriteList(this);
        }

        public void ReadEmbeddedFormat(ProjectReader reader)
        {
            reader.ReadInt16(); // embedded version
            reader.ReadEmbeddedList(this);
        }

        public int WriteEmbeddedFormat(ProjectWriter writer)
        {
            writer.Write(FILEVER);
            return 2 + writer.WriteEmbeddedList(this);
        }
    }
}
