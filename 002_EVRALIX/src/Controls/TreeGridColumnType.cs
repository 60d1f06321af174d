namespace EVRALIX.Controls;

/// <summary>
/// Kind of column added to an AvaloniaTreeGridView: the tree column or an editor column.
/// </summary>
public enum TreeGridColumnType
{
    Tree,
    Text,
    ComboBox,
    CheckBox
}
