/*
 * Stores a position and an ordering value and moves them through two binary layouts and XML. Both
 * binary formats write a short version marker followed by X, Y and Order as 32-bit integers, and
 * both readers skip the marker without checking it. The XML form writes X_Position, Y_Position and
 * Order under an element named by the caller, the same names Import matches.
 */
using EVRALIX.Serialization;
using EVRALIX.Xml;
using System;
using System.Xml;

namespace EVRALIX.Project.Types.Appearance
{
    public class ObjectPlacement : IDSISerializer, IXmlReader, IDSIEmbeddedSerializer
    {
        /// <summary>
        /// Written as the leading short of each binary record; the readers discard it.
        /// </summary>
        private static readonly short FILEVER = 100;
        private static readonly short EmbeddedFILEVER = 100;

        public ObjectPlacement()
        {
            Initialize();
        }

        public int X { get; set; }
        public int Y { get; set; }
        public int Order { get; set; }

        public void Initialize()
        {
            X = 0;
            Y = 0;
            Order = 0;
        }

        /// <summary>
        /// Must read in the order Write emits; the version short is consumed only to reach X.
        /// </summary>
        public void Read(ProjectReader reader)
        {
            reader.ReadInt16();
            X = reader.ReadInt32();
            Y = reader.ReadInt32();
            Order = reader.ReadInt32();
        }

        public int Write(ProjectWriter writer)
        {
            writer.Write(FILEVER);
            writer.Write(X);
            writer.Write(Y);
            writer.Write(Order);

            // Sum of the short marker and three ints, the byte count this record adds to the
            // stream.
            return 2 + 4 + 4 + 4; // 14 bytes
        }

        public void ReadEmbeddedFormat(ProjectReader reader)
        {
            reader.ReadInt16();
            X = reader.ReadInt32();
            Y = reader.ReadInt32();
            Order = reader.ReadInt32();
        }

        public int WriteEmbeddedFormat(ProjectWriter writer)
        {
            writer.Write(EmbeddedFILEVER);
            writer.Write(X);
            writer.Write(Y);
            writer.Write(Order);

            return 2 + 4 + 4 + 4; // 14 bytes
        }

        public bool Import(MlReader reader, string NodeName)
        {
            if (NodeName.Equals("X_Position"))
                X = reader.ReadIntNodeValue(NodeName);
            else if (NodeName.Equals("Y_Position"))
                Y = reader.ReadIntNodeValue(NodeName);
            else if (NodeName.Equals("Order"))
                Order = reader.ReadIntNodeValue(NodeName);
            else
                return false;

            return true;
        }

        /// <summary>
        /// Virtual so derived types can extend the XML; the caller picks the element name, while
        /// the child names must match those Import accepts.
        /// </summary>
        public virtual void WriteXml(XmlWriter writer, string localName)
        {
            writer.WriteStartElement(localName);
            writer.WriteElementString("X_Position", X.ToString());
            writer.WriteElementString("Y_Position", Y.ToString());
            writer.WriteElementString("Order", Order.ToString());
            writer.WriteEndElement();
        }
    }
}
