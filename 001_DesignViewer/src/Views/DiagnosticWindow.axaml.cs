/*
 * Displays a document's diagnostic tree, suspect lists and a flow diagram, and keeps them in step
 * with each other. The constructor builds a DiagnosticPanelViewModel from the shared document and
 * subscribes to flow-node and tree-step selection. The flow control's Design is assigned only once
 * the window has opened, after which the first step node is auto-selected. Selecting a tree node
 * rebuilds or extends the flow. Selecting a flow node refreshes the suspect title, status and test
 * details. Fault-group menu commands walk a strategy's steps to locate a maintenance procedure in
 * both the tree and the flow.
 */
using System;
using System.Collections.Generic;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Interactivity;
using DesignViewer.ViewModels;
using EVRALIX.Controls.DiagnosticFlow;
using EVRALIX.Project;
using EVRALIX.Project.Diagnostics;
using EVRALIX.Project.Maintenance;
using System.Collections.ObjectModel;

namespace DesignViewer.Views;

/// <summary>
/// Diagnostics flow diagram window with suspect verification.
/// </summary>
public partial class DiagnosticWindow : Window
{
    /// <summary>
    /// All three fields stay null when the parameterless constructor is used, so every handler
    /// below checks them before use.
    /// </summary>
    private DiagnosticTreeControl _flowControl = null!;
    private DiagnosticPanelViewModel _vm = null!;
    private DesignDocumentViewModel _document = null!;

    public DiagnosticWindow()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Constructor that accepts a full document view model with currently-fetched design data.
    /// </summary>
    public DiagnosticWindow(DesignDocumentViewModel document) : this()
    {
        _document = document;

        // Create and configure the view model
        _vm = new DiagnosticPanelViewModel();
        _vm.SetDocument(document);
        DataContext = _vm;

        // Wire the diagnostic flow control
        _flowControl = this.FindControl<DiagnosticTreeControl>("DiagnosticFlowControl")!;
        // Handlers and the session are attached only when the control was found and the document
        // already has a design; otherwise the flow stays unwired.
        if (_flowControl != null && document.Design != null)
        {
            _flowControl.NodeSelected += OnFlowNodeSelected;
            _flowControl.Session = document.Session;
        }

        _vm.DiagnosticStepSelected += OnDiagnosticStepSelected;
        Opened += OnWindowOpened;
    }

    /// <summary>
    /// Called after the window has been shown. Data should already be loaded from the
    /// shared document view model (diagnostics are loaded when the document is opened).
    /// </summary>
    private void OnWindowOpened(object? sender, EventArgs e)
    {
        // Unsubscribing first makes this setup run only on the first Opened event.
        Opened -= OnWindowOpened;

        // Wire the diagnostic flow control design
        if (_flowControl != null)
        {
            if (_document?.Design != null)
            {
                _flowControl.Design = _document.Design;
            }
        }

        // Auto-select the first diagnostic step so the flow chart and analysis are populated
        DiagnosticTreeNode? firstStep = FindFirstStepNode(_vm?.TreeRoots);
        // Setting SelectedNode is expected to raise DiagnosticStepSelected, which routes to
        // OnDiagnosticStepSelected and fills the flow for that step.
        if (firstStep != null)
        {
            _vm!.SelectedNode = firstStep;
        }
    }

    /// <summary>
    /// Recursively searches the tree for the first node whose Tag is an AbstractStep.
    /// </summary>
    private static DiagnosticTreeNode? FindFirstStepNode(ObservableCollection<DiagnosticTreeNode>? nodes)
    {
        // Depth-first and pre-order: a node is tested before its children, and earlier siblings'
        // subtrees are searched before later siblings.
        if (nodes == null) return null;

        foreach (DiagnosticTreeNode node in nodes)
        {
            if (node.Tag is AbstractStep)
                return node;

            DiagnosticTreeNode? found = FindFirstStepNode(node.Children);
            if (found != null) return found;
        }

        return null;
    }

    private void OnFlowNodeSelected(object? sender, NodeSelectedArgs e)
    {
        if (_vm == null) return;

        AbstractStep? step = e.SelectedNode.CurrentStep;
        string stepName = step?.Name ?? "Unknown";
        string description = step?.Description ?? string.Empty;

        // For example, name "Check fuse" with description "Blown" gives "Check fuse::Blown". A
        // blank description gives just "Check fuse", and a missing step gives "Unknown".
        _vm.SuspectTitle = string.IsNullOrWhiteSpace(description)
            ? stepName
            : stepName + "::" + description;
        _vm.StatusText = "Step: " + stepName;
        _vm.UpdateSuspects();

        // Show test details in tab 4 if the step is a test execution
        if (step?.Execution is TestExecution testExec)
        {
            _vm.FillTestDetails(testExec);
        }
        else
        {
            _vm.ClearTestDetails();
        }
    }

    private void OnDiagnosticStepSelected(object? sender, EventArgs e)
    {
        // Step nodes add their branch to the flow; procedure nodes rebuild the flow from the procedure.
        if (_flowControl == null || _vm == null) return;

        DiagnosticTreeNode? node = _vm.SelectedNode;
        if (node == null) return;

        if (node.Tag is AbstractStep selectedStep)
        {
            // A step extends the existing flow from its outcome 1 rather than replacing it.
            _flowControl.AddNodesFromNode(new StepOutcomeID(selectedStep, 1));
        }
        else if (node.Tag is ITroubleshootingProcedure tp)
        {
            SetFlowFromProcedure(tp);
        }
    }

    private void SuspectTree_SelectionChanged(object? sender, SelectionChangedEventArgs e)
    {
        if (_vm == null) return;
        var tree = sender as TreeView;
        _vm.SelectedSuspect = tree?.SelectedItem;
    }

    private void Grid_FaultGroupList_SelectionChanged(object? sender, SelectionChangedEventArgs e)
    {
        if (_vm == null || _document?.Design == null) return;

        var grid = sender as Avalonia.Controls.DataGrid;
        if (grid?.SelectedItem is FaultGroupRow row)
        {
            // The row's ID is resolved to the design's maintenance procedure. An unmatched ID or
            // an empty selection leaves SelectedFaultGroup null, which disables
            // FindInDiagnosticFlow.
            _vm.SelectedFaultGroup = _document.Design.FindMaintenanceProcedureByID(row.ID);
        }
        else
        {
            _vm.SelectedFaultGroup = null;
        }
    }

    private void MenuItem_ShowCost_Click(object? sender, RoutedEventArgs e)
    {
        // Each menu click flips the flag, so repeated clicks alternate between on and off.
        if (_vm != null) _vm.ShowCost = !_vm.ShowCost;
    }

    private void MenuItem_ShowTime_Click(object? sender, RoutedEventArgs e)
    {
        if (_vm != null) _vm.ShowTime = !_vm.ShowTime;
    }

    private void MenuItem_ShowProbability_Click(object? sender, RoutedEventArgs e)
    {
        if (_vm != null) _vm.ShowProbability = !_vm.ShowProbability;
    }

    private void MenuItem_FindInDiagnosticFlow_Click(object? sender, RoutedEventArgs e)
    {
        FindInDiagnosticFlow(isolationOnly: false);
    }

    private void MenuItem_ShowIsolationSequence_Click(object? sender, RoutedEventArgs e)
    {
        FindInDiagnosticFlow(isolationOnly: true);
    }

    private void FindInDiagnosticFlow(bool isolationOnly)
    {
        if (_flowControl == null || _vm?.SelectedFaultGroup == null || _document?.Design == null) return;

        MaintenanceProcedure fg = _vm.SelectedFaultGroup;
        // Only the design's first strategy is searched; procedures in other strategies are never
        // matched.
        DiagnosticStrategy? strategy = _document.Design.FirstStrategy;
        if (strategy == null) return;

        foreach (DiagnosticProcedure proc in strategy.DiagnosticProcedures)
        {
            foreach (AbstractStep step in proc.DiagnosticSteps)
            {
                // A step matches when its execution is a maintenance procedure whose ID equals the
                // selected fault group's ID.
                if (step.Execution.ExecutionType != ExecutionType.MaintenanceProcedure) continue;
                if (step.Execution.ID != fg.ID) continue;

                // Found it — work backwards to find the detection step
                AbstractStep? detectionStep = step.PriorStep;
                // The walk stops at the nearest prior detection test, or at the earliest step if
                // none exists. With chain A(detection) → B → C(match), it starts at B, moves to A
                // and stops. With no detection test anywhere, it ends on the chain's first step.
                while (detectionStep != null && !detectionStep.IsDetectionTest)
                {
                    if (detectionStep.PriorStep == null) break;
                    detectionStep = detectionStep.PriorStep;
                }

                // This is only null when the matched step has no prior step; the search then
                // continues with the next step.
                if (detectionStep == null) continue;

                // Expand tree to and select the detection step node
                DiagnosticTreeNode? targetNode = FindTreeNodeForStep(_vm.TreeRoots, detectionStep);
                if (targetNode != null)
                {
                    ExpandToNode(targetNode);
                    _vm.SelectedNode = targetNode;
                }

                // The isolation command adds the isolation sequence ending at the matched step.
                // The other command only moves the flow's current node to that step, and only if
                // the step is already laid out.
                if (isolationOnly)
                {
                    _flowControl!.AddIsolationSequenceFromNode(new StepOutcomeID(step, 1));
                }
                else
                {
                    NodeLayout? nodeLayout = _flowControl!.AllNodes.Find(step);
                    if (nodeLayout != null)
                        _flowControl.CurrentNode = nodeLayout;
                }
                // Only the first matching step is handled.
                return;
            }
        }
    }

    private static DiagnosticTreeNode? FindTreeNodeForStep(ObservableCollection<DiagnosticTreeNode>? nodes, AbstractStep step)
    {
        foreach (DiagnosticTreeNode node in nodes)
        {
            if (node.Tag == step) return node;
            DiagnosticTreeNode? found = FindTreeNodeForStep(node.Children, step);
            if (found != null) return found;
        }
        return null;
    }

    private static void ExpandToNode(DiagnosticTreeNode node)
    {
        node.IsExpanded = true;
    }

    /// <summary>
    /// Nothing happens if the control has no paint settings. The dialog edits them, and closing it
    /// triggers a relayout and repaint.
    /// </summary>
    private async void FlowSettingsButton_Click(object? sender, RoutedEventArgs e)
    {
        if (_flowControl == null || _flowControl.PaintSettings == null) return;

        var flowSettingsWindow = new FlowSettingsWindow(_flowControl.PaintSettings, _flowControl.Design);
        await flowSettingsWindow.ShowDialog(this);

        // Refresh the flow diagram after settings change
        _flowControl.LayoutCurrentNodeList();
        _flowControl.InvalidateCanvas();
    }

    /// <summary>
    /// Populates the diagnostic flow chart from a troubleshooting procedure
    /// instead of a tree root.
    /// </summary>
    private void SetFlowFromProcedure(EVRALIX.Project.Diagnostics.ITroubleshootingProcedure procedure)
    {
        if (_flowControl == null) return;

        if (procedure is DiagnosticProcedure dp)
        {
            // Procedures flagged as independent clear the flow and draw nothing.
            if (dp.IsIndependentProcedures)
            {
                _flowControl.ClearView();
                _flowControl.InvalidateCanvas();
                return;
            }

            // Every detection step seeds the flow, plus the pass successor of the last one. For
            // example, detections D1 and D2 where D2 passes to S give [D1, D2, S].
            var startItems = new List<StepOutcomeID>();

            // All detection steps
            foreach (AbstractStep step in dp.DetectionSteps)
                startItems.Add(new StepOutcomeID(step, 1));

            // Last detection step's NextPassStep
            if (dp.DetectionSteps.Count > 0)
            {
                AbstractStep lastDetection = dp.DetectionSteps[dp.DetectionSteps.Count - 1];
                if (lastDetection.NextPassStep != null)
                    startItems.Add(new StepOutcomeID(lastDetection.NextPassStep, 1));
            }

            if (startItems.Count > 0)
            {
                _flowControl.AddNodesFromNode(startItems);
            }
            else if (dp.FirstStep != null)
            {
                _flowControl.AddNodesFromNode(new StepOutcomeID(dp.FirstStep, 1));
            }
        }
        else if (procedure is IndependentProcedure ip)
        {
            // An independent procedure starts the flow from its first step only, and does nothing
            // if it has none.
            AbstractStep? firstStep = ip.FirstStep;
            if (firstStep != null)
                _flowControl.AddNodesFromNode(new StepOutcomeID(firstStep, 1));
        }
    }
}
