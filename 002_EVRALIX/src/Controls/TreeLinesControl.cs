using Avalonia;
using Avalonia.Controls;
using Avalonia.Media;

namespace EVRALIX.Controls;

/// <summary>
/// The indent area of a tree cell, 20 wide per level below the top: a vertical line for each
/// ancestor that has siblings after it, and the elbow joining the node to its parent's line.
/// </summary>
public class TreeLinesControl : Control
{
    private const double IndentWidth = 20;
    private static readonly Pen LinePen = new Pen(Brushes.Gray, 1, DashStyle.Dot);

    private readonly AvaloniaTreeGridNode _node;

    public TreeLinesControl(AvaloniaTreeGridNode node, AvaloniaTreeGridView view)
    {
        _node = node;
        Width = node.Level * IndentWidth;
        VerticalAlignment = Avalonia.Layout.VerticalAlignment.Stretch;
    }

    public override void Render(DrawingContext context)
    {
        base.Render(context);
        double h = Bounds.Height;
        int level = _node.Level;
        if (level <= 0 || h <= 0) return;

        // Elbow for the node itself, in the last indent column.
        double x = (level - 1) * IndentWidth + IndentWidth / 2;
        context.DrawLine(LinePen, new Point(x, 0), new Point(x, _node.IsLastSibling ? h / 2 : h));
        context.DrawLine(LinePen, new Point(x, h / 2), new Point(level * IndentWidth, h / 2));

        // Continuing lines of ancestors that have later siblings.
        var ancestor = _node.Parent;
        for (int col = level - 2; col >= 0 && ancestor != null; col--, ancestor = ancestor.Parent)
        {
            if (!ancestor.IsLastSibling)
            {
                double ax = col * IndentWidth + IndentWidth / 2;
                context.DrawLine(LinePen, new Point(ax, 0), new Point(ax, h));
            }
        }
    }
}
