/*
 * Supplies test-group specifics to the named-item grid, but takes its rows from the design's whole
 * test group list rather than from the selection, so every test group is listed whatever is
 * selected.
 */
using EVRALIX.Collections.SelectedObjects;
using EVRALIX.Project.Tests;
using EVRALIX.Workbench;

namespace EVRALIX.Controls.GridView.ViewSettings;

/// <summary>
/// Grid of the design's test groups (the selection holds none of its own): the name column, then
/// the checked details.
/// </summary>
public class TestGroupViewSettings : NamedItemViewSettings<TestGroup>
{
    private static readonly GridContextItem[] _testGroupDetails =
    [
        new GridContextItem("Context", GridDataType.String, ContextItemType.ItemDetails, true),
        new GridContextItem("Description", GridDataType.String, ContextItemType.ItemDetails, true)
    ];

    public override GridContentsType ContentsType => GridContentsType.TestGroups;

    protected override string Label => "Test Group";

    protected override GridContextItem[] Details => _testGroupDetails;

    /// <summary>
    /// Reached from FillGrid only after its check that diagnostic.Design is not null.
    /// </summary>
    protected override IEnumerable<TestGroup> Items(SelectedObjectCollection2 selectedObjects, WorkbenchDiagnostic diagnostic) => diagnostic.Design.TestGroups;

    protected override object? GetDetailValue(TestGroup testGroup, string columnName)
    {
        // Keys must match the names in _testGroupDetails; any other column gives null, which keeps
        // the row when filtering.
        return columnName switch
        {
            "Context" => testGroup.Context,
            "Description" => testGroup.Description,
            _ => null
        };
    }
}
