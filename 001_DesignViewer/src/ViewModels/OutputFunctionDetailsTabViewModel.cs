using System.Collections.ObjectModel;
using System.Linq;
using EVRALIX.Project;
using EVRALIX.Project.Design;

namespace DesignViewer.ViewModels;

/// <summary>
/// Functions tab for one selected port: the functions at the port, and for the chosen function the
/// other ports of the object split into those the port's output depends on (the function's
/// dependency ports listing this port, or listing no port) and the rest.
/// </summary>
public class OutputFunctionDetailsTabViewModel : ViewModelBase
{
    private Port? _port;

    public ObservableCollection<FunctionRowViewModel> Functions { get; } = new();
    public ObservableCollection<PortListItem> Dependencies { get; } = new();
    public ObservableCollection<PortListItem> NonDependencies { get; } = new();

    public void SetData(Port? port, ProjectData? design)
    {
        _port = port;
        Functions.Clear();
        Dependencies.Clear();
        NonDependencies.Clear();
        if (port is null || design is null) return;

        foreach (int id in port.FunctionIDs)
        {
            Function? function = design.Functions.Find(id);
            if (function is not null)
                Functions.Add(new FunctionRowViewModel(function));
        }
    }

    public void OnFunctionSelected(FunctionRowViewModel? row)
    {
        Dependencies.Clear();
        NonDependencies.Clear();
        if (row is null || _port?.ParentObject is null) return;

        var dependencyIDs = row.Function.DepPortIDs
            .Where(d => d.ParentPortIDs.Count == 0 || d.ParentPortIDs.Contains(_port.ID))
            .Select(d => d.DependencyPortID).ToHashSet();
        foreach (Port other in _port.ParentObject.Ports)
        {
            if (other.ID == _port.ID) continue;
            bool isDependency = dependencyIDs.Contains(other.ID);
            (isDependency ? Dependencies : NonDependencies).Add(new PortListItem(other, isDependency));
        }
    }
}
