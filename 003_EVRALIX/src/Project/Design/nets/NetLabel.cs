using EVRALIX.Project.Types.Appearance;
using EVRALIX.Serialization;
using EVRALIX.Xml;
using SkiaSharp;
using System.Xml;

namespace EVRALIX.Project.Design.nets
{
    /// <summary>
    /// NetLabel is a class that stores a string of text to label a net for presentation in the
    /// window. NetLabels are used for bit arrays with names that won't fit easily in the segment
    /// where they are used. Simply drawing a line off to one side of the last segment we intend to
    /// label and placing the text at the other end of the line allows us a clear label.
    /// </summary>
    [Serializable]
    public class NetLabel : IDSISerializer, IXmlReader, IDSIEmbeddedSerializer
    {
        #region Public properties
        /// <summary>
        /// Stored and serialized, but the painting code draws the parent net's name rather than
        /// this text.
        /// </summary>
        public string LabelText { get; set; } = string.Empty;

        /// <summary>
        /// The point in world space where the label's leader should begin.
        /// </summary>
        public SKPoint Point1 { get; set; }

        /// <summary>
        /// The point in world space where the label's text should be anchored.
        /// </summary>
        public SKPoint Point2 { get; set; }

        /// <summary>
        /// The way the label text should be aligned with its anchor point.
        /// </summary>
        public Justification Justification { get; set; }
        #endregion // Public properties

        #region Public constructors

        public NetLabel()
        {
            // Every property is set in Initialize, so a default-constructed label starts at the
            // origin, left-justified and with empty text.
            Initialize();
        }
        #endregion // Public constructors

        #region Private fields 
        /// <summary>
        /// The file version for archiving this class.
        /// </summary>
        static private readonly short FILEVER = 100;
        private readonly static short EmbeddedFILEVER = 100;
        #endregion

        #region Public methods
        /// <summary>
        /// Sets all the members to their default values.
        /// </summary>
        public void Initialize()
        {
            LabelText = String.Empty;
            Point1 = new SKPoint();
            Point2 = new SKPoint();
            Justification = Justification.Left;
        }

        /// <summary>
        /// Read the label from the file.
        /// </summary>
        /// <param name="reader"><see cref="ProjectReader"/></param>
        public void Read(ProjectReader reader)
        {
            // The version marker is read and ignored; fields must follow in the same order as
            // Write: string, two points, one justification byte.
            reader.ReadInt16();
            LabelText = reader.ReadString();
            Point1 = (SKPoint)reader.ReadPoint();
            Point2 = (SKPoint)reader.ReadPoint();
            Justification = (Justification)reader.ReadByte();
        }

        /// <summary>
        /// Write the label to the file.
        /// </summary>
        /// <param name="writer"><see cref="ProjectWriter"/></param>
        public int Write(ProjectWriter writer)
        {
            writer.Write(FILEVER);	// Marker for 'new format'		
            int nByte = writer.WriteString(LabelText);
            writer.Write(Point1);
            writer.Write(Point2);
            writer.Write((byte)Justification);
            // Returns the string's byte count plus a fixed 19 bytes for the marker, the two points
            // and the justification byte.
            return 19 + nByte;
        }

        #endregion // Public methods
        #region IEmbeddedSerializer Members
        public void ReadEmbeddedFormat(ProjectReader reader)
        {
            // Embedded layout is identical to Read, so both formats must change together.
            reader.ReadInt16();
            LabelText = reader.ReadString();
            Point1 = (SKPoint)reader.ReadPoint();
            Point2 = (SKPoint)reader.ReadPoint();
            Justification = (Justification)reader.ReadByte();
        }

        public int WriteEmbeddedFormat(ProjectWriter writer)
        {
            writer.Write(EmbeddedFILEVER);	// Marker for 'new format'		
            int nByte = writer.WriteString(LabelText);
            writer.Write(Point1);
            writer.Write(Point2);
            writer.Write((byte)Justification);
            return 19 + nByte;
        }
        #endregion
        #region IXmlReaderWrite
        public bool Import(MlReader reader, string NodeName)
        {
            if (NodeName.Equals("LabelText"))
            {
                LabelText = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
            }
            else if (NodeName.Equals("Point_1"))
            {
                // Points are stored as attributes of Point_1 and Point_2 elements, matching
                // WriteAttributePointValue in WriteXml.
                Point1 = (SKPoint)reader.ReadAttributePointValue(NodeName);
            }
            else if (NodeName.Equals("Point_2"))
            {
                Point2 = (SKPoint)reader.ReadAttributePointValue(NodeName);
            }
            else if (NodeName.Equals("Justification"))
            {
                string s = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
                // An unparsable justification keeps the current value, Left after construction,
                // instead of failing the import.
                if (JustificationClass.TryParseString(s, out Justification o))
                {
                    Justification = o;
                }
            }
            else
            {
                return false;
            }
            return true;
        }
        public void WriteXml(XmlWriter writer, string localName)
        {
            writer.WriteStartElement(localName);
            writer.WriteElementString("LabelText", LabelText);
            MlWriter.WriteAttributePointValue(writer, Point1, "Point_1");
            MlWriter.WriteAttributePointValue(writer, Point2, "Point_2");
            writer.WriteElementString("Justification", Justification.ToXmlString());
            writer.WriteEndElement();
        }
        #endregion
    }
}
