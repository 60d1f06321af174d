/*
 * Declares a delegate that maps a DataGridCell to a List of ComboBoxGridItem, plus a three-member
 * ContextItemType enum.
 */
using EVRALIX.AvaloniaTreeNodes;
using EVRALIX.Collections.SelectedObjects;
using Avalonia.Controls;
using System.Collections.Generic;

namespace EVRALIX.Controls.GridView
{
    public delegate List<ComboBoxGridItem> ComboBoxItemDelegate(DataGridCell cell);
    public enum ContextItemType
    {
        ItemDetails,
        Attribute,
        ItemClassification
    }
}
