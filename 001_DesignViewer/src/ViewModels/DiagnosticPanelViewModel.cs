/*
 * Feeds a diagnostics panel from the loaded design document. It shows a tree of diagnostic
 * procedures and steps, the suspected failures of the session's current main diagnosis,
 * statistics, test details and one summary row per maintenance procedure. SetDocument must run
 * first: it stores the document, then builds the tree and the fault-group rows. UpdateSuspects is
 * called separately to refresh suspects and statistics from the session. Selection changes fill
 * the detail lists. Changing any Show flag recomputes the fault-group rows.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using EVRALIX.Project;
using EVRALIX.Project.Diagnostics;
using EVRALIX.Project.Maintenance;
using EVRALIX.Project.Tests;
using EVRALIX.Project.Types;
using EVRALIX.Workbench.Session;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace DesignViewer.ViewModels;

public partial class DiagnosticPanelViewModel : ObservableObject
{
    /// <summary>
    /// Raised only when a non-null tree node is selected while a session exists. It carries no
    /// node, so handlers read SelectedNode.
    /// </summary>
    public event EventHandler? DiagnosticStepSelected;

    private DesignDocumentViewModel? _document;
    /// <summary>
    /// Starts true so that it matches the initial SortLabel text. UpdateSuspects and
    /// ToggleSuspectSort both read it.
    /// </summary>
    private bool _sortByProbability = true;

    public ObservableCollection<DiagnosticTreeNode> TreeRoots { get; } = [];
    public ObservableCollection<SuspectNode> SuspectRoots { get; } = [];
    public ObservableCollection<AttributeRow> SuspectAttributes { get; } = [];
    public ObservableCollection<ConnectionNode> SuspectConnections { get; } = [];
    public ObservableCollection<TestParameterRow> TestParameters { get; } = [];
    public ObservableCollection<StatisticRow> Statistics { get; } = [];

    [ObservableProperty]
    private string _statusText = "No design loaded";

    [ObservableProperty]
    private DiagnosticTreeNode? _selectedNode;

    [ObservableProperty]
    private object? _selectedSuspect;

    [ObservableProperty]
    private string _sortLabel = "Sort: Probability";

    [ObservableProperty]
    private string _suspectTitle = string.Empty;

    [ObservableProperty]
    private string _testName = string.Empty;

    [ObservableProperty]
    private string _testDescription = string.Empty;

    [ObservableProperty]
    private bool _hasTestDetails;

    [ObservableProperty]
    private bool _showCost;

    [ObservableProperty]
    private bool _showTime;

    [ObservableProperty]
    private bool _showProbability = true;

    [ObservableProperty]
    private MaintenanceProcedure? _selectedFaultGroup;

    public ObservableCollection<FaultGroupRow> FaultGroups { get; } = [];
    /// <summary>
    /// Names of maintenance attributes other than Cost and Time, in design order. Each
    /// FaultGroupRow gets one extra value per name, in this same order.
    /// </summary>
    public List<string> FaultGroupExtraColumnNames { get; } = [];

    public void SetDocument(DesignDocumentViewModel? document)
    {
        _document = document;
        // The tree is rebuilt before the fault groups; both read only the new document's Design.
        BuildTree();
        SetupFaultGroups();
    }

    public void UpdateSuspects()
    {
        // The suspect and detail lists are cleared before the null checks, so no stale rows
        // survive an early return. Statistics is cleared only once a session and design exist.
        SuspectRoots.Clear();
        SuspectAttributes.Clear();
        SuspectConnections.Clear();

        WorkbenchSession? session = _document?.Session;
        ProjectData? design = _document?.Design;

        if (session is null || design is null)
        {
            return;
        }

        // Statistics are refreshed even when the diagnosis has no suspects.
        UpdateStatistics(session);

        SuspectedFailures? failures = session.CurrentMainDiagnosis?.SuspectedFailures;
        if (failures is null || !failures.HasSuspects)
        {
            return;
        }

        // The tree is built already sorted by the current flag, so a later toggle only re-sorts in
        // place.
        foreach (SuspectNode node in SuspectNode.BuildSuspectTree(session, design, _sortByProbability))
        {
            SuspectRoots.Add(node);
        }
    }

    private void UpdateStatistics(WorkbenchSession session)
    {
        Statistics.Clear();

        DiagnosticProcedureDiagnosis? diagnosis = session.CurrentMainDiagnosis;
        if (diagnosis?.DiagnosticProcedure is null)
        {
            return;
        }

        List<DiagnosticStatistic>? stats = diagnosis.DiagnosticProcedure.Statistics;
        if (stats is null || stats.Count == 0)
        {
            return;
        }

        for (int i = 0; i < stats.Count; i++)
        {
            DiagnosticStatistic stat = stats[i];
            // Rows are numbered from 1 as text. For example, the third statistic gets the label
            // "3".
            Statistics.Add(new StatisticRow((i + 1).ToString(), stat.Label, stat.Value));
        }
    }

    public void FillTestDetails(TestExecution texec)
    {
        Test? test = texec.Test;

        if (test is not null)
        {
            TestName = test.Name;
            TestDescription = test.Description;
        }
        else
        {
            TestName = "N/A";
            TestDescription = string.Empty;
        }

        // Parameter rows are rebuilt on every call, so values from a previously shown test never
        // remain.
        TestParameters.Clear();

        if (test?.Procedure is not null)
        {
            foreach (Parameter param in test.Procedure.Parameters)
            {
                TestParameters.Add(new TestParameterRow(
                    param.Template?.Name ?? string.Empty,
                    param.ToString(),
                    param.Usage.ToDisplayString()));
            }
        }

        // Set even when the execution has no test, so the panel shows "N/A" instead of hiding.
        HasTestDetails = true;
    }

    public void ClearTestDetails()
    {
        TestName = string.Empty;
        TestDescription = string.Empty;
        TestParameters.Clear();
        HasTestDetails = false;
    }

    [RelayCommand]
    private void ToggleSuspectSort()
    {
        _sortByProbability = !_sortByProbability;
        SortLabel = _sortByProbability ? "Sort: Probability" : "Sort: Name";
        // Re-sorts the nodes already in SuspectRoots instead of rebuilding them from the session.
        SuspectNode.SortNodes(SuspectRoots, _sortByProbability);
    }

    partial void OnSelectedNodeChanged(DiagnosticTreeNode? value)
    {
        if (value is null || _document?.Session is null)
        {
            return;
        }

        DiagnosticStepSelected?.Invoke(this, EventArgs.Empty);
    }

    partial void OnSelectedSuspectChanged(object? value)
    {
        SuspectAttributes.Clear();
        SuspectConnections.Clear();

        // Any selection that is not a SuspectNode leaves both detail lists empty.
        if (value is not SuspectNode node)
        {
            return;
        }

        foreach (AttributeRow row in SuspectNode.GetAttributes(node.Tag))
        {
            SuspectAttributes.Add(row);
        }

        SuspectedFailures? failures = _document?.Session?.CurrentMainDiagnosis?.SuspectedFailures;
        // failures and Design may be null here; they are passed on as they are.
        foreach (ConnectionNode con in SuspectNode.GetConnections(failures, _document?.Design, node.Tag))
        {
            SuspectConnections.Add(con);
        }
    }

    partial void OnShowCostChanged(bool value)
    {
        FillFaultGroups();
    }

    partial void OnShowTimeChanged(bool value)
    {
        FillFaultGroups();
    }

    partial void OnShowProbabilityChanged(bool value)
    {
        FillFaultGroups();
    }

    /// <summary>
    /// Decides which columns exist for the current design. Cost and Time are shown only if the
    /// first design item carries an attribute of that name. Extra columns are the design's
    /// maintenance attributes except those two.
    /// </summary>
    public void SetupFaultGroups()
    {
        ProjectData? design = _document?.Design;
        if (design is null || design.Items.Count == 0)
        {
            FaultGroupExtraColumnNames.Clear();
            FaultGroups.Clear();
            return;
        }

        EVRALIX.Project.Design.Item item = design.Items[0];
        EVRALIX.Project.Types.Attr? costAttr = item.Attributes.FindAttibuteByName("Cost");
        // The generated setter calls OnShowCostChanged only when the value actually changes, so
        // FillFaultGroups may already run here with the old column list. The explicit call at the
        // end rebuilds the rows with the new list.
        ShowCost = costAttr is not null;

        EVRALIX.Project.Types.Attr? timeAttr = item.Attributes.FindAttibuteByName("Time");
        ShowTime = timeAttr is not null;

        // Gather extra maintenance attribute column names from design
        FaultGroupExtraColumnNames.Clear();
        foreach (ValueTemplate valueTemplate in design.Attributes)
        {
            if (valueTemplate.Entity.IsMaintenanceAttribute() &&
                !valueTemplate.Name.Equals("Cost") &&
                !valueTemplate.Name.Equals("Time"))
            {
                FaultGroupExtraColumnNames.Add(valueTemplate.Name);
            }
        }

        FillFaultGroups();
    }

    /// <summary>
    /// Builds one row per maintenance procedure. Probability is the sum of each action's
    /// IsolatedFailProb. Cost and time are sums of the Cost and Time attributes of each action's
    /// design item, taken only while that column is shown and otherwise left at 0. For example, two
    /// actions with probabilities 0.1 and 0.25 and item costs 5 and 7 give a row with probability
    /// 0.35 and cost 12.
    /// </summary>
    public void FillFaultGroups()
    {
        FaultGroups.Clear();

        ProjectData? design = _document?.Design;
        if (design is null)
        {
            return;
        }

        List<MaintenanceProcedure> maintenanceProcedures = design.MaintenanceProcedures;
        foreach (MaintenanceProcedure procedure in maintenanceProcedures)
        {
            double cost = 0;
            double time = 0;
            double probability = 0;

            foreach (MaintenanceAction action in procedure.Actions)
            {
                probability += action.IsolatedFailProb;

                EVRALIX.Project.Design.Item? actionItem = design.Items.Find(action.DesignItem);
                // An action whose design item cannot be found still adds its probability, but
                // nothing to cost or time.
                if (actionItem is not null)
                {
                    if (ShowCost)
                    {
                        EVRALIX.Project.Types.Attr? itemCostAttr = actionItem.Attributes.FindAttibuteByName("Cost");
                        if (itemCostAttr is not null)
                        {
                            cost += itemCostAttr.ToDouble();
                        }
                    }

                    if (ShowTime)
                    {
                        EVRALIX.Project.Types.Attr? itemTimeAttr = actionItem.Attributes.FindAttibuteByName("Time");
                        if (itemTimeAttr is not null)
                        {
                            time += itemTimeAttr.ToDouble();
                        }
                    }
                }
            }

            List<FaultGroupAttributeValue> extras = [];

            foreach (string columnName in FaultGroupExtraColumnNames)
            {
                EVRALIX.Project.Types.Attr? procAttr = null;
                foreach (EVRALIX.Project.Types.Attr attr in procedure.Attributes)
                {
                    // The first attribute whose template name matches wins. A procedure without
                    // that attribute gets an empty string, so every row has a value for each
                    // column.
                    if (attr.Template?.Name == columnName)
                    {
                        procAttr = attr;
                        break;
                    }
                }

                extras.Add(new FaultGroupAttributeValue(columnName, procAttr?.Value?.AttrValue?.ToString() ?? string.Empty));
            }

            FaultGroups.Add(new FaultGroupRow(
                procedure.ID,
                procedure.Name,
                procedure.Actions.Count,
                cost,
                time,
                probability,
                extras));
        }
    }

    /// <summary>
    /// Builds the procedure tree from the design's first strategy only. The status text reports why
    /// nothing was built, or the number of primary procedures.
    /// </summary>
    private void BuildTree()
    {
        TreeRoots.Clear();

        if (_document?.Design is null)
        {
            StatusText = "No design loaded";
            return;
        }

        DiagnosticStrategy? firstStrategy = _document.Design.FirstStrategy;
        if (firstStrategy is null)
        {
            StatusText = "No diagnostic strategy";
            return;
        }

        // IsBuilt marks procedures already placed in this tree. It is reset on every procedure so
        // that a rebuild starts fresh. A procedure embedded by one placed earlier is then skipped
        // at top level by FillProcedureList.
        foreach (DiagnosticProcedure procedure in firstStrategy.PrimaryProcedures)
        {
            procedure.IsBuilt = false;
        }

        foreach (DiagnosticProcedure procedure in firstStrategy.SecondaryProcedures)
        {
            procedure.IsBuilt = false;
        }

        if (firstStrategy.SecondaryProcedures.Count > 0)
        {
            var primaryNode = new DiagnosticTreeNode("Primary Procedures", "avares://DesignViewer/SvgImages/FolderClosed16.svg", firstStrategy.PrimaryProcedures);
            FillProcedureList(firstStrategy.PrimaryProcedures, primaryNode.Children);

            var secondaryNode = new DiagnosticTreeNode("Secondary Procedures", "avares://DesignViewer/SvgImages/FolderClosed16.svg", firstStrategy.SecondaryProcedures);
            FillProcedureList(firstStrategy.SecondaryProcedures, secondaryNode.Children);

            // If every secondary procedure was already embedded elsewhere, the folders are dropped
            // and the primary procedures become the roots.
            if (secondaryNode.Children.Count == 0)
            {
                foreach (DiagnosticTreeNode child in primaryNode.Children)
                {
                    TreeRoots.Add(child);
                }
            }
            else
            {
                TreeRoots.Add(primaryNode);
                TreeRoots.Add(secondaryNode);
            }
        }
        else
        {
            FillProcedureList(firstStrategy.PrimaryProcedures, TreeRoots);
        }

        foreach (DiagnosticTreeNode node in TreeRoots)
        {
            node.IsExpanded = true;
        }

        // Counts every primary procedure, including any that FillProcedureList skipped as already
        // built.
        StatusText = $"Loaded {firstStrategy.PrimaryProcedures.Count} procedure(s)";
    }

    private void FillProcedureList(DiagnosticProcedureCollection procedures, System.Collections.ObjectModel.ObservableCollection<DiagnosticTreeNode> nodes)
    {
        foreach (DiagnosticProcedure procedure in procedures)
        {
            // Skips procedures already placed, either earlier in the list or as the embedded
            // procedure of a step.
            if (!procedure.IsBuilt)
            {
                procedure.IsBuilt = true;
                var procedureNode = new DiagnosticTreeNode(procedure.Name, "avares://DesignViewer/SvgImages/Session16.svg", procedure);

                foreach (AbstractStep step in procedure.DetectionSteps)
                {
                    AddDiagnosticStep(procedureNode.Children, step, procedure, true);
                }

                nodes.Add(procedureNode);
            }
        }
    }

    /// <summary>
    /// Adds a step node, then recurses. The pass chain is added as siblings in the same list. Fail
    /// steps and embedded procedure steps become children of the step. noPassStep is true for a
    /// procedure's detection steps, so their pass steps are not followed. For example, detection
    /// step A with pass step B shows only A. A fail step C under A whose pass step is D shows C and
    /// D side by side under A.
    /// </summary>
    private void AddDiagnosticStep(ObservableCollection<DiagnosticTreeNode> nodes, AbstractStep step, DiagnosticProcedure procedure, bool noPassStep)
    {
        string name = DiagnosticTreeNode.GetStepNodeName(step, _document?.Design);
        string iconPath = DiagnosticTreeNode.GetStepIconPath(step);

        var stepNode = new DiagnosticTreeNode(name, iconPath, step)
        {
            OwningProcedure = procedure
        };

        nodes.Add(stepNode);

        if (step.NextPassStep is not null && !noPassStep)
        {
            AddDiagnosticStep(nodes, step.NextPassStep, procedure, false);
        }

        if (step.Execution?.ExecutionType == ExecutionType.Test)
        {
            if (step.Execution is TestExecution tex)
            {
                foreach (NextTestStep failStep in tex.FailSteps)
                {
                    if (failStep is not null)
                    {
                        // Fail steps refer to steps by ID. An ID that is missing from the owning
                        // procedure's DiagnosticSteps adds no node.
                        AbstractStep? failDiagnosticStep = procedure.DiagnosticSteps.FindByID(failStep.DiagnosticStep_ID);
                        if (failDiagnosticStep is not null)
                        {
                            AddDiagnosticStep(stepNode.Children, failDiagnosticStep, procedure, false);
                        }
                    }
                }
            }
        }
        else if (step.Execution?.ExecutionType == ExecutionType.DiagnosticProcedure)
        {
            // The cast relies on ExecutionType.DiagnosticProcedure only being set on a
            // DiagnosticProcedureExecution.
            DiagnosticProcedure embeddedProcedure = ((DiagnosticProcedureExecution)step.Execution).Procedure;
            // Marked built so the embedded procedure does not appear again as a top-level node if
            // it is listed later.
            embeddedProcedure.IsBuilt = true;

            foreach (AbstractStep embedded in embeddedProcedure.DetectionSteps)
            {
                // Embedded steps record the embedded procedure as their owner, not the outer one.
                AddDiagnosticStep(stepNode.Children, embedded, embeddedProcedure, true);
            }
        }
    }
}
