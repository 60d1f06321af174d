using System.Collections.Generic;
using EVRALIX.Serialization;

namespace EVRALIX.Project.Tests.Results
{
    /// <summary>
    /// The fields of a results data packet, in packet order.
    /// </summary>
    public class ResultDatumDefinitionCollection : List<ResultDatumDefinition>, IDSISerializer, IDSIEmbeddedSerializer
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
