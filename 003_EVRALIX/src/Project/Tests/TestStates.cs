using EVRALIX.Serialization;
using EVRALIX.Xml;

namespace EVRALIX.Project.Tests
{
    /// <summary>
    /// Holds a state id list and an abbreviation list. They are stored and imported as two separate
    /// lists, and nothing keeps their counts equal.
    /// </summary>
    public class TestStates : IDSISerializer, IXmlReader
    {
        private static readonly short FILEVER = 100;

        public List<int> StateIDs
        {
            get;
            set;
        } = [];

        public List<string> StateAbbreviations
        {
            get;
            set;
        } = [];


        public TestStates()
        {
        }

        //when adding fields update Write() and Read()
        //Make sure Read is robust in face of missing fields
        /// <summary>
        /// Read an object of this class from a stream.
        /// </summary>
        /// <param name="reader">The reader.</param>
        public void Read(ProjectReader reader)
        {
            //when adding fields: be robust in face of missing fields
            short filever = reader.ReadInt16();
            // Read appends to the existing lists without clearing them, so reading into a used
            // instance keeps the old entries.
            int n = reader.ReadInt32();
            for (int i = 0; i < n; i++)
            {
                StateIDs.Add(reader.ReadInt32());
            }
            n = reader.ReadInt32();
            for (int i = 0; i < n; i++)
            {
                StateAbbreviations.Add(reader.ReadString());
            }
        }

        /// <summary>
        /// Write an object of this class to a serial stream.
        /// </summary>
        /// <param name="writer">The writer.</param>
        /// <returns>The number of bytes written.</returns>
        public int Write(ProjectWriter writer)
        {
            //when adding fields update Read()
            writer.Write(FILEVER);
            int n = StateIDs.Count;
            // Starts at 6: 2 bytes for the version and 4 for the id count. Each id adds 4 more.
            int nBytes = 6;
            writer.Write(n);
            for (int i = 0; i < n; i++)
            {
                writer.Write(StateIDs[i]);
                nBytes += 4;
            }
            n = StateAbbreviations.Count;
            writer.Write(n);
            nBytes += 4;
            for (int i = 0; i < n; i++)
            {
                nBytes += writer.WriteString(StateAbbreviations[i]);
            }
            return nBytes;
        }

        bool IXmlReader.Import(MlReader reader, String NodeName)
        {
            // Matches by substring, so any element whose name contains "ID" goes to StateIDs. That
            // check comes first, so a name containing both "ID" and "Abbr" is taken as an id.
            if (NodeName.Contains("ID"))
            {
                StateIDs.Add(reader.ReadIntNodeValue(NodeName));
            }
            else if (NodeName.Contains("Abbr"))
            {
                StateAbbreviations.Add(reader.ReadTextNodeValue(NodeName) ?? string.Empty);
            }
            else
            {
                return false;
            }
            return true;
        }
    }
}
