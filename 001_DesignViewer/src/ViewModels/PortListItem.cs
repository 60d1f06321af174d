using EVRALIX.Project.Design;

namespace DesignViewer.ViewModels;

/// <summary>
/// One port in the dependencies lists of the output function details tab, with the icon of its
/// dependency status.
/// </summary>
public class PortListItem
{
    public Port Port { get; }
    public bool IsDependency { get; }

    public PortListItem(Port port, bool isDependency)
    {
        Port = port;
        IsDependency = isDependency;
    }

    public string InstanceName => Port.Name;

    public string StatusIconPath => IsDependency
        ? "avares://DesignViewer/SvgImages/control-check-box.svg"
        : "avares://DesignViewer/SvgImages/control-check-box-nocheck.svg";
}
