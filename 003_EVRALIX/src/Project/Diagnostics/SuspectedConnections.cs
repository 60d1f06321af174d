/*
 * Holds two connection lists, downstream then upstream, and fills them in three ways: a
 * project-file format, an embedded format, and Xml import. Both binary formats write a short
 * version and then the two lists in that order. The readers skip the version and read the lists in
 * the same order, so changing the order on either side breaks loading.
 */
using System.Xml;
using EVRALIX.Serialization;
using EVRALIX.Xml;

namespace EVRALIX.Project.Diagnostics
{
    /// <summary>
    /// The connections a maintenance procedure suspects: the inputs downstream and upstream of the
    /// suspected items.
    /// </summary>
    public class SuspectedConnections : IDSISerializer, IDSIEmbeddedSerializer, IXmlReader
    {
        static readonly short FILEVER = 100;

        public SuspectedConnectionCollection DownstreamInputs { get; private set; } = new SuspectedConnectionCollection();
        public SuspectedConnectionCollection UpstreamInputs { get; private set; } = new SuspectedConnectionCollection();

        public void Read(ProjectReader reader)
        {
            reader.ReadInt16(); // file version
            reader.ReadClassData(DownstreamInputs);
            reader.ReadClassData(UpstreamInputs);
        }

        public int Write(ProjectWriter writer)
        {
            writer.Write(FILEVER);
            // The size is the 2-byte version plus what each list write reports; for example, 2 +
            // 40 + 28 = 70.
            return 2 + writer.WriteObject(DownstreamInputs) + writer.WriteObject(UpstreamInputs);
        }

        public void ReadEmbeddedFormat(ProjectReader reader)
        {
            // The value is discarded, so any written version is accepted.
            reader.ReadInt16(); // embedded version
            reader.ReadEmbeddedClassData(DownstreamInputs);
            reader.ReadEmbeddedClassData(UpstreamInputs);
        }

        public int WriteEmbeddedFormat(ProjectWriter writer)
        {
            // The embedded format writes the same FILEVER as the file format.
            writer.Write(FILEVER);
            return 2 + writer.WriteEmbeddedObject(DownstreamInputs) + writer.WriteEmbeddedObject(UpstreamInputs);
        }

        public bool Import(MlReader reader, string NodeName)
        {
            // Each matching element appends one connection; any other name returns false and adds
            // nothing.
            if (NodeName.Equals("DownstreamInput"))
                DownstreamInputs.Add(reader.ReadClassData<SuspectedConnection>(NodeName));
            else if (NodeName.Equals("UpstreamInput"))
                UpstreamInputs.Add(reader.ReadClassData<SuspectedConnection>(NodeName));
            else
                return false;
            return true;
        }
    }
}
