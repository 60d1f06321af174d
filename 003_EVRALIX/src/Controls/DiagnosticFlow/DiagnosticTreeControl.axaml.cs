/*
 * Builds NodeLayout objects for the steps of the project's first strategy, shows a chosen subset
 * laid out in columns, and paints it with SkiaSharp into a cached off-screen buffer scrolled by a
 * ScrollViewer. Setting Design clears AllNodes and calls AddNode per detection step; AddNode and
 * BuildNextNode recurse so fail links go one column right and pass links go down the same column.
 * The AddNodesFromNode and CreateAndDraw methods activate a subset and fill CurrentNodes, which
 * LayoutCurrentNodeList positions before sizing the scroll extent. Selecting a node updates node
 * states, scrolls, updates the workbench session and raises NodeSelected; InvalidateCanvas forces
 * the buffer to redraw.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Shapes;
using Avalonia.Input;
using Avalonia.Layout;
using Avalonia.Media;
using Avalonia.Threading;
using EVRALIX.Project.Diagnostics;
using EVRALIX.Project.Maintenance;
using EVRALIX.Project.Tests;
using SkiaSharp;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

using Avalonia.Interactivity;
using EVRALIX.Project.Tests.Results;
using Avalonia.Controls.ApplicationLifetimes;
using EVRALIX.Controls;
using EVRALIX.Workbench.Session;
using Avalonia.Labs.Controls;

namespace EVRALIX.Controls.DiagnosticFlow
{
    public partial class DiagnosticTreeControl : UserControl
    {
        /// <summary>
        /// Horizontal gap in DIPs between node columns, set to 25 in the constructor; LayoutNode
        /// adds it to the node width to step one column right, and SetCanvasSize uses it for the
        /// extent width.
        /// </summary>
        private readonly int ColumnSpacing;
        /// <summary>
        /// Vertical gap in DIPs between stacked nodes, also 25; LayoutNode places a pass child this
        /// far below its prior and keeps fail children this far below a column's current bottom.
        /// </summary>
        private readonly int rowSpacing;

        // SkiaSharp color constants
        private static readonly SKColor FailColor = new SKColor(0xB2, 0x22, 0x22); // Firebrick
        private static readonly SKColor PassColor = new SKColor(0x22, 0x8B, 0x22); // ForestGreen
        private static readonly SKColor IndColor = new SKColor(0xA8, 0xA8, 0xA8);
        private static readonly SKColor MultiOutcomeFill = new SKColor(0xF0, 0xF8, 0xFF); // AliceBlue
        private static readonly SKColor MultiOutcomeBorder = new SKColor(0x00, 0x00, 0xCD); // MediumBlue
        private static readonly SKColor ProcedureFill = new SKColor(0xFF, 0xFF, 0x55);
        private static readonly SKColor ProcedureBorder = new SKColor(0xA8, 0x55, 0x00);

        /// <summary>
        /// Backing field for Design; replacing it rebuilds every NodeLayout, so it is only written
        /// through the Design setter.
        /// </summary>
        private EVRALIX.Project.ProjectData _design;
        /// <summary>
        /// Holds the base node last passed to CreateAndDrawSubTree.
        /// </summary>
        private NodeLayout endNode = null;
        /// <summary>
        /// The Design setter does not touch this field, while LayoutCurrentNodeList and
        /// SelectFirstNode write it directly, bypassing the side effects of the CurrentNode setter.
        /// </summary>
        private NodeLayout? currentNode = null;  // The view keeps the state of what step the user has selected
        /// <summary>
        /// Set to true by CreateAndDrawSubTree; AddChildren sets it to true after following a fail
        /// branch and to false after a pass branch, so its final value depends on the last branch
        /// visited.
        /// </summary>
        public bool IsSubTree { get; set; }

        /// <summary>
        /// Null exactly while Design is null; OnPaintSurface then only clears to white and
        /// LayoutNode returns without positioning anything.
        /// </summary>
        private NodeLayoutPaintSettings _paintSettings = null;

        /// <summary>
        /// Entry k holds the bottom y in DIPs of the lowest node laid out so far in column k+1,
        /// because NodeColumn is 1-based; its Count is also the number of columns SetCanvasSize
        /// reserves width for.
        /// </summary>
        private readonly List<int> MaxColumnHeight = new List<int>();

        /// <summary>
        /// The workbench session, shared across the workbench page, tree control, and step panel.
        /// Set this via Session to wire up all left-panel-related handling.
        /// </summary>
        private EVRALIX.Workbench.Session.WorkbenchSession? _session;

        /// <summary>
        /// Plain pass-through to _session; setting it triggers no refresh, and the session is read
        /// only when a node is selected, in UpdateSessionForNode.
        /// </summary>
        [Browsable(false)]
        public EVRALIX.Workbench.Session.WorkbenchSession? Session
        {
            get => _session;
            set => _session = value;
        }

        /// <summary>
        /// The full dictionary of NodeLayouts. Each test step gets a separate NodeLayout for distinct positions, but only what is
        /// displayed is included in the CurrentNodes list.
        /// </summary>
        [Browsable(false)]
        public SortedNodeLayoutCollection AllNodes { get; set; }

        /// <summary>
        /// The NodeLayouts that are actively displayed.
        /// </summary>
        [Browsable(false)]
        public List<NodeLayout> CurrentNodes { get; set; }

        public int MaxtestNodeWidth { get; set; }

        [Browsable(false)]
        public EVRALIX.Project.ProjectData Design
        {
            get { return _design; }
            set
            {
                // Equality is by reference, so assigning the instance already held does nothing;
                // rebuilding the same project requires assigning a different value first.
                if (_design == value)
                    return;

                _design = value;
                // Discards every NodeLayout built for the previous design; the new graph is
                // created from scratch below.
                AllNodes.Clear();

                if (_design != null)
                {
                    _paintSettings = new NodeLayoutPaintSettings(_design);

                    // Only the first strategy is turned into nodes; further strategies of the
                    // design are not visited here.
                    DiagnosticStrategy? strategy = _design.FirstStrategy;

                    if (strategy == null)
                    {
                        // The placeholder strategy is added to the design's own list, so an empty
                        // project is changed by merely being shown.
                        strategy = new DiagnosticStrategy
                        {
                            Name = "<Unknown Strategy>"
                        };
                        _design.DiagnosticStrategies.Add(strategy);
                    }

                    if (strategy.DiagnosticProcedures.Count == 0)
                    {
                        // The placeholder procedure goes into both DiagnosticProcedures and
                        // PrimaryProcedures so it is found through either list; it has no
                        // detection steps, so the loop below adds no nodes for it.
                        DiagnosticProcedure diagnosticProcedure = new DiagnosticProcedure("<Unknown Step>", "<Unknown Description>") { Name = "Unknown Procedure" };
                        strategy.DiagnosticProcedures.Add(diagnosticProcedure);
                        strategy.PrimaryProcedures.Add(diagnosticProcedure);
                    }

                    int procedureCount = strategy.DiagnosticProcedures.Count;

                    for (int i = 0; i < procedureCount; i++)
                    {
                        DiagnosticProcedure diagProc = strategy.DiagnosticProcedures[i];
                        // Declared inside the loop, so it restarts at null for each procedure;
                        // within one procedure each detection step is added with the previous
                        // step's last outcome node as its prior, stacking them down column 1.
                        NodeLayout? addedIndependentNode = null;

                        // With the Omitted approach the procedure has no real detection step, so
                        // one is synthesized from DetectionTest_ID; if that test is not found the
                        // procedure gets no nodes.
                        if (diagProc.DetectionApproach == DetectionApproach.Omitted)
                        {
                            Test? test = _design.Tests.FindTestByID(diagProc.DetectionTest_ID);

                            if (test != null)
                            {
                                // Names the synthesized step after the procedure's 1-based
                                // position, e.g. the third procedure gives "Test 3-0".
                                string stepName = $"Test {i + 1}-0";

                                DiagnosticStep diagnosticStep = DiagnosticStep.CreateTestStep(test.ID, stepName, test);
                                diagnosticStep.IsDetectionTest = true;

                                TestExecution testExecution = (TestExecution)diagnosticStep.Execution;

                                AbstractStep? diagStep = diagProc.FirstStep;
                                AbstractStep? currDiagStep = diagStep;

                                // Each coverage whose type is not None adds one TestFailed outcome
                                // pointing at the next step along the procedure's pass chain; with
                                // coverages [None, X, Y] and steps S1→S2, FailSteps becomes [S1,
                                // S2], so fail outcome k leads to the k-th chain step. It stops
                                // early when the chain runs out.
                                foreach (Coverage item in test.Coverages)
                                {
                                    if (item.CoverageType != CoverageType.None)
                                    {
                                        if (currDiagStep == null)
                                            break;

                                        NextTestStep nextTestStep = new()
                                        {
                                            DiagnosticStep_ID = currDiagStep.ID,
                                            StepType = NextStepType.TestFailed
                                        };

                                        testExecution.FailSteps.Add(nextTestStep);
                                        currDiagStep = currDiagStep.NextPassStep;
                                    }
                                }

                                if (diagStep != null)
                                {
                                    diagnosticStep.NextFailSteps.Add(diagStep);
                                }

                                // The existing detection steps lose their flag and are replaced,
                                // so afterwards the procedure holds exactly the synthesized step
                                // as its only detection step; this changes the project data.
                                foreach (AbstractStep item in diagProc.DetectionSteps)
                                {
                                    item.IsDetectionTest = false;
                                }

                                diagProc.DetectionSteps.Clear();
                                diagProc.DetectionSteps.Add(diagnosticStep);

                                // Column 1, fail outcome 1 and isPassStep true start the root of
                                // this procedure's tree; AddNode recursively builds every
                                // reachable outcome and successor.
                                addedIndependentNode = AddNode(diagProc, diagnosticStep, 1, 1, addedIndependentNode, true);

                                // Walks past the extra-outcome nodes that share this step, which
                                // BuildNextNode chains by NextPassStep, to reach the run's last
                                // node.
                                while (addedIndependentNode?.NextPassStep != null && addedIndependentNode.CurrentStep == addedIndependentNode.NextPassStep.CurrentStep)
                                {
                                    addedIndependentNode = addedIndependentNode.NextPassStep;
                                }
                            }
                        }
                        else
                        {
                            // Each detection step is added below the previous one's last outcome
                            // node, because addedIndependentNode carries over between iterations.
                            foreach (AbstractStep detectStep in diagProc.DetectionSteps)
                            {
                                addedIndependentNode = AddNode(diagProc, detectStep, 1, 1, addedIndependentNode, true);

                                // When the detection step's own pass successor is a maintenance
                                // procedure, a node for it is added with the detection node as
                                // prior, so it appears directly below.
                                if (addedIndependentNode?.CurrentStep.NextPassStep != null && addedIndependentNode.CurrentStep.NextPassStep.Execution.ExecutionType == ExecutionType.MaintenanceProcedure)
                                {
                                    addedIndependentNode = AddNode(diagProc, addedIndependentNode.CurrentStep.NextPassStep, 1, 1, addedIndependentNode, true); // MP
                                }

                                // AddNode returns null when it creates no node (for example a
                                // missing maintenance procedure, or a node for that step and
                                // outcome already existing), in which case the next detection step
                                // starts with no prior.
                                if (addedIndependentNode != null)
                                {
                                    while (addedIndependentNode.NextPassStep != null && (addedIndependentNode.CurrentStep == addedIndependentNode.NextPassStep.CurrentStep))
                                    {
                                        addedIndependentNode = addedIndependentNode.NextPassStep;
                                    }
                                }
                            }
                        }
                    }

                    // Only the first procedure decides the initial view, and nothing is activated
                    // when it is marked as independent procedures.
                    DiagnosticProcedure? firstProcedure = _design.FirstProcedure;

                    if (firstProcedure != null && !firstProcedure.IsIndependentProcedures)
                    {
                        // For the Omitted approach the view starts at the synthesized detection
                        // step, which is DetectionSteps[0] after the loop above replaced the list.
                        if (firstProcedure.DetectionApproach == DetectionApproach.Omitted)
                        {
                            if (firstProcedure.FirstStep != null && firstProcedure.DetectionSteps.Count > 0)
                                AddNodesFromNode(new StepOutcomeID(firstProcedure.DetectionSteps[0], 1));
                        }
                        else
                        {
                            if (firstProcedure.FirstStep != null)
                                AddNodesFromNode(new StepOutcomeID(firstProcedure.FirstStep, 1));
                        }
                    }
                }
                else
                {
                    // With no design the paint settings are dropped, which makes OnPaintSurface
                    // clear to white and LayoutNode return early.
                    _paintSettings = null;
                }
            }
        }

        public int RowSpacing => rowSpacing;

        [Browsable(false)]
        public NodeLayout? CurrentNode
        {
            get => currentNode;
            set
            {
                // Reference check: selecting the node already selected does nothing, which is why
                // SelectFirstNode clears the field before assigning.
                if (currentNode == value)
                    return;

                currentNode = value;
                // Turns every visible node's selected, pass or fail state back to its static form
                // before the new selection marks its own state and path.
                ClearNodeState();

                if (value != null)
                {
                    // Node types other than Test, FaultGroup and End keep the static state
                    // ClearNodeState gave them.
                    switch (value.SeqType)
                    {
                        case DiagSeqType.Test:
                            value.SeqState = DiagSeqState.TestInProgress;
                            break;
                        case DiagSeqType.FaultGroup:
                            value.SeqState = DiagSeqState.FaultGroupSelected;
                            break;
                        case DiagSeqType.End:
                            value.SeqState = DiagSeqState.EndSelected;
                            break;
                    }

                    // Order of effects: the path back to the root is marked pass or fail, the view
                    // scrolls to the node, the session follows the step, and only then are
                    // NodeSelected handlers told.
                    SetPriorNodeState(value);
                    ScrollToNode(value);
                    UpdateSessionForNode(value);
                    OnNodeSelected(new NodeSelectedArgs(value));
                }

                // Runs for a null selection too, so clearing the selection still repaints the tree
                // without the highlight.
                InvalidateCanvas();
            }
        }

        public Thickness TreeMargin { get; set; }

        public NodeLayoutPaintSettings? PaintSettings => _paintSettings;

        public event NodeSelectedHandler NodeSelected;

        /// <summary>
        /// Raises NodeSelected; the CurrentNode setter calls it only for a non-null selection.
        /// </summary>
        protected virtual void OnNodeSelected(NodeSelectedArgs e)
        {
            NodeSelected?.Invoke(this, e);
        }

        /// <summary>
        /// Sets up empty node collections, 25-DIP spacings, a 20-DIP margin and the input and
        /// scroll handlers; no design is loaded, so nothing is drawn until Design is set.
        /// </summary>
        public DiagnosticTreeControl()
        {
            InitializeComponent();

            AllNodes = new SortedNodeLayoutCollection();
            CurrentNodes = new List<NodeLayout>();
            ColumnSpacing = 25;
            rowSpacing = 25;
            TreeMargin = new Thickness(20);
            _paintSettings = null;

            // Clicks are taken on ScrollExtentCanvas so positions come in content coordinates,
            // matching the Left/Top/Right/Bottom values nodes get from layout.
            ScrollExtentCanvas.PointerPressed += Control_PointerPressed;
            KeyDown += DiagnosticTreeControl_KeyDown;

            // Allow the control to receive keyboard focus
            this.Focusable = true;

            // Force re-render when scroll offset or viewport size changes.
            ScrollView.PropertyChanged += (_, e) =>
            {
                // Resizing the canvas can change the viewport (for example when scrollbars
                // appear), which raises this event again; _isUpdatingCanvasSize stops that
                // re-entry from recursing.
                if (e.Property == ScrollViewer.ViewportProperty)
                {
                    // Viewport changed — resize ScrollExtentCanvas so it covers at least the viewport.
                    if (CurrentNodes.Count == 0 || _isUpdatingCanvasSize)
                        return;
                    // The flag is set before the resize and reset in finally, so an exception in
                    // SetCanvasSize does not leave later viewport changes ignored.
                    _isUpdatingCanvasSize = true;
                    try { SetCanvasSize(); }
                    finally { _isUpdatingCanvasSize = false; }
                }
                else if (e.Property == ScrollViewer.OffsetProperty)
                {
                    // Offset changed — repaint surface to pick up new viewport bounds.
                    CanvasView?.InvalidateSurface();
                }
            };
        }

        /// <summary>
        /// True only while SetCanvasSize runs from the viewport handler.
        /// </summary>
        bool _isUpdatingCanvasSize = false;

        #region Paint Surface (SkiaSharp)

        // Buffer caching state — keeps the rendered tree alive across scroll frames.
        private SKBitmap? _backBuffer;
        /// <summary>
        /// Region of content, in DIPs, that the back buffer currently holds; a viewport leaving it
        /// forces a re-render.
        /// </summary>
        private SKRect _bufferContentRect;   // content rect (larger than viewport)
        /// <summary>
        /// Device-pixels-per-DIP the buffer was drawn at; a change, such as moving to another
        /// monitor, forces a re-render.
        /// </summary>
        private float _bufferDpiScale;
        /// <summary>
        /// Set by InvalidateCanvas whenever nodes or states change and cleared after the buffer is
        /// redrawn; scrolling alone leaves it false.
        /// </summary>
        private bool _bufferDirty = true;

        /// <summary>
        /// Redraws the whole visible tree into the back buffer only on a cache miss, then copies
        /// the viewport's part of the buffer to the device surface, so most scroll frames are a
        /// single bitmap copy.
        /// </summary>
        private void OnPaintSurface(object? sender, SKPaintSurfaceEventArgs e)
        {
            SKCanvas deviceCanvas = e.Surface.Canvas;
            SKImageInfo info = e.Info;

            if (_paintSettings == null || CurrentNodes.Count == 0)
            {
                deviceCanvas.Clear(SKColors.White);
                return;
            }

            // Ratio of surface pixels to control DIPs, e.g. a 1600-pixel surface over an 800-DIP
            // wide control gives 2.
            float dpiScale = (float)(info.Width / CanvasView.Bounds.Width);

            float viewportWidth = (float)ScrollView.Viewport.Width;
            float viewportHeight = (float)ScrollView.Viewport.Height;
            float currentOffsetX = (float)ScrollView.Offset.X;
            float currentOffsetY = (float)ScrollView.Offset.Y;

            // ---- Cache miss: the buffer is stale or no longer covers the viewport ----
            if (_bufferDirty || _backBuffer is null || _bufferDpiScale != dpiScale ||
                currentOffsetX < _bufferContentRect.Left || currentOffsetY < _bufferContentRect.Top ||
                currentOffsetX + viewportWidth > _bufferContentRect.Right || currentOffsetY + viewportHeight > _bufferContentRect.Bottom)
            {
                // Render twice the viewport size around the viewport so short scrolls reuse the buffer
                float contentWidth = viewportWidth * 2f;
                // The buffer spans twice the viewport in each direction, centred on it; with an
                // 800×600 viewport at offset (1000, 300) the content rect is 600..2200 by 0..1200,
                // so 400 DIPs of sideways and 300 DIPs of vertical scrolling reuse it.
                float contentHeight = viewportHeight * 2f;
                // Clamped at zero so the buffer never starts above or left of the content origin.
                float contentLeft = Math.Max(0f, currentOffsetX - viewportWidth / 2f);
                float contentTop = Math.Max(0f, currentOffsetY - viewportHeight / 2f);
                // The extent size is NaN while SetCanvasSize has never set it, and the clamps
                // below are skipped in that case.
                float extentWidth = (float)ScrollExtentCanvas.Width;
                float extentHeight = (float)ScrollExtentCanvas.Height;

                // Keep the buffer inside the scrollable extent
                if (!float.IsNaN(extentWidth) && contentLeft + contentWidth > extentWidth)
                    contentLeft = Math.Max(0f, extentWidth - contentWidth);
                if (!float.IsNaN(extentHeight) && contentTop + contentHeight > extentHeight)
                    contentTop = Math.Max(0f, extentHeight - contentHeight);

                _bufferContentRect = new SKRect(contentLeft, contentTop, contentLeft + contentWidth, contentTop + contentHeight);
                _bufferDpiScale = dpiScale;

                // Allocate (or reuse) the back buffer
                int bufW = (int)(contentWidth * dpiScale);
                // Pixel size is the DIP size times the scale, truncated; both are raised to at
                // least 1 because a zero-size viewport would otherwise ask SKBitmap for an empty
                // bitmap.
                int bufH = (int)(contentHeight * dpiScale);

                if (bufW < 1) bufW = 1;
                if (bufH < 1) bufH = 1;

                // The bitmap is reallocated only when its pixel size changes, using the surface's
                // colour and alpha type so DrawBitmap copies it without conversion.
                if (_backBuffer is null || _backBuffer.Width != bufW || _backBuffer.Height != bufH)
                {
                    _backBuffer?.Dispose();
                    _backBuffer = new SKBitmap(bufW, bufH, info.ColorType, info.AlphaType);
                }

                // Draw to the off-screen buffer
                using SKCanvas bufferCanvas = new(_backBuffer);
                // Scaling first means the following Translate, and all node coordinates, are in
                // DIPs.
                bufferCanvas.Scale(dpiScale);               // scale Avalonia DIP → device pixels
                bufferCanvas.Clear(SKColors.White);

                // Translate so node graphs expressed in absolute Avalonia coordinates
                // draw at the correct position in the off-screen buffer.
                bufferCanvas.Translate(-contentLeft, -contentTop);

                // Visible bounds check
                float boundsMargin = 40f; // padding beyond buffer for link lines
                // Culling rectangle 40 DIPs wider than the buffer on every side, so lines and
                // outlines belonging to nodes just outside it are still drawn into the buffer.
                SKRect visibleRect = new(
                    contentLeft - boundsMargin, contentTop - boundsMargin,
                    contentLeft + contentWidth + boundsMargin, contentTop + contentHeight + boundsMargin);

                // Both ratios stay at 1; the paint helpers multiply every coordinate by them.
                float xRatio = 1.0f;
                float yRatio = 1.0f;

                // Mark back-painted nodes
                for (int i = 0, n = CurrentNodes.Count; i < n; i++)
                {
                    // Tests with fewer than two fail outcomes are marked as already back-painted
                    // so they get no multi-outcome box; steps with two or more are left unmarked
                    // until PaintNodeBackgrounds draws their box once.
                    NodeLayout node = CurrentNodes[i];

                    if (node.CurrentStep.Execution is TestExecution testExecution)
                    {
                        node.CurrentStep.IsBackPainted = testExecution.FailSteps.Count < 2;
                    }
                }

                // Paint in order: backgrounds, lines, nodes
                PaintNodeBackgrounds(bufferCanvas, xRatio, yRatio, visibleRect);
                // Painting order matters: boxes first, then lines, then nodes, so node shapes
                // cover line ends and boxes stay behind both.
                PaintNodeLines(bufferCanvas, xRatio, yRatio, visibleRect);
                PaintNodes(bufferCanvas, xRatio, yRatio, dpiScale, visibleRect);

                // Reset only after a full render, so a render interrupted by an exception is
                // retried on the next paint.
                _bufferDirty = false;
            }

            // ---- Draw the viewport's part of the buffer to the device canvas ----
            float sourceOffsetX = (currentOffsetX - _bufferContentRect.Left) * dpiScale;
            // Source rectangle is the viewport's offset inside the buffer in device pixels; with
            // offset X 1000, buffer left 600 and scale 2 it starts at pixel 800 and is as wide as
            // the surface.
            float sourceOffsetY = (currentOffsetY - _bufferContentRect.Top) * dpiScale;
            SKRect sourceRect = new(sourceOffsetX, sourceOffsetY, sourceOffsetX + info.Width, sourceOffsetY + info.Height);

            // Clears any transform on the device canvas so the bitmap copy maps pixels one to one.
            deviceCanvas.ResetMatrix();
            deviceCanvas.DrawBitmap(_backBuffer, sourceRect, new SKRect(0, 0, info.Width, info.Height));
        }

        /// <summary>
        /// Draws, for visible test and diagnostic-procedure nodes, one box behind all outcome nodes
        /// of a multi-outcome step plus yellow outlines around diagnostic-procedure nodes and runs
        /// of sub-procedure nodes.
        /// </summary>
        private void PaintNodeBackgrounds(SKCanvas canvas, float xratio, float yratio, SKRect visibleRect)
        {
            using SKPaint multiFill = new SKPaint { Style = SKPaintStyle.Fill, Color = MultiOutcomeFill };
            using SKPaint multiBorder = new SKPaint { Style = SKPaintStyle.Stroke, Color = MultiOutcomeBorder, StrokeWidth = 1f };
            using SKPaint procFill = new SKPaint { Style = SKPaintStyle.Fill, Color = ProcedureFill };
            using SKPaint procBorder = new SKPaint { Style = SKPaintStyle.Stroke, Color = ProcedureBorder, StrokeWidth = 1f };

            for (int i = 0, n = CurrentNodes.Count; i < n; i++)
            {
                NodeLayout node = CurrentNodes[i];

                if (node.CurrentStep.Execution.ExecutionType != ExecutionType.Test && node.CurrentStep.Execution.ExecutionType != ExecutionType.DiagnosticProcedure)
                    continue;
                if (node.Bottom < visibleRect.Top || node.Top > visibleRect.Bottom) continue;
                if (node.Right < visibleRect.Left || node.Left > visibleRect.Right) continue;

                AbstractStep currentStep = node.CurrentStep;

                // A step's outcome nodes are linked by PriorStep and NextPassStep while they share
                // CurrentStep; the two scans take the union of their bounds so one box, padded 10
                // DIPs, covers the whole run, and marking the step ensures later nodes of the run
                // do not draw it again.
                if (!currentStep.IsBackPainted)
                {
                    int top = node.Top;
                    int left = node.Left;
                    int bottom = node.Bottom;
                    int right = node.Right;

                    // Scan prior nodes sharing same step
                    for (NodeLayout? prior = node.PriorStep; prior != null && prior.CurrentStep == node.CurrentStep; prior = prior.PriorStep)
                    {
                        if (prior.Top < top) top = prior.Top;
                        if (prior.Left < left) left = prior.Left;
                        if (prior.Right > right) right = prior.Right;
                        if (prior.Bottom > bottom) bottom = prior.Bottom;
                    }

                    // Scan next-pass nodes sharing same step
                    for (NodeLayout? nextPass = node.NextPassStep; nextPass != null && nextPass.CurrentStep == node.CurrentStep; nextPass = nextPass.NextPassStep)
                    {
                        if (nextPass.Top < top) top = nextPass.Top;
                        if (nextPass.Left < left) left = nextPass.Left;
                        if (nextPass.Right > right) right = nextPass.Right;
                        if (nextPass.Bottom > bottom) bottom = nextPass.Bottom;
                    }

                    SKRect bgRect = new(
                        (left - 10) * xratio,
                        (top - 10) * yratio,
                        (right + 10) * xratio,
                        (bottom + 10) * yratio);

                    canvas.DrawRect(bgRect, multiFill);
                    canvas.DrawRect(bgRect, multiBorder);

                    currentStep.IsBackPainted = true;
                }

                // Draw procedure outline around diagnostic procedure nodes
                if (node.NextFailStep != null && node.NextFailStep.CurrentStep.Execution.ExecutionType == ExecutionType.DiagnosticProcedure)
                    PaintProcedureOutline(canvas, node.NextFailStep, procFill, procBorder, xratio, yratio);

                if (node.NextPassStep != null && node.NextPassStep.CurrentStep.Execution.ExecutionType == ExecutionType.DiagnosticProcedure)
                    PaintProcedureOutline(canvas, node.NextPassStep, procFill, procBorder, xratio, yratio);

                AbstractStep? procStep = node.DiagnosticProcedureStep;

                // A run outline starts only at the first node of a sub-procedure run, where the
                // prior node is missing or belongs to another procedure step, so each run is
                // outlined once.
                if (node.IsDiagnosticProcedureNode)
                {
                    if (node.PriorStep == null || node.PriorStep.DiagnosticProcedureStep != procStep)
                        PaintProcedureRunOutline(canvas, node, procFill, procBorder, xratio, yratio);
                }
            }
        }

        /// <summary>
        /// Fills and strokes one rectangle 8 DIPs larger than the node on every side, e.g. a 200×50
        /// node at (100, 100) gives a 216×66 rectangle at (92, 92).
        /// </summary>
        private static void PaintProcedureOutline(SKCanvas canvas, NodeLayout node, SKPaint fill, SKPaint border, float xratio, float yratio)
        {
            float x = (node.X - 8) * xratio;
            float y = (node.Y - 8) * yratio;
            float w = (node.Width + 16) * xratio;
            float h = (node.Height + 16) * yratio;
            SKRect rect = new(x, y, x + w, y + h);

            canvas.DrawRect(rect, fill);
            canvas.DrawRect(rect, border);
        }

        private static void PaintProcedureRunOutline(SKCanvas canvas, NodeLayout node, SKPaint fill, SKPaint border, float xratio, float yratio)
        {
            float x = (node.X - 8) * xratio;
            float y = (node.Y - 8) * yratio;
            float w = (node.Width + 16) * xratio;
            float h = (node.Height + 16) * yratio;

            AbstractStep? procStep = node.DiagnosticProcedureStep;

            // Stretches the outline down the pass chain while nodes share the same
            // DiagnosticProcedureStep, e.g. first Top 100 and last Bottom 300 give a height of 216
            // before scaling.
            for (NodeLayout? next = node.NextPassStep; next != null && next.DiagnosticProcedureStep == procStep; next = next.NextPassStep)
            {
                h = (next.Bottom - node.Top + 16) * yratio;
            }

            SKRect rect = new(x, y, x + w, y + h);

            canvas.DrawRect(rect, fill);
            canvas.DrawRect(rect, border);
        }

        private void PaintNodeLines(SKCanvas canvas, float xratio, float yratio, SKRect visibleRect)
        {
            using SKPaint failPaint = new SKPaint
            {
                Style = SKPaintStyle.Stroke,
                Color = FailColor,
                StrokeWidth = 3f * xratio,
                IsAntialias = true
            };

            using SKPaint passPaint = new SKPaint
            {
                Style = SKPaintStyle.Stroke,
                Color = PassColor,
                StrokeWidth = 3f * yratio,
                IsAntialias = true
            };

            for (int i = 0, n = CurrentNodes.Count; i < n; i++)
            {
                NodeLayout node = CurrentNodes[i];

                if (node.CurrentStep.Execution.ExecutionType != ExecutionType.Test &&
                    node.CurrentStep.Execution.ExecutionType != ExecutionType.DiagnosticProcedure)
                    continue;

                float sourceCenterX = (node.X + node.Width / 2.0f) * xratio;
                float sourceY = (node.Y + 8) * yratio;

                // Fail line (horizontal, along node's Y)
                NodeLayout? nextFail = node.NextFailStep;
                if (nextFail != null && nextFail.IsActive)
                {
                    float endCenterX = (nextFail.X + nextFail.Width / 2.0f) * xratio;
                    float minX = Math.Min(sourceCenterX, endCenterX);
                    float maxX = Math.Max(sourceCenterX, endCenterX);

                    // Only the line's own extent is tested against the culling rectangle, so a
                    // line crossing the buffer is drawn even when both of its nodes lie outside
                    // it.
                    if (sourceY >= visibleRect.Top && sourceY <= visibleRect.Bottom &&
                        maxX >= visibleRect.Left && minX <= visibleRect.Right)
                    {
                        canvas.DrawLine(sourceCenterX, sourceY, endCenterX, sourceY, failPaint);
                    }
                }

                // Pass line (vertical, along node's center X)
                NodeLayout? nextPass = node.NextPassStep;
                if (nextPass != null && nextPass.IsActive)
                {
                    float endCenterY = (nextPass.Y + nextPass.Height / 2.0f) * yratio;
                    float minY = Math.Min(sourceY, endCenterY);
                    float maxY = Math.Max(sourceY, endCenterY);

                    if (sourceCenterX >= visibleRect.Left && sourceCenterX <= visibleRect.Right &&
                        maxY >= visibleRect.Top && minY <= visibleRect.Bottom)
                    {
                        canvas.DrawLine(sourceCenterX, sourceY, sourceCenterX, endCenterY, passPaint);
                    }
                }
            }
        }

        /// <summary>
        /// Delegates drawing to each node's Paint for nodes overlapping the culling rectangle;
        /// _paintSettings is non-null here because OnPaintSurface returns early when it is null.
        /// </summary>
        private void PaintNodes(SKCanvas canvas, float xratio, float yratio, float dpiScale, SKRect visibleRect)
        {
            for (int i = 0, n = CurrentNodes.Count; i < n; i++)
            {
                NodeLayout node = CurrentNodes[i];

                if (node.Bottom < visibleRect.Top || node.Top > visibleRect.Bottom) continue;
                if (node.Right < visibleRect.Left || node.Left > visibleRect.Right) continue;

                node.Paint(canvas, _paintSettings!, xratio, yratio, dpiScale);
            }
        }

        #endregion Paint Surface (SkiaSharp)

        /// <summary>
        /// Left clicks select the node under the pointer; edges count as inside, and nodes are
        /// checked from last to first so the one drawn on top wins where boxes overlap.
        /// </summary>
        private void Control_PointerPressed(object? sender, PointerPressedEventArgs e)
        {
            if (e.GetCurrentPoint(ScrollExtentCanvas).Properties.IsLeftButtonPressed)
            {
                Point point = e.GetPosition(ScrollExtentCanvas);
                double clickX = point.X;
                double clickY = point.Y;

                for (int i = CurrentNodes.Count - 1; i >= 0; i--)
                {
                    NodeLayout node = CurrentNodes[i];

                    if (clickX >= node.Left && clickX <= node.Right && clickY >= node.Top && clickY <= node.Bottom)
                    {
                        CurrentNode = node;
                        // Focus is taken so the arrow-key handler receives keys after a click;
                        // clicks on empty space are left unhandled.
                        this.Focus();
                        e.Handled = true;
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Arrow keys move the selection along active links only: Left and Up go to the prior node,
        /// Right prefers the fail link (next column) and Down prefers the pass link (same column),
        /// each falling back to the other.
        /// </summary>
        private void DiagnosticTreeControl_KeyDown(object? sender, KeyEventArgs e)
        {
            if (currentNode == null)
                return;

            switch (e.Key)
            {
                case Key.Left:
                case Key.Up:
                    if (currentNode.PriorStep != null && currentNode.PriorStep.IsActive)
                        CurrentNode = currentNode.PriorStep;
                    // Marked handled even when no move happens, so the ScrollViewer does not
                    // scroll on the same key press.
                    e.Handled = true;
                    break;

                case Key.Right:
                    if (currentNode.NextFailStep != null && currentNode.NextFailStep.IsActive)
                        CurrentNode = currentNode.NextFailStep;
                    else if (currentNode.NextPassStep != null && currentNode.NextPassStep.IsActive)
                        CurrentNode = currentNode.NextPassStep;
                    e.Handled = true;
                    break;

                case Key.Down:
                    if (currentNode.NextPassStep != null && currentNode.NextPassStep.IsActive)
                        CurrentNode = currentNode.NextPassStep;
                    else if (currentNode.NextFailStep != null && currentNode.NextFailStep.IsActive)
                        CurrentNode = currentNode.NextFailStep;
                    e.Handled = true;
                    break;
            }
        }

        /// <summary>
        /// Scrolls the least distance that brings the node plus a 20-DIP margin into view; with an
        /// 800-DIP viewport at X 0 and a node whose Right is 900, the new X offset is 120.
        /// </summary>
        private void ScrollToNode(NodeLayout node)
        {
            double margin = 20;
            double targetLeft = node.Left - margin;
            double targetTop = node.Top - margin;
            double targetRight = node.Right + margin;
            double targetBottom = node.Bottom + margin;

            var viewport = ScrollView.Offset;
            var visibleRect = new Rect(viewport.X, viewport.Y, ScrollView.Viewport.Width, ScrollView.Viewport.Height);

            double newOffsetX = viewport.X;
            double newOffsetY = viewport.Y;

            // Left and top are checked first, so a node larger than the viewport is aligned by its
            // top-left corner.
            if (targetLeft < visibleRect.Left)
            {
                newOffsetX = targetLeft;
            }
            else if (targetRight > visibleRect.Right)
            {
                newOffsetX = targetRight - visibleRect.Width;
            }

            if (targetTop < visibleRect.Top)
            {
                newOffsetY = targetTop;
            }
            else if (targetBottom > visibleRect.Bottom)
            {
                newOffsetY = targetBottom - visibleRect.Height;
            }

            if (newOffsetX != viewport.X || newOffsetY != viewport.Y)
            {
                // Offsets are clamped at zero only; the offset is assigned only when it actually
                // changes.
                ScrollView.Offset = new Vector(Math.Max(0, newOffsetX), Math.Max(0, newOffsetY));
            }
        }

        /// <summary>
        /// Positions the nodes in CurrentNodes: resets layout markers and column heights, lays out
        /// each root tree, picks a default selection if none exists and resizes the scroll extent.
        /// </summary>
        public void LayoutCurrentNodeList()
        {
            MaxColumnHeight.Clear();

            if (CurrentNodes.Count == 0)
                return;

            int nodeCount = CurrentNodes.Count;
            List<NodeLayout> independentTestNodes = new List<NodeLayout>();

            for (int i = 0; i < nodeCount; i++)
            {
                NodeLayout node = CurrentNodes[i];
                node.IsLayedOut = false;
                // Each step's bounds are reset to opposite extremes so any later position update
                // can only shrink TopLeft and grow BottomRight.
                node.CurrentStep.TopLeft = new SKPointI(int.MaxValue, int.MaxValue);
                node.CurrentStep.BottomRight = new SKPointI(0, 0);

                // Detection-test nodes outside sub-procedures are tree roots; LayoutNode does not
                // follow pass links into them, so each must be laid out on its own here.
                if (node.CurrentStep.IsDetectionTest && node.IsDiagnosticProcedureNode == false)
                {
                    independentTestNodes.Add(node);
                }
            }

            // A 1×1 canvas is created only to satisfy LayoutNode's parameter, which it just
            // forwards in its recursion.
            using var bitmap = new SKBitmap(1, 1, false);
            using var skCanvas = new SKCanvas(bitmap);

            if (independentTestNodes.Count > 0)
            {
                foreach (NodeLayout node in independentTestNodes)
                {
                    LayoutNode(node, skCanvas);
                }
            }
            else
            {
                // Without detection roots, the first node in CurrentNodes is taken as the single
                // root.
                LayoutNode(CurrentNodes[0], skCanvas);
            }

            // Writes the field directly, so this default selection only sets the node's state; it
            // does not scroll, update the session or raise NodeSelected.
            if (currentNode == null && CurrentNodes.Count > 0)
            {
                currentNode = CurrentNodes[0];

                switch (currentNode.CurrentStep.Execution.ExecutionType)
                {
                    case ExecutionType.Test:
                    case ExecutionType.DiagnosticProcedure:
                        currentNode.SeqState = DiagSeqState.TestInProgress;
                        break;
                    case ExecutionType.MaintenanceProcedure:
                        currentNode.SeqState = (currentNode.IsDiagnosticEndNode) ?
                            DiagSeqState.EndSelected :
                            DiagSeqState.FaultGroupSelected;
                        break;
                }
            }

            SetCanvasSize();
        }

        /// <summary>
        /// Sizes ScrollExtentCanvas from the laid-out columns, e.g. 3 columns of 200-DIP nodes with
        /// spacing 25 and margins 20+20 give 40 + 3×225 − 25 = 690 DIPs wide, never smaller than
        /// the viewport.
        /// </summary>
        private void SetCanvasSize()
        {
            int width = MaxColumnHeight.Count;
            int rowWidth = _paintSettings?.NodeWidth ?? 200;
            int xMargin = (int)(TreeMargin.Left + TreeMargin.Right);
            int yMargin = (int)TreeMargin.Bottom;

            double newWidth = xMargin + ((width * (rowWidth + ColumnSpacing)) - ColumnSpacing);
            double newHeight = 0;

            // find the tallest column
            for (int i = 0; i < width; i++)
            {
                // Column heights already include the top margin from layout, so only the bottom
                // margin is added.
                if (newHeight < MaxColumnHeight[i] + yMargin)
                    newHeight = MaxColumnHeight[i] + yMargin;
            }

            // Ensure at least viewport size so the canvas always fills the ScrollViewer.
            if (newWidth < ScrollView.Viewport.Width)
                newWidth = ScrollView.Viewport.Width;
            if (newHeight < ScrollView.Viewport.Height)
                newHeight = ScrollView.Viewport.Height;

            // Guard: skip update when dimensions haven't meaningfully changed to avoid
            // unnecessary ScrollViewer re-layout loop.
            double curW = ScrollExtentCanvas.Width;
            double curH = ScrollExtentCanvas.Height;

            // Changes under half a DIP are ignored, which stops size updates from feeding back
            // through the viewport handler endlessly.
            if (double.IsNaN(curW) || Math.Abs(curW - newWidth) > 0.5)
                ScrollExtentCanvas.Width = newWidth;
            if (double.IsNaN(curH) || Math.Abs(curH - newHeight) > 0.5)
                ScrollExtentCanvas.Height = newHeight;
        }

        /// <summary>
        /// Recursively positions a node and its active successors: a fail child goes one column
        /// right at its prior's y, a pass child goes directly below its prior, and a root starts at
        /// the top-left margin.
        /// </summary>
        private void LayoutNode(NodeLayout node, SKCanvas canvas)
        {
            if (_paintSettings == null)
                return;

            node.CalculateSizeFromSettings(_paintSettings);

            SKPointI priorLocation;
            bool failedToPrior;
            int deltaX;

            // A root, or a node whose prior is inactive, is treated like a fail child with no
            // horizontal step, so it lands at the margin position.
            if (node.PriorStep != null && node.PriorStep.IsActive)
            {
                priorLocation = node.PriorStep.Location;
                failedToPrior = node.PriorStep.NextFailStep == node;
                deltaX = _paintSettings.NodeWidth + ColumnSpacing;
            }
            else
            {
                priorLocation = new SKPointI((int)TreeMargin.Left, (int)TreeMargin.Top);
                failedToPrior = true;
                deltaX = 0;
            }

            int nodeColumn = node.NodeColumn;

            if (failedToPrior)
            {
                int x = priorLocation.X + deltaX;
                int y = priorLocation.Y;
                node.Location = new SKPointI(x, y);

                // A column appearing for the first time just records this node's bottom; this adds
                // one entry, so it relies on columns being reached in order.
                if (MaxColumnHeight.Count < nodeColumn)
                {
                    MaxColumnHeight.Add(y + node.Height);
                }
                else
                {
                    // If the column already extends below this row, the node and its fail
                    // ancestors move down; e.g. column bottom 300, spacing 25 and y 200 give an
                    // offset of 125, putting the node at 325.
                    int verticalOffset = MaxColumnHeight[nodeColumn - 1] + rowSpacing - y;
                    if (verticalOffset > 0)
                    {
                        MoveNodeDown(node, verticalOffset, nodeColumn);
                    }
                    else
                    {
                        MaxColumnHeight[nodeColumn - 1] = y + node.Height;
                    }
                }
            }
            else
            {
                int x = priorLocation.X;
                // PriorStep is non-null here because failedToPrior is false only when an active
                // prior exists.
                int y = priorLocation.Y + node.PriorStep!.Height + rowSpacing;

                // Missing columns are padded with the last known column bottom, or 0, so the index
                // below exists.
                while (MaxColumnHeight.Count < nodeColumn)
                    MaxColumnHeight.Add(MaxColumnHeight.Count > 0 ? MaxColumnHeight[MaxColumnHeight.Count - 1] : 0);

                MaxColumnHeight[nodeColumn - 1] = y + node.Height;
                node.Location = new SKPointI(x, y);
            }

            node.IsLayedOut = true;

            // The fail subtree is laid out before the pass child, so it claims space in the
            // columns to the right first and the pass child's own fail branch is pushed below it.
            if (node.NextFailStep != null && node.NextFailStep.IsActive)
                LayoutNode(node.NextFailStep, canvas);

            if (node.NextPassStep != null && node.NextPassStep.IsActive)
            {
                // Pass links into detection roots outside sub-procedures are not followed;
                // LayoutCurrentNodeList lays those out as separate roots.
                if (!(node.NextPassStep.CurrentStep.IsDetectionTest && node.NextPassStep.IsDiagnosticProcedureNode == false))
                    LayoutNode(node.NextPassStep, canvas);
            }
        }

        /// <summary>
        /// Moves a node down and records the new column bottom; if it was reached by its prior's
        /// fail link, the prior moves by the same amount in the previous column so the horizontal
        /// fail line stays level, continuing left along fail links.
        /// </summary>
        private void MoveNodeDown(NodeLayout node, int verticalOffset, int column)
        {
            node.IsMove = true;
            node.Y += verticalOffset;
            MaxColumnHeight[column - 1] = node.Y + node.Height;

            if (node.PriorStep != null && node.PriorStep.NextFailStep == node)
                MoveNodeDown(node.PriorStep, verticalOffset, column - 1);

            node.IsMove = false;
        }

        /// <summary>
        /// Rebuilds the visible tree from the step of the first visible node at fail outcome 1;
        /// with nothing visible it does nothing.
        /// </summary>
        public void RebuildNodes()
        {
            AbstractStep? baseStep = CurrentNodes.Count > 0 ? CurrentNodes[0].CurrentStep : null;

            if (baseStep != null)
                AddNodesFromNode(new StepOutcomeID(baseStep, 1));
        }

        /// <summary>
        /// Replaces the view with the tree starting at the given step and outcome, falling back to
        /// any node of that step; if none exists the view is left empty and repainted.
        /// </summary>
        public void AddNodesFromNode(StepOutcomeID stepOutcomeID)
        {
            ClearView();

            NodeLayout? node = AllNodes.Find(stepOutcomeID) ?? AllNodes.Find(stepOutcomeID.Step);

            if (node == null)
            {
                InvalidateCanvas();
                return;
            }

            node.IsActive = true;
            CurrentNodes.Add(node);

            // The recursive calls below pass a NodeLayout, so they use the private overload rather
            // than this public one.
            if (node.NextFailStep != null)
                AddNodesFromNode(node.NextFailStep);

            // Pass links are followed except from a detection node outside a sub-procedure, where
            // they are followed only into a maintenance procedure or into another outcome node of
            // the same step, so the tree stops before the next detection step.
            if (!node.CurrentStep.IsDetectionTest || node.IsDiagnosticProcedureNode || (node.NextPassStep != null &&
                node.NextPassStep.CurrentStep.Execution.ExecutionType == ExecutionType.MaintenanceProcedure) ||
                (node.NextPassStep != null && node.NextPassStep.CurrentStep == node.CurrentStep))
            {
                if (node.NextPassStep != null)
                    AddNodesFromNode(node.NextPassStep);
            }

            LayoutCurrentNodeList();
            // SelectFirstNode forces the full selection side effects even if the first node was
            // already selected.
            SelectFirstNode();

            InvalidateCanvas();
        }

        /// <summary>
        /// Shows the trees of several start points together, clearing the view once before adding
        /// each; starts with no node are skipped.
        /// </summary>
        public void AddNodesFromNode(List<StepOutcomeID> steps)
        {
            ClearView();

            foreach (StepOutcomeID stepOutcomeID in steps)
            {
                NodeLayout? node = AllNodes.Find(stepOutcomeID) ?? AllNodes.Find(stepOutcomeID.Step);

                if (node != null)
                {
                    node.IsActive = true;
                    CurrentNodes.Add(node);

                    if (node.NextFailStep != null)
                        AddNodesFromNode(node.NextFailStep);

                    // Here a detection node inside a sub-procedure is not by itself a reason to
                    // follow its pass link; only the same-step and maintenance-procedure cases
                    // are.
                    if (!node.CurrentStep.IsDetectionTest || (node.NextPassStep != null &&
                        node.NextPassStep.CurrentStep == node.CurrentStep) ||
                        (node.NextPassStep != null && node.NextPassStep.CurrentStep.Execution.ExecutionType == ExecutionType.MaintenanceProcedure))
                    {
                        if (node.NextPassStep != null)
                            AddNodesFromNode(node.NextPassStep);
                    }
                }
            }

            LayoutCurrentNodeList();
            SelectFirstNode();

            InvalidateCanvas();
        }

        /// <summary>
        /// Shows only the path from the root down to the given node: its exact step and outcome is
        /// required, with no fallback to other outcomes.
        /// </summary>
        public void AddIsolationSequenceFromNode(StepOutcomeID stepOutcomeID)
        {
            ClearView();

            NodeLayout? targetNode = AllNodes.Find(stepOutcomeID);

            // Returns after ClearView without repainting, so the previous picture stays on screen
            // until the next invalidation.
            if (targetNode == null)
                return;

            targetNode.IsActive = true;

            List<NodeLayout> isolationNodes = [targetNode];

            NodeLayout? node = targetNode;
            // Walks PriorStep links up to and including the first detection-test node; when the
            // target belongs to a sub-procedure the walk continues to the root instead.
            while (node != null && !(node.CurrentStep.IsDetectionTest && !targetNode.IsDiagnosticProcedureNode))
            {
                node = node.PriorStep;
                if (node == null) break;

                node.IsActive = true;
                isolationNodes.Add(node);
            }

            // The path was collected bottom-up, so it is added in reverse to put the root first in
            // CurrentNodes.
            for (int i = isolationNodes.Count - 1; i >= 0; i--)
            {
                CurrentNodes.Add(isolationNodes[i]);
            }

            LayoutCurrentNodeList();
            // Selected through the setter after layout, so the target scrolls into view, the
            // session follows and NodeSelected is raised.
            CurrentNode = targetNode;

            InvalidateCanvas();
        }

        /// <summary>
        /// Recursive step shared by the AddNodesFromNode overloads: activates the node and adds its
        /// fail subtree before its pass chain, so CurrentNodes is in depth-first order.
        /// </summary>
        private void AddNodesFromNode(NodeLayout node)
        {
            node.IsActive = true;
            CurrentNodes.Add(node);

            if (node.NextFailStep != null)
                AddNodesFromNode(node.NextFailStep);

            // This recursion continues from detection nodes outside sub-procedures only into
            // further outcomes of the same step, unlike the public overloads which also allow a
            // maintenance procedure.
            if (!node.CurrentStep.IsDetectionTest || node.IsDiagnosticProcedureNode ||
                (node.NextPassStep != null && node.NextPassStep.CurrentStep == node.CurrentStep))
            {
                if (node.NextPassStep != null)
                    AddNodesFromNode(node.NextPassStep);
            }
        }

        /// <summary>
        /// Creates the NodeLayout for a step and, through BuildNextNode, all of its successors,
        /// returning the new node or null; a node is created once per step and fail outcome, and
        /// every node starts inactive.
        /// </summary>
        private NodeLayout? AddNode(DiagnosticProcedure? diagnosticProcedure, AbstractStep? step, int nodeColumn, int failOutcome, NodeLayout? priorStep, bool isPassStep)
        {
            if (step == null || Design == null)
                return null;

            MaintenanceProcedure? maintenance = null;
            Test? test = null;

            StepExecution execution = step.Execution;

            if (execution.ExecutionType == ExecutionType.MaintenanceProcedure)
            {
                // A maintenance step whose procedure cannot be found produces no node.
                maintenance = Design.FindMaintenanceProcedureByID(execution.ID);
                if (maintenance == null)
                    return null;
            }
            else if (execution.ExecutionType == ExecutionType.Test || execution.ExecutionType == ExecutionType.DiagnosticProcedure)
            {
                test = Design.Tests.FindTestByStepExecution(execution);
            }

            if (step.Execution.ExecutionType == ExecutionType.DiagnosticProcedure)
            {
                // A diagnostic-procedure step with a sub-procedure is expanded into the
                // sub-procedure's test detection steps; the step itself gets no node of its own.
                DiagnosticProcedure? subProcedure = ((DiagnosticProcedureExecution)execution).Procedure;
                if (subProcedure != null)
                {
                    NodeLayout? subPriorNode = priorStep;
                    NodeLayout? addedNode = null;

                    int k = 1;
                    foreach (AbstractStep subStep in subProcedure.DetectionSteps)
                    {
                        if (subStep.Execution.ExecutionType == ExecutionType.Test)
                        {
                            TestExecution testExec = (TestExecution)subStep.Execution;
                            DiagnosticStep sourceStep = step.GetDiagnosticStep();

                            NodeLayout newNode;
                            // The first sub node takes the caller's column, prior and pass flag;
                            // later ones are hung below the previous run's last node by
                            // NextPassStep in the same column.
                            if (k > 1)
                            {
                                newNode = new NodeLayout(this, subPriorNode!.NodeColumn, failOutcome, subPriorNode, subStep, null, testExec.Test, true, sourceStep);
                                subPriorNode!.NextPassStep = newNode;
                            }
                            else
                            {
                                addedNode = newNode = new NodeLayout(this, nodeColumn, failOutcome, priorStep, subStep, null, testExec.Test, isPassStep, sourceStep);
                            }
                            k++;

                            // Each sub node builds its successors inside the sub-procedure, and
                            // the DiagnosticStep of the outer step is passed to it as well.
                            AllNodes.AddToAllNodes(newNode);
                            BuildNextNode(newNode.CurrentStep, newNode, subProcedure);
                            subPriorNode = newNode;

                            // Moves past the extra-outcome nodes of the same step to the chain's last node.
                            while (subPriorNode.NextPassStep != null && subPriorNode.CurrentStep == subPriorNode.NextPassStep.CurrentStep)
                                subPriorNode = subPriorNode.NextPassStep;
                        }
                    }

                    // After expansion, the outer step's own successors are built within the outer
                    // procedure, chained after the last sub node.
                    BuildNextNode(step, subPriorNode!, diagnosticProcedure!);
                    return addedNode;
                }
                else
                {
                    // A diagnostic-procedure step without a sub-procedure gets a plain node,
                    // without the duplicate check used for other step types.
                    NodeLayout node = new NodeLayout(this, nodeColumn, failOutcome, priorStep, step, maintenance, test, isPassStep);
                    AllNodes.AddToAllNodes(node);
                    node.IsActive = false;
                    BuildNextNode(node.CurrentStep, node, diagnosticProcedure!);
                    return node;
                }
            }
            else
            {
                StepOutcomeID stepOutcomeID = new StepOutcomeID(step, failOutcome);

                // A step and outcome reached a second time returns null, leaving the caller's link
                // empty, so a shared step appears only once in the graph.
                if (AllNodes.Find(stepOutcomeID) == null)
                {
                    NodeLayout node = new NodeLayout(this, nodeColumn, failOutcome, priorStep, step, maintenance, test, isPassStep);

                    if (AllNodes.AddToAllNodes(node))
                    {
                        node.IsActive = false;
                        BuildNextNode(node.CurrentStep, node, diagnosticProcedure!);
                        return node;
                    }
                }

                return null;
            }
        }

        /// <summary>
        /// Creates the fail and pass successors of a node. A test with n fail outcomes becomes a
        /// vertical run of n nodes: outcome k fails to FailSteps[k−1] and passes to outcome k+1,
        /// and outcome n passes to the real pass step.
        /// </summary>
        private void BuildNextNode(AbstractStep step, NodeLayout node, DiagnosticProcedure procedure)
        {
            StepExecution execution = step.Execution;
            AbstractStep? nextStep;
            int failOutcome;

            switch (execution.ExecutionType)
            {
                case ExecutionType.Test:
                    TestExecution testExec = (TestExecution)execution;
                    // FailOutcome is 1-based; a node whose outcome exceeds the test's fail steps
                    // gets no links at all, unless the test has no fail steps, in which case only
                    // a pass link is built.
                    NextTestStep? nextTestStep = node.FailOutcome <= testExec.FailSteps.Count ? testExec.FailSteps[node.FailOutcome - 1] : null;
                    if (nextTestStep == null && testExec.FailSteps.Count > 0)
                        return;

                    nextStep = nextTestStep != null ? procedure.DiagnosticSteps.Find(nextTestStep.DiagnosticStep_ID) : null;
                    // The fail target goes one column right with outcome 1 and isPassStep false.
                    if (nextStep != null)
                        node.NextFailStep = AddNode(procedure, nextStep, node.NodeColumn + 1, 1, node, false);

                    if (node.FailOutcome < testExec.FailSteps.Count)
                    {
                        nextStep = node.CurrentStep;
                        failOutcome = node.FailOutcome + 1;
                    }
                    else if (step.IsDetectionTest && node.IsDiagnosticProcedureNode)
                    {
                        return;
                    }
                    else
                    {
                        // Uses −1 when the test has no PassStep.
                        int nextId = testExec.PassStep?.DiagnosticStep_ID ?? -1;
                        nextStep = procedure.DiagnosticSteps.Find(nextId);
                        failOutcome = 1;
                    }

                    // Linking stops at a missing step and at detection steps, except a test
                    // detection step with this node's Test_ID, which covers the same-step outcome
                    // chain.
                    if (nextStep == null || (nextStep.IsDetectionTest && (nextStep.Execution.ExecutionType != ExecutionType.Test || nextStep.Execution.TestID != node.Test_ID)))
                        return;

                    node.NextPassStep = AddNode(procedure, nextStep, node.NodeColumn, failOutcome, node, true);
                    break;

                case ExecutionType.DiagnosticProcedure:
                    DiagnosticProcedureExecution subProcExec = (DiagnosticProcedureExecution)execution;

                    // Only the first pass entry whose step exists is linked below; the break
                    // leaves the foreach, not the switch.
                    foreach (NextTestStep item in subProcExec.NextSteps)
                    {
                        if (item.IsPassTest())
                        {
                            nextStep = procedure.DiagnosticSteps.Find(item.DiagnosticStep_ID);
                            if (nextStep != null)
                            {
                                node.NextPassStep = AddNode(procedure, nextStep, node.NodeColumn, 1, node, true);
                                break;
                            }
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Shows the subtree below a step's outcome-1 node with columns renumbered from 1; if the
        /// step has no node, every node is activated instead. Selection is left unchanged.
        /// </summary>
        internal void CreateAndDrawChildTree(AbstractStep step)
        {
            NodeLayout? node = AllNodes.Find(new StepOutcomeID(step, 1));

            if (node != null)
            {
                AllNodes.SetNodeIsActive(false);
                AddChildren(node, 1);
            }
            else
            {
                AllNodes.SetNodeIsActive(true);
            }

            FillCurrentNodesFromActive();
            LayoutCurrentNodeList();

            InvalidateCanvas();
        }

        /// <summary>
        /// Activates a subtree and renumbers columns relative to its root: fail children go one
        /// column right, pass children stay in the same column. The new NodeColumn values remain on
        /// the nodes for later layouts.
        /// </summary>
        private void AddChildren(NodeLayout layout, int nodeColumn)
        {
            if (layout == null)
                return;

            layout.IsActive = true;
            layout.NodeColumn = nodeColumn;

            if (layout.NextFailStep != null)
            {
                layout.NextFailStep.IsActive = true;
                AddChildren(layout.NextFailStep, nodeColumn + 1);
                IsSubTree = true;
            }

            if (layout.NextPassStep != null)
            {
                // Pass links into detection nodes outside sub-procedures are not followed, so the
                // subtree ends before the next detection root.
                if ((layout.NextPassStep.CurrentStep.IsDetectionTest == false || layout.NextPassStep.IsDiagnosticProcedureNode))
                {
                    layout.NextPassStep.IsActive = true;
                    AddChildren(layout.NextPassStep, nodeColumn + 0);
                    IsSubTree = false;
                }
            }
        }

        /// <summary>
        /// Shows the path from the root down to the given node and selects it through the setter,
        /// with its scroll, session update and NodeSelected event.
        /// </summary>
        internal void CreateAndDrawSubTree(NodeLayout baseNode)
        {
            AllNodes.SetNodeIsActive(false);

            baseNode.IsActive = true;

            NodeLayout? node = baseNode;

            while (node?.PriorStep != null)
            {
                node = node.PriorStep;
                node.IsActive = true;
            }

            FillCurrentNodesFromActive();
            endNode = CurrentNode = baseNode;
            IsSubTree = true;
            LayoutCurrentNodeList();

            InvalidateCanvas();
        }

        /// <summary>
        /// CurrentNodes follows AllNodes' order, so its first element becomes the layout root when
        /// there are no detection roots and the default selection.
        /// </summary>
        public void FillCurrentNodesFromActive()
        {
            CurrentNodes.Clear();
            for (int i = 0, n = AllNodes.Count; i < n; i++)
            {
                if (AllNodes[i].IsActive)
                    CurrentNodes.Add(AllNodes[i]);
            }
        }

        public void SelectFirstNode()
        {
            if (CurrentNodes.Count > 0)
            {
                // Clearing the field first defeats the setter's equality check, so the first node
                // is fully reselected even if it was already current.
                currentNode = null;
                CurrentNode = CurrentNodes[0];
            }
        }

        public void SelectLastNode()
        {
            if (CurrentNodes.Count > 0)
            {
                // Goes through the setter without clearing, so selecting the node already current
                // does nothing.
                CurrentNode = CurrentNodes[CurrentNodes.Count - 1];
            }
        }

        /// <summary>
        /// Only transient states of visible nodes are reset; static and other states are left as
        /// they are, and hidden nodes are not touched.
        /// </summary>
        public void ClearNodeState()
        {
            for (int i = CurrentNodes.Count - 1; i >= 0; i--)
            {
                switch (CurrentNodes[i].SeqState)
                {
                    case DiagSeqState.TestPass:
                    case DiagSeqState.TestFail:
                    case DiagSeqState.TestInProgress:
                        CurrentNodes[i].SeqState = DiagSeqState.TestStatic;
                        break;
                    case DiagSeqState.FaultGroupSelected:
                        CurrentNodes[i].SeqState = DiagSeqState.FaultGroupStatic;
                        break;
                    case DiagSeqState.EndSelected:
                        CurrentNodes[i].SeqState = DiagSeqState.EndStatic;
                        break;
                }
            }
        }

        /// <summary>
        /// Marks each ancestor on the path to the root as TestFail if it reached the next path node
        /// by its fail link, otherwise TestPass; for root -fail-&gt; A -pass-&gt; B selected, A
        /// becomes TestPass and the root TestFail.
        /// </summary>
        private static void SetPriorNodeState(NodeLayout node)
        {
            NodeLayout priorNode = node;

            for (NodeLayout? nextPrior = node.PriorStep; nextPrior != null; priorNode = nextPrior, nextPrior = nextPrior.PriorStep)
            {
                if (nextPrior.NextFailStep == priorNode)
                    nextPrior.SeqState = DiagSeqState.TestFail;
                else
                    nextPrior.SeqState = DiagSeqState.TestPass;
            }
        }

        /// <summary>
        /// Empties the visible list and calls SetNodeIsActive(false) on AllNodes; callers then
        /// activate the nodes they want shown.
        /// </summary>
        public void ClearView()
        {
            CurrentNodes.Clear();
            AllNodes.SetNodeIsActive(false);
        }

        /// <summary>
        /// Linear search by step reference and fail outcome; returns the first match's index in
        /// AllNodes, or −1 when there is none.
        /// </summary>
        public int FindIndexOfNode(AbstractStep step, int failOutcome)
        {
            for (int index = 0; index < AllNodes.Count; index++)
            {
                NodeLayout node = AllNodes[index];
                if (node.CurrentStep == step && node.FailOutcome == failOutcome)
                {
                    return index;
                }
            }
            return -1;
        }

        /// <summary>
        /// When a node is selected in the tree, update the session so the step panel
        /// shows results, probing points, and test steps for the newly selected step.
        /// </summary>
        private void UpdateSessionForNode(NodeLayout node)
        {
            // Without a session, selection affects only this control.
            EVRALIX.Workbench.Session.WorkbenchSession? sess = _session;
            if (sess == null) return;

            AbstractStep? step = node.CurrentStep;
            if (step == null) return;

            // Find the diagnosis that owns this step.
            // First, switch the current main diagnosis to the one that contains this step.
            var diagnosis = FindDiagnosisForStep(sess, step);
            // If no diagnosis contains the step, the previous CurrentMainDiagnosis is kept and
            // receives the step below.
            if (diagnosis != null)
                sess.CurrentMainDiagnosis = diagnosis;

            DiagnosticStep? diagStep = step.GetDiagnosticStep();

            // Now set the current step on the current main procedure diagnosis
            var current = sess.CurrentMainDiagnosis;
            if (current != null)
            {
                // An empty TestResults is used when nothing has been collected yet, so
                // SetCurrentStep always gets a results object.
                TestResults compiledResults = sess.CollectedTestResults?.CompiledResults ?? new TestResults();
                current.SetCurrentStep(diagStep, compiledResults);

                // If this is an independent procedure, find or create the independent diagnosis.
                if (current.DiagnosticProcedure?.IsIndependentProcedures == true)
                {
                    // The independent diagnoses are rebuilt from scratch on each selection,
                    // holding only the entry for the selected step's detection step.
                    current.IndependentDiagnosis.Clear();
                    DiagnosticStep? detStep = diagStep?.GetDetectionStep();
                    var indMatch = current.IndependentDiagnosis.AddAsRequired(detStep, current, compiledResults, sess);

                    // Set the current step inside the independent diagnosis to the matching
                    // step in the independent procedure's own graph.
                    if (indMatch != null && diagStep != null)
                    {
                        // The selected step is matched by ID in the independent procedure's own
                        // step graph.
                        var indGraphStep = indMatch.IndependentProcedure!.DiagnosticSteps.FindByID(diagStep.ID);
                        indMatch.SetCurrentStep(indGraphStep, compiledResults);
                    }

                    // SelectedDiagnosis becomes whatever AddAsRequired returned, including null.
                    sess.SelectedDiagnosis = indMatch;
                }
                else
                {
                    sess.SelectedDiagnosis = current;
                }
            }

            // Status is recalculated after every selection, even when there is no current main
            // diagnosis.
            sess.CalculateStatus();
        }

        /// <summary>
        /// Finds the diagnosis that owns the given step by searching all diagnoses
        /// and their procedures. Returns the first match, or null.
        /// </summary>
        private static EVRALIX.Project.Diagnostics.DiagnosticProcedureDiagnosis? FindDiagnosisForStep(
            EVRALIX.Workbench.Session.WorkbenchSession session, EVRALIX.Project.Diagnostics.AbstractStep step)
        {
            // Steps are matched by ID, not by reference, and the first diagnosis in session order
            // whose procedure has that ID wins.
            int stepID = step.ID;

            foreach (var diagnosis in session.Diagnoses)
            {
                var procedure = diagnosis.DiagnosticProcedure;
                if (procedure != null && procedure.DiagnosticSteps.FindByID(stepID) != null)
                    return diagnosis;
            }

            return null;
        }

        public void InvalidateCanvas()
        {
            // Marking the buffer dirty makes the next paint redraw the whole buffer; call this
            // after any change to nodes, layout or states.
            _bufferDirty = true;
            CanvasView?.InvalidateSurface();
        }

        /// <summary>
        /// Forces a repaint of the node tree.
        /// </summary>
        public void InvalidateVisual()
        {
            // Unlike InvalidateCanvas this leaves the buffer clean, so the repaint reuses the
            // cached image unless the viewport has moved outside it or the scale changed.
            CanvasView?.InvalidateSurface();
        }
    }
}
