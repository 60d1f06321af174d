/*
 * Holds one resource record (integer ID, string identifiers, label, description, type and
 * category) and converts it to and from the binary project format and XML. In the binary form the
 * integer ID is stored directly after the version. In XML only the string Resource_ID is written,
 * and Import rebuilds ID by registering that string with the loader's sorted resource ID table.
 * Read and Write must keep the same field order.
 */
using EVRALIX.Serialization;

using EVRALIX.Xml;

namespace EVRALIX.Project.Tests.Implement
{
    public class Resource : IDSISerializer, IXmlReader
    {
        //File Format
        private static readonly short FILEVER = 100;

        /// <summary>
        /// The integer key that ResourceCollection sorts by and binary-searches on.
        /// </summary>
        public int ID { get; set; }
        public string Resource_ID { get; set;} = string.Empty;
        public string Resource_Ext_ID { get; set; } = string.Empty;
        public string Label {get; set;} = string.Empty;
        public string Description {get; set;} = string.Empty;
        public string Type { get; set; } = string.Empty;
        public string Category { get; set; } = string.Empty;

        public Resource()
        {
        }

        //
        //  Reads Data from file
        //
        public void Read(ProjectReader reader)
        {
            // Consumes the version short; every version is read with the same layout.
            short ver = reader.ReadInt16();
            ID = reader.ReadInt32();
            Resource_ID = reader.ReadString();
            Resource_Ext_ID = reader.ReadString();
            Label = reader.ReadString();
            Description = reader.ReadString();
            Type = reader.ReadString();
            Category = reader.ReadString();
        }

        //
        //  Writes to file
        //
        public int Write(ProjectWriter writer)
        {
            writer.Write(FILEVER);
            writer.Write(ID);
            // byteCount covers only the strings; the version short and ID int are added at the
            // end.
            int byteCount = writer.WriteString(Resource_ID);
            byteCount += writer.WriteString(Resource_Ext_ID);
            byteCount += writer.WriteString(Label);
            byteCount += writer.WriteString(Description);
            byteCount += writer.WriteString(Type);
            byteCount += writer.WriteString(Category);

            // 6 is the 2-byte version plus the 4-byte ID, whose writes return no size.
            return byteCount + 6;
        }

        bool IXmlReader.Import(MlReader reader, string NodeName)
        {
            if (NodeName.Equals("Resource_ID"))
            {
                Resource_ID = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
                // ID is assigned as soon as Resource_ID is read: FindorAddID registers this
                // resource under the string, and with no loader the ID falls back to 0.
                ID = ProjectLoader.MainLoader?.SortedResourceIDs.FindorAddID(Resource_ID, this) ?? 0;
            }
            else if (NodeName.Equals("Resource_Ext_ID"))
                Resource_Ext_ID = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
            else if (NodeName.Equals("Label"))
                Label = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
            else if (NodeName.Equals("Description"))
                Description = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
            else if (NodeName.Equals("Type"))
                Type = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
            else if (NodeName.Equals("Category"))
                Category = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
            else
                return false;

            return true;
        }

        /// <summary>
        /// ID is not written; importing the XML recomputes it from Resource_ID.
        /// </summary>
        public void WriteXml(System.Xml.XmlWriter writer)
        {
            writer.WriteStartElement("Resource");
            writer.WriteElementString("Resource_ID", Resource_ID);
            writer.WriteElementString("Resource_Ext_ID", Resource_Ext_ID);
            writer.WriteElementString("Label", Label);
            writer.WriteElementString("Description", Description);
            writer.WriteElementString("Type", Type);
            writer.WriteElementString("Category", Category);
            writer.WriteEndElement();
        }

    }
}
