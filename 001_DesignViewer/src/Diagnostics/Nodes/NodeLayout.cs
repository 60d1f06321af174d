/*
 * Models one node of a diagnostic sequence graph: where it sits, how big it is, which nodes it
 * links to, and how it paints itself onto a SkiaSharp canvas. The constructors store the step,
 * test and maintenance data and point the prior node's pass or fail link at the new node. Each
 * constructor then calls Initialize, which picks the node's SeqType from the step's execution
 * type. SeqType and SeqState keep each other consistent and resize the box through LineHeight and
 * Width. Every box change ends in AdjustBounds, which widens the CurrentStep's TopLeft/BottomRight
 * extent to enclose this node. Paint colours the frame from SeqState, then hands the body to the
 * test or fault-group painter; shared static helpers wrap text and draw cached SVG icons.
 */
using EVRALIX.Draw;
using EVRALIX.Project.Diagnostics;
using EVRALIX.Project.Maintenance;
using EVRALIX.Project.Tests;
using EVRALIX.Project.Types;
using EVRALIX.Project.Design;
using SkiaSharp;
using System;
using System.Linq;

namespace DesignViewer.Diagnostics.Nodes
{
    /// <summary>
    /// One drawable node; nodes chain forward through NextPassStep/NextFailStep and backward
    /// through PriorStep, and several nodes may hold the same CurrentStep when a step has several
    /// outcomes.
    /// </summary>
    [Serializable]
    public class NodeLayout
    {
        #region Members

        /// <summary>
        /// Backing store for every layout property below; because it starts empty, a Size set
        /// before any Location leaves the box anchored at the origin.
        /// </summary>
        private SKRectI bounds = SKRectI.Empty;

        /// <summary>
        /// These two backing fields are changed together by the SeqType and SeqState setters, which
        /// write the other field directly so the setters do not recurse into each other.
        /// </summary>
        private DiagSeqType seqType;
        private DiagSeqState seqState;

        private EVRALIX.Project.ProjectData _designData;
        #endregion

        #region Properties

        public SKPointI FullStepControlLocation { get; set; } = SKPointI.Empty;
        /// <summary>
        /// Receives the current bounds after a SeqType or SeqState change so the host can repaint
        /// that area; it may be null, hence the null-conditional calls.
        /// </summary>
        public Action<SKRectI> InvalidateCallback { get; set; }

        // Faults

        public int NodeColumn { get; set; }
        /// <summary>
        /// Copied from the step's ID at construction, or 0 when the node has no step.
        /// </summary>
        public int DiagnosticStep_ID { get; set; }
        /// <summary>
        /// Reads through Test, so it requires a non-null Test.
        /// </summary>
        public int Test_ID => Test.ID;
        /// <summary>
        /// Set by the constructors; the first two constructors also link the prior node forward to
        /// this node.
        /// </summary>
        public NodeLayout PriorStep { get; set; }
        public AbstractStep CurrentStep { get; private set; }

        /// <summary>
        /// Only the second constructor assigns it, so IsDiagnosticProcedureNode is false for nodes
        /// built any other way.
        /// </summary>
        public AbstractStep DiagnosticProcedureStep { get; private set; }
        public bool IsDiagnosticProcedureNode => DiagnosticProcedureStep != null;

        public EVRALIX.Project.Tests.Test Test { get; private set; }
        /// <summary>
        /// Filled in by the constructor of the following node when it names this node as its prior
        /// step; Initialize clears only this node's own links.
        /// </summary>
        public NodeLayout NextPassStep { get; set; }
        public NodeLayout NextFailStep { get; set; }
        public EVRALIX.Project.ProjectData DesignData
        {
            get { return _designData; }
            set
            {
                _designData = value;
                // Setting the design data can change the height, but only for fault-group nodes
                // with a maintenance procedure; see RecalculateFaultGroupHeight.
                RecalculateFaultGroupHeight();
            }
        }
        /// <summary>
        /// A 1-based index into the test's FailSteps, used by PaintTestContent to choose the
        /// outcome text; 0 or an out-of-range value paints no outcome.
        /// </summary>
        public int FailOutcome { get; set; }

        // Layout
        public SKRectI Bounds
        {
            get { return bounds; }
            set
            {
                bounds = value;
                // Assigning a whole rectangle skips the Location/Size arithmetic but still pushes
                // the step extent through AdjustBounds.
                AdjustBounds();
            }
        }

        public SKPointI Location
        {
            get { return bounds.Location; }
            // Moves the box and keeps its size; for example, bounds (10,20,214,65) moved to
            // (50,60) becomes (50,60,254,105).
            set { bounds = new SKRectI(value.X, value.Y, value.X + bounds.Width, value.Y + bounds.Height); AdjustBounds(); }
        }

        public int X
        {
            get { return bounds.Left; }
            // Shifts horizontally and keeps the width, so Right moves by the same amount as Left.
            set { bounds = new SKRectI(value, bounds.Top, value + bounds.Width, bounds.Bottom); AdjustBounds(); }
        }

        public int Y
        {
            get { return bounds.Top; }
            // Shifts vertically and keeps the height.
            set { bounds = new SKRectI(bounds.Left, value, bounds.Right, value + bounds.Height); AdjustBounds(); }

        }

        public SKSizeI Size
        {
            get { return bounds.Size; }
            // Changes the size of the box; the top-left corner stays where it is.
            set { bounds.Size = value; AdjustBounds(); }
        }

        public int Width
        {
            get { return bounds.Width; }
            // Moves only the right edge; Left stays fixed.
            set { bounds = new SKRectI(bounds.Left, bounds.Top, bounds.Left + value, bounds.Bottom); AdjustBounds(); }
        }

        public int Height
        {
            get { return bounds.Height; }
            // Moves only the bottom edge; Top stays fixed.
            set { bounds = new SKRectI(bounds.Left, bounds.Top, bounds.Right, bounds.Top + value); AdjustBounds(); }
        }

        public int Left
        {
            get { return bounds.Left; }
        }

        public int Right
        {
            get { return bounds.Right; }
        }

        public int ExtremeRight
        {
            // Uses the default test width, not the current width; with Left 10 and
            // DefaultNotFGWidth 200 this gives 210 even when the box is 204 wide.
            get { return bounds.Left + DefaultNotFGWidth; }
        }

        public int Top
        {
            get { return bounds.Top; }
        }

        public int Bottom
        {
            get { return bounds.Bottom; }
        }

        private bool isActive;
        public bool IsActive
        {
            get { return isActive; }
            set
            {
                // Update this node
                isActive = value;
                // Update all paths up
                NodeLayout nl = this;
                // Walks forward along pass links while the next node holds the same step, so every
                // node that draws the same multi-outcome step shares the active flag; each
                // successor's setter also walks on from itself.
                while (nl.CurrentStep != null && nl.NextPassStep != null && nl.NextPassStep.CurrentStep == nl.CurrentStep)
                {
                    nl = nl.NextPassStep;
                    nl.IsActive = value;
                }
            }
        }
        public bool IsMove { get; set; }
        public bool IsLayedOut { get; set; }
        public bool IsSuspectSet { get; set; }

        public bool IsMaintenanceNode
        {
            // This check and the two that follow read CurrentStep.Execution without testing it for
            // null; only CurrentStep itself is checked.
            get { return (CurrentStep != null && CurrentStep.Execution.ExecutionType == ExecutionType.MaintenanceActionList); }
        }

        public bool IsTestNode
        {
            get { return (CurrentStep != null && CurrentStep.Execution.ExecutionType == ExecutionType.TestExecution); }
        }

        public bool IsDiagProcNode
        {
            get { return (CurrentStep != null && CurrentStep.Execution.ExecutionType == ExecutionType.DiagnosticProcedure); }
        }

        /// <summary>
        /// True for a maintenance-list node that either starts the graph or is the pass branch of a
        /// detection test; Initialize uses it to choose the End type.
        /// </summary>
        public bool IsDiagnosticEndNode
        {
            get
            {
                if (CurrentStep == null) { return false; }
                if (CurrentStep.Execution == null) { return false; }
                if (CurrentStep.Execution.ExecutionType != ExecutionType.MaintenanceActionList) { return false; }
                if (PriorStep == null) { return true; }
                // Dereferences PriorStep.CurrentStep, so a prior node must carry a step here.
                if (PriorStep.CurrentStep.IsDetectionTest && PriorStep.NextPassStep == this) { return true; }
                return false;
            }
        }

        public bool IsFirstOutcome
        {
            get
            {
                // Maintenance nodes ray at the bottom
                if (CurrentStep == null || CurrentStep.Execution == null || (CurrentStep.Execution.ExecutionType != ExecutionType.TestExecution && CurrentStep.Execution.ExecutionType != ExecutionType.DiagnosticProcedure))
                {
                    return true;
                }

                if (CurrentStep.Execution is TestExecution te)
                {
                    // Only one output from the Test
                    if (te.FailSteps.Count < 2)
                    {
                        return true;
                    }
                }
                else if (CurrentStep.Execution is DiagnosticProcedureExecution de)
                {
                    // Only one output from the Diag
                    if (de.Procedure?.DetectionSteps.Count < 2)
                    {
                        return true;
                    }
                }


                // First time through
                if (PriorStep == null || PriorStep.CurrentStep != CurrentStep)
                {
                    return true;
                }

                return false;
            }
        }

        /// <summary>
        /// True only when a test has more than one fail step, or a diagnostic procedure has more
        /// than one detection step; a null Procedure gives false.
        /// </summary>
        public bool IsMultiOutcomeTest
        {
            get
            {
                if (CurrentStep == null || CurrentStep.Execution == null || (CurrentStep.Execution.ExecutionType != ExecutionType.TestExecution && CurrentStep.Execution.ExecutionType != ExecutionType.DiagnosticProcedure))
                {
                    return false;
                }

                if (CurrentStep.Execution is TestExecution te)
                {
                    if (te.FailSteps.Count > 1)
                    {
                        return true;
                    }
                }
                else if (CurrentStep.Execution is DiagnosticProcedureExecution de)
                {
                    if (de.Procedure?.DetectionSteps.Count > 1)
                    {
                        return true;
                    }
                }

                return false;
            }
        }

        public bool IsPriorLeft { get; set; }
        public bool IsPriorUp { get; set; }
        public MaintenanceProcedure MaintenanceProcedure { get; set; }

        /// <summary>
        /// The four defaults are set in Initialize (200, 1, 200, 1) before SeqType is assigned,
        /// because the SeqType setter reads them when it resizes the node.
        /// </summary>
        public int DefaultFGWidth { get; set; }
        public int DefaultNotFGWidth { get; set; }
        public int DefaultTestLines { get; set; }
        public int DefaultFaultGroupLines { get; set; }

        /// <summary>
        /// Both fonts are created in Initialize before any LineHeight change, because LineHeight
        /// reads DescriptionFont.Size.
        /// </summary>
        public SKFont HeaderFont { get; set; }
        public SKFont DescriptionFont { get; set; }


        private int lineHeight;
        public int LineHeight
        {
            get { return lineHeight; }
            set
            {
                // Recomputes only on change; the field starts at 0, so the first assignment of 1
                // does resize.
                if (lineHeight != value)
                {
                    lineHeight = value;
                    // A 15-pixel header plus one font size per line; with the 11-point description
                    // font and one line this gives 15 + 11 = 26.
                    Height = 15 + (lineHeight * (int)DescriptionFont.Size);
                }
            }
        }
        public DiagSeqType SeqType
        {
            get { return seqType; }
            set
            {
                // The guard means re-assigning the current type changes nothing and fires no
                // invalidation.
                if (seqType != value)
                {
                    seqType = value;
                    switch (value)
                    {
                        case DiagSeqType.Test:
                            // Resizes only when the current state does not belong to a test; if
                            // the state already belongs, it is kept and the size is left alone.
                            if (seqState != DiagSeqState.FullyOperational &&
                                seqState != DiagSeqState.TestNotTestable &&
                                seqState != DiagSeqState.TestProbable &&
                                seqState != DiagSeqState.TestRemainingSuspect)
                            {
                                seqState = DiagSeqState.FullyOperational;
                                LineHeight = DefaultTestLines;
                                Width = DefaultNotFGWidth;
                            }
                            break;
                        case DiagSeqType.FaultGroup:
                            // Resets to the suspect root state, not to FaultGroupRoot, when the
                            // state does not already belong to a fault group.
                            if (seqState != DiagSeqState.FaultGroupRoot && seqState != DiagSeqState.FaultGroupRootSuspect)
                            {
                                seqState = DiagSeqState.FaultGroupRootSuspect;
                                LineHeight = DefaultFaultGroupLines;
                                Width = DefaultFGWidth;
                            }
                            break;
                        case DiagSeqType.End:
                            // The End type pairs with the two fault-group end states;
                            // FaultGroupProbable is the one picked by default.
                            if (seqState != DiagSeqState.FaultGroupNotTestable &&
                            seqState != DiagSeqState.FaultGroupProbable)
                            {
                                seqState = DiagSeqState.FaultGroupProbable;
                                LineHeight = DefaultFaultGroupLines;
                                Width = DefaultFGWidth;
                            }
                            break;
                    }
                    // Fires once for any real type change, whether or not the state or size was
                    // reset.
                    InvalidateCallback?.Invoke(bounds);
                }
            }
        }

        public DiagSeqState SeqState
        {
            get { return seqState; }
            set
            {
                if (seqState != value)
                {
                    seqState = value;

                    // Mirror of SeqType: each state implies one type, and the type is corrected
                    // and the box resized only when it did not already match.
                    switch (value)
                    {
                        case DiagSeqState.FullyOperational:
                        case DiagSeqState.TestNotTestable:
                        case DiagSeqState.TestRemainingSuspect:
                        case DiagSeqState.TestProbable:
                            if (seqType != DiagSeqType.Test)
                            {
                                seqType = DiagSeqType.Test;
                                LineHeight = DefaultTestLines;
                                Width = DefaultNotFGWidth;
                            }
                            break;

                        case DiagSeqState.FaultGroupRootSuspect:
                        case DiagSeqState.FaultGroupRoot:
                            if (seqType != DiagSeqType.FaultGroup)
                            {
                                seqType = DiagSeqType.FaultGroup;
                                LineHeight = DefaultFaultGroupLines;
                                Width = DefaultFGWidth;
                            }
                            break;

                        case DiagSeqState.FaultGroupProbable:
                        case DiagSeqState.FaultGroupNotTestable:
                            if (seqType != DiagSeqType.End)
                            {
                                seqType = DiagSeqType.End;
                                LineHeight = DefaultFaultGroupLines;
                                Width = DefaultFGWidth;
                            }
                            break;
                    }
                    // Fires once for any real state change, using the bounds after any resize
                    // above.
                    InvalidateCallback?.Invoke(bounds);
                }
            }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Builds a node reached from priorStep through its pass branch (isPassStep true) or fail
        /// branch, and links the prior node forward to it.
        /// </summary>
        public NodeLayout(Action<SKRectI> invalidateCallback, int nodeColumn, int failOutcome, NodeLayout priorStep, AbstractStep currentStep, MaintenanceProcedure maintenance, EVRALIX.Project.Tests.Test test, bool isPassStep)
        {
            InvalidateCallback = invalidateCallback;
            NodeColumn = nodeColumn;
            FailOutcome = failOutcome;
            PriorStep = priorStep;
            // The back-link is written before Initialize, which clears only this node's own Next
            // links, so the prior node's link survives.
            if (PriorStep != null)
            {
                // Point back to this one
                if (isPassStep) { PriorStep.NextPassStep = this; }
                else { PriorStep.NextFailStep = this; }
            }
            CurrentStep = currentStep;
            DiagnosticStep_ID = currentStep?.ID ?? 0;
            MaintenanceProcedure = maintenance;
            Test = test;
            // Runs last because it classifies the node from CurrentStep and PriorStep, which must
            // already be set.
            Initialize();
        }

        /// <summary>
        /// Same as the constructor above, but also records the diagnostic procedure step that the
        /// node belongs to.
        /// </summary>
        public NodeLayout(Action<SKRectI> invalidateCallback, int nodeColumn, int failOutcome, NodeLayout priorStep, AbstractStep currentStep, MaintenanceProcedure maintenance, EVRALIX.Project.Tests.Test test, bool isPassStep, AbstractStep diagnosticProcedureStep)
        {
            InvalidateCallback = invalidateCallback;
            NodeColumn = nodeColumn;
            FailOutcome = failOutcome;
            PriorStep = priorStep;
            if (PriorStep != null)
            {
                // Point back to this one
                if (isPassStep) { PriorStep.NextPassStep = this; }
                else { PriorStep.NextFailStep = this; }
            }
            CurrentStep = currentStep;
            DiagnosticStep_ID = currentStep?.ID ?? 0;
            MaintenanceProcedure = maintenance;
            Test = test;
            // Set before Initialize so IsDiagnosticProcedureNode is already true during
            // initialization.
            DiagnosticProcedureStep = diagnosticProcedureStep;
            Initialize();
        }

        /// <summary>
        /// Places the node at an explicit position and does not link the prior node forward to it.
        /// </summary>
        public NodeLayout(Action<SKRectI> invalidateCallback, int nodeColumn, int failOutcome, NodeLayout priorStep, DiagnosticStep currentStep, MaintenanceProcedure maintenance, EVRALIX.Project.Tests.Test test, int x, int y, string FaultGroupDescription)
        {
            InvalidateCallback = invalidateCallback;
            NodeColumn = nodeColumn;
            FailOutcome = failOutcome;
            PriorStep = priorStep;
            CurrentStep = currentStep;
            DiagnosticStep_ID = currentStep?.ID ?? 0;
            MaintenanceProcedure = maintenance;
            Test = test;
            // CurrentStep is already assigned, so moving the node here also widens the step's
            // extent; Initialize then sets the size and keeps this top-left corner.
            Location = new SKPointI(x, y);
            Initialize();
        }
        #endregion

        #region Methods

        #region Layout methods
        /// <summary>
        /// Every setter that changes the box ends here; a node built with a null step has no
        /// stored extent, so nothing is updated for it.
        /// </summary>
        private void AdjustBounds()
        {
            if (CurrentStep == null) { return; }
            // Widens the step's stored extent to enclose this box; for example, TopLeft (100,50)
            // and a 204x45 node at (80,60) give TopLeft (80,50) and a BottomRight of at least
            // (284,105).
            int xl = Location.X;
            int yt = Location.Y;
            if (CurrentStep.TopLeft.X > xl)
            {
                //-- Move graph left
                CurrentStep.TopLeft = new SKPointI(xl, CurrentStep.TopLeft.Y);
            }

            // When IsMove is set, the top is forced to this node's Y even if that moves it down,
            // so the extent can shrink upward as well as grow.
            if (IsMove || CurrentStep.TopLeft.Y > yt)
            {
                //-- Move graph up
                CurrentStep.TopLeft = new SKPointI(CurrentStep.TopLeft.X, yt);
            }

            // Width and Height read the just-updated bounds, so the right and bottom edges follow
            // the new box.
            int xbr = xl + Width;
            int ybr = yt + Height;

            if (CurrentStep.BottomRight.X < xbr)
            {
                //-- Move graph right
                CurrentStep.BottomRight = new SKPointI(xbr, CurrentStep.BottomRight.Y);
            }
            if (CurrentStep.BottomRight.Y < ybr)
            {
                //-- Move graph down
                CurrentStep.BottomRight = new SKPointI(CurrentStep.BottomRight.X, ybr);
            }
        }

        /// <summary>
        /// Sets the starting size, defaults and fonts, then picks a SeqType; the order matters
        /// because the SeqType setter needs the defaults and LineHeight needs DescriptionFont.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.MemberNotNull(nameof(HeaderFont))]
        [System.Diagnostics.CodeAnalysis.MemberNotNull(nameof(DescriptionFont))]
        private void Initialize()
        {
            Size = new SKSizeI(204, 45);
            // Runs while seqType still holds its earlier value, so it only takes effect when that
            // value is End.
            AdjustBorderRectangles();

            DefaultFGWidth = 200;
            DefaultFaultGroupLines = 1;
            DefaultNotFGWidth = 200;
            DefaultTestLines = 1;
            NextPassStep = null;
            NextFailStep = null;

            // NextPassStep was just cleared, so this turns off only this node and does not walk a
            // chain.
            IsActive = false;
            IsLayedOut = false;
            IsSuspectSet = false;

            var typefaceBold = SKTypeface.FromFamilyName("Tahoma", SKFontStyleWeight.Bold, SKFontStyleWidth.Normal, SKFontStyleSlant.Upright);
            HeaderFont = new SKFont(typefaceBold, 11.0f, 1.0f, 0.0f);

            var typeface = SKTypeface.FromFamilyName("Tahoma", SKFontStyleWeight.Normal, SKFontStyleWidth.Normal, SKFontStyleSlant.Upright);
            DescriptionFont = new SKFont(typeface, 11.0f, 1.0f, 0.0f);

            // Test and diagnostic-procedure steps become Test nodes, maintenance end points become
            // End nodes, and everything else, including nodes with no step, becomes a FaultGroup.
            if (IsTestNode || IsDiagProcNode)
            {
                SeqType = DiagSeqType.Test;
            }
            else if (IsDiagnosticEndNode)
            {
                SeqType = DiagSeqType.End;
            }
            else
            {
                SeqType = DiagSeqType.FaultGroup;
            }

            IsMove = false;

            // IsMove is cleared first, so this final pass only grows the step extent and never
            // forces its top down.
            AdjustBounds();
        }

        private void RecalculateFaultGroupHeight()
        {
            // Only fault-group nodes with a maintenance procedure are resized; every other node
            // keeps its height.
            if (seqType != DiagSeqType.FaultGroup || MaintenanceProcedure == null) { return; }

            int h = 30; //Top padding & bottom padding (22 + 8)
            // Each action adds an 18-pixel row, matching the row step used by the component-list
            // painter; 3 actions give 30 + 54 = 84.
            h += MaintenanceProcedure.Actions.Count * 18;
            // No actions give 30, which is raised to the 45-pixel minimum; one action gives 48.
            if (h < 45) { h = 45; }
            Height = h;
        }

        public void SetLocation(int x, int y)
        {
            Location = new SKPointI(x, y);
        }
        private void AdjustBorderRectangles()
        {
            // End nodes are kept at a fixed height of 46; other types are left alone.
            if (SeqType == DiagSeqType.End && Height != 46)
            {
                Height = 46;
            }
        }
        #endregion

        #region Avalonia SkiaSharp Painting Helpers

        /// <summary>
        /// Shared by all nodes and keyed by the full asset URI, so each icon file is parsed once; a
        /// failed load is not stored, so it is tried again on every paint.
        /// </summary>
        private static readonly System.Collections.Generic.Dictionary<string, Svg.Skia.SKSvg> _svgCache = new();
        private static readonly string SvgRoot = "avares://DesignViewer/SvgImages/";

        /// <summary>Load a named .svg from Avalonia embedded assets. Returns null if not found.</summary>
        private static Svg.Skia.SKSvg LoadSvg(string fileName)
        {
            string uri = SvgRoot + fileName;
            if (_svgCache.TryGetValue(uri, out var cached)) return cached;
            // Any failure while opening or parsing, including a missing asset, yields null, and
            // the callers then draw no icon.
            try
            {
                using var stream = Avalonia.Platform.AssetLoader.Open(new Uri(uri));
                var svg = new Svg.Skia.SKSvg();
                svg.Load(stream);
                _svgCache[uri] = svg;
                return svg;
            }
            catch { return null; }
        }

        /// <summary>Paint the diagnostic test type icon.</summary>
        private void PaintTestTypeIcon(SKCanvas canvas, int x, int y)
        {
            string iconFile;
            // A test with a procedure picks its icon from the procedure's test type; otherwise the
            // icon follows the step's execution type, and that branch reads CurrentStep.Execution.
            if (Test != null && Test.Procedure != null)
            {
                switch (Test.Procedure.TestType)
                {
                    case TestType.OperationalTest: iconFile = "OpTest.svg"; break;
                    case TestType.UserInitiatedTest: iconFile = "UserInitTest.svg"; break;
                    case TestType.ProbeTest: iconFile = "ProbeTest.svg"; break;
                    case TestType.SignalCheckTest: iconFile = "SigTest.svg"; break;
                    case TestType.InspectionTest: iconFile = "InspectTest.svg"; break;
                    case TestType.HierarchicalTest: iconFile = "HierTest.svg"; break;
                    case TestType.ModuleContentTest: iconFile = "GroupTest.svg"; break;
                    case TestType.IntermittentTest: iconFile = "efftest.svg"; break;
                    case TestType.BuiltInTest: iconFile = "BITTest.svg"; break;
                    case TestType.ManualTest: iconFile = "mptest.svg"; break;
                    case TestType.DiagnosticProcedure: iconFile = "DiagProcTest.svg"; break;
                    case TestType.ModuleFunctionalTest: iconFile = "GroupTest.svg"; break;
                    default: iconFile = "Test16.svg"; break;
                }
            }
            else if (CurrentStep.Execution.ExecutionType == ExecutionType.DiagnosticProcedure)
            {
                iconFile = "DiagProcTest.svg";
            }
            else
            {
                iconFile = "Test16.svg";
            }

            var svgPicture = LoadSvg(iconFile);
            if (svgPicture?.Picture != null)
            {
                canvas.DrawPicture(svgPicture.Picture, x, y);
            }
        }

        /// <summary>Paint the component icon.</summary>
        private static void PaintComponentIcon(SKCanvas canvas, int x, int y)
        {
            var svgPicture = LoadSvg("Component16.svg");
            if (svgPicture?.Picture != null)
            {
                canvas.DrawPicture(svgPicture.Picture, x, y);
            }
        }

        /// <summary>Create a round-rect path.</summary>
        private static SKPath CreateRoundedRectPath(float x, float y, float width, float height, float radius)
        {
            var path = new SKPath();
            // Caps the radius at half the shorter side; the End node asks for 45, so a
            // 46-pixel-high box gets a radius of 23 and fully round ends.
            float clampedRadius = Math.Min(radius, Math.Min(width, height) / 2f);
            var rect = new SKRect(x, y, x + width, y + height);
            path.AddRoundRect(rect, clampedRadius, clampedRadius);
            return path;
        }

        /// <summary>Paint text centered both horizontally and vertically.</summary>
        public static void PaintCenteredText(SKCanvas canvas, string text, SKFont font, SKColor color, float x, float y, float width, float height)
        {
            if (string.IsNullOrEmpty(text)) return;
            using var paint = new SKPaint(font);
            paint.Color = color;
            paint.IsAntialias = true;
            float textWidth = paint.MeasureText(text);
            // Centres by measured advance width; text wider than the box starts left of x.
            float textX = x + (width - textWidth) / 2f;
            // Puts the baseline halfway down plus half the font size, less 2; for a 15-pixel
            // header at 11 points this is y + 13 - 2 = y + 11.
            float textY = y + (height + font.Size) / 2f - 2f; // Adjust for vertical centering
            canvas.DrawText(text, textX, textY, paint);
        }

        /// <summary>Paint text that wraps to multiple lines (for FG painter columns).</summary>
        public static void PaintLeftAlignedWrappedText(
            SKCanvas canvas, string text, SKFont font, SKColor color,
            float x, float y, float width, float height)
        {
            if (string.IsNullOrEmpty(text)) return;
            using var paint = new SKPaint(font);
            paint.Color = color;
            paint.IsAntialias = true;

            // The first baseline is one line spacing below y, and each later line is 2 pixels more
            // than the font size below the previous one.
            float lineSpacing = font.Size + 2f;
            float curY = y + lineSpacing;

            string remaining = text;
            // Stops once the next baseline would reach height; with an 11-point font (spacing 13)
            // a height of 15 or 20 allows exactly one line, since y + 26 is past both.
            while (remaining.Length > 0 && (curY - y) < height)
            {
                // Break text into fitting substrings
                int lines = (int)paint.BreakText(remaining, width, out float measured);
                // BreakText returns how many characters fit in width; zero means not even one
                // fits, and the loop ends rather than spinning.
                if (lines <= 0) break;

                // Try to break at a space for nicer wrapping
                int breakAt = lines;
                if (breakAt < remaining.Length)
                {
                    // Searches backward over the whole fitting prefix for a space; a space at
                    // index 0 is ignored, so a single word wider than the box is cut mid-word.
                    int lastSpace = remaining.LastIndexOf(' ', breakAt - 1, Math.Min(breakAt, remaining.Length));
                    if (lastSpace > 0) breakAt = lastSpace;
                }

                string lineText = remaining.Substring(0, breakAt).Trim();
                canvas.DrawText(lineText, x, curY, paint);

                // Leading spaces are dropped so the next line does not start with the space it was
                // broken at.
                remaining = remaining.Substring(breakAt).TrimStart();
                curY += lineSpacing;
            }
        }

        /// <summary>
        /// Breaks lines exactly like the left-aligned painter, but centres each trimmed line within
        /// width.
        /// </summary>
        public static void PaintCenteredWrappedText(
    SKCanvas canvas, string text, SKFont font, SKColor color,
    float x, float y, float width, float height)
        {
            if (string.IsNullOrEmpty(text)) return;
            using var paint = new SKPaint(font);
            paint.Color = color;
            paint.IsAntialias = true;

            float lineSpacing = font.Size + 2f;
            float curY = y + lineSpacing;

            string remaining = text;
            while (remaining.Length > 0 && (curY - y) < height)
            {
                int lines = (int)paint.BreakText(remaining, width, out float measured);
                if (lines <= 0) break;

                int breakAt = lines;
                if (breakAt < remaining.Length)
                {
                    int lastSpace = remaining.LastIndexOf(' ', breakAt - 1, Math.Min(breakAt, remaining.Length));
                    if (lastSpace > 0) breakAt = lastSpace;
                }

                string lineText = remaining.Substring(0, breakAt).Trim();
                float lineWidth = paint.MeasureText(lineText);
                // Each line is centred on its own measured width, so lines of different length
                // share one centre.
                float lineX = x + (width - lineWidth) / 2f; // horizontal centering
                canvas.DrawText(lineText, lineX, curY, paint);

                remaining = remaining.Substring(breakAt).TrimStart();
                curY += lineSpacing;
            }
        }

        /// <summary>Measure how many pixels tall a wrapped text block would be.</summary>
        public static float MeasureWrappedTextHeight(string text, SKFont font, float width)
        {
            // Uses the same break rules as the painters but with no height limit, so it reports
            // the full block even when the painter clips it.
            if (string.IsNullOrEmpty(text)) return 0f;
            using var paint = new SKPaint(font);
            float lineSpacing = font.Size + 2f;
            float lineCount = 0f;
            string remaining = text;
            while (remaining.Length > 0)
            {
                int lines = (int)paint.BreakText(remaining, width, out float measured);
                if (lines <= 0) break;
                int breakAt = lines;
                if (breakAt < remaining.Length)
                {
                    int lastSpace = remaining.LastIndexOf(' ', breakAt - 1, Math.Min(breakAt, remaining.Length));
                    if (lastSpace > 0) breakAt = lastSpace;
                }
                remaining = remaining.Substring(breakAt).TrimStart();
                // Adds one line spacing per line, so the total is in pixels; three lines at 11
                // points give 3 x 13 = 39.
                lineCount += lineSpacing;
            }
            return lineCount;
        }
        #endregion


        /// <summary>
        /// Draws the node at its stored position shifted down by yScroll; the settings can override
        /// the drawn width, and with null settings every content option takes its default.
        /// </summary>
        public void Paint(SKCanvas canvas, NodePaintPaintSettings settings, int yScroll)
        {
            SKColor lineColor = Colors.BlueGrey.ToSKColor();
            SKColor backColor = Colors.LightCyan.ToSKColor();
            SKColor fontColor = SKColors.Black;

            int x = X;
            int y = Y + yScroll;
            int w = settings?.NodeWidth ?? Width;
            int h = Height;


            // Step node (Task) type
            if (seqType != DiagSeqType.End)
            {
                // FullyOperational and FaultGroupRootSuspect fall through to the blue-grey and
                // light-cyan defaults.
                switch (seqState)
                {
                    case DiagSeqState.TestNotTestable:
                        lineColor = new SKColor(0x22, 0x8B, 0x22); // ForestGreen
                        backColor = new SKColor(0xF0, 0xFF, 0xF0); // Honeydew
                        fontColor = new SKColor(0x22, 0x8B, 0x22);
                        break;
                    case DiagSeqState.TestProbable:
                    case DiagSeqState.FaultGroupRoot:
                        lineColor = new SKColor(0xB2, 0x22, 0x22); // FireBrick
                        backColor = new SKColor(0xFF, 0xE4, 0xE1); // MistyRose
                        fontColor = new SKColor(0xB2, 0x22, 0x22);
                        break;
                    case DiagSeqState.TestRemainingSuspect:
                        lineColor = new SKColor(0x00, 0x00, 0xCD); // MediumBlue
                        backColor = new SKColor(0xF0, 0xF8, 0xFF); // AliceBlue
                        fontColor = new SKColor(0x00, 0x00, 0xCD); // MediumBlue
                        break;
                }

                using var linePaint = new SKPaint { Color = lineColor, Style = SKPaintStyle.Fill };
                // A 15-pixel bar in the line colour holds the header text; the body fills the rest
                // of the height.
                canvas.DrawRect(x, y, w, 15, linePaint);

                using var backPaint = new SKPaint { Color = backColor, Style = SKPaintStyle.Fill };
                canvas.DrawRect(x, y + 15, w, h - 15, backPaint);

                using var outlinePaint = new SKPaint { Color = fontColor, Style = SKPaintStyle.Stroke, StrokeWidth = 1f, IsAntialias = true };
                // The outline uses the text colour and is drawn one pixel inside on the right and
                // bottom so the stroke stays within the box.
                canvas.DrawRect(x, y, w - 1, h - 1, outlinePaint);

                // A second, inner outline marks a fault-group root or any test state other than
                // FullyOperational.
                if ((seqType == DiagSeqType.FaultGroup && SeqState == DiagSeqState.FaultGroupRoot) ||
                    (seqType == DiagSeqType.Test && SeqState != DiagSeqState.FullyOperational))
                {
                    //Suspect Indicator
                    canvas.DrawRect(x + 1, y + 1, w - 3, h - 3, outlinePaint);
                }

                // Only Test and FaultGroup reach here, because End is handled by the other branch.
                switch (SeqType)
                {
                    case DiagSeqType.Test:
                        PaintTestContent(canvas, settings, x, y, w, h, yScroll);
                        break;

                    case DiagSeqType.FaultGroup:
                        PaintFaultGroupContent(canvas, settings, x, y, w, h, yScroll);
                        break;
                }
            }
            // End node type
            else
            {
                if (PriorStep != null)
                {
                    // Centres the end capsule under a default-width test node; for example,
                    // DefaultNotFGWidth 200 and Width 160 shift it 20 pixels right.
                    x += (DefaultNotFGWidth - Width) / 2;
                }

                // Only FaultGroupProbable keeps the default blue-grey; every other end state is
                // drawn green.
                if (seqState != DiagSeqState.FaultGroupProbable)
                {
                    lineColor = new SKColor(0x22, 0x8B, 0x22); //ForestGreen
                }

                using var pathEnd = CreateRoundedRectPath(x, Y + yScroll, w, h, 45); // radius = half height
                using var fillPaint = new SKPaint { Color = lineColor, IsAntialias = true, Style = SKPaintStyle.Fill };
                canvas.DrawPath(pathEnd, fillPaint);

                using var strokePaint = new SKPaint { Color = lineColor, IsAntialias = true, Style = SKPaintStyle.Stroke, StrokeWidth = 1 };
                canvas.DrawPath(pathEnd, strokePaint);

                // A maintenance procedure's name wins; otherwise the text depends on whether the
                // end is a probable fault group.
                var endText = MaintenanceProcedure != null ? MaintenanceProcedure.Name : (seqState == DiagSeqState.FaultGroupProbable) ? "End" : "No Faults Detected";
                PaintCenteredText(canvas, endText, DescriptionFont, SKColors.White, x, Y + yScroll, w, h);
            }
        }


        private void PaintTestContent(
                    SKCanvas canvas, NodePaintPaintSettings settings,
                    int x, int y, int w, int h, int yScroll)
        {
            // Missing settings fall back to showing the node header and test name only.
            TestNodePaintSettings? ts = settings?.TestSettings;
            bool paintNodeHeader = ts?.PaintTestNodeName ?? true;
            bool paintTestName = ts?.PaintTestName ?? true;
            bool paintTestDesc = ts?.PaintTestDescription ?? false;
            bool paintOutName = ts?.PaintOutcomeName ?? false;
            bool paintOutDesc = ts?.PaintOutcomeDescription ?? false;

            // Track where content starts after the step name header
            int curY = y;

            // Header bar with step name
            if (paintNodeHeader)
            {
                // The header is skipped for a step that follows a diagnostic procedure and whose
                // execution ID is 0; the fault-group painter handles that same case by drawing the
                // step name across the whole box.
                if (PriorStep == null || PriorStep.CurrentStep.Execution.ExecutionType != ExecutionType.DiagnosticProcedure || CurrentStep.Execution.ID != 0)
                {
                    PaintCenteredText(canvas, CurrentStep.Name, HeaderFont, SKColors.White, x, curY, w, 15);
                }
            }
            // The body always starts below the 15-pixel header, whether or not the header was
            // drawn.
            curY += 15;

            if (CurrentStep.Execution.ExecutionType == ExecutionType.TestExecution)
            {
                var te = CurrentStep.Execution as TestExecution;
                if (te != null)
                {
                    // Test name — indented past the type icon
                    if (paintTestName)
                    {
                        string name = te.Test?.Name ?? "";
                        PaintTestTypeIcon(canvas, x + 3, curY + 2);
                        PaintLeftAlignedWrappedText(canvas, name, DescriptionFont, SKColors.Black, x + 18, curY, w - 20, 20);
                        // The name gets one fixed 20-pixel row, which the wrap painter limits to a
                        // single line at 11 points.
                        curY += 20; // single line
                    }

                    // Test description (wrapping)
                    if (paintTestDesc)
                    {
                        if (te.Test?.Description != null)
                        {
                            // Painting is clipped to the box's remaining height, while the advance
                            // below uses the unclipped measured height.
                            PaintLeftAlignedWrappedText(canvas, te.Test.Description, DescriptionFont, SKColors.Black, x + 3, curY, w - 6, h - (curY - y));
                            curY += (int)MeasureWrappedTextHeight(te.Test.Description, DescriptionFont, (w - 6));
                        }
                    }

                    // Outcome name (FailOutcome is 1-based)
                    if (paintOutName && te.FailSteps.Count > 0 && FailOutcome > 0 && FailOutcome <= te.FailSteps.Count)
                    {
                        // FailOutcome is 1-based; outcome 2 reads FailSteps[1], and the range
                        // check above stops 0 or values past the count.
                        var step = te.FailSteps[FailOutcome - 1];
                        var outcome = te.Test?.Procedure?.Outcomes.Find(step.Outcome_ID);
                        if (outcome != null)
                        {
                            PaintLeftAlignedWrappedText(canvas, outcome.Name, DescriptionFont, SKColors.Black, x + 3, curY, w - 6, 15);
                            curY += 15;

                            // Outcome description (wrapping)
                            if (paintOutDesc && !string.IsNullOrWhiteSpace(outcome.Description))
                            {
                                PaintLeftAlignedWrappedText(canvas, outcome.Description, DescriptionFont, SKColors.Black, x + 3, curY, w - 6, h - (curY - y));
                            }
                        }
                    }
                }
            }
            else if (CurrentStep.Execution.ExecutionType == ExecutionType.DiagnosticProcedure)
            {
                if (paintTestName)
                {
                    // Diagnostic procedure steps show the step description, wrapped into the
                    // remaining height, beside the type icon.
                    PaintLeftAlignedWrappedText(canvas, CurrentStep.Description, DescriptionFont, SKColors.Black, x + 18, curY, w - 20, h - (curY - y));
                    PaintTestTypeIcon(canvas, x + 3, curY + 2);
                }
            }
        }

        private void PaintFaultGroupContent(
            SKCanvas canvas, NodePaintPaintSettings settings,
            int x, int y, int w, int h, int yScroll)
        {
            // Missing settings show the name, the size line and a component list, with each item
            // rendered by name.
            FaultGroupNodePaintSettings? fg = settings?.FaultGroupSettings;
            bool paintName = fg?.PaintFaultGroupName ?? true;
            bool paintSize = fg?.PaintFaultGroupSize ?? true;
            bool paintDesc = fg?.PaintFaultGroupDescription ?? true;
            bool paintMaintWithSize = fg?.PaintMaintenanceTypeWithSize ?? true;
            var descType = fg?.FaultGroupDescriptionType ?? FaultGroupDescriptionType.ComponentList;
            string repairFmt = fg?.RepairItemDisplayFormat ?? "{ItemName}";

            int curY = y;

            // In this case the step name alone is centred in white over the whole box, and nothing
            // else is drawn.
            if (PriorStep != null && PriorStep.CurrentStep.Execution.ExecutionType == ExecutionType.DiagnosticProcedure && CurrentStep.Execution.ID == 0)
            {
                PaintCenteredText(canvas, CurrentStep.Name, DescriptionFont, SKColors.White, x, y, w, h);
                return;
            }

            // Header bar with maintenance procedure name
            if (paintName && MaintenanceProcedure != null)
            {
                PaintCenteredText(canvas, MaintenanceProcedure.Name, HeaderFont, SKColors.White, x, curY, w, 15);
            }
            // The offset is applied even when no header text is drawn, so the body layout does not
            // shift.
            curY += 15;

            if (MaintenanceProcedure == null) return;

            // Size line: "Replace N Items"
            if (paintSize)
            {
                string sizeLine;
                if (paintMaintWithSize)
                {
                    // The first action's maintenance type labels the whole group; an empty list
                    // falls back to "Replace", giving for example "Replace 0 Items".
                    string mType = MaintenanceProcedure.Actions.Count > 0
                        ? MaintenanceProcedure.Actions[0].MainteanceType.ToString()
                        : "Replace";
                    sizeLine = $"{mType} {MaintenanceProcedure.Actions.Count} Items";
                }
                else
                {
                    sizeLine = $"Replace {MaintenanceProcedure.Actions.Count} Items";
                }
                PaintCenteredText(canvas, sizeLine, DescriptionFont, SKColors.Black, x, curY, w, 15);
                curY += 15;
            }

            // Description
            if (paintDesc && DesignData != null)
            {
                switch (descType)
                {
                    case FaultGroupDescriptionType.ComponentList:
                        foreach (var action in MaintenanceProcedure.Actions)
                        {
                            // Actions whose design item is not found in DesignData are skipped and
                            // take up no row.
                            Item item = DesignData.Items.Find(action.DesignItem);
                            if (item != null)
                            {
                                // Paint the component icon
                                PaintComponentIcon(canvas, x + 2, curY);

                                string text = FormatRepairItem(item, repairFmt);
                                // Text after the 18px icon
                                using var paint = new SKPaint(DescriptionFont);
                                paint.Color = SKColors.Black;
                                paint.IsAntialias = true;
                                // Text starts 20 pixels in, past the icon at x + 2, with its
                                // baseline 12 pixels below the row top; each row then advances 18
                                // pixels.
                                canvas.DrawText(text, x + 20, curY + 12, paint);
                                curY += 18;
                            }
                        }
                        break;

                    case FaultGroupDescriptionType.CommonDeliminatedComponentList:
                        var sb = new System.Text.StringBuilder();
                        foreach (var action in MaintenanceProcedure.Actions)
                        {
                            Item item = DesignData.Items.Find(action.DesignItem);
                            if (item != null)
                            {
                                if (sb.Length > 0) sb.Append(", ");
                                // Items are joined with ", " and then wrapped as one block into
                                // the remaining height.
                                sb.Append(FormatRepairItem(item, repairFmt));
                            }
                        }
                        if (sb.Length > 0)
                        {
                            PaintLeftAlignedWrappedText(
                                canvas, sb.ToString(), DescriptionFont, SKColors.Black,
                                x + 3, curY, w - 6, h - (curY - y));
                        }
                        break;
                    case FaultGroupDescriptionType.DefaultFaultGroupDescription:
                        // intentionally nothing
                        break;
                }



                // Fault-group extra attributes
                if (fg != null)
                {
                    foreach (string attrName in fg.FaultGroupAttributes)
                    {
                        Attr attr = MaintenanceProcedure.Attributes.FindAttibuteByName(attrName);
                        if (attr != null)
                        {
                            string attrText = $"{attrName}: {attr.Value}";
                            PaintLeftAlignedWrappedText(
                                canvas, attrText, DescriptionFont, SKColors.Black,
                                x + 3, curY, w - 6, 15);
                            curY += 15;
                        }
                    }
                }
            }
        }

        /// <summary>Format a repair item using a template like "{ItemName} {ItemDescription} - {SomeAttributeName}".</summary>
        private static string FormatRepairItem(Item item, string format)
        {
            // A single-pass template scanner: text outside braces is copied as is, and each braced
            // token is replaced by an item field or attribute value.
            System.Text.StringBuilder sb = new System.Text.StringBuilder(50);
            System.Text.StringBuilder token = new System.Text.StringBuilder(50);
            bool inToken = false;

            foreach (char c in format)
            {
                // A '{' inside an open token discards what was collected so far and starts over; a
                // template that ends without '}' drops the unfinished token.
                if (c == '{') { token.Clear(); inToken = true; }
                else if (c == '}')
                {
                    if (inToken)
                    {
                        string tname = token.ToString();
                        // ItemName and ItemDescription match case-sensitively; any other token is
                        // compared without case against the attribute template names, and the
                        // first match wins.
                        if (tname.Equals("ItemName")) { sb.Append(item.Name); }
                        else if (tname.Equals("ItemDescription")) { sb.Append(item.Description); }
                        else
                        {
                            // Try attribute lookup
                            foreach (Attr a in item.Attributes)
                            {
                                // A token that matches no attribute adds nothing; for example,
                                // "{ItemName} - {Mass}" with name R1 and a Mass value of 5 yields
                                // "R1 - 5".
                                if (a.Template.Name.Equals(tname, StringComparison.OrdinalIgnoreCase))
                                {
                                    sb.Append(a.Value?.ToString());
                                    break;
                                }
                            }
                        }
                    }
                    // A '}' outside a token is also consumed here, so stray closing braces never
                    // reach the output.
                    token.Clear();
                    inToken = false;
                }
                else if (inToken) { token.Append(c); }
                else { sb.Append(c); }
            }
            return sb.ToString();
        }
        #endregion

    }

}
