using Avalonia.Media;
using CommunityToolkit.Mvvm.ComponentModel;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Input;
using CommunityToolkit.Mvvm.Input;
using DesignViewer.Panels;

namespace DesignViewer.ViewModels
{
    public partial class FailureModesTabViewModel : ViewModelBase
    {
        // ==================== TOP PANEL: Failure Mode Rows ====================

        public ObservableCollection<FailureModeRowViewModel> FailureModeRows { get; } = [];

        /// <summary>
        /// The row whose details the lower panels show; null when nothing is selected.
        /// </summary>
        [ObservableProperty] 
        private FailureModeRowViewModel? selectedRow;

        /// <summary>
        /// When true, the failure mode rows may not be edited.
        /// </summary>
        [ObservableProperty] 
        private bool isReadOnly = false;

        /// <summary>
        /// These restore the name and percentage of a row and clear its redline.
        /// </summary>
        public ICommand RevertNameCommand { get; }
        public ICommand RevertPercentageCommand { get; }

        // ==================== LEFT PANEL: Filter + Affected Functions TreeView ====================
        /// <summary>Filter text for the left selection list.</summary>
        [ObservableProperty] 
        private string? filterLeft;

        /// <summary>Full list of items for the current selection mode.</summary>
        public List<string> LeftSelectionItems { get; } = new();

        /// <summary>Currently selected index in the left filter list (-1 = none).</summary>
        [ObservableProperty] 
        private int selectionLeftIndex = -1;

        // ==================== REDLINE FLAGS ====================

        [ObservableProperty]
        private bool affectedFunctionsHasRedline = false;

        /// <summary>
        /// Functions affected by the selected failure mode, tied to the affected-functions redline
        /// flag and its revert command.
        /// </summary>
        public ObservableCollection<AffectedFunctionNode> AffectedFunctionNodes { get; } = new();

        // Commands to Revert
        public ICommand RevertAffectedFunctionsCommand { get; }
    }

    // ==================== FailureModeRowViewModel ====================
    public partial class FailureModeRowViewModel : ViewModelBase
    {
        /// <summary>
        /// One failure mode row; name and percentage each carry a foreground and a redline flag to
        /// mark changes.
        /// </summary>
        [ObservableProperty]
        private string name = string.Empty;

        [ObservableProperty]
        private IBrush nameForeground = Brushes.Black;

        [ObservableProperty]
        private bool nameHasRedline = false;

        /// <summary>
        /// Share percentage of this failure mode.
        /// </summary>
        [ObservableProperty]
        private double percentage;

        [ObservableProperty]
        private IBrush percentageForeground = Brushes.Black;

        [ObservableProperty]
        private bool percentageHasRedline = false;
    }
}
