using System.ComponentModel;

namespace EVRALIX.Controls;

/// <summary>
/// One value of a tree grid node; the grid's cell controls follow Value through PropertyChanged.
/// </summary>
public class TreeGridCell : INotifyPropertyChanged
{
    private object? _value;

    public event PropertyChangedEventHandler? PropertyChanged;

    public object? Value
    {
        get => _value;
        set
        {
            if (Equals(_value, value)) return;
            _value = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Value)));
        }
    }

    /// <summary>
    /// A read-only cell is shown but not edited.
    /// </summary>
    public bool ReadOnly { get; set; }
}
