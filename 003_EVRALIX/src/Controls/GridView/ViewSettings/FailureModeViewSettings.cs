/*
 * Supplies the failure-mode specifics to the shared named-item grid: its label, the two detail
 * columns Context and Rate, the rows taken from the selection, and how each detail column name
 * maps to a failure mode property.
 */
using EVRALIX.Collections.SelectedObjects;
using EVRALIX.Project.Design;
using EVRALIX.Workbench;

namespace EVRALIX.Controls.GridView.ViewSettings;

/// <summary>
/// Grid of the selected failure modes: the name column, then the checked details.
/// </summary>
public class FailureModeViewSettings : NamedItemViewSettings<FailureMode>
{
    /// <summary>
    /// The detail columns offered under the details node; their names are the keys that
    /// GetDetailValue switches on.
    /// </summary>
    private static readonly GridContextItem[] _failureModeDetails =
    [
        new GridContextItem("Context", GridDataType.String, ContextItemType.ItemDetails, true),
        new GridContextItem("Rate", GridDataType.Reliability, ContextItemType.ItemDetails, true)
    ];

    public override GridContentsType ContentsType => GridContentsType.FailureModes;

    protected override string Label => "Failure Mode";

    protected override GridContextItem[] Details => _failureModeDetails;

    protected override IEnumerable<FailureMode> Items(SelectedObjectCollection2 selectedObjects, WorkbenchDiagnostic diagnostic) => selectedObjects.FailureModes;

    protected override object? GetDetailValue(FailureMode failureMode, string columnName)
    {
        // Names must match the ColumnName strings in _failureModeDetails exactly; any other name
        // gives null, which RowIsNotFiltered treats as a match.
        return columnName switch
        {
            "Context" => failureMode.Context,
            "Rate" => failureMode.Rate,
            _ => null
        };
    }
}
