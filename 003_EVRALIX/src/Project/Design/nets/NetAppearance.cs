/*
 * Holds how a net is drawn and stored: segment and border widths, one color, label, arrow and
 * junction styles, and lists of segments, junctions, arrows and labels. Either Paint overload
 * first sets the shared currentColor field from ViewType, then builds a NetLayout that maps world
 * coordinates to canvas pixels. PaintSegments, PaintArrows and PaintLabels then draw in that
 * order, so labels end up on top. Visibility checks read the static Left, Right, Top and Bottom
 * bounds, which every instance shares. Read/Write and their embedded twins use the same binary
 * field order, and Import/WriteXml use the same element names.
 */
#region Using directives

using EVRALIX.Project.Types.Appearance;
using EVRALIX.Draw;
using EVRALIX.Project.Layout;
using EVRALIX.Project.Types;
using EVRALIX.Serialization;
using EVRALIX.Xml;
using SkiaSharp;
using System.Xml;
using System.Runtime.CompilerServices;
using static EVRALIX.Project.Layout.DesignViewLayout;

#endregion

namespace EVRALIX.Project.Design.nets
{
    /// <summary>
    /// Describes the appearance of a net.
    /// </summary>
    public class NetAppearance(Net parent) : AbstractAppearance(), IXmlReader, IDSISerializer, IDSIEmbeddedSerializer
    {
        #region Public constructors

        /// <summary>
        /// Parameterless form used where no net is known yet; ParentNet stays null until assigned,
        /// and PaintLabels draws nothing while it is null.
        /// </summary>
        public NetAppearance() : this(null)
        { }

        #endregion

        #region Public fields
        /// <summary>
        /// Get or set the line thickness for segments in this net.
        /// </summary>
        public int SegmentWidth { get; set; } = 1;

        /// <summary>
        /// Get or set the border width
        /// </summary>
        public int BorderWidth { get; set; } = 1;

        /// <summary>
        /// Fixed multiplier on the 11-unit base label size used by PaintLabels; at 1.0 it leaves
        /// the size unchanged.
        /// </summary>
        private readonly double fontAdjustment = 1.0;

        /// <summary>
        /// Get or set the uniform color for all the graphics in this net.
        /// </summary>
        public SKColor Color { get; set; } = SKColors.Black;
        /// <summary>
        /// Get the list of segments.
        /// </summary>
        public List<NetSegment> Segments { get; private set; } = [];

        /// <summary>
        /// Gets the list of junctions.
        /// </summary>
        public List<NetJunction> Junctions { get; private set; } = [];
        /// <summary>
        /// Gets the list of arrows.
        /// </summary>
        public List<NetArrow> Arrows { get; private set; } = [];
        /// <summary>
        /// Gets the list of labels.
        /// </summary>
        public List<NetLabel> Labels { get; private set; } = [];
        #endregion

        #region Public properties
        /// <summary>
        /// Stored as a single byte in both binary formats, so its values must fit in 0–255.
        /// </summary>
        public LabelStyle LabelStyle { get; set; }

        public ArrowStyle ArrowStyle { get; set; }

        public JunctionStyle JunctionStyle { get; set; }

        /// <summary>
        /// Get or set the net to which this appearance is attached.
        /// </summary>
        public Net ParentNet { get; set; } = parent;

        /// <summary>
        /// Gets or sets in which view the net will be shown
        /// </summary>
        public NetViewType ViewType { get; set; }

        /// <summary>
        /// Tells the AbstractAppearance base which kind of appearance this is.
        /// </summary>
        public override AppearanceType AppearanceType => AppearanceType.NetAppearance;
        #endregion

        #region Private fields

        /// <summary>
        /// The color used while painting.
        /// </summary>
        private SKColor currentColor = SKColors.Black;

        /// <summary>
        /// The file version for archiving this class.
        /// </summary>
        static private readonly short FILEVER = 100;

        /// <summary>
        /// Written as the leading short of the embedded format; ReadEmbeddedFormat reads and
        /// discards it.
        /// </summary>
        private readonly static short EmbeddedFILEVER = 100;
        #endregion

        #region Public method
        /// <summary>
        /// Read the net appearance from the file.
        /// </summary>
        /// <param name="reader"><see cref="ProjectReader"/></param>
        public void Read(ProjectReader reader)
        {
            // Skips the version short written first by Write; no branch depends on its value.
            reader.ReadInt16();
            // Fields are read in exactly the order Write emits them; changing one side without the
            // other misaligns every later field.
            SegmentWidth = reader.ReadInt32();
            BorderWidth = reader.ReadInt32();
            // Label
            LabelStyle = (LabelStyle)reader.ReadByte();
            // Arrow
            ArrowStyle = (ArrowStyle)reader.ReadByte();
            //Junction
            JunctionStyle = (JunctionStyle)reader.ReadByte();
            // Counterpart of the uint color written by Write.
            Color = reader.ReadColor();
            // The four lists are read in the same order WriteList emits them: segments, junctions,
            // arrows, labels.
            reader.ReadList<NetSegment>(Segments);    // Segment objects
            reader.ReadList<NetJunction>(Junctions);  // Junction objects
            reader.ReadList<NetArrow>(Arrows);       // Arrow objects
            reader.ReadList<NetLabel>(Labels);      // Label objects
            // The parent link is not stored, so it is cleared here; it must be set again after
            // reading, or PaintLabels returns without drawing.
            ParentNet = null;
            ViewType = NetViewType.Design;
        }

        /// <summary>
        /// Write the net appearance to the file.
        /// </summary>
        /// <param name="writer"><see cref="ProjectWriter"/></param>
        public int Write(ProjectWriter writer)
        {
            // Version short written first so readers can skip it.
            writer.Write(FILEVER);	// Marker for 'new format'		
            writer.Write(SegmentWidth);
            writer.Write(this.BorderWidth);

            // Label
            writer.Write((byte)LabelStyle);
            // Arrow
            writer.Write((byte)ArrowStyle);
            //Junction
            writer.Write((byte)JunctionStyle);
            // SKColor converts to its 32-bit ARGB value here, four bytes in the header.
            writer.Write((uint)Color);
            int nByte = writer.WriteList<NetSegment>(Segments);       // Segments
            nByte += writer.WriteList<NetJunction>(Junctions);         // Junctions
            nByte += writer.WriteList<NetArrow>(Arrows);              // Arrows
            nByte += writer.WriteList<NetLabel>(Labels);              // Labels
            // The fixed header is 2 (version) + 4 + 4 (widths) + 3 style bytes + 4 (color) = 17
            // bytes, added to the byte counts the list writers return.
            return (19 - 2) + nByte;
        }

        //  Paint from DesignViewLayout
        public void Paint(DesignViewLayout layout)
        {
            var g = layout.Canvas;
            // Without a canvas nothing is drawn and currentColor keeps its old value.
            if (g == null)
            {
                return;
            }

            // Sets currentColor, which PaintSegments and PaintArrow read; a ViewType outside these
            // cases leaves the previous color in place.
            switch (ViewType)
            {
                case NetViewType.Design:
                    // Only the Design view swaps pure white for black; the other views ignore
                    // Color entirely.
                    if (Color == SKColors.White)
                    {
                        //  White is not a good color for design, if explicitly specified 
                        //  it is an error in the file. In thid case, default to Black.
                        currentColor = SKColors.Black;
                    }
                    else
                    {
                        currentColor = Color;
                    }
                    break;
                case NetViewType.SessionGray:
                    currentColor = DefaultColors.Session;
                    break;
                case NetViewType.InCoverage:
                    currentColor = DefaultColors.RelatedNet;
                    break;
                case NetViewType.Location:
                    currentColor = DefaultColors.Location;
                    break;
                case NetViewType.Hidden:
                    // Hidden nets are drawn in ivory, and PaintSegments gives them black outlines
                    // and white wide cores.
                    currentColor = ColorsExtensions.ToSKColor(Colors.Ivory);
                    break;
            }

            double zoom = layout.Zoom;
            // Scroll position is added to the view offset, so the world origin moves with
            // scrolling; the two are subtracted from world coordinates in NetLayout.
            float xoff = (float)(layout.ViewOffset.X + layout.ScrollPosition.X);
            float yoff = (float)(layout.ViewOffset.Y + layout.ScrollPosition.Y);
            // Margins become the pixel origin: a world X of 100 with xoff 20, zoom 2 and left
            // margin 10 maps to (100−20)×2+10 = 170.
            NetLayout netLayout = new(zoom, xoff, yoff, (float)layout.ActualMargin.Left, (float)layout.ActualMargin.Top);
            // Reference comparison: the net is highlighted only when this very appearance object
            // is the layout's selection.
            bool selected = layout.Selected == this;

            PaintSegments(g, selected, netLayout);
            PaintArrows(g, netLayout);
            PaintLabels(g, netLayout);
        }

        //  Paint from Renderer
        public void Paint(SKCanvas canvas)
        {
            switch (ViewType)
            {
                case NetViewType.Design:
                    if (Color == SKColors.White)
                    {
                        //  White is not a good color for design, if explicitly specified 
                        //  it is an error in the file. In thid case, default to Black.
                        currentColor = SKColors.Black;
                    }
                    else
                    {
                        currentColor = Color;
                    }
                    break;
                case NetViewType.SessionGray:
                    currentColor = DefaultColors.Session;
                    break;
                case NetViewType.InCoverage:
                    currentColor = DefaultColors.RelatedNet;
                    break;
                case NetViewType.Location:
                    currentColor = DefaultColors.Location;
                    break;
                case NetViewType.Hidden:
                    currentColor = ColorsExtensions.ToSKColor(Colors.Ivory);
                    break;
            }

            // Identity mapping: world coordinates are used directly as canvas pixels, and the net
            // is never drawn as selected.
            double zoom = 1;
            int xoff = 0;
            int yoff = 0;
            NetLayout netLayout = new(zoom, xoff, yoff, 0, 0);

            PaintSegments(canvas, false, netLayout);
            PaintArrows(canvas, netLayout);
            PaintLabels(canvas, netLayout);
        }

        /// <summary>
        /// Draws the segments in up to two passes, a wide outline and then a narrower core on top,
        /// so thick or selected nets get a visible border. For SegmentWidth 5 and BorderWidth 1,
        /// unselected: width is rounded to 6, a 6-pixel black outline is drawn, then a 4-pixel core
        /// in currentColor.
        /// </summary>
        private void PaintSegments(SKCanvas canvas, bool IsSelected, NetLayout netLayout)
        {
            int netWidth = SegmentWidth;
            int shade = 0;
            if (IsSelected)
            {
                // The gray shade of the stored Color (not currentColor) picks the outline color
                // further down.
                shade = ColorsExtensions.GrayShade(Color);
                if (SegmentWidth == 1)
                {
                    // A selected one-pixel net is widened to 4 so that the outline pass runs; with
                    // BorderWidth 1 this gives a 4-pixel outline and a 2-pixel black core.
                    netWidth = 4;
                }
            }

            // Widths of 1 or 2 skip the outline pass and are drawn once at full width.
            if (netWidth > 2)
            {
                if (BorderWidth > 0)
                {
                    // Rounds an odd width up to even, e.g. 5 → 2×3 = 6, so that after removing
                    // 2×BorderWidth the core is centered with equal border on each side.
                    netWidth = 2 * ((netWidth + 1) / 2);
                }
                SKColor color;
                if (IsSelected)
                {
                    // Selected nets with a shade below 42, or in Hidden view, get a black outline;
                    // otherwise the outline uses currentColor.
                    if (shade < 42 || ViewType == NetViewType.Hidden)
                    {
                        color = Colors.Black.ToSKColor();
                    }
                    else
                    {
                        color = currentColor;
                    }
                }
                else
                {
                    if (ViewType == NetViewType.Hidden)
                    {
                        color = Colors.Black.ToSKColor();
                    }
                    else
                    {
                        color = SKColors.Black;
                    }
                }
                DrawSegments(canvas, color, netWidth, netLayout);

                // The core is the outline width less one border per side; with BorderWidth 2 and
                // width 4 this reaches 0 and only the outline is drawn.
                netWidth -= 2 * BorderWidth;
            }

            // Also the single pass for widths 1 and 2, which never had an outline.
            if (netWidth > 0)
            {
                SKColor color;
                if (IsSelected)
                {
                    // A selected net's core is always black, whatever the view.
                    color = SKColors.Black;
                }
                else
                {
                    // Only cores wider than 2 pixels in Hidden view turn white; narrow ones keep
                    // currentColor.
                    if (netWidth > 2)
                    {
                        if (ViewType == NetViewType.Hidden)
                        {
                            color = Colors.White.ToSKColor();
                        }
                        else
                        {
                            color = currentColor;
                        }
                    }
                    else
                    {
                        color = currentColor;
                    }
                }
                DrawSegments(canvas, color, netWidth, netLayout);
            }
        }
        /// <summary>
        /// Maps each segment's end points to pixels and strokes it with round caps, one DrawLine
        /// per segment. Only axis-aligned segments are drawn: equal mapped X values make a vertical
        /// line, equal Y values a horizontal one, and any other segment is not drawn.
        /// </summary>
        private void DrawSegments(SKCanvas canvas, SKColor color, float netWidth, NetLayout netLayout)
        {
            // I could not find a way to make a set of SKPath and use DrawPath
            // so I decided to use line by line approach
            using var paint = new SKPaint();
            paint.Color = color;
            paint.StrokeWidth = netWidth;
            paint.IsAntialias = true;
            paint.StrokeCap = SKStrokeCap.Round; // to smooth the net

            foreach (var item in Segments)
            {
                // World-to-pixel mapping: subtract the offset, scale by zoom, then add the margin.
                float x = (float)((item.Point1.X - netLayout.xoff) * netLayout.zoom + netLayout.left);
                float x2 = (float)((item.Point2.X - netLayout.xoff) * netLayout.zoom + netLayout.left);
                // Ends are ordered so that x ≤ x2 and y ≤ y2 before the bound tests below.
                if (x2 < x)
                {
                    var t = x2;
                    x2 = x;
                    x = t;			// Make sure 'x' is smaller
                }
                float y = (float)((item.Point1.Y - netLayout.yoff) * netLayout.zoom + netLayout.top);
                float y2 = (float)((item.Point2.Y - netLayout.yoff) * netLayout.zoom + netLayout.top);
                if (y2 < y)
                {
                    var t = y2;
                    y2 = y;
                    y = t;			// Make sure 'y' is smaller
                }
                // determines the wire orientation & draws any visible line.
                // x==x1 is vertical else horizontal
                if (x == x2 &&                      // vertical line
                        (y <= Bottom && y2 >= Top || // y inside Bottom/Left scrolls
                         (y2 >= Top || y <= Bottom)))// y2 inside Bottom/Left scrolls
                {
                    canvas.DrawLine(x, y, x2, y2, paint);
                }
                else if
                        (y == y2 &&                      // horizontal line
                        (x <= Right || x2 >= Left || // x inside Left/Right scrolls
                         x2 >= Left || x <= Right))// x2 inside Left/Right scrolls
                {
                    canvas.DrawLine(x, y, x2, y2, paint);
                }
            }
        }

        /// <summary>
        /// For each non-null arrow, builds a world rectangle from its two corner points, maps it to
        /// pixels, and paints it when it meets the tests against the static Left/Right/Top/Bottom
        /// bounds.
        /// </summary>
        private void PaintArrows(SKCanvas canvas, NetLayout netLayout)
        {
            foreach (NetArrow item in Arrows)
            {
                if (item != null)
                {
                    // Corner coordinates are truncated to integers before the rectangle is built,
                    // so fractional world positions are dropped.
                    SKRect skrect = (SKRect)RectangleExtensions.FromDiagonal((int)item.Point1.X, (int)item.Point1.Y, (int)item.Point2.X, (int)item.Point2.Y);
                    float x1 = (float)(netLayout.zoom * (skrect.Left - netLayout.xoff)) + netLayout.left;
                    float x2 = (float)(netLayout.zoom * (skrect.Right - netLayout.xoff)) + netLayout.left;
                    float y1 = (float)(netLayout.zoom * (skrect.Top - netLayout.yoff)) + netLayout.top;
                    float y2 = (float)(netLayout.zoom * (skrect.Bottom - netLayout.yoff)) + netLayout.top;
                    // The mapped corners are normalized again, so Width is not negative.
                    SKRect srect = RectangleExtensions.FloatFromDiagonal(x1, y1, x2, y2);
                    // A mapped width below 5 pixels ends the method here rather than moving on to
                    // the next arrow.
                    if (srect.Width < 5)
                    {
                        return;		// Too small - don't bother
                    }
                    // The nested tests require, on each of the four bounds, at least one mapped
                    // edge on the inner side.
                    if (y1 >= Top || y2 >= Top)
                    {
                        if (y1 <= Bottom || y2 <= Bottom)
                        {
                            if (x1 >= Left || x2 >= Left)
                            {
                                if (x1 <= Right || x2 <= Right)
                                {
                                    PaintArrow(canvas, srect, item.type);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Draws the parent net's name, not each label's own LabelText, at an anchor chosen by each
        /// label's Justification.
        /// </summary>
        private void PaintLabels(SKCanvas canvas, NetLayout netLayout)
        {
            // Size is truncated to a whole number: zoom 1 gives 11, zoom 0.3 gives 3, which is
            // skipped below as too small to read.
            float fSize = (int)(11 * fontAdjustment * netLayout.zoom);
            if (fSize <= 3)
            {
                return;
            }

            using var paint = new SKPaint();
            paint.Color = SKColors.Black;
            paint.IsAntialias = true;

            // Bold Arial at the computed size, with horizontal scale 1 and no skew.
            using var font = new SKFont(SKTypeface.FromFamilyName("Arial", SKFontStyle.Bold), fSize, 1, 0);

            var elements = Labels;
            if (elements.Count <= 0)
            {
                return;     // nothing to do
            }
            // Labels need a parent name; a null parent, null name or all-blank name draws nothing.
            if (ParentNet == null)
            {
                return;
            }
            if (ParentNet.Name == null)
            {
                return;
            }
            string pnName = ParentNet.Name.Trim();
            if (pnName.Length == 0)
            {
                return;     // nothing to do
            }

            foreach (NetLabel item in elements)
            {
                SKTextAlign ts;
                float x, y;
                switch (item.Justification)
                {
                    // AutoCAD labels are Left justified according to x1, but very different otherwise.
                    // We can't reproduce that.
                    case Justification.Right:
                        ts = SKTextAlign.Right;
                        // Right-justified text ends at Point2.X but uses Point1.Y as its baseline.
                        x = (float)((item.Point2.X - netLayout.xoff) * netLayout.zoom) + netLayout.left;
                        y = (float)((item.Point1.Y - netLayout.yoff) * netLayout.zoom) + netLayout.top;
                        break;

                    case Justification.Center:
                        ts = SKTextAlign.Center;
                        // Center uses the midpoint of Point1 and Point2: points (10,20) and
                        // (30,40) anchor at (20,30) before mapping.
                        x = (float)(((item.Point1.X + (item.Point2.X - item.Point1.X) / 2) - netLayout.xoff) * netLayout.zoom) + netLayout.left;
                        y = (float)(((item.Point1.Y + (item.Point2.Y - item.Point1.Y) / 2) - netLayout.yoff) * netLayout.zoom) + netLayout.top;
                        break;

                    case Justification.Left:
                    default:
                        ts = SKTextAlign.Left;
                        x = (float)((item.Point1.X - netLayout.xoff) * netLayout.zoom) + netLayout.left;
                        y = (float)((item.Point1.Y - netLayout.yoff) * netLayout.zoom) + netLayout.top;
                        break;
                }

                // Each label draws the same trimmed name; DrawText treats y as the text baseline.
                canvas.DrawText(pnName, x, y, ts, font, paint);
            }
        }

        /// <summary>
        /// Renders the symbol for an arrow on the display device.
        /// </summary>
        /// <param name="g">The Graphics object to draw into.</param>
        /// <param name="srect">The shape of the arrow</param>
        /// <param name="type">The type of arrow.</param>
        private void PaintArrow(SKCanvas g, SKRect srect, ArrowType type)
        {
            // Builds a filled triangle inside srect: x1,y1 is the rectangle's center and dx half
            // its width, both truncated to integers. For a 20-pixel rectangle centered at (50,50),
            // dx is 10 and a Left arrow has its tip at (40,50) and its base at (48,45) and
            // (48,55).
            SKPoint[] pathToFill = new SKPoint[3];
            int x1 = (int)((srect.Left + srect.Right) / 2);
            int y1 = (int)((srect.Top + srect.Bottom) / 2);
            int dx = (int)((srect.Right - srect.Left) / 2);
            switch (type)
            {
                case ArrowType.Left:
                    pathToFill[0] = new SKPoint(x1 - dx, y1);
                    // The base sits 2 pixels from the center on the tip side, leaving a small gap
                    // between paired heads.
                    pathToFill[1] = new SKPoint(x1 - 2, y1 - dx / 2);
                    pathToFill[2] = new SKPoint(x1 - 2, y1 + dx / 2);
                    break;
                case ArrowType.Right:
                    pathToFill[0] = new SKPoint(x1 + dx, y1);
                    pathToFill[1] = new SKPoint(x1 + 2, y1 - dx / 2);
                    pathToFill[2] = new SKPoint(x1 + 2, y1 + dx / 2);
                    break;
                case ArrowType.Up:
                    pathToFill[0] = new SKPoint(x1, y1 - dx);
                    pathToFill[1] = new SKPoint(x1 - dx / 2, y1 - 2);
                    pathToFill[2] = new SKPoint(x1 + dx / 2, y1 - 2);
                    break;
                case ArrowType.Down:
                    pathToFill[0] = new SKPoint(x1, y1 + dx);
                    pathToFill[1] = new SKPoint(x1 - dx / 2, y1 + 2);
                    pathToFill[2] = new SKPoint(x1 + dx / 2, y1 + 2);
                    break;
                // Two-headed types first draw the Left or Up head here; the opposite head is added
                // after the first fill.
                case ArrowType.LeftRight:
                    pathToFill[0] = new SKPoint(x1 - dx, y1);
                    pathToFill[1] = new SKPoint(x1 - 2, y1 - dx / 2);
                    pathToFill[2] = new SKPoint(x1 - 2, y1 + dx / 2);
                    break;
                case ArrowType.UpDown:
                    pathToFill[0] = new SKPoint(x1, y1 - dx);
                    pathToFill[1] = new SKPoint(x1 - dx / 2, y1 - 2);
                    pathToFill[2] = new SKPoint(x1 + dx / 2, y1 - 2);
                    break;
                default:
                    // An unrecognized type is turned into None, so nothing is drawn.
                    type = ArrowType.None;
                    break;
            }

            if (type != ArrowType.None)
            {
                // Filled and outlined with currentColor and black, so the arrow follows the view's
                // color.
                GraphicUtil.DrawAndFillPolygon(g, pathToFill, currentColor, SKColors.Black);
                if (type == ArrowType.LeftRight || type == ArrowType.UpDown)
                {
                    if (type == ArrowType.LeftRight)
                    {
                        // The array is reused for the second head, mirrored through the center.
                        pathToFill[0] = new SKPoint(x1 + dx, y1);
                        pathToFill[1] = new SKPoint(x1 + 2, y1 - dx / 2);
                        pathToFill[2] = new SKPoint(x1 + 2, y1 + dx / 2);
                    }
                    else
                    {
                        pathToFill[0] = new SKPoint(x1, y1 + dx);
                        pathToFill[1] = new SKPoint(x1 - dx / 2, y1 + 2);
                        pathToFill[2] = new SKPoint(x1 + dx / 2, y1 + 2);
                    }
                    GraphicUtil.DrawAndFillPolygon(g, pathToFill, currentColor, SKColors.Black);
                }
            }
        }

        /// <summary>
        /// Static pixel bounds read by DrawSegments and PaintArrows; they are shared by every
        /// NetAppearance and stay 0 until other code sets them.
        /// </summary>
        public static int Left = 0;
        public static int Right = 0;
        public static int Top = 0;
        public static int Bottom = 0;

        #endregion

        #region IXmlReaderWrite
        /// <summary>
        /// Handles one child element per call, chosen by name; false tells the caller the name is
        /// not one of this class's elements. Repeated Segment, Junction, Arrow or Label elements
        /// each append one item, so an existing list is extended, not replaced.
        /// </summary>
        public bool Import(MlReader reader, string NodeName)
        {
            if (NodeName.Equals("SegmentWidth"))
            {
                SegmentWidth = reader.ReadIntNodeValue(NodeName);
            }
            else if (NodeName.Equals("BorderWidth"))
            {
                BorderWidth = reader.ReadIntNodeValue(NodeName);
            }
            else if (NodeName.Equals("LabelStyle"))
            {
                // A missing text value becomes an empty string before parsing, so ParseString
                // never receives null.
                LabelStyle = LabelStyleClass.ParseString(reader.ReadTextNodeValue(NodeName) ?? string.Empty);
            }
            else if (NodeName.Equals("ArrowStyle"))
            {
                ArrowStyle = ArrowStyleClass.ParseString(reader.ReadTextNodeValue(NodeName) ?? string.Empty);
            }
            else if (NodeName.Equals("JunctionStyle"))
            {
                JunctionStyle = JunctionStyleClass.ParseString(reader.ReadTextNodeValue(NodeName) ?? string.Empty);
            }
            else if (NodeName.Equals("Color"))
            {
                string s = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
                Color = s == null ? SKColors.Black : ColorsExtensions.ParseXmlStringToSKColor(s);
            }
            else if (NodeName.Equals("Segment"))
            {
                Segments.Add(reader.ReadClassData<NetSegment>(NodeName));
            }
            else if (NodeName.Equals("Junction"))
            {
                Junctions.Add(reader.ReadClassData<NetJunction>(NodeName));
            }
            else if (NodeName.Equals("Arrow"))
            {
                Arrows.Add(reader.ReadClassData<NetArrow>(NodeName));
            }
            else if (NodeName.Equals("Label"))
            {
                Labels.Add(reader.ReadClassData<NetLabel>(NodeName));
            }
            else
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Writes one element named localName whose children use the same names Import matches, so
        /// a written appearance can be imported again. Scalar values come first, then every
        /// segment, junction, arrow and label in list order.
        /// </summary>
        public void WriteXml(XmlWriter writer, string localName)
        {
            writer.WriteStartElement(localName);
            writer.WriteElementString("SegmentWidth", SegmentWidth.ToString());
            writer.WriteElementString("BorderWidth", BorderWidth.ToString());
            writer.WriteElementString("LabelStyle", LabelStyle.ToXmlString());
            writer.WriteElementString("ArrowStyle", ArrowStyle.ToXmlString());
            writer.WriteElementString("JunctionStyle", JunctionStyle.ToXmlString());
            // Color is written with the same helper family Import uses to parse it back.
            writer.WriteElementString("Color", ColorsExtensions.ToXmlString(Color));

            if (Segments != null)
            {
                foreach (var item in Segments)
                {
                    item.WriteXml(writer, "Segment");
                }
            }
            if (Junctions != null)
            {
                foreach (var item in Junctions)
                {
                    item.WriteXml(writer, "Junction");
                }
            }
            if (Arrows != null)
            {
                foreach (var item in Arrows)
                {
                    item.WriteXml(writer, "Arrow");
                }
            }
            if (Labels != null)
            {
                foreach (var item in Labels)
                {
                    item.WriteXml(writer, "Label");
                }
            }
            writer.WriteEndElement();
        }
        #endregion

        #region IEmbeddedSerializer Members

        /// <summary>
        /// Same field order as Read: the version short is skipped, widths, style bytes and color
        /// follow, then the four lists; ParentNet is cleared and ViewType reset to Design, so the
        /// parent must be reassigned afterward.
        /// </summary>
        public void ReadEmbeddedFormat(ProjectReader reader)
        {
            reader.ReadInt16();
            SegmentWidth = reader.ReadInt32();
            BorderWidth = reader.ReadInt32();
            // Label
            LabelStyle = (LabelStyle)reader.ReadByte();
            // Arrow
            ArrowStyle = (ArrowStyle)reader.ReadByte();
            //Junction
            JunctionStyle = (JunctionStyle)reader.ReadByte();
            Color = reader.ReadColor();
            reader.ReadList<NetSegment>(Segments);    // Segment objects
            reader.ReadList<NetJunction>(Junctions);  // Junction objects
            reader.ReadList<NetArrow>(Arrows);       // Arrow objects
            reader.ReadList<NetLabel>(Labels);      // Label objects
            ParentNet = null;
            ViewType = NetViewType.Design;
        }
        /// <summary>
        /// Same header as Write, but the lists go through WriteEmbeddedList; the result is the same
        /// 17-byte header plus the list byte counts.
        /// </summary>
        public int WriteEmbeddedFormat(ProjectWriter writer)
        {
            writer.Write(EmbeddedFILEVER);	// Marker for 'new format'		
            writer.Write(SegmentWidth);
            writer.Write(this.BorderWidth);

            // Label
            writer.Write((byte)LabelStyle);
            // Arrow
            writer.Write((byte)ArrowStyle);
            //Junction
            writer.Write((byte)JunctionStyle);
            writer.Write((uint)Color);
            int nByte = writer.WriteEmbeddedList<NetSegment>(Segments);    // Segment objects
            nByte += writer.WriteEmbeddedList<NetJunction>(Junctions);  // Junction objects
            nByte += writer.WriteEmbeddedList<NetArrow>(Arrows);       // Arrow objects
            nByte += writer.WriteEmbeddedList<NetLabel>(Labels);      // Label objects
            return 17 + nByte;
        }
        #endregion

        /// <summary>
        /// Carries the world-to-pixel mapping shared by the paint helpers: pixel = (world − offset)
        /// × zoom + margin, with left and top as the margins.
        /// </summary>
        struct NetLayout(double zoom, float xoff, float yoff, float left, float top)
        {
            internal double zoom = zoom;
            internal float xoff = xoff;
            internal float yoff = yoff;
            internal float left = left;
            internal float top = top;
        }

    }
}
