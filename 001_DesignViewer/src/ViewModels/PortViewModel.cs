using EVRALIX.Project.Design;
using EVRALIX.Project.Design.ports;

namespace DesignViewer.ViewModels;

/// <summary>
/// One port row: the port with its flow direction, its object and, where known, its net.
/// </summary>
public class PortViewModel
{
    public Port Port { get; }

    public PortViewModel(Port port, string netName = "")
    {
        Port = port;
        NetName = netName;
    }

    public string PortID => Port.Name;
    public string PortFlow => Port.PortType.ToXmlString();
    public string Name => Port.ParentObject?.Name ?? string.Empty;
    public string Type => Port.ParentObject?.ObjectType.ToString() ?? string.Empty;
    public string NetName { get; }

    public string PortName => Port.ParentObject is null ? Port.Name : $"{Port.ParentObject.Name}.{Port.Name}";

    public string IconGeometry => "avares://DesignViewer/SvgImages/" + Port.PortType switch
    {
        PortType.Input => "InputPort.svg",
        PortType.Output => "OutputPort.svg",
        PortType.Bidirectional => "BidirectionalPort.svg",
        PortType.Control => "ControlPort.svg",
        _ => "UnusedPort.svg",
    };
}
