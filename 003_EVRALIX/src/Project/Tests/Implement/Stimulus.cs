/*
 * Holds one stimulus (integer ID, string identifiers, label, description, a measurement location
 * and an expression) and converts it to and from the binary project format and XML. The binary
 * form stores the integer ID after the version and lets the Location object serialize itself in
 * the middle of the string fields. XML omits the integer ID; Import derives it by registering
 * Stimulus_ID with the loader's sorted stimulus ID table. Read and Write must list fields in the
 * same order.
 */
using EVRALIX.Serialization;

using EVRALIX.Xml;

namespace EVRALIX.Project.Tests.Implement
{
    public class Stimulus : IDSISerializer, IXmlReader
    {
        //File Format
        private static readonly short FILEVER = 100;

        /// <summary>
        /// The integer key StimulusCollection sorts by and searches on.
        /// </summary>
        public int ID { get; set; }
        public string Stimulus_ID { get; set; } = string.Empty;
        public string Stimulus_Ext_ID { get; set; } = string.Empty;
        public string Label { get; set;} = string.Empty;
        public string Description { get; set;} = string.Empty;
        /// <summary>
        /// Allocated up front so Read and Import fill it in place instead of replacing it.
        /// </summary>
        public MeasurementLocation Location { get; set; } = new MeasurementLocation();
        public string Expression { get; set; } = string.Empty;

        public Stimulus()
        {
        }

        //
        //  Reads Data from file
        //
        public void Read(ProjectReader reader)
        {
            // Consumes the version short; no other layout is handled.
            short ver = reader.ReadInt16();
            ID = reader.ReadInt32();
            Stimulus_ID = reader.ReadString();
            Stimulus_Ext_ID = reader.ReadString();
            Label = reader.ReadString();
            Description = reader.ReadString();
            // Location reads its own fields at this point in the stream, between Description and
            // Expression.
            reader.ReadClassData(Location);
            Expression = reader.ReadString();
        }

        //
        //  Writes to file
        //
        public int Write(ProjectWriter writer)
        {
            writer.Write(FILEVER);
            writer.Write(ID);
            // byteCount sums the returned sizes of the strings and Location; the version and ID
            // are added at the end.
            int byteCount = writer.WriteString(Stimulus_ID);
            byteCount += writer.WriteString(Stimulus_Ext_ID);
            byteCount += writer.WriteString(Label);
            byteCount += writer.WriteString(Description);
            byteCount += writer.WriteObject(Location);
            byteCount += writer.WriteString(Expression);
            
            // 6 is the 2-byte version plus the 4-byte ID.
            return byteCount + 6;
        }

        bool IXmlReader.Import(MlReader reader, string NodeName)
        {
            if (NodeName.Equals("Stimulus_ID"))
            {
                Stimulus_ID = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
                // FindorAddID registers this stimulus under its string ID; without a loader the ID
                // is 0.
                ID = ProjectLoader.MainLoader?.SortedStimuliIDs.FindorAddID(Stimulus_ID, this) ?? 0;
            }
            else if (NodeName.Equals("Stimulus_Ext_ID"))
                Stimulus_Ext_ID = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
            else if (NodeName.Equals("Label"))
                Label = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
            else if (NodeName.Equals("Description"))
                Description = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
            else if (NodeName.Equals("Location"))
                reader.ReadObjectData(Location, NodeName);
            else if (NodeName.Equals("Expression"))
                Expression = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
            else
                return false;

            // The Location element is passed whole to the Location object to read its own
            // children; true marks any recognised element as consumed.
            return true;
        }

        public void WriteXml(System.Xml.XmlWriter writer)
        {
            writer.WriteStartElement("Stimulus");
            writer.WriteElementString("Stimulus_ID", Stimulus_ID);
            writer.WriteElementString("Stimulus_Ext_ID", Stimulus_Ext_ID);
            writer.WriteElementString("Label", Label);
            writer.WriteElementString("Description", Description);
            // Location writes its own element here, in the position Import expects between
            // Description and Expression.
            Location.WriteXml(writer);
            writer.WriteElementString("Expression", Expression);
            writer.WriteEndElement();
        }
    }
}
