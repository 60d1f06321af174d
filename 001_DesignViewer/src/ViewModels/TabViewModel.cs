using CommunityToolkit.Mvvm.ComponentModel;

namespace DesignViewer.ViewModels;

/// <summary>
/// One tab of a panel: its header, and whether it is the active tab.
/// </summary>
public partial class TabViewModel : ViewModelBase
{
    [ObservableProperty] private string _header = string.Empty;
    [ObservableProperty] private bool _isActive;
}
