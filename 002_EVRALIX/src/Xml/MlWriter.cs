/*
 * Serializes SkiaSharp points, sizes and rectangles, plus optional strings, into an XmlWriter, and
 * turns any IXmlWrite object into a complete XML document string. Each geometry helper writes one
 * empty element whose attributes hold the numeric parts, formatted by ToString with the current
 * culture. The integer and float overloads write the same attribute names. WriteObject opens the
 * document, hands the writer to the object's own WriteXml, then closes the document, so the object
 * can call these helpers in between.
 */
using SkiaSharp;

using System.Text;
using System.Xml;

namespace EVRALIX.Xml;

public class MlWriter
{
    public static void WriteNonEmptyStringValue(XmlWriter writer, string localName, string? value)
    {
        // A null or empty value writes no element at all, so readers must treat a missing element
        // as empty. A whitespace-only string is still written.
        if (value is not null && !string.IsNullOrEmpty(value))
        {
            writer.WriteElementString(localName, value);
        }
    }
    /// <summary>
    ///  WriteAttributePointValue: Serialize point:SKPointI
    /// </summary>
    public static void WriteAttributePointValue(XmlWriter writer, SKPointI point, string NodeName)
    {
        // Attributes must follow WriteStartElement before any child content. The element closes
        // empty: with NodeName "Pos", the point (3, 4) becomes <Pos X="3" Y="4" />.
        writer.WriteStartElement(NodeName);
        writer.WriteAttributeString("X", point.X.ToString());
        writer.WriteAttributeString("Y", point.Y.ToString());
        writer.WriteEndElement();
    }
    /// <summary>
    /// WriteAttributePointValue: Serialize point:SKPoint
    /// </summary>
    public static void WriteAttributePointValue(XmlWriter writer, SKPoint point, string NodeName)
    {
        writer.WriteStartElement(NodeName);
        writer.WriteAttributeString("X", point.X.ToString());
        writer.WriteAttributeString("Y", point.Y.ToString());
        writer.WriteEndElement();
    }
    /// <summary>
    /// WriteAttributeSizeValue: Serialize size:SKSizeI
    /// </summary>
    public static void WriteAttributeSizeValue(XmlWriter writer, SKSizeI size, string NodeName)
    {
        writer.WriteStartElement(NodeName);
        writer.WriteAttributeString("Width", size.Width.ToString());
        writer.WriteAttributeString("Height", size.Height.ToString());
        writer.WriteEndElement();
    }
    /// <summary>
    ///  WriteAttributeSizeValue: Serialize size:SKSize
    /// </summary>
    public static void WriteAttributeSizeValue(XmlWriter writer, SKSize size, string NodeName)
    {
        writer.WriteStartElement(NodeName);
        writer.WriteAttributeString("Width", size.Width.ToString());
        writer.WriteAttributeString("Height", size.Height.ToString());
        writer.WriteEndElement();
    }
    /// <summary>
    ///  WriteAttributeRectangleValue: Serialize rectangle:SKRectI
    /// </summary>
    public static void WriteAttributeRectangleValue(XmlWriter writer, SKRectI rectangle, string NodeName)
    {
        writer.WriteStartElement(NodeName);
        // The rectangle is stored as left/top plus size rather than right/bottom. For example,
        // Left 10, Top 20, Right 50, Bottom 80 gives X=10, Y=20, Width=40, Height=60.
        writer.WriteAttributeString("X", rectangle.Left.ToString());
        writer.WriteAttributeString("Y", rectangle.Top.ToString());
        writer.WriteAttributeString("Width", rectangle.Width.ToString());
        writer.WriteAttributeString("Height", rectangle.Height.ToString());
        writer.WriteEndElement();
    }
    /// <summary>
    ///  WriteAttributeRectangleValue: Serialize rectangle:SKRect
    /// </summary>
    public static void WriteAttributeRectangleValue(XmlWriter writer, SKRect rectangle, string NodeName)
    {
        writer.WriteStartElement(NodeName);
        writer.WriteAttributeString("X", rectangle.Left.ToString());
        writer.WriteAttributeString("Y", rectangle.Top.ToString());
        writer.WriteAttributeString("Width", rectangle.Width.ToString());
        writer.WriteAttributeString("Height", rectangle.Height.ToString());
        writer.WriteEndElement();
    }

    /// <summary>
    /// Builds string out of xml metadata from xmlobject
    /// </summary>
    public static string WriteObject(IXmlWrite xmlobject)
    {
        XmlWriterSettings settings = new XmlWriterSettings();
        settings.Encoding = Encoding.Unicode;
        StringBuilder sb = new StringBuilder();
        // Disposing the writer at the end of the using block flushes buffered output into sb,
        // which is why the string is read only after the block.
        using (XmlWriter writer = XmlWriter.Create(sb, settings))
        {
            writer.WriteStartDocument();
            xmlobject.WriteXml(writer);
            // WriteEndDocument also closes any elements that WriteXml left open.
            writer.WriteEndDocument();
            writer.Dispose();
        }
        return sb.ToString();
    }
}
