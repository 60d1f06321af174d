/*
 * Holds one hierarchy page of a design: its object appearances, back-annotation appearances and
 * net appearances, plus view state such as bounds, zoom centre and the open flag. CalculateBounds
 * walks all three lists and measures each label with SkiaSharp fonts. It folds every resulting
 * rectangle into one shared four-element min/max array, which becomes Bounds. Paint clears the
 * canvas and zooms to extents when the layout's zoom is unusable. It then draws back-annotation
 * appearances, nets and object appearances in that order, so later layers land on top, and raises
 * DesignPainted. The other methods recolour or re-status the appearances for design, gray or
 * status views, and answer queries about which items the page shows.
 */
using Avalonia;
using EVRALIX.Draw;
using EVRALIX.Project.Design.Events;
using EVRALIX.Project.Diagnostics;
using EVRALIX.Project.Design.nets;
using EVRALIX.Project.Events;
using EVRALIX.Project.Layout;
using EVRALIX.Project.Overlays;
using EVRALIX.Project.Types;
using EVRALIX.Project.Types.Appearance;
using EVRALIX.Project.Views;
using EVRALIX.Utility;
using System;
using System.Collections.Generic;
using System.Linq;
using SkiaSharp;

namespace EVRALIX.Project.Design
{
    public partial class HierData : IProjectView
    {
        /// <summary>
        /// Set only in the constructor. AdjustMinMax multiplies TextFormat.FontSize by it when
        /// measuring object labels, so a size of 10 is measured at 8. Net labels in CalculateBounds
        /// do not use it.
        /// </summary>
        private readonly double fontAdjustment;

        /// <summary>
        /// The attribute targets the compiler-generated backing field, so subscribers are left out
        /// when the page is serialized. The same holds for the other events and for Design.
        /// </summary>
        [field: NonSerialized]
        public event DesignSizeChangedHandler DesignSizeChanged;

        protected virtual void OnDesignSizeChanged(DesignSizeChangedArgs e)
        {
            DesignSizeChanged?.Invoke(this, e);
        }

        [field: NonSerialized()]
        public event EventHandler DesignPainted;

        protected virtual void OnDesignPainted(EventArgs e)
        {
            DesignPainted?.Invoke(this, e);
        }

        [field: NonSerialized()]
        public event EventHandler IsOpenedChanged;

        protected virtual void OnIsOpenedChanged(EventArgs e)
        {
            IsOpenedChanged?.Invoke(this, e);
        }

        [field: NonSerialized()]
        public event EventHandler RefreshRequired;

        protected virtual void OnRefreshRequired(EventArgs e)
        {
            RefreshRequired?.Invoke(this, e);
        }

        [field: NonSerialized()]
        public event BringToFrontRequestedHandler BringToFrontRequested;

        private void OnBringToFrontRequested(BringToFrontRequestedArgs e)
        {
            BringToFrontRequested?.Invoke(this, e);
        }

        public string Model_Ext_ID { get; set; }
        public string Instance_ID { get; set; }
        public string Hier_Ext_ID { get; set; }
        public int ParentID { get; set; }
        public string Name { get; set; }
        public SKRect Bounds { get; set; }
        public Thickness MinimumMargin { get; set; }
        public List<ObjectAppearance> Appearances => appearances;
        public List<ObjectAppearance> BackAnnoAppearances => backAnnoAppearances;

        public List<NetAppearance> NetAppearances => netAppearances;

        public SKPoint ZoomCenter { get; set; }

        [field: NonSerialized]
        public ProjectData Design { get; set; }

        private bool isOpen;
        /// <summary>
        /// The setter raises IsOpenedChanged only on a real change, so assigning the current value
        /// does nothing. MakeViewCopy writes the backing field directly, so a copy never raises the
        /// event.
        /// </summary>
        public bool IsOpen
        {
            get
            {
                return isOpen;
            }
            set
            {
                if (isOpen != value)
                {
                    isOpen = value;
                    OnIsOpenedChanged(EventArgs.Empty);
                }
            }
        }

        public DesignComments DesignComments { get; set; }

        /// <summary>
        /// The lists are readonly, and the public properties return these same instances, so
        /// callers add and remove items in place. MakeViewCopy fills a copy's lists through these
        /// fields.
        /// </summary>
        readonly List<ObjectAppearance> appearances = new List<ObjectAppearance>();
        readonly List<ObjectAppearance> backAnnoAppearances = new List<ObjectAppearance>();
        readonly List<NetAppearance> netAppearances = new List<NetAppearance>();

        internal bool FoundInOldData { get; set; }

        /// <summary>
        /// The page of the assembly parentID (1000 is the top level) in the design. Its text is
        /// measured with the 0.80 font adjustment that ObjectAppearance draws it with.
        /// </summary>
        public HierData(int parentID, ProjectData design)
        {
            ParentID = parentID;
            Design = design;
            Name = string.Empty;
            fontAdjustment = 0.80;
        }

        /// <summary>
        /// Only the two object lists are sorted; the net list keeps its insertion order. Paint
        /// draws by list index, so this order decides which object is drawn over which. FillLists
        /// calls it before CalculateBounds.
        /// </summary>
        public void SortAppearances()
        {
            ObjectAppearanceComparer comparer = new ObjectAppearanceComparer();
            Appearances.Sort(comparer);
            BackAnnoAppearances.Sort(comparer);
        }

        /// <summary>
        /// Widens MinMax to cover one appearance's symbol box and its label text. Nothing is added
        /// unless a text format, a symbol and a non-blank label are all present. The Name parameter
        /// hides the page's Name property inside this method.
        /// </summary>
        private void AdjustMinMax(ObjectAppearance appearance, int[] MinMax, string Name)
        {
            if (appearance != null)
            {
                float x1;
                float x2;
                float y1;
                float y2;
                float xAdjust = 0;
                float yAdjust = 0;

                if (appearance.TextFormat != null && Name != null && Name.Trim().Length > 0 && appearance.Symbol != null)
                {
                    ObjectSymbol symbol = appearance.Symbol;
                    ObjectText text = appearance.TextFormat;
                    // Anchors are percentages of the symbol size. For example, XAnchor 50 on a
                    // symbol 40 wide gives xAdjust 20.
                    xAdjust = text.XAnchor * symbol.Width / 100;
                    yAdjust = text.YAnchor * symbol.Height / 100;

                    SKFontStyle style = text.TextStyle.ToFontStyle();
                    var typeface = SKTypeface.FromFamilyName(text.FontType, style);

                    // Empty lines are dropped, so they add neither width nor height.
                    string[] Lines = Name.Split('\n', StringSplitOptions.RemoveEmptyEntries);
                    int numLines = Lines.Length;
                    float maxWidth = 0;
                    float totalHeight = 0;

                    using (SKFont skFont = new SKFont()
                    {
                        Typeface = typeface,
                        Size = (float)(text.FontSize * fontAdjustment),
                        ScaleX = 1,
                        SkewX = 0
                    })
                    {
                        for (int i = 0; i < numLines; i++)
                        {
                            // One glyph slot per UTF-16 character of the line. The width comes
                            // from the measured glyph bounds.
                            ushort[] glyphs = new ushort[Lines[i].Length];
                            skFont.GetGlyphs(Lines[i], glyphs);
                            skFont.MeasureText(glyphs, out SKRect bounds);


                            float width = bounds.Width;

                            skFont.GetFontMetrics(out SKFontMetrics fontMetrics);
                            // Each line's height and leading are cut to whole units before
                            // summing. Leading is added after every line, including the last.
                            float height = ((int)(fontMetrics.Descent - fontMetrics.Ascent));
                            float leading = ((int)fontMetrics.Leading);

                            maxWidth = width > maxWidth ? width : maxWidth;
                            totalHeight += height + leading;
                        }
                    }

                    // Centred text moves left by half the widest line, and right-justified text by
                    // its full width. Any other justification leaves the anchor offset unchanged.
                    if (text.Justification == Justification.Center)
                    {
                        xAdjust -= maxWidth / 2;
                    }
                    else if (text.Justification == Justification.Right)
                    {
                        xAdjust -= maxWidth;
                    }

                    // The left and top edges move only when the offset is negative. The placement
                    // point is therefore always inside the box.
                    x1 = x2 = appearance.Placement.X;
                    if (xAdjust < 0)
                    {
                        x1 += xAdjust;
                    }
                    y1 = y2 = appearance.Placement.Y;
                    if (yAdjust < 0)
                    {
                        y1 += yAdjust;
                    }

                    ObjectSymbol oSymbol = appearance.Symbol;
                    if (oSymbol != null)
                    {
                        float width = oSymbol.Width;
                        float height = oSymbol.Height;
                        // The right edge is the farther of the symbol width and the end of the
                        // text. For example, width 40 with xAdjust 20 and maxWidth 30 gives 50,
                        // which beats 40, so x2 = X + 50. The bottom edge is chosen the same way.
                        if (width > xAdjust + maxWidth)
                        {
                            x2 += width;
                        }
                        else
                        {
                            x2 += xAdjust + maxWidth;
                        }

                        if (height > yAdjust + totalHeight)
                        {
                            y2 += height;
                        }
                        else
                        {
                            y2 += yAdjust + totalHeight;
                        }
                    }

                    // The float-to-int casts truncate toward zero before the edges are merged.
                    SetMinMaxValues((int)x1, (int)x2, (int)y1, (int)y2, MinMax);
                }
            }
        }

        /// <summary>
        /// Widens MinMax with one text box of size tsize per label of the net. All labels are
        /// skipped when the measured width is zero. Walking the labels backwards has no effect on
        /// the result, because only the extremes are kept.
        /// </summary>
        private static void AdjustMinMaxForNet(NetAppearance appearance, int[] MinMax, SKSize tsize)
        {
            if (appearance != null)
            {
                int numLabels = appearance.Labels.Count;
                while (--numLabels >= 0)
                {
                    NetLabel label = appearance.Labels[numLabels];

                    if (tsize.Width != 0)
                    {
                        float x1;
                        float x2;
                        float y1;
                        float y2;

                        SKPoint p1 = label.Point1;
                        SKPoint p2 = label.Point2;

                        // Right: the text ends SegmentWidth before p2.X. Centre: the text is
                        // centred between p1.X and p2.X, so p1.X 100, p2.X 200 and width 40 give
                        // 130 to 170. Any other value: the text starts SegmentWidth after p1.X.
                        switch (label.Justification)
                        {
                            case Justification.Right:
                                x1 = x2 = p2.X - tsize.Width - appearance.SegmentWidth;
                                break;
                            case Justification.Center:
                                x1 = x2 = (p1.X + p2.X - tsize.Width) / 2;
                                break;
                            default:
                                x1 = x2 = p1.X + appearance.SegmentWidth;
                                break;
                        }
                        x2 += tsize.Width;

                        // The box hangs down from p1.Y by the text height; p2.Y is not used.
                        y1 = y2 = p1.Y;
                        y2 += tsize.Height;

                        SetMinMaxValues((int)x1, (int)x2, (int)y1, (int)y2, MinMax);
                    }
                }
            }

        }

        /// <summary>
        /// MinMax is laid out as [left, right, top, bottom], and each slot only ever grows outward.
        /// </summary>
        private static void SetMinMaxValues(int x1, int x2, int y1, int y2, int[] MinMax)
        {
            if (x1 < MinMax[0])
            {
                MinMax[0] = x1;
            }

            if (x2 > MinMax[1])
            {
                MinMax[1] = x2;
            }

            if (y1 < MinMax[2])
            {
                MinMax[2] = y1;
            }

            if (y2 > MinMax[3])
            {
                MinMax[3] = y2;
            }
        }

        /// <summary>
        /// Builds Bounds from every labelled object, back-annotation and net on the page. If
        /// nothing contributes, the previous Bounds is kept.
        /// </summary>
        internal void CalculateBounds()
        {
            using var bitmap = new SKBitmap(1, 1);
            using var canvas = new SKCanvas(bitmap);

            // These start at the opposite extremes, so the first SetMinMaxValues call replaces all
            // four values.
            int calcL = int.MaxValue;
            int calcR = int.MinValue;
            int calcT = int.MaxValue;
            int calcB = int.MinValue;

            // The helpers receive this array by reference and update it in place; its values are
            // read back after the loops.
            int[] MinMax = [calcL, calcR, calcT, calcB];
            // An appearance without a ParentObject is skipped. Otherwise the parent's Abbreviation
            // is the text that gets measured.
            foreach (ObjectAppearance objectAppearance in Appearances)
            {
                DesignObject parentObject = objectAppearance.ParentObject;
                if (parentObject != null)
                {
                    AdjustMinMax(objectAppearance, MinMax, parentObject.Abbreviation);
                }
            }

            foreach (ObjectAppearance appearance in BackAnnoAppearances)
            {
                if (appearance.ParentObject != null)
                {
                    AdjustMinMax(appearance, MinMax, appearance.ParentObject.Abbreviation);
                }
            }

            using SKFont netFont = new SKFont()
            {
                Typeface = SKTypeface.FromFamilyName("Arial", SKFontStyle.Bold),
                Size = 11f,
                ScaleX = 1,
                SkewX = 0
            };

            // Net names are measured in a fixed bold Arial 11. Unlike object labels, there is no
            // font adjustment and no integer truncation of the line height.
            foreach (NetAppearance netAppearance in NetAppearances)
            {
                // Nets with no ParentNet, no name or an all-blank name are skipped, because the
                // lifted comparison with null is false.
                if (netAppearance.ParentNet?.Name?.Trim().Length > 0)
                {
                    string text = netAppearance.ParentNet.Name;

                    ushort[] glyphs = new ushort[text.Length];
                    netFont.GetGlyphs(text, glyphs);
                    netFont.MeasureText(glyphs, out SKRect bounds);

                    float width = bounds.Width;

                    netFont.GetFontMetrics(out SKFontMetrics fontMetrics);
                    float height = fontMetrics.Descent - fontMetrics.Ascent;
                    float leading = fontMetrics.Leading;

                    // The size covers a single line: the measured width by ascent-to-descent
                    // height plus leading.
                    SKSize size = new SKSize(width, height + leading);
                    AdjustMinMaxForNet(netAppearance, MinMax, size);
                }
            }

            calcL = MinMax[0];
            calcR = MinMax[1];
            calcT = MinMax[2];
            calcB = MinMax[3];
            // Bounds is replaced only when every slot has moved off its sentinel, that is, after
            // at least one item was measured.
            if (calcL != int.MaxValue && calcR != int.MinValue && calcT != int.MaxValue && calcB != int.MinValue)
            {
                // SKRect takes its arguments as left, top, right, bottom.
                Bounds = new(calcL, calcT, calcR, calcB);
            }
        }

        public void Paint(DesignViewLayout layout, float xratio, float yratio)
        {
            Paint(layout, DefaultColors.DrawingBackground, xratio, yratio);
        }

        /// <summary>
        /// A Transparent background leaves earlier canvas content in place. Any exception while
        /// drawing is swallowed here, and DesignPainted is still raised afterwards.
        /// </summary>
        public void Paint(DesignViewLayout layout, SKColor backgroundColor, float xratio, float yratio)
        {
            if (layout == null || layout.Canvas == null)
            {
                return;
            }

            try
            {
                if (!backgroundColor.Equals(SKColors.Transparent))
                {
                    layout.Canvas.Clear(backgroundColor);
                }

                // A zoom of zero or infinity cannot map design space to the canvas, so the layout
                // zooms to extents first.
                if (layout.Zoom == 0d || double.IsInfinity(layout.Zoom))
                {
                    layout.ZoomToExtents();
                }

                // Drawing order sets the layering: back-annotation first, nets over it, and object
                // appearances last on top.
                PaintAppearances(BackAnnoAppearances, layout);
                PaintNets(layout);
                PaintAppearances(Appearances, layout);
            }
            catch
            {
            }

            OnDesignPainted(new EventArgs());
        }

        /// <summary>
        /// Draws each appearance in list order. It then draws the hovered and the selected
        /// highlight over them when these are object appearances. Errors are passed to
        /// ErrorLog.Report instead of being thrown to the caller.
        /// </summary>
        private static void PaintAppearances(List<ObjectAppearance> appearances, DesignViewLayout layout)
        {
            try
            {
                int count = appearances.Count;
                for (int i = 0; i < count; i++)
                {
                    appearances[i].Paint(layout);
                }

                if (layout.Selectable != null)
                {
                    if (layout.Selectable is ObjectAppearance appearance)
                    {
                        appearance.PaintSelectable(layout);
                    }
                }

                // When the selection is a Port, the highlight goes on the appearance of the object
                // that owns the port.
                if (layout.Selected != null)
                {
                    if (layout.Selected is ObjectAppearance appearance)
                    {
                        appearance.PaintSelected(layout);
                    }
                    else if (layout.Selected is Port port)
                    {
                        // Highlight the object.
                        port.ParentObject?.Appearance?.PaintSelected(layout);
                    }
                }
            }
            catch (Exception ex)
            {
                ErrorLog.Report(ex);
            }
        }

        /// <summary>
        /// The client-area limits are static on NetAppearance, so every page shares them. They are
        /// reset to this layout before any net paints.
        /// </summary>
        private void PaintNets(DesignViewLayout layout)
        {
            NetAppearance.Left = 0;
            NetAppearance.Right = (int)layout.ClientSize.Width;
            NetAppearance.Top = 0;
            NetAppearance.Bottom = (int)layout.ClientSize.Height;
            int count = NetAppearances.Count;
            for (int i = 0; i < count; i++)
            {
                NetAppearances[i].Paint(layout);
            }
        }

        /// <summary>
        /// Falls back from Name to DesignComments.Name, then to DesignComments.Description. It
        /// returns an empty string instead of null.
        /// </summary>
        public override string ToString()
        {
            string s = Name;
            if (s == null || s.Trim() == "")
            {
                if (this.DesignComments != null)
                {
                    s = this.DesignComments.Name;
                    if (s == null || s.Trim() == "")
                    {
                        s = this.DesignComments.Description;
                    }
                }
            }
            return s ?? string.Empty;
        }

        public void Refresh()
        {
            OnRefreshRequired(EventArgs.Empty);
        }

        public void BringToFront(int page)
        {
            OnBringToFrontRequested(new BringToFrontRequestedArgs(page));
        }

        /// <summary>
        /// Both overloads cast to FunctionalObject, so an argument of another type throws
        /// InvalidCastException.
        /// </summary>
        public bool Contains(ItemObject itemObject)
        {
            return Contains((FunctionalObject)itemObject);
        }

        public bool Contains(IItemObject itemObject)
        {
            return Contains((FunctionalObject)itemObject);
        }

        /// <summary>
        /// Only the object appearance list is searched; back-annotation appearances are not.
        /// </summary>
        public bool Contains(FunctionalObject fobject)
        {
            int index = appearances.Count;
            while(--index >=0)
            {
                if(appearances[index].ParentObject == fobject)
                {
                    return true;
                }
            }

            return false;
        }

        public ProjectViewType ViewType => ProjectViewType.Design;

        /// <summary>
        /// Collects the items of appearances whose status is Isolated, Unknown or PrimarySuspect,
        /// in list order. An item drawn by several appearances is added once for each.
        /// </summary>
        public List<IItemObject> GetSuspectItems()
        {
            List<IItemObject> items = new List<IItemObject>();
            foreach (ObjectAppearance appearance in this.Appearances)
            {
                ObjectStatus status = appearance.ObjectStatus;
                IItemObject itemObject = appearance.ParentObject as IItemObject;
                if (itemObject != null)
                {
                    if (status == ObjectStatus.Isolated || status == ObjectStatus.Unknown || status == ObjectStatus.PrimarySuspect)
                    {
                        items.Add(itemObject);
                    }
                }
            }

            return items;
        }

        public int CurrentPage { get; set; }

        /// <summary>
        /// Appends to alternateViews each view whose overlay holds at least one item drawn on this
        /// page. The break keeps a view from being added twice in one call, and views without an
        /// overlay are skipped.
        /// </summary>
        public void BuildAlternateViewList(List<ViewDetails> allViews, List<ViewDetails> alternateViews)
        {
            foreach (ViewDetails viewDetails in allViews)
            {
                Overlay viewDetailsOverlay = viewDetails.Overlay;
                if (viewDetailsOverlay != null)
                {
                    foreach (ObjectAppearance appearance in this.appearances)
                    {
                        IItemObject item = appearance.ParentObject as IItemObject;
                        if (item != null && viewDetailsOverlay.Contains(item))
                        {
                            alternateViews.Add(viewDetails);
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// A new list is built on every read, so changes to it do not reach the page.
        /// </summary>
        public List<IReferenceObject> ReferenceObjects
        {
            get
            {
                var referenceItems = new List<IReferenceObject>();
                foreach (ObjectAppearance appearance in this.Appearances)
                {
                    IItemObject item = appearance.ParentObject as IItemObject;
                    if (item != null)
                    {
                        referenceItems.Add(item);
                    }
                }

                return referenceItems;
            }
        }

        /// <summary>
        /// Object and back-annotation appearances are copied through their own MakeViewCopy. Net
        /// appearances are added as the same instances, so both pages share them. Design and
        /// DesignComments are shared too. Model_Ext_ID, Instance_ID, Hier_Ext_ID, MinimumMargin and
        /// FoundInOldData are not copied.
        /// </summary>
        public IProjectView MakeViewCopy()
        {
            HierData hierData = new(this.ParentID, this.Design) { Bounds = this.Bounds, CurrentPage = this.CurrentPage, DesignComments = this.DesignComments, isOpen = this.isOpen, Name = this.Name, ZoomCenter = this.ZoomCenter };
            hierData.Appearances.Capacity = appearances.Count;
            foreach (ObjectAppearance appearance in this.appearances)
            {
                hierData.appearances.Add(appearance.MakeViewCopy());
            }
            hierData.BackAnnoAppearances.Capacity = backAnnoAppearances.Count;
            foreach (ObjectAppearance appearance in this.backAnnoAppearances)
            {
                hierData.backAnnoAppearances.Add(appearance.MakeViewCopy());
            }

            hierData.netAppearances.Capacity = this.netAppearances.Count;
            foreach (NetAppearance appearance in this.netAppearances)
            {
                hierData.netAppearances.Add(appearance);
            }

            return hierData;
        }

        /// <summary>
        /// Objects become the session colour with Unknown status. Back-annotation appearances take
        /// their own session colour and keep their status, and nets switch to gray.
        /// </summary>
        public void SetColorsToGray()
        {
            foreach (ObjectAppearance appearance in this.Appearances)
            {
                appearance.ForegroundColor = DefaultColors.Session;
                appearance.ObjectStatus = ObjectStatus.Unknown;
            }

            foreach (ObjectAppearance appearance in this.BackAnnoAppearances)
            {
                appearance.ForegroundColor = DefaultColors.AnnoObjectSession;
            }

            foreach (NetAppearance appearance in this.NetAppearances)
            {
                appearance.ViewType = NetViewType.SessionGray;
            }
        }

        /// <summary>
        /// Restores the colours each symbol was drawn with. A missing or transparent symbol gets
        /// the session colour and keeps its status.
        /// </summary>
        public void ResetDesignColors()
        {
            foreach (ObjectAppearance appearance in this.Appearances)
            {
                if (appearance.Symbol == null || appearance.Symbol.Color == SKColors.Transparent)
                {
                    appearance.ForegroundColor = DefaultColors.Session;
                }
                else
                {
                    ColorLabel colorLabel;
                    // IO objects and other objects look up their colour label in separate lists. A
                    // label that is not shown Always dims the object to dark gray.
                    if (appearance.ParentObject is IoObject)
                    {
                        colorLabel = Design.ColorLabels.IO_Labels.Find(cl => cl.Color == appearance.Symbol.Color);
                    }
                    else
                    {
                        colorLabel = Design.ColorLabels.Object_Labels.Find(cl => cl.Color == appearance.Symbol.Color);
                    }

                    if (colorLabel == null || colorLabel.StatusVisibility == ColorLabelStatusVisibility.Always)
                    {
                        appearance.ForegroundColor = appearance.Symbol.Color;
                    }
                    else
                    {
                        appearance.ForegroundColor = Colors.DarkGray.ToSKColor();
                    }

                    appearance.ObjectStatus = ObjectStatus.Default;
                }
            }

            foreach (ObjectAppearance appearance in this.BackAnnoAppearances)
            {
                if (appearance.Symbol == null || appearance.Symbol.Color == SKColors.Transparent)
                {
                    appearance.ForegroundColor = DefaultColors.Session;
                }
                else
                {
                    appearance.ForegroundColor = appearance.Symbol.Color;
                }
            }

            foreach (NetAppearance netAppearance in NetAppearances)
            {
                // A net label must match both the colour and the line kind: non-pipe labels match
                // segment width 1, and pipe labels match widths above 1. A width-3 net therefore
                // matches only pipe labels. A match not shown Always hides the net.
                ColorLabel colorLabel = Design.ColorLabels.Net_Labels.Find(cl => cl.Color == netAppearance.Color && (!cl.IsPipe && netAppearance.SegmentWidth == 1 || (cl.IsPipe && netAppearance.SegmentWidth > 1)));
                if (colorLabel == null || colorLabel.StatusVisibility == ColorLabelStatusVisibility.Always)
                {
                    netAppearance.ViewType = NetViewType.Design;
                }
                else
                {
                    netAppearance.ViewType = NetViewType.Hidden;
                }
            }
        }

        /// <summary>
        /// Colour and status are decided from different flags. The colour uses the parent object's
        /// InScope when there is a parent, and the appearance's own flag otherwise. The status
        /// always uses the appearance's own InScope.
        /// </summary>
        public void ClearStatus()
        {
            foreach (ObjectAppearance appearance in this.Appearances)
            {
                if (appearance.ParentObject?.InScope ?? appearance.InScope)
                {
                    appearance.ForegroundColor = DefaultColors.Session;
                }
                else
                {
                    appearance.ForegroundColor = DefaultColors.DarkSession;
                }

                if (appearance.InScope)
                {
                    appearance.ObjectStatus = ObjectStatus.Unknown;
                }
                else
                {
                    appearance.ObjectStatus = ObjectStatus.NotInScope;
                }
            }

            foreach (NetAppearance appearance in this.NetAppearances)
            {
                appearance.ViewType = NetViewType.SessionGray;
            }
        }

        /// <summary>
        /// The item is the parent itself when it is an Item, or the ParentItem of an ItemObject.
        /// Every status in the list is checked against that item's ID in order, and appearances
        /// resolving to no item are skipped.
        /// </summary>
        public void SetStatusColors(List<StatusItem> statuses)
        {
            foreach (ObjectAppearance appearance in this.Appearances)
            {
                Item item = null;
                if (appearance.ParentObject is Item parentItem)
                {
                    item = parentItem;
                }
                else if (appearance.ParentObject is ItemObject itemObj)
                {
                    item = itemObj.ParentItem;
                }

                if (item != null)
                {
                    foreach (var status in statuses)
                    {
                        status.CheckObjectStatus(appearance, item.ID);
                    }
                }
            }
        }
    }
}
