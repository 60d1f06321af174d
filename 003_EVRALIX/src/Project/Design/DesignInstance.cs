/*
 * Records an instance's ID together with its parent ID, parent object ID, model extension ID and
 * file name, all kept as plain strings. It moves these values through the project binary stream,
 * an embedded variant with the same layout, and XML. No value is converted to an integer or
 * tracked for changes, and each property starts empty.
 */
using EVRALIX.Serialization;
using EVRALIX.Xml;

namespace EVRALIX.Project.Design
{
    public class DesignInstance : IDSISerializer, IXmlReader, IDSIEmbeddedSerializer
    {
        private static readonly short FILEVER = 100;
        private static readonly short EmbeddedFILEVER = 100;
        public string Instance_ID { get; set; } = string.Empty;
        public string Parent_ID { get; set; } = string.Empty;
        public string Parent_Object_ID { get; set; } = string.Empty;
        public string Model_Ext_ID { get; set; } = string.Empty;
        public string Filename { get; set; } = string.Empty;

        public DesignInstance()
        {
        }

        public void ReadEmbeddedFormat(ProjectReader reader)
        {
            // The version is read and discarded, so every version is parsed with the same
            // five-string layout.
            reader.ReadInt16(); //File Version
            Instance_ID = reader.ReadString();
            Parent_ID = reader.ReadString();
            Parent_Object_ID = reader.ReadString();
            Model_Ext_ID = reader.ReadString();
            Filename = reader.ReadString();
        }

        public int WriteEmbeddedFormat(ProjectWriter writer)
        {
            writer.Write(EmbeddedFILEVER);
            int Size = writer.WriteString(Instance_ID);
            Size += writer.WriteString(Parent_ID);
            Size += writer.WriteString(Parent_Object_ID);
            Size += writer.WriteString(Model_Ext_ID);
            Size += writer.WriteString(Filename);
            // Adds 2 for the version short to the byte counts the five string writes return.
            return Size + 2;
        }

        /// <summary>
        /// Same layout as the embedded reader; both must stay in step with their writers' field
        /// order.
        /// </summary>
        public void Read(ProjectReader reader)
        {
            reader.ReadInt16(); //File Version
            Instance_ID = reader.ReadString();
            Parent_ID = reader.ReadString();
            Parent_Object_ID = reader.ReadString();
            Model_Ext_ID = reader.ReadString();
            Filename = reader.ReadString();
        }

        public int Write(ProjectWriter writer)
        {
            writer.Write(FILEVER);
            int Size = writer.WriteString(Instance_ID);
            Size += writer.WriteString(Parent_ID);
            Size += writer.WriteString(Parent_Object_ID);
            Size += writer.WriteString(Model_Ext_ID);
            Size += writer.WriteString(Filename);
            return Size + 2;
        }

        /// <summary>
        /// Returns true when the element name is one of the five properties and false otherwise. An
        /// element that never arrives leaves its property at its current value.
        /// </summary>
        public bool Import(MlReader reader, string NodeName)
        {
            if (NodeName.Equals("Instance_ID"))
            {
                Instance_ID = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
            }
            else if (NodeName.Equals("Parent_ID"))
            {
                Parent_ID = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
            }
            else if (NodeName.Equals("Parent_Object_ID"))
            {
                Parent_Object_ID = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
            }
            else if (NodeName.Equals("Model_Ext_ID"))
            {
                Model_Ext_ID = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
            }
            else if (NodeName.Equals("Filename"))
            {
                Filename = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
            }
            else
            {
                return false;
            }

            return true;
        }

        public void WriteXml(System.Xml.XmlWriter writer, string localName)
        {
            writer.WriteStartElement(localName);
            writer.WriteElementString("Instance_ID", Instance_ID);
            // Only Instance_ID is always written and empty optional fields are omitted. Because a
            // missing element leaves its property untouched, a fresh instance reads them back as
            // empty.
            if (!string.IsNullOrEmpty(Parent_ID))
            {
                writer.WriteElementString("Parent_ID", Parent_ID);
            }

            if (!string.IsNullOrEmpty(Parent_Object_ID))
            {
                writer.WriteElementString("Parent_Object_ID", Parent_Object_ID);
            }

            if (!string.IsNullOrEmpty(Model_Ext_ID))
            {
                writer.WriteElementString("Model_Ext_ID", Model_Ext_ID);
            }

            if (!string.IsNullOrEmpty(Filename))
            {
                writer.WriteElementString("Filename", Filename);
            }

            writer.WriteEndElement();
        }

        /// <summary>
        /// Identifies the instance by its ID, which may be empty.
        /// </summary>
        public override string ToString()
        {
            return Instance_ID;
        }
    }
}
