/*
 * Wraps one Attr as a bindable row holding its template name, shown text, source label and text
 * colour. The constructor fills Value and Source from the Attr through RefreshFromAttr.
 * SetRedlineState compares the current Value with the Attr's original value, so call it after
 * Value is set.
 */
using Avalonia.Media;
using CommunityToolkit.Mvvm.ComponentModel;
using EVRALIX.Project.Types;

namespace DesignViewer.ViewModels;

public class AttributeRowViewModel : ObservableObject
{
    private static readonly IBrush RedlineBrush = Brushes.Red;
    private static readonly IBrush OriginalBrush = Brushes.Black;

    public Attr Attribute { get; }

    public string Name => Attribute.Template?.Name ?? string.Empty;

    private string _value = string.Empty;
    public string Value
    {
        get => _value;
        set => SetProperty(ref _value, value);
    }

    private string _source = "Default";
    public string Source
    {
        get => _source;
        set => SetProperty(ref _source, value);
    }

    private IBrush _valueForeground = OriginalBrush;
    public IBrush ValueForeground
    {
        get => _valueForeground;
        set => SetProperty(ref _valueForeground, value);
    }

    private bool _hasRedline;
    public bool HasRedline
    {
        get => _hasRedline;
        set => SetProperty(ref _hasRedline, value);
    }

    public AttributeRowViewModel(Attr attr)
    {
        Attribute = attr;
        RefreshFromAttr();
    }

    public void RefreshFromAttr()
    {
        string originalText = Attribute.Value?.ToString() ?? string.Empty;
        // A non-default attribute shows its edited text, or the original when EditedValue is null.
        // A default one shows the original.
        Value = (!Attribute.IsDefault) ? (Attribute.EditedValue ?? originalText) : originalText;
        Source = Attribute.IsDefault ? "Default" : "User-entry";
    }

    public void SetRedlineState(bool isRedlined)
    {
        string originalText = Attribute.Value?.ToString() ?? string.Empty;
        // Redline needs both the request and a real difference, so an edit equal to the original
        // stays black.
        HasRedline = isRedlined && Value != originalText;
        ValueForeground = HasRedline ? RedlineBrush : OriginalBrush;
    }
}
