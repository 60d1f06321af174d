/*
 * Holds one net arrow as two SkiaSharp points and an ArrowType, and carries it through two binary
 * layouts and an XML form. Write and WriteEmbeddedFormat emit the same bytes: a 16-bit version,
 * Point1, Point2, then the type as one byte. Both Read methods take those values back in that
 * order. WriteXml wraps the points and a Type child in an element named by the caller, while
 * Import is fed one node name at a time.
 */
using EVRALIX.Serialization;
using EVRALIX.Xml;
using SkiaSharp;
using System;
using System.Xml;

namespace EVRALIX.Project.Design.nets
{
    public class NetArrow : IDSISerializer, IXmlReader, IDSIEmbeddedSerializer
    {
        private static readonly short EmbeddedFILEVER = 100;
        private static readonly short FILEVER = 100;

        public SKPoint Point1 { get; set; }

        public SKPoint Point2 { get; set; }

        public ArrowType type { get; set; }

        public NetArrow()
        {
            Initialize();
        }

        public void Initialize()
        {
            Point1 = new SKPoint();
            Point2 = new SKPoint();
            type = ArrowType.None;
        }

        public void Read(ProjectReader reader)
        {
            // The version is consumed to keep the stream aligned but never checked, so every
            // stored version is read with this same layout.
            reader.ReadInt16();
            Point1 = reader.ReadPoint();
            Point2 = reader.ReadPoint();
            type = (ArrowType)reader.ReadByte();
        }

        public int Write(ProjectWriter writer)
        {
            writer.Write(FILEVER);
            writer.Write(Point1);
            writer.Write(Point2);
            writer.Write((byte)type);

            // This is a fixed count rather than a measured one: 2 version bytes, 16 for the two
            // points if each is two 4-byte floats, and 1 type byte.
            return 19;
        }

        public void ReadEmbeddedFormat(ProjectReader reader)
        {
            reader.ReadInt16();
            Point1 = reader.ReadPoint();
            Point2 = reader.ReadPoint();
            type = (ArrowType)reader.ReadByte();
        }

        public int WriteEmbeddedFormat(ProjectWriter writer)
        {
            writer.Write(EmbeddedFILEVER);
            writer.Write(Point1);
            writer.Write(Point2);
            writer.Write((byte)type);

            return 19;
        }

        public bool Import(MlReader reader, string NodeName)
        {
            if (NodeName.Equals("Point_1"))
            {
                Point1 = reader.ReadAttributePointValue(NodeName);
            }
            else if (NodeName.Equals("Point_2"))
            {
                Point2 = reader.ReadAttributePointValue(NodeName);
            }
            else if (NodeName.Equals("Type"))
            {
                // A missing Type text becomes an empty string before parsing.
                type = ArrowTypeClass.ParseString(reader.ReadTextNodeValue(NodeName) ?? string.Empty);
            }
            else
                return false;

            return true;
        }

        public void WriteXml(XmlWriter writer, string localName)
        {
            writer.WriteStartElement(localName);
            MlWriter.WriteAttributePointValue(writer, Point1, "Point_1");
            MlWriter.WriteAttributePointValue(writer, Point2, "Point_2");
            writer.WriteElementString("Type", type.ToXmlString());
            writer.WriteEndElement();
        }
    }
}
