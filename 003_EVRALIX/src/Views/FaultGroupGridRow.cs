using System.Collections.Generic;
using System.Collections.ObjectModel;
using EVRALIX.Project.Design;

namespace EVRALIX.Views;

/// <summary>
/// One row of the fault group grid: a repair item, or (with IsRootFailure and no Item) one of its
/// root failures listed under it in Children.
/// </summary>
public class FaultGroupGridRow
{
    public bool IsRootFailure { get; set; }
    public Item? Item { get; set; }
    public Item? ParentItem { get; set; }
    public FailureItem? FailureItem { get; set; }
    public string Context { get; set; } = string.Empty;
    public string Name { get; set; } = string.Empty;
    public string Description { get; set; } = string.Empty;
    public string RepairDetails { get; set; } = string.Empty;

    /// <summary>
    /// One value per InfoList entry of the info design, in that order.
    /// </summary>
    public List<string> AttributeValues { get; set; } = new List<string>();

    public ObservableCollection<FaultGroupGridRow> Children { get; set; } = new ObservableCollection<FaultGroupGridRow>();
}
