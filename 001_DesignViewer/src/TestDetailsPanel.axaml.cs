/*
 * Passes each selection change in the tests tree to the panel's view model, which gets the
 * selected node or null.
 */
using Avalonia.Controls;
using DesignViewer.ViewModels;

namespace DesignViewer
{
    public partial class TestDetailsPanel : UserControl
    {
        public TestDetailsPanel()
        {
            InitializeComponent();
            TestsTreeView.SelectionChanged += OnTestsTreeViewSelectionChanged;
        }

        private void OnTestsTreeViewSelectionChanged(object? sender, SelectionChangedEventArgs e)
        {
            // Changes are ignored until DataContext holds this view model type.
            if (DataContext is not TestDetailsPanelViewModel viewModel)
            {
                return;
            }

            // "as" gives null when nothing is selected or the item is another type.
            viewModel.OnTestNodeSelected(TestsTreeView.SelectedItem as TestTreesViewModel);
        }
    }
}
