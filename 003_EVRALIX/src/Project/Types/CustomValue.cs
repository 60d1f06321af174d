using System;
using EVRALIX.Serialization;
using EVRALIX.Xml;
using System.Xml;
using EVRALIX.Utility;

namespace EVRALIX.Project.Types
{
    public class CustomValue : Value, IDSISerializer, IXmlReader, IDSIEmbeddedSerializer
    {
        public override ValueType ValueType => ValueType.Custom;
        public string ProgID { get; set; } = string.Empty;
        public byte[] SerialData { get; set; } = Array.Empty<byte>();

        public CustomValue()
        {
        }

        private static readonly short FILEVER = 100;
        public void Read(ProjectReader reader)
        {
            var ver = reader.ReadInt16();
            ProgID = reader.ReadString();
            // A null array from the reader becomes an empty array, so SerialData is not left null
            // after reading.
            SerialData = reader.ReadByteArray() ?? Array.Empty<byte>();
        }

        public int Write(ProjectWriter writer)
        {
            writer.Write(FILEVER);
            var bytes = writer.WriteString(ProgID);
            bytes += writer.WriteBytes(SerialData);

            return 2 + bytes;
        }

        private static readonly short EmbeddedFILEVER = 100;
        public void ReadEmbeddedFormat(ProjectReader reader)
        {
            var ver = reader.ReadInt16();
            ProgID = reader.ReadString();
            SerialData = reader.ReadByteArray() ?? Array.Empty<byte>();
        }

        public int WriteEmbeddedFormat(ProjectWriter writer)
        {
            writer.Write(EmbeddedFILEVER);
            var bytes = writer.WriteString(ProgID);
            bytes += writer.WriteBytes(SerialData);

            return 2 + bytes;
        }

        public override string ToString() => ProgID;

        /// <summary>
        /// ProgID is parsed with the current culture's number format, and text that does not parse
        /// gives 0.0; for example, "abc" gives 0.0.
        /// </summary>
        public override double ToDouble() => double.TryParse(ProgID, out var value) ? value : 0.0;

        public override object AttrValue => ProgID;

        public bool Import(MlReader reader, string NodeName)
        {
            if (NodeName.Equals("ProgID"))
            {
                ProgID = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
            }
            else if (NodeName.Equals("SerialData"))
            {
                var hexString = reader.ReadCDATANodeValue(NodeName);
                // A missing CDATA node, or a null result from the hex conversion, both leave
                // SerialData as an empty array.
                SerialData = (hexString == null ? null : StringUtil.ConvertHexStringToByteArray(hexString)) ?? Array.Empty<byte>();
            }
            else
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// The parameterless overload uses CustomValue as the element name.
        /// </summary>
        public override void WriteXml(XmlWriter writer) => WriteXml(writer, "CustomValue");

        public override void WriteXml(XmlWriter writer, string localName)
        {
            writer.WriteStartElement(localName);
            writer.WriteElementString("ProgID", ProgID);
            if (SerialData.Length > 0)
            {
                // BitConverter.ToString yields text like 0A-FF, and removing the dashes gives
                // 0AFF, the hex form that Import passes to ConvertHexStringToByteArray.
                string dataString = BitConverter.ToString(SerialData).Replace("-", "");
                writer.WriteStartElement("SerialData");
                writer.WriteCData(dataString);
                writer.WriteEndElement();
            }
            writer.WriteEndElement();
        }
    }
}
