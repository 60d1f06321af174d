/*
 * Holds a list of vector elements that together form one overlay shape, merges them into one
 * SKPath and paints that path on a layout canvas with fill, optional outline and edit markers.
 * Element events are forwarded: an element's update-state change marks this vector as needing
 * update, and an element invalidation rebuilds the path and raises Invalidated. The path is
 * rebuilt by UpdatePath, lazily in Paint, after XML loading and after scaling. Painting and hit
 * tests pass the path through TransformPath, which reads the static DPI scale that Paint sets, so
 * all instances share that scale.
 */
using Avalonia.Controls;
using EVRALIX.Draw;
using EVRALIX.Project.Layout;
using EVRALIX.Project.Overlays.VectorElements;
using EVRALIX.Xml;
using SkiaSharp;
using System;
using System.Collections.Generic;
using System.Xml;
using static EVRALIX.Project.Overlays.VectorElements.DashStyle;

namespace EVRALIX.Project.Overlays
{
    public sealed class OverlayVector : IXmlReader, IXmlReaderPostProcessing
    {
        /// <summary>
        /// Raised by Invalidate, which Element_Invalidated calls after any element invalidates, so
        /// listeners can redraw.
        /// </summary>
        public event EventHandler? Invalidated;
        // Raise the event.
        private void OnInvalidated(EventArgs e)
        {
            Invalidated?.Invoke(this, e);
        }

        /// <summary>
        /// Raised only when UpdateRequired actually flips value; ResetUpdateRequired clears the
        /// flag without raising it.
        /// </summary>
        public event EventHandler? UpdateStateChanged;

        private void OnUpdateStateChanged(EventArgs e)
        {
            UpdateStateChanged?.Invoke(this, e);
        }

        #region Appearance and update state
        public List<AbstractVectorElement> VectorElements { get { return vectorElements; } }
        /// <summary>
        /// The combined path of all elements, which can be stale after InvalidatePath until
        /// UpdatePath runs.
        /// </summary>
        public SKPath Path { get { return path; } }
        public bool IsClosed { get { return isClosed; } }
        /// <summary>
        /// Each appearance setter below marks UpdateRequired only when the value changes, so
        /// assigning the same value leaves the update state and its event untouched.
        /// </summary>
        private bool isOutlined = false;
        public bool IsOutlined
        {
            get { return isOutlined; }
            set
            {
                if (isOutlined != value)
                {
                    isOutlined = value;
                    UpdateRequired = true;
                }
            }
        }
        public SKColor OutlineColor
        {
            get { return outlineColor; }
            set
            {
                if (outlineColor != value)
                {
                    outlineColor = value;
                    UpdateRequired = true;
                }
            }
        }
        public float OutlineWidth
        {
            get { return outlineWidth; }
            set
            {
                if (outlineWidth != value)
                {
                    outlineWidth = value;
                    UpdateRequired = true;
                }
            }
        }
        private VectorElements.DashStyle outlineLineType = Solid;
        public VectorElements.DashStyle OutlineLineType
        {
            get { return outlineLineType; }
            set
            {
                if (outlineLineType != value)
                {
                    outlineLineType = value;
                    UpdateRequired = true;
                }
            }
        }

        /// <summary>
        /// Becomes true once any appearance setting or element changes; element changes arrive
        /// through Element_UpdateStateChanged.
        /// </summary>
        private bool updateRequired = false;
        public bool UpdateRequired
        {
            get { return updateRequired; }
            set
            {
                if (updateRequired != value)
                {
                    updateRequired = value;
                    OnUpdateStateChanged(EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Clears the field directly rather than through the setter, so UpdateStateChanged is not
        /// raised, then clears each element's own flag.
        /// </summary>
        public void ResetUpdateRequired()
        {
            updateRequired = false;
            int k = vectorElements.Count;
            while (--k >= 0)
            {
                vectorElements[k].ResetUpdateRequired();
            }
        }

        #endregion

        /// <summary>
        /// Scans from the last element to the first, so when several elements are creating or
        /// editing, the one latest in the list is returned; null when none is.
        /// </summary>
        public AbstractVectorElement? EditingElement
        {
            get
            {
                int k = vectorElements.Count;
                while (--k >= 0)
                {
                    if (vectorElements[k].IsCreating || vectorElements[k].IsEditing)
                    {
                        return vectorElements[k];
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// Private fields are copied through the object initializer, and each element is cloned and
        /// added without notify, so the copy starts with UpdateRequired false and its own element
        /// subscriptions. The scaling properties and event subscribers are not copied, and
        /// invalidPath keeps its default of true, so the copy's first Paint rebuilds its path.
        /// </summary>
        public OverlayVector Clone()
        {
            OverlayVector copyVector = new OverlayVector
            {
                isClosed = IsClosed,
                isOutlined = IsOutlined,
                outlineColor = outlineColor,
                outlineWidth = outlineWidth,
                outlineLineType = outlineLineType
            };
            foreach (AbstractVectorElement element in vectorElements)
            {
                copyVector.AddElement(element.Clone(), false);
            }
            // Copying the path lets paint methods that do not check invalidPath draw the copy at
            // once.
            if (path != null)
            {
                copyVector.path = new SKPath(path);
            }
            return copyVector;
        }

        /// <summary>
        /// Whether the path that defines this image is closed
        /// </summary>
        private bool isClosed = true;

        /// <summary>
        /// Defaults to transparent, so turning IsOutlined on without setting a colour strokes
        /// nothing visible.
        /// </summary>
        private SKColor outlineColor = SKColors.Transparent;

        private float outlineWidth = 1.0f;

        /// <summary>
        /// The collection of sub overlays that make up the overlay
        /// </summary>
        private readonly List<AbstractVectorElement> vectorElements = new List<AbstractVectorElement>();

        /// <summary>
        /// A path built from the sub paths, IsClosed and Transformations of the overlay
        /// </summary>
        private SKPath path = new SKPath();

        /// <summary>
        /// Starts true so the first Paint builds the path; InvalidatePath sets it and UpdatePath
        /// clears it. Only Paint checks it.
        /// </summary>
        private bool invalidPath = true;

        /// <summary>
        /// Message handed to the reader when a VectorElement node is read.
        /// </summary>
        internal readonly string Error_VectorElement = "Error - VectorElement Read Error";

        public OverlayVector() { }

        /// <summary>
        /// True if any element is editing; Paint uses this to force the outline while editing.
        /// </summary>
        public bool IsEditing
        {
            get
            {
                int k = vectorElements.Count;
                while (--k >= 0)
                {
                    if (vectorElements[k].IsEditing)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// True if any element is still being created.
        /// </summary>
        public bool IsCreating
        {
            get
            {
                int k = vectorElements.Count;
                while (--k >= 0)
                {
                    if (vectorElements[k].IsCreating)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// Gives the same result as EditingElement being non-null.
        /// </summary>
        public bool IsEditingOrCreating
        {
            get
            {
                foreach (var entry in vectorElements)
                {
                    if (entry.IsEditing || entry.IsCreating)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// Used by the Rectangle Tool to draw the vector as a point an edit rectangle 
        /// has the width or height of 0 (Done when adding a rectangle)
        /// </summary>
        public void Paint(ImageViewLayout layout)
        {
            // Rebuilds the path only when marked invalid; element invalidations already rebuild it
            // eagerly through Element_Invalidated.
            if (invalidPath) UpdatePath();
            // Stores the layout's scale in the static DPI that TransformPath reads, so paint
            // methods called afterwards on any instance use this scale.
            DPI = layout.Scale;
            SKCanvas? canvas = layout.Canvas;
            if (canvas is null) return;
            // Hotspots with zero width or height are drawn on their own here, before the path,
            // with the group scaling preview applied while IsScaling is set. Example: a hotspot of
            // size 0 by 20 takes this branch, one of 10 by 20 does not.
            foreach (AbstractVectorElement element in vectorElements)
            {
                if (element is OverlayHotspot hotspot && (hotspot.Size.Width == 0 || hotspot.Size.Height == 0))
                {
                    if (IsScaling)
                    {
                        hotspot.PaintScaled(canvas, layout, layout.FillColor, ScalePoint, XScale, YScale, XDrag, YDrag);
                    }
                    else
                    {
                        hotspot.Paint(canvas, layout, layout.FillColor);
                    }
                }
            }
            // Returning on an empty path still leaves the hotspots above drawn, but skips fill,
            // outline and vertex markers.
            if (path is null || path.PointCount == 0) return;
            // The offset here is the layout's ViewPosition, whereas the other paint methods
            // compute theirs from scroll position, top-left and zoom.
            using (SKPath transformedpath = TransformPath(path, layout.Rotation, layout.ViewPosition))
            {
                // Fill alpha comes from layout.Transparency and replaces the alpha of the layout's
                // fill colour.
                using (SKPaint fillPaint = new SKPaint() { Style = SKPaintStyle.Fill, Color = layout.FillColor.WithAlpha((byte)layout.Transparency), IsAntialias = true })
                {
                    canvas.DrawPath(transformedpath, fillPaint);
                }
                // The outline is drawn when this vector asks for it, when the layout asks for all
                // outlines, or while any element is being edited, using this vector's colour,
                // width and dash style.
                if (IsOutlined || layout.DrawOutline || IsEditing)
                {
                    using SKPaint strokePaint = new SKPaint
                    {
                        Style = SKPaintStyle.Stroke,
                        Color = OutlineColor,
                        StrokeWidth = OutlineWidth,
                        PathEffect = OutlineLineType.ToPathEffect(),
                        IsAntialias = true
                    };
                    canvas.DrawPath(transformedpath, strokePaint);
                }
            }
            // Vertex markers are 4 by 4 black squares centred on the stored polygon points, drawn
            // without passing through TransformPath.
            foreach (AbstractVectorElement ve in vectorElements)
            {
                if (ve is OverlayPolygon polygon)
                {
                    if (ve.IsEditing)
                    {
                        foreach (SKPoint point in polygon.Points)
                        {
                            SKRect rect = new SKRect(point.X - 2, point.Y - 2, point.X + 2, point.Y + 2);
                            using SKPaint strokePaint = new SKPaint { Style = SKPaintStyle.Stroke, Color = SKColors.Black, StrokeWidth = 1.0f, IsAntialias = true };
                            canvas.DrawRect(rect, strokePaint);
                        }
                    }
                    // While creating, only the last point in the list is marked, so the polygon
                    // needs at least one point at this stage.
                    if (ve.IsCreating)
                    {
                        List<SKPoint> points = polygon.Points;
                        SKPoint mousePoint = points[points.Count - 1];
                        SKRect rect = new SKRect(mousePoint.X - 2, mousePoint.Y - 2, mousePoint.X + 2, mousePoint.Y + 2);
                        using SKPaint strokePaint = new SKPaint { Style = SKPaintStyle.Stroke, Color = SKColors.Black, StrokeWidth = 1.0f, IsAntialias = true };
                        canvas.DrawRect(rect, strokePaint);
                    }
                }
            }
        }

        /// <summary>
        /// Builds one matrix and applies it to a copy, leaving orgPath untouched.
        /// SKMatrix.Concat(a, b) applies b first, so points are rotated about the fixed pivot
        /// 5000,5000, then scaled by DPI, then translated by offset. Example with no rotation, DPI
        /// scale 2 by 2 and offset 10,20: point 100,200 becomes 200,400 and then 210,420. The
        /// caller owns and must dispose the returned path.
        /// </summary>
        private static SKPath TransformPath(SKPath orgPath, Layout.Rotation rotation, SKPoint offset)
        {
            SKPath outPath = new SKPath(orgPath);
            SKMatrix matrix = SKMatrix.CreateIdentity();
            switch (rotation)
            {
                case Layout.Rotation.Rotated90:
                    matrix = SKMatrix.CreateRotationDegrees(90.0f, 5000, 5000);
                    break;
                case Layout.Rotation.Rotated180:
                    matrix = SKMatrix.CreateRotationDegrees(180.0f, 5000, 5000);
                    break;
                case Layout.Rotation.Rotated270:
                    matrix = SKMatrix.CreateRotationDegrees(-90.0f, 5000, 5000);
                    break;
                case Layout.Rotation.None:
                default:
                    break;
            }
            matrix = SKMatrix.Concat(SKMatrix.CreateScale(DPI.XScale, DPI.YScale), matrix);
            matrix = SKMatrix.Concat(SKMatrix.CreateTranslation(offset.X, offset.Y), matrix);
            outPath.Transform(matrix);
            return outPath;
        }

        /// <summary>
        /// On a hit, point is moved onto the matched path point. Points are tested from last to
        /// first, so when hit boxes overlap the later point wins.
        /// </summary>
        public bool IsSelectablePoint(ref SKPointI point, Layout.Rotation rotation, SKPointI offset)
        {
            // Hit testing runs through the same transform as painting, so point must be given in
            // the same space as the painted path.
            using (SKPath transformedpath = TransformPath(path, rotation, new SKPoint(offset.X, offset.Y)))
            {
                SKPoint[] points = transformedpath.Points;
                int k = points.Length;
                while (--k >= 0)
                {
                    // Each path point is rounded, then given a 4 by 4 hit box; SKRectI.Contains
                    // includes the left and top edges but not right and bottom. Example: path
                    // point 10.6,5.2 rounds to 11,5 with box 9..13 by 3..7, so a click at 9,3 hits
                    // and is snapped to 11,5, while 13,5 misses.
                    SKPointI intPoint = new SKPointI((int)Math.Round(points[k].X), (int)Math.Round(points[k].Y));
                    SKRectI intRect = new SKRectI(intPoint.X - 2, intPoint.Y - 2, intPoint.X + 2, intPoint.Y + 2);
                    if (intRect.Contains(point.X, point.Y))
                    {
                        point = intPoint;
                        return true;
                    }
                }
                return false;
            }
        }

        public void PaintEditingSelected(ImageViewLayout layout)
        {
            if (path is null) return;
            SKCanvas? canvas = layout.Canvas;
            if (canvas is null) return;
            // Converts the scroll position into a canvas offset: canvas top-left minus scroll
            // position times zoom. Example: top-left 50,30, scroll 100,40 and zoom 2 give offset
            // -150,-50.
            SKPoint worldOrg = layout.ScrollPosition;
            SKPoint canvasOrg = layout.TopLeft;
            double zoomScale = layout.Zoom;
            SKPoint offset = new SKPoint(
                Convert.ToSingle(canvasOrg.X - (worldOrg.X * zoomScale)),
                Convert.ToSingle(canvasOrg.Y - (worldOrg.Y * zoomScale)));

            using (SKPath transformedpath = TransformPath(path, layout.Rotation, offset))
            {
                using (SKPaint strokePaint = new SKPaint { Style = SKPaintStyle.Stroke, Color = SKColors.Black, StrokeWidth = 1.0f, IsAntialias = true })
                {
                    canvas.DrawPath(transformedpath, strokePaint);
                }
            }

            // Each element draws its own selection points with the shared DPI and the same offset,
            // so they line up with the outline drawn above.
            int k = vectorElements.Count;
            while (--k >= 0)
            {
                vectorElements[k].PaintSelectionPoints(canvas, DPI, offset, false);
            }

        }

        /// <summary>
        /// Draws a width-2 black dotted outline using the same offset calculation as
        /// PaintEditingSelected, without selection points.
        /// </summary>
        public void PaintEditingSelectable(ImageViewLayout layout)
        {
            if (path is null || layout.Canvas is null) return;

            SKPoint worldOrg = layout.ScrollPosition;
            SKPoint canvasOrg = layout.TopLeft;
            double zoomScale = layout.Zoom;
            SKPoint offset = new SKPoint(
                Convert.ToSingle(canvasOrg.X - (worldOrg.X * zoomScale)),
                Convert.ToSingle(canvasOrg.Y - (worldOrg.Y * zoomScale)));

            using (SKPath transformedPath = TransformPath(path, layout.Rotation, offset))
            {
                using SKPaint strokePaint = new SKPaint
                {
                    Style = SKPaintStyle.Stroke,
                    Color = SKColors.Black,
                    StrokeWidth = 2.0f,
                    PathEffect = Dot.ToPathEffect(),
                    IsAntialias = true
                };
                layout.Canvas.DrawPath(transformedPath, strokePaint);
            }
        }

        /// <summary>
        /// A Point Pin is two squares: One filled and one with a stroke black.
        /// </summary>
        /// <param name="canvas"></param>
        /// <param name="point"></param>
        public static void DrawPointPin(SKCanvas canvas, SKPoint point)
        {
            // A 2 by 2 square centred on point; the black fill is drawn over the black stroke of
            // the same rectangle.
            SKRect rect = new SKRect(point.X - 1, point.Y - 1 , point.X + 1, point.Y + 1);
            using (SKPaint strokePaint = new SKPaint { Style = SKPaintStyle.Stroke, Color = SKColors.Black, StrokeWidth = 1.0f, IsAntialias = true })
            {
                canvas.DrawRect(rect, strokePaint);
            }
            using (SKPaint fillPaint = new SKPaint { Style = SKPaintStyle.Fill, Color = SKColors.Black, IsAntialias = true })
            {
                canvas.DrawRect(rect, fillPaint);
            }

        }

        /// <summary>
        /// Paints the path as a dotted green outline.
        /// </summary>
        public void PaintSelectable(ImageViewLayout layout)
        {
            // Uses the same scroll, top-left and zoom offset as PaintEditingSelected; the path is
            // not rebuilt here even when marked invalid.
            if (path is null || layout.Canvas is null) return;
            SKPoint worldOrg = layout.ScrollPosition;
            SKPoint canvasOrg = layout.TopLeft;
            double zoomScale = layout.Zoom;
            SKPoint offset = new SKPoint(
                Convert.ToSingle(canvasOrg.X - (worldOrg.X * zoomScale)),
                Convert.ToSingle(canvasOrg.Y - (worldOrg.Y * zoomScale)));

            using (SKPath transformedPath = TransformPath(path, layout.Rotation, offset))
            {
                using SKPaint strokePaint = new SKPaint
                {
                    Style = SKPaintStyle.Stroke,
                    Color = SKColors.Green,
                    StrokeWidth = 5.0f,
                    PathEffect = Dot.ToPathEffect(),
                    IsAntialias = true
                };
                layout.Canvas.DrawPath(transformedPath, strokePaint);
            }
        }

        #region Mouse Actions

        /// <summary>
        /// Mouse moves set drag offsets for VectorElements that are IsCreating or IsEditing
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        public void Drag(float x, float y, Scale scale)
        {
            // Dividing by the scale turns the pointer movement into model units before each
            // element receives it. Example: x of 10 with XScale 2 gives an offset of 5.
            float xOffset = x / scale.XScale;
            float yOffset = y / scale.YScale;
            int k = vectorElements.Count;
            while (--k >= 0)
            {
                vectorElements[k].Drag(xOffset, yOffset);
            }
        }

        public void SetCursorByPoint(Control control)
        {
            // Every editing element is asked to set the cursor, visited from last to first.
            int k = vectorElements.Count;
            while (--k >= 0)
            {
                if (vectorElements[k].IsEditing)
                {
                    vectorElements[k].SetCursor(control);
                }
            }
        }

        #endregion

        public override string ToString()
        {
            return String.Format("Vector: {0} Elements", vectorElements.Count);
        }

        #region Xml Methods

        /// <summary>
        /// Dispatches on the child node name and sets fields directly, bypassing the setters so
        /// loading does not mark the vector as needing update. Returns false for an unrecognised
        /// name, true otherwise.
        /// </summary>
        bool IXmlReader.Import(MlReader reader, string NodeName)
        {
            if (NodeName.Equals("VectorElement"))
            {
                // Each VectorElement node's children are passed to ImportVectorElement, which adds
                // the element it reads.
                reader.ReadData(ImportVectorElement, NodeName, Error_VectorElement);
            }
            else if (NodeName.Equals("IsClosed"))
            {
                isClosed = reader.ReadBooleanNodeValue(NodeName);
            }
            else if (NodeName.Equals("IsOutlined"))
            {
                isOutlined = reader.ReadBooleanNodeValue(NodeName);
            }
            else if (NodeName.Equals("OutlineColor"))
            {
                outlineColor = ParseData.ReadSKColorNodeValue(reader, NodeName);
            }
            else if (NodeName.Equals("OutlineWidth"))
            {
                outlineWidth = reader.ReadFloatNodeValue(NodeName);
            }
            else if (NodeName.Equals("OutlineLineType"))
            {
                // Enum.Parse throws ArgumentException for text matching no DashStyle name,
                // including the empty string used when the node has no text.
                outlineLineType = (DashStyle)Enum.Parse(typeof(DashStyle), reader.ReadTextNodeValue(NodeName) ?? String.Empty);
            }
            else
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Maps the node name to an element type; some types read themselves in a constructor
        /// taking the reader, others through ReadClassData. Elements are added without notify, and
        /// the path is not rebuilt until ReaderPostProcessing.
        /// </summary>
        private bool ImportVectorElement(MlReader reader, string NodeName)
        {
            if (NodeName.Equals("Rectangle"))
            {
                AddElement(new VectorElements.OverlayRectangle(reader, NodeName), false);
            }
            else if (NodeName.Equals("Ellipse"))
            {
                AddElement(new VectorElements.OverlayEllipse(reader, NodeName), false);
            }
            else if (NodeName.Equals("Line"))
            {
                AddElement(reader.ReadClassData<VectorElements.OverlayLine>(NodeName), false);
            }
            else if (NodeName.Equals("Arc"))
            {
                AddElement(new VectorElements.OverlayArc(reader, NodeName), false);
            }
            else if (NodeName.Equals("Curve"))
            {
                AddElement(reader.ReadClassData<VectorElements.OverlayCurve>(NodeName), false);
            }
            else if (NodeName.Equals("Bezier"))
            {
                AddElement(reader.ReadClassData<VectorElements.OverlayCubicBezier>(NodeName), false);
            }
            else if (NodeName.Equals("Polygon"))
            {
                AddElement(reader.ReadClassData<VectorElements.OverlayPolygon>(NodeName), false);
            }
            else if (NodeName.Equals("Hotspot"))
            {
                AddElement(new VectorElements.OverlayHotspot(reader, NodeName), false);
            }
            else
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Subscribes to the element's events so its changes reach this vector; notify false, as
        /// used by loading and cloning, adds without flagging an update. The path is not rebuilt
        /// here.
        /// </summary>
        public void AddElement(AbstractVectorElement element, bool notify)
        {
            vectorElements.Add(element);
            element.Invalidated += Element_Invalidated;
            element.UpdateStateChanged += Element_UpdateStateChanged;
            if (notify) UpdateRequired = true;
        }

        /// <summary>
        /// Passes an element's change upward; the setter raises this vector's event only if the
        /// flag was not already set.
        /// </summary>
        private void Element_UpdateStateChanged(object? sender, EventArgs e)
        {
            UpdateRequired = true;
        }

        /// <summary>
        /// List.Remove drops only the first matching reference and does nothing if the element is
        /// absent, yet UpdateRequired is set in either case.
        /// </summary>
        public void RemoveElement(AbstractVectorElement element)
        {
            element.Invalidated -= Element_Invalidated;
            element.UpdateStateChanged -= Element_UpdateStateChanged;
            vectorElements.Remove(element);
            UpdateRequired = true;
        }

        /// <summary>
        /// Rebuilds the path before notifying listeners, so handlers of Invalidated see the current
        /// shape.
        /// </summary>
        private void Element_Invalidated(object? sender, EventArgs e)
        {
            UpdatePath();
            Invalidate();
        }

        /// <summary>
        /// Only flags the path; the rebuild happens at the next Paint.
        /// </summary>
        public void InvalidatePath()
        {
            invalidPath = true;
        }

        public void Invalidate()
        {
            OnInvalidated(EventArgs.Empty);
        }

        /// <summary>
        /// Elements are written first, each wrapped in a VectorElement node, followed by the
        /// settings under the same names Import reads back.
        /// </summary>
        public void WriteXml(XmlWriter writer)
        {
            writer.WriteStartElement("Vector");
            for (int i = vectorElements.Count, k = 0; k < i; k++)
            {
                WriteVectorElement(writer, vectorElements[k]);
            }
            writer.WriteElementString("IsClosed", isClosed.ToString());
            writer.WriteElementString("IsOutlined", IsOutlined.ToString());
            writer.WriteElementString("OutlineColor", outlineColor.ToXmlString());
            writer.WriteElementString("OutlineWidth", OutlineWidth.ToString());
            // The dash style is written by enum name so Enum.Parse in Import can restore it.
            writer.WriteElementString("OutlineLineType", OutlineLineType.ToString());
            writer.WriteEndElement();

        }

        static private void WriteVectorElement(XmlWriter writer, AbstractVectorElement element)
        {
            writer.WriteStartElement("VectorElement");
            element.WriteXml(writer);
            writer.WriteEndElement();

        }
        #endregion

        /// <summary>
        /// Runs after all nodes are read, building the path once from the loaded elements and the
        /// IsClosed setting.
        /// </summary>
        void IXmlReaderPostProcessing.ReaderPostProcessing(MlReader reader)
        {
            UpdatePath();
        }

        #region Group ReScale support

        /// <summary>
        /// Group rescale preview state: while IsScaling is true, UpdatePath and zero-size hotspot
        /// painting apply ScalePoint, the scale factors and the drag offsets.
        /// </summary>
        public SKPoint ScalePoint { get; set; }
        public bool IsScaling { get; set; }
        public float XScale { get; set; }
        public float YScale { get; set; }
        public float XDrag { get; set; }
        public float YDrag { get; set; }

        /// <summary>
        /// Resets and refills the path in list order, so all elements share one path; SKPath.Close
        /// closes only the current, last contour, and only when isClosed is set. Finally clears
        /// invalidPath so Paint does not rebuild again.
        /// </summary>
        public void UpdatePath()
        {
            path.Reset();
            int k = vectorElements.Count;
            if (IsScaling)
            {
                for (int i = 0; i < k; i++)
                {
                    vectorElements[i].AddScaledVectorToPath(path, ScalePoint, XScale, YScale, XDrag, YDrag);
                }
            }
            else
            {
                for (int i = 0; i < k; i++)
                {
                    vectorElements[i].AddVectorToPath(path);
                }
            }
            if (isClosed)
            {
                path.Close();
            }
            invalidPath = false;
        }

        /// <summary>
        /// Linear search comparing each entry with ==, from last to first.
        /// </summary>
        public bool Contains(AbstractVectorElement element)
        {
            int k = vectorElements.Count;
            while (--k >= 0)
            {
                if (vectorElements[k] == element)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Scales each element by the factors, then rebuilds the path at once so painting reflects
        /// it without InvalidatePath.
        /// </summary>
        public void Scale(float xscale, float yscale)
        {
            int k = vectorElements.Count;
            while (--k >= 0)
            {
                vectorElements[k].Scale(xscale, yscale);
            }
            UpdatePath();
        }

        /// <summary>
        /// Clearing IsScaling first ends the preview, so the rebuild below uses the plain element
        /// paths after each element has applied the scale and drag itself.
        /// </summary>
        public void GroupDragScale(SKPoint scalePoint, float xscale, float yscale, float dragx, float dragy)
        {
            IsScaling = false;
            int k = vectorElements.Count;
            while (--k >= 0)
            {
                vectorElements[k].GroupDragScale(scalePoint, xscale, yscale, dragx, dragy);
            }
            UpdatePath();
        }

        #endregion

        /// <summary>
        /// Returns the first element in list order under mp. Hotspots are tested against their
        /// region rectangle; other elements get a fresh path transformed with rotation and DPI but
        /// a zero offset, so mp is compared in that unoffset space, and SKPath.Contains tests the
        /// filled area rather than the stroke.
        /// </summary>
        internal AbstractVectorElement? GetEditableElement(SKPointI mp, ImageViewLayout layout)
        {
            foreach (var entry in vectorElements)
            {
                if (entry is OverlayHotspot hotspot)
                {
                    SKRect rect = hotspot.GetRegionSpot(layout);
                    if (rect.Contains(mp.X, mp.Y))
                    {
                        return entry;
                    }
                }
                else
                {
                    using (SKPath vectorPath = new SKPath())
                    {
                        entry.AddVectorToPath(vectorPath);
                        using (SKPath outPath = TransformPath(vectorPath, layout.Rotation, SKPoint.Empty))
                        {
                            if (outPath.Contains(mp.X, mp.Y))
                            {
                                return entry;
                            }
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Unions the element bounds by tracking extremes. Example: element bounds 0,0,10,5 and
        /// 4,-2,8,3 give 0,-2,10,5. With no elements the sentinels survive and SKRect.Empty is
        /// returned.
        /// </summary>
        public SKRect GetBounds()
        {
            float minX = float.MaxValue, maxX = float.MinValue;
            float minY = float.MaxValue, maxY = float.MinValue;

            foreach (var element in vectorElements)
            {
                SKRect bounds = element.GetBounds();
                if (bounds.Left < minX) minX = bounds.Left;
                if (bounds.Right > maxX) maxX = bounds.Right;
                if (bounds.Top < minY) minY = bounds.Top;
                if (bounds.Bottom > maxY) maxY = bounds.Bottom;
            }

            if (minX == float.MaxValue || maxX == float.MinValue || minY == float.MaxValue || maxY == float.MinValue)
            {
                return SKRect.Empty;
            }
            return new SKRect(minX, minY, maxX, maxY);
        }

        /// <summary>
        /// Static, so one scale is shared by every OverlayVector; Paint overwrites it and every
        /// transform afterwards uses the latest value.
        /// </summary>
        public static Scale DPI { get; set; } = EVRALIX.Draw.Scale.Empty;

    }
}
