/*
 * A node of a displayable redline tree, carrying a label, an arbitrary associated entity, an
 * optional comment object, an icon path and a text brush, with observable children for nesting.
 */
using System.Collections.ObjectModel;
using DesignViewer.Commenting;
using Avalonia.Media;

namespace DesignViewer.ViewModels;

public class RedlineTreeNode
{
    public string Text { get; set; } = string.Empty;
    public object? Entity { get; set; }
    public eXpressComment? Redline { get; set; }
    public string IconPath { get; set; } = string.Empty;
    public IBrush TextBrush { get; set; } = Brushes.Black;
    public ObservableCollection<RedlineTreeNode> Children { get; } = new();

    public RedlineTreeNode(string text, object? entity, eXpressComment? redline, string iconPath)
    {
        // Blank or whitespace labels become "<Untitled>"; the Text setter itself accepts any
        // value.
        Text = !string.IsNullOrWhiteSpace(text) ? text : "<Untitled>";
        Entity = entity;
        Redline = redline;
        IconPath = iconPath;
    }

    public RedlineTreeNode(string text, object? entity, eXpressComment? redline, string iconPath, IBrush textBrush)
        : this(text, entity, redline, iconPath)
    {
        // Chains to the base constructor, then replaces the default black brush.
        TextBrush = textBrush;
    }
}
