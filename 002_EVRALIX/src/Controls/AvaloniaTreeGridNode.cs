using System.ComponentModel;
using Avalonia.Media;

namespace EVRALIX.Controls;

/// <summary>
/// A row of an AvaloniaTreeGridView: its cells, child nodes and display settings. The view's
/// hidden root node (Level 0) holds the top-level nodes (Level 1).
/// </summary>
public class AvaloniaTreeGridNode : INotifyPropertyChanged
{
    private AvaloniaTreeGridView? _grid;
    private bool _isExpanded;
    private IImage? _image;

    public AvaloniaTreeGridNode()
    {
        Nodes = new AvaloniaTreeGridNodeCollection(this);
    }

    /// <summary>
    /// Creates the root node of a view.
    /// </summary>
    internal AvaloniaTreeGridNode(AvaloniaTreeGridView grid) : this()
    {
        _grid = grid;
    }

    public event PropertyChangedEventHandler? PropertyChanged;

    public AvaloniaTreeGridNodeCollection Nodes { get; }

    public TreeGridCellCollection Cells { get; } = new();

    public AvaloniaTreeGridNode? Parent { get; private set; }

    /// <summary>
    /// The view showing this node, or null while it is not in one.
    /// </summary>
    public AvaloniaTreeGridView? Grid => _grid;

    public int Level => Parent == null ? 0 : Parent.Level + 1;

    public bool HasChildren => Nodes.Count > 0;

    /// <summary>
    /// Only the flag; Expand and Collapse also show or hide the child rows.
    /// </summary>
    public bool IsExpanded
    {
        get => _isExpanded;
        set
        {
            if (_isExpanded == value) return;
            _isExpanded = value;
            OnPropertyChanged(nameof(IsExpanded));
        }
    }

    public IImage? Image
    {
        get => _image;
        set
        {
            if (ReferenceEquals(_image, value)) return;
            _image = value;
            OnPropertyChanged(nameof(Image));
        }
    }

    public IBrush? Foreground { get; set; }

    /// <summary>
    /// A spanning node shows only its tree cell, in semi-bold.
    /// </summary>
    public bool SpanAcrossTable { get; set; }

    public bool ReadOnly { get; set; }

    public object? Tag { get; set; }

    /// <summary>
    /// True when this is the last child of its parent (the tree lines end here).
    /// </summary>
    public bool IsLastSibling => Parent == null || Parent.Nodes.IndexOf(this) == Parent.Nodes.Count - 1;

    public void Expand()
    {
        if (IsExpanded || !HasChildren) return;
        IsExpanded = true;
        _grid?.OnNodeExpanded(this);
    }

    public void Collapse()
    {
        if (!IsExpanded) return;
        IsExpanded = false;
        _grid?.OnNodeCollapsed(this);
    }

    /// <summary>
    /// Sets the parent (null when removed) and passes the parent's view down the subtree.
    /// </summary>
    internal void Attach(AvaloniaTreeGridNode? parent)
    {
        Parent = parent;
        SetGrid(parent?._grid);
    }

    private void SetGrid(AvaloniaTreeGridView? grid)
    {
        _grid = grid;
        foreach (var child in Nodes)
            child.SetGrid(grid);
    }

    protected void OnPropertyChanged(string propertyName)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
}
