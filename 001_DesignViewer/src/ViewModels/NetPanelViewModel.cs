using System.Collections.ObjectModel;
using System.Linq;
using CommunityToolkit.Mvvm.ComponentModel;
using EVRALIX.Project;
using EVRALIX.Project.Design;
using EVRALIX.Project.Tests;

namespace DesignViewer.ViewModels;

/// <summary>
/// Properties panel for one net: its ports with their objects, and the tests located on the net.
/// </summary>
public partial class NetPanelViewModel : ViewModelBase
{
    [ObservableProperty] private string _title = string.Empty;

    public ObservableCollection<PortViewModel> Ports { get; } = new();

    /// <summary>The tests on the net.</summary>
    public TestDetailsPanelViewModel ViewModel { get; } = new();

    public void SetNet(Net net, ProjectData? design)
    {
        Title = net.Name;
        Ports.Clear();
        foreach (Port port in net.Ports)
            Ports.Add(new PortViewModel(port, net.Name));

        var tests = design?.Tests.Where(t => t.Locations.Any(l => l.LocationType == LocationType.Net && l.ID == net.ID)).ToList() ?? new();
        ViewModel.SetTests(tests, design);
    }
}
