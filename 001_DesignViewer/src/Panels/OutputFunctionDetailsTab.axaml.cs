/*
 * Passes each selection change in the functions grid to the view model held in DataContext,
 * sending the selected row or null.
 */
using Avalonia.Controls;
using DesignViewer.ViewModels;

namespace DesignViewer.Panels;

public partial class OutputFunctionDetailsTab : UserControl
{
    public OutputFunctionDetailsTab()
    {
        InitializeComponent();
        // Subscribed after InitializeComponent, which creates FunctionsGrid.
        FunctionsGrid.SelectionChanged += OnFunctionsGridSelectionChanged;
    }

    private void OnFunctionsGridSelectionChanged(object? sender, SelectionChangedEventArgs e)
    {
        if (DataContext is not OutputFunctionDetailsTabViewModel viewModel)
            return;

        viewModel.OnFunctionSelected(FunctionsGrid.SelectedItem as FunctionRowViewModel);
    }
}
