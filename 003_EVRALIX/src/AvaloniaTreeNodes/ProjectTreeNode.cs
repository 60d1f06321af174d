/*
 * Represents a node in a project tree for an Avalonia view: each node keeps its parent, a display
 * name, an arbitrary tag object and an observable list of children. Expanding a node raises
 * PropertyChanged and then calls the Expanded callback, so a caller can react when the node opens.
 * The node's depth comes from walking its parent links. Its icon path comes from ImageIndex,
 * combined for folder types with whether the node has children and is expanded.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using EVRALIX.Controls.GridView;

namespace EVRALIX.AvaloniaTreeNodes;

public class ProjectTreeNode : INotifyPropertyChanged
{
    /// <summary>
    /// Prefix of Avalonia resource URIs; each icon path in IconKey appends a file name to it.
    /// </summary>
    private static readonly string SvgBase = "avares://Run_Time_Authoring_Tool/SvgImages/";
    private bool _isExpanded;

    private static readonly ProjectTreeNode Placeholder = new ProjectTreeNode(null, string.Empty, null);


    /// <summary>
    /// Parent is null for a root node; the children list starts empty and IsBuilt starts true.
    /// </summary>
    public ProjectTreeNode(ProjectTreeNode parent, string name, object tag = null)
    {
        Parent = parent;
        Name = name;
        Tag = tag;
        Children = new ObservableCollection<ProjectTreeNode>();
        IsBuilt = true;
    }
    
    public ProjectTreeNode Parent { get; private set; }

    public string Name { get; set; }

    public object Tag { get; set; }

    public ObservableCollection<ProjectTreeNode> Children { get; }
    
    public bool IsExpanded
    {
        get => _isExpanded;
        set
        {
            // Setting the same value returns here, so neither PropertyChanged nor the Expanded
            // callback fires a second time.
            if (_isExpanded == value)
                return;
            _isExpanded = value;
            OnPropertyChanged(nameof(IsExpanded));
            // The callback runs only on a change to true, after the PropertyChanged notification;
            // collapsing invokes nothing.
            if (value)
                Expanded?.Invoke(this);
        }
    }

    public event PropertyChangedEventHandler? PropertyChanged;

    private void OnPropertyChanged(string propertyName)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }


    /// <summary>
    /// A single assignable delegate rather than an event, so assigning a new one replaces the
    /// previous handler.
    /// </summary>
    public Action<ProjectTreeNode> Expanded
    {
        get;
        set;
    }
    
    public ImageIndexValue ImageIndex { get; set; }

    /// <summary>
    /// Counts parent links up to the root: a root gives 0, its child 1, a grandchild 2.
    /// </summary>
    public int Level
    {
        get
        {
            var level = 0;
            var node = this;
            while (node?.Parent != null)
            {
                level++;
                node = node.Parent;
            }

            return level;
        }
    }
    /// <summary>
    /// Recomputed on each read. The three folder values share one rule: with children, the open or
    /// closed icon follows IsExpanded; with none, the empty-folder icon is used. Test group folders
    /// follow IsExpanded alone, and any other value falls back to the closed folder.
    /// </summary>
    public string IconKey
    {
        get
        {
            return ImageIndex switch
            {
                ImageIndexValue.FolderClosed => Children.Count > 0
                    ? (IsExpanded ? SvgBase + "FolderOpen16.svg" : SvgBase + "FolderClosed16.svg")
                    : SvgBase + "EmptyFolder16.svg",
                ImageIndexValue.FolderOpen => Children.Count > 0
                    ? (IsExpanded ? SvgBase + "FolderOpen16.svg" : SvgBase + "FolderClosed16.svg")
                    : SvgBase + "EmptyFolder16.svg",
                ImageIndexValue.FolderEmpty => Children.Count > 0
                    ? (IsExpanded ? SvgBase + "FolderOpen16.svg" : SvgBase + "FolderClosed16.svg")
                    : SvgBase + "EmptyFolder16.svg",
                ImageIndexValue.Project => SvgBase + "RTAT_ICON16.svg",
                ImageIndexValue.Diagnostic => SvgBase + "Session16.svg",
                ImageIndexValue.Component => SvgBase + "Component16.svg",
                ImageIndexValue.MultiObjectItem => SvgBase + "moitem.svg",
                ImageIndexValue.Assembly => SvgBase + "assembly.svg",
                ImageIndexValue.Function => SvgBase + "Function.svg",
                ImageIndexValue.FailureMode => SvgBase + "FailureMode.svg",
                ImageIndexValue.FaultGroup => SvgBase + "FaultGroup.svg",
                ImageIndexValue.Test => SvgBase + "Test16.svg",
                ImageIndexValue.List => SvgBase + "list.svg",
                ImageIndexValue.TestGroupFolderClosed => this.IsExpanded ? (SvgBase + "test-folder-open.svg") : (SvgBase + "test-folder-closed.svg"),
                ImageIndexValue.TestGroupFolderOpen => this.IsExpanded ? (SvgBase + "test-folder-open.svg") : (SvgBase + "test-folder-closed.svg"),

                ImageIndexValue.Session => SvgBase + "Session2-16.svg",
                ImageIndexValue.ViewCategory => SvgBase + "images.svg",
                ImageIndexValue.DesignView => SvgBase + "eXpress.svg",
                ImageIndexValue.ImageView => SvgBase + "image.svg",
                ImageIndexValue.PDF => SvgBase + "document-pdf.svg",
                ImageIndexValue.Overlay => SvgBase + "Overlay.svg",

                ImageIndexValue.Documents => SvgBase + "documents.svg",
                ImageIndexValue.Document => SvgBase + "document-text-picture.svg",
                _ => SvgBase + "FolderClosed16.svg",
            };
        }
    }

    /// <summary>
    /// Is Built
    /// </summary>
    public bool IsBuilt { get; set; }
}
