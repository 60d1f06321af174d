/*
 * Declares a fixed, ordered list of diagnostic data kinds and turns it into the view-model
 * collection the view binds to. RefreshItems walks the list in order, wraps each entry in a view
 * model and assigns the result to the styled DatumItems property, which replaces the whole
 * collection.
 */
using System.Collections.ObjectModel;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using Avalonia.Media;
using EVRALIX.Project.Forms;

namespace EVRALIX.Views;

public partial class DiagMLLoadStatusControl : UserControl
{
    /// <summary>
    /// Order matters: RefreshItems reads this array front to back, so each non-subtype entry starts
    /// a group for the subtypes that follow it.
    /// </summary>
    public DatumTypeItem[] datumItems = {
            new DatumTypeItem(DatumType.DesignData, false), new DatumTypeItem(DatumType.DesignComments, true), new DatumTypeItem(DatumType.ColorLabels, true),
            new DatumTypeItem(DatumType.Items, true), new DatumTypeItem(DatumType.IOObjects, true), new DatumTypeItem(DatumType.Annotations, true),
            new DatumTypeItem(DatumType.Functions, true), new DatumTypeItem(DatumType.FailureModes, true),
            new DatumTypeItem(DatumType.Nets, true), new DatumTypeItem(DatumType.Symbols, true), new DatumTypeItem(DatumType.MaintenanceData, false),
            new DatumTypeItem(DatumType.MaintenanceProcedures, true), new DatumTypeItem(DatumType.TestData, false),
            new DatumTypeItem(DatumType.TestProcedures, true), new DatumTypeItem(DatumType.Tests, true), new DatumTypeItem(DatumType.TestGroups, true),
            new DatumTypeItem(DatumType.DiagnosticData, false), new DatumTypeItem(DatumType.DiagnosticSteps, true)
        };

    public DiagMLLoadStatusControl()
    {
        InitializeComponent();

    }

    public static readonly StyledProperty<ObservableCollection<DatumTypeItemViewModel>?> DatumItemsProperty =
        AvaloniaProperty.Register<DiagMLLoadStatusControl, ObservableCollection<DatumTypeItemViewModel>?>(nameof(DatumItems));

    public ObservableCollection<DatumTypeItemViewModel> DatumItems
    {
        get => GetValue(DatumItemsProperty);
        set => SetValue(DatumItemsProperty, value);
    }

    public void RefreshItems()
    {
        var items = new ObservableCollection<DatumTypeItemViewModel>();

        // Set to false after the first non-subtype entry, so only that first group head gets
        // false. For example, DesignData gets false, while MaintenanceData, TestData and
        // DiagnosticData get true.
        var isFirstGroup = true;
        foreach (var item in datumItems)
        {
            // Subtype entries always get false here, whatever group they fall in.
            items.Add(new DatumTypeItemViewModel(item, !item.IsSubType && !isFirstGroup));

            if (!item.IsSubType)
                isFirstGroup = false;
        }

        // A new collection is assigned, not the old one changed, so bindings see a single property
        // change.
        DatumItems = items;
    }

}
