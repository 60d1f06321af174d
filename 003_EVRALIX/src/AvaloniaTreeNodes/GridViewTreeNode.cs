/*
 * Bindable tree node holding a name, a GridContextItem and child nodes, with checked and expanded
 * flags that raise PropertyChanged only when their value actually changes, so a bound view can
 * react.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using EVRALIX.Controls.GridView;

namespace EVRALIX.AvaloniaTreeNodes;

public class GridViewTreeNode : INotifyPropertyChanged
{
    private bool _isExpanded;
    private bool _isChecked;

    public bool IsChecked
    {
        get => _isChecked;
        set
        {
            if (_isChecked != value)
            {
                _isChecked = value;
                OnPropertyChanged(nameof(IsChecked));
            }
        }
    }

    public bool IsExpanded
    {
        get => _isExpanded;
        set
        {
            if (_isExpanded != value)
            {
                _isExpanded = value;
                OnPropertyChanged(nameof(IsExpanded));
            }
        }
    }

    public string Name { get; set; } = string.Empty;
    public GridContextItem Item { get; set; } = new GridContextItem();
    public ObservableCollection<GridViewTreeNode> Children { get; set; } = new ObservableCollection<GridViewTreeNode>(); 

    public event PropertyChangedEventHandler? PropertyChanged;

    protected virtual void OnPropertyChanged(string propertyName)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
    
    /// <summary>
    /// Returns true only when the node was collapsed and is now expanded, which also raises
    /// PropertyChanged for IsExpanded; an already expanded node is left as it is and gives false.
    /// </summary>
    public bool Expand()
    {
        if (!IsExpanded)
        {
            IsExpanded = true;
            return true;
        }

        return false;
    }
}
