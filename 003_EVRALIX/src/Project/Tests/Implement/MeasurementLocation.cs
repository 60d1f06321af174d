using System;
using EVRALIX.Project.Types;
using EVRALIX.Serialization;
using EVRALIX.Xml;

namespace EVRALIX.Project.Tests.Implement
{
    /// <summary>
    /// A structure that identifies the location that a measurment occurs 
    /// at, as a label for display purposes, and contextual information on 
    /// how the location refers to other document elements containing 
    /// the actual source connections and/or locations in the target system.
    /// </summary>
    public class MeasurementLocation : IDSISerializer, IXmlReader
    {
        /// <summary>
        /// A label to describe the location of the measurement.  This should 
        /// be a short description of the test point location on the system 
        /// under test such as P101/1 - P101/5 for a test point that is attached 
        /// to the individual connectors of an interface.  Intended to appear on 
        /// the station status screen.
        /// </summary>
        public string Location_Label { get; set; }
        /// <summary>
        /// Implemented type to control the interpretation of the context for 
        /// deterimination of the specific physical test instrument supporting 
        /// the test connections and the relationship of the test connections to 
        /// the other linked documents.
        /// </summary>

        public MeasurementElementType Element_Type { get; set; }
        /// <summary>
        /// The Context element identifes what the significance of the Element_ID 
        /// value is in determining the context for how to interpret the Measurement
        /// value.  Element_ID elements can specify a connector, a component, a board 
        /// type, a wiring type, or a wiring bundle identifier or library function.  
        /// The significance is identified by the corresponding value in this element.
        /// </summary>
        /// 
        public string Element_ID { get; set; }
        /// <summary>
        /// A simple constructor that initializes the measurement_location 
        /// with empty strings.
        /// </summary>
        public MeasurementLocation()
        {
            // Starts with empty strings and the Unknown type, so serialization never sees a null.
            Location_Label = string.Empty;
            Element_Type = MeasurementElementType.Unknown;
            Element_ID = string.Empty;
        }

        private static readonly Int16 FILEVER = 100;
        public void Read(ProjectReader reader)
        {
            short ver = reader.ReadInt16(); // ignore for backwards compatibility
            Location_Label = reader.ReadString();
            // Written as UInt16 by Write. The enum is cast without validation.
            Element_Type = (MeasurementElementType)reader.ReadUInt16();
            Element_ID = reader.ReadString();
        }

        public Int32 Write(ProjectWriter writer)
        {
            writer.Write(FILEVER);
            Int32 len = writer.WriteString(Location_Label);
            writer.Write((UInt16)Element_Type);
            len += writer.WriteString(Element_ID);
            // 4 is the 2-byte version plus the 2-byte Element_Type.
            return (4 + len);
        }

        #region --- IXmlReader implementation ---
        bool IXmlReader.Import(MlReader reader, string NodeName)
        {
            if (NodeName.Equals("Location_Label"))
                Location_Label = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
            else if (NodeName.Equals("ElementType"))
            {
                // An unrecognised ElementType string keeps the current value.
                if (MeasurementElementTypeClass.TryParseString(reader.ReadTextNodeValue(NodeName) ?? string.Empty, out MeasurementElementType val))
                    Element_Type = val;
            }
            else if (NodeName.Equals("Element_ID"))
                Element_ID = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
            else
                return false;
            return true;
        }

        public void WriteXml(System.Xml.XmlWriter writer)
        {
            writer.WriteStartElement("Location");
            writer.WriteElementString("Location_Label", Location_Label);
            // The element name is ElementType with no underscore, and it must match the Import
            // check.
            writer.WriteElementString("ElementType", Element_Type.ToXmlString());
            writer.WriteElementString("Element_ID", Element_ID);
            writer.WriteEndElement();
        }
        #endregion
    }
}
