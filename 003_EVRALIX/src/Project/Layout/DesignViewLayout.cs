/*
 * Renders a hierarchical design (HierData) onto a Skia canvas and hit-tests canvas points against
 * object appearances, their ports and net segments. Hover updates Selectable, and a click updates
 * Selected, SelectedObjects and the design's selected object. After a click,
 * NotifySelectionChanged rebuilds three paint lists from SelectedObjects, and Paint draws them
 * over the design through PaintMultiSelection. BeginSelectionUpdate and EndSelectionUpdate nest a
 * counter that defers those notifications. The HierData's RefreshRequired event is forwarded as a
 * view change and unsubscribed on dispose.
 */
using EVRALIX.Project.Design;
using EVRALIX.Project.Design.nets;
using EVRALIX.Project.IDs;
using EVRALIX.Project.Types;
using EVRALIX.Project.Views;

namespace EVRALIX.Project.Layout
{
    public class DesignViewLayout : ViewLayout
    {
        /// <summary>
        /// The view details' View cast to HierData; null when the view is not a HierData, in which
        /// case Paint and both hit tests return early.
        /// </summary>
        private HierData? hierData;
        /// <summary>
        /// Nesting depth of BeginSelectionUpdate calls; while above zero, NotifySelectionChanged
        /// only records that a notification is pending.
        /// </summary>
        private int selectionUpdateCount;
        /// <summary>
        /// Set when a notification arrives during a suspended update, so the outermost
        /// EndSelectionUpdate raises a single deferred notification.
        /// </summary>
        private bool selectionChangedPending;

        public event EventHandler? SelectionChanged;

        /// <summary>
        /// Created here for both constructors; the client-size constructor assigns yet another new
        /// collection.
        /// </summary>
        public EVRALIX.Collections.SelectedObjects.SelectedObjectCollection2? SelectedObjects { get; private set; } = new();

        protected virtual void OnSelectionChanged(EventArgs e)
            => SelectionChanged?.Invoke(this, e);
        public override ProjectViewType ViewType => ProjectViewType.Design;
        public HierData? HierData { get => hierData; set => hierData = value; }

        /// <summary>
        /// Appearances of selected design objects, filled by RebuildPaintLists without duplicates
        /// and drawn by PaintMultiSelection.
        /// </summary>
        public List<ObjectAppearance> SelectedAppearances { get; private set; } = new();
        /// <summary>
        /// Selected ports; each is drawn by highlighting its parent object's appearance.
        /// </summary>
        public List<Port> SelectedPorts { get; private set; } = new();
        /// <summary>
        /// Appearances of selected nets, repainted one by one in PaintMultiSelection with Selected
        /// pointed at each.
        /// </summary>
        public List<NetAppearance> SelectedNetAppearances { get; private set; } = new();

        /// <summary>
        /// Constructor for a layout bound to a canvas control; subscribing to RefreshRequired makes
        /// model refreshes raise this layout's view-changed event.
        /// </summary>
        public DesignViewLayout(ProjectData design, Workbench.WorkbenchDiagnostic diagnostic, Workbench.Session.WorkbenchSession session, ViewDetails viewDetails, IViewCanvas viewControl, DesignViewMode viewMode) :
            base(design, diagnostic, session, viewControl, viewMode)
        {
            _view = viewDetails;

            hierData = _view.View as HierData;
            if (hierData != null)
            {
                hierData.RefreshRequired += HierData_RefreshRequired;
            }

        }

        /// <summary>
        /// Constructor for a layout sized by a client size instead of a canvas control; otherwise
        /// it wires HierData the same way.
        /// </summary>
        public DesignViewLayout(ProjectData design, Workbench.WorkbenchDiagnostic diagnostic, Workbench.Session.WorkbenchSession session, ViewDetails viewDetails, SkiaSharp.SKSize clientSize, DesignViewMode viewMode = DesignViewMode.DesignView) :
            base(design, diagnostic, session, clientSize, viewMode)
        {
            _view = viewDetails;
            hierData = _view.View as HierData;
            if (hierData != null)
            {
                hierData.RefreshRequired += HierData_RefreshRequired;
            }
            this.SelectedObjects = new EVRALIX.Collections.SelectedObjects.SelectedObjectCollection2();
        }

        /// <summary>
        /// Turns a hierarchy refresh into a view change so whoever listens to this layout repaints.
        /// </summary>
        private void HierData_RefreshRequired(object? sender, EventArgs e)
            => OnViewChanged(EventArgs.Empty);

        /// <summary>
        /// Unsubscribing matters because the HierData's event holds a reference to this layout and
        /// would keep it alive after disposal.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            if (disposing)
            {
                if (hierData != null)
                {
                    hierData.RefreshRequired -= HierData_RefreshRequired;
                    // Clearing the field makes later Paint and hit-test calls return early instead
                    // of using a released hierarchy.
                    hierData = null;
                }
                SelectedAppearances.Clear();
                SelectedPorts.Clear();
                SelectedNetAppearances.Clear();
                SelectedObjects?.Dispose();
            }
        }

        /// <summary>
        /// Publishes the ratios to static fields, clears to white, points Canvas at g for the
        /// duration of the paint and resets it to null afterwards, so Canvas is only non-null while
        /// painting.
        /// </summary>
        public override void Paint(SkiaSharp.SKCanvas g, float xratio, float yratio, EVRALIX.Project.Viewers.IEditingControl? editingControl = null)
        {
            if (hierData == null)
            {
                return;
            }
            ImageViewLayout.XRatio = xratio;
            ImageViewLayout.YRatio = yratio;
            // PortHitRect reads this same static, so port hit tests use the ratio from the most
            // recent paint.
            EVRALIX.Project.Design.ports.PortAppearance.DpiRatio = xratio;

            g.Clear(SkiaSharp.SKColors.White);

            if (Canvas != g)
            {
                Canvas = g;
            }

            // The hierarchy paints itself through this layout, reading Canvas, so Canvas must be
            // set before this call.
            hierData.Paint(this, xratio, yratio);
            // Drawn after the design so multi-selection highlights sit on top of it.
            PaintMultiSelection();
            Canvas = null;
        }

        /// <summary>Converts appearance grid placement to canvas coordinates.</summary>
        private SkiaSharp.SKRect AppearanceRect(ObjectAppearance appearance)
        {
            // Maps grid placement to canvas: subtract the combined offset, scale by zoom, add the
            // margin. Example: Placement (120, 40), ViewOffset (100, 0), scroll (0, 0), zoom 2,
            // margin (10, 10), symbol 30×20 gives left 50, top 90, size 60×40.
            float zoom = (float)Zoom;
            float offsetX = ViewOffset.X + ScrollPosition.X;
            float offsetY = ViewOffset.Y + ScrollPosition.Y;
            float marginLeft = (float)ActualMargin.Left;
            float marginTop = (float)ActualMargin.Top;
            return SkiaSharp.SKRect.Create(
                (appearance.Placement.X - offsetX) * zoom + marginLeft,
                (appearance.Placement.Y - offsetY) * zoom + marginTop,
                appearance.Symbol.Width * zoom,
                appearance.Symbol.Height * zoom);
        }

        /// <summary>Port tip rectangle scaled like <see cref="EVRALIX.Project.Design.ports.PortAppearance.Paint"/> (DPI ratio).</summary>
        private static SkiaSharp.SKRect PortHitRect(EVRALIX.Project.Design.ports.PortAppearance portAppearance, SkiaSharp.SKRect objRect)
        {
            // Moves the raw port rectangle up and left by half the growth that scaling by DpiRatio
            // would add, keeping its raw size. Example: raw 10×10 at (50, 50) with ratio 1.5 gives
            // dx = dy = 2.5, so (47.5, 47.5)–(57.5, 57.5); with ratio 1 nothing moves.
            SkiaSharp.SKRect raw = portAppearance.GetPortRectangle(objRect);
            float ratio = EVRALIX.Project.Design.ports.PortAppearance.DpiRatio;
            float dx = (raw.Width * ratio - raw.Width) / 2f;
            float dy = (raw.Height * ratio - raw.Height) / 2f;
            return new SkiaSharp.SKRect(raw.Left - dx, raw.Top - dy, raw.Left - dx + raw.Width, raw.Top - dy + raw.Height);
        }

        /// <summary>
        /// Hover hit test; returns true only when Selectable changed. Appearances are scanned in
        /// list order and the first eligible hit wins; only parents that are Item, ItemObject,
        /// IoObject or AnnoObject count.
        /// </summary>
        public override bool SetSelectableAtPoint(SkiaSharp.SKPoint canvasPoint)
        {
            if (HierData == null || View == null)
            {
                return false;
            }

            bool result = false;
            bool found = false;

            foreach (var objApp in HierData.Appearances)
            {
                // After a hit, remaining appearances are only checked to clear a stale hover that
                // points at one of them.
                if (found)
                {
                    if (Selectable == objApp)
                    {
                        Selectable = null;
                        result = true;
                    }
                    continue;
                }

                SkiaSharp.SKRect objRect = AppearanceRect(objApp);
                // Unlike the click test, a hit on an ineligible appearance falls to the else
                // branch here rather than being skipped.
                if (objRect.Contains(canvasPoint)
                    && (objApp.ParentObject is Item || objApp.ParentObject is ItemObject || objApp.ParentObject is IoObject || objApp.ParentObject is AnnoObject))
                {
                    found = true;
                    // For functional objects the ports are tested last to first; the first whose
                    // hit rectangle contains the point becomes Selectable, and portHit blocks any
                    // later match.
                    if (objApp.ParentObject is FunctionalObject functionalObject)
                    {
                        SortedIIDList<Port> ports = functionalObject.Ports;
                        bool portHit = false;

                        for (int i = ports.Count - 1; i >= 0; i--)
                        {
                            Port port = ports[i];
                            if (!portHit && port.Appearance != null)
                            {
                                if (PortHitRect(port.Appearance, objRect).Contains(canvasPoint))
                                {
                                    if (Selectable != port)
                                    {
                                        Selectable = port;
                                        result = true;
                                    }
                                    portHit = true;
                                }
                            }
                        }
                        // No port contained the point, so the object itself is hovered.
                        if (!portHit && Selectable != objApp)
                        {
                            Selectable = objApp;
                            result = true;
                        }
                    }
                    else if (Selectable != objApp)
                    {
                        Selectable = objApp;
                        result = true;
                    }
                }
                else if (Selectable == objApp)
                {
                    Selectable = null;
                    result = true;
                }
            }

            // Nets are tested only when no object was hit, so objects take precedence over wires
            // underneath them.
            if (!found)
            {
                float zoom = (float)Zoom;
                float offsetX = ViewOffset.X + ScrollPosition.X;
                float offsetY = ViewOffset.Y + ScrollPosition.Y;
                float marginLeft = (float)ActualMargin.Left;
                float marginTop = (float)ActualMargin.Top;

                foreach (NetAppearance netApp in HierData.NetAppearances)
                {
                    if (found)
                    {
                        if (Selectable == netApp)
                        {
                            Selectable = null;
                            result = true;
                        }
                        continue;
                    }

                    bool segmentHit = false;
                    for (int segIndex = netApp.Segments.Count - 1; segIndex >= 0; segIndex--)
                    {
                        NetSegment segment = netApp.Segments[segIndex];
                        // The band is the scaled wire width plus 8 pixels. Example: width 2 at
                        // zoom 1.5 gives an 11-pixel band centred on the wire.
                        float hitThickness = netApp.SegmentWidth * zoom + 8;
                        SkiaSharp.SKRect segmentRect;

                        // Equal X ends mean a vertical box; any other segment is boxed
                        // horizontally around Point1's Y. A zero-length segment yields a
                        // zero-sized box, which SKRect.Contains never matches.
                        if (segment.Point1.X == segment.Point2.X)
                        {
                            float y1 = (segment.Point1.Y - offsetY) * zoom;
                            float y2 = (segment.Point2.Y - offsetY) * zoom;
                            segmentRect = SkiaSharp.SKRect.Create(
                                (segment.Point1.X - offsetX) * zoom - hitThickness / 2f + marginLeft,
                                Math.Min(y1, y2) + marginTop,
                                hitThickness,
                                Math.Abs(y2 - y1));
                        }
                        else
                        {
                            float x1 = (segment.Point1.X - offsetX) * zoom;
                            float x2 = (segment.Point2.X - offsetX) * zoom;
                            segmentRect = SkiaSharp.SKRect.Create(
                                Math.Min(x1, x2) + marginLeft,
                                (segment.Point1.Y - offsetY) * zoom - hitThickness / 2f + marginTop,
                                Math.Abs(x2 - x1),
                                hitThickness);
                        }

                        if (segmentRect.Contains(canvasPoint))
                        {
                            segmentHit = true;
                            found = true;
                            if (Selectable != netApp)
                            {
                                Selectable = netApp;
                                result = true;
                            }
                            break;
                        }
                    }

                    // This net was not hit, so a hover left on it is cleared.
                    if (!segmentHit && Selectable == netApp)
                    {
                        Selectable = null;
                        result = true;
                    }
                }
            }

            // Nothing under the point at all, so any remaining hover is dropped.
            if (!found && Selectable != null)
            {
                Selectable = null;
                result = true;
            }

            return result;
        }

        /// <summary>
        /// Click hit test; returns true only when Selected changed, but always refreshes
        /// SelectedObjects and raises notifications. Ineligible appearances are skipped with
        /// continue before found is set, so an eligible appearance later in the list can still be
        /// hit.
        /// </summary>
        public override bool SetSelectedAtPoint(SkiaSharp.SKPoint canvasPoint)
        {
            if (HierData == null || View == null)
            {
                return false;
            }

            bool result = false;
            bool found = false;

            foreach (var objApp in HierData.Appearances)
            {
                SkiaSharp.SKRect objRect = AppearanceRect(objApp);

                if (!found && objRect.Contains(canvasPoint))
                {
                    if (!(objApp.ParentObject is Item || objApp.ParentObject is ItemObject || objApp.ParentObject is IoObject || objApp.ParentObject is AnnoObject))
                    {
                        continue;
                    }

                    found = true;

                    if (objApp.ParentObject is FunctionalObject functionalObject)
                    {
                        SortedIIDList<Port> ports = functionalObject.Ports;
                        bool portFound = false;

                        // Check the port hits in reverse order.
                        for (int i = ports.Count - 1; i >= 0; i--)
                        {
                            Port port = ports[i];

                            if (!portFound && port.Appearance != null)
                            {
                                if (PortHitRect(port.Appearance, objRect).Contains(canvasPoint))
                                {
                                    portFound = true;

                                    if (Selected != port.Appearance)
                                    {
                                        Selected = port;
                                        result = true;
                                    }
                                    // A port click replaces the whole selection with just that
                                    // port.
                                    SelectedObjects.Clear();
                                    SelectedObjects.AddDesignViewerObject(port, Design, false);
                                }
                            }
                        }

                        if (!portFound)
                        {
                            if (Selected != objApp)
                            {
                                Selected = objApp;
                                result = true;
                            }
                            // Sets the selected objects to the parent object and it's children.
                            SelectedObjects.Clear();
                            SelectedObjects.AddDesignViewerObject(objApp.ParentObject, Design, false);
                        }

                    }
                    else
                    {
                        if (Selected != objApp)
                        {
                            Selected = objApp;
                            result = true;
                        }

                        // Sets the selected objects to the parent object and it's children.
                        SelectedObjects.Clear();
                        SelectedObjects.AddDesignViewerObject(objApp.ParentObject, Design, false);
                    }
                    // Even when a port was hit, the design's selected object becomes the port's
                    // parent object.
                    Design.SelectedObject = objApp.ParentObject;
                    continue;
                }

                // Reached by misses and by every appearance after the hit, clearing Selected if it
                // points at one of them.
                if (Selected == objApp)
                {
                    Selected = null;
                    result = true;
                }
            }



            if (!found)
            {
                float zoom = (float)Zoom;
                float offsetX = ViewOffset.X + ScrollPosition.X;
                float offsetY = ViewOffset.Y + ScrollPosition.Y;
                float marginLeft = (float)ActualMargin.Left;
                float marginTop = (float)ActualMargin.Top;

                foreach (NetAppearance netApp in HierData.NetAppearances)
                {
                    // Unlike the hover test, the scan stops at the first net hit, so later nets
                    // are not visited to clear Selected.
                    if (found)
                    {
                        break;
                    }

                    for (int segIndex = netApp.Segments.Count - 1; segIndex >= 0; segIndex--)
                    {
                        NetSegment segment = netApp.Segments[segIndex];
                        float hitThickness = netApp.SegmentWidth * zoom + 8; // +8 provides a 4 pixel 'catch' on each side of the wire
                        SkiaSharp.SKRect segmentRect;

                        if (segment.Point1.X == segment.Point2.X)
                        {
                            // Vertical segment.
                            float y1 = (segment.Point1.Y - offsetY) * zoom;
                            float y2 = (segment.Point2.Y - offsetY) * zoom;

                            segmentRect = SkiaSharp.SKRect.Create(
                                (segment.Point1.X - offsetX) * zoom - hitThickness / 2f + marginLeft, // X position centered on the point with thickness
                                Math.Min(y1, y2) + marginTop, // Y position at the lowest point
                                hitThickness,
                                Math.Abs(y2 - y1) // Height spans between the two points
                            );
                        }
                        else
                        {
                            // Horizontal segment
                            float x1 = (segment.Point1.X - offsetX) * zoom;
                            float x2 = (segment.Point2.X - offsetX) * zoom;

                            segmentRect = SkiaSharp.SKRect.Create(
                                Math.Min(x1, x2) + marginLeft, // X position at the left (minimum) point
                                (segment.Point1.Y - offsetY) * zoom - hitThickness / 2f + marginTop, // Y position centered on the point with thickness
                                Math.Abs(x2 - x1), // Width spans between the two points
                                hitThickness
                            );
                        }

                        // Check if the point is within this segment's rectangle
                        if (segmentRect.Contains(canvasPoint))
                        {
                            found = true;
                            if (Selected != netApp)
                            {
                                Selected = netApp;
                                result = true;
                            }
                            // Sets the selected objects to the parent object and it's children.
                            SelectedObjects.Clear();

                            // A net appearance without a parent net leaves SelectedObjects empty
                            // after the Clear above.
                            if (netApp.ParentNet != null)
                            {
                                SelectedObjects.AddDesignViewerObject(netApp.ParentNet, Design, false);
                            }
                            break;
                        }
                    }
                    // Selected pointing at this net is cleared when none of its segments were hit.
                    if (!found && Selected == netApp)
                    {
                        Selected = null;
                        result = true;
                    }

                }
            }

            if (!found)
            {
                /* It is important that selection is cleared.
                 * This ensures the right click property data grid clears any sets context correctly
                 */

                SelectedObjects.Clear();
                // An empty click selects the hierarchy itself, so property views show the sheet
                // instead of a stale object.
                if (HierData != null)
                {
                    SelectedObjects.AddHierData(HierData);
                }
                if (Design.SelectedObject != HierData)
                {
                    Design.SelectedObject = HierData;
                }
            }
            // Both notifications fire even when result is false; the second may be deferred while
            // updates are suspended.
            SelectedObjects.NotifySelectedObjectsChanged();
            NotifySelectionChanged();
            return result;
        }

        /// <summary>
        /// Hit-tests the canvas and returns the topmost assembly at <paramref name="canvasPoint"/>, if any.
        /// </summary>
        public override IItemObject? GetAssemblyAtPoint(SkiaSharp.SKPoint canvasPoint)
        {
            // Scans from last to first so later appearances win; only IsAssembly appearances are
            // tested, and a parent that is not an IItemObject yields null.
            if (HierData == null)
            {
                return null;
            }

            var items = HierData.Appearances;
            for (int i = items.Count - 1; i >= 0; i--)
            {
                ObjectAppearance objApp = items[i];
                if (objApp.ParentObject.IsAssembly)
                {
                    SkiaSharp.SKRect objRect = AppearanceRect(objApp);
                    if (objRect.Contains(canvasPoint))
                    {
                        return objApp.ParentObject as IItemObject;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Does nothing outside Paint, where Canvas is null. Entries equal to Selected are skipped
        /// in each list.
        /// </summary>
        private void PaintMultiSelection()
        {
            if (Canvas == null)
            {
                return;
            }

            foreach (ObjectAppearance obj in SelectedAppearances)
            {
                if (Selected != obj)
                {
                    obj.PaintSelected(this);
                }
            }

            foreach (Port port in SelectedPorts)
            {
                // A port is shown by highlighting its parent appearance, unless that appearance is
                // already highlighted as a selected object.
                if (Selected != port && port.ParentObject?.Appearance != null && !SelectedAppearances.Contains(port.ParentObject.Appearance))
                {
                    port.ParentObject.Appearance.PaintSelected(this);
                }
            }

            // Selected is pointed at each net before net.Paint and restored afterwards, so it is
            // unchanged when painting finishes.
            object? savedSelected = Selected;
            foreach (NetAppearance net in SelectedNetAppearances)
            {
                if (savedSelected != net)
                {
                    Selected = net;
                    net.Paint(this);
                }
            }
            Selected = savedSelected;
        }

        public void BeginSelectionUpdate()
        {
            selectionUpdateCount++;
        }

        public void EndSelectionUpdate()
        {
            // The guard keeps an unbalanced End from driving the counter negative.
            if (selectionUpdateCount > 0)
            {
                selectionUpdateCount--;
            }

            // Only the outermost End releases a pending notification, and only one regardless of
            // how many were requested.
            if (selectionUpdateCount == 0 && selectionChangedPending)
            {
                selectionChangedPending = false;
                NotifySelectionChanged();
            }
        }

        public void NotifySelectionChanged()
        {
            if (selectionUpdateCount > 0)
            {
                selectionChangedPending = true;
                return;
            }

            // Lists are rebuilt before the event so handlers and the next paint see the current
            // selection.
            RebuildPaintLists();
            OnSelectionChanged(EventArgs.Empty);
        }

        /// <summary>
        /// Recomputes all three lists from SelectedObjects, skipping duplicates with linear
        /// Contains checks; with no collection the lists stay empty.
        /// </summary>
        public void RebuildPaintLists()
        {
            SelectedAppearances.Clear();
            SelectedPorts.Clear();
            SelectedNetAppearances.Clear();

            if (SelectedObjects == null)
            {
                return;
            }

            foreach (DesignObject obj in SelectedObjects.Objects)
            {
                if (obj.Appearance != null && !SelectedAppearances.Contains(obj.Appearance))
                {
                    SelectedAppearances.Add(obj.Appearance);
                }
            }

            foreach (Port port in SelectedObjects.Ports)
            {
                if (!SelectedPorts.Contains(port))
                {
                    SelectedPorts.Add(port);
                }
            }

            foreach (Net net in SelectedObjects.Nets)
            {
                if (net.Appearance != null && !SelectedNetAppearances.Contains(net.Appearance))
                {
                    SelectedNetAppearances.Add(net.Appearance);
                }
            }
        }

        /// <summary>
        /// Clears only the paint lists; SelectedObjects is untouched, so the next
        /// NotifySelectionChanged refills them.
        /// </summary>
        public void ClearMultiSelection()
        {
            SelectedAppearances.Clear();
            SelectedPorts.Clear();
            SelectedNetAppearances.Clear();
        }

        /// <summary>
        /// The hierarchy's bounds size, or an empty size when no hierarchy is loaded.
        /// </summary>
        public override SkiaSharp.SKSize ViewSize
        {
            get
            {
                if (HierData != null)
                {
                    return HierData.Bounds.Size;
                }
                return SkiaSharp.SKSize.Empty;
            }
        }

        /// <summary>
        /// The hierarchy's bounds origin; the hit tests subtract it so the bounds' top-left lands
        /// on the margin corner.
        /// </summary>
        public override SkiaSharp.SKPoint ViewOffset
        {
            get
            {
                if (HierData != null)
                {
                    return HierData.Bounds.Location;
                }
                return new SkiaSharp.SKPoint(0, 0);
            }
        }
        /// <summary>
        /// True between a BeginSelectionUpdate and its matching outermost EndSelectionUpdate.
        /// </summary>
        public bool IsSelectionUpdateSuspended => selectionUpdateCount > 0;
    }
}
