/*
 * Holds the on-screen rectangle, pass/fail links and display state for one node of a diagnostic
 * flow tree drawn with SkiaSharp. Every geometry setter rewrites bounds and then calls
 * AdjustBounds, which widens the box stored on the shared CurrentStep so it encloses this node;
 * nodes carrying the same step therefore grow one common box. A constructor links the prior node's
 * pass or fail pointer, then Initialize sets default sizes and derives SeqType from the step's
 * execution type. SeqType and SeqState are kept consistent with each other, resize the node and
 * ask TreeControl to redraw. Paint and CalculateSizeFromSettings hand the node to the painter
 * items held in the paint settings, which draw it or report per-item heights.
 */
using EVRALIX.Project.Diagnostics;
using EVRALIX.Project.Maintenance;
using EVRALIX.Project.Tests;
using System;
using SkiaSharp;



namespace EVRALIX.Controls.DiagnosticFlow
{
    public class NodeLayout
    {
        /// <summary>
        /// Number of description lines, not pixels; the LineHeight setter converts it into Height.
        /// </summary>
        private int lineHeight;
        /// <summary>
        /// seqType and seqState are kept as a matching pair by the SeqType and SeqState setters,
        /// which assign each other's field directly so neither setter calls back into the other.
        /// </summary>
        private DiagSeqType seqType;
        private DiagSeqState seqState;

        private SKRectI bounds;
        /// <summary>
        /// Nodes in each column will move together when a user drags one of them.
        /// </summary>
        public int NodeColumn { get; set; }

        /// <summary>
        /// Setting Bounds stores the rectangle as given, then grows the step's enclosing box to
        /// cover it.
        /// </summary>
        public SKRectI Bounds
        {
            get => bounds;
            set
            {
                bounds = value;
                AdjustBounds();
            }
        }

        /// <summary>
        /// Moving keeps width and height. For example, a 204x45 node moved to (60,40) becomes
        /// (60,40)-(264,85).
        /// </summary>
        public SKPointI Location
        {
            get => new SKPointI(bounds.Left, bounds.Top);
            set
            {
                bounds = new SKRectI(value.X, value.Y, value.X + bounds.Width, value.Y + bounds.Height);
                AdjustBounds();
            }
        }

        /// <summary>
        /// Changing X shifts the rectangle horizontally and keeps its width.
        /// </summary>
        public int X
        {
            get => bounds.Left;
            set
            {
                bounds = new SKRectI(value, bounds.Top, value + bounds.Width, bounds.Bottom);
                AdjustBounds();
            }
        }
        /// <summary>
        /// Changing Y shifts the rectangle vertically and keeps its height.
        /// </summary>
        public int Y
        {
            get => bounds.Top;
            set
            {
                bounds = new SKRectI(bounds.Left, value, bounds.Right, value + bounds.Height);
                AdjustBounds();
            }
        }
        /// <summary>
        /// Resizing keeps the top-left corner fixed, so the third constructor's x,y position
        /// survives Initialize's default size.
        /// </summary>
        public SKSizeI Size
        {
            get => new SKSizeI(bounds.Width, bounds.Height);
            set
            {
                bounds = new SKRectI(bounds.Left, bounds.Top, bounds.Left + value.Width, bounds.Top + value.Height);
                AdjustBounds();
            }
        }
        /// <summary>
        /// Width and Height each keep the other dimension and the top-left corner.
        /// </summary>
        public int Width
        {
            get => bounds.Width;
            set
            {
                bounds = new SKRectI(bounds.Left, bounds.Top, bounds.Left + value, bounds.Top + bounds.Height);
                AdjustBounds();
            }
        }
        public int Height
        {
            get => bounds.Height;
            set
            {
                bounds = new SKRectI(bounds.Left, bounds.Top, bounds.Left + bounds.Width, bounds.Top + value);
                AdjustBounds();
            }
        }

        public int DiagnosticStep_ID { get; set; }
        public int Test_ID { get; private set; }
        public NodeLayout PriorStep { get; set; }   // The Step that came before this one

        /// <summary>
        /// The CurrentStep holds the DiagnosticPlanStep and TestExecution data for this node
        /// </summary>
        public AbstractStep CurrentStep { get; private set; }

        /// <summary>
        /// The DiagnosticProcedureStep holds the DiagnosticPlanStep and DiagnosticProcedureExecution data for this node
        /// only access this if IsDiagnosticProcedureNode is true.
        /// </summary>
        public AbstractStep DiagnosticProcedureStep { get; private set; }
        public bool IsDiagnosticProcedureNode { get; private set; }


        public Test Test { get; private set; }
        public int Left { get => bounds.Left; }
        public int Right { get => bounds.Right; }
        /// <summary>
        /// Right edge the node would have at the default test width, whatever its current width.
        /// With Left 100 and DefaultNotFGWidth 200 this gives 300.
        /// </summary>
        public int ExtremeRight { get => bounds.Left + DefaultNotFGWidth; }
        public int Top { get => bounds.Top; }
        public int Bottom { get => bounds.Bottom; }
        public NodeLayout NextPassStep { get; set; } // The Step to execute if the test succeeded
        public NodeLayout NextFailStep { get; set; } // The Step to execute if the test failed

        private bool isActive;
        /// <summary>
        /// Activation spreads forward along NextPassStep while the next node carries the same step
        /// and its Test is not a detection test. This makes consecutive nodes of one multi-outcome
        /// step switch on or off together.
        /// </summary>
        public bool IsActive
        {
            get => isActive;

            set
            {
                isActive = value;
                var node = this;
                // The walk stops at a node with no step or no pass link, at a node whose next pass
                // node carries a different step, or when the next node's Test is a detection test.
                while (   node.CurrentStep != null && node.NextPassStep != null
                       && node.NextPassStep.CurrentStep == node.CurrentStep
                       && node.NextPassStep.Test?.IsDetectionTest != true)
                {
                    node = node.NextPassStep;
                    node.IsActive = value;
                }
            }
        }

        private bool _hasOutcome;
        /// <summary>
        /// Reflects only the most recent CalculateSizeFromSettings call, which resets it before
        /// measuring.
        /// </summary>
        public bool HasOutcome => _hasOutcome;
        public bool IsMove { get; set; }
        public bool IsLayedOut { get; set; }
        public bool IsSuspectSet { get; set; }

        public DiagnosticTreeControl TreeControl { get; set; }
        public SKPointI FullStepControlLocation { get; set; }    // this is the location of the UserControl that contains all TestItems not just outcomes

        /// <summary>
        /// These three classify the node by its step's execution type and are false when there is
        /// no step.
        /// </summary>
        public bool IsMaintenanceNode => CurrentStep != null && CurrentStep.Execution.ExecutionType == ExecutionType.MaintenanceProcedure;
        public bool IsTestNode => CurrentStep != null && CurrentStep.Execution.ExecutionType == ExecutionType.Test;
        public bool IsDiagProcNode => CurrentStep != null && CurrentStep.Execution.ExecutionType == ExecutionType.DiagnosticProcedure;
        /// <summary>
        /// True for a maintenance-procedure node that either has no prior node or is the pass
        /// branch of a prior detection test. A maintenance node reached through a fail branch is
        /// not an end node.
        /// </summary>
        public bool IsDiagnosticEndNode
        {
            get
            {
                if (CurrentStep == null) return false;
                if (CurrentStep.Execution == null) return false;
                if (CurrentStep.Execution.ExecutionType != ExecutionType.MaintenanceProcedure) return false;
                if (PriorStep == null) return true;
                if (PriorStep.CurrentStep.IsDetectionTest == true)
                {
                    if (PriorStep.NextPassStep == this) return true;

                }
                return false;
            }
        }

        /// <summary>
        /// False only for a node of a test or procedure with at least two fail or detection steps
        /// whose prior node carries the same step. Example: a test with three fail steps laid out
        /// as A→B→C, all sharing one step, where A's prior is another step. A is first, while B and
        /// C are not.
        /// </summary>
        public bool IsFirstOutcome
        {
            get
            {
                if (CurrentStep == null || CurrentStep.Execution == null) return true;
                // Non-test, non-procedure nodes such as maintenance or fault-group nodes always
                // count as first.
                if (CurrentStep.Execution.ExecutionType != ExecutionType.Test && CurrentStep.Execution.ExecutionType != ExecutionType.DiagnosticProcedure)
                {
                    return true; // make the fault group the first outcome
                }
                // If the execution is neither of these two classes, the count checks are skipped
                // and only the prior-node test decides.
                if (CurrentStep.Execution is TestExecution exec)
                {
                    if (exec.FailSteps.Count < 2) return true;
                }
                else if (CurrentStep.Execution is DiagnosticProcedureExecution diagProc)
                {
                    if (diagProc.Procedure != null)
                    {
                        if (diagProc.Procedure.DetectionSteps.Count < 2) return true;
                    }
                }
                if (PriorStep == null) return true;
                if (PriorStep.CurrentStep != CurrentStep) return true;
                return false;
            }
        }

        /// <summary>
        /// True when the step's execution is a TestExecution with more than one fail step, or a
        /// procedure execution with more than one detection step. Any other case, including a
        /// procedure with no Procedure, gives false.
        /// </summary>
        public bool IsMultiOutcomeTest
        {
            get
            {
                if (CurrentStep == null || CurrentStep.Execution == null) return false;
                if (CurrentStep.Execution.ExecutionType != ExecutionType.Test && CurrentStep.Execution.ExecutionType != ExecutionType.DiagnosticProcedure)
                {
                    return false;
                }
                if (CurrentStep.Execution is TestExecution exec)
                {
                    if (exec.FailSteps.Count > 1) return true;
                }
                else if (CurrentStep.Execution is DiagnosticProcedureExecution diagProc)
                {
                    if (diagProc.Procedure != null)
                    {
                        if (diagProc.Procedure.DetectionSteps.Count > 1) return true;
                    }
                }
                return false;
            }
        }

        public bool IsPriorLeft { get; set; }
        public bool IsPriorUp { get; set; }
        public int FailOutcome { get; set; }
        public MaintenanceProcedure MaintenanceProcedure { get; set; }
        public int DefaultFGWidth { get; set; }
        public int DefaultNotFGWidth { get; set; }
        public int DefaultTestLines { get; set; }
        public int DefaultFaultGroupLines { get; set; }

        /// <summary>
        /// Fonts are shared by every node. Replacing DescriptionFont changes only heights computed
        /// by later LineHeight changes.
        /// </summary>
        static NodeLayout()
        {
            HeaderFont = new SKFont(SKTypeface.FromFamilyName("Tahoma", SKFontStyle.Bold), 11f, 1f, 0f);
            DescriptionFont = new SKFont(SKTypeface.FromFamilyName("Tahoma", SKFontStyle.Normal), 11f, 1f, 0f);
        }

        public static SKFont HeaderFont { get; set; }
        public static SKFont DescriptionFont { get; set; }

        /// <summary>
        /// Height is recomputed only when the line count actually changes, as 15 plus lines times
        /// the description font size. For example, 1 line at 11pt gives 26 and 2 lines give 37.
        /// </summary>
        public int LineHeight
        {
            get => lineHeight;
            set
            {
                if (lineHeight != value)
                {
                    lineHeight = value;
                    Height = Convert.ToInt32(15.0F + lineHeight * DescriptionFont.Size);
                }
            }
        }

        /// <summary>
        /// When the type changes, the state is reset to that type's static state unless it already
        /// belongs to that type, and the size is reset to that type's defaults. For example, going
        /// from Test with TestPass to FaultGroup gives FaultGroupStatic, DefaultFaultGroupLines and
        /// width 150.
        /// </summary>
        public DiagSeqType SeqType
        {
            get => seqType;
            set
            {
                if (seqType != value)
                {
                    seqType = value;
                    switch (value)
                    {
                        case DiagSeqType.Test:
                            if (seqState != DiagSeqState.TestStatic &&
                                seqState != DiagSeqState.TestPass &&
                                seqState != DiagSeqState.TestFail &&
                                seqState != DiagSeqState.TestInProgress)
                            {
                                seqState = DiagSeqState.TestStatic;
                                LineHeight = DefaultTestLines;
                                Width = DefaultNotFGWidth;
                            }
                            break;
                        case DiagSeqType.FaultGroup:
                            if (seqState != DiagSeqState.FaultGroupSelected && seqState != DiagSeqState.FaultGroupStatic)
                            {
                                seqState = DiagSeqState.FaultGroupStatic;
                                LineHeight = DefaultFaultGroupLines;
                                Width = DefaultFGWidth;
                            }
                            break;
                        case DiagSeqType.End:
                            if (seqState != DiagSeqState.EndSelected && seqState != DiagSeqState.EndStatic)
                            {
                                seqState = DiagSeqState.EndStatic;
                                LineHeight = DefaultFaultGroupLines;
                                Width = DefaultFGWidth;
                            }
                            break;
                    }
                    // The redraw request runs whenever the type changed, so TreeControl must be
                    // set before SeqType is first assigned. Every constructor sets it ahead of
                    // Initialize.
                    TreeControl.InvalidateVisual();
                }
            }
        }

        /// <summary>
        /// Mirrors the SeqType setter: a state from another type's family switches seqType to match
        /// and applies that type's default line count and width. A state already in the current
        /// family only triggers a redraw.
        /// </summary>
        public DiagSeqState SeqState
        {
            get => seqState;
            set
            {
                if (seqState != value)
                {
                    seqState = value;

                    switch (value)
                    {
                        case DiagSeqState.TestStatic:
                        case DiagSeqState.TestPass:
                        case DiagSeqState.TestFail:
                        case DiagSeqState.TestInProgress:
                            if (seqType != DiagSeqType.Test)
                            {
                                seqType = DiagSeqType.Test;
                                LineHeight = DefaultTestLines;
                                Width = DefaultNotFGWidth;
                            }
                            break;
                        case DiagSeqState.FaultGroupStatic:
                        case DiagSeqState.FaultGroupSelected:
                            if (seqType != DiagSeqType.FaultGroup)
                            {
                                seqType = DiagSeqType.FaultGroup;
                                LineHeight = DefaultFaultGroupLines;
                                Width = DefaultFGWidth;
                            }
                            break;
                        case DiagSeqState.EndStatic:
                        case DiagSeqState.EndSelected:
                            if (seqType != DiagSeqType.End)
                            {
                                seqType = DiagSeqType.End;
                                LineHeight = DefaultFaultGroupLines;
                                Width = DefaultFGWidth;
                            }
                            break;
                    }
                    // Runs for every real state change, even when the type stays the same.
                    TreeControl.InvalidateVisual();
                }
            }
        }
        /// <summary>
        /// Wires the prior node's NextPassStep or NextFailStep to this node, depending on
        /// isPassStep. CurrentStep is assigned before Location because the Location setter calls
        /// AdjustBounds, which reads CurrentStep.
        /// </summary>
        public NodeLayout(DiagnosticTreeControl treeControl, int nodeColumn, int failOutcome, NodeLayout priorStep, AbstractStep currentStep, MaintenanceProcedure maintenance, Test test, bool isPassStep)
        {
            TreeControl = treeControl;
            NodeColumn = nodeColumn;
            FailOutcome = failOutcome;
            PriorStep = priorStep;
            if (PriorStep != null)
            {
                if (isPassStep)
                {
                    PriorStep.NextPassStep = this;
                }
                else
                {
                    PriorStep.NextFailStep = this;
                }
            }
            CurrentStep = currentStep;
            DiagnosticStep_ID = currentStep != null ? currentStep.ID : 0;
            MaintenanceProcedure = maintenance;
            Test = test;
            Test_ID = test != null ? test.ID : 0;
            FullStepControlLocation = new SKPointI(0, 0);
            Location = new SKPointI(0, 0);
            DiagnosticProcedureStep = null;
            IsDiagnosticProcedureNode = false;
            Initialize();
        }
        /// <summary>
        /// Same as the first constructor, but also records a diagnostic-procedure step and sets
        /// IsDiagnosticProcedureNode when it is present.
        /// </summary>
        public NodeLayout(DiagnosticTreeControl treeControl, int nodeColumn, int failOutcome, NodeLayout priorStep, AbstractStep currentStep, MaintenanceProcedure maintenance, Test test, bool isPassStep, AbstractStep diagnosticProcedureStep)
        {
            TreeControl = treeControl;
            NodeColumn = nodeColumn;
            FailOutcome = failOutcome;
            PriorStep = priorStep;
            if (PriorStep != null)
            {
                if (isPassStep)
                {
                    PriorStep.NextPassStep = this;
                }
                else
                {
                    PriorStep.NextFailStep = this;
                }
            }
            CurrentStep = currentStep;
            DiagnosticStep_ID = currentStep != null ? currentStep.ID : 0;
            MaintenanceProcedure = maintenance;
            Test = test;
            Test_ID = test != null ? test.ID : 0;
            FullStepControlLocation = new SKPointI(0, 0);
            Location = new SKPointI(0, 0);
            DiagnosticProcedureStep = diagnosticProcedureStep;
            IsDiagnosticProcedureNode = DiagnosticProcedureStep != null;
            Initialize();
        }
        // This constructor only used in the fault group tree control, it is used for suspect fault groups.
        public NodeLayout(DiagnosticTreeControl treeControl, int nodeColumn, int failOutcome, NodeLayout priorStep, DiagnosticStep currentStep, MaintenanceProcedure maintenance, Test test, int x, int y, string FaultGroupDescription)
        {
            // Unlike the other constructors, this one assigns PriorStep without setting the prior
            // node's pass or fail link, and places the node at x,y instead of the origin.
            TreeControl = treeControl;
            NodeColumn = nodeColumn;
            FailOutcome = failOutcome;
            PriorStep = priorStep;
            CurrentStep = currentStep;
            DiagnosticStep_ID = currentStep != null ? currentStep.ID : 0;
            MaintenanceProcedure = maintenance;
            Test = test;
            Test_ID = test != null ? test.ID : 0;
            FullStepControlLocation = new SKPointI(0, 0);
            Location = new SKPointI(x, y);
            DiagnosticProcedureStep = null;
            IsDiagnosticProcedureNode = false;
            Initialize();
        }
        /// <summary>
        /// Grows the step's TopLeft/BottomRight box so it covers this node; it otherwise only
        /// grows. The exception is IsMove, which forces the box top to this node's top even when
        /// that is lower. Example: step box (50,80)-(100,90) and node (60,40) 204x45 give a box of
        /// (50,40)-(264,90).
        /// </summary>
        private void AdjustBounds()
        {
            var left = Location.X;
            var top = Location.Y;
            if (CurrentStep.TopLeft.X > left) CurrentStep.TopLeft = new SKPointI(left, CurrentStep.TopLeft.Y);
            if (IsMove || CurrentStep.TopLeft.Y > top) CurrentStep.TopLeft = new SKPointI(CurrentStep.TopLeft.X, top);
            int right = left + Width;
            int bottom = top + Height;
            if (CurrentStep.BottomRight.X < right) CurrentStep.BottomRight = new SKPointI(right, CurrentStep.BottomRight.Y);
            if (CurrentStep.BottomRight.Y < bottom) CurrentStep.BottomRight = new SKPointI(CurrentStep.BottomRight.X, bottom);
        }
        /// <summary>
        /// Default widths and line counts are assigned before SeqType, because the SeqType setter
        /// copies them into LineHeight and Width. IsActive is cleared after the links are nulled,
        /// so it does not spread to other nodes.
        /// </summary>
        private void Initialize()
        {
            // AdjustBorderRectangles runs here before SeqType is derived, so it only acts if
            // seqType already holds End.
            Size = new SKSizeI(204, 45);
            AdjustBorderRectangles();
            DefaultFGWidth = 150;
            DefaultFaultGroupLines = 1;
            DefaultNotFGWidth = 200;
            DefaultTestLines = 1;
            NextPassStep = null;
            NextFailStep = null;
            IsActive = false;
            IsLayedOut = false;
            IsSuspectSet = false;
            // Test and procedure nodes get the test look; maintenance nodes get the End look when
            // IsDiagnosticEndNode holds. Anything else, including a node without a step, gets the
            // fault-group look.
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
            AdjustBounds();
        }



        public void SetLocation(int x, int y)
        {
            Location = new SKPointI(x, y);
        }
        private void AdjustBorderRectangles()
        {
            // End nodes use a fixed height of 46.
            if (SeqType == DiagSeqType.End)
            {
                if (Height != 46) Height = 46;
            }
        }


        /// <summary>
        /// Nothing is drawn without a step or settings. Test and procedure nodes share the test
        /// painter, maintenance nodes use the fault-group painter, and End or other types draw
        /// nothing.
        /// </summary>
        public void Paint(SKCanvas canvas, NodeLayoutPaintSettings settings, float xratio, float yratio, float dpiScale = 1)
        {
            if (CurrentStep == null || settings == null) return;
            switch (CurrentStep.Execution.ExecutionType)
            {
                case ExecutionType.Test:
                    PaintTestNode(canvas, settings, xratio, yratio, dpiScale);
                    break;
                case ExecutionType.DiagnosticProcedure:
                    PaintTestNode(canvas, settings, xratio, yratio, dpiScale);
                    break;
                case ExecutionType.MaintenanceProcedure:
                    PaintFaultGroup(canvas, settings, xratio, yratio, dpiScale);
                    break;
                case ExecutionType.End:
                    break;
                default:
                    break;
            }
        }
        public void PaintTestNode(SKCanvas canvas, NodeLayoutPaintSettings settings, float xratio, float yratio, float dpiScale)
        {
            settings.TestSettings.TestItems.Paint(canvas, this, settings, xratio, yratio, dpiScale);
        }
        public void PaintFaultGroup(SKCanvas canvas, NodeLayoutPaintSettings settings, float xratio, float yratio, float dpiScale)
        {
            settings.FaultGroupSettings.FaultGroupItems.Paint(canvas, this, settings, xratio, yratio, dpiScale);
        }
        /// <summary>
        /// Width comes straight from settings. Height is the total of the painter items' reported
        /// heights, and assigning it also grows the step's box.
        /// </summary>
        public void CalculateSizeFromSettings(NodeLayoutPaintSettings settings)
        {
            Width = settings.NodeWidth;
            var height = 0;
            var outcomeHeight = 0;
            _hasOutcome = false;
            // Despite its name, isFirst is true when the prior node carries the same step as this
            // one.
            var isFirst = PriorStep != null && PriorStep.CurrentStep == CurrentStep;
            switch (CurrentStep.Execution.ExecutionType)
            {
                case ExecutionType.Test:
                case ExecutionType.DiagnosticProcedure:

                    if (isFirst)
                    {
                        // outcome lines, if they happen, only appear on the first node for the test step
                        // but the display logic for non-outcomes will act as though the first
                        // node belongs to the non-outcomes unless we calculate the
                        // height for the outcome bits as though they are part
                        // of the first test node of the test.

                        foreach (var item in settings.TestSettings.TestItems)
                        {
                            if (item is TestOutcomeNode || item is TestOutcomeDescription)
                            {
                                outcomeHeight += item.CalculatedHeight(this, settings);
                            }
                        }
                        // Outcome items reporting a combined height of zero leave _hasOutcome
                        // false, so the node falls through to the full item sum below.
                        if (outcomeHeight > 0) _hasOutcome = true;
                    }

                    if (isFirst && _hasOutcome)
                    {
                        // when there is an outcome, the nonoutcome items are suppressed
                        height = outcomeHeight;
                    }
                    else
                    {
                        // Each visible attribute, outcome or description item adds 6 pixels of
                        // spacing, and items reporting zero are skipped. Example: description 30,
                        // attribute 20 and another item 10 give 36+26+10 = 72.
                        foreach (var item in settings.TestSettings.TestItems)
                        {
                            var itemheight = item.CalculatedHeight(this, settings);
                            if (itemheight > 0)
                            {
                                if (item is FaultGroupAttributeNode || item is TestOutcomeNode || item is TestDescriptonNode)
                                {
                                    height += itemheight + 6;
                                }
                                else
                                {
                                    height += itemheight;
                                }
                            }
                        }
                    }
                    break;
                case ExecutionType.MaintenanceProcedure:
                    // Fault-group items are summed with no spacing and no filtering of zero
                    // heights.
                    foreach (var item in settings.FaultGroupSettings.FaultGroupItems)
                    {
                        height += item.CalculatedHeight(this, settings);
                    }
                    break;
                // End nodes end up with height 0.
                case ExecutionType.End:
                    break;
            }
            Height = height;

        }
    }
}
