/*
 * Describes a file by name, encoding, line ending, type, extension and size, and carries its
 * bytes. Binary Read/Write and their embedded variants share one layout: version short, five
 * strings, a 32-bit size, then the byte array. XML uses one child element per field with Data as
 * Base64, and Import maps each child name back to its property.
 */
using EVRALIX.Serialization;
using System;
using EVRALIX.Utility;
using EVRALIX.Xml;

namespace EVRALIX.Project.Types.PrimitiveTypes
{
    public class FileValue : IDSISerializer, IXmlReader, IDSIEmbeddedSerializer
    {
        private readonly static short FILEVER = 100;
        private readonly static short EmbeddedFILEVER = 100;

        public string Name { get; set; } = string.Empty;
        public string Encoding { get; set; } = string.Empty;
        public string CRLF { get; set; } = string.Empty;
        public string FileType { get; set; } = string.Empty;
        public string Extension { get; set; } = string.Empty;

        /// <summary>
        /// Kept as a long, but the binary formats store only 32 bits of it, while XML carries the
        /// full value.
        /// </summary>
        public long Size { get; set; }

        /// <summary>
        /// Starts empty rather than null, and Read falls back to empty when the stored array comes
        /// back null.
        /// </summary>
        public byte[] Data { get; set; } = Array.Empty<byte>();

        public FileValue()
        {
        }

        public void Read(ProjectReader reader)
        {
            reader.ReadInt16(); // read version and disregard

            Name = reader.ReadString();
            Encoding = reader.ReadString();
            CRLF = reader.ReadString();
            FileType = reader.ReadString();
            Extension = reader.ReadString();
            // Read as 32 bits to match the int cast in Write.
            Size = reader.ReadInt32();
            Data = reader.ReadByteArray() ?? Array.Empty<byte>();
        }

        public int Write(ProjectWriter writer)
        {
            writer.Write(FILEVER);

            int len = writer.WriteString(Name);
            len += writer.WriteString(Encoding);
            len += writer.WriteString(CRLF);
            len += writer.WriteString(FileType);
            len += writer.WriteString(Extension);
            writer.Write((int)Size);

            len += writer.WriteBytes(Data);

            // The 4 is the size integer, which is not counted in len, and 2 is the version. len
            // covers the five strings plus WriteBytes' count for Data.
            return 2 + 4 + len;
        }

        public void ReadEmbeddedFormat(ProjectReader reader)
        {
            reader.ReadInt16(); // read version and disregard

            Name = reader.ReadString();
            Encoding = reader.ReadString();
            CRLF = reader.ReadString();
            FileType = reader.ReadString();
            Extension = reader.ReadString();
            Size = reader.ReadInt32();
            Data = reader.ReadByteArray() ?? Array.Empty<byte>();
        }

        public int WriteEmbeddedFormat(ProjectWriter writer)
        {
            // EmbeddedFILEVER equals FILEVER, so this writes the same sequence as Write.
            writer.Write(EmbeddedFILEVER);

            int len = writer.WriteString(Name);
            len += writer.WriteString(Encoding);
            len += writer.WriteString(CRLF);
            len += writer.WriteString(FileType);
            len += writer.WriteString(Extension);
            writer.Write((int)Size);

            len += writer.WriteBytes(Data);

            return 2 + 4 + len;
        }

        /// <summary>
        /// Read data from a DiagML <see cref="MlReader"/>
        /// </summary>
        /// <param name="reader"><see cref="MlReader"/> object to read from</param>
        /// <param name="NodeName">Tag name of the element to read</param>
        public bool Import(MlReader reader, string NodeName)
        {
            // The XML child for FileType is named Type, matching WriteXml. Unrecognised names
            // return false.
            if (NodeName.Equals("Name"))
            {
                this.Name = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
            }
            else if (NodeName.Equals("Encoding"))
            {
                this.Encoding = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
            }
            else if (NodeName.Equals("CRLF"))
            {
                this.CRLF = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
            }
            else if (NodeName.Equals("Type"))
            {
                this.FileType = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
            }
            else if (NodeName.Equals("Extension"))
            {
                this.Extension = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
            }
            else if (NodeName.Equals("Size"))
            {
                // Parsed as a long, so the XML form can hold sizes beyond the 32-bit binary field.
                this.Size = reader.ReadLongNodeValue(NodeName);
            }
            else if (NodeName.Equals("Data"))
            {
                // The CDATA text is decoded from Base64 back into bytes.
                this.Data = Base64Encoder.FromBase64(reader.ReadCDATANodeValue(NodeName));
            }
            else
            {
                return false;
            }

            return true;
        }

        public void WriteXml(System.Xml.XmlWriter writer)
        {
            writer.WriteElementString("Name", this.Name);
            writer.WriteElementString("Encoding", this.Encoding);
            writer.WriteElementString("CRLF", this.CRLF);
            writer.WriteElementString("Type", this.FileType);
            writer.WriteElementString("Extension", this.Extension);
            writer.WriteElementString("Size", this.Size.ToString());
            // Encoded as Base64 so the binary content fits in element text.
            writer.WriteElementString("Data", Base64Encoder.ToBase64(this.Data));
            // No element is opened here, so this closes the one the caller opened before calling.
            writer.WriteEndElement();
        }
    }
}
