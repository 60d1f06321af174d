/*
 * Builds a two-step diagnostic in memory, shows it in a DiagnosticTreeControl inside an 800 by 500
 * headless window, and checks the control's laid-out nodes, its rendered pixels and its keyboard
 * navigation. SmallDiagnostic gives each test a fresh design, and Show assigns it only after the
 * window is visible. Pixel counts come from FrameProbe over fixed rectangles that match the node
 * layout. The last test checks that a design with no strategy gets a placeholder name and draws
 * nothing.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Headless;
using Avalonia.Headless.XUnit;
using Avalonia.Input;
using EVRALIX.Controls.DiagnosticFlow;
using EVRALIX.Project;
using EVRALIX.Project.Diagnostics;
using EVRALIX.Project.Tests;
using Xunit;

namespace DesignViewer.Tests.Controls;

public class DiagnosticTreeControlTests
{
    /// <summary>
    /// Two tests: the detection step (step 0) fails to step 1. Each test step has one fail outcome;
    /// step 1's points at no step.
    /// </summary>
    private static ProjectData SmallDiagnostic()
    {
        ProjectData design = new ProjectData();
        Test power = new Test(true) { ID = 1, Name = "Power check" };
        Test fuse = new Test(true) { ID = 2, Name = "Fuse check" };
        design.Tests.Add(power);
        design.Tests.Add(fuse);

        DiagnosticStep step0 = DiagnosticStep.CreateTestStep(0, "Step 1", power);
        DiagnosticStep step1 = DiagnosticStep.CreateTestStep(1, "Step 2", fuse);
        // Step 0 is flagged as a detection test and is also listed in DetectionSteps below, which
        // is the step the tree starts from.
        step0.IsDetectionTest = true;
        ((TestExecution)step0.Execution).FailSteps.Add(new NextTestStep { DiagnosticStep_ID = 1, StepType = NextStepType.TestFailed });
        ((TestExecution)step1.Execution).FailSteps.Add(new NextTestStep { DiagnosticStep_ID = 99, StepType = NextStepType.TestFailed });

        DiagnosticProcedure procedure = new DiagnosticProcedure();
        procedure.DiagnosticSteps.Add(step0);
        procedure.DiagnosticSteps.Add(step1);
        procedure.DetectionSteps.Add(step0);

        DiagnosticStrategy strategy = new DiagnosticStrategy();
        strategy.DiagnosticProcedures.Add(procedure);
        // The procedure is added both to DiagnosticProcedures and to PrimaryProcedures of the
        // strategy.
        strategy.PrimaryProcedures.Add(procedure);
        design.DiagnosticStrategies.Add(strategy);
        return design;
    }

    private static (Window, DiagnosticTreeControl) Show(ProjectData design)
    {
        DiagnosticTreeControl control = new DiagnosticTreeControl();
        Window window = new Window { Width = 800, Height = 500, Content = control };
        window.Show();
        control.Design = design;
        return (window, control);
    }

    [AvaloniaFact]
    public void Draws_the_detection_test_and_its_fail_step_side_by_side()
    {
        (Window window, DiagnosticTreeControl control) = Show(SmallDiagnostic());

        var frame = window.CaptureRenderedFrame()!;

        // Two nodes are expected: the detection step and the step its fail link names; step 1's
        // link to ID 99 adds none.
        Assert.Equal(2, control.CurrentNodes.Count);
        // Margin 20, node width 250, column spacing 25: column 1 spans x 20–270, column 2 x 295–545.
        Assert.True(FrameProbe.CountNonWhite(frame, new PixelRect(20, 20, 250, 100)) > 500);
        Assert.True(FrameProbe.CountNonWhite(frame, new PixelRect(295, 20, 250, 100)) > 500);
        // The area from x 600 lies past column 2's right edge at 545, so zero non-white pixels
        // there means no third column was drawn.
        Assert.Equal(0, FrameProbe.CountNonWhite(frame, new PixelRect(600, 20, 150, 400)));
    }

    [AvaloniaFact]
    public void Right_arrow_follows_the_fail_link_and_reports_the_selection()
    {
        (Window window, DiagnosticTreeControl control) = Show(SmallDiagnostic());
        NodeLayout? reported = null;
        control.NodeSelected += (_, e) => reported = e.SelectedNode;
        // Avalonia sends key input to the focused element, so the control must hold focus for the
        // Right key to reach it.
        control.Focus();

        window.KeyPress(Key.Right, RawInputModifiers.None, PhysicalKey.ArrowRight, null);

        // Following the fail link moves the current node from step 0's node to the second node,
        // and NodeSelected reports that same object.
        Assert.Same(control.CurrentNodes[1], control.CurrentNode);
        Assert.Same(control.CurrentNodes[1], reported);
    }

    [AvaloniaFact]
    public void A_fail_step_whose_test_has_no_fail_steps_is_still_drawn()
    {
        ProjectData design = SmallDiagnostic();
        // Index 1 is step 1 because the steps were added in order.
        DiagnosticStep step1 = (DiagnosticStep)design.FirstProcedure!.DiagnosticSteps[1];
        ((TestExecution)step1.Execution).FailSteps.Clear();

        (Window window, DiagnosticTreeControl control) = Show(design);

        Assert.Equal(2, control.CurrentNodes.Count);
        // The second node still refers to step 1 itself, even though step 1 now has no fail steps.
        Assert.Same(step1, control.CurrentNodes[1].CurrentStep);
    }

    [AvaloniaFact]
    public void A_design_without_a_strategy_gets_a_placeholder_and_paints_blank()
    {
        ProjectData design = new ProjectData();
        (Window window, DiagnosticTreeControl control) = Show(design);

        var frame = window.CaptureRenderedFrame()!;

        // FirstStrategy on a design with no strategies gives an object named "<Unknown Strategy>",
        // as asserted here.
        Assert.Equal("<Unknown Strategy>", design.FirstStrategy.Name);
        Assert.Empty(control.CurrentNodes);
        // The 780 by 480 area covers nearly the whole window, so the blank check spans everything
        // the control could draw.
        Assert.Equal(0, FrameProbe.CountNonWhite(frame, new PixelRect(0, 0, 780, 480)));
    }
}
