using System.Collections.Generic;
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using EVRALIX.Project;
using EVRALIX.Project.Design;
using EVRALIX.Project.Tests;

namespace DesignViewer.ViewModels;

/// <summary>
/// Properties panel for one I/O flag: name, context, flag type, description, its ports with their
/// nets, and the tests whose pass coverage includes the flag's failure items.
/// </summary>
public partial class IoFlagPanelViewModel : ViewModelBase
{
    [ObservableProperty] private string _title = string.Empty;
    [ObservableProperty] private string _name = string.Empty;
    [ObservableProperty] private string _context = string.Empty;
    [ObservableProperty] private bool _hasContext;
    [ObservableProperty] private string _type = string.Empty;
    [ObservableProperty] private string _description = string.Empty;

    public ObservableCollection<PortViewModel> Ports { get; } = new();
    public TestDetailsPanelViewModel TestDetails { get; } = new();

    public void SetIoObject(IoObject ioObject, ProjectData? design)
    {
        Title = Name = ioObject.Name;
        Context = ioObject.Context ?? string.Empty;
        HasContext = !string.IsNullOrWhiteSpace(Context);
        Type = ioObject.FlagType.ToString();
        Description = ioObject.Description;

        Ports.Clear();
        foreach (Port port in ioObject.Ports)
            Ports.Add(new PortViewModel(port, design?.Nets.Find(port.NetID)?.Name ?? string.Empty));

        TestDetails.SetTests(design is null ? new List<Test>() : design.FindTestsByObjectFailureItemsInPassCoverage(ioObject), design);
    }
}
