/*
 * Holds the drawing and storage state of one design object on a design view: a symbol, its
 * placement, a text format, colors and two flags. Two binary formats (embedded and regular) and an
 * XML format store the version, symbol, placement, text format and flags in that order. Each
 * reader then rebuilds ForegroundColor from the symbol, because that color is not stored. The
 * text, selection and tooltip code maps Placement and Symbol size from design units to canvas
 * pixels using the layout's view offset, scroll position, zoom and margins. A comparer orders
 * appearances by placement order, highest first.
 */
using EVRALIX.Draw;
using EVRALIX.Project.Design;
using EVRALIX.Project.Design.symbols;
using EVRALIX.Project.Layout;
using EVRALIX.Project.Types.Appearance;
using EVRALIX.Serialization;
using EVRALIX.Utility;
using EVRALIX.Xml;
using SkiaSharp;
using System;
using System.Collections.Generic;
using System.Numerics;
using System.Runtime.Serialization;
using System.Xml;

namespace EVRALIX.Project.Types
{
    /// <summary>
    /// ParentObject is required, so object initializers such as the one in MakeViewCopy must set
    /// it, while the binary readers fill it from the reader context.
    /// </summary>
    [Serializable]
    public class ObjectAppearance : AbstractAppearance, IDSISerializer, IXmlReader, IXmlReaderPreProcess, IXmlReaderPostProcessing, IDSIEmbeddedSerializer
    {
        /// <summary>
        /// Reads the layout written by WriteEmbeddedFormat in the same order. Fields that are not
        /// in the stream (background color, status and view) are reset to defaults first. The
        /// symbol, placement and text format are filled into their existing instances rather than
        /// replaced.
        /// </summary>
        public void ReadEmbeddedFormat(ProjectReader reader)
        {
            Int16 ver = reader.ReadInt16();
            BackgroundColor = DefaultColors.ControlBackground;
            // Unlike Read, the embedded reader always takes the parent from the reader context and
            // replaces any parent already set; a context that is not a DesignObject stops the read
            // with a SerializationException.
            ParentObject = reader.Context as DesignObject ?? throw new SerializationException("ObjectAppearance must have a DesignObject context.");
            ObjectStatus = ObjectStatus.Default;
            CurrentView = 0;
            reader.ReadClassData<ObjectSymbol>(Symbol!);
            // ForegroundColor is not stored, so it is taken from the color of the symbol just
            // read, or set to black when there is no symbol.
            if(Symbol != null)
                ForegroundColor = Symbol.Color;
            else
                ForegroundColor = SKColors.Black;
            reader.ReadClassData<ObjectPlacement>(Placement!);
            reader.ReadClassData<ObjectText>(TextFormat!);
            // The two flags come last, matching the order in which WriteEmbeddedFormat writes
            // them.
            InBackground = reader.ReadBoolean();
            InScope = reader.ReadBoolean();
        }

        private static readonly Int16 EmbeddedFILEVER = 100;

        /// <summary>
        /// Returns a byte count: the embedded sizes of the three parts plus a constant 4 for the
        /// values written directly here, which are the version and the two flags.
        /// </summary>
        public int WriteEmbeddedFormat(ProjectWriter writer)
        {
            writer.Write(EmbeddedFILEVER);
            int bytes = writer.WriteEmbeddedObject(Symbol!);
            bytes += writer.WriteEmbeddedObject(Placement!);
            bytes += writer.WriteEmbeddedObject(TextFormat!);
            writer.Write(InBackground);
            writer.Write(InScope);
            return 4 + bytes;
        }

        private static readonly Int16 FILEVER = 100;
        /// <summary>
        /// Reads the layout written by Write; the order of version, symbol, placement, text format
        /// and the two flags must stay in step with Write.
        /// </summary>
        public void Read(ProjectReader reader)
        {
            Int16 ver = reader.ReadInt16();    // File version
            BackgroundColor = DefaultColors.ControlBackground;
            // An existing parent is kept, so only an appearance without one takes its parent from
            // the reader context.
            if (ParentObject == null)
            {
                ParentObject = reader.Context as DesignObject ?? throw new SerializationException("ObjectAppearance must have a DesignObject context.");
            }
            ObjectStatus = ObjectStatus.Default;
            CurrentView = 0;
            reader.ReadClassData<ObjectSymbol>(Symbol!);
            ForegroundColor = Symbol.Color;
            reader.ReadClassData<ObjectPlacement>(Placement!);
            reader.ReadClassData<ObjectText>(TextFormat!);
            InBackground = reader.ReadBoolean();
            InScope = reader.ReadBoolean();
        }

        /// <summary>
        /// Uses the same byte-count rule as WriteEmbeddedFormat, but each part is written with
        /// WriteObject instead of WriteEmbeddedObject.
        /// </summary>
        public int Write(ProjectWriter writer)
        {
            writer.Write(FILEVER);
            int bytes = writer.WriteObject(Symbol!);
            bytes += writer.WriteObject(Placement!);
            bytes += writer.WriteObject(TextFormat!);
            writer.Write(InBackground);
            writer.Write(InScope);
            return 4 + bytes;
        }

        /// <summary>
        /// Reads the in_background attribute written by WriteXml; a missing or unparsable value
        /// leaves InBackground unchanged.
        /// </summary>
        public void InitializeReader(MlReader reader)
        {
            bool bInBack;
            if (Boolean.TryParse(reader.GetAttribute("in_background"), out bInBack))
                InBackground = bInBack;
        }

        /// <summary>
        /// Called once per child element. The element name picks which part is replaced by a newly
        /// read instance, and returning false tells the reader the name was not handled.
        /// </summary>
        public bool Import(MlReader reader, string NodeName)
        {
            if (NodeName.Equals("Symbol"))
                Symbol = reader.ReadClassData<ObjectSymbol>(NodeName);
            else if (NodeName.Equals("Placement"))
                Placement = reader.ReadClassData<ObjectPlacement>(NodeName);
            else if (NodeName.Equals("TextFormat"))
                TextFormat = reader.ReadClassData<ObjectText>(NodeName);
            else
                return false;
            return true;
        }
        
        /// <summary>Type of this appearance.</summary>
        public override AppearanceType AppearanceType => AppearanceType.ObjectAppearnce;
        /// <summary>True indicates symbol and text are drawn behind other objects .</summary>
        public bool InBackground { get; set; }
        /// <summary>DesignObject that appearance is based on.</summary>
        public required DesignObject ParentObject { get; set; }
        /// <summary>Design view associated with these properties.</summary>
        public int CurrentView { get; set; }

        /// <summary>
        /// Text is drawn at 80% of the zoomed font size; see PaintText.
        /// </summary>
        private readonly double fontAdjustment = 0.80;

        #region Object Properties

        /// <summary>Object graphic symbol properties.</summary>
        public Appearance.ObjectSymbol? Symbol { get; set; } = new Appearance.ObjectSymbol();

        /// <summary>Object graphic location properties.</summary>
        public Appearance.ObjectPlacement? Placement { get; set; } = new Appearance.ObjectPlacement();

        /// <summary>Object text format properties.</summary>
        public Appearance.ObjectText? TextFormat { get; set; } = new Appearance.ObjectText();

        #endregion

        #region Appearance Properties

        /// <summary>Primary color.</summary>
        public SKColor ForegroundColor { get; set; } = SKColors.Black;

        /// <summary>Secondary color.</summary>
        public SKColor BackgroundColor { get; set; } = DefaultColors.ControlBackground;

        /// <summary>Unscoped, Default, Default-NoDocs, or Requested color scheme.</summary>
        public ObjectStatus ObjectStatus { get; set; } = Types.ObjectStatus.Default;

        /// <summary>True if appearance is currently in scope for its parent design.</summary>
        public bool InScope { get; set; } = true;

        #endregion

        /// <summary>
        /// Paint symbol and optionally text on DesignViewLayout
        /// </summary>
        public void Paint(DesignViewLayout layout)
        {
            // Nothing is drawn without both a placement and a symbol, because the text is
            // positioned relative to the symbol's box.
            if (Placement != null && Symbol != null)
            {
                try
                {
                    // The symbol's own shape is painted first, so the text lands on top of it.
                    Symbol.Symbol?.Paint(this, layout);
                }
                catch (Exception ex)
                {
                    _ = ex.Message;
                }
                // The symbol's placement and size form the box that the text anchors refer to.
                if (TextFormat != null)
                    PaintText(layout, Placement.X, Placement.Y,
                        Symbol.Width, Symbol.Height);
            }
        }

        /// <summary>
        /// Draws the parent object's name one line at a time. The text is anchored at a percentage
        /// point of the symbol box, then rotated and justified as TextFormat says. ox, oy, ow and
        /// oh give that box in design units.
        /// </summary>
        private void PaintText(DesignViewLayout layout, int ox, int oy, int ow, int oh)
        {
            SKCanvas? canvas = layout.Canvas;
            if (canvas == null || Symbol.Symbol == null || ParentObject == null) return;
            double zoom = layout.Zoom;
            SKColor foregroundColor = ForegroundColor;
            ObjectText fmt = TextFormat;
            // Example: FontSize 10 at zoom 0.5 gives 10 × 0.5 × 0.8 = 4, which fails the check
            // below, so no text is drawn. At zoom 1 it gives 8 and the text is drawn.
            double fsize = fmt.FontSize * zoom * fontAdjustment;
            if (fsize > 5)  // attempt will fail if too small w/o crash, but let's not waste time
            {
                // select text color
                SKColor textColor;
                // An explicit text color applies only in design view. Otherwise a filled symbol
                // whose foreground has a weighted brightness (0.3R + 0.59G + 0.11B) below 80 gets
                // white text; navy (0,0,128), for example, scores about 14. Everything else gets
                // black text.
                if (layout.ViewMode == DesignViewMode.DesignView && !fmt.IsDefaultColor)
                    textColor = fmt.TextColor;
                else if (foregroundColor.Blue * 0.11 + foregroundColor.Green * 0.59 + foregroundColor.Red * 0.3 < 80 && Symbol.Symbol.IsFilled())  //edge case for dark symbols
                    textColor = SKColors.White;
                else
                    textColor = SKColors.Black;

                // define font style
                SKFontStyle style = fmt.TextStyle.ToFontStyle();
                using (SKTypeface typeface = SKTypeface.FromFamilyName(fmt.FontType, style))
                using (SKFont font1 = new SKFont(typeface, (float)fsize, 1f, 0f))
                {
                    font1.Subpixel = true;
                    font1.Edging = SKFontEdging.SubpixelAntialias;     // smoothing
                    // MultiLine_Name is used when it is non-empty. Splitting on '\n' and then
                    // stripping '\r' makes CRLF and LF line breaks produce the same lines.
                    string[] lines = (ParentObject.MultiLine_Name.Length > 0 ? ParentObject.MultiLine_Name : ParentObject.Name).Split('\n');
                    int li = lines.Length;
                    while (--li >= 0)
                    {
                        lines[li] = lines[li].Replace("\r", string.Empty);
                    }
                    int angle = fmt.TextRotate;
                    // A positive angle becomes 360 - angle, so 90 becomes 270 and the rotation
                    // runs the other way on the canvas; zero and negative values pass through
                    // unchanged.
                    int tangle = angle > 0 ? 360 - angle : angle;
                    Appearance.Justification justif = fmt.Justification;

                    // get view offset
                    SKFontMetrics metrics = font1.Metrics;
                    // Skia reports Ascent as a negative value, so this difference is the full
                    // height of one line.
                    float lineSpacing = metrics.Descent - metrics.Ascent;
                    int xo = (int)(layout.ViewOffset.X + layout.ScrollPosition.X);
                    int yo = (int)(layout.ViewOffset.Y + layout.ScrollPosition.Y);
                    int hx = (int)layout.ActualMargin.Left;
                    int vx = (int)layout.ActualMargin.Top;
                    // The anchor is a percentage of the symbol box, computed with integer
                    // division. Example: ox 200, xo 100, XAnchor 50, ow 40, zoom 2 and margin 10
                    // give (100 + 20) × 2 + 10 = 250.
                    float dx = (float)(((ox - xo) + ((fmt.XAnchor * ow) / 100)) * zoom + hx);
                    float dy = (float)(((oy - yo) + ((fmt.YAnchor * oh) / 100)) * zoom + vx);

                    // Translating and rotating around the anchor lets every line be laid out in
                    // unrotated coordinates. The saved count is restored after drawing so that
                    // later painting is not rotated.
                    int state = canvas.Save();
                    canvas.Translate(dx, dy);
                    canvas.RotateDegrees(tangle);

                    // With top alignment, the first line starts a third of the descent below the
                    // anchor. Middle and Bottom move the start up by half or all of the block
                    // height; three 12 px lines with Bottom start 36 px higher.
                    float pos = metrics.Descent / 3;
                    switch (fmt.VAlignment)
                    {
                        case Appearance.VAlignment.Middle:
                            pos -= lines.Length * lineSpacing / 2;
                            break;
                        case Appearance.VAlignment.Bottom:
                            pos -= lines.Length * lineSpacing;
                            break;
                    }

                    SKPaint textPaint = new SKPaint { Color = textColor, IsAntialias = true };
                    try
                    {
                        for (int i = 0; i < lines.Length; i++)
                        {
                            // Justification is applied to each line around the anchor: Center
                            // starts half the width to the left, Right ends at the anchor, and
                            // Left starts at it.
                            float width = font1.MeasureText(lines[i], textPaint);
                            float left;
                            if (justif == Appearance.Justification.Center)
                                left = -width / 2;
                            else if (justif == Appearance.Justification.Right)
                                left = -width;
                            else
                                left = 0;
                            // draw the text

                            canvas.DrawText(lines[i], left, pos - metrics.Ascent, font1, textPaint);
                            // Subtracting Ascent in the draw call puts the baseline below pos, so
                            // pos marks the top of each line; this step moves pos down to the next
                            // line.
                            pos += lineSpacing;
                        }

                        canvas.RestoreToCount(state);
                    }
                    finally
                    {
                        textPaint?.Dispose();
                    }
                }
            }
        }

        /// <summary>
        /// Draws four square handles at the corners of the selected symbol, filled purple for
        /// assemblies and sea green otherwise, each with a black border. A FunctionalObject then
        /// paints its ports over them.
        /// </summary>
        public void PaintSelected(DesignViewLayout layout)
        {
            SKCanvas? canvas = layout.Canvas;
            if (canvas == null || ParentObject == null) return;
            float xratio = ImageViewLayout.XRatio;
            // This is half the handle size. With XRatio 1.5, Convert.ToInt32(12) / 2 gives 6, so
            // each handle is 12 px square and centred on a corner.
            int sw = Convert.ToInt32(8 * xratio) / 2;               //scale pick points to view
            SKRectI r;

            int xo = (int)(layout.ViewOffset.X + layout.ScrollPosition.X);
            int yo = (int)(layout.ViewOffset.Y + layout.ScrollPosition.Y);
            int hx = (int)layout.ActualMargin.Left;
            int vx = (int)layout.ActualMargin.Top;
            double zoom = layout.Zoom;

            // get bounding rect of object symbol
            int xmin = Placement!.X;
            int ymin = Placement.Y;
            int xmax = xmin + Symbol!.Width;
            int ymax = ymin + Symbol.Height;
            // Same design-to-canvas mapping as PaintText: subtract the view origin, scale by zoom,
            // then add the margin.
            int xl = (int)((xmin - xo) * zoom) + hx;
            int xr = (int)((xmax - xo) * zoom) + hx;
            int yu = (int)((ymin - yo) * zoom) + vx;
            int yd = (int)((ymax - yo) * zoom) + vx;

            // calculate the opposite corner of the object
            int xc = xl + (5000 + 10000 * (xr - xl)) / 10000;
            int yc = yu + (5000 + 10000 * (yd - yu)) / 10000;

            SKColor fillColor;
            if (ParentObject.IsAssembly)
                fillColor = Colors.MediumPurple.ToSKColor();
            else
                fillColor = Colors.MediumSeaGreen.ToSKColor();

            using (SKPaint fillPaint = new SKPaint { Color = fillColor, Style = SKPaintStyle.Fill })
            using (SKPaint borderPaint = new SKPaint { Color = SKColors.Black, StrokeWidth = xratio, Style = SKPaintStyle.Stroke })
            {
                // Handles are drawn at the top-left, bottom-left, top-right and bottom-right
                // corners, in that order.
                r = RectangleExtensions.FromDiagonal(xl - sw, yu - sw, xl + sw, yu + sw);
                canvas.DrawRect(r, fillPaint);
                canvas.DrawRect(r, borderPaint);

                r = RectangleExtensions.FromDiagonal(xl - sw, yc - sw, xl + sw, yc + sw);
                canvas.DrawRect(r, fillPaint);
                canvas.DrawRect(r, borderPaint);

                r = RectangleExtensions.FromDiagonal(xc - sw, yu - sw, xc + sw, yu + sw);
                canvas.DrawRect(r, fillPaint);
                canvas.DrawRect(r, borderPaint);

                r = RectangleExtensions.FromDiagonal(xc - sw, yc - sw, xc + sw, yc + sw);
                canvas.DrawRect(r, fillPaint);
                canvas.DrawRect(r, borderPaint);

                // Ports are painted last so that they sit above the handles.
                if (ParentObject is FunctionalObject f)
                    f.PaintPorts(canvas, layout);
            }
        }

        /// <summary>
        /// Outlines the symbol box with a dotted line. Unless the layout's selectable item is also
        /// its selected item, it then adds four corner handles with dotted steel-blue edges.
        /// </summary>
        public void PaintSelectable(DesignViewLayout layout)
        {
            SKCanvas? canvas = layout.Canvas;
            if (canvas == null || ParentObject == null) return;

            ShapeVector.SetAdjust(this, layout);

            float xratio = ImageViewLayout.XRatio;                  //scale dash pattern and pick points to view
            int sw = Convert.ToInt32(8 * xratio) / 2;

            int xo = (int)(layout.ViewOffset.X + layout.ScrollPosition.X);
            int yo = (int)(layout.ViewOffset.Y + layout.ScrollPosition.Y);
            int hx = (int)layout.ActualMargin.Left;
            int vx = (int)layout.ActualMargin.Top;
            double zoom = layout.Zoom;

            // get bounding rect of object symbol
            int xmin = Placement!.X;
            int ymin = Placement.Y;
            int xmax = xmin + Symbol!.Width;
            int ymax = ymin + Symbol.Height;
            int xl = (int)((xmin - xo) * zoom) + hx;
            int xr = (int)((xmax - xo) * zoom) + hx;
            int yu = (int)((ymin - yo) * zoom) + vx;
            int yd = (int)((ymax - yo) * zoom) + vx;

            // calculate the opposite corner of the object
            int xc = xl + (5000 + 10000 * (xr - xl)) / 10000;
            int yc = yu + (5000 + 10000 * (yd - yu)) / 10000;

            // draw a dashed or dotted line to show the object selection rect
            int x = xl - 1;
            int xs = xc - xl + 3;
            int y = yu - 1;
            int ys = yc - yu + 3;

            using (SKPaint dash = new SKPaint { Color = Colors.LightSeaGreen.ToSKColor(), StrokeWidth = (float)(1.4 * xratio), Style = SKPaintStyle.Stroke })
            {
                // The dash pattern draws one unit and skips two, which gives a dotted look.
                float[] newPattern = { 1, 2 };
                dash.PathEffect = SKPathEffect.CreateDash(newPattern, 0);
                canvas.DrawRect(x, y, xs, ys, dash);
            }

            // paint handles a tiny bit bigger than the dashed line
            if (layout.Selected == layout.Selectable)
                return;

            // get the appropriate color for the selection handles
            SKColor fillColor;
            // Same fill choice as PaintSelected, so the handles match in both states.
            if (ParentObject.IsAssembly)
                fillColor = Colors.MediumPurple.ToSKColor();
            else
                fillColor = Colors.MediumSeaGreen.ToSKColor();

            // fill and dashed line of 4 handles at the corners
            using (SKPaint fillPaint = new SKPaint { Color = fillColor, Style = SKPaintStyle.Fill })
            using (SKPaint edgePaint = new SKPaint { Color = Colors.SteelBlue.ToSKColor(), StrokeWidth = 1f * xratio, Style = SKPaintStyle.Stroke })
            {
                edgePaint.PathEffect = SKPathEffect.CreateDash(new float[] { 1, 2 }, 0);
                SKRectI r = RectangleExtensions.FromDiagonal(xl - sw, yu - sw, xl + sw, yu + sw);
                canvas.DrawRect(r, fillPaint);
                canvas.DrawRect(r, edgePaint);

                r = RectangleExtensions.FromDiagonal(xl - sw, yc - sw, xl + sw, yc + sw);
                canvas.DrawRect(r, fillPaint);
                canvas.DrawRect(r, edgePaint);

                r = RectangleExtensions.FromDiagonal(xc - sw, yu - sw, xc + sw, yu + sw);
                canvas.DrawRect(r, fillPaint);
                canvas.DrawRect(r, edgePaint);

                r = RectangleExtensions.FromDiagonal(xc - sw, yc - sw, xc + sw, yc + sw);
                canvas.DrawRect(r, fillPaint);
                canvas.DrawRect(r, edgePaint);
            }
        }

        /// <summary>
        /// Shows the parent's name as a tooltip at the centre of the symbol box; tempTip is passed
        /// to the view control unchanged.
        /// </summary>
        public void PaintToolTip(DesignViewLayout layout, bool tempTip)
        {     
            if (layout.ViewControl == null || ParentObject == null) return;

            // get the location of the tool tip
            int xo = (int)(layout.ViewOffset.X + layout.ScrollPosition.X);
            int yo = (int)(layout.ViewOffset.Y + layout.ScrollPosition.Y);
            int hx = (int)layout.ActualMargin.Left;
            int vx = (int)layout.ActualMargin.Top;
            double zoom = layout.Zoom;

            // get bounding rect of object symbol
            int xmin = Placement!.X;
            int ymin = Placement.Y;
            int xmax = xmin + Symbol!.Width;
            int ymax = ymin + Symbol.Height;
            int xl = (int)((xmin - xo) * zoom) + hx;
            int xr = (int)((xmax - xo) * zoom) + hx;
            int yu = (int)((ymin - yo) * zoom) + vx;
            int yd = (int)((ymax - yo) * zoom) + vx;
            int xc = xl + (5000 + 10000 * (xr - xl)) / 10000;
            int yc = yu + (5000 + 10000 * (yd - yu)) / 10000;

            // This is the midpoint of the mapped box; for example, xl 100 and xc 160 give x 130.
            SKPointI point = new SKPointI(xl + (xc - xl) / 2, yu + (yc - yu) / 2);
            layout.ViewControl.ShowToolTip(ParentObject.Name, "Item", point.X, point.Y, tempTip);
        }

        /// <summary>
        /// Runs after XML reading, once Symbol holds its read values, to set ForegroundColor, which
        /// the XML does not contain.
        /// </summary>
        public void ReaderPostProcessing(MlReader reader)
        {
            if(Symbol != null)
                ForegroundColor = Symbol.Color;
        }                

        //--------
        // each of these publically accessible objects has a corresponding companion element in
        // the dsixml format, each of which is read and written with one of these functions
        // each of these functions reads or writes an attribute and/or a file of data

        public virtual void WriteXml(XmlWriter writer, string localName)
        {
            // Writes what InitializeReader and Import read back: the in_background attribute, then
            // Symbol, Placement and TextFormat elements under exactly those names. InScope is not
            // written to XML.
            writer.WriteStartElement(localName);
            writer.WriteAttributeString("in_background", XmlConvert.ToString(InBackground));
            Symbol!.WriteXml(writer, "Symbol");
            Placement!.WriteXml(writer, "Placement");
            TextFormat!.WriteXml(writer, "TextFormat");
            writer.WriteEndElement();
        }

        /// <summary>
        /// Returns the symbol box in canvas pixels for the given margin, view offset and zoom.
        /// Example: X 50, xoff 10, zoom 2 and left 5 give a left edge of 85, and the width is twice
        /// the symbol width.
        /// </summary>
        public SKRectI GetCurrentBounds(int left, int top, int xoff, int yoff, double zoom)
        {
            return SKRectI.Create((int)((Placement!.X - xoff) * zoom) + left,
            (int)((Placement.Y - yoff) * zoom) + top,
            (int)(Symbol!.Width * zoom), (int)(Symbol.Height * zoom));

        }

        /// <summary>
        /// Copies every property into a new appearance. Only Symbol is duplicated, through its own
        /// MakeViewCopy; Placement, TextFormat and ParentObject are assigned as they are.
        /// </summary>
        public ObjectAppearance MakeViewCopy()
        {
            ObjectSymbol? newSymbol = Symbol!.MakeViewCopy();
            return new ObjectAppearance
            {
                BackgroundColor = BackgroundColor,
                CurrentView = CurrentView,
                ForegroundColor = ForegroundColor,
                InBackground = InBackground,
                InScope = InScope,
                ObjectStatus = ObjectStatus,
                ParentObject = ParentObject,
                Placement = Placement,
                Symbol = newSymbol,
                TextFormat = TextFormat
            };
        }
    }

    //-----
    // compare two DesignObjects for sort sequence

    public class ObjectAppearanceComparer : IComparer<ObjectAppearance>
    {
        /// <summary>
        /// A null sorts before any appearance. Otherwise the higher Placement.Order comes first:
        /// orders 3 and 1 give -1, so the 3 is placed ahead, and equal orders return 0.
        /// </summary>
        public int Compare(ObjectAppearance? x, ObjectAppearance? y)
        {
            if (x == null)
            {
                if (y == null)
                    return 0;
                else
                    return -1;
            }
            else if (y == null)
                return 1;

            if (x.Placement!.Order < y.Placement!.Order)
                return 1;
            else if (x.Placement.Order > y.Placement.Order)
                return -1;
            else return 0;
        }
    }

}
