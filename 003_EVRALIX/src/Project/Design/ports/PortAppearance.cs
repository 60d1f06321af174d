/*
 * Holds a port's look (color, shape, position and text visibility) and moves it between three
 * forms: a binary project stream, an embedded binary stream with the same layout, and XML. Binary
 * reads must consume fields in the order the writes emit them: version short, color, shape byte,
 * point, boolean. XML import handles one child node per call, reports whether it took that node,
 * and uses the same element names that WriteXml emits. GetPortRectangle turns the stored position
 * into a small square inside an object's rectangle, scaled by the shared DpiRatio.
 */
using System;
using System.Xml;
using EVRALIX.Draw;
using EVRALIX.Enums;
using EVRALIX.Project.Types;
using EVRALIX.Serialization;
using EVRALIX.Xml;
using SkiaSharp;

namespace EVRALIX.Project.Design.ports;

public class PortAppearance : AbstractAppearance, IDSISerializer, IXmlReader, IDSIEmbeddedSerializer
{
    private static readonly short FILEVER = 100;
    private static readonly short EmbeddedFILEVER = 100;
    /// <summary>
    /// Shared by every instance, so changing it rescales all port rectangles.
    /// </summary>
    public static float DpiRatio { get; set; } = 1f;
    public override AppearanceType AppearanceType => AppearanceType.PortAppearnce;
    public SKColor Color { get; set; }
    public PortShape Shape { get; set; }
    public SKPoint Position { get; set; }
    public bool TextVisible { get; set; }

    public PortAppearance()
    {
        this.Initialize();
    }

    public void Initialize()
    {
        Color = DefaultColors.Session;
        Shape = PortShape.Circle;
        Position = new SKPoint();
        TextVisible = true;
    }

    public void Read(ProjectReader reader)
    {
        // The stored version is read and discarded, and its value does not change how the rest is
        // parsed.
        reader.ReadInt16();
        Color = reader.ReadColor();
        Shape = (PortShape)reader.ReadByte();
        Position = reader.ReadPoint();
        TextVisible = reader.ReadBoolean();
    }

    public int Write(ProjectWriter writer)
    {
        writer.Write(FILEVER);
        writer.WriteSKColor(Color);
        writer.Write((byte)Shape);
        writer.Write(Position);
        writer.Write(TextVisible);
        // Returns the constant 16 no matter what was written.
        return 16;
    }

    #region IDSIEmbeddedSerializer

    public void ReadEmbeddedFormat(ProjectReader reader)
    {
        reader.ReadInt16();
        Color = reader.ReadColor();
        Shape = (PortShape)reader.ReadByte();
        Position = reader.ReadPoint();
        TextVisible = reader.ReadBoolean();
    }

    public int WriteEmbeddedFormat(ProjectWriter writer)
    {
        writer.Write(EmbeddedFILEVER);
        writer.WriteSKColor(Color);
        writer.Write((byte)Shape);
        writer.Write(Position);
        writer.Write(TextVisible);
        return 16;
    }

    #endregion

    /// <summary>
    /// Position is measured in units of 1/10000 of the rectangle. For example, with Left=100,
    /// Width=200 and X=5000, left is 100+5000*200/10000=200. An X of 0 insets the port by
    /// 4*DpiRatio, and an X of 10000 places it 2*DpiRatio inside the right edge; Y works the same
    /// way.
    /// </summary>
    public SKRect GetPortRectangle(SKRect ObjectRectangle)
    {
        int left;
        if (Position.X == 0)
        {
            left = (int)(ObjectRectangle.Left + (int)(4 * DpiRatio));
        }
        else if (Position.X == 10000)
        {
            left = (int)(ObjectRectangle.Right - (int)(2 * DpiRatio));
        }
        else
        {
            left = (int)(ObjectRectangle.Left + Position.X * ObjectRectangle.Width / 10000f);
        }

        int top;
        if (Position.Y == 0)
        {
            top = (int)(ObjectRectangle.Top + (int)(4 * DpiRatio));
        }
        else if (Position.Y == 10000)
        {
            top = (int)(ObjectRectangle.Bottom - (int)(2 * DpiRatio));
        }
        else
        {
            top = (int)(ObjectRectangle.Top + Position.Y * ObjectRectangle.Height / 10000f);
        }

        // The port is a square of 6*DpiRatio per side, and every coordinate is truncated to int.
        return new SKRect(left, top, left + (int)(6 * DpiRatio), top + (int)(6 * DpiRatio));
    }

    #region IXmlReader

    /// <summary>
    /// Returns true only for the four names it recognises; for any other node name it returns false
    /// and leaves the object unchanged.
    /// </summary>
    bool IXmlReader.Import(MlReader reader, string NodeName)
    {
        if (NodeName.Equals("Color"))
        {
            string? cs = reader.ReadTextNodeValue(NodeName);
            // A missing text value is parsed as empty text instead of passing null on.
            if (cs == null)
                cs = string.Empty;
            Color = cs.ParseXmlStringToSKColor();
            return true;
        }

        if (NodeName.Equals("Shape"))
        {
            var val = reader.ReadTextNodeValue(NodeName);
            if (val == null)
                val = string.Empty;
            Shape = PortShapeClass.ParseString(val);
            return true;
        }

        if (NodeName.Equals("Position"))
        {
            Position = (SKPoint)reader.ReadAttributePointValue(NodeName);
            return true;
        }

        if (NodeName.Equals("Text_Visible"))
        {
            TextVisible = reader.ReadBooleanNodeValue(NodeName);
            return true;
        }

        return false;
    }

    public void WriteXml(XmlWriter writer, string localName)
    {
        writer.WriteStartElement(localName);
        writer.WriteElementString("Color", Color.ToXmlString());
        writer.WriteElementString("Shape", Shape.ToXmlString());
        MlWriter.WriteAttributePointValue(writer, Position, "Position");
        // bool.ToString writes True or False.
        writer.WriteElementString("Text_Visible", TextVisible.ToString());
        writer.WriteEndElement();
    }

    #endregion
}
