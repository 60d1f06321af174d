/*
 * Offers the same serialization helpers as extension methods on XmlWriter, called as
 * writer.WriteAttributeRectangleValue(...) with the element name first and the value second. Each
 * helper writes one empty element whose attributes hold the value's numeric parts as
 * culture-formatted text. The string helper writes nothing for null or empty values.
 */
using SkiaSharp;

using System.Xml;

namespace EVRALIX.Xml;

public static class XmlWriterExtensions
{
    public static void WriteNonEmptyStringValue(this XmlWriter writer, string localName, string? value)
    {
        if (value is not null && !string.IsNullOrEmpty(value))
        {
            writer.WriteElementString(localName, value);
        }
    }

    public static void WriteAttributePointValue(this XmlWriter writer, string NodeName, SKPoint point)
    {
        writer.WriteStartElement(NodeName);
        // The point and point-F variants both take SKPoint and write identical X and Y attributes,
        // so either method produces the same markup.
        writer.WriteAttributeString("X", point.X.ToString());
        writer.WriteAttributeString("Y", point.Y.ToString());
        writer.WriteEndElement();
    }

    public static void WriteAttributePointFValue(this XmlWriter writer, string NodeName, SKPoint point)
    {
        writer.WriteStartElement(NodeName);
        writer.WriteAttributeString("X", point.X.ToString());
        writer.WriteAttributeString("Y", point.Y.ToString());
        writer.WriteEndElement();
    }

    public static void WriteAttributeSizeValue(this XmlWriter writer, string NodeName, SKSizeI size)
    {
        writer.WriteStartElement(NodeName);
        // Sizes carry only Width and Height, with no position. The SKSizeI and SKSize forms differ
        // only in whether the values print as integers or as floats such as "2.5".
        writer.WriteAttributeString("Width", size.Width.ToString());
        writer.WriteAttributeString("Height", size.Height.ToString());
        writer.WriteEndElement();
    }

    public static void WriteAttributeSizeFValue(this XmlWriter writer, string NodeName, SKSize size)
    {
        writer.WriteStartElement(NodeName);
        writer.WriteAttributeString("Width", size.Width.ToString());
        writer.WriteAttributeString("Height", size.Height.ToString());
        writer.WriteEndElement();
    }

    public static void WriteAttributeRectangleValue(this XmlWriter writer, string NodeName, SKRectI rectangle)
    {
        writer.WriteStartElement(NodeName);
        // Width and Height come from SkiaSharp's Right minus Left and Bottom minus Top. A
        // rectangle whose Right is less than its Left therefore writes a negative Width.
        writer.WriteAttributeString("X", rectangle.Left.ToString());
        writer.WriteAttributeString("Y", rectangle.Top.ToString());
        writer.WriteAttributeString("Width", rectangle.Width.ToString());
        writer.WriteAttributeString("Height", rectangle.Height.ToString());
        writer.WriteEndElement();
    }

    public static void WriteAttributeRectangleValue(this XmlWriter writer, string NodeName, SKRect rectangle)
    {
        writer.WriteStartElement(NodeName);
        writer.WriteAttributeString("X", rectangle.Left.ToString());
        writer.WriteAttributeString("Y", rectangle.Top.ToString());
        writer.WriteAttributeString("Width", rectangle.Width.ToString());
        writer.WriteAttributeString("Height", rectangle.Height.ToString());
        writer.WriteEndElement();
    }
}
