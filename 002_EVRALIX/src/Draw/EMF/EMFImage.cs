using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using EVRALIX.Draw.EMF.GDI;
using EVRALIX.Draw.EMF.GDI.BitmapRecords;
using SkiaSharp;

namespace EVRALIX.Draw.EMF
{
    /// <summary>
    /// Represents an EMF image.
    /// </summary>
    public class EMFImage : IDisposable
    {
        #region Properties
        #region Colors
        /// <summary>
        /// Gets or sets the fill override color.
        /// </summary>
        public SKColor FillOverrideColor { get; set; }
        /// <summary>
        /// Gets or sets the draw override color.
        /// </summary>
        public SKColor DrawOverrideColor { get; set; }
        /// <summary>
        /// Gets or sets the foreground color.
        /// </summary>
        public SKColor ForegroundColor { get; set; }
        /// <summary>
        /// Gets or sets the background color.
        /// </summary>
        public SKColor BackgroundColor { get; set; }
        /// <summary>
        /// Gets or sets the text color.
        /// </summary>
        public SKColor TextColor { get; set; }
        /// <summary>
        /// Gets or sets a value indicating whether the border is black.
        /// </summary>
        public bool BlackBorder { get; set; }
        #endregion
        #region Device Context
        /// <summary>
        /// GDI drawing context.
        /// </summary>
        public IntPtr DC { get; set; }
        /// <summary>
        /// EMF header.
        /// </summary>
        public EMFHeader Header { get; set; }
        /// <summary>
        /// Gets or sets the drawing canvas.
        /// </summary>
        public SKCanvas Canvas { get; set; }
        /// <summary>
        /// Gets or sets initial transformation matrix for canvas.
        /// </summary>
        public SKMatrix InitialTransform { get; set; }
        #endregion
        #region Pens
        /// <summary>
        /// Gets or sets a value indicating whether the pen is from the Windows stock.
        /// </summary>
        public bool IsStockPen { get; set; }
        /// <summary>
        /// When true, the pen is not owned here and the CurrentPen setter replaces it without
        /// disposing it. The setter clears the flag, so code that assigns a shared pen must set the
        /// flag back to true after the assignment, as Paint does.
        /// </summary>
        public bool penIsImmutable = false;
        private int disposeCount = 0;

        private SKPaint currentPen;
        /// <summary>
        /// Gets or sets the current pen.
        /// </summary>
        public SKPaint CurrentPen
        {
            get
            {
                return currentPen;
            }
            set
            {
                if (currentPen != null)
                {
                    // Errors from disposing the old pen are swallowed so the assignment below
                    // always happens.
                    try
                    {
                        // Counts every replacement of a non-null pen, whether or not it was
                        // disposed.
                        disposeCount++;
                        if (!penIsImmutable)
                        {
                            currentPen.Dispose();
                        }
                        penIsImmutable = false;
                    }
                    catch
                    {

                    }
                    currentPen = null;
                }
                currentPen = value;
            }
        }
        #endregion
        #region Brushes
        /// <summary>
        /// Gets or sets a value indicating whether the brush is from the Windows stock.
        /// </summary>
        public bool IsStockBrush { get; set; }
        /// <summary>
        /// Same ownership rule as penIsImmutable, applied to the current brush.
        /// </summary>
        public bool brushIsImmutable = false;

        private SKPaint currentBrush;
        /// <summary>
        /// Gets or sets the current brush.
        /// </summary>
        public SKPaint CurrentBrush
        {
            get
            {
                return currentBrush;
            }
            set
            {
                if (currentBrush != null)
                {
                    try
                    {
                        if (!brushIsImmutable)
                        {
                            currentBrush.Dispose();
                        }
                        brushIsImmutable = false;
                    }
                    catch
                    {

                    }
                    currentBrush = null;
                }
                currentBrush = value;
            }
        }
        #endregion
        #region Path
        /// <summary>
        /// Gets or sets the current point.
        /// </summary>
        public SKPointI CurrentPosition { get; set; }
        /// <summary>
        /// Gets or sets the text alignment style
        /// </summary>
        public int TextAligment { get; set; }
        /// <summary>
        /// Gets or sets the polygon fill mode.
        /// </summary>
        public SKPathFillType PolyFillMode { get; set; }
        /// <summary>
        /// Same ownership rule as penIsImmutable, applied to the current path.
        /// </summary>
        public bool pathIsImmutable = false;
        private SKPath path;
        /// <summary>
        /// Gets or sets the current path.
        /// </summary>
        public SKPath Path
        {
            get
            {
                return path;
            }
            set
            {
                if (path != null)
                {
                    try
                    {
                        if (!pathIsImmutable)
                        {
                            path.Dispose();
                        }
                        pathIsImmutable = false;
                    }
                    catch
                    {

                    }
                    path = null;
                }
                path = value;
            }
        }
        /// <summary>
        /// Gets or sets a value indicating whether the path is open.
        /// </summary>
        public bool PathOpen { get; set; }
        /// <summary>
        /// Gets or sets the current path transform.
        /// </summary>
        public SKMatrix PathTransform { get; set; }
        #endregion
        #region Mapping
        private SKSizeI windowSize;
        /// <summary>
        /// Gets or sets the window size.
        /// <para />
        /// The width and height used to convert from MM_ISOTROPIC form MM_ISOTROPIC to the viewport size.
        /// </summary>
        public SKSizeI WindowSize
        {
            get
            {
                return windowSize;
            }
            set
            {
                windowSize = value;
                // Rebuilds the canvas transform from InitialTransform on every change.
                ResetTransform();
            }
        }

        private SKPointI windowOrigin;
        /// <summary>
        /// Gets or sets the window origin.
        /// <para />
        /// The x and y coordinates used to move the WindowOrg attribute.
        /// </summary>
        public SKPointI WindowOrigin
        {
            get
            {
                return windowOrigin;
            }
            set
            {
                windowOrigin = value;
                ResetTransform();
            }
        }

        private SKPointI brushOrigin;
        /// <summary>
        /// Gets or sets the brush origin.
        /// <para />
        /// The x and y coordinates use to set the origin of the brush.
        /// </summary>
        public SKPointI BrushOrigin
        {
            get
            {
                return brushOrigin;
            }
            set
            {
                // Unlike the window and viewport values, the brush origin does not touch the
                // transform.
                brushOrigin = value;
            }
        }

        private SKSizeI viewportSize;
        /// <summary>
        /// Gets or sets the viewport size.
        /// <para />
        /// The width and height used to convert from MM_ISOTROPIC form MM_ISOTROPIC to the viewport size.
        /// </summary>
        public SKSizeI ViewportSize
        {
            get
            {
                return viewportSize;
            }
            set
            {
                viewportSize = value;
                ResetTransform();
            }
        }

        private SKPointI viewportOrigin;
        /// <summary>
        /// Gets or sets the viewport origin.
        /// <para />
        /// The x and y coordinates used to move the Viewport origin attribute.
        /// </summary>
        public SKPointI ViewportOrigin
        {
            get
            {
                return viewportOrigin;
            }
            set
            {
                viewportOrigin = value;
                ResetTransform();
            }
        }

        private MapMode mapMode;
        /// <summary>
        /// Gets or sets the mapping mode.
        /// <para />
        /// A value that specifies the new mapping mode.
        /// </summary>
        public MapMode MapMode
        {
            get
            {
                return mapMode;
            }
            set
            {
                mapMode = value;
                // Only switching to Isotropic recalculates the viewport and the transform. Other
                // modes keep the current transform until a window or viewport value changes.
                if (mapMode == MapMode.Isotropic)
                {
                    FixViewPortSize();
                    ResetTransform();
                }
            }
        }

        /// <summary>
        /// Re-adjusts the viewport size to make the width and height match when the map mode is MM_ISOTROPIC.
        /// </summary>
        public void FixViewPortSize()
        {
            if (mapMode == MapMode.Isotropic)
            {
                // Keeps the viewport width and its height sign, and sets the height magnitude so the
                // viewport matches the window aspect. Example: viewport 200x300 with window 100x50
                // gives height 200*50/100 = 100. Nothing changes while the window width is zero.
                if (windowSize.Width != 0)
                {
                    int height = (int)Math.Abs((long)viewportSize.Width * windowSize.Height / windowSize.Width);
                    viewportSize = new SKSizeI(viewportSize.Width, viewportSize.Height < 0 ? -height : height);
                }
            }
        }
        #endregion
        #region Miter
        uint miterLimit;
        /// <summary>
        /// Gets or sets the miter limit.
        /// </summary>
        public uint MiterLimit
        {
            get
            {
                return miterLimit;
            }
            set
            {
                miterLimit = value;
                if (currentPen != null && currentPen.StrokeMiter != miterLimit)
                {
                    if (penIsImmutable)
                    {
                        // An immutable pen may be shared, so it is cloned before its miter is
                        // changed. The original is replaced through the field, not the setter, so
                        // it is not disposed.
                        currentPen = currentPen.Clone();
                        penIsImmutable = false;
                    }
                    try
                    {
                        currentPen.StrokeMiter = (float)miterLimit;
                    }
                    catch
                    {

                    }
                }
            }
        }
        #endregion
        #region Resources
        /// <summary>
        /// List of records.
        /// </summary>
        public List<EMFRecord> Records { get; set; } = new List<EMFRecord>();
        /// <summary>
        /// List of GDI objects.
        /// </summary>
        public List<IGDIObject> GDIObjects { get; set; } = new List<IGDIObject>();
        #endregion
        #region Device Context
        /// <summary>
        /// Saved device-context states, last saved on top.
        /// </summary>
        readonly Stack<DeviceContext> DCs = new Stack<DeviceContext>();
        /// <summary>
        /// Canvas save count from the start of Paint, below every state the records save.
        /// </summary>
        int paintSaveCount;
        #endregion
        #region Default Values
        /// <summary>
        /// Same ownership rule as penIsImmutable, applied to the current font.
        /// </summary>
        public bool fontIsImmutable;
        private SKFont font;
        /// <summary>
        /// Gets or sets the current font.
        /// </summary>
        public SKFont Font
        {
            get
            {
                return font;
            }
            set
            {
                if (font != null)
                {
                    try
                    {
                        if (!fontIsImmutable)
                        {
                            font.Dispose();
                        }
                        fontIsImmutable = false;
                    }
                    catch
                    {

                    }
                }
                font = value;
            }
        }
        /// <summary>
        /// Gets or sets the current background mode.
        /// </summary>
        public BackgroundMode BackgroundMode { get; set; }
        /// <summary>
        /// Gets or sets the current ROP2 mode.
        /// </summary>
        public RasterOp ROP2Mode { get; set; }
        /// <summary>
        /// Gets or sets the current ICM mode.
        /// </summary>
        public ICMMode ICMMode { get; set; }
        /// <summary>
        /// Gets or sets the current arc direction.
        /// </summary>
        public ArcDirection ArcDirection { get; set; }
        /// <summary>
        /// Gets or sets the current image-color filter.
        /// </summary>
        public AppliedColorFilter ColorFilter { get; set; }
        #endregion
        #region Scale
        /// <summary>
        /// Gets or sets scale factor to resize images.
        /// </summary>
        public float ImageScale { get; set; } = 1;
        /// <summary>
        /// Gets or sets the DPI scale factor.
        /// </summary>
        public float DPIScale { get; set; } = 1;
        #endregion
        #endregion
        #region Initialization
        /// <summary>
        /// Decodes EMF metafile from <paramref name="stream"/>.
        /// </summary>
        /// <param name="stream">Input <see cref="Stream"/>.</param>
        public EMFImage(Stream stream)
        {
            Init(stream, null);
        }

        /// <summary>
        /// Decodes EMF metafile from <paramref name="stream"/>
        /// with applied <paramref name="colorFilter"/>.
        /// </summary>
        /// <param name="stream">Input <see cref="Stream"/></param>
        /// <param name="colorFilter">INput <see cref="AppliedColorFilter"/>.</param>
        public EMFImage(Stream stream, AppliedColorFilter colorFilter)
        {
            Init(stream, colorFilter);
        }
        #endregion
        #region IDisposable
        /// <inheritdoc/>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        /// <summary>
        /// Releases Unmanaged and - optionally - Managed Resources.
        /// </summary>
        /// <param name="disposing">
        /// <c>true</c> to release both managed and unmanaged resources; <c>false</c> to release only unmanaged resources.
        /// </param>
        protected virtual void Dispose(bool disposing)
        {
            CurrentBrush?.Dispose();
            CurrentBrush = null;

            CurrentPen?.Dispose();
            CurrentPen = null;

            Font?.Dispose();
            Font = null;

            Path?.Dispose();
            Path = null;


            // The canvas belongs to the caller, so it is only released, not disposed.
            if (Canvas != null)
            {
                Canvas = null;
            }

            // GDI objects collected during Optimize are owned here and disposed with the image.
            foreach (IGDIObject obj in GDIObjects)
            {
                obj.Dispose();
            }
        }
        #endregion
        #region Optimization
        /// <summary>
        /// Optimize stream.
        /// <para />
        /// 1.Remove Repeated ROP2 records.
        /// <para />
        /// 2.Remove Duplicate brushes, pens and fonts.
        /// <para />
        /// 3.Remove BITBLT records without image.
        /// <para />
        /// 4.Remove Repeated SelectObjects.
        /// <para />
        /// 5.Remove Deleteobjects of merged objects.
        /// </summary>
        private void Optimize()
        {
            // -1 is not a raster op value, so the first EMR_SETROP2 always differs and is kept.
            // Later ones are dropped only when they repeat the mode already in force.
            RasterOp ROP2Mode = (RasterOp)(-1);    // Initial ROP2Mode can not take that value.
            int CurrentPenIndex = -1, CurrentBrushIndex = -1, CurrentFontIndex = -1, NullRegionIndex = -1;
            // Create records are folded into GDIObjects, equal objects share one entry, and every
            // later reference to the handle is rewritten to that entry.
            for (int i = 0; i < Records.Count; i++)
            {
                switch (Records[i].RecordType)
                {
                    case RecordType.EMR_SETROP2:
                        {
                            if (ROP2Mode != ((EMR_SetROP2)Records[i]).ROP2Mode)
                            {
                                ROP2Mode = ((EMR_SetROP2)Records[i]).ROP2Mode;
                            }
                            else
                            {
                                Records.RemoveAt(i);
                                i--;
                            }
                            break;
                        }
                    case RecordType.EMR_CREATEPEN:
                        {
                            LogPen pen = ((EMR_CreatePen)Records[i]).Pen;
                            int index = ((EMR_CreatePen)Records[i]).Index;
                            // CreateObject to be deleted and remove the record
                            Records.RemoveAt(i);
                            // The create record is removed and i is stepped back so the loop's
                            // increment lands on the record that slid into this slot.
                            i--;
                            // Check if GDIObject list have the pen
                            bool found = false;
                            int newindex = GDIObjects.Count;
                            // Searches from the end so the most recently added equal object is
                            // reused. An empty list finds nothing and the object is appended.
                            for (int j = GDIObjects.Count; --j >= 0;)
                            {
                                LogPen _pen = GDIObjects[j] as LogPen;
                                if (_pen != null && _pen.Equals(pen))
                                {
                                    found = true;
                                    newindex = j;
                                    break;
                                }
                            }
                            if (!found)
                                GDIObjects.Add(pen);
                            // newindex is the position of the equal object in GDIObjects, or the
                            // old Count, which is where the Add above just placed the new one.
                            // From here on, selections of this handle point into GDIObjects rather
                            // than into the metafile handle table.
                            SubstituteObject(i, index, newindex);
                            break;
                        }
                    case RecordType.EMR_EXTCREATEPEN:
                        {
                            LogPenEx pen = ((EMR_ExtCreatePen)Records[i]).Pen;
                            int index = ((EMR_ExtCreatePen)Records[i]).Index;
                            // CreateObject to be deleted and remove the record
                            Records.RemoveAt(i);
                            i--;
                            // Check if GDIObject list have the pen
                            bool found = false;
                            int newindex = GDIObjects.Count;
                            for (int j = GDIObjects.Count; --j >= 0;)
                            {
                                LogPenEx _pen = GDIObjects[j] as LogPenEx;
                                if (_pen != null && _pen.Equals(pen))
                                {
                                    found = true;
                                    newindex = j;
                                    break;
                                }
                            }
                            if (!found)
                                GDIObjects.Add(pen);
                            SubstituteObject(i, index, newindex);
                            break;
                        }
                    case RecordType.EMR_CREATEBRUSHINDIRECT:
                        {
                            LogBrush brush = ((EMR_CreateBrushIndirect)Records[i]).Brush;
                            int index = ((EMR_CreateBrushIndirect)Records[i]).Index;
                            // CreateObject to be deleted and remove the record
                            Records.RemoveAt(i);
                            i--;
                            // Check if GDIObject list have the brush
                            bool found = false;
                            int newindex = GDIObjects.Count;
                            for (int j = GDIObjects.Count; --j >= 0;)
                            {
                                LogBrush _brush = GDIObjects[j] as LogBrush;
                                if (_brush != null && _brush.Equals(brush))
                                {
                                    found = true;
                                    newindex = j;
                                    break;
                                }
                            }
                            if (!found)
                                GDIObjects.Add(brush);
                            SubstituteObject(i, index, newindex);
                            break;
                        }
                    case RecordType.EMR_CREATEDIBPATTERNBRUSHPT:
                        {
                            DibPatternBrush brush = ((EMR_CreateDibPatternBrushPT)Records[i]).Brush;
                            int index = ((EMR_CreateDibPatternBrushPT)Records[i]).Index;
                            // CreateObject to be deleted and remove the record
                            Records.RemoveAt(i);
                            i--;
                            // Check if GDIObject list have the brush
                            bool found = false;
                            int newindex = GDIObjects.Count;
                            for (int j = GDIObjects.Count; --j >= 0;)
                            {
                                DibPatternBrush _brush = GDIObjects[j] as DibPatternBrush;
                                if (_brush != null && _brush.Equals(brush))
                                {
                                    found = true;
                                    newindex = j;
                                    break;
                                }
                            }
                            if (!found)
                                GDIObjects.Add(brush);
                            SubstituteObject(i, index, newindex);
                            break;
                        }
                    case RecordType.EMR_EXTCREATEFONTINDIRECTW:
                        {
                            LogFont lf = ((EMR_ExtCreateFontIndirectW)Records[i]).LogFont;
                            int index = ((EMR_ExtCreateFontIndirectW)Records[i]).Index;
                            // CreateObject to be deleted and remove the record
                            Records.RemoveAt(i);
                            i--;
                            // Check if GDIObject list have the font
                            bool found = false;
                            int newindex = GDIObjects.Count;
                            for (int j = GDIObjects.Count; --j >= 0;)
                            {
                                LogFont _lf = GDIObjects[j] as LogFont;
                                if (_lf != null && _lf.Equals(lf))
                                {
                                    found = true;
                                    newindex = j;
                                    break;
                                }
                            }
                            if (!found)
                                GDIObjects.Add(lf);
                            SubstituteObject(i, index, newindex);
                            break;
                        }
                    // Remove BITBLT records that carry no image
                    case RecordType.EMR_BITBLT:
                        {
                            if (((EMR_BITBLT)Records[i]).Image == null)
                            {
                                Records.RemoveAt(i);
                                i--;
                            }
                            break;
                        }
                }
            }
            // Remove repeated SelectObjects
            for (int i = 0; i < Records.Count; i++)
            {
                // This pass runs after all handles are rewritten, so equal objects created under
                // different handles now share one index and their repeated selections can be
                // caught.
                if (Records[i].RecordType == RecordType.EMR_RESTOREDC)
                {
                    // A restore may bring back older selections, so the current ones are unknown.
                    CurrentPenIndex = -1;
                    CurrentBrushIndex = -1;
                    CurrentFontIndex = -1;
                    NullRegionIndex = -1;
                }
                else if (Records[i].RecordType == RecordType.EMR_SELECTOBJECT)
                {
                    int index = ((EMR_SelectObject)Records[i]).ObjectIndex;
                    // A selection of the object already current for its kind changes nothing and
                    // is removed. GDIObjects positions and stock values are distinct, so comparing
                    // against all four trackers at once is enough.
                    if (index == CurrentPenIndex || index == CurrentBrushIndex || index == CurrentFontIndex || index == NullRegionIndex)
                    {
                        Records.RemoveAt(i);
                        i--;
                    }
                    else if (index >= 0 && index < GDIObjects.Count)
                    {
                        // You can have brushes, penss or font objects
                        if (GDIObjects[index] is LogPen || GDIObjects[index] is LogPenEx)
                            CurrentPenIndex = index;
                        else if (GDIObjects[index] is LogBrush || GDIObjects[index] is DibPatternBrush)
                            CurrentBrushIndex = index;
                        else if (GDIObjects[index] is LogFont || GDIObjects[index] is LogFontEx || GDIObjects[index] is LogFontExDv || GDIObjects[index] is LogFontPanose)
                            CurrentFontIndex = index;
                    }
                    else
                    {
                        // Stock object handles have the high bit set, so they are negative as int
                        // and land here. The (uint) cast maps them back onto StockObject. Indices
                        // that match no listed stock object change no tracker.
                        switch ((StockObject)(uint)index)
                        {
                            case StockObject.WHITE_BRUSH:
                            case StockObject.LTGRAY_BRUSH:
                            case StockObject.GRAY_BRUSH:
                            case StockObject.DKGRAY_BRUSH:
                            case StockObject.BLACK_BRUSH:
                            case StockObject.NULL_BRUSH:
                            case StockObject.DC_BRUSH:
                                CurrentBrushIndex = index;
                                break;
                            case StockObject.WHITE_PEN:
                            case StockObject.BLACK_PEN:
                            case StockObject.NULL_PEN:
                            case StockObject.DC_PEN:
                                CurrentPenIndex = index;
                                break;
                            case StockObject.OEM_FIXED_FONT:
                            case StockObject.ANSI_FIXED_FONT:
                            case StockObject.ANSI_VAR_FONT:
                            case StockObject.SYSTEM_FONT:
                            case StockObject.DEVICE_DEFAULT_FONT:
                            case StockObject.SYSTEM_FIXED_FONT:
                            case StockObject.DEFAULT_GUI_FONT:
                                CurrentFontIndex = index;
                                break;
                            case StockObject.DEFAULT_PALETTE:
                                // NullRegionIndex tracks the palette stock object, so repeated
                                // selections of it are removed too.
                                NullRegionIndex = index;
                                break;
                        }
                    }
                }
            }
        }
        #endregion
        #region Helpers
        private readonly List<EMFRecord> substitutedSelects = new List<EMFRecord>();

        private void SubstituteObject(int StartIndex, int OriginalIndex, int NewIndex)
        {
            bool deleted = false;
            int count = Records.Count;
            // Records.Count is read once; that holds because the loop breaks right after the only
            // RemoveAt.
            for (int i = StartIndex; i < count; i++)
            {
                switch (Records[i].RecordType)
                {
                    // Substitute
                    case RecordType.EMR_SELECTOBJECT:
                        {
                            try
                            {
                                EMFRecord sel = Records[i];
                                if (((EMR_SelectObject)sel).ObjectIndex == OriginalIndex && !substitutedSelects.Any(r => ReferenceEquals(r, sel)))
                                {
                                    ((EMR_SelectObject)sel).ObjectIndex = NewIndex;
                                    substitutedSelects.Add(sel);
                                }
                            }
                            catch
                            {
                            }
                            break;
                        }
                    // A DeleteObject frees the handle slot, and a later create record may reuse
                    // that slot for a different object, so substitution stops here. The delete
                    // record itself is dropped because the merged object stays alive in
                    // GDIObjects.
                    case RecordType.EMR_DELETEOBJECT:
                        {
                            if (((EMR_DeleteObject)Records[i]).ObjectIndex == OriginalIndex)
                            {
                                Records.RemoveAt(i);
                                deleted = true;
                                break;
                            }
                            break;
                        }
                }
                if (deleted)
                    break;
            }
        }
        #endregion
        #region Init
        /// <summary>
        /// Initializes the current instance setting up the media box and decoding the file.
        /// </summary>
        public void Init(Stream stream, AppliedColorFilter colorFilter)
        {
            EMFReader rdr = new EMFReader(stream, this);
            // Initialize bounds
            _top = int.MaxValue;
            _bottom = int.MinValue;
            _left = int.MaxValue;
            _right = int.MinValue;
            // Initialize device context atributes
            FillOverrideColor = SKColors.White;
            DrawOverrideColor = SKColors.Black;
            BackgroundColor = SKColors.White;
            ForegroundColor = SKColors.Black;
            TextColor = SKColors.Black;
            BlackBorder = false;
            Header = null;
            IsStockBrush = true;
            // The default brush and pen are set through the fields, bypassing the setters, and
            // flagged immutable so the first replacement through CurrentBrush or CurrentPen does
            // not dispose them.
            currentBrush = new SKPaint() { Color = SKColors.Transparent, Style = SKPaintStyle.Fill };
            brushIsImmutable = true;
            IsStockPen = true;
            currentPen = new SKPaint() { Color = SKColors.Black, Style = SKPaintStyle.Stroke, StrokeWidth = 1 };
            penIsImmutable = true;
            Path = null;
            CurrentPosition = SKPointI.Empty;
            PathTransform = SKMatrix.Identity;
            PolyFillMode = SKPathFillType.Winding;
            TextAligment = 0;
            // Mapping values are set through the fields so neither ResetTransform nor
            // FixViewPortSize runs.
            windowSize = SKSizeI.Empty;
            viewportSize = SKSizeI.Empty;
            windowOrigin = SKPointI.Empty;
            viewportOrigin = SKPointI.Empty;
            mapMode = MapMode.TWIPS;
            miterLimit = 10;
            // Form the Reference Device Context(rdc) creation the default, stock font of the Windows graphics system.
            Font = new SKFont(SKTypeface.FromFamilyName("Arial"), 12, 1.0f, 0.0f);
            fontIsImmutable = false;
            BackgroundMode = BackgroundMode.Opaque;
            ROP2Mode = RasterOp.R2_COPYPEN;
            ICMMode = ICMMode.Off;
            ArcDirection = ArcDirection.Clockwise;
            ColorFilter = colorFilter;
            RecordType type;
            try
            {
                do
                {
                    // A failed read, for example past the end of the stream, throws into the outer
                    // catch, which also ends the loop; records read so far are kept.
                    type = (RecordType)rdr.ReadUInt32();
                    int length = (int)rdr.ReadUInt32();
                    EMFRecord rec = null;
                    try
                    {
                        // A record that fails to parse leaves rec null and is skipped.
                        rec = EMFRecord.GetRecord(rdr, type, length, this);
                    }
                    catch
                    {
                    }

                    if (rec != null)
                    {
                        if (type == RecordType.EMR_HEADER)
                        {
                            Header = (EMFHeader)rec;
                        }

                        bool remove = false;
                        // 0 is not a defined binary raster operation, so such records are dropped
                        // at load.
                        if (type == RecordType.EMR_SETROP2 && ((EMR_SetROP2)rec).ROP2Mode == 0)
                        {
                            remove = true;
                        }
                        else if (type == RecordType.EMR_SELECTOBJECT)
                        {
                            // Only back-to-back selections of the same handle are dropped here;
                            // Optimize removes the rest later.
                            if (Records.Count > 0)
                            {
                                var prev = Records.Last();
                                if (prev.RecordType == RecordType.EMR_SELECTOBJECT)
                                {
                                    int Index = ((EMR_SelectObject)rec).ObjectIndex;
                                    if (Index == ((EMR_SelectObject)Records.Last()).ObjectIndex)
                                    {
                                        remove = true;
                                    }
                                }
                            }
                        }
                        // Coments don't have to be consideried
                        else if (type == RecordType.EMR_COMMENT || type == RecordType.EMR_EOF)
                        {
                            // EMR_EOF is not stored, yet it still ends the loop because the test
                            // uses type, not rec.
                            remove = true;
                        }
                        if (!remove)
                            Records.Add(rec);
                    }
                } while (type != RecordType.EMR_EOF);
            }
            catch { }
            try
            {
                // A failure inside Optimize is swallowed, leaving Records as far as it got.
                Optimize();
            }
            catch { }
        }
        #endregion
        #region Paint
        /// <summary>
        /// Paints the image in a Skia canvas.
        /// </summary>
        /// <param name="canvas">Skia canvas.</param>
        public void Paint(SKCanvas canvas)
        {
            Canvas = canvas;
            // The canvas state is saved so a clip reset can go back to the clip painting began with.
            paintSaveCount = canvas.Save();
            // Save graphics original state
            savedTransform = new SKMatrix(canvas.TotalMatrix.Values);
            // savedTransform keeps the canvas matrix from before painting for the final restore;
            // InitialTransform is the base every ResetTransform starts from.
            InitialTransform = new SKMatrix(savedTransform.Values);
            // By now only records having a Render method are rendered
            int count = Records.Count;

            for (int i = 0; i < count; i++)
            {
                try
                {
                    // Each record renders in its own try so a failing record does not stop the
                    // rest.
                    Records[i].Render(this);
                }
                catch { }
            }
            // Restore current state
            CurrentPen = new SKPaint() { Color = SKColors.Black, Style = SKPaintStyle.Stroke, StrokeWidth = 1 };
            // The pen and brush left by the records are disposed by the setters unless flagged
            // immutable. The flags are set after the assignments because the setters clear them.
            penIsImmutable = true;
            IsStockPen = true;
            CurrentBrush = new SKPaint() { Color = SKColors.Transparent, Style = SKPaintStyle.Fill };
            brushIsImmutable = true;
            IsStockBrush = true;
            // Puts back the clip and matrix the canvas had before Paint, undoing any clipping and
            // mapping applied by the records.
            canvas.RestoreToCount(paintSaveCount);
            canvas.SetMatrix(savedTransform);
        }
        #endregion
        #region Transform
        /// <summary>
        /// Canvas matrix captured at the start of Paint and restored at its end.
        /// </summary>
        SKMatrix savedTransform;
        /// <summary>
        /// Resets the transformation matrix to the original one.
        /// </summary>
        public void ResetTransform()
        {
            // Before Paint sets Canvas, mapping changes only update fields.
            if (Canvas == null)
                return;
            // Starting again from InitialTransform keeps repeated calls from stacking scales and
            // translations.
            Canvas.SetMatrix(InitialTransform);
            // Add metafile scale
            float scaleX = 1.0f;
            float scaleY = 1.0f;
            // Scaling needs all four extents nonzero; otherwise both factors stay 1 and only the
            // translations apply.
            if (viewportSize.Width != 0 && viewportSize.Height != 0 && windowSize.Width != 0 && windowSize.Height != 0)
            {
                scaleX = (float)viewportSize.Width / (float)windowSize.Width;
                scaleY = (float)viewportSize.Height / (float)windowSize.Height;
                if (!float.IsNaN(scaleX) && scaleX != 0 && !float.IsNaN(scaleY) && scaleY != 0)
                {
                    if (scaleX != 1 || scaleY != 1)
                        Canvas.Scale(scaleX, scaleY);
                }
            }
            // Compute translation to WindowsOrigin
            if (WindowOrigin.X != 0 || WindowOrigin.Y != 0)
            {
                // A translation after Scale is multiplied by the scale, so the logical window
                // origin is scaled into device units. Example: viewport width 200 and window
                // width 100 give scaleX 2; WindowOrigin.X 50 translates by -50, which the scale
                // turns into -100.
                Canvas.Translate(-windowOrigin.X, -windowOrigin.Y);
            }
            // Compute translation to ViewPortOrigin
            if (viewportOrigin.X != 0 || viewportOrigin.Y != 0)
            {
                Canvas.Translate(viewportOrigin.X / scaleX, viewportOrigin.Y / scaleY);
            }
        }
        #endregion
        #region Bounds
        private int _top;
        private int _left;
        private int _bottom;
        private int _right;

        public int Top
        {
            get { return _top; }
            set { _top = value; }
        }

        public int Left
        {
            get { return _left; }
            set { _left = value; }
        }

        public int Bottom
        {
            get { return _bottom; }
            set { _bottom = value; }
        }

        public int Right
        {
            get { return _right; }
            set { _right = value; }
        }

        /// <summary>
        /// Grows the bounds to include point; edges only ever widen.
        /// </summary>
        public void UpdateBounds(SKPointI point)
        {
            if (_left > point.X) _left = point.X;
            if (_right < point.X) _right = point.X;
            if (_top > point.Y) _top = point.Y;
            if (_bottom < point.Y) _bottom = point.Y;
        }

        /// <summary>
        /// Applies the UpdateBounds rule to each point; null is ignored.
        /// </summary>
        public void UpdatePointArray(SKPointI[] points)
        {
            if (points == null)
                return;
            int length = points.Length;
            for (int i = 0; i < length; i++)
            {
                SKPointI point = points[i];
                if (_left > point.X) _left = point.X;
                if (_right < point.X) _right = point.X;
                if (_top > point.Y) _top = point.Y;
                if (_bottom < point.Y) _bottom = point.Y;
            }
        }

        /// <summary>
        /// Returns a new array; null input gives an empty array rather than null.
        /// </summary>
        public SKPointI[] AdjustedPoints(SKPointI[] points)
        {
            if (points == null)
                return Array.Empty<SKPointI>();
            SKPointI[] temp = new SKPointI[points.Length];
            int length = points.Length;
            for (int i = 0; i < length; i++)
            {
                SKPointI point = points[i];
                // Shifts points so the top-left of the bounds becomes the origin. Example: Left
                // 10, Top 20 and point (15, 25) give (5, 5).
                temp[i] = new SKPointI(point.X - _left, point.Y - _top);
            }
            return temp;
        }

        public SKPointI AdjustedPoint(SKPointI point)
        {
            return new SKPointI(point.X - _left, point.Y - _top);
        }
        #endregion
        #region DeviceContext

        /// <summary>
        /// Snapshots the current state onto DCs; RestoreDC pops the latest snapshot.
        /// </summary>
        public void SaveDC()
        {
            DeviceContext dc = new DeviceContext(this);
            DCs.Push(dc);
        }

        public void RestoreDC()
        {
            // Restoring with no saved state is ignored.
            if (DCs.Count > 0)
            {
                DeviceContext dc = DCs.Pop();
                dc.Restore(this);
            }
        }

        /// <summary>
        /// Widens the clip back to the one in force at the latest SaveDC, or when painting began,
        /// since a Skia clip only widens by restoring a saved state; the current matrix is kept.
        /// </summary>
        public void ResetClip()
        {
            SKMatrix current = Canvas.TotalMatrix;
            Canvas.RestoreToCount(DCs.Count > 0 ? DCs.Peek().SaveCount : paintSaveCount);
            Canvas.Save();
            Canvas.SetMatrix(current);
        }
        #endregion

        /// <summary>
        /// Set by GetROP2Pen to tell whether the last pen it returned was a fixed colour or a plain
        /// clone.
        /// </summary>
        public bool ROP2PenIsStock {  get; set; }

        /// <summary>
        /// Returns a new paint on every call, so the caller owns it. Returns null when no pen is
        /// set.
        /// </summary>
        public SKPaint GetROP2Pen()
        {
            if (CurrentPen == null)
                return null;

            // ROP2PenIsStock ends true for the fixed-colour results and the plain clone, and false
            // for pens derived from the current pen colour.
            ROP2PenIsStock = false;
            switch (ROP2Mode)
            {
                // Fixed-colour results use width 1 scaled by both DPIScale and ImageScale; pens
                // derived from the current pen scale its width by DPIScale only.
                case RasterOp.R2_BLACK: // pen color set to black
                    ROP2PenIsStock = true;
                    penIsImmutable = false;
                    return new SKPaint() { Color = SKColors.Black, Style = SKPaintStyle.Stroke, StrokeWidth = 1.0f * DPIScale * ImageScale };
                // Modes that mix with the existing pixels cannot read the destination here, so
                // they are approximated from the pen colour alone.
                case RasterOp.R2_MASKNOTPEN: // inverted pen color and screen color are combined become1 using the AND operator.
                    penIsImmutable = false;
                    return new SKPaint() { Color = CurrentPen.Color.Invert((byte)127), Style = SKPaintStyle.Stroke, StrokeWidth = CurrentPen.StrokeWidth * DPIScale };
                case RasterOp.R2_NOTCOPYPEN: // inverted pen color is copied to the screen.
                    penIsImmutable = false;
                    return new SKPaint() { Color = CurrentPen.Color.Invert((byte)255), Style = SKPaintStyle.Stroke, StrokeWidth = CurrentPen.StrokeWidth * DPIScale };
                case RasterOp.R2_MASKPENNOT: // combination of the colors common to both the screen and the inverse of the pen.
                    penIsImmutable = false;
                    return new SKPaint() { Color = CurrentPen.Color.AddAlpha(127), Style = SKPaintStyle.Stroke, StrokeWidth = CurrentPen.StrokeWidth * DPIScale };
                case RasterOp.R2_XORPEN: //  combination of the colors in the pen and in the screen, but not in both.
                    penIsImmutable = false;
                    return new SKPaint() { Color = CurrentPen.Color.AddAlpha(127), Style = SKPaintStyle.Stroke, StrokeWidth = CurrentPen.StrokeWidth * DPIScale };
                case RasterOp.R2_NOTMASKPEN: // inverting the result of the R2_MASKPEN result
                    penIsImmutable = false;
                    return new SKPaint() { Color = CurrentPen.Color.Invert((byte)127), Style = SKPaintStyle.Stroke, StrokeWidth = CurrentPen.StrokeWidth * DPIScale };
                case RasterOp.R2_MASKPEN: // combination of the colors common to both the pen and the screen.
                    penIsImmutable = false;
                    return new SKPaint() { Color = CurrentPen.Color.AddAlpha(127), Style = SKPaintStyle.Stroke, StrokeWidth = CurrentPen.StrokeWidth * DPIScale };
                case RasterOp.R2_NOTXORPEN:  // inverting the result of the R2_XORPEN result
                    penIsImmutable = false;
                    return new SKPaint() { Color = CurrentPen.Color.Invert((byte)127), Style = SKPaintStyle.Stroke, StrokeWidth = CurrentPen.StrokeWidth * DPIScale };
                case RasterOp.R2_NOP: // Does not affect the screen.
                    ROP2PenIsStock = true;
                    // penIsImmutable is set as a side effect in every branch and decides whether
                    // the next CurrentPen assignment disposes the current pen; only R2_NOP leaves
                    // it true.
                    penIsImmutable = true;
                    return new SKPaint() { Color = SKColors.Transparent, Style = SKPaintStyle.Stroke, StrokeWidth = 1.0f * DPIScale * ImageScale };
                case RasterOp.R2_MERGENOTPEN: // combination of the pen color and the inverse of the screen color.
                    penIsImmutable = false;
                    return new SKPaint() { Color = CurrentPen.Color.Invert((byte)127), Style = SKPaintStyle.Stroke, StrokeWidth = CurrentPen.StrokeWidth * DPIScale };
                case RasterOp.R2_MERGEPENNOT: // combination of the pen color and the inverse of the screen color.
                    penIsImmutable = false;
                    return new SKPaint() { Color = CurrentPen.Color.AddAlpha(127), Style = SKPaintStyle.Stroke, StrokeWidth = CurrentPen.StrokeWidth * DPIScale };
                case RasterOp.R2_MERGEPEN: // combination of the pen color and the screen color.
                    penIsImmutable = false;
                    return new SKPaint() { Color = CurrentPen.Color.AddAlpha(127), Style = SKPaintStyle.Stroke, StrokeWidth = CurrentPen.StrokeWidth * DPIScale };
                case RasterOp.R2_WHITE: // pen color is set to white.
                    ROP2PenIsStock = true;
                    penIsImmutable = false;
                    return new SKPaint() { Color = SKColors.White, Style = SKPaintStyle.Stroke, StrokeWidth = 1.0f * DPIScale * ImageScale };
            }
            // Any other mode, including R2_COPYPEN, draws with a copy of the current pen.
            ROP2PenIsStock = true;
            penIsImmutable = false;
            return CurrentPen.Clone();
        }

        /// <summary>
        /// Draws the <paramref name="srcRect"/> part of an <see cref="SKBitmap"/> into <paramref name="destRect"/> after applying <paramref name="transform"/>.
        /// </summary>
        /// <param name="image">Source Bitmap</param>
        /// <param name="transform">Transformation applied before drawing.</param>
        /// <param name="destRect">Destination rectangle.</param>
        /// <param name="srcRect">Source rectangle.</param>
        public void DrawImage(SKBitmap image, SKMatrix transform, SKRect destRect, SKRect srcRect)
        {
            if (Canvas == null)
                return;
            // The canvas matrix is saved and restored so transform applies to this bitmap only.
            SKMatrix savedTransform = new SKMatrix(Canvas.TotalMatrix.Values);

            Canvas.Concat(transform);

            {
                using var paint = new SKPaint();
                Canvas.DrawBitmap(image, srcRect, destRect, paint: paint);
            }


            Canvas.SetMatrix(savedTransform);
        }
        /// <summary>
        /// Draws an <see cref="SKBitmap"/> into the given destination rectangle.
        /// </summary>
        /// <param name="image">Source Bitmap</param>
        /// <param name="x">Destination x coordinate.</param>
        /// <param name="y">Destination y</param>
        /// <param name="width">Destination width</param>
        /// <param name="height">Destination height</param>
        public void DrawImage(SKBitmap image, int x, int y, int width, int height)
        {
            if (Canvas == null)
                return;

            if (image != null)
            {
                // The colour matrix is used only when a filter is set and reports IsApplied.
                if (ColorFilter != null && ColorFilter.IsApplied)
                {
                    using var paint = new SKPaint();

                    paint.ColorFilter = SKColorFilter.CreateColorMatrix(ColorFilter.GetColorMatrix());

                    // The whole bitmap is drawn, stretched into width by height at (x, y).
                    var srcRect = new SKRect(0, 0, image.Width, image.Height);
                    var dstRect = new SKRect(x, y, x + width, y + height);

                    Canvas.DrawBitmap(image, srcRect, dstRect, paint);
                }
                else
                {
                    var srcRect = new SKRect(0, 0, image.Width, image.Height);
                    var dstRect = new SKRect(x, y, x + width, y + height);

                    Canvas.DrawBitmap(image, srcRect, dstRect);
                }
            }
        }
    }
}
