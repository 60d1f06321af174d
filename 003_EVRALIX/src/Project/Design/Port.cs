namespace EVRALIX.Project.Design;

using System;
using System.Collections.Generic;
using SkiaSharp;
using EVRALIX.Project.IDs;
using EVRALIX.Project.Design.ports;
using EVRALIX.Serialization;
using EVRALIX.Utility;
using EVRALIX.Xml;

/// <summary>
/// Represents a port on a functional object.
/// </summary>
public class Port : IID, IDSISerializer, IXmlReader, IDSIEmbeddedSerializer
{
    /// <summary>
    /// Internal numeric ID. On XML import it comes from the loader's sorted port ID table, which
    /// maps the text ID to an int, or 0 when no loader is active.
    /// </summary>
    public int ID { get; set; }

    /// <summary>
    /// The external ID of the port, exactly as it appears in the source data file.
    /// This ID may not be unique across the project.
    /// </summary>
    public string Port_Ext_ID { get; set; } = string.Empty;

    public int NetID { get; set; }

    public ports.PortType PortType { get; set; } = ports.PortType.Unused;

    /// <summary>
    /// Gets or sets the name of the port. This may not always be an exact copy of the port's external ID,
    /// which is stored separately.
    /// </summary>
    public string Name { get; set; } = string.Empty;

    /// <summary>
    /// A helpful description, if available, of what this port serves.
    /// </summary>
    public string Description { get; set; } = string.Empty;

    /// <summary>
    /// Second generation appearance data, used in all new and upgraded projects.
    /// </summary>
    public ports.PortAppearance? Appearance { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether this instance is accented.
    /// Not saved. Only used for internal project operations to mark functions that are currently relevant for demo and debug purposes.
    /// </summary>
    public bool IsAccented { get; set; }

    /// <summary>
    /// Gets or sets the function(s) associated with this port.
    /// </summary>
    public List<int> FunctionIDs { get; set; } = new List<int>();

    /// <summary>
    /// The object this port belongs to.
    /// </summary>
    public FunctionalObject? ParentObject { get; set; }

    /// <summary>
    /// Initializes a new instance of the <see cref="Port"/> class.
    /// </summary>
    public Port()
        { }

    #region Save and Load Methods

    /// <summary>
    /// Version written at the head of each binary record. Version 101 added Port_Ext_ID and
    /// Description after the function list, so Read only expects those two strings when the stored
    /// version is at least 101.
    /// </summary>
    private static readonly short FILEVER = 101;

    /// <summary>
    /// Reads the fields in exactly the order Write emits them. Changing the order in one method
    /// without the other breaks every saved file.
    /// </summary>
    public void Read(ProjectReader reader)
    {
        // first in the saved stream is the full header verion
        short fileVersion = reader.ReadInt16();

        this.ID = reader.ReadInt32();
        this.NetID = reader.ReadInt32();
        this.PortType = (ports.PortType)reader.ReadByte();
        this.Name = reader.ReadString();
        this.Appearance = reader.ReadObject<ports.PortAppearance>();

        // for now, we have to overlook serialization of the @Function. This value gets set in the loader at the end.
        int cFunctions = reader.ReadInt32();
        // The count comes straight from the stream and is used as the initial capacity.
        this.FunctionIDs = new List<int>(cFunctions);
        for (int i = 0; i < cFunctions; i++)
            this.FunctionIDs.Add(reader.ReadInt32());

        // Older records end after the function IDs. These two strings keep their default values,
        // which are empty, unless the record is version 101 or later.
        if(fileVersion >= 101)
        {
            this.Port_Ext_ID = reader.ReadString();
            this.Description = reader.ReadString();
        }

        // we don't serialize this indicator, but in case it's needed in the future, clear it here
        this.IsAccented = false;

        // Parent link gets linked in loader code
        this.ParentObject = null;
    }

    /// <summary>
    /// Returns the number of bytes written. The 15 fixed bytes are the version (2), ID (4), NetID
    /// (4), type (1) and function count (4). Each function ID adds 4 bytes, and the strings and
    /// Appearance report their own sizes. For example, 3 functions give 15 + 12 + cBytes.
    /// </summary>
    public int Write(ProjectWriter writer)
    {
        writer.Write(FILEVER);
        writer.Write(ID);
        writer.Write(NetID);
        writer.Write((byte)PortType);
        int cBytes = writer.WriteString(Name);
        cBytes += writer.WriteObject(Appearance);

        int cFunctions = FunctionIDs.Count;
        writer.Write(cFunctions);
        for (int i = 0; i < cFunctions; i++)
            writer.Write(FunctionIDs[i]);

        cBytes += writer.WriteString(Port_Ext_ID);
        cBytes += writer.WriteString(Description);

        // Keep this constant in step with the fixed-size writes above if any field is added or
        // removed.
        return 15 + cBytes + 4*cFunctions;
    }

    private static readonly short EmbeddedFILEVER = 101;

    /// <summary>
    /// Same layout as Read. The only difference is that the embedded writer is used for Appearance,
    /// so these two formats must stay in step with each other.
    /// </summary>
    public void ReadEmbeddedFormat(ProjectReader reader)
    {
        // first in the saved stream is the full header verion
        short fileVersion = reader.ReadInt16();

        this.ID = reader.ReadInt32();
        this.NetID = reader.ReadInt32();
        this.PortType = (ports.PortType)reader.ReadByte();
        this.Name = reader.ReadString();
        this.Appearance = reader.ReadEmbeddedObject<ports.PortAppearance>();

        // for now, we have to overlook serialization of the @Function. This value gets set in the loader at the end.
        int cFunctions = reader.ReadInt32();
        this.FunctionIDs = new List<int>(cFunctions);
        for (int i = 0; i < cFunctions; i++)
            this.FunctionIDs.Add(reader.ReadInt32());

        if (fileVersion >= 101)
        {
            this.Port_Ext_ID = reader.ReadString();
            this.Description = reader.ReadString();
        }

        // we don't serialize this indicator, but in case it's needed in the future, clear it here
        this.IsAccented = false;

        // Parent link gets linked in loader code
        this.ParentObject = null;
    }

    /// <summary>
    /// Embedded variant of Write. It has the same field order and the same size arithmetic, and it
    /// writes Appearance through WriteEmbeddedObject.
    /// </summary>
    public int WriteEmbeddedFormat(ProjectWriter writer)
    {
        writer.Write(EmbeddedFILEVER);
        writer.Write(ID);
        writer.Write(NetID);
        writer.Write((byte)PortType);
        int cBytes = writer.WriteString(Name);
        cBytes += writer.WriteEmbeddedObject(Appearance);

        int cFunctions = FunctionIDs.Count;
        writer.Write(cFunctions);
        for (int i = 0; i < cFunctions; i++)
            writer.Write(FunctionIDs[i]);

        cBytes += writer.WriteString(Port_Ext_ID);
        cBytes += writer.WriteString(Description);

        return 15 + cBytes + 4 * cFunctions;
    }


    /// <summary>
    /// Handles one child element per call and returns false for unknown node names so the caller
    /// can handle them. Function_ID may appear repeatedly, and each occurrence appends to
    /// FunctionIDs.
    /// </summary>
    bool IXmlReader.Import(MlReader reader, string NodeName)
    {
        // Missing text becomes an empty string before the ID lookup. Without a main loader the ID
        // falls back to 0.
        if (NodeName.Equals("Port_ID"))
            ID = ProjectLoader.MainLoader?.SortedPortIDs.FindorAddID(reader.ReadTextNodeValue(NodeName) ?? string.Empty) ?? 0;
        else if (NodeName.Equals("Port_Ext_ID"))
            Port_Ext_ID = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
        else if (NodeName.Equals("Net_ID"))
            NetID = ProjectLoader.MainLoader?.SortedNetIDs.FindorAddID(reader.ReadTextNodeValue(NodeName) ?? string.Empty) ?? 0;
        else if (NodeName.Equals("Type"))
            PortType = ports.PortTypeClass.ParseString(reader.ReadTextNodeValue(NodeName) ?? string.Empty);
        else if (NodeName.Equals("Name"))
            Name = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
        else if (NodeName.Equals("Description"))
            Description = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
        else if (NodeName.Equals("Appearance"))
            Appearance = reader.ReadClassData<ports.PortAppearance>(NodeName);
        else if (NodeName.Equals("Function_ID"))
            FunctionIDs.Add(reader.ReadIntNodeValue(NodeName));
        else
            return false;

        return true;
    }

    /// <summary>
    /// Element names written here match what Import accepts, including Port_Ext_ID and Description.
    /// </summary>
    public void WriteXml(System.Xml.XmlWriter writer, string localName)
    {
        writer.WriteStartElement(localName);

        writer.WriteElementString("Port_ID", ID.ToString());
        writer.WriteElementString("Net_ID", NetID.ToString());
        writer.WriteElementString("Port_Ext_ID", Port_Ext_ID);
        writer.WriteElementString("Type", PortType.ToXmlString());
        writer.WriteElementString("Name", Name);
        writer.WriteElementString("Description", Description);

        Appearance?.WriteXml(writer, "Appearance");

        foreach (var funId in FunctionIDs)
            writer.WriteElementString("Function_ID", funId.ToString());

        writer.WriteEndElement();
    }

    #endregion

    public override string ToString()
        {
        return Name;
        }

    /// <summary>
    /// Returns the side ported to
    /// </summary>
    public ports.Side NearestSide
        {
        // Picks the side closest to the port's position, measured in the 0 to 10000 appearance
        // coordinate space. Ties keep the earlier match, checked in the order Left, Right, Top,
        // Bottom. For example, position (9000, 500) has distances 9000, 1000, 500 and 9500, so the
        // result is Top.
        get
            {
            // Find nearest side

            ports.Side nearest = ports.Side.Left;

            // Without an Appearance the result stays Left.
            float min = 10000;
            if (Appearance != null)
            { 
                float r = Appearance.Position.X;
                float b = Appearance.Position.Y;

                if (r < min)
                {
                    min = r;
                    nearest = ports.Side.Left;
                }

                if (10000 - r < min)
                {
                    min = 10000 - r;
                    nearest = ports.Side.Right;
                }

                if (b < min)
                {
                    min = b;
                    nearest = ports.Side.Top;
                }

                // min is not updated here because Bottom is the last candidate checked.
                if (10000 - b < min)
                {
                    nearest = ports.Side.Bottom;
                }
            }

            return nearest;
            }
        }

    /// <summary>
    /// Paints this port on to the canvas
    /// </summary>
    public void Paint(SKCanvas canvas, SKRect ObjectRect, SKColor TextColor, SKFont BaseFont, int FontOffset, float scale)
        {
        if (Appearance == null)
            return;


        // Ports were originally specified in percentages of a "maximum" object. The Appearance still uses this system.

        // But ports now have a function to return them as a rectangle.
        var portrect = Appearance.GetPortRectangle(ObjectRect);

        // Shifts the origin by half of the scaled growth so the port stays centred, but the width
        // and height themselves are not scaled. For example, Width 10 at scale 2 moves left by 5
        // and the rect stays 10 wide.
        int left = Convert.ToInt32(portrect.Left - (portrect.Width * scale - portrect.Width) / 2.0f);
        int top = Convert.ToInt32(portrect.Top - (portrect.Height * scale - portrect.Height) / 2.0f);
        float right = left + portrect.Width;
        float bottom = top + portrect.Height;
        SKRect rect = new SKRect(left, top, right, bottom);


        ports.PortShape shape = Appearance.Shape;
        switch (shape)
            {
            case ports.PortShape.Circle:

                using (SKPaint brush = new SKPaint() { Color = Appearance.Color, Style = SKPaintStyle.Fill })
                    {
                    canvas.DrawOval(rect, brush);
                    }

                using (SKPaint outline = new SKPaint() { Color = SKColors.Black, Style = SKPaintStyle.Stroke, StrokeWidth = 1 })
                    {
                    canvas.DrawOval(rect, outline);
                    }

                break;

            case ports.PortShape.Square:

                using (SKPaint brush = new SKPaint() { Color = Appearance.Color, Style = SKPaintStyle.Fill })
                    {
                    canvas.DrawRect(rect, brush);
                    }

                using (SKPaint outline = new SKPaint() { Color = SKColors.Black, Style = SKPaintStyle.Stroke, StrokeWidth = 1 })
                    {
                    canvas.DrawRect(rect, outline);
                    }

                break;

            // The X is drawn on the unshifted portrect, not on the centred rect used by the other
            // shapes. Shapes not listed in this switch draw nothing, but the label is still
            // painted.
            case ports.PortShape.Unused_X:

                using (SKPaint outline = new SKPaint() { Color = SKColors.Black, Style = SKPaintStyle.Stroke, StrokeWidth = 1 })
                    {
                    canvas.DrawLine(portrect.Left, portrect.Top, portrect.Right, portrect.Bottom, outline);
                    canvas.DrawLine(portrect.Right, portrect.Top, portrect.Left, portrect.Bottom, outline);
                    }

                break;
            }

        // The label is positioned from the unshifted port rectangle and is drawn without a
        // background.
        PaintText(canvas, portrect, TextColor, BaseFont, FontOffset, false);
        }

    /// <summary>
    /// Paints for editor / selection modes
    /// </summary>
    public void PaintSelected(SKCanvas canvas, SKRect ObjectRect, float scale)
        {
        if (Appearance == null)
            return;

        // Ports were originally specified in percentages of a "maximum" object. The Appearance still uses this system.

        // But ports also have a function to return them as a rectangle.
        var port = Appearance.GetPortRectangle(ObjectRect);

        int left = Convert.ToInt32(port.Left - (port.Width * scale - port.Width) / 2.0f);
        int top = Convert.ToInt32(port.Top - (port.Height * scale - port.Height) / 2.0f);
        float right = left + port.Width;
        float bottom = top + port.Height;
        port = new SKRect(left, top, right, bottom);

        // A Side value not handled below leaves the path empty, so nothing visible is drawn.
        var path = new SKPath();

        var side = NearestSide;
        switch (side)
        {
            case ports.Side.Left:

                path.MoveTo(port.Right + 1 * scale, port.Top + port.Height / 2);
                path.LineTo(port.Right + 7 * scale, port.Top - 2 * scale);
                path.LineTo(port.Right + 7 * scale, port.Bottom + 2 * scale);
                path.LineTo(port.Right + 1 * scale, port.Top + port.Height / 2);

                break;

            case ports.Side.Right:

                path.MoveTo(port.Left - 1 * scale, port.Top + port.Height / 2);
                path.LineTo(port.Left - 7 * scale, port.Top - 2 * scale);
                path.LineTo(port.Left - 7 * scale, port.Bottom + 2 * scale);
                path.LineTo(port.Left - 1 * scale, port.Top + port.Height / 2);

                break;

            case ports.Side.Top:

                path.MoveTo(port.Left + port.Width / 2, port.Bottom + 1 * scale);
                path.LineTo(port.Right + 2 * scale, port.Bottom + 7 * scale);
                path.LineTo(port.Left - 2 * scale, port.Bottom + 7 * scale);
                path.LineTo(port.Left + port.Width / 2, port.Bottom + 1 * scale);

                break;

            case ports.Side.Bottom:

                path.MoveTo(port.Left + port.Width / 2, port.Top - 1 * scale);
                path.LineTo(port.Right + 2 * scale, port.Top - 7 * scale);
                path.LineTo(port.Left - 2 * scale, port.Top - 7 * scale);
                path.LineTo(port.Left + port.Width / 2, port.Top - 1 * scale);

                break;
        }

        using (SKPaint highlight = new SKPaint() { Color = SKColors.White, Style = SKPaintStyle.Fill })
            {
            canvas.DrawPath(path, highlight);
            }

        using (SKPaint edge = new SKPaint() { Color = SKColors.Black, Style = SKPaintStyle.Stroke, StrokeWidth = 1 })
            canvas.DrawPath(path, edge);
        }


    public void PaintText(SKCanvas canvas, SKRect portrect, SKColor TextColor, SKFont BaseFont, int FontOffset, bool PaintBackground)
        {
        // Text at font size 5 or below is skipped as too small to read.
        if (BaseFont.Size <= 5)
            return;

        // Only draw text if any text is allowed.
        if (!(Appearance?.TextVisible ?? false))
            return;

            float left = 0, top = 0;

        float txtWidth = BaseFont.MeasureText(Name);
        // The line height is taken from the font metrics. Ascent is negative, so this subtraction
        // gives a positive height.
        float txtHeight = BaseFont.Metrics.Descent - BaseFont.Metrics.Ascent;

        bool vertical = false;
        ports.Side side = NearestSide;
        switch (side)
        {
            // For a port on the left edge the text goes to its right, and for the right edge it is
            // right-aligned to its left, both with a 2 pixel gap.
            case ports.Side.Left:

                left = portrect.Right + 2;
                top = portrect.Top - FontOffset;
                break;

            case ports.Side.Right:

                left = portrect.Left - 2 - txtWidth;
                top = portrect.Top - FontOffset;
                break;

            case ports.Side.Top:

                vertical = true;
                left = portrect.Left - FontOffset;
                top = portrect.Bottom + 2;
                break;

            // The rotated text runs downward from top. Starting it one text-width above the port
            // makes it end 2 pixels above the port.
            case ports.Side.Bottom:

                vertical = true;
                left = portrect.Left - FontOffset;
                top = portrect.Top - 2 - txtWidth;
                break;
        }

        // Draw white background rectangle
        if(PaintBackground)
            {
            SKRect textrect;

            if (vertical)
                textrect = new SKRect(left, top, left + txtHeight, top + txtWidth);
            else
                textrect = new SKRect(left, top, left + txtWidth, top + txtHeight);

            // Drawing failures are logged rather than thrown, so one failed rectangle does not
            // stop the label from painting.
            try
                {

                using (SKPaint brush = new SKPaint() { Color = SKColors.White, Style = SKPaintStyle.Fill })
                    canvas.DrawRect(textrect, brush);
                }
            catch (Exception e1)
                {
                ErrorLog.Report(e1);
                }

            try
                {
                using (SKPaint outline = new SKPaint() { Color = SKColors.Black, Style = SKPaintStyle.Stroke, StrokeWidth = 1 })
                    canvas.DrawRect(textrect, outline);
                }
            catch (Exception e1)
                {
                ErrorLog.Report(e1);
                }
        }

        // Paint the name in the text color

        using (SKPaint brush = new SKPaint() { Color = TextColor, IsAntialias = true })
        {
            if (vertical)
            {
                // Save the graphic's state
                canvas.Save();
                // Move the origin to where we want to draw the text
                canvas.Translate(left, top);
                // Rotate the canvas 90 degrees
                canvas.RotateDegrees(90f);
                // Draw the text at the new origin
                canvas.DrawText(Name, 0, 0, BaseFont, brush);
                // Restore the graphic's state
                canvas.Restore();

            }
            else
            {
                // Subtracting the negative Ascent moves the baseline down, so top becomes the top
                // edge of the text.
                canvas.DrawText(Name, left, top - BaseFont.Metrics.Ascent, BaseFont, brush);
            }
        }
        }
    }
