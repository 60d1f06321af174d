/*
 * Fills a property grid with name and value rows describing the object that the linked info panel
 * shows, and shows the selected row's title and description below the grid. FillInfoByType empties
 * the grid, adds the fixed rows chosen by the design's info type, adds the optional description
 * row, then adds one row per configured info description and reorders everything. SetInfoPanel
 * must be called first, because without a panel FillInfoByType leaves the grid empty. Two toggle
 * buttons switch between rows grouped by category and a flat case-insensitive alphabetical list,
 * and both views are rebuilt from the same backing collection.
 */
using System.Collections.ObjectModel;
using System.Linq;
using Avalonia.Collections;
using Avalonia.Controls;
using Avalonia.Interactivity;
using EVRALIX.Project.Maintenance;

namespace EVRALIX.Views;

public partial class InfoPanelPropertyView : UserControl
{
    private InfoPanelView? _infoPanel;
    /// <summary>
    /// Single backing list for every row. ApplySortOrder clears and refills it in place, so this
    /// instance stays the one the grid's sources wrap.
    /// </summary>
    private readonly ObservableCollection<PropertyItem> _allItems = new();
    /// <summary>
    /// Starts true, so the first fill is grouped by category until the alphabetical button is used.
    /// </summary>
    private bool _isCategorized = true;

    public InfoPanelPropertyView()
    {
        InitializeComponent();
        // Bound ungrouped at first; ApplySortOrder later replaces this with a grouped view when
        // categorized.
        PropertyGrid.ItemsSource = _allItems;
    }

    public void SetInfoPanel(InfoPanelView infoPanel) => _infoPanel = infoPanel;

    public void ClearProperties()
    {
        _allItems.Clear();
        DescriptionTitle.Text = string.Empty;
        DescriptionText.Text = string.Empty;
    }

    public void FillInfoByType()
    {
        // Clearing before the null checks means a missing panel, design or object leaves the grid
        // and description area blank rather than stale.
        ClearProperties();
        if (_infoPanel?.InfoDesign == null || _infoPanel.InfoObject == null)
            return;

        switch (_infoPanel.InfoDesign.InfoType)
        {
            case EVRALIX.Project.Info.InfoType.Objects:
                FillInfoObjectData((EVRALIX.Project.Info.ObjectInfoDesign)_infoPanel.InfoDesign);
                break;
            case EVRALIX.Project.Info.InfoType.Tests:
                FillInfoTestData((EVRALIX.Project.Info.TestInfoDesign)_infoPanel.InfoDesign);
                break;
            case EVRALIX.Project.Info.InfoType.FaultGroups:
                FillInfoFaultGroupData((EVRALIX.Project.Info.FaultGroupInfoDesign)_infoPanel.InfoDesign);
                break;
        }

        // The object description is passed both as the row value and as its description text, and
        // it is added after the type-specific rows, so its SortOrder follows theirs.
        if (_infoPanel.InfoDesign.DisplayDescription &&
            _infoPanel.InfoDesign.DescriptionLocation == EVRALIX.Project.Info.DisplayLocation.List)
        {
            AddProperty(EVRALIX.Project.Info.InfoLabels.DescLabel, _infoPanel.ObjectDescription,
                EVRALIX.Project.Info.InfoLabels.IDCategory, _infoPanel.ObjectDescription);
        }

        foreach (EVRALIX.Project.Info.InfoDescription info in _infoPanel.InfoDesign.InfoList)
        {
            if (info == null || info.Source == null)
                continue;

            // Only attribute sources produce a value; every other source type leaves this null,
            // which shows as an empty string.
            object? oValue = null;
            if (info.Source.SourceType == EVRALIX.Project.Info.SourceType.Attribute)
            {
                // Fault groups read the attribute from the panel's selected item instead of the
                // design lookup; with no selected item the row shows an empty value.
                if (_infoPanel.InfoObject is EVRALIX.Project.Maintenance.FaultGroup)
                {
                    oValue = _infoPanel.SelectedItem != null
                        ? _infoPanel.SelectedItem.Attributes.FindAttributeValueByName(info.Source.Name)
                        : string.Empty;
                }
                else
                {
                    oValue = GetAttributeValue(info.Source.Name, info.Context);
                }
            }

            string sValue = oValue?.ToString() ?? string.Empty;
            // Unlike AddProperty, these rows take SortOrder from the configured description, so
            // their place within a category depends on those configured numbers.
            _allItems.Add(new PropertyItem
            {
                DisplayName = info.DisplayName,
                DisplayValue = sValue,
                Category = info.Category,
                Description = info.Description,
                SortOrder = info.SortOrder
            });
        }

        ApplySortOrder();
    }

    private void FillInfoObjectData(EVRALIX.Project.Info.ObjectInfoDesign objectDesign)
    {
        if (objectDesign.DisplayName && objectDesign.NameLocation == EVRALIX.Project.Info.DisplayLocation.List)
        {
            // The null-forgiving operator relies on FillInfoByType having already returned when
            // the panel is null, since these fill methods are only called from there.
            AddProperty(EVRALIX.Project.Info.InfoLabels.ObjectNameLabel, _infoPanel!.ObjectName,
                EVRALIX.Project.Info.InfoLabels.IDCategory, EVRALIX.Project.Info.InfoLabels.ObjectNameDesc);
        }
        if (objectDesign.DisplayRepairItem && objectDesign.RepairItemLocation == EVRALIX.Project.Info.DisplayLocation.List)
        {
            AddProperty(EVRALIX.Project.Info.InfoLabels.RepairNameLabel, _infoPanel!.ObjectRepairItem,
                EVRALIX.Project.Info.InfoLabels.IDCategory, EVRALIX.Project.Info.InfoLabels.RepairNameDesc);
        }
        // Context rows also need their matching name or repair flag; the name and repair rows' own
        // locations are not checked here.
        if (objectDesign.DisplayContext && objectDesign.ContextLocation == EVRALIX.Project.Info.DisplayLocation.List)
        {
            if (objectDesign.DisplayName)
            {
                AddProperty(EVRALIX.Project.Info.InfoLabels.ObjectContextLabel, _infoPanel!.ObjectContext,
                    EVRALIX.Project.Info.InfoLabels.IDCategory, EVRALIX.Project.Info.InfoLabels.ObjectContextDesc);
            }
            if (objectDesign.DisplayRepairItem)
            {
                AddProperty(EVRALIX.Project.Info.InfoLabels.RepairContextLabel, _infoPanel!.RepairObjectContext,
                    EVRALIX.Project.Info.InfoLabels.IDCategory, EVRALIX.Project.Info.InfoLabels.RepairContextDesc);
            }
        }
    }

    private void FillInfoTestData(EVRALIX.Project.Info.TestInfoDesign testDesign)
    {
        if (testDesign.DisplayName && testDesign.NameLocation == EVRALIX.Project.Info.DisplayLocation.List)
        {
            AddProperty(EVRALIX.Project.Info.InfoLabels.TestNameLabel, _infoPanel!.ObjectName,
                EVRALIX.Project.Info.InfoLabels.IDCategory, EVRALIX.Project.Info.InfoLabels.TestNameDesc);
        }
        if (testDesign.DisplayName && testDesign.NameLocation == EVRALIX.Project.Info.DisplayLocation.List)
        {
            AddProperty(EVRALIX.Project.Info.InfoLabels.TestGroupLabel, _infoPanel!.TestGroup,
                EVRALIX.Project.Info.InfoLabels.IDCategory, EVRALIX.Project.Info.InfoLabels.TestGroupDesc);
        }
    }

    private void FillInfoFaultGroupData(EVRALIX.Project.Info.FaultGroupInfoDesign faultGroupDesign)
    {
        if (faultGroupDesign.DisplayName && faultGroupDesign.NameLocation == EVRALIX.Project.Info.DisplayLocation.List)
        {
            AddProperty(EVRALIX.Project.Info.InfoLabels.ObjectNameLabel, _infoPanel!.ObjectName,
                EVRALIX.Project.Info.InfoLabels.IDCategory, EVRALIX.Project.Info.InfoLabels.ObjectNameDesc);
        }
    }

    /// <summary>
    /// SortOrder is the count before the add, so the first fixed row gets 0 and the next gets 1,
    /// which keeps fixed rows in insertion order within their category.
    /// </summary>
    private void AddProperty(string displayName, string value, string category, string description)
    {
        _allItems.Add(new PropertyItem
        {
            DisplayName = displayName,
            DisplayValue = value,
            Category = category,
            Description = description,
            SortOrder = _allItems.Count
        });
    }

    /// <summary>
    /// Returns null when the panel or its design is missing, and the caller turns that into an
    /// empty displayed value.
    /// </summary>
    private object? GetAttributeValue(string attributeName, EVRALIX.Project.Info.ItemContext context)
    {
        if (_infoPanel?.Design == null)
            return null;

        return _infoPanel.Design.GetAttributeValue(attributeName, _infoPanel.InfoObject, context);
    }

    private void ApplySortOrder()
    {
        if (_allItems.Count == 0)
            return;

        System.Collections.Generic.List<PropertyItem> sorted;
        if (_isCategorized)
        {
            // Groups by category with the default string order, then by SortOrder inside each
            // category. For example, rows with SortOrder 0 and 1 in the same category keep that
            // order.
            sorted = _allItems.OrderBy(p => p.Category).ThenBy(p => p.SortOrder).ToList();
        }
        else
        {
            // Case is ignored, so "name" and "Name" sort together; categories play no part in this
            // order.
            sorted = _allItems.OrderBy(p => p.DisplayName, System.StringComparer.OrdinalIgnoreCase).ToList();
        }

        // Refilling the same collection, rather than assigning a new list, keeps the non-grouped
        // path able to bind _allItems directly.
        _allItems.Clear();
        foreach (PropertyItem item in sorted)
            _allItems.Add(item);

        if (_isCategorized)
        {
            var collectionView = new DataGridCollectionView(_allItems);
            // The group path is the string "Category", so it must match the PropertyItem property
            // name, or the grouping will not pick it up.
            collectionView.GroupDescriptions.Add(new DataGridPathGroupDescription("Category"));
            PropertyGrid.ItemsSource = collectionView;
        }
        else
        {
            // Binding the plain collection drops any grouping left from an earlier categorized
            // view.
            PropertyGrid.ItemsSource = _allItems;
        }
    }

    private void TSButton_Categorized_Click(object? sender, RoutedEventArgs e)
    {
        _isCategorized = true;
        // Both buttons are set explicitly, so only the chosen mode appears checked.
        TSButton_Categorized.IsChecked = true;
        TSButton_Alphabetical.IsChecked = false;
        ApplySortOrder();
    }

    private void TSButton_Alphabetical_Click(object? sender, RoutedEventArgs e)
    {
        _isCategorized = false;
        TSButton_Alphabetical.IsChecked = true;
        TSButton_Categorized.IsChecked = false;
        ApplySortOrder();
    }

    private void PropertyGrid_SelectionChanged(object? sender, SelectionChangedEventArgs e)
    {
        // A null selection, as happens after the rows are cleared or the source is replaced, falls
        // through and blanks the description area.
        if (PropertyGrid.SelectedItem is PropertyItem selectedItem)
        {
            DescriptionTitle.Text = selectedItem.DisplayName;
            DescriptionText.Text = selectedItem.Description;
        }
        else
        {
            DescriptionTitle.Text = string.Empty;
            DescriptionText.Text = string.Empty;
        }
    }
}
