using EVRALIX.Project.Design.ports;

namespace DesignViewer.ViewModels;

/// <summary>
/// One choice in the port flow direction list: the port type with its label and port icon.
/// </summary>
public class FlowDirectionItem
{
    public PortType PortType { get; }
    public string Label { get; }
    public string IconPath { get; }

    public FlowDirectionItem(PortType portType, string label, string iconName)
    {
        PortType = portType;
        Label = label;
        IconPath = "avares://DesignViewer/SvgImages/" + iconName;
    }
}
