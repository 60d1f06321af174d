/*
 * Builds a graph of NodeLayout objects from the diagnostic procedures of a project design, lays
 * the graph out in columns and paints it with SkiaSharp inside an Avalonia control. Assigning
 * Design fills AllNodes through AddNode and BuildNextNode, which call each other along fail and
 * pass links until every reachable step has a node. AddNodesFromNode, AddIsolationSequenceFromNode
 * and CreateAndDrawChildTree then mark a subset active and copy it into CurrentNodes.
 * LayoutCurrentNodeList positions those nodes using MaxColumnHeight and sizes the control, and
 * Render paints them. Clicks and arrow keys change CurrentNode, which updates node states and
 * raises NodeSelected.
 */
using System;
using System.Collections.Generic;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Media;
using Avalonia.Rendering.SceneGraph;
using Avalonia.Skia;
using EVRALIX.Project.Diagnostics;
using EVRALIX.Project.Maintenance;
using EVRALIX.Project.Tests;
using SkiaSharp;

namespace DesignViewer.Diagnostics.Nodes
{
    #region DiagnosticFlowControl

    /// <summary>
    /// SkiaSharp 2D Diagnostic Flow Control displays the FRACAS Diagnostic sequences
    /// forming the diagnostic logic of each diagnostic procedure and node.
    /// </summary>
    public class DiagnosticFlowControl : Control
    {
        #region Events/Delegates/Properties

        /// <summary>
        /// NodeSelected event triggered when a node is selected
        /// </summary>
        public event NodeSelectedHandler NodeSelected;

        /// <summary>
        /// SortedNodeLayoutCollection All Nodes
        /// </summary>
        public SortedNodeLayoutCollection AllNodes { get; set; } = null;

        /// <summary>
        /// NodeLayout CurrentNodes
        /// </summary>
        public List<NodeLayout> CurrentNodes { get; set; } = null;

        /// <summary>
        /// Y axis screen scroll position
        /// </summary>
        public int YScroll { get; set; } = 0;

        /// <summary>
        /// Backing field for Design; the setter compares references against it before rebuilding
        /// any nodes.
        /// </summary>
        private EVRALIX.Project.ProjectData _design = null;

        /// <summary>
        /// Design being viewed
        /// </summary>
        public EVRALIX.Project.ProjectData Design
        {
            get { return _design; }

            set
            {
                // The graph is rebuilt only when a different design object is assigned. Assigning
                // the same instance again, even after it was edited, leaves every node as it was.
                if (_design == value) return;

                _design = value;

                // Both collections are created in the constructor and must be non-null when Design
                // is set. The backing field for the selection is cleared directly rather than
                // through CurrentNode, so no node states are reset and no NodeSelected event fires
                // while the graph is torn down.
                AllNodes.Clear();
                CurrentNodes.Clear();
                currentNode = null;

                if (_design != null)
                {
                    // When the design has no first strategy, a placeholder strategy is appended to
                    // the design's own DiagnosticStrategies collection. The design object itself
                    // is changed, not just this view.
                    if (_design.FirstStrategy == null)
                    {
                        EVRALIX.Project.Diagnostics.DiagnosticStrategy unknownStrategy = new EVRALIX.Project.Diagnostics.DiagnosticStrategy();
                        unknownStrategy.Name = "<Unknown Strategy>";
                        _design.DiagnosticStrategies.Add(unknownStrategy);
                    }
                    // The null-conditional makes the comparison false when FirstStrategy is still
                    // null, so the placeholder procedure is added only to an existing strategy
                    // that has no procedures. It goes into both DiagnosticProcedures and
                    // PrimaryProcedures.
                    if (_design.FirstStrategy?.DiagnosticProcedures.Count == 0)
                    {
                        EVRALIX.Project.Diagnostics.DiagnosticProcedure unknownProcedure = new EVRALIX.Project.Diagnostics.DiagnosticProcedure("<Unknown Step>", "<Unkown Description>");
                        ((ITroubleshootingProcedure)unknownProcedure).Name = "Unknown Procedure";
                        _design.FirstStrategy.DiagnosticProcedures.Add(unknownProcedure);
                        _design.FirstStrategy.PrimaryProcedures.Add(unknownProcedure);
                    }

                    // Falls back to 0 when there is no strategy, which skips the loop and leaves
                    // AllNodes empty.
                    int count = _design.FirstStrategy?.DiagnosticProcedures.Count ?? 0;
                    for (int i = 0; i < count; i++)
                    {
                        DiagnosticProcedure proc = _design.FirstStrategy?.DiagnosticProcedures[i];

                        if (proc != null)
                        {
                            NodeLayout node = null;
                            // A DefaultTest procedure gets one detection step built here from its
                            // detection test. Any other procedure uses the detection steps it
                            // already holds, chaining one to the next.
                            if (proc.DetectionApproach == DetectionApproach.DefaultTest)
                            {
                                // When the detection test ID is not found, the procedure gets no
                                // nodes at all and its DetectionSteps are left as they were.
                                EVRALIX.Project.Tests.Test test = Design?.Tests.FindTestByID(proc.DetectionTest_ID);
                                if (test != null)
                                {
                                    // The name comes from the procedure's position in the list, so
                                    // the third procedure gives "Test 3-0".
                                    string stepName = $"Test {i + 1}-0";
                                    DiagnosticStep testStep = DiagnosticStep.CreateTestStep(test.ID, stepName, test);
                                    testStep.IsDetectionTest = true;
                                    if (testStep.Execution is TestExecution testExec)
                                    {
                                        var currentStep = ((ITroubleshootingProcedure)proc).FirstStep;
                                        testExec.FailSteps.Clear();
                                        // Each coverage whose type is not None takes the next step
                                        // along the procedure's pass chain, starting at FirstStep,
                                        // as its fail step. For example, coverages [None, B, C]
                                        // with steps S1 then S2 give FailSteps [S1, S2].
                                        foreach (var coverage in test.Coverages)
                                        {
                                            if (coverage.CoverageType != CoverageType.None)
                                            {
                                                // When the pass chain runs out before the coverages
                                                // do, the remaining coverages get no fail step.
                                                if (currentStep == null)
                                                {
                                                    break;
                                                }

                                                NextTestStep fs = new NextTestStep();
                                                fs.DiagnosticStep_ID = currentStep.ID;
                                                fs.StepType = NextStepType.NormalStep;

                                                // This adds to the test's own execution; the fail
                                                // list is emptied above, so each assignment of
                                                // Design rebuilds it.
                                                testExec.FailSteps.Add(fs);

                                                // The pass chain advances only for coverages that
                                                // were counted, so None coverages do not consume a
                                                // step.
                                                currentStep = currentStep.NextPassStep;
                                            }
                                        }
                                    }

                                    // The procedure's start step becomes the test step's fail
                                    // successor in NextFailSteps, as long as it can be found among
                                    // the procedure's own steps.
                                    AbstractStep target = ((ITroubleshootingProcedure)proc).DiagnosticSteps.FindByID(((ITroubleshootingProcedure)proc).StartDiagnosticStep_ID);
                                    if (target != null)
                                    {
                                        testStep.NextFailSteps.Add(target);
                                    }

                                    // The old detection steps lose their detection flag before
                                    // they are replaced. After this, only the new test step counts
                                    // as a detection test for the layout and walk rules.
                                    foreach (DiagnosticStep ds in proc.DetectionSteps)
                                    {
                                        ds.IsDetectionTest = false;
                                    }

                                    proc.DetectionSteps.Clear();
                                    proc.DetectionSteps.Add(testStep);

                                    // Builds the whole subtree reachable from the test step into
                                    // AllNodes, in column 1 with fail outcome 1 and no prior node.
                                    node = AddNode(proc, testStep, 1, 1, null, true);

                                    while (node?.NextPassStep != null && node.CurrentStep == node.NextPassStep.CurrentStep)
                                    {
                                        node = node.NextPassStep;
                                    }
                                }
                            }
                            else
                            {
                                // The node from the previous iteration is passed in as the prior
                                // node. This links the detection steps of one procedure into a
                                // single sequence of nodes.
                                foreach (EVRALIX.Project.Diagnostics.AbstractStep step in proc.DetectionSteps)
                                {
                                    node = AddNode(proc, step, 1, 1, node, true);

                                    // A detection step whose pass successor is a maintenance
                                    // procedure gets an extra node for that procedure, attached
                                    // after the detection step's node.
                                    if (node?.CurrentStep.NextPassStep != null && node.CurrentStep.NextPassStep.Execution.ExecutionType == ExecutionType.MaintenanceProcedure)
                                    {
                                        node = AddNode(proc, node.CurrentStep.NextPassStep, 1, 1, node, true);
                                    }

                                    // BuildNextNode creates one node per fail outcome of a test
                                    // and links them through NextPassStep, all sharing the same
                                    // CurrentStep. This walk reaches the last outcome node, so the
                                    // next detection step is attached after the whole run.
                                    while (node?.NextPassStep != null && node.CurrentStep == node.NextPassStep.CurrentStep)
                                    {
                                        node = node.NextPassStep;
                                    }
                                }
                            }
                        }
                    }

                    // With every node built, only the first procedure is shown at first. Nothing
                    // is shown if that procedure is marked IsIndependentProcedures or has no first
                    // step.
                    EVRALIX.Project.Diagnostics.DiagnosticProcedure firstProc = _design.FirstProcedure;
                    if (firstProc != null)
                    {
                        if (!firstProc.IsIndependentProcedures && ((ITroubleshootingProcedure)firstProc).FirstStep != null)
                        {
                            if (firstProc.DetectionApproach == DetectionApproach.DefaultTest)
                            {
                                // For DefaultTest, DetectionSteps[0] is the test step placed there
                                // by the loop above, so the view starts at that synthesized
                                // detection node.
                                AddNodesFromNode(firstProc.DetectionSteps[0]);
                            }
                            else
                            {
                                AddNodesFromNode(((ITroubleshootingProcedure)firstProc).FirstStep);
                            }
                        }
                    }
                }

                InvalidateVisual();
            }
        }

        /// <summary>
        /// Backing field for CurrentNode. The Design setter clears it directly to avoid the side
        /// effects of the setter.
        /// </summary>
        private NodeLayout currentNode;

        /// <summary>
        /// Currently selected node.
        /// </summary>
        public NodeLayout CurrentNode
        {
            get { return currentNode; }

            set
            {
                // Selecting the node that is already selected does nothing: no states change, no
                // repaint happens and no event is raised.
                if (currentNode != value)
                {
                    currentNode = value;
                    // Every node in CurrentNodes first drops its selection and path states. After
                    // that, only the new selection and its chain of ancestors are marked.
                    ClearNodeState();

                    if (value != null)
                    {
                        // Any SeqType other than Start, Step or End keeps the state that
                        // ClearNodeState left on it.
                        switch (value.SeqType)
                        {
                            case DiagSeqType.Start:
                                value.SeqState = DiagSeqState.StartSelected;
                                break;
                            case DiagSeqType.Step:
                                value.SeqState = DiagSeqState.PassSelected;
                                break;
                            case DiagSeqType.End:
                                value.SeqState = DiagSeqState.EndSelected;
                                break;
                        }

                        // Walks back to the root node and marks each ancestor according to whether
                        // its fail link or its pass link leads toward the selection.
                        SetPriorNodeState(value);

                        // The event is raised only for a non-null selection. Clearing the
                        // selection repaints the control but notifies no one.
                        NodeSelected?.Invoke(this, new NodeSelectedArgs(value));
                    }
                    InvalidateVisual();
                }
            }
        }

        /// <summary>
        /// List of column heights in the tree
        /// </summary>
        private readonly List<int> MaxColumnHeight = new List<int>();

        /// <summary>
        /// Width of the column
        /// </summary>
        private int ColumnWidth = 200;

        /// <summary>
        /// Horizontal spacing between nodes
        /// </summary>
        private int ColumnSpacing = 25;

        /// <summary>
        /// Vertical spacing between nodes
        /// </summary>
        private int rowSpacing = 25;

        /// <summary>
        /// Margin to leave on the left of the tree (for drawing tree tips)
        /// </summary>
        private int treeMarginLeft = 20;

        /// <summary>
        /// Margin to leave on the top of the tree
        /// </summary>
        private int treeMarginTop = 20;

        /// <summary>
        /// Margin to leave on the right of the tree
        /// </summary>
        private int treeMarginRight = 20;

        /// <summary>
        /// Margin to leave on the bottom of the tree
        /// </summary>
        private int treeMarginBottom = 20;

        /// <summary>
        /// Colours: light grey for the background, red for fail links and green for pass links. The
        /// pale fill with a blue outline boxes the nodes of one multi-outcome step, and the yellow
        /// fill with a brown outline marks procedure nodes.
        /// </summary>
        private static readonly SKColor BackgroundColor = new SKColor(240, 240, 240);
        private static readonly SKColor FailColor = new SKColor(178, 34, 34);
        private static readonly SKColor PassColor = new SKColor(34, 139, 34);
        private static readonly SKColor OutlineFillColor = new SKColor(240, 248, 255);
        private static readonly SKColor OutlineStrokeColor = new SKColor(0, 0, 205);
        private static readonly SKColor ProcOutlineFillColor = new SKColor(255, 255, 85);
        private static readonly SKColor ProcOutlineStrokeColor = new SKColor(168, 85, 0);

        /// <summary>
        /// Node painting settings
        /// </summary>
        public NodePaintPaintSettings PaintSettings { get; set; } = new NodePaintPaintSettings();

        /// <summary>
        /// The node collections are created here, before Design can be assigned, because the Design
        /// setter clears them without checking for null.
        /// </summary>
        public DiagnosticFlowControl()
        {
            AllNodes = new SortedNodeLayoutCollection();
            CurrentNodes = new List<NodeLayout>();

            // Clipping keeps the painted flow inside the control's bounds. Being focusable lets
            // the control receive the arrow keys once a click has called Focus.
            ClipToBounds = true;
            Focusable = true;
        }
        #endregion // Events/Delegates

        #region Painting

        /// <summary>
        /// Clears contents of troubleshooting view except the start procedure
        /// </summary>
        internal void ClearView()
        {
            // Nodes are deactivated but stay in AllNodes, so a later walk can reactivate them
            // without rebuilding the graph.
            CurrentNodes.Clear();
            AllNodes.SetNodeIsActive(false);
        }

        /// <summary>
        /// Render method to render the control on screen
        /// </summary>
        public override void Render(DrawingContext context)
        {
            // Each render creates a new draw operation, and that operation records the whole flow
            // as soon as it is constructed.
            context.Custom(new FlowDrawOp(new Rect(Bounds.Size), this));
        }

        /// <summary>
        /// Holds a recorded SKPicture and replays it on a Skia canvas. Equals always returns false,
        /// so no two operations compare equal and each new operation counts as a change.
        /// </summary>
        private sealed class FlowDrawOp : ICustomDrawOperation
        {
            private Rect _bounds;
            private DiagnosticFlowControl _owner;
            private SKPicture _picture;

            public FlowDrawOp(Rect bounds, DiagnosticFlowControl owner)
            {
                _bounds = bounds;
                _owner = owner;
                // The flow is recorded here, on the UI thread, so the render thread only replays it.
                using (var recorder = new SKPictureRecorder())
                {
                    // The recording area matches the control's size at the moment Render was
                    // called.
                    SKCanvas recCanvas = recorder.BeginRecording(new SKRect(0, 0, (float)bounds.Width, (float)bounds.Height));
                    _owner.PaintDiagnosticFlow(recCanvas);
                    _picture = recorder.EndRecording();
                }
            }

            public Rect Bounds
            {
                get { return _bounds; }
            }

            public bool HitTest(Point p)
            {
                return _bounds.Contains(p);
            }

            public bool Equals(ICustomDrawOperation other)
            {
                return false;
            }

            public void Dispose()
            {
                // The operation owns the recorded picture and releases it when the operation is
                // disposed.
                _picture?.Dispose();
            }

            public void Render(ImmediateDrawingContext context)
            {
                // Without a SkiaSharp lease feature, as on a backend that is not Skia, nothing is
                // drawn.
                var leaseFeature = context.TryGetFeature<ISkiaSharpApiLeaseFeature>();
                if (leaseFeature == null)
                {
                    return;
                }

                using (var lease = leaseFeature.Lease())
                {
                    SKCanvas canvas = lease.SkCanvas;
                    // Replays the commands recorded in the constructor onto the leased canvas.
                    canvas.DrawPicture(_picture);
                }
            }
        }

        /// <summary>
        /// Paints in two passes over CurrentNodes. The first pass decides which steps need a group
        /// box, and the second draws the boxes, outlines, links and nodes.
        /// </summary>
        private void PaintDiagnosticFlow(SkiaSharp.SKCanvas canvas)
        {
            // Clear the canvas with a specified background color
            canvas.Clear(BackgroundColor);

            // Process nodes loaded into the control and draw them
            int i;

            int count = CurrentNodes.Count;

            // With no visible nodes, only the background is drawn.
            if (count == 0)
            {
                return;
            }

            // A test step with fewer than two fail steps is marked as already painted, so it gets
            // no group box. A test step with three fail steps is marked unpainted, and one box is
            // later drawn around all three of its outcome nodes.
            for (i = 0; i < count; i++)
            {
                NodeLayout node = CurrentNodes[i];
                if (node.CurrentStep.Execution is TestExecution tExec)
                {
                    node.CurrentStep.IsBackPainted = tExec.FailSteps.Count < 2;
                }
            }

            using (var paintFill = new SKPaint() { Color = OutlineFillColor, Style = SKPaintStyle.Fill })
            {
                using (var paintOutline = new SKPaint() { Color = OutlineStrokeColor, Style = SKPaintStyle.Stroke, StrokeWidth = 1 })
                {
                    for (i = 0; i < count; i++)
                    {
                        NodeLayout node = CurrentNodes[i];
                        // Only nodes for diagnostic steps and diagnostic procedures get boxes and
                        // link lines. Every node, whatever its type, is still painted at the end
                        // of the loop.
                        if (node.CurrentStep.Execution.ExecutionType == ExecutionType.DiagnosticStep || node.CurrentStep.Execution.ExecutionType == ExecutionType.DiagnosticProcedure)
                        {
                            // Horizontal centre of the node, where both link lines start.
                            int x = (node.X + (node.Width / 2));
                            EVRALIX.Project.Diagnostics.AbstractStep ds = node.CurrentStep;
                            if (ds.IsBackPainted == false)
                            {
                                int top = node.Top;
                                int left = node.Left;
                                int bottom = node.Bottom;
                                int right = node.Right;
                                // Widens the rectangle over every neighbour, before and after this
                                // node, that shares the same step through PriorStep and
                                // NextPassStep. The result is then padded by 10 pixels on each
                                // side and shifted by YScroll.
                                NodeLayout walkNode = node.PriorStep;
                                while (walkNode != null && walkNode.CurrentStep == node.CurrentStep)
                                {
                                    if (walkNode.Top < top) { top = walkNode.Top; }
                                    if (walkNode.Left < left) { left = walkNode.Left; }
                                    if (walkNode.Right > right) { right = walkNode.Right; }
                                    if (walkNode.Bottom > bottom) { bottom = walkNode.Bottom; }
                                    walkNode = walkNode.PriorStep;
                                }
                                walkNode = node.NextPassStep;
                                while (walkNode != null && walkNode.CurrentStep == node.CurrentStep)
                                {
                                    if (walkNode.Top < top) { top = walkNode.Top; }
                                    if (walkNode.Left < left) { left = walkNode.Left; }
                                    if (walkNode.Right > right) { right = walkNode.Right; }
                                    if (walkNode.Bottom > bottom) { bottom = walkNode.Bottom; }
                                    walkNode = walkNode.NextPassStep;
                                }

                                SKRect r = new SKRect(left - 10, top - 10 + YScroll, right + 10, bottom + 10 + YScroll);
                                canvas.DrawRect(r, paintFill);
                                canvas.DrawRect(r, paintOutline);

                                // Marking the step as painted stops the other nodes of the same
                                // step from drawing the same box again during this paint.
                                ds.IsBackPainted = true;
                            }

                            // A fail or pass successor that is a procedure node gets an outline
                            // drawn 8 pixels around it.
                            if (node.NextFailStep != null && node.NextFailStep.CurrentStep.Execution.ExecutionType == ExecutionType.DiagnosticProcedure)
                            {
                                PaintProcedureOutline(canvas, node.NextFailStep, YScroll);
                            }
                            if (node.NextPassStep != null && node.NextPassStep.CurrentStep.Execution.ExecutionType == ExecutionType.DiagnosticProcedure)
                            {
                                PaintProcedureOutline(canvas, node.NextPassStep, YScroll);
                            }

                            AbstractStep procStep = node.DiagnosticProcedureStep;
                            // One outline covers the whole run of nodes that belong to the same
                            // procedure step. It is drawn only at the first node of the run, which
                            // is a node with no prior node or whose prior node belongs to a
                            // different procedure step.
                            if (node.IsDiagnosticProcedureNode)
                            {
                                if (node.PriorStep == null || node.PriorStep.DiagnosticProcedureStep != procStep)
                                {
                                    PaintProcedureOutline2(canvas, node, YScroll);
                                }
                            }

                            // Links leave each node 13 pixels below its Y. The fail line runs
                            // horizontally to the centre of the fail node, and the pass line runs
                            // straight down to the vertical middle of the pass node.
                            int ySOffset = (node.Y + 13 + YScroll);
                            NodeLayout nextNode = node.NextFailStep;
                            if (nextNode != null && nextNode.IsActive)
                            {
                                int x2 = (nextNode.X + nextNode.Width / 2);
                                using (var paintFail = new SKPaint() { Color = FailColor, Style = SKPaintStyle.Stroke, StrokeWidth = 3, IsAntialias = true })
                                {
                                    canvas.DrawLine(x, ySOffset, x2, ySOffset, paintFail);
                                }
                            }
                            nextNode = node.NextPassStep;
                            if (nextNode != null && node.NextPassStep.IsActive)
                            {
                                int y2 = (nextNode.Y + nextNode.Height / 2 + YScroll);
                                using (var paintPass = new SKPaint() { Color = PassColor, Style = SKPaintStyle.Stroke, StrokeWidth = 3, IsAntialias = true })
                                {
                                    canvas.DrawLine(x, ySOffset, x, y2, paintPass);
                                }
                            }
                        }
                        // The node is painted last in its own iteration, so it sits over its own
                        // box and lines. Boxes drawn for later nodes can still cover nodes painted
                        // earlier.
                        node.Paint(canvas, PaintSettings, YScroll);
                    }
                }
            }
        }

        /// <summary>
        /// Draws an outline 8 pixels larger than the node on every side, with a yellow fill and a
        /// brown stroke.
        /// </summary>
        private void PaintProcedureOutline(SkiaSharp.SKCanvas canvas, NodeLayout node, int yScroll)
        {
            int x = node.X - 8;
            int y = node.Y - 8 + yScroll;
            int width = node.Width + 16;
            int height = node.Height + 16;

            using (var paintFill = new SKPaint() { Color = ProcOutlineFillColor, Style = SKPaintStyle.Fill })
            {
                canvas.DrawRect(x, y, width, height, paintFill);

                using (var paintOutline = new SKPaint() { Color = ProcOutlineStrokeColor, Style = SKPaintStyle.Stroke, StrokeWidth = 1 })
                {
                    canvas.DrawRect(x, y, width, height, paintOutline);
                }
            }
        }

        /// <summary>
        /// Works like PaintProcedureOutline, but stretches the outline down over the following
        /// nodes of the same procedure.
        /// </summary>
        private void PaintProcedureOutline2(SkiaSharp.SKCanvas canvas, NodeLayout node, int yScroll)
        {
            int x = node.X - 8;
            int y = node.Y - 8 + yScroll;
            int width = node.Width + 16;
            int height = node.Height + 16;

            EVRALIX.Project.Diagnostics.AbstractStep procStep = node.DiagnosticProcedureStep;
            // Follows NextPassStep while the procedure step stays the same, so the height ends at
            // the last such node. For example, with node.Top 100 and a last bottom of 300, the
            // height is 216.
            NodeLayout bottomNode = node.NextPassStep;
            while (bottomNode != null && bottomNode.DiagnosticProcedureStep == procStep)
            {
                height = bottomNode.Bottom - node.Top + 16;
                bottomNode = bottomNode.NextPassStep;
            }

            using (var paintFill = new SKPaint() { Color = ProcOutlineFillColor, Style = SKPaintStyle.Fill })
            {
                canvas.DrawRect(x, y, width, height, paintFill);

                using (var paintOutline = new SKPaint() { Color = ProcOutlineStrokeColor, Style = SKPaintStyle.Stroke, StrokeWidth = 1 })
                {
                    canvas.DrawRect(x, y, width, height, paintOutline);
                }
            }
        }

        #endregion

        #region Event Handling

        /// <summary>
        /// OnPointerPressed handler for a node click press
        /// </summary>
        protected override void OnPointerPressed(Avalonia.Input.PointerPressedEventArgs e)
        {
            // Only a left click selects a node.
            base.OnPointerPressed(e);

            // If left mouse button is pressed
            if (e.GetCurrentPoint(this).Properties.IsLeftButtonPressed)
            {
                Avalonia.Point pos = e.GetPosition(this);
                SkiaSharp.SKPointI pt = new SkiaSharp.SKPointI((int)pos.X, (int)pos.Y);
                // Process nodes loaded into the control and test
                // if the mouse lays within a node's rectangle.
                for (int i = CurrentNodes.Count - 1; i >= 0; i--)
                {
                    // Nodes are tested from the end of the list because later nodes are painted on
                    // top. The first node that contains the point wins.
                    SKRectI bounds = CurrentNodes[i].Bounds;
                    if (pt.X >= bounds.Left && pt.X <= bounds.Right && pt.Y >= bounds.Top && pt.Y <= bounds.Bottom)
                    {
                        // If so, then make it the current selection
                        CurrentNode = CurrentNodes[i];
                        break;
                    }
                }
                // Every left click is handled and moves focus here, even when it misses every
                // node. A click on empty space keeps the current selection.
                e.Handled = true;
                Focus(Avalonia.Input.NavigationMethod.Unspecified, Avalonia.Input.KeyModifiers.None);
            }
        }

        /// <summary>
        /// OnKeyDown event handler
        /// </summary>
        protected override void OnKeyDown(Avalonia.Input.KeyEventArgs e)
        {
            base.OnKeyDown(e);
            // With nothing selected, arrow keys do nothing and are not marked handled.
            if (currentNode == null)
            {
                return;
            }

            switch (e.Key)
            {
                case Avalonia.Input.Key.Left:
                case Avalonia.Input.Key.Up:
                    // Left and Up move to the prior node, but only when that node is active, which
                    // means it is visible.
                    if (currentNode.PriorStep != null && currentNode.PriorStep.IsActive)
                    {
                        CurrentNode = currentNode.PriorStep;
                    }
                    e.Handled = true;
                    break;
                // Right prefers the fail branch. It falls back to the pass branch only when a fail
                // node exists but is inactive, and it does nothing when there is no fail node at
                // all.
                case Avalonia.Input.Key.Right:
                    if (currentNode.NextFailStep != null)
                    {
                        if (currentNode.NextFailStep.IsActive)
                        {
                            CurrentNode = currentNode.NextFailStep;
                        }
                        else if (currentNode.NextPassStep != null && currentNode.NextPassStep.IsActive)
                        {
                            CurrentNode = currentNode.NextPassStep;
                        }
                    }
                    e.Handled = true;
                    break;
                // Down prefers the pass branch. It falls back to the fail branch only when a pass
                // node exists but is inactive.
                case Avalonia.Input.Key.Down:
                    if (currentNode.NextPassStep != null)
                    {
                        if (currentNode.NextPassStep.IsActive)
                        {
                            CurrentNode = currentNode.NextPassStep;
                        }
                        else if (currentNode.NextFailStep != null && currentNode.NextFailStep.IsActive)
                        {
                            CurrentNode = currentNode.NextFailStep;
                        }
                    }
                    e.Handled = true;
                    break;
            }
        }
        #endregion

        #region Node Building

        /// <summary>
        /// Add all Nodes in the sequence starting with the specified node.
        /// </summary>
        public void AddNodesFromNode(EVRALIX.Project.Diagnostics.AbstractStep step)
        {
            // First clear out all other nodes
            ClearView();
            // When the step has no node, the view is left empty and repainted with no selection
            // change.
            NodeLayout firstNode = AllNodes.Find(step);
            if (firstNode == null)
            {
                InvalidateVisual();
                return;
            }
            firstNode.IsActive = true;
            CurrentNodes.Add(firstNode);

            // Fail branches are collected before pass branches, so CurrentNodes ends up in
            // depth-first order with fail links first.
            if (firstNode.NextFailStep != null)
            {
                AddNodesFromNodeRecursive(firstNode.NextFailStep);
            }

            // The pass link of a detection test is followed only for a procedure node or when it
            // leads to another outcome of the same step. This stops the walk from running into the
            // next detection step of the procedure.
            if (!firstNode.CurrentStep.IsDetectionTest || firstNode.IsDiagnosticProcedureNode || (firstNode.NextPassStep != null && firstNode.NextPassStep.CurrentStep == firstNode.CurrentStep))
            {
                if (firstNode.NextPassStep != null)
                {
                    AddNodesFromNodeRecursive(firstNode.NextPassStep);
                }
            }

            // Layout has to come before selection. LayoutCurrentNodeList selects CurrentNodes[0]
            // itself when nothing is selected, and SelectFirstNode then makes sure the root is the
            // selection.
            LayoutCurrentNodeList();
            SelectFirstNode();

            InvalidateVisual();
        }

        /// <summary>
        /// Add the nodes in the isolation sequence starting with the specified node.
        /// </summary>
        public void AddIsolationSequenceFromNode(EVRALIX.Project.Diagnostics.AbstractStep step)
        {
            // First clear out all existing nodes
            ClearView();
            // When the step has no node, this returns after clearing the view, without a layout or
            // a repaint.
            NodeLayout node = AllNodes.Find(step);
            if (node == null)
            {
                return;
            }

            node.IsActive = true;
            List<NodeLayout> nodes = new List<NodeLayout>() { node };

            // Iterate backwards through the steps
            NodeLayout walkNode = node;
            // The walk goes back through PriorStep and includes the first detection test it meets.
            // When the starting node is a procedure node, the condition stays true and the walk
            // runs all the way to the root.
            while (walkNode != null && (walkNode.CurrentStep.IsDetectionTest == false || node.IsDiagnosticProcedureNode))
            {
                walkNode = walkNode.PriorStep;

                if (walkNode == null)
                {
                    break;
                }

                walkNode.IsActive = true;
                nodes.Add(walkNode);
            }

            int i;
            // The walk collected nodes from the leaf back to the root, so they are added in
            // reverse to make CurrentNodes start at the root.
            for (i = nodes.Count - 1; i >= 0; i--)
            {
                CurrentNodes.Add(nodes[i]);
            }

            LayoutCurrentNodeList();

            // Selecting the leaf marks the path back to the root through SetPriorNodeState.
            CurrentNode = node;
            InvalidateVisual();
        }

        /// <summary>
        /// Add the Nodes in the sequence starting with the specified nodes.
        /// </summary>
        public void AddNodesFromNode(List<EVRALIX.Project.Diagnostics.AbstractStep> steps)
        {
            // First clear out all the other nodes
            ClearView();
            // Each step's subtree is appended in turn, so CurrentNodes holds every sequence one
            // after another.
            foreach (EVRALIX.Project.Diagnostics.AbstractStep step in steps)
            {
                NodeLayout firstNode = AllNodes.Find(step);
                if (firstNode == null)
                {
                    // A step without a node ends the method before layout, selection and repaint,
                    // and keeps the nodes already added from earlier steps.
                    return;
                }
                
                firstNode.IsActive = true;
                CurrentNodes.Add(firstNode);
                    
                if (firstNode.NextFailStep != null)
                {
                    AddNodesFromNodeRecursive(firstNode.NextFailStep);
                }
                // Unlike the single-step overload, this condition does not check for a procedure
                // node.
                if (!firstNode.CurrentStep.IsDetectionTest || (firstNode.NextPassStep != null && firstNode.NextPassStep.CurrentStep == firstNode.CurrentStep))
                {
                    if (firstNode.NextPassStep != null)
                    {
                        AddNodesFromNodeRecursive(firstNode.NextPassStep);
                    }
                }
            }

            // Size the graph control based on the volume of node data and paint each page of the graph
            LayoutCurrentNodeList();
            SelectFirstNode();

            InvalidateVisual();
        }

        /// <summary>
        /// Add nodes recursively starting with the specified node.
        /// </summary>
        private void AddNodesFromNodeRecursive(NodeLayout node)
        {
            // AddNode creates a fresh node on every call, so each node has a single prior node and
            // this recursion moves through a tree.
            node.IsActive = true;
            CurrentNodes.Add(node);
            if (node.NextFailStep != null)
            {
                AddNodesFromNodeRecursive(node.NextFailStep);
            }
            // Applies the same rule for following pass links as the single-step AddNodesFromNode.
            if (!node.CurrentStep.IsDetectionTest || node.IsDiagnosticProcedureNode || (node.NextPassStep != null && node.NextPassStep.CurrentStep == node.CurrentStep))
            {
                if (node.NextPassStep != null)
                {
                    AddNodesFromNodeRecursive(node.NextPassStep);
                }
            }
        }

        /// <summary>
        /// Add a Node for displaying in the DiagnosticFlowControl
        /// </summary>
        private NodeLayout AddNode(EVRALIX.Project.Diagnostics.DiagnosticProcedure diagnosticProcedure,
                                   EVRALIX.Project.Diagnostics.AbstractStep step,
                                   int nodeColumn,
                                   int failOutcome,
                                   NodeLayout priorStep,
                                   bool isPassStep)
        {
            MaintenanceProcedure maintProc = null;
            EVRALIX.Project.Tests.Test test = null;
            // A null step produces no node, and callers then store null in their link.
            if (step == null)
            {
                return null;
            }

            StepExecution exec = step.Execution;
            // Each node gets a callback that repaints the whole control.
            Action<SKRectI> InvalidateAction = _ => { InvalidateVisual(); };
            // Looks up the maintenance procedure or the test that the node will display. Both stay
            // null when there is no design or when the execution is of another type.
            if (Design != null)
            {
                if (exec.ExecutionType == ExecutionType.MaintenanceProcedure)
                {
                    maintProc = Design.FindMaintenanceProcedureByID(exec.ID);
                    test = null;
                }
                else if (exec.ExecutionType == ExecutionType.DiagnosticStep || exec.ExecutionType == ExecutionType.DiagnosticProcedure)
                {
                    maintProc = null;
                    test = Design.Tests.FindTestByStepExecution(exec);
                }
            }

            // A procedure step is expanded into the detection steps of the referenced procedure,
            // and each one gets its own node.
            if (step.Execution.ExecutionType == ExecutionType.DiagnosticProcedure)
            {
                DiagnosticProcedure dProc = ((DiagnosticProcedureExecution)exec).Procedure;
                if (dProc != null)
                {
                    NodeLayout nextNode = priorStep;
                    NodeLayout firstNode = null;
                    int seqNum = 1;
                    // Only detection steps whose execution is a DiagnosticStep become nodes. The
                    // first is attached to the caller's prior node, and each later one is added
                    // below the previous node through NextPassStep in that node's column.
                    foreach (DiagnosticStep dStep in dProc.DetectionSteps)
                    {
                        if (dStep.Execution.ExecutionType == ExecutionType.DiagnosticStep)
                        {
                            TestExecution tExec = (TestExecution)dStep.Execution;
                            EVRALIX.Project.Diagnostics.DiagnosticStep procStep = step.GetDiagnosticStep();
                            NodeLayout node;
                            if (seqNum > 1)
                            {
                                node = new NodeLayout(InvalidateAction, nextNode.NodeColumn, failOutcome, nextNode, dStep, null, tExec.Test, true, procStep);
                                nextNode.NextPassStep = node;
                            }
                            else
                            {
                                firstNode = node = new NodeLayout(InvalidateAction, nodeColumn, failOutcome, priorStep, dStep, null, tExec.Test, isPassStep, procStep);
                            }

                            node.DesignData = Design;
                            seqNum++;
                            AllNodes.AddToAllNodes(node);
                            // Successors of an inner step are resolved within the referenced
                            // procedure, dProc.
                            BuildNextNode(node.CurrentStep, node, dProc);
                            nextNode = node;
                        }
                    }
                    // If the procedure had no test detection steps, nextNode is still the caller's
                    // prior node, so its successors are rebuilt from that node. With no prior node
                    // either, the step gets a plain node below.
                    if (nextNode != null)
                    {
                        // The outer step's own successors hang off the last inner node and are
                        // resolved in the caller's procedure. The caller gets back the first inner
                        // node.
                        BuildNextNode(step, nextNode, diagnosticProcedure);
                        return firstNode;
                    }
                }
                else
                {
                    // A procedure execution with no procedure gets a plain node.
                    NodeLayout node = new NodeLayout(InvalidateAction, nodeColumn, failOutcome, priorStep, step, maintProc, test, isPassStep);
                    node.DesignData = Design;
                    AllNodes.AddToAllNodes(node);
                    node.IsActive = false;
                    BuildNextNode(node.CurrentStep, node, diagnosticProcedure);
                    return node;
                }
            }

            {
                // Plain node for every other step. It starts inactive and has its successors built
                // before it is returned.
                NodeLayout node = new NodeLayout(InvalidateAction, nodeColumn, failOutcome, priorStep, step, maintProc, test, isPassStep);
                node.DesignData = Design;
                AllNodes.AddToAllNodes(node);
                node.IsActive = false;
                BuildNextNode(node.CurrentStep, node, diagnosticProcedure);
                return node;
            }
        }

        /// <summary>
        /// Build the next node.
        /// </summary>
        private void BuildNextNode(EVRALIX.Project.Diagnostics.AbstractStep step,
                                    NodeLayout node,
                                    EVRALIX.Project.Diagnostics.DiagnosticProcedure procedure)
        {
            // Successors are found only among the steps of the procedure passed in. A successor ID
            // that is not there gets no node.
            StepExecution exec = step.Execution;
            EVRALIX.Project.Diagnostics.AbstractStep nextStep;
            switch (exec.ExecutionType)
            {
                case ExecutionType.DiagnosticStep:
                {
                    // A test with an empty FailSteps list gets neither a fail successor nor a pass
                    // successor.
                    TestExecution tExec = (TestExecution)exec;
                    // FailOutcome is 1-based, so outcome 1 reads FailSteps[0]; an outcome above
                    // FailSteps.Count reads as no fail outcome.
                    NextTestStep fail = node.FailOutcome <= tExec.FailSteps.Count ? tExec.FailSteps[node.FailOutcome - 1] : null;
                    if (fail == null)
                    {
                        break;
                    }
                    nextStep = ((ITroubleshootingProcedure)procedure).DiagnosticSteps.Find(fail.DiagnosticStep_ID);
                    if (nextStep != null)
                    {
                        // The fail successor goes one column to the right and starts at its own
                        // first outcome.
                        node.NextFailStep = AddNode(procedure, nextStep, node.NodeColumn + 1, 1, node, false);
                    }
                    // While outcomes remain, the pass link points to a new node for the same step
                    // with the next outcome in the same column. With 3 fail steps this stacks
                    // outcome nodes 1, 2 and 3 vertically, and only node 3 goes on to PassStep.
                    if (node.FailOutcome < tExec.FailSteps.Count)
                    {
                        nextStep = node.CurrentStep;
                        if (nextStep != null)
                        {
                            node.NextPassStep = AddNode(procedure, nextStep, node.NodeColumn, node.FailOutcome + 1, node, true);
                        }
                    }
                    else if (!(step.IsDetectionTest && node.IsDiagnosticProcedureNode))
                    {
                        // After the last outcome, the pass successor comes from PassStep. This is
                        // skipped for a detection test that belongs to a procedure node.
                        nextStep = ((ITroubleshootingProcedure)procedure).DiagnosticSteps.Find(tExec.PassStep.DiagnosticStep_ID);
                        if (nextStep != null)
                        {
                            node.NextPassStep = AddNode(procedure, nextStep, node.NodeColumn, 1, node, true);
                        }
                    }
                    break;
                }
                case ExecutionType.DiagnosticProcedure:
                {
                    DiagnosticProcedureExecution dExec = (DiagnosticProcedureExecution)exec;

                    // The first entry that passes IsPassTest and can be found in the procedure
                    // becomes the pass successor. Entries that cannot be found are skipped.
                    foreach (EVRALIX.Project.Diagnostics.NextTestStep pass in dExec.NextSteps)
                    {
                        if (pass.IsPassTest())
                        {
                            nextStep = ((ITroubleshootingProcedure)procedure).DiagnosticSteps.Find(pass.DiagnosticStep_ID);
                            if (nextStep != null)
                            {
                                node.NextPassStep = AddNode(procedure, nextStep, node.NodeColumn, 1, node, true);
                                break;
                            }
                        }
                    }
                    break;
                }
                // Maintenance procedures and End steps are leaves, and so is any other execution
                // type.
                case ExecutionType.MaintenanceProcedure:
                case ExecutionType.End:
                {
                    break;
                }
            }
        }
        #endregion

        #region Node Layout

        /// <summary>
        /// Creates and lays out the tree of Nodes for the current node
        /// </summary>
        internal void CreateAndDrawChildTree(EVRALIX.Project.Diagnostics.AbstractStep step)
        {
            // A found node has only its subtree activated, with columns renumbered from 1. When no
            // node is found, every node is activated instead.
            NodeLayout node = AllNodes.Find(step);
            if (node != null)
            {
                AllNodes.SetNodeIsActive(false);
                AddChildren(node, 1);
            }
            else
            {
                AllNodes.SetNodeIsActive(true);
            }
            // CurrentNodes is rebuilt in AllNodes order rather than walk order. The current
            // selection is kept.
            FillCurrentNodesFromActive();
            LayoutCurrentNodeList();
            InvalidateVisual();
        }

        /// <summary>
        /// Recursively adds children of the specified node.
        /// </summary>
        private void AddChildren(NodeLayout layout, int nodeColumn)
        {
            // Fail children move one column to the right and pass children keep the column.
            // NodeColumn is overwritten here and stays changed for later layouts.
            if (layout == null) { return; }

            layout.IsActive = true;
            layout.NodeColumn = nodeColumn;
            if (layout.NextFailStep != null)
            {
                layout.NextFailStep.IsActive = true;
                AddChildren(layout.NextFailStep, nodeColumn + 1);
            }
            // The pass link is not followed into a detection test unless that test is a procedure
            // node.
            if (layout.NextPassStep != null && (!layout.NextPassStep.CurrentStep.IsDetectionTest || layout.NextPassStep.IsDiagnosticProcedureNode))
            {
                layout.NextPassStep.IsActive = true;
                AddChildren(layout.NextPassStep, nodeColumn);
            }
        }

        /// <summary>
        /// Fills the CurrentNodes list from the Allnodes list.
        /// </summary>
        public void FillCurrentNodesFromActive()
        {
            // Copies the active nodes in the order they have in AllNodes.
            CurrentNodes.Clear();
            int count = AllNodes.Count;
            for (int i = 0; i < count; i++)
            {
                if (AllNodes[i].IsActive)
                {
                    CurrentNodes.Add(AllNodes[i]);
                }
            }
        }

        /// <summary>
        /// Lays out the nodes so that they are displayed in an understandable sequence.
        /// </summary>
        public void LayoutCurrentNodeList()
        {
            try
            {
                // Column heights are rebuilt from scratch on every layout.
                MaxColumnHeight.Clear();

                if (CurrentNodes.Count > 0)
                {
                    int nodeCount = CurrentNodes.Count;
                    List<NodeLayout> startNodes = new List<NodeLayout>();
                    for (int i = 0; i < nodeCount; i++)
                    {
                        NodeLayout node = CurrentNodes[i];
                        // Each node's width comes from the settings, and its height is replaced
                        // only when the calculated height is positive.
                        node.IsLayedOut = false;
                        node.Width = PaintSettings.NodeWidth;

                        int calcHeight = PaintSettings.CalculateHeightFromSettings(Design, node);
                        if (calcHeight > 0)
                        {
                            node.Height = calcHeight;
                        }

                        // Each step's TopLeft and BottomRight are reset to int.MaxValue and 0
                        // before layout.
                        node.CurrentStep.TopLeft = new SKPointI(int.MaxValue, int.MaxValue);
                        node.CurrentStep.BottomRight = new SKPointI(0, 0);

                        // Detection tests that are not procedure nodes are the roots of the
                        // layout. When there are none, the first node becomes the only root.
                        if (node.CurrentStep.IsDetectionTest && !node.IsDiagnosticProcedureNode)
                        {
                            startNodes.Add(node);
                        }
                    }

                    ColumnWidth = PaintSettings.NodeWidth;

                    if (startNodes.Count > 0)
                    {
                        foreach (NodeLayout node in startNodes)
                        {
                            LayoutNode(node);
                        }
                    }
                    else
                    {
                        LayoutNode(CurrentNodes[0]);
                    }

                    // When nothing is selected, the first node is selected. Its state is then
                    // overwritten according to its execution type, replacing the state the
                    // CurrentNode setter gave it.
                    if (currentNode == null)
                    {
                        CurrentNode = CurrentNodes[0];
                        switch (CurrentNode.CurrentStep.Execution.ExecutionType)
                        {
                            case ExecutionType.DiagnosticStep:
                            case ExecutionType.DiagnosticProcedure:
                                CurrentNode.SeqState = DiagSeqState.StartSelected;
                                break;
                            case ExecutionType.MaintenanceProcedure:
                                if (CurrentNode.IsDiagnosticEndNode)
                                {
                                    CurrentNode.SeqState = DiagSeqState.EndSelected;
                                }
                                else
                                {
                                    CurrentNode.SeqState = DiagSeqState.PassSelected;
                                }
                                break;
                        }
                    }
                }
                // This call sits inside the try, so an exception anywhere in the layout is
                // discarded and the control keeps its previous size.
                SetControlSize();
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Sets the size of this control based on the extents of node layout
        /// </summary>
        private void SetControlSize()
        {
            int colCount = MaxColumnHeight.Count;
            // For 3 columns with a width of 200 and spacing of 25, the width is 20 + 20 + 3 × 225
            // − 25 = 690. With no columns the width is 15.
            int width = treeMarginLeft + treeMarginRight + (colCount * (ColumnWidth + ColumnSpacing) - ColumnSpacing);
            // The height is the deepest column bottom plus the bottom margin, or 0 when there are
            // no columns.
            int height = 0;
            for (int i = 0; i < colCount; i++)
            {
                if (height < (MaxColumnHeight[i] + treeMarginBottom))
                {
                    height = MaxColumnHeight[i] + treeMarginBottom;
                }
            }
            Width = width;
            Height = height;
        }

        /// <summary>
        /// Layout a node in the view
        /// </summary>
        private void LayoutNode(NodeLayout node)
        {
            SKPointI prior;
            bool isFail;
            int inc;
            // A node with no active prior node is placed at the top-left margins and treated like
            // a fail child with no horizontal step.
            if (node.PriorStep != null && node.PriorStep.IsActive)
            {
                prior = node.PriorStep.Location;
                isFail = node.PriorStep.NextFailStep == node;
                inc = ColumnWidth + ColumnSpacing;
            }
            else
            {
                prior = new SKPointI(treeMarginLeft, treeMarginTop);
                isFail = true;
                inc = 0;
            }
            int column = node.NodeColumn;
            int x, y;
            // A fail child sits one column to the right, level with its prior node.
            if (isFail)
            {
                x = prior.X + inc;
                y = prior.Y;
                node.Location = new SKPointI(x, y);
                // A column seen for the first time records this node's bottom. Otherwise the node
                // is pushed below the column's lowest node when it would overlap it: a bottom of
                // 300 with y at 100 gives an offset of 300 + 25 − 100 = 225.
                if (MaxColumnHeight.Count < column)
                {
                    MaxColumnHeight.Add(y + node.Height);
                }
                else
                {
                    int offset = MaxColumnHeight[column - 1] + rowSpacing - y;
                    if (offset > 0)
                    {
                        MoveNodeDown(node, offset, column);
                    }
                }
            }
            else
            {
                // A pass child sits directly below its prior node, 25 pixels under that node's
                // bottom.
                x = prior.X;
                y = prior.Y + node.PriorStep.Height + rowSpacing;
                // Missing columns are filled with the height of the last column, or 0 when there
                // are none, so the index column − 1 is valid.
                while (MaxColumnHeight.Count < column)
                {
                    if (MaxColumnHeight.Count > 0)
                    {
                        MaxColumnHeight.Add(MaxColumnHeight[MaxColumnHeight.Count - 1]);
                    }
                    else
                    {
                        MaxColumnHeight.Add(0);
                    }
                }
                // The column's bottom is overwritten with this node's bottom, even when an earlier
                // entry was lower.
                MaxColumnHeight[column - 1] = y + node.Height;
                node.Location = new SKPointI(x, y);
            }

            node.IsLayedOut = true;
            if (node.NextFailStep != null && node.NextFailStep.IsActive)
            {
                LayoutNode(node.NextFailStep);
            }
            // Children are laid out fail first, then pass. The pass link is not followed into a
            // detection test unless that test is a procedure node.
            if (node.NextPassStep != null && node.NextPassStep.IsActive && (!node.NextPassStep.CurrentStep.IsDetectionTest || node.NextPassStep.IsDiagnosticProcedureNode))
            {
                LayoutNode(node.NextPassStep);
            }
        }

        /// <summary>
        /// Moves node down, and its "prior" node down if on the same column
        /// </summary>
        private void MoveNodeDown(NodeLayout node, int verticalOffset, int column)
        {
            // IsMove is true only while this call runs for the node.
            node.IsMove = true;
            node.Y += verticalOffset;
            MaxColumnHeight[column - 1] = node.Y + node.Height;
            // When the node is its prior node's fail child, the prior node one column to the left
            // moves down by the same amount, so the fail row stays level.
            if (node.PriorStep != null && node.PriorStep.NextFailStep == node)
            {
                MoveNodeDown(node.PriorStep, verticalOffset, column - 1);
            }
            node.IsMove = false;
        }
        #endregion

        #region Node Selection and State

        /// <summary>
        /// Selects the first node in the node list.
        /// </summary>
        public void SelectFirstNode()
        {
            // Does nothing when the list is empty.
            if (CurrentNodes.Count > 0)
            {
                CurrentNode = CurrentNodes[0];
            }
        }

        /// <summary>
        /// Selects the last node in the node list.
        /// </summary>
        public void SelectLastNode()
        {
            if (CurrentNodes.Count > 0)
            {
                CurrentNode = CurrentNodes[CurrentNodes.Count - 1];
            }
        }

        /// <summary>
        /// Clears node state.
        /// </summary>
        public void ClearNodeState()
        {
            // Walks the list from the end and resets selection and path states. Out and
            // StartSelected states become StateNone, the PassSelected and EndSelected states
            // return to their defaults, and any other state is left unchanged.
            int count = CurrentNodes.Count;
            while (--count >= 0)
            {
                switch (CurrentNodes[count].SeqState)
                {
                    case DiagSeqState.StepFailOut:
                    case DiagSeqState.StepPassOut:
                    case DiagSeqState.StartSelected:
                        CurrentNodes[count].SeqState = DiagSeqState.StateNone;
                        break;
                    case DiagSeqState.PassSelected:
                        CurrentNodes[count].SeqState = DiagSeqState.PassDefault;
                        break;
                    case DiagSeqState.EndSelected:
                        CurrentNodes[count].SeqState = DiagSeqState.EndDefault;
                        break;
                }
            }
        }

        /// <summary>
        /// Sets the state of prior nodes.
        /// </summary>
        private void SetPriorNodeState(NodeLayout node)
        {
            NodeLayout previousNode = node;
            NodeLayout priorNode = node.PriorStep;
            while (priorNode != null)
            {
                // For example, with root fail→ A pass→ B, selecting B marks A as StepPassOut and
                // the root as StepFailOut.
                if (priorNode.NextFailStep == previousNode)
                {
                    priorNode.SeqState = DiagSeqState.StepFailOut;
                }
                else
                {
                    priorNode.SeqState = DiagSeqState.StepPassOut;
                }
                previousNode = priorNode;
                priorNode = priorNode.PriorStep;
            }
        }
        #endregion
    }
    #endregion
}
