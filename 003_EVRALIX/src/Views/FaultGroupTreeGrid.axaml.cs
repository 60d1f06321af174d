/*
 * Builds the rows of a repair-item tree grid for one fault group, or for a repair-item hash list
 * when no fault group is set. Assigning FaultGroup or FaultGroupRepairItemHashList, or calling
 * SetInfoDesign, rebuilds the rows through RefreshDesign. RefreshDesign needs the info design, the
 * diagnostic's design and one of the two sources before it fills anything. PopulateRows asks the
 * diagnostic for alternate repair items and makes one top-level row for each. When the info design
 * asks for it, a row also gets child rows for its root failures. Repair details and attribute
 * columns are read from item attributes named by the info design.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Interactivity;
using Avalonia.Markup.Xaml;
using EVRALIX.Project;
using EVRALIX.Project.Design;
using EVRALIX.Project.Info;
using EVRALIX.Project.Maintenance;
using EVRALIX.Project.Types;
using EVRALIX.Workbench;

namespace EVRALIX.Views;

public partial class FaultGroupTreeGrid : UserControl
{
    private FaultGroup? _faultGroup;
    private FaultGroupRepairItemHashList? _faultGroupRepairItemHashList;

    public event EventHandler? SelectionChanged;

    protected virtual void OnSelectionChanged(EventArgs e)
    {
        SelectionChanged?.Invoke(this, e);
    }

    public FaultGroupInfoDesign? InfoDesign { get; private set; }
    public WorkbenchDiagnostic? Diagnostic { get; private set; }
    public ProjectData? Design { get; private set; }

    public FaultGroup? FaultGroup
    {
        get => _faultGroup;
        set
        {
            // A setter that gets the same instance again skips the rebuild. Any other instance
            // rebuilds the rows, even if its content is equal.
            if (ReferenceEquals(_faultGroup, value))
                return;
            _faultGroup = value;
            RefreshDesign();
        }
    }

    public FaultGroupRepairItemHashList? FaultGroupRepairItemHashList
    {
        get => _faultGroupRepairItemHashList;
        set
        {
            if (ReferenceEquals(_faultGroupRepairItemHashList, value))
                return;
            _faultGroupRepairItemHashList = value;
            RefreshDesign();
        }
    }

    public Item? SelectedItem
    {
        get {
           return null;
        }
    }

    private readonly ObservableCollection<FaultGroupGridRow> _rows = new();

    public FaultGroupTreeGrid()
    {
        InitializeComponent();
    }

    public void SetInfoDesign(FaultGroupInfoDesign infoDesign, WorkbenchDiagnostic diagnostic)
    {
        InfoDesign = infoDesign;
        Diagnostic = diagnostic;
        // With a null diagnostic, Design becomes null and RefreshDesign leaves the grid empty.
        Design = diagnostic?.Design;
        RefreshDesign();
    }

    public void RefreshDesign()
    {
        // Rows are cleared before the guard, so stale rows vanish as soon as any input is missing.
        _rows.Clear();

        if (InfoDesign == null || Design == null || (FaultGroup == null && FaultGroupRepairItemHashList == null))
        {
            return;
        }
        PopulateRows();
    }

    private void PopulateRows()
    {
        _rows.Clear();

        if (Diagnostic == null || Design == null)
            return;

        // A FaultGroup takes precedence over the hash list. The null-forgiving access relies on
        // RefreshDesign having checked that at least one of the two is set.
        var repairItems = FaultGroup != null ? FaultGroup.RepairItems : FaultGroupRepairItemHashList!.RepairItems;
        // A hash list has no root IDs, so the lookup gets empty root function and root failure
        // mode lists.
        var rootFunctionIds = FaultGroup != null ? FaultGroup.RootFunction_IDs : new EVRALIX.Collections.SortedIntList();
        var rootFailureModeIds = FaultGroup != null ? FaultGroup.RootFailureMode_IDs : new EVRALIX.Collections.SortedIntList();

        var updatedRepairItems = Diagnostic.GetAlternateRepairItems(
            repairItems,
            rootFailureModeIds,
            rootFunctionIds);

        foreach (var updatedRepairItem in updatedRepairItems)
        {
            var repairItem = updatedRepairItem.RepairItem;
            // Results without a repair item produce no row.
            if (repairItem == null)
                continue;

            var rowNode = new FaultGroupGridRow
            {
                IsRootFailure = false,
                Item = repairItem,
                ParentItem = repairItem,
                Context = repairItem.GetContext(),
                Name   = repairItem.Name,
                Description = repairItem.Description,
                RepairDetails = GetRepairDetails(repairItem),
                AttributeValues = GetAttributeValues(repairItem),
                Children = new ObservableCollection<FaultGroupGridRow>()
            };

            if (InfoDesign!.DisplayRootFailures)
            {   
                // Failures at the item's own level show their plain name. Lower-level failures
                // show a name that includes their item context, so identical failure names can
                // still be told apart.
                foreach (var failure in updatedRepairItem.AtLevelRootFailures)
                {
                    rowNode.Children.Add(CreateRootFailureRow(repairItem, failure, false));
                }

                foreach (var failure in updatedRepairItem.LowerRootFailures)
                {
                    rowNode.Children.Add(CreateRootFailureRow(repairItem, failure, true));
                }
            }

            _rows.Add(rowNode);
        }
    }

    private FaultGroupGridRow CreateRootFailureRow(Item parentItem, FailureItem failureItem, bool useContextName = false)
    {
        // Each root failure row has a null Item and keeps the repair item in ParentItem. Its
        // repair details come from that parent, not from the failure.
        var displayName = useContextName ? failureItem.GetNameWithItemContext() : failureItem.Name;
        var repairDetails = GetRootFailureRepairDetails(parentItem);

        return new FaultGroupGridRow
        {
            IsRootFailure = true,
            Item = null,
            ParentItem = parentItem,
            FailureItem = failureItem,
            Context = string.Empty,
            Name = displayName,
            Description = string.Empty,
            RepairDetails = repairDetails,
            AttributeValues = new List<string>(),
            Children = new ObservableCollection<FaultGroupGridRow>()
        };
    }

    private string GetRepairDetails(Item item)
    {
        // Details appear only when both DisplayRepairDetails and DisplayItemDetails are on. The
        // text is the value of the attribute named by ItemAttribute, and it is empty when that
        // attribute or its value is absent.
        if (InfoDesign == null ||
            InfoDesign.DisplayRepairDetails == false ||
            InfoDesign.DisplayItemDetails == false)
        {
            return string.Empty;
        }

        var attribute = item.Attributes.FindAttibuteByName(InfoDesign.ItemAttribute);
        return attribute?.Value?.AttrValue?.ToString() ?? string.Empty;
    }

    private string GetRootFailureRepairDetails(Item item)
    {
        // This works like GetRepairDetails, but it is switched by DisplayRootFailureDetails and
        // reads the attribute named by FailureAttribute.
        if (InfoDesign == null ||
            InfoDesign.DisplayRepairDetails == false ||
            InfoDesign.DisplayRootFailureDetails == false)
        {
            return string.Empty;
        }

        var attribute = item.Attributes.FindAttibuteByName(InfoDesign.FailureAttribute);
        return attribute?.Value?.AttrValue?.ToString() ?? string.Empty;
    }

    private List<string> GetAttributeValues(Item item)
    {
        List<string> values = new();
        if (InfoDesign == null)
            return values;

        // One entry is added for each InfoList entry, in the same order, so a list index matches a
        // column position. Sources that are not attributes, and attributes that are missing, give
        // an empty string rather than being skipped.
        foreach (var info in InfoDesign.InfoList)
        {
            var value = string.Empty;
            if (info.Source?.SourceType == SourceType.Attribute)
            {
                var attribute = item.Attributes.FindAttibuteByName(info.Source.Name);

                if (attribute != null)
                {
                    value = attribute.Value?.AttrValue?.ToString() ?? string.Empty;
                }
            }

            values.Add(value);
        }

        return values;
    }

    private static string GetDynamicValue(FaultGroupGridRow row, int index)
    {
        // A row with no values, or with fewer values than the column index, such as a root failure
        // row with its empty list, shows an empty cell.
        if (row.AttributeValues == null || index >= row.AttributeValues.Count)
            return string.Empty;

        return row.AttributeValues[index];
    }
}
