using Avalonia.Media;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using EVRALIXProject;
using System.Collections.ObjectModel;

namespace DesignViewer.ViewModels
{
    public partial class TestDetailsPanelViewModel : ViewModelBase
    {
        // ==================== SELECTED TEST: Details ====================
        [ObservableProperty] 
        private string testDetailsLabel = "Select a test";

        /// <summary>
        /// Description and function name shown for the selected test.
        /// </summary>
        [ObservableProperty] 
        private string testDescription = string.Empty;

        [ObservableProperty] 
        private string testFunctionName = string.Empty;

        public ObservableCollection<AttributeTestViewModel> TestAttributes { get; } = [];

        /// <summary>
        /// Coverage roots; the coverage view expands new items here when its classification tab is
        /// active.
        /// </summary>
        public ObservableCollection<TestTreesViewModel> TestCoverages { get; } = [];
        public ObservableCollection<TestTreesViewModel> TestTree { get; } = [];

    }
}
