using Avalonia;
using EVRALIX.Project.Forms;

namespace EVRALIX.Views;

/// <summary>
/// One line of the load status list, taken from a DatumTypeItem when the list is refreshed.
/// </summary>
public class DatumTypeItemViewModel
{
    public DatumTypeItemViewModel(DatumTypeItem item, bool showSeparator)
    {
        Item = item;
        ShowSeparator = showSeparator;
    }

    public DatumTypeItem Item { get; }

    /// <summary>
    /// True for a top-level entry that follows another group.
    /// </summary>
    public bool ShowSeparator { get; }

    public string Name => Item.DatumType.ToDescription();

    /// <summary>
    /// Sub-types are indented under their group's entry.
    /// </summary>
    public Thickness Indent => Item.IsSubType ? new Thickness(16, 0, 0, 0) : new Thickness(0);

    /// <summary>
    /// The count once loading is complete, otherwise the status.
    /// </summary>
    public string StatusText => Item.Status == DatumStatus.Complete ? Item.Count.ToString() : Item.Status.ToString();
}
