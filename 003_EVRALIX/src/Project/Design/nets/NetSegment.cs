using EVRALIX.Serialization;
using EVRALIX.Xml;
using SkiaSharp;
using System.Xml;

namespace EVRALIX.Project.Design.nets;
/// <summary>
/// Line segment of a net between two points.
/// </summary>
[Serializable]
public class NetSegment : IDSISerializer, IXmlReader, IDSIEmbeddedSerializer
{
    #region File Version

    private static readonly short FILEVER = 100;
    private static readonly short EmbeddedFILEVER = 100;

    #endregion

    #region standard Properties

    public SKPoint Point1 { get; set; }
    public SKPoint Point2 { get; set; }

    #endregion

    #region Constructors and Destructors

    /// <summary>
    /// Default constructor
    /// </summary>
    public NetSegment()
    {
        Initialize();
    }

    #endregion

    #region Serialization interface methods

    /// <summary>
    /// Initialize all the Network objects
    /// </summary>
    public void Initialize()
    {
        // Both points start at the origin (0, 0).
        Point1 = new SKPoint();
        Point2 = new SKPoint();
    }

    /// <summary>
    /// Read network objects from file
    /// </summary>
    /// <param name="reader">ARES Reader object</param>
    public void Read(ProjectReader reader)
    {
        // Version Number
        reader.ReadInt16();
        // The version number is read only to skip past it. Both points follow in the same order
        // Write stores them.
        Point1 = reader.ReadPoint();
        Point2 = reader.ReadPoint();
    }


    /// <summary>
    /// Write network objects to disk
    /// </summary>
    /// <param name="writer">ARES Writer object</param>
    public int Write(ProjectWriter writer)
    {
        writer.Write(FILEVER);
        writer.Write(Point1);
        writer.Write(Point2);
        // 18 counts the 2-byte version plus 8 bytes for each of the two points.
        return 18;
    }

    /// <summary>
    /// Read embedded network objects from file
    /// </summary>
    /// <param name="reader">ARES Reader object</param>
    public void ReadEmbeddedFormat(ProjectReader reader)
    {
        // Version Number
        reader.ReadInt16();
        // The layout is the same as Read. The embedded format differs only in which version
        // constant is written.
        Point1 = reader.ReadPoint();
        Point2 = reader.ReadPoint();
    }


    /// <summary>
    /// Write embedded network objects to disk
    /// </summary>
    /// <param name="writer">ARES Writer object</param>
    public int WriteEmbeddedFormat(ProjectWriter writer)
    {
        writer.Write(EmbeddedFILEVER);
        writer.Write(Point1);
        writer.Write(Point2);
        return 18;
    }

    #endregion

    #region IDSIXMLReader Members

    public bool Import(MlReader reader, string NodeName)
    {
        // Node names match case-sensitively, spelled as WriteXml writes them. Returning false
        // leaves any other node to the caller.
        if (NodeName.Equals("Point_1"))
        {
            Point1 = reader.ReadAttributePointValue(NodeName);
            return true;
        }
        else if (NodeName.Equals("Point_2"))
        {
            Point2 = reader.ReadAttributePointValue(NodeName);
            return true;
        }
        else
        {
            return false;
        }
    }

    #endregion

    #region IXmlWriter Members

    /// <summary>
    /// Write object as XML
    /// </summary>
    /// <param name="writer">XML writer</param>
    /// <param name="localName">Local name of XML element</param>
    public void WriteXml(XmlWriter writer, string localName)
    {
        writer.WriteStartElement(localName);
        MlWriter.WriteAttributePointValue(writer, Point1, "Point_1");
        MlWriter.WriteAttributePointValue(writer, Point2, "Point_2");
        writer.WriteEndElement();
    }

    #endregion


}
