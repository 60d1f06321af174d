/*
 * Stores a net junction as two SkiaSharp points and a visibility flag, which default to the origin
 * and visible, and serializes it much as NetArrow does. Both binary writers emit a 16-bit version,
 * Point1, Point2 and a boolean. Both readers consume that sequence in the same order, so a change
 * to one side needs the matching change on the other. In XML the flag becomes a Visible child
 * element.
 */
using EVRALIX.Serialization;
using EVRALIX.Xml;
using SkiaSharp;
using System;
using System.Xml;

namespace EVRALIX.Project.Design.nets
{
    [Serializable()]
    public class NetJunction : IDSISerializer, IXmlReader, IDSIEmbeddedSerializer
    {
        private static readonly short EmbeddedFILEVER = 100;
        private static readonly short FILEVER = 100;

        public SKPoint Point1 { get; set; }

        public SKPoint Point2 { get; set; }

        public bool Visible { get; set; }

        public NetJunction()
        {
            Initialize();
        }

        public void Initialize()
        {
            Point1 = new SKPoint();
            Point2 = new SKPoint();
            Visible = true;
        }

        public void Read(ProjectReader reader)
        {
            // The version is skipped without being checked; only its two bytes matter, for
            // alignment.
            reader.ReadInt16();
            Point1 = reader.ReadPoint();
            Point2 = reader.ReadPoint();
            Visible = reader.ReadBoolean();
        }

        public int Write(ProjectWriter writer)
        {
            writer.Write(FILEVER);
            writer.Write(Point1);
            writer.Write(Point2);
            writer.Write(Visible);

            // The constant 19 counts a 2-byte version, one byte for the boolean, and 16 bytes for
            // the points, assuming two 4-byte floats each.
            return 19;
        }

        public void ReadEmbeddedFormat(ProjectReader reader)
        {
            reader.ReadInt16();
            Point1 = reader.ReadPoint();
            Point2 = reader.ReadPoint();
            Visible = reader.ReadBoolean();
        }

        public int WriteEmbeddedFormat(ProjectWriter writer)
        {
            writer.Write(EmbeddedFILEVER);
            writer.Write(Point1);
            writer.Write(Point2);
            writer.Write(Visible);

            return 19;
        }

        public bool Import(MlReader reader, string NodeName)
        {
            // Each call updates at most one member; names other than these three return false and
            // change nothing.
            if (NodeName.Equals("Point_1"))
            {
                Point1 = reader.ReadAttributePointValue(NodeName);
            }
            else if (NodeName.Equals("Point_2"))
            {
                Point2 = reader.ReadAttributePointValue(NodeName);
            }
            else if (NodeName.Equals("Visible"))
            {
                Visible = reader.ReadBooleanNodeValue(NodeName);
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
            // bool.ToString writes the capitalised text True or False.
            writer.WriteElementString("Visible", this.Visible.ToString());
            writer.WriteEndElement();
        }
    }
}
