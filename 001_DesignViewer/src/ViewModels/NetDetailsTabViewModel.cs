using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Avalonia.Media;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using DesignViewer.Commenting;
using EVRALIX.Draw;
using EVRALIX.Project.Design;

namespace DesignViewer.ViewModels;

/// <summary>
/// Details tab for one selected net: name, colour and segment width, each editable as a redline,
/// and the net's ports.
/// </summary>
public partial class NetDetailsTabViewModel : RedlineTabViewModel
{
    private Net? _net;

    [ObservableProperty] private string _name = string.Empty;
    [ObservableProperty] private IBrush _textForeground = OriginalBrush;
    [ObservableProperty] private bool _hasRedline;
    [ObservableProperty] private string _width = string.Empty;
    [ObservableProperty] private IBrush _widthForeground = OriginalBrush;
    [ObservableProperty] private bool _widthHasRedline;
    [ObservableProperty] private ColorItem? _netColor;
    [ObservableProperty] private bool _colorHasRedline;

    public IReadOnlyList<ColorItem> DistinctColors => ColorItem.LesserExpressColors;
    public ObservableCollection<PortViewModel> Ports { get; } = new();

    /// <summary>The dot on the colour revert button.</summary>
    public IBrush CircleColor => RedlineBrush;

    protected override (eXpressCommentEntityType Type, int ID, string Name)? Entity
        => _net is null ? null : (eXpressCommentEntityType.Net, _net.ID, _net.Name);

    private string Color => _net?.Appearance?.Color.ToXmlString() ?? string.Empty;
    private string SegmentWidth => _net?.Appearance?.SegmentWidth.ToString() ?? string.Empty;

    public void SetNet(Net? net)
    {
        _net = net;
        Ports.Clear();
        foreach (Port port in net?.Ports ?? Enumerable.Empty<Port>())
            Ports.Add(new PortViewModel(port));

        Loading = true;
        Name = LoadField("Name", net?.Name, v => TextForeground = v, v => HasRedline = v);
        Width = LoadField("Width", SegmentWidth, v => WidthForeground = v, v => WidthHasRedline = v);
        NetColor = FindColor(LoadField("Color", Color, _ => { }, v => ColorHasRedline = v));
        Loading = false;
    }

    partial void OnNameChanged(string value) => FieldEdited("Name", string.Empty, _net?.Name, value, v => TextForeground = v, v => HasRedline = v);
    partial void OnWidthChanged(string value) => FieldEdited("Width", string.Empty, SegmentWidth, value, v => WidthForeground = v, v => WidthHasRedline = v);
    partial void OnNetColorChanged(ColorItem? value) => FieldEdited("Color", string.Empty, Color, ToXml(value), _ => { }, v => ColorHasRedline = v);

    [RelayCommand] private void Revert() => RevertField("Name", string.Empty, _net?.Name, v => Name = v, v => TextForeground = v, v => HasRedline = v);
    [RelayCommand] private void RevertWidth() => RevertField("Width", string.Empty, SegmentWidth, v => Width = v, v => WidthForeground = v, v => WidthHasRedline = v);
    [RelayCommand] private void RevertColor() => RevertField("Color", string.Empty, Color, v => NetColor = FindColor(v), _ => { }, v => ColorHasRedline = v);
}
