/*
 * Holds a publisher's name, description, address and support contact as strings that are never
 * null after an import, and maps them to and from XML. An XML reader calls Import once per child
 * element, and WriteXml writes the fields back as child elements of a single wrapper element.
 */
using System;

using EVRALIX.Xml;

namespace DesignViewer.Commenting
{
    public class eXpressCommentsPublisher : IXmlReader
    {
        public string Name { get; set; } = "";
        public string Description { get; set; } = "";
        public string Address { get; set; } = "";
        public string SupportContact { get; set; } = "";

        public eXpressCommentsPublisher() { }

        public eXpressCommentsPublisher(string name, string description, string address, string supportContact)
        {
            Name = name;
            Description = description;
            Address = address;
            SupportContact = supportContact;
        }

        /// <summary>
        /// Returns true only for the four known element names, so the caller can treat any other
        /// name as unhandled. A read that yields null becomes an empty string. Name uses the plain
        /// text read, while the other three use the whitespace-preserving read.
        /// </summary>
        bool IXmlReader.Import(MlReader reader, string NodeName)
        {
            if (NodeName.Equals("Name"))
                Name = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
            else if (NodeName.Equals("Description"))
                Description = reader.ReadTextNodeValueWithWhiteSpace(NodeName) ?? string.Empty;
            else if (NodeName.Equals("Address"))
                Address = reader.ReadTextNodeValueWithWhiteSpace(NodeName) ?? string.Empty;
            else if (NodeName.Equals("SupportContact"))
                SupportContact = reader.ReadTextNodeValueWithWhiteSpace(NodeName) ?? string.Empty;

            else
                return false;

            return true;
        }

        public void WriteXml(System.Xml.XmlWriter writer, string localName)
        {
            writer.WriteStartElement(localName);

            // Blank or whitespace-only values are omitted, so reading the output back leaves those
            // properties at their empty default.
            if (!string.IsNullOrWhiteSpace(Name))
                writer.WriteElementString("Name", Name);

            if (!string.IsNullOrWhiteSpace(Description))
                writer.WriteElementString("Description", Description);

            if (!string.IsNullOrWhiteSpace(Address))
                writer.WriteElementString("Address", Address);

            if (!string.IsNullOrWhiteSpace(SupportContact))
                writer.WriteElementString("SupportContact", SupportContact);

            writer.WriteEndElement();
        }
    }
}
