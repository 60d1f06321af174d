/*
 * A node in the test and coverage trees. It has a name, an icon path fixed at creation, the object
 * it stands for, child nodes, and observable display state for text color, arrow, expansion and
 * selection.
 */
using Avalonia.Media;
using CommunityToolkit.Mvvm.ComponentModel;
using System.Collections.ObjectModel;

namespace DesignViewer.ViewModels
{
    public partial class TestTreesViewModel: ViewModelBase
    {
        public ObservableCollection<TestTreesViewModel> Children { get; } = [];

        /// <summary>
        /// Init-only, so it is set only in object initializers, as the test panel does.
        /// </summary>
        public string IconPath { get; init; } = string.Empty;

        /// <summary>The test, failure mode or function the node stands for.</summary>
        public object? Tag { get; init; }
        [ObservableProperty]
        public string name = string.Empty;

        [ObservableProperty]
        private IBrush textBrush = Brushes.Black;

        /// <summary>
        /// These flags start false, so a new node is collapsed and unselected until the view or the
        /// expand helper changes them.
        /// </summary>
        [ObservableProperty]
        private bool isArrowEnabled = false;

        [ObservableProperty]
        private bool isExpanded = false;

        [ObservableProperty]
        private bool isSelected = false;
    }
}
