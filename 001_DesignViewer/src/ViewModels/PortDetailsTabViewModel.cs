using System.Collections.Generic;
using System.Linq;
using Avalonia.Media;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using DesignViewer.Commenting;
using EVRALIX.Project.Design;
using EVRALIX.Project.Design.ports;

namespace DesignViewer.ViewModels;

/// <summary>
/// Details tab for one selected port: name, flow direction and description, each editable as a
/// redline. The flow direction is proposed as the port type's XML string.
/// </summary>
public partial class PortDetailsTabViewModel : RedlineTabViewModel
{
    private Port? _port;

    [ObservableProperty] private string _name = string.Empty;
    [ObservableProperty] private IBrush _nameForeground = OriginalBrush;
    [ObservableProperty] private bool _nameHasRedline;
    [ObservableProperty] private string _description = string.Empty;
    [ObservableProperty] private IBrush _descriptionForeground = OriginalBrush;
    [ObservableProperty] private bool _descriptionHasRedline;
    [ObservableProperty] private FlowDirectionItem? _selectedFlowDirection;
    [ObservableProperty] private bool _flowDirectionHasRedline;

    public IReadOnlyList<FlowDirectionItem> FlowDirectionOptions { get; } = new[]
    {
        new FlowDirectionItem(PortType.Input, "Input", "InputPort.svg"),
        new FlowDirectionItem(PortType.Output, "Output", "OutputPort.svg"),
        new FlowDirectionItem(PortType.Bidirectional, "Bidirectional", "BidirectionalPort.svg"),
        new FlowDirectionItem(PortType.Control, "Control", "ControlPort.svg"),
        new FlowDirectionItem(PortType.Unused, "Unused", "UnusedPort.svg"),
    };

    /// <summary>The dot on the flow direction revert button.</summary>
    public new IBrush RedlineBrush => RedlineTabViewModel.RedlineBrush;

    protected override (eXpressCommentEntityType Type, int ID, string Name)? Entity
        => _port is null ? null : (eXpressCommentEntityType.Port, _port.ID, _port.Name);

    private string Flow => _port?.PortType.ToXmlString() ?? string.Empty;

    public void SetPort(Port? port)
    {
        _port = port;
        Loading = true;
        Name = LoadField("Name", port?.Name, v => NameForeground = v, v => NameHasRedline = v);
        Description = LoadField("Description", port?.Description, v => DescriptionForeground = v, v => DescriptionHasRedline = v);
        SelectedFlowDirection = FindFlow(LoadField("FlowDirection", Flow, _ => { }, v => FlowDirectionHasRedline = v));
        Loading = false;
    }

    private FlowDirectionItem? FindFlow(string xml) => FlowDirectionOptions.FirstOrDefault(f => f.PortType.ToXmlString() == xml);

    partial void OnNameChanged(string value) => FieldEdited("Name", string.Empty, _port?.Name, value, v => NameForeground = v, v => NameHasRedline = v);
    partial void OnDescriptionChanged(string value) => FieldEdited("Description", string.Empty, _port?.Description, value, v => DescriptionForeground = v, v => DescriptionHasRedline = v);
    partial void OnSelectedFlowDirectionChanged(FlowDirectionItem? value) => FieldEdited("FlowDirection", string.Empty, Flow, value?.PortType.ToXmlString(), _ => { }, v => FlowDirectionHasRedline = v);

    [RelayCommand] private void RevertName() => RevertField("Name", string.Empty, _port?.Name, v => Name = v, v => NameForeground = v, v => NameHasRedline = v);
    [RelayCommand] private void RevertDescription() => RevertField("Description", string.Empty, _port?.Description, v => Description = v, v => DescriptionForeground = v, v => DescriptionHasRedline = v);
    [RelayCommand] private void RevertFlowDirection() => RevertField("FlowDirection", string.Empty, Flow, v => SelectedFlowDirection = FindFlow(v), _ => { }, v => FlowDirectionHasRedline = v);
}
