/*
 * Holds one node of a diagnostic tree, with fixed text, an icon URI, an optional tag and a list of
 * child nodes. The static helpers turn an AbstractStep into the label and icon for such a node,
 * choosing by the step's execution type. A step with no execution gets an empty label.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using System.Collections.ObjectModel;
using EVRALIX.Project;
using EVRALIX.Project.Diagnostics;


#pragma warning disable IDE0130

namespace DesignViewer.ViewModels;

public class DiagnosticTreeNode(string text, string iconPath, object? tag = null) : ObservableObject
{
    public ObservableCollection<DiagnosticTreeNode> Children { get; } = new();
    public string Text { get; } = text;
    public string IconPath { get; } = iconPath;
    public object? Tag { get; } = tag;
    public DiagnosticProcedure? OwningProcedure { get; set; }
    public bool IsExpanded { get; set; }

    public static string GetStepNodeName(AbstractStep step, ProjectData? design)
    {
        if (step.Execution == null) return string.Empty;

        switch (step.Execution.ExecutionType)
        {
            case ExecutionType.DiagnosticProcedure:
                string procedureName = ((DiagnosticProcedureExecution)step.Execution).Procedure.Name;
                // A description containing "::" replaces the procedure name with the text before
                // its last "::". For step Name S1 and Description A::B::C, the label is S1::A::B.
                if (step.Description.Contains("::"))
                {
                    int index = step.Description.LastIndexOf("::");
                    if (index >= 0 && index < step.Description.Length)
                        procedureName = step.Description.Substring(0, index);
                }
                return $"{step.Name}::{procedureName}";
            case ExecutionType.Test:
                var test = ((TestExecution)step.Execution).Test;
                // Falls back to the step description when the test or its details are null.
                if (test?.TestDetails != null)
                    return $"{step.Name}::{test.TestDetails.Name}";
                else return $"{step.Name}::{step.Description}";
            case ExecutionType.MaintenanceProcedure:
                var maintenanceExecution = step.Execution as MaintenanceProcedureExecution;
                // The label uses the maintenance procedure's own name and description, found by ID
                // in the design. Without a design, a match or a non-blank description, only the
                // step name is returned.
                if (maintenanceExecution != null && design != null)
                {
                    var maintenanceProcedure = design?.FindMaintenanceProcedureByID(maintenanceExecution.ID);
                    if (maintenanceProcedure != null && !string.IsNullOrWhiteSpace(maintenanceProcedure.Description))
                        return $"{maintenanceProcedure.Name}::{maintenanceProcedure.Description}";
                }
                return step.Name;
            default:
                return string.Empty;
        }
    }

    public static string GetStepIconPath(AbstractStep step)
    {
        // Test and diagnostic-procedure steps share one icon. A null execution or any other type
        // gets the folder icon.
        switch (step.Execution?.ExecutionType)
        {
            case ExecutionType.Test:
                return "avares://DesignViewer/SvgImages/Test16.svg";
            case ExecutionType.DiagnosticProcedure:
                return "avares://DesignViewer/SvgImages/Test16.svg";
            case ExecutionType.MaintenanceProcedure:
                return "avares://DesignViewer/SvgImages/FaultGroup.svg";

        }
        return "avares://DesignViewer/SvgImages/FolderClosed16.svg";
    }
}
