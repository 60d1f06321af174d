/*
 * Groups the overlay vectors and usage entries that make up one view, paints them and their
 * selection grips on a Skia canvas, and keeps a cached, scaled bounding rectangle for hit tests.
 * UpdateRegion rebuilds Bounds from the first vector's transformed path, the other vectors' paths
 * and their trailing hotspot regions. lastZoom and lastRotation are written only in GetDrawPath,
 * and the paint and hit-test methods compare them with the layout to tell when Bounds is stale.
 * Each added vector's UpdateStateChanged sets UpdateRequired, and that setter raises this view's
 * own event only when the flag flips. The view is loaded through Import and ReaderPostProcessing
 * and saved through WriteXml.
 */
using System;
using Avalonia.Media;
using EVRALIX.Draw;
using EVRALIX.Project.Layout;
using EVRALIX.Project.Overlays.VectorElements;
using SkiaSharp;
using System.Collections.Generic;
using System.Xml;
using EVRALIX.Xml;

namespace EVRALIX.Project.Overlays;

public sealed class AssociationView : IXmlReader, IXmlReaderPostProcessing
{
    /// <summary>
    /// Raised only from the UpdateRequired setter on a real change; ResetUpdateRequired clears the
    /// flag without raising it.
    /// </summary>
    public event EventHandler UpdateStateChanged;

    void OnUpdateStateChanged(EventArgs e)
    {
        UpdateStateChanged?.Invoke(this, e);
    }

    private readonly List<OverlayVector> vectors = [];

    private bool updateRequired;
    /// <summary>
    /// Zoom and rotation seen by the last GetDrawPath call; a mismatch with the current layout
    /// makes the paint and hit-test methods rebuild Bounds before using it.
    /// </summary>
    private double lastZoom;
    private Rotation lastRotation;

    public List<OverlayVector> Vectors => vectors;

    public List<Usage> Usages { get; set; } = [];

    /// <summary>
    /// Holds scaled, rotated coordinates without the scroll position or TopLeft applied; the
    /// selection painters add those when placing grips.
    /// </summary>
    public SKRect Bounds { get; set; }

    public bool UpdateRequired
    {
        get
        {
            return updateRequired;
        }
        set
        {
            // Comparing first means many vectors reporting changes in a row raise the event only
            // once, until the flag is reset.
            if(updateRequired != value)
            {
                updateRequired = value;
                OnUpdateStateChanged(EventArgs.Empty);
            }
        }
    }

    /// <summary>
    /// Writes the field directly, so no UpdateStateChanged is raised on reset, then clears each
    /// vector's own flag.
    /// </summary>
    public void ResetUpdateRequired()
    {
        updateRequired = false;
        for(int i = vectors.Count; --i >= 0; )
            vectors[i].ResetUpdateRequired();
    }

    /// <summary>
    /// Vectors are re-added through AddVector with notify false, so the copy subscribes to its
    /// cloned vectors' events without starting out flagged; lastZoom and lastRotation are not
    /// copied.
    /// </summary>
    public AssociationView Clone()
    {
        AssociationView view = new ();
        foreach(var vector in vectors)
            view.AddVector(vector.Clone(), false);
        foreach (var usage in Usages)
            view.Usages.Add(usage.Clone());
        view.Bounds = new SKRect(Bounds.Left, Bounds.Top, Bounds.Right, Bounds.Bottom);
        return view;
    }

    /// <summary>
    /// Set after grips are drawn; while true, the selection painters skip repainting the vectors
    /// with the temporary selection fill.
    /// </summary>
    internal bool Painted { get; set; }

    public AssociationView()
    {
    }

    /// <summary>
    /// Returns true on the first active usage that any entry in Usages matches by type and ID; an
    /// empty list on either side gives false.
    /// </summary>
    public bool HasUsage(List<UsageStruct> activeUsages)
    {
        for(int i = activeUsages.Count; --i>=0;)
        {
            var u = activeUsages[i];
            for(int j = Usages.Count; --j >= 0;)
            {
                if (Usages[j].HasUsage(u.UsageType, u.ID))
                    return true;
            }
        }
        return false;
    }

    public void Paint(ImageViewLayout layout)
    {
        for (int i = 0, n = vectors.Count; i < n; i++)
            vectors[i].Paint(layout);
    }

    public void PaintEditingSelected(ImageViewLayout layout)
    {
        for (int i = 0, n = vectors.Count; i < n; i++)
            vectors[i].PaintEditingSelected(layout);
    }

    public void PaintEditingSelectable(ImageViewLayout layout)
    {
        for (int i = 0, n = vectors.Count; i < n; i++)
            vectors[i].PaintEditingSelectable(layout);
    }

    public bool IsSelectablePoint(ref SKPointI point, Rotation rotation, SKPointI offset)
    {
        for (int i = 0, n = vectors.Count; i < n; i++)
            if (vectors[i].IsSelectablePoint(ref point, rotation, offset))
                return true;
        return false;
    }

    /// <summary>
    /// Needs at least one vector because vectors[0] is read; only that first vector's path is
    /// transformed here. The rotation about (5000, 5000) goes on first via PreConcat on identity,
    /// and PostConcat applies the scale after it, so a rotated point is then scaled by XScale and
    /// YScale.
    /// </summary>
    public SKPath GetDrawPath(ImageViewLayout layout)
    {
        var scale = layout.Scale;
        SKPath path = new (vectors[0].Path);
        var mat = SKMatrix.Identity;
        switch (layout.Rotation)
        {
            case Rotation.Rotated90:
                mat = mat.PreConcat(SKMatrix.CreateRotationDegrees(90, 5000f, 5000f));
                break;
            case Rotation.Rotated180:
                mat = mat.PreConcat(SKMatrix.CreateRotationDegrees(180, 5000f, 5000f));
                break;
            case Rotation.Rotated270:
                mat = mat.PreConcat(SKMatrix.CreateRotationDegrees(-90, 5000f, 5000f));
                break;
            case Rotation.None:
                break;
        }
        mat = mat.PostConcat(SKMatrix.CreateScale(scale.XScale, scale.YScale));
        path.Transform(ref mat);
        // Recording these marks Bounds as current for this zoom and rotation; the staleness checks
        // elsewhere depend on this.
        lastZoom = layout.Zoom;
        lastRotation = layout.Rotation;
        return path;
    }

    public void PaintSelected(ImageViewLayout layout, SelectionFillType selectionFillType)
    {
        if(layout.Canvas == null)
            return;

        float z = (float)layout.Zoom;
        // With no vectors there is no path to measure, so Bounds is emptied instead and the grips
        // collapse to a single point.
        if(lastZoom != layout.Zoom || lastRotation != layout.Rotation)
        {
            if (vectors.Count > 0)
                UpdateRegion(layout);
            else Bounds = default;
        }

        var canvas = layout.Canvas;
        // A fully transparent layout fill is swapped for the selection fill at alpha 50 just for
        // this paint, then restored so later painters see the layout unchanged.
        if(layout.FillColor.Alpha == 0)
        {
            var fillColor = layout.FillColor;
            var transparency = layout.Transparency;
            layout.FillColor = DefaultColors.SelectionFill.ToSKColor().AddAlpha(50);
            layout.Transparency = 50;
            if(!Painted)
            {
                foreach (var vector in vectors)
                    vector.Paint(layout);
            }
            layout.FillColor = fillColor;
            layout.Transparency = transparency;
        }

        var bounds = Bounds;
        // Half of an 8-pixel grip side, so each grip square is centred on a corner.
        int offset = 8 / 2;
        var scrollPosition = layout.ScrollPosition;
        var topLeft = layout.TopLeft;

        // Converts Bounds to canvas pixels; for example Left 200, scroll X 50, zoom 2 and TopLeft
        // X 10 give 200 - 100 + 10 = 110, so the left grips span 106 to 114.
        int left = (int)(bounds.Left - scrollPosition.X * z + topLeft.X);
        int top = (int)(bounds.Top - scrollPosition.Y * z + topLeft.Y);
        int right = left + (int)bounds.Width;
        int bottom = top + (int)bounds.Height;

        // Assembly selects the assembly grip colour, GroupItems the group item colour, and any
        // other fill type the component grip colour.
        SkiaSharp.SKColor color = selectionFillType == SelectionFillType.Assembly 
            ? DefaultColors.AssemblyGrip 
            : selectionFillType == SelectionFillType.GroupItems 
                ? DefaultColors.GroupItem 
                : DefaultColors.ComponentGrip;

        using SkiaSharp.SKPaint gripPaint = new()
        {
            Color = color,
            Style = SkiaSharp.SKPaintStyle.Fill
        };

        using SkiaSharp.SKPaint strokePaint = new()
        {
            Color = EVRALIX.Draw.Colors.Black.ToSKColor(),
            Style = SkiaSharp.SKPaintStyle.Stroke,
            StrokeWidth = 1
        };

        //top left
        var rect = RectangleExtensions.FromDiagonal(left - offset, top - offset, left + offset, top + offset);
        canvas.DrawRect(rect, gripPaint);
        canvas.DrawRect(rect, strokePaint);
        //bottom left
        rect = RectangleExtensions.FromDiagonal(left - offset, bottom - offset, left + offset, bottom + offset);
        canvas.DrawRect(rect, gripPaint);
        canvas.DrawRect(rect, strokePaint);
        //top right
        rect = RectangleExtensions.FromDiagonal(right - offset, top - offset, right + offset, top + offset);
        canvas.DrawRect(rect, gripPaint);
        canvas.DrawRect(rect, strokePaint);
        //bottom right
        rect = RectangleExtensions.FromDiagonal(right - offset, bottom - offset, right + offset, bottom + offset);
        canvas.DrawRect(rect, gripPaint);
        canvas.DrawRect(rect, strokePaint);

        // Lets the next selection paint skip the vector fill pass.
        Painted = true;
    }

    public void PaintSelectable(ImageViewLayout layout, bool isAssembly)
    {
        if (layout.Canvas == null)
            return;

        float z = (float)layout.Zoom;
        if (lastZoom != layout.Zoom || lastRotation != layout.Rotation)
        {
            if (vectors.Count > 0)
                UpdateRegion(layout);
            else Bounds = default;
        }

        var canvas = layout.Canvas;
        if (layout.FillColor.Alpha == 0)
        {
            var fillColor = layout.FillColor;
            var transparency = layout.Transparency;
            layout.FillColor = DefaultColors.SelectionFill.ToSKColor().AddAlpha(50);
            layout.Transparency = 50;
            if (!Painted)
            {
                foreach (var vector in vectors)
                    vector.Paint(layout);
            }
            layout.FillColor = fillColor;
            layout.Transparency = transparency;
        }

        var bounds = Bounds;
        int offset = 8 / 2;
        var scrollPosition = layout.ScrollPosition;
        var topLeft = layout.TopLeft;

        int left = (int)(bounds.Left - scrollPosition.X * z + topLeft.X);
        int top = (int)(bounds.Top - scrollPosition.Y * z + topLeft.Y);
        int right = left + (int)bounds.Width;
        int bottom = top + (int)bounds.Height;

        // A dashed outline marks the whole selectable region before the grips are drawn over its
        // corners.
        using (SkiaSharp.SKPaint strokePaint = new()
            {
                Color = EVRALIX.Draw.Colors.Black.ToSKColor(),
                Style = SkiaSharp.SKPaintStyle.Stroke,
                StrokeWidth = 1
            })
        {
            // The dash pattern is 2 pixels drawn, then 2 pixels skipped.
            strokePaint.PathEffect = SKPathEffect.CreateDash([2, 2], 0);
            canvas.DrawRect(new SKRect(left, top, right, bottom), strokePaint);
        }

        // Unlike PaintSelected, only assembly and component grip colours are used here, and the
        // grips below get a blue outline.
        SkiaSharp.SKColor color = isAssembly ? DefaultColors.AssemblyGrip : DefaultColors.ComponentGrip;



        using (SkiaSharp.SKPaint strokePaint = new()
        {
            Color = EVRALIX.Draw.Colors.Blue.ToSKColor(),
            Style = SkiaSharp.SKPaintStyle.Stroke,
            StrokeWidth = 1
        })
        using (SkiaSharp.SKPaint gripPaint = new()
        {
            Color = color,
            Style = SkiaSharp.SKPaintStyle.Fill,
        })
        {
            //top left
            var rect = RectangleExtensions.FromDiagonal(left - offset, top - offset, left + offset, top + offset);
            canvas.DrawRect(rect, gripPaint);
            canvas.DrawRect(rect, strokePaint);
            //bottom left
            rect = RectangleExtensions.FromDiagonal(left - offset, bottom - offset, left + offset, bottom + offset);
            canvas.DrawRect(rect, gripPaint);
            canvas.DrawRect(rect, strokePaint);
            //top right
            rect = RectangleExtensions.FromDiagonal(right - offset, top - offset, right + offset, top + offset);
            canvas.DrawRect(rect, gripPaint);
            canvas.DrawRect(rect, strokePaint);
            //bottom right
            rect = RectangleExtensions.FromDiagonal(right - offset, bottom - offset, right + offset, bottom + offset);
            canvas.DrawRect(rect, gripPaint);
            canvas.DrawRect(rect, strokePaint);
        }
        Painted = true;
    }

    public override string ToString()
    {
        return $"Overlay View: {vectors.Count} Vectors";
    }

    /// <summary>
    /// p must be in the same scaled space as Bounds; when the cache is stale and there are no
    /// vectors, this returns false without touching Bounds.
    /// </summary>
    public bool RegionContains(ImageViewLayout layout, SKPoint p)
    {
        if (lastZoom != layout.Zoom || lastRotation != layout.Rotation)
        {
            if (vectors.Count > 0)
                UpdateRegion(layout);
            else
                return false;
        }
        return Bounds.Contains(p);
    }

    /// <summary>
    /// Tests the cached Bounds as is, with no staleness check.
    /// </summary>
    public bool RegionContains(SKPoint p)
    {
        return Bounds.Contains(p);
    }

    /// <summary>
    /// Needs at least one vector, since Vectors[0] and GetDrawPath read the first one.
    /// </summary>
    public void UpdateRegion(ImageViewLayout layout)
    {
        Bounds = GetDrawPath(layout).TightBounds;
        var vector = Vectors[0];
        // Walks elements from the end and stops at the first one that is not an OverlayHotspot, so
        // only a trailing run of hotspots widens the region; for elements [line, hotspot,
        // hotspot], two rects are added.
        for (int k = vector.VectorElements.Count; --k >= 0;)
        {
            if (vector.VectorElements[k] is not OverlayHotspot elem)
                break;
            var rect = elem.GetRegionSpot(layout);
            // SKRect is a struct, so Bounds is copied, unioned and written back; calling Union on
            // the property would only change a temporary copy.
            var bounds = Bounds;
            bounds.Union(rect);
            Bounds = bounds;
        }
        // Counts down to 1 because vector 0 was handled above; these vectors add their
        // Path.TightBounds directly, without GetDrawPath's rotation and scale.
        for (int i = Vectors.Count; --i >= 1;)
        {
            vector = Vectors[i];
            var bounds = Bounds;
            bounds.Union(vector.Path.TightBounds);
            Bounds = bounds;
            for (int k = vector.VectorElements.Count; --k >= 0;)
            {
                if (vector.VectorElements[k] is not OverlayHotspot elem)
                    break;
                var rect = elem.GetRegionSpot(layout);
                bounds = Bounds;
                bounds.Union(rect);
                Bounds = bounds;
            }
        }
    }
    #region IXmlReader Members

    /// <summary>
    /// Returning false reports that the node was not consumed here; vectors are added with notify
    /// false so loading does not set UpdateRequired.
    /// </summary>
    bool IXmlReader.Import(MlReader reader, string NodeName)
    {
        switch (NodeName)
        {
            case "Vector":
                AddVector(reader.ReadClassData<OverlayVector>(NodeName), false);
                break;
            case nameof(Usage):
                Usages.Add(reader.ReadClassData<Usage>(NodeName));
                break;
            default:
                return false;
        }
        return true;
    }

    /// <summary>
    /// The subscription made here stays until RemoveVector detaches it; adding the same vector
    /// twice would subscribe the handler twice.
    /// </summary>
    public void AddVector(OverlayVector vector, bool notify)
    {
        vectors.Add(vector);
        vector.UpdateStateChanged += Vector_UpdateStateChanged;
        if (notify)
            UpdateRequired = true;
    }

    /// <summary>
    /// Always sets UpdateRequired, even when the vector was not in the list.
    /// </summary>
    public void RemoveVector(OverlayVector vector)
    {
        vector.UpdateStateChanged -= Vector_UpdateStateChanged;
        vectors.Remove(vector);
        UpdateRequired = true;
    }

    private void Vector_UpdateStateChanged(object sender, EventArgs e)
    {
        UpdateRequired = true;
    }

    /// <summary>
    /// Guarantees at least one Usage after loading, so a view read with no usage entries still gets
    /// a None entry with ID 0.
    /// </summary>
    void IXmlReaderPostProcessing.ReaderPostProcessing(MlReader reader)
    {
        if (Usages.Count == 0)
            Usages.Add(new Usage(UsageType.None, 0));
    }
    #endregion

    #region IXmlWriter Members

    /// <summary>
    /// Writes a View element holding every vector, then every usage, in list order.
    /// </summary>
    public void WriteXml(XmlWriter writer)
    {
        writer.WriteStartElement("View");
        for (int i = 0, n = vectors.Count; i < n; i++)
            vectors[i].WriteXml(writer);
        for (int i = 0, n = Usages.Count; i < n; i++)
            Usages[i].WriteXml(writer);
        writer.WriteEndElement();
    }

    #endregion

    public bool Contains(OverlayVector vector)
    {
        for (int i = vectors.Count; --i >= 0;)
            if (vectors[i] == vector)
                return true;
        return false;
    }

    internal void Scale(float scale, float yscale)
    {
        for (int i = vectors.Count; --i >= 0;)
            vectors[i].Scale(scale, yscale);
    }

    internal void GroupDragScale(SKPoint scalePoint, float scale, float yscale, float dragx, float dragy)
    {
        for (int i = vectors.Count; --i >= 0;)
            vectors[i].GroupDragScale(scalePoint, scale, yscale, dragx, dragy);
    }

    /// <summary>
    /// Sets preview scaling and drag values on each vector, marks it as scaling and rebuilds its
    /// path.
    /// </summary>
    internal void TempGroupDragScale(SKPoint scalePoint, float xscale, float yscale, float dragx, float dragy)
    {
        foreach (var path in vectors)
        {
            path.ScalePoint = scalePoint;
            path.XScale = xscale;
            path.YScale = yscale;
            path.XDrag = dragx;
            path.YDrag = dragy;
            path.IsScaling = true;
            path.UpdatePath();
        }
    }

    public void Invalidate()
    {
        foreach (var path in vectors)
            path.InvalidatePath();
    }

    public bool IsEditing
    {
        get
        {
            foreach (var vector in vectors)
                if (vector.IsEditing)
                    return true;
            return false;
        }
    }

    public bool IsEditingOrCreating
    {
        get
        {
            foreach (var vector in vectors)
                if (vector.IsEditingOrCreating)
                    return true;
            return false;
        }
    }

    public AbstractVectorElement? GetEditableElement(SKPointI mp, ImageViewLayout layout)
    {
        for (int i = 0, n = Vectors.Count; i < n; i++)
        {
            var elem = Vectors[i].GetEditableElement(mp, layout);
            if (elem != null)
                return elem;
        }
        return null;
    }

    /// <summary>
    /// Each vector is moved in layout-scale units and its path rebuilt; UpdateRegion runs after
    /// every vector, so once the loop ends Bounds covers all of them, and GetDrawPath also
    /// refreshes lastZoom and lastRotation.
    /// </summary>
    public void Drag(float x, float y, ImageViewLayout layout)
    {
        foreach (var vector in Vectors)
        {
            vector.Drag(x, y, layout.Scale);
            vector.UpdatePath();
            UpdateRegion(layout);
        }
    }

    public SKRect GetBounds()
    {
        // Sentinels start inverted so the first rectangle replaces them; for example, rects
        // (0,0,10,10) and (5,-2,20,8) give (0,-2,20,10).
        float l = float.MaxValue, r = float.MinValue, t = float.MaxValue, b = float.MinValue;
        foreach (var vector in vectors)
        {
            var rect = vector.GetBounds();
            if (rect.Left < l)
                l = rect.Left;
            if (rect.Right > r)
                r = rect.Right;
            if (rect.Top < t)
                t = rect.Top;
            if (rect.Bottom > b)
                b = rect.Bottom;
        }
        // If no vector was seen, the sentinels are still in place and an empty default rectangle
        // is returned.
        if (l == float.MaxValue || r == float.MinValue || t == float.MaxValue || b == float.MinValue)
            return default;
        else
            return new SKRect(l, t, r, b);
    }
}
