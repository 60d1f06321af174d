using CommunityToolkit.Mvvm.ComponentModel;
using System.ComponentModel;
using System.Collections.ObjectModel;

namespace DesignViewer.ViewModels
{
    public partial class ObjectPanelViewModel : ViewModelBase, INotifyPropertyChanged
    {

        // ==================== FLOW PHASES, SUBSYSTEMS & FUNCTIONS TAB ====================


        /// <summary>
        /// Flat list of all attribute values for the selected item.
        /// Rendered by the "Attributes" side panel (Name, Value columns).
        /// </summary>
        public ObservableCollection<AttributeRowItem> SelectedFailureItemAttributes { get; } = [];

        /// <summary>
        /// One name/value pair in the attributes panel; both may be null.
        /// </summary>
        public class AttributeRowItem
        {
            public string? Name { get; set; }
            public string? Value { get; set; }
        }

        /// <summary>
        /// Root nodes of the failure modes tree.
        /// </summary>
        public ObservableCollection<FailureItemTreeNodeViewModel> FailureModesTree { get; } = [];

        /// <summary>
        /// Created once with the panel and kept for its lifetime, so bindings to it never need to
        /// switch objects.
        /// </summary>
        public TestDetailsPanelViewModel TestDetails { get; } = new();

        public partial class FailureItemTreeNodeViewModel : ObservableObject
        {
            [ObservableProperty]
            private string name = string.Empty;    
            [ObservableProperty]
            private string iconPath = string.Empty;

        }
    }
}
