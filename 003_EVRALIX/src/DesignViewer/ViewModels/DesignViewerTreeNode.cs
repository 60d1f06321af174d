/*
 * A view-model node for a hierarchical tree view that holds display text, an arbitrary tag object,
 * and selection and expansion state, and picks an icon URI from the tag's runtime type. Children
 * can be filled lazily: SetLazy stores a loader and inserts a shared placeholder so the node shows
 * an expander, and the first change of IsExpanded to true runs that loader once. Changes are
 * raised through ObservableObject, and IconPath is also re-raised when IconOverride or IsExpanded
 * changes, because the computed icon depends on both. Level walks the Parent chain on every read
 * to give the node's depth.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using EVRALIX.Project.Design;
using EVRALIX.Project.Design.ports;
using EVRALIX.Project.Maintenance;
using EVRALIX.Project.Tests;
using System;
using System.Collections.ObjectModel;

namespace DesignViewer.ViewModels
{

    /// <summary>
    /// Tree view node class
    /// </summary>
    public class DesignViewerTreeNode : ObservableObject
    {
        private string _iconOverride;

        private bool _isExpanded;
        private bool _isSelected;
        /// <summary>
        /// One shared, text-less, tag-less instance that SetLazy puts into the Children of every
        /// lazy node, so the same object can sit in several collections until each node's loader
        /// clears it out.
        /// </summary>
        private static readonly DesignViewerTreeNode Placeholder = new(parent:null, string.Empty);
        public DesignViewerTreeNode Parent { get; set; }
        /// <summary>
        /// Set by SetLazy and cleared to null after it runs, so a non-null value means a load is
        /// still pending.
        /// </summary>
        private Action<DesignViewerTreeNode> _loadChildren;
        private bool _childrenLoaded;
        public int Level
        {
            get
            {
                // Counts Parent hops up to the root, e.g. root gives 0, its child 1, a grandchild
                // 2; the value is recomputed on each read, not stored.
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
        /// Gets the text that appears in the TreeView
        /// </summary>
        public string Text { get; }

        /// <summary>
        /// Tag object to associate with the tree view item
        /// </summary>
        public object Tag { get; }

        /// <summary>
        /// Override the default icon (if needed)
        /// </summary>
        public string IconOverride
        {
            get => _iconOverride;
            set
            {
                // SetProperty returns true only when the value actually changes; IconPath has no
                // backing field, so its change must be raised by hand.
                if (SetProperty(ref _iconOverride, value))
                    OnPropertyChanged(nameof(IconPath));
            }
        }



        /// <summary>
        /// Starts black and is switched by the IsSelected setter.
        /// </summary>
        private Avalonia.Media.IBrush _textBrush = Avalonia.Media.Brushes.Black; // White or Black

        public Avalonia.Media.IBrush TextBrush
        {
            get => _textBrush;
            set => SetProperty(ref _textBrush, value);
        }


        /// <summary>
        /// Gets the list of child nodes associated with this node
        /// </summary>
        public ObservableCollection<DesignViewerTreeNode> Children { get; } = new();

        /// <summary>
        /// Gets a boolean value indicating whether or not the node is in the expanded state
        /// </summary>
        public bool IsExpanded
        {
            get => _isExpanded;
            set
            {
                // Only a real change raises IconPath, since folder and test-group icons have open
                // and closed variants; the loader runs only when expanding and a load is still
                // pending.
                if (SetProperty(ref _isExpanded, value))
                {
                    OnPropertyChanged(nameof(IconPath));
                    if (value && _loadChildren != null)
                    {
                        LoadChildrenOnce();
                    }
                }
            }
        }

        /// <summary>
        /// Gets a boolean value indicating if the tree node is selected
        /// </summary>
        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                // SetProperty raises a change only if the value differs, but the brush line below
                // runs on every assignment.
                SetProperty(ref _isSelected, value);
                // White text when selected, black otherwise; the TextBrush setter itself skips
                // notifying if the brush is unchanged.
                TextBrush = _isSelected ? Avalonia.Media.Brushes.White : Avalonia.Media.Brushes.Black;
            }
        }

        /// <summary>
        /// Constructor for tree node class
        /// </summary>
        /// <param name="parent">The parent tree node of this one</param>
        /// <param name="text"></param>
        /// <param name="tag">The tag, if any, object associated with this node</param>
        public DesignViewerTreeNode(DesignViewerTreeNode parent, string text, object tag = null)
        {
            Parent = parent;
            Text = text;
            Tag = tag;
        }

        /// <summary>
        /// Arms lazy loading: existing children are discarded and replaced by the placeholder;
        /// calling it again after a load re-arms the node so the next expand loads afresh.
        /// </summary>
        public void SetLazy(Action<DesignViewerTreeNode> loader)
        {
            _loadChildren = loader;
            _childrenLoaded = false;
            Children.Clear();
            Children.Add(Placeholder);
        }

        private void LoadChildrenOnce()
        {
            // Guards against running the loader twice if expansion toggles again.
            if (_childrenLoaded)
            {
                return;
            }

            // The flag is set and the placeholder removed before the loader runs, so the loader,
            // which receives this node, adds real children to an empty collection; clearing the
            // delegate afterwards means collapsing and re-expanding does not reload.
            _childrenLoaded = true;
            Children.Clear();
            _loadChildren?.Invoke(this);
            _loadChildren = null;
        }

        /// <summary>
        /// Gets the icon path for this node
        /// </summary>
        public string IconPath
        {
            get
            {
                // An override wins over every type check below, including the null-tag folder
                // case.
                if(_iconOverride != null)
                    return _iconOverride;
                
                // A null tag is treated as a plain folder; the open or closed image follows
                // IsExpanded.
                if (Tag == null)
                {// Its a component folder 
                    return IsExpanded ? "avares://DesignViewer/SvgImages/FolderOpen16.svg" : "avares://DesignViewer/SvgImages/FolderClosed16.svg";
                }

                string result;

                // Is it a Design Object?
                var designTag = Tag as DesignObject;
                // DesignObject subtypes are checked first, in this order: AnnoObject, IoObject,
                // IItemObject; any other DesignObject returns an empty string immediately and
                // never reaches the Test, Net or later checks.
                if (designTag != null )
                {
                    if (designTag is AnnoObject)
                    {
                        result = "avares://DesignViewer/SvgImages/Annotations.svg";
                    }
                    else if (designTag is IoObject ioTag)
                    { 
                        // Any FlagType other than the three listed falls back to the unused-port
                        // image.
                        switch (ioTag.FlagType)
                        {
                            case FlagType.Input:
                                result = "avares://DesignViewer/SvgImages/InputFlag.svg";
                                break;
                            case FlagType.Output:
                                result = "avares://DesignViewer/SvgImages/OutputFlag.svg";
                                break;
                            case FlagType.Bidirectional:
                                result = "avares://DesignViewer/SvgImages/BidirectionalFlag.svg";
                                break;
                            default:
                                result = "avares://DesignViewer/SvgImages/UnusedPort.svg";
                                break;
                        }
                    }
                    else if (designTag is IItemObject itemTag) // item or assembly
                    {
                        // Assembly is checked before the multi-object case, so an assembly never
                        // gets the multi-object image.
                        if (itemTag.IsAssembly)
                        {
                            result = "avares://DesignViewer/SvgImages/assembly.svg";
                        }
                        else if (itemTag is Item { Objects.Count: > 1 } _)
                        {
                            result = "avares://DesignViewer/SvgImages/moitem.svg";
                        }
                        else
                        {
                            result = "avares://DesignViewer/SvgImages/Component16.svg";
                        }
                    }
                    else
                    {
                        return string.Empty;
                    }
                }
                // Is it a test or Net?
                else if( Tag is Test test )
                {
                    // A test with no Procedure gets the generic test image; otherwise the image
                    // follows the procedure's TreeTestType.
                    if( test.Procedure == null)
                        result = "avares://DesignViewer/SvgImages/Test16.svg";
                    else
                    {
                        // Several types share images: DiagnosticProc and MultipleOutcome reuse
                        // GroupTest, and TemplateBased matches the fallback Test16 used for any
                        // unlisted type.
                        result = test.Procedure.TreeTestType switch
                        {
                            TestType.Operational => "avares://DesignViewer/SvgImages/OpTest.svg",
                            TestType.UserInitiated => "avares://DesignViewer/SvgImages/UserInitTest.svg",
                            TestType.Probe => "avares://DesignViewer/SvgImages/ProbeTest.svg",
                            TestType.Signature => "avares://DesignViewer/SvgImages/SigTest.svg",
                            TestType.Inspection => "avares://DesignViewer/SvgImages/InspectTest.svg",
                            TestType.Hierarchical => "avares://DesignViewer/SvgImages/HierTest.svg",
                            TestType.Group => "avares://DesignViewer/SvgImages/GroupTest.svg",
                            TestType.Effect => "avares://DesignViewer/SvgImages/efftest.svg",
                            TestType.BIT => "avares://DesignViewer/SvgImages/BITTest.svg",
                            TestType.TemplateBased => "avares://DesignViewer/SvgImages/Test16.svg",
                            TestType.DiagnosticProc => "avares://DesignViewer/SvgImages/GroupTest.svg",
                            TestType.MultipleOutcome => "avares://DesignViewer/SvgImages/GroupTest.svg",
                            _ => "avares://DesignViewer/SvgImages/Test16.svg"
                        };
                    }
                }
                else if( Tag is Net )
                {
                    result = "avares://DesignViewer/SvgImages/net.svg";
                }
                else if (Tag is MaintenanceProcedure)
                {
                    result = "avares://DesignViewer/SvgImages/FaultGroup.svg";
                }
                else if (Tag is DesignState )// assume internal model view
                {
                    result = "avares://DesignViewer/SvgImages/DesignState.svg";
                }
                else if (Tag is Port port)
                {
                    // Chosen by PortType; any unlisted value gets the unused-port image.
                    result = port.PortType switch
                    {
                        PortType.Input => "avares://DesignViewer/SvgImages/InputPort.svg",
                        PortType.Output => "avares://DesignViewer/SvgImages/OutputPort.svg",
                        PortType.Bidirectional => "avares://DesignViewer/SvgImages/BidirectionalPort.svg",
                        PortType.Control => "avares://DesignViewer/SvgImages/ControlPort.svg",
                        _ => "avares://DesignViewer/SvgImages/UnusedPort.svg"
                    };
                }
                else if (Tag is Function)
                {
                    result = "avares://DesignViewer/SvgImages/Function.svg";
                }
                else if (Tag is FailureMode)
                {
                    result = "avares://DesignViewer/SvgImages/FailureMode.svg";
                }
                else if( Tag is TestGroup group )
                {
                    // Each usage has its own open and closed folder pair chosen by IsExpanded; an
                    // unlisted usage uses the same plain folder pair as a null tag.
                    switch (group.Usage)
                    {
                        case TestGroupUsage.FaultDetectionAndIsolation:
                            result = IsExpanded ? "avares://DesignViewer/SvgImages/DetAndIsoFolderOpen16.svg" : "avares://DesignViewer/SvgImages/DetAndIsoFolder16.svg";
                            break;
                        case TestGroupUsage.FaultDetectionOnly:
                            result = IsExpanded ? "avares://DesignViewer/SvgImages/DetectionFolderOpen16.svg" : "avares://DesignViewer/SvgImages/DetectionFolder16.svg";
                            break;
                        case TestGroupUsage.FaultIsolationOnly:
                            result = IsExpanded ? "avares://DesignViewer/SvgImages/IsolationFolderOpen16.svg" : "avares://DesignViewer/SvgImages/IsolationFolder16.svg";
                            break;
                        case TestGroupUsage.PrognosticsOnly:
                            result = IsExpanded ? "avares://DesignViewer/SvgImages/ProgFolderOpen16.svg" : "avares://DesignViewer/SvgImages/ProgFolder16.svg";
                            break;
                        case TestGroupUsage.TemplateBasedFaultDetection:
                            result = IsExpanded ? "avares://DesignViewer/SvgImages/TempFolderOpen16.svg" : "avares://DesignViewer/SvgImages/TempFolder16.svg";
                            break;
                        case TestGroupUsage.ExplicitInferences:
                            result = IsExpanded ? "avares://DesignViewer/SvgImages/ExInFolderOpen16.svg" : "avares://DesignViewer/SvgImages/ExInFolder16.svg";
                            break;
                        default:
                            result = IsExpanded ? "avares://DesignViewer/SvgImages/FolderOpen16.svg" : "avares://DesignViewer/SvgImages/FolderClosed16.svg";
                            break;
                    }
                }
                else
                {
                    // Any tag type not matched above yields an empty string rather than a default
                    // image.
                    return string.Empty;
                }

                return result;
            }
        }

    }
}
