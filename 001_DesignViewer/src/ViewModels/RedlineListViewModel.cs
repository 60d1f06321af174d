/*
 * Drives a redline (review comment) panel with two parts: a tree that groups comments under
 * category nodes by the design entity they target, and a details panel bound to the selected
 * comment. SetData stores the design and its per-model comment collections, subscribes to edits
 * made on the canvas, and calls FillTree to rebuild the tree. Selecting a node runs
 * SetSelectedComment and the property-list steps, which copy the comment's fields into observable
 * properties. The generated On...Changed hooks write user edits back to the comment, and the
 * shared _settingValues flag stops that write-back during programmatic updates. Cleanup detaches
 * the handler that SetData attached.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using Avalonia.Media;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using DesignViewer.Commenting;
using EVRALIX.Project;
using EVRALIX.Project.Design;
using EVRALIX.Project.Maintenance;
using EVRALIX.Project.Tests;

namespace DesignViewer.ViewModels;

public partial class RedlineListViewModel : ObservableObject
{
    /// <summary>
    /// Comment collections, one per model. This stays null until SetData runs, and FillTree returns
    /// early while it is null.
    /// </summary>
    eXpressCommentsCollection _redLines = null!;
    /// <summary>
    /// Design data used to turn element IDs into names and entities. FillTree and the name
    /// resolvers return early when it is null.
    /// </summary>
    ProjectData _design = null!;
    /// <summary>
    /// Object chosen outside this panel. When ContextSelectedIndex is not 0, ShouldIncludeRedline
    /// keeps only the redlines that target it.
    /// </summary>
    object? _selectedObject;
    /// <summary>
    /// Re-entrancy guard. It is set true around programmatic assignments so the generated change
    /// hooks, such as OnCommentTextChanged and OnEditorTextChanged, skip writing the same values
    /// back into the comment.
    /// </summary>
    bool _settingValues;

    RedlineTreeNode? _selectedTreeNode;

    [ObservableProperty]
    private bool _commentFieldsEnabled;

    [ObservableProperty]
    private bool _propertyPanelEnabled;

    /// <summary>
    /// Set when the proposed-value box gains focus and cleared when the current-value box does.
    /// OnEditorTextChanged writes editor text back only while it is true.
    /// </summary>
    bool _editingProposedValue;

    /// <summary>
    /// Comment shown in the details panel. It changes only through SetSelectedComment, which
    /// compares by reference.
    /// </summary>
    eXpressComment? _selectedComment;

    /// <summary>Maps the source data's selected propoerty value to to the current value in the details panel.</summary>
    ProposedValue? _selectedPropertyValue;
    /// <summary>
    /// Entity of the nearest ancestor node (or the node itself) that is an item/object, test,
    /// design comment, net or object state, as found by OnSelectedTreeNodeChanged.
    /// </summary>
    object? _parentObject;

    /// <summary>
    /// Category roots are recreated on every FillTree. Only the roots that received children are
    /// added to TreeNodes.
    /// </summary>
    RedlineTreeNode? _designsNode;
    RedlineTreeNode? _componentsNode;
    RedlineTreeNode? _ioFlagsNode;
    RedlineTreeNode? _annotationsNode;
    RedlineTreeNode? _netsNode;
    RedlineTreeNode? _portsNode;
    RedlineTreeNode? _designStatesNode;
    RedlineTreeNode? _testSetsNode;
    RedlineTreeNode? _objectStatesNode;
    /// <summary>
    /// Blue brush shared by all category folder nodes and created once per type.
    /// </summary>
    static readonly Avalonia.Media.IBrush CategoryBrush = new SolidColorBrush(Colors.Blue);

    /// <summary>Tree nodes shown in the TreeView.</summary>
    public ObservableCollection<RedlineTreeNode> TreeNodes { get; } = new();

    /// <summary>Currently selected tree node — drives the details panel.</summary>
    public RedlineTreeNode? SelectedTreeNode
    {
        get => _selectedTreeNode;
        set
        {
            // SetProperty returns false when the same node is assigned again, so reselecting it
            // does not refresh the details panel.
            if (SetProperty(ref _selectedTreeNode, value))
            {
                OnSelectedTreeNodeChanged();
            }
        }
    }

    /// <summary>
    /// Index 0 shows every redline; any other index filters to the selected object. The default of
    /// 1 starts in filtered mode, and any change rebuilds the tree through
    /// OnContextSelectedIndexChanged.
    /// </summary>
    [ObservableProperty] private int _contextSelectedIndex = 1;
    [ObservableProperty] private string _commentText = string.Empty;
    [ObservableProperty] private string _commentLabel = string.Empty;
    /// <summary>
    /// A value of -1 means no entry is selected in the combo. SetSelectedComment leaves it at -1
    /// when no comment is selected or the comment's value is not in the item list.
    /// </summary>
    [ObservableProperty] private int _commentTypeSelectedIndex = -1;
    [ObservableProperty] private int _commentStatusSelectedIndex = -1;
    /// <summary>
    /// These "N/A" strings are the display text when the selected comment has no matching element.
    /// </summary>
    [ObservableProperty] private string _primaryEntityType = "N/A";
    [ObservableProperty] private string _primaryEntityName = "N/A";
    [ObservableProperty] private string _secondaryEntityType = "N/A";
    [ObservableProperty] private string _secondaryEntityName = "N/A";
    [ObservableProperty] private string _modelFilename = "N/A";
    [ObservableProperty] private string _propertyTypeText = "N/A";
    [ObservableProperty] private string _propertyNameText = "N/A";

    /// <summary>
    /// Proposed-value entries for the selected comment. OnSelectedTreeNodeChanged clears the list
    /// and then adds at most one entry, because a comment holds a single ProposedValue.
    /// </summary>
    public ObservableCollection<ProposedValueItem> PropertyItems { get; } = new();

    int _propertySelectedIndex = -1;
    public int PropertySelectedIndex
    {
        get => _propertySelectedIndex;
        set
        {
            // A changed index reloads the current and proposed value texts through
            // OnPropertySelectionChanged.
            if (SetProperty(ref _propertySelectedIndex, value))
            {
                OnPropertySelectionChanged();
            }
        }
    }

    [ObservableProperty] private string _currentValueText = string.Empty;
    [ObservableProperty] private string _proposedValueText = string.Empty;
    [ObservableProperty] private string _editorText = string.Empty;
    /// <summary>
    /// The editor starts read-only. It becomes editable when the proposed value is focused or a
    /// property entry is selected.
    /// </summary>
    [ObservableProperty] private bool _editorIsReadOnly = true;

    public ObservableCollection<CommentTypeItem> CommentTypeItems { get; } = new();
    public ObservableCollection<CommentStatusItem> CommentStatusItems { get; } = new();

    /// <summary>
    /// Lookup tables keyed by element ID. They let FillTree reuse one node per item, object, net,
    /// test group, test and flat object state when several redlines target the same entity, and
    /// every rebuild clears them.
    /// </summary>
    readonly SortedList<long, RedlineTreeNode> _itemNodes = new();
    readonly SortedList<long, RedlineTreeNode> _itemObjectNodes = new();
    readonly SortedList<long, RedlineTreeNode> _netNodes = new();
    readonly SortedList<long, RedlineTreeNode> _testGroupNodes = new();
    readonly SortedList<long, RedlineTreeNode> _testNodes = new();
    readonly SortedList<long, RedlineTreeNode> _objectStateNodes = new();

    /// <summary>
    /// The combo sources are filled once here, so indices into them stay stable for the life of the
    /// view model.
    /// </summary>
    public RedlineListViewModel()
    {
        PopulateCommentTypeItems();
        PopulateCommentStatusItems();
    }

    /// <summary>
    /// Stores the document's design and comments plus the external selection, then rebuilds the
    /// tree. The handler attached here stays attached until Cleanup removes it.
    /// </summary>
    public void SetData(DesignDocumentViewModel document, object? selectedObject)
    {
        _design = document.Design;
        _redLines = document.RedLines;
        _selectedObject = selectedObject;
        // The canvas handler is attached only when the document supplies a comment collection.
        if (_redLines != null)
        {
            _redLines.CommentChangedFromPanel += OnCommentChangedFromPanel;
        }
        FillTree();
    }

    /// <summary>
    /// Detaches the canvas handler so the comment collection stops calling into this view model.
    /// </summary>
    public void Cleanup()
    {
        if (_redLines != null)
        {
            _redLines.CommentChangedFromPanel -= OnCommentChangedFromPanel;
        }
    }

    /// <summary>
    /// Builds the type combo items from the CommentType values in the order Enum.GetValues returns
    /// them, skipping CommentNone. Each label is the XML name, or the enum name when the XML name
    /// is null or empty.
    /// </summary>
    void PopulateCommentTypeItems()
    {
        foreach (CommentType t in Enum.GetValues(typeof(CommentType)))
        {
            if (t == CommentType.CommentNone)
            {
                continue;
            }
            string text = CommentTypeClass.ToXmlString(t);
            if (string.IsNullOrEmpty(text))
            {
                text = t.ToString();
            }
            CommentTypeItems.Add(new CommentTypeItem(text, t));
        }
    }

    /// <summary>
    /// Same scheme as the type list: one item per CommentStatus value except None, labelled by the
    /// XML name or, failing that, the enum name.
    /// </summary>
    void PopulateCommentStatusItems()
    {
        foreach (CommentStatus s in Enum.GetValues(typeof(CommentStatus)))
        {
            if (s == CommentStatus.None)
            {
                continue;
            }
            string text = CommentStatusClass.ToXmlString(s);
            if (string.IsNullOrEmpty(text))
            {
                text = s.ToString();
            }
            CommentStatusItems.Add(new CommentStatusItem(text, s));
        }
    }

    /// <summary>
    /// Raised when the canvas edits a redline. A change to the property currently selected here
    /// only refreshes its text. A change to the selected comment's "Comment" field updates the comment text, which in
    /// turn writes back through OnCommentTextChanged unless it is unchanged. Any other change
    /// rebuilds the whole tree.
    /// </summary>
    void OnCommentChangedFromPanel(object sender, CommentChangedArgs e)
    {
        // Design Canvas changed values.  Update the details panel if matching data exists.
        if (!ReferenceEquals(e.ProposedValue, _selectedPropertyValue))
        {
            // A canvas edit to the selected comment's own "Comment" field is pushed into
            // CommentText, and OnCommentTextChanged then writes it back only if it differs.
            if (e.ProposedValue?.FieldName == "Comment" && ReferenceEquals(e.ProposedValue, _selectedComment?.ProposedValue))
            {
                CommentText = e.ProposedValue.NewValue;
            }
            else
            {
                // Any other external change can alter labels or grouping, so the whole tree is
                // rebuilt. FillTree then reselects the previously selected comment by GlobalID.
                FillTree();
            }
        }
        else if (_selectedPropertyValue != null)
        {
            // The guard stops OnEditorTextChanged from sending the value just received straight
            // back to the collection.
            _settingValues = true;
            ProposedValueText = EditorText = _selectedPropertyValue.NewValue!;
            _settingValues = false;
        }
    }

    /// <summary>
    /// Shows the current value in the shared editor as read-only text. Clearing
    /// _editingProposedValue blocks any write-back from the editor.
    /// </summary>
    public void OnCurrentValueFocused()
    {
        _settingValues = true;
        EditorText = CurrentValueText;
        EditorIsReadOnly = true;
        _editingProposedValue = false;
        _settingValues = false;
    }

    /// <summary>
    /// Loads the proposed value into the editor and makes it editable. From then on, typing updates
    /// the proposed value through OnEditorTextChanged.
    /// </summary>
    public void OnProposedValueFocused()
    {
        _settingValues = true;
        EditorText = ProposedValueText;
        EditorIsReadOnly = false;
        _editingProposedValue = true;
        _settingValues = false;
    }

    /// <summary>
    /// Copies the comment's fields into the details properties under _settingValues so the
    /// generated hooks don't write them back into the same comment. Passing null resets every field
    /// to its placeholder, and passing the current comment returns at once.
    /// </summary>
    void SetSelectedComment(eXpressComment? comment)
    {
        if (ReferenceEquals(_selectedComment, comment))
        {
            return;
        }

        _selectedComment = comment;
        _settingValues = true;

        if (_selectedComment != null)
        {
            CommentText = _selectedComment.CommentText;
            CommentLabel = _selectedComment.Label ?? string.Empty;
            CommentFieldsEnabled = true;

            // Linear search through the type items. The index stays -1 when the comment's type is
            // not in the list; CommentNone, for instance, is excluded from it.
            int typeIndex = -1;
            for (int i = 0; i < CommentTypeItems.Count; i++)
            {
                if (CommentTypeItems[i].Value == _selectedComment.Type)
                {
                    typeIndex = i;
                    break;
                }
            }
            CommentTypeSelectedIndex = typeIndex;

            int statusIndex = -1;
            for (int i = 0; i < CommentStatusItems.Count; i++)
            {
                if (CommentStatusItems[i].Value == _selectedComment.Status)
                {
                    statusIndex = i;
                    break;
                }
            }
            CommentStatusSelectedIndex = statusIndex;

            // The primary element is the entity the comment targets. The secondary element, when
            // present, is read as a related element whose kind depends on the primary type (see
            // ResolveSecondaryEntityType).
            CommentElement? primary = _selectedComment.PrimaryElement;
            CommentElement? secondary = _selectedComment.SecondaryElement;

            if (primary != null)
            {
                PrimaryEntityType = primary.ElementType.ToString();
                PrimaryEntityName = ResolvePrimaryElementName(primary);
                SetPropertyTypeFromElement(primary);

                var pv = _selectedComment.ProposedValue;
                if (pv != null)
                {
                    // Attribute fields are shown with a leading "@"; for example, a field named
                    // Weight appears as "@Weight".
                    PropertyNameText = pv.FieldType == FieldType.Attribute
                        ? "@" + pv.FieldName
                        : pv.FieldName;
                }
                else
                {
                    PropertyNameText = string.Empty;
                }
            }
            else
            {
                // Without a primary element, PropertyTypeText and PropertyNameText keep whatever
                // values they held before.
                PrimaryEntityType = "N/A";
                PrimaryEntityName = "N/A";
            }

            if (secondary != null)
            {
                // The resolvers accept a null primary and then return "N/A".
                SecondaryEntityType = ResolveSecondaryEntityType(primary, secondary);
                SecondaryEntityName = ResolveSecondaryElementName(primary, secondary);
            }
            else
            {
                SecondaryEntityType = "N/A";
                SecondaryEntityName = "N/A";
            }

            ModelFilename = _selectedComment.ModelFilename ?? "N/A";
        }
        else
        {
            CommentText = string.Empty;
            CommentLabel = string.Empty;
            CommentFieldsEnabled = false;
            CommentTypeSelectedIndex = -1;
            CommentStatusSelectedIndex = -1;
            // Placeholder shown in the property-type label when no redline is selected.
            PropertyTypeText = "No Redline Selected";
            PropertyNameText = string.Empty;
            PrimaryEntityType = "N/A";
            PrimaryEntityName = "N/A";
            SecondaryEntityType = "N/A";
            SecondaryEntityName = "N/A";
            ModelFilename = "N/A";
        }

        _settingValues = false;
    }

    /// <summary>
    /// Maps the element type to the panel heading. FaultTemplate and MaintenancePlan share one
    /// heading, and unlisted types show "N/A".
    /// </summary>
    void SetPropertyTypeFromElement(CommentElement primaryElement)
    {
        if (primaryElement == null)
        {
            return;
        }
        PropertyTypeText = primaryElement.ElementType switch
        {
            eXpressCommentEntityType.Design => "Design Comments",
            eXpressCommentEntityType.Component => "Object Details",
            eXpressCommentEntityType.IOFlag => "I/O Flag Details",
            eXpressCommentEntityType.Port => "Port Details",
            eXpressCommentEntityType.Net => "Net Details",
            eXpressCommentEntityType.Function => "Function Details",
            eXpressCommentEntityType.ObjectState => "Object State Details",
            eXpressCommentEntityType.DesignState => "Design State Details",
            eXpressCommentEntityType.FailureMode => "Failure Mode Details",
            eXpressCommentEntityType.Annotation => "Annotation Details",
            eXpressCommentEntityType.TestSet => "Test Group Details",
            eXpressCommentEntityType.Test => "Test Details",
            eXpressCommentEntityType.FaultTemplate or eXpressCommentEntityType.MaintenancePlan => "Fault Group Details",
            _ => "N/A",
        };
    }

    /// <summary>
    /// Looks up the entity's display name in the design collection that matches its type. It
    /// returns an empty string when there is no design, the entity is missing, or the type is not
    /// listed (FaultTemplate, for instance). Components use the item or object context name; every
    /// other type uses Name.
    /// </summary>
    string ResolvePrimaryElementName(CommentElement primaryElement)
    {
        if (_design == null)
        {
            return string.Empty;
        }

        // The Component case uses an (int) cast, which in an unchecked context keeps the low 32
        // bits. The other cases use Convert.ToInt32, which throws OverflowException for IDs
        // outside the int range.
        long elementId = primaryElement.ElementID;

        return primaryElement.ElementType switch
        {
            eXpressCommentEntityType.Design =>
                _design.DesignComments.Find(dc => dc.ID == elementId)?.Name ?? string.Empty,

            eXpressCommentEntityType.Component =>
                _design.FindItemOrObjectByID((int)elementId)?.GetContextName() ?? string.Empty,

            eXpressCommentEntityType.IOFlag =>
                _design.IoObjects.Find(Convert.ToInt32(elementId))?.Name ?? string.Empty,

            eXpressCommentEntityType.Port =>
                _design.PortReferences.FindByPortID(Convert.ToInt32(elementId))?.Port?.Name ?? string.Empty,

            eXpressCommentEntityType.Net =>
                _design.Nets.Find(Convert.ToInt32(elementId))?.Name ?? string.Empty,

            eXpressCommentEntityType.Function =>
                _design.Functions.Find(Convert.ToInt32(elementId))?.Name ?? string.Empty,

            eXpressCommentEntityType.ObjectState =>
                _design.ObjectStates.Find(Convert.ToInt32(elementId))?.Name ?? string.Empty,

            eXpressCommentEntityType.DesignState =>
                _design.DesignStates.Find((long)Convert.ToInt32(elementId))?.Name ?? string.Empty,

            eXpressCommentEntityType.FailureMode =>
                _design.FailureModes.Find(Convert.ToInt32(elementId))?.Name ?? string.Empty,

            eXpressCommentEntityType.Annotation =>
                _design.AnnoObjects.Find(Convert.ToInt32(elementId))?.Name ?? string.Empty,

            eXpressCommentEntityType.TestSet =>
                _design.TestGroups.FindByID(Convert.ToInt32(elementId))?.Name ?? string.Empty,

            eXpressCommentEntityType.Test =>
                _design.Tests.FindTestByID(Convert.ToInt32(elementId))?.Name ?? string.Empty,

            eXpressCommentEntityType.MaintenancePlan =>
                _design.MaintenanceProcedures.Find(mp => mp.ID == Convert.ToInt32(elementId))?.Name ?? string.Empty,

            _ => string.Empty
        };
    }

    /// <summary>
    /// The label comes from the primary type alone: functions pair with a port, and object states
    /// and failure modes pair with a component. The secondary element's own type is not consulted.
    /// </summary>
    string ResolveSecondaryEntityType(CommentElement? primary, CommentElement? secondary)
    {
        if (primary == null || secondary == null)
        {
            return "N/A";
        }

        return primary.ElementType switch
        {
            eXpressCommentEntityType.Function => "Port",
            eXpressCommentEntityType.ObjectState => "Component",
            eXpressCommentEntityType.FailureMode => "Component",
            _ => "N/A"
        };
    }

    /// <summary>
    /// Returns the port name for functions and the item/object context name for object states and
    /// failure modes. It returns "N/A" for other types or when the lookup fails.
    /// </summary>
    string ResolveSecondaryElementName(CommentElement? primary, CommentElement? secondary)
    {
        if (_design == null || primary == null || secondary == null)
        {
            return "N/A";
        }

        return primary.ElementType switch
        {
            eXpressCommentEntityType.Function =>
                _design.PortReferences.FindByPortID(Convert.ToInt32(secondary.ElementID))?.Port?.Name ?? "N/A",

            eXpressCommentEntityType.ObjectState or eXpressCommentEntityType.FailureMode =>
                _design.FindItemOrObjectByID((int)secondary.ElementID)?.GetContextName() ?? "N/A",

            _ => "N/A"
        };
    }

    /// <summary>
    /// Clears PropertyItems first so entries from the previous comment don't linger. Category and
    /// folder nodes carry no redline, so selecting one resets both the comment fields and the value
    /// panel.
    /// </summary>
    void OnSelectedTreeNodeChanged()
    {
        PropertyItems.Clear();

        RedlineTreeNode? node = SelectedTreeNode;
        SetSelectedComment(node?.Redline);

        if (_selectedComment == null)
        {
            ClearPropertyValues();
            return;
        }

        // Selected comment exists - find the [first] property proposal for the selected node.
        if (_selectedComment.ProposedValue is { } pv)
        {
            string propText = pv.FieldType == FieldType.Attribute
                ? "@" + pv.FieldName
                : pv.FieldName;
            PropertyItems.Add(new ProposedValueItem(propText, pv));
        }

        // Find the parent node - this defines the object to be modified.
        RedlineTreeNode? parent = node;
        // Walks upward, starting at the node itself, until a node's entity is an item/object,
        // test, design comment, net or object state. Folder nodes have a null entity, which
        // satisfies every "not" pattern, so the walk passes through them. Each step searches again
        // from the roots.
        while (parent is { Entity: not IItemObject and not Test and not DesignComments and not Net and not ObjectState })
        {
            parent = FindParentNode(parent);
        }

        // I/O flag and annotation nodes sit directly under a category root that has no entity, so
        // the walk ends at null. The method then returns before selecting the property entry.
        if (parent == null)
        {
            return;
        }

        _parentObject = parent.Entity;

        // Setting index 0 loads the entry's texts through OnPropertySelectionChanged when the
        // index actually changes.
        if (PropertyItems.Count > 0)
        {
            PropertySelectedIndex = 0;
            PropertyPanelEnabled = true;
            EditorIsReadOnly = false;
        }
    }

    /// <summary>
    /// Searches every root for the node whose Children contain the child, compared by reference. It
    /// returns null for root nodes and for nodes that are not in the tree.
    /// </summary>
    RedlineTreeNode? FindParentNode(RedlineTreeNode child)
    {
        foreach (RedlineTreeNode root in TreeNodes)
        {
            RedlineTreeNode? parent = FindParentNodeRecursive(root, child);
            if (parent != null)
            {
                return parent;
            }
        }
        return null;
    }

    /// <summary>
    /// Depth-first search below current. It returns the direct parent of target, or null if target
    /// is not in this subtree.
    /// </summary>
    RedlineTreeNode? FindParentNodeRecursive(RedlineTreeNode current, RedlineTreeNode target)
    {
        foreach (RedlineTreeNode child in current.Children)
        {
            if (child == target)
            {
                return current;
            }
            RedlineTreeNode? found = FindParentNodeRecursive(child, target);
            if (found != null)
            {
                return found;
            }
        }
        return null;
    }

    // ── Details panel property sync ────────────────────────────────────

    void OnPropertySelectionChanged()
    {
        // An out-of-range index, such as -1 after a clear, drops the selected value and resets the
        // value panel.
        if (_propertySelectedIndex < 0 || _propertySelectedIndex >= PropertyItems.Count)
        {
            _selectedPropertyValue = null;
            ClearPropertyValues();
            return;
        }

        _selectedPropertyValue = PropertyItems[_propertySelectedIndex].Value;
        _settingValues = true;

        // The editor is emptied until one of the value boxes gains focus and loads its text.
        EditorText = string.Empty;
        CurrentValueText = _selectedPropertyValue.CurrentValue ?? string.Empty;
        ProposedValueText = _selectedPropertyValue.NewValue ?? string.Empty;

        // Only attribute fields override the heading. Other fields keep the element heading set by
        // SetPropertyTypeFromElement.
        if (_selectedPropertyValue.FieldType == FieldType.Attribute)
        {
            PropertyTypeText = "Attribute";
        }

        _settingValues = false;
    }

    /// <summary>
    /// Resets the value boxes, makes the editor read-only and disables the panel. The comment
    /// fields are not changed.
    /// </summary>
    void ClearPropertyValues()
    {
        PropertyTypeText = "N/A";
        CurrentValueText = string.Empty;
        ProposedValueText = string.Empty;
        EditorText = string.Empty;
        EditorIsReadOnly = true;
        PropertyPanelEnabled = false;
    }

    // ── Tree population ────────────────────────────────────────────────

    public void FillTree()
    {
        // Rebuilds the tree from scratch, honoring ContextSelectedIndex, and then restores the
        // previous selection. It does nothing until SetData has supplied both comments and design.
        if (_redLines == null || _design == null)
        {
            return;
        }

        // The selection's identity is saved before anything is cleared. The comment is matched
        // later by GlobalID, and the property entry by FieldName, because the rebuild creates new
        // nodes.
        Guid savedGlobalId = _selectedComment?.GlobalID ?? Guid.Empty;
        ProposedValue? savedPropertyValue = _selectedPropertyValue;

        // All node maps are cleared along with the tree, so lookups cannot return nodes from the
        // discarded tree.
        TreeNodes.Clear();
        _itemNodes.Clear();
        _itemObjectNodes.Clear();
        _netNodes.Clear();
        _testGroupNodes.Clear();
        _testNodes.Clear();
        _objectStateNodes.Clear();

        _designsNode = CreateCategoryNode("DESIGNS");
        _componentsNode = CreateCategoryNode("COMPONENTS");
        _ioFlagsNode = CreateCategoryNode("I/O FLAGS");
        _annotationsNode = CreateCategoryNode("ANNOTATIONS");
        _netsNode = CreateCategoryNode("NETS");
        _portsNode = CreateCategoryNode("PORTS");
        _designStatesNode = CreateCategoryNode("DESIGN STATES");
        _testSetsNode = CreateCategoryNode("TEST SETS");
        _objectStatesNode = CreateCategoryNode("OBJECT STATES");

        bool showAll = ContextSelectedIndex == 0;
        RedlineTreeNode? nodeToSelect = null;

        foreach (eXpressComments redLines in _redLines)
        {
            string fileName = string.Empty;
            // Finds the design instance whose model ID matches the collection and stamps its file
            // name on the collection and on each of its redlines. The name stays empty when no
            // instance matches.
            foreach (var di in _design.DesignInstances)
            {
                if (di.Model_Ext_ID == redLines.ModelID)
                {
                    fileName = System.IO.Path.GetFileName(di.Filename);
                    redLines.ModelFilename = fileName;
                    break;
                }
            }

            foreach (eXpressComment redline in redLines)
            {
                redline.ModelFilename = fileName;

                // Redlines without a primary element, or with primary ID 0, are skipped and never
                // appear in the tree.
                if (redline.PrimaryElement == null || redline.PrimaryElement.ElementID == 0)
                    continue;

                // A nonzero secondary ID replaces the primary ID as the key used for filtering and
                // grouping. Port, function and failure-mode redlines are therefore grouped under
                // the component their secondary element names.
                long elementId = redline.PrimaryElement.ElementID;
                if (redline.SecondaryElement != null && redline.SecondaryElement.ElementID != 0)
                {
                    elementId = redline.SecondaryElement.ElementID;
                }

                RedlineTreeNode? node = null;
                if (showAll || ShouldIncludeRedline(redline, elementId))
                {
                    node = BuildRedlineNode(redline, elementId);
                    // Remembers the node that holds the previously selected comment so it can be
                    // reselected after the rebuild.
                    if (node != null && redline.GlobalID == savedGlobalId)
                    {
                        nodeToSelect = node;
                    }
                }
            }
        }

        // Categories are added in a fixed order and only when they have children, so empty groups
        // are hidden.
        if (_designsNode.Children.Count > 0)
            TreeNodes.Add(_designsNode);
        if (_componentsNode.Children.Count > 0)
            TreeNodes.Add(_componentsNode);
        if (_ioFlagsNode.Children.Count > 0)
            TreeNodes.Add(_ioFlagsNode);
        if (_annotationsNode.Children.Count > 0)
            TreeNodes.Add(_annotationsNode);
        if (_netsNode.Children.Count > 0)
            TreeNodes.Add(_netsNode);
        if (_portsNode != null && _portsNode.Children.Count > 0)
            TreeNodes.Add(_portsNode);
        if (_designStatesNode.Children.Count > 0)
            TreeNodes.Add(_designStatesNode);
        if (_testSetsNode.Children.Count > 0)
            TreeNodes.Add(_testSetsNode);
        if (_objectStatesNode.Children.Count > 0)
            TreeNodes.Add(_objectStatesNode);

        if (nodeToSelect != null)
        {
            // Reselecting the node runs OnSelectedTreeNodeChanged, which refills PropertyItems.
            // The entry with the saved FieldName is then selected, and its proposed value is
            // placed in the editable editor.
            SelectedTreeNode = nodeToSelect;

            if (savedPropertyValue != null)
            {
                for (int i = 0; i < PropertyItems.Count; i++)
                {
                    if (PropertyItems[i].Value.FieldName == savedPropertyValue.FieldName)
                    {
                        // The guard keeps the EditorText assignment from being written back to the
                        // comment collection.
                        _settingValues = true;
                        PropertySelectedIndex = i;
                        PropertyPanelEnabled = true;
                        EditorIsReadOnly = false;
                        EditorText = ProposedValueText;
                        _settingValues = false;
                        break;
                    }
                }
            }
        }
    }

    RedlineTreeNode CreateCategoryNode(string text)
    {
        // A category folder carries no entity and no redline, only a label, a folder icon and the
        // shared blue brush.
        return new RedlineTreeNode(text, null, null, "avares://DesignViewer/SvgImages/FolderClosed16.svg", CategoryBrush);
    }


    bool ShouldIncludeRedline(eXpressComment redline, long elementId)
    {
        // ItemObject is tested before the general DesignObject case because its key is composite:
        // the low 32 bits hold the object ID and the high 32 bits the parent item ID. For example,
        // (7L << 32) | 3 matches object 3 of item 7.
        if (_selectedObject is DesignObject designObject)
        {
            if (designObject is ItemObject itemObject)
            {
                int id = Convert.ToInt32(elementId & 0xFFFFFFFF);
                int parentId = Convert.ToInt32(elementId >> 32 & 0xFFFFFFFF);
                return itemObject.ID == id && itemObject.ParentItem.ID == parentId;
            }
            return designObject.ID == elementId;
        }
        if (_selectedObject is Test test)
        {
            return test.ID == elementId;
        }
        if (_selectedObject is DesignComments dc)
        {
            return dc.ID == elementId;
        }
        if (_selectedObject is Net net)
        {
            return net.ID == elementId;
        }
        if (_selectedObject is Port port)
        {
            // PrimaryElement is non-null here because FillTree skips redlines without one. A port
            // matches when its own ID equals the primary ID and its parent object's ID equals the
            // secondary ID.
            if (port.ID != redline.PrimaryElement!.ElementID)
            {
                return false;
            }
            if (redline.SecondaryElement == null || port.ParentObject == null)
            {
                return false;
            }
            return port.ParentObject.ID == redline.SecondaryElement.ElementID;
        }
        if (_selectedObject is FailureMode fm)
        {
            // A failure mode must match the primary ID. The secondary ID is compared with the
            // parent item object only when both of them exist.
            if (fm.ID != redline.PrimaryElement!.ElementID)
            {
                return false;
            }
            if (redline.SecondaryElement != null && fm.ParentItemObject != null && fm.ParentItemObject.ID != redline.SecondaryElement.ElementID)
            {
                return false;
            }
            return true;
        }
        if (_selectedObject is ObjectState os)
        {
            return os.ID == elementId;
        }
        // Any other non-null selection lets every redline through. With no selection, filtered
        // mode shows nothing.
        return _selectedObject != null;
    }

    RedlineTreeNode? BuildRedlineNode(eXpressComment redline, long elementId)
    {
        RedlineTreeNode? node = null;

        // Dispatches on the primary type and returns the node that now holds the redline. It
        // returns null when the entity is not found or the type has no case here; DesignState and
        // TestSet, for example, get no node.
        switch (redline.PrimaryElement!.ElementType)
        {
            case eXpressCommentEntityType.Design:
            {
                // Design comments are looked up by the grouping key, which is the primary ID
                // unless a nonzero secondary ID replaced it.
                DesignComments? dc = _design.DesignComments.Find(dc => dc.ID == elementId);
                if (dc != null)
                {
                    node = AddNode(_designsNode!.Children, dc.Name, dc, redline, "avares://DesignViewer/SvgImages/Design Effect.svg");
                }
                break;
            }
            case eXpressCommentEntityType.Component:
            {
                // A redline with a proposed value becomes a leaf, labelled by its Label, under the
                // item/object node. Any other redline attaches to that node itself and replaces
                // the redline it held.
                node = AddItemOrObjectNodeAsRequired(elementId, redline);
                if (node != null)
                {
                    if (redline.ProposedValue != null)
                    {
                        node = AddNode(node.Children, redline.Label!, node.Entity!, redline, "avares://DesignViewer/SvgImages/redline.svg");
                    }
                    else
                    {
                        node.Redline = redline;
                    }
                }
                break;
            }
            case eXpressCommentEntityType.IOFlag:
            {
                // Only the low 32 bits of the key are used as the I/O object ID.
                int id = Convert.ToInt32(elementId & 0xFFFFFFFF);
                IoObject? io = _design.IoObjects.Find(id);
                if (io != null)
                {
                    // The icon depends on the flag type; unlisted types get the input icon.
                    var icon = io.FlagType switch
                    {
                        FlagType.Output => "avares://DesignViewer/SvgImages/OutputFlag.svg",
                        FlagType.Bidirectional => "avares://DesignViewer/SvgImages/BidirectionalFlag.svg",
                        _ => "avares://DesignViewer/SvgImages/InputFlag.svg",
                    };
                    node = AddNode(_ioFlagsNode!.Children, io.Name, io, redline, icon);
                }
                break;
            }
            case eXpressCommentEntityType.Net:
            {
                // Nets use the primary ID rather than the grouping key. _netNodes keeps one node
                // per net, and the first redline without a proposed value is attached directly to
                // it.
                int id = Convert.ToInt32(redline.PrimaryElement.ElementID & 0xFFFFFFFF);
                Net? net = _design.Nets.Find(id);
                if (net != null)
                {
                    var netNode = _netNodes.TryGetValue(net.ID, out var n) ? n : null;
                    if (netNode == null)
                    {
                        eXpressComment? netNodeRedline = redline.ProposedValue == null ? redline : null;
                        netNode = AddNode(_netsNode!.Children, net.Name, net, netNodeRedline, "avares://DesignViewer/SvgImages/net.svg");
                        _netNodes.Add(net.ID, netNode);
                    }
                    if (redline.ProposedValue != null)
                    {
                        node = AddNode(netNode.Children, redline.Label!, net, redline, "avares://DesignViewer/SvgImages/redline.svg");
                    }
                    else
                    {
                        // A redline without a proposed value replaces the one the net node held
                        // and is returned as that node.
                        node = netNode;
                        netNode.Redline = redline;
                    }
                }
                break;
            }
            case eXpressCommentEntityType.Port:
            {
                node = BuildPortNode(redline, elementId);
                break;
            }
            case eXpressCommentEntityType.Test:
            {
                node = BuildTestNode(redline);
                break;
            }
            case eXpressCommentEntityType.Annotation:
            {
                int id = Convert.ToInt32(redline.PrimaryElement.ElementID & 0xFFFFFFFF);
                AnnoObject? anno = _design.AnnoObjects.Find(id);
                if (anno != null)
                {
                    node = AddNode(_annotationsNode!.Children, anno.Name, anno, redline, "avares://DesignViewer/SvgImages/Annotations.svg");
                }
                break;
            }
            case eXpressCommentEntityType.Function:
            {
                node = BuildFunctionNode(redline, elementId);
                break;
            }
            case eXpressCommentEntityType.FailureMode:
            {
                node = BuildFailureModeNode(redline, elementId);
                break;
            }
            case eXpressCommentEntityType.ObjectState:
            {
                node = BuildObjectStateNode(redline, elementId);
                break;
            }
        }

        return node;
    }

    RedlineTreeNode? BuildTestNode(eXpressComment redline)
    {
        // Tests sit under one group node per TestGroup_ID. When the group is not found, the node
        // is labelled "<Unassigned>" and has a null entity. Below each group node there is one
        // node per test.
        int id = Convert.ToInt32(redline.PrimaryElement!.ElementID & 0xFFFFFFFF);
        Test? test = _design.Tests.FindTestByID(id);
        if (test == null)
        {
            return null;
        }

        TestGroup? tg = _design.TestGroups.FindByID(test.TestGroup_ID);
        string tgName = tg?.Name ?? "<Unassigned>";
        long tgId = test.TestGroup_ID;

        var tgNode = _testGroupNodes.TryGetValue(tgId, out var g) ? g : null;
        if (tgNode == null)
        {
            tgNode = AddNode(_testSetsNode!.Children, tgName, tg, null, "avares://DesignViewer/SvgImages/test-folder-closed.svg");
            _testGroupNodes.Add(tgId, tgNode);
        }

        var testNode = _testNodes.TryGetValue(test.ID, out var t) ? t : null;
        if (testNode == null)
        {
            eXpressComment? testNodeRedline = redline.ProposedValue == null ? redline : null;
            testNode = AddNode(tgNode.Children, test.Name, test, testNodeRedline, "avares://DesignViewer/SvgImages/Test16.svg");
            _testNodes.Add(test.ID, testNode);
        }

        if (redline.ProposedValue != null)
        {
            return AddNode(testNode.Children, redline.Label!, test, redline, "avares://DesignViewer/SvgImages/redline.svg");
        }

        // A later redline without a proposed value replaces the earlier one on the test node.
        testNode.Redline = redline;
        return testNode;
    }

    RedlineTreeNode? BuildPortNode(eXpressComment redline, long elementId)
    {
        // The port ID comes from the primary element, while the owning component comes from the
        // grouping key, which is the secondary ID. Without a nonzero secondary ID no node is
        // built.
        int portID = Convert.ToInt32(redline.PrimaryElement!.ElementID & 0xFFFFFFFF);
        if (redline.SecondaryElement == null || redline.SecondaryElement.ElementID == 0)
        {
            return null;
        }

        RedlineTreeNode? parent = AddItemOrObjectNodeAsRequired(elementId, redline);
        if (parent == null)
        {
            return null;
        }

        // The folder is found by its text, so no other child of the component node may be labelled
        // "Ports".
        RedlineTreeNode portsNode = parent.Children.FirstOrDefault(c => c.Text == "Ports")
            ?? AddNode(parent.Children, "Ports", null, null, "avares://DesignViewer/SvgImages/FolderClosed16.svg");

        // Ports are looked up only on Item entities. When the parent node is an object node, the
        // method returns null.
        if (parent.Entity is not Item parentItem)
        {
            return null;
        }
        var port = parentItem.Ports.Contains(portID) ? parentItem.Ports.Find(portID) : null;
        if (port == null)
        {
            return null;
        }

        // The icon depends on the port type; unlisted types get the input icon.
        string icon = port.PortType switch
        {
            EVRALIX.Project.Design.ports.PortType.Output => "avares://DesignViewer/SvgImages/OutputPort.svg",
            EVRALIX.Project.Design.ports.PortType.Bidirectional => "avares://DesignViewer/SvgImages/BidirectionalPort.svg",
            EVRALIX.Project.Design.ports.PortType.Control => "avares://DesignViewer/SvgImages/ControlPort.svg",
            EVRALIX.Project.Design.ports.PortType.Unused => "avares://DesignViewer/SvgImages/UnusedPort.svg",
            _ => "avares://DesignViewer/SvgImages/InputPort.svg",
        };

        // The port node is searched for by ID inside this folder rather than in a map, because
        // each component has its own Ports folder.
        RedlineTreeNode? portNode = portsNode.Children.FirstOrDefault(c => c.Entity is Port p && p.ID == portID);
        if (portNode == null)
        {
            eXpressComment? portNodeRedline = redline.ProposedValue == null ? redline : null;
            portNode = AddNode(portsNode.Children, port.Name, port, portNodeRedline, icon);
        }

        if (redline.ProposedValue != null)
        {
            return AddNode(portNode.Children, redline.Label!, port, redline, "avares://DesignViewer/SvgImages/redline.svg");
        }
        return portNode;
    }

    RedlineTreeNode? BuildFunctionNode(eXpressComment redline, long elementId)
    {
        // Functions need a nonzero secondary ID and a component parent node. Each function is then
        // placed under a "Functions" folder that is created on first use.
        if (redline.SecondaryElement == null || redline.SecondaryElement.ElementID == 0)
        {
            return null;
        }
        RedlineTreeNode? parent = AddItemOrObjectNodeAsRequired(elementId, redline);
        if (parent?.Entity is not IItemObject)
        {
            return null;
        }
        RedlineTreeNode functionsNode = parent.Children.FirstOrDefault(c => c.Text == "Functions")
            ?? AddNode(parent.Children, "Functions", null, null, "avares://DesignViewer/SvgImages/FolderClosed16.svg");

        // An existing node is matched against the full primary ID, while a new one is looked up by
        // the low 32 bits only.
        RedlineTreeNode? fnNode = functionsNode.Children.FirstOrDefault(c => c.Entity is Function f && f.ID == redline.PrimaryElement!.ElementID);
        if (fnNode == null)
        {
            int id = Convert.ToInt32(redline.PrimaryElement!.ElementID & 0xFFFFFFFF);
            Function? fn = _design.Functions.Find(id);
            if (fn == null)
            {
                return null;
            }
            eXpressComment? fnNodeRedline = redline.ProposedValue == null ? redline : null;
            fnNode = AddNode(functionsNode.Children, fn.Name, fn, fnNodeRedline, "avares://DesignViewer/SvgImages/Function.svg");
        }

        if (redline.ProposedValue != null)
        {
            return AddNode(fnNode.Children, redline.Label!, fnNode.Entity!, redline, "avares://DesignViewer/SvgImages/redline.svg");
        }
        return fnNode;
    }

    RedlineTreeNode? BuildFailureModeNode(eXpressComment redline, long elementId)
    {
        // Failure modes use the same pattern as functions: a component parent, a "Failure Modes"
        // folder found by text, one node per failure mode, and proposal leaves beneath it.
        if (redline.SecondaryElement == null || redline.SecondaryElement.ElementID == 0)
        {
            return null;
        }
        RedlineTreeNode? parent = AddItemOrObjectNodeAsRequired(elementId, redline);
        if (parent?.Entity is not IItemObject)
        {
            return null;
        }
        RedlineTreeNode fmNode = parent.Children.FirstOrDefault(c => c.Text == "Failure Modes")
            ?? AddNode(parent.Children, "Failure Modes", null, null, "avares://DesignViewer/SvgImages/FolderClosed16.svg");

        RedlineTreeNode? node = fmNode.Children.FirstOrDefault(c => c.Entity is FailureMode f && f.ID == redline.PrimaryElement!.ElementID);
        if (node == null)
        {
            int id = Convert.ToInt32(redline.PrimaryElement!.ElementID & 0xFFFFFFFF);
            FailureMode? fm = _design.FailureModes.Find(id);
            if (fm == null)
            {
                return null;
            }
            eXpressComment? fnNodeRedline = redline.ProposedValue == null ? redline : null;
            node = AddNode(fmNode.Children, fm.Name, fm, fnNodeRedline, "avares://DesignViewer/SvgImages/FailureMode.svg");
        }

        if (redline.ProposedValue != null)
        {
            return AddNode(node.Children, redline.Label!, node.Entity!, redline, "avares://DesignViewer/SvgImages/redline.svg");
        }
        return node;
    }

    RedlineTreeNode? BuildObjectStateNode(eXpressComment redline, long elementId)
    {
        // With a nonzero secondary ID, the state goes under the component's "Object States" folder
        // and is matched by ObjectState_Ext_ID against the primary ID.
        if (redline.SecondaryElement != null && redline.SecondaryElement.ElementID != 0)
        {
            RedlineTreeNode? parent = AddItemOrObjectNodeAsRequired(elementId, redline);
            if (parent?.Entity is not IItemObject)
            {
                return null;
            }
            RedlineTreeNode osNode = parent.Children.FirstOrDefault(c => c.Text == "Object States")
                ?? AddNode(parent.Children, "Object States", null, null, "avares://DesignViewer/SvgImages/FolderClosed16.svg");

            RedlineTreeNode? node = osNode.Children.FirstOrDefault(c => c.Entity is ObjectState f && f.ObjectState_Ext_ID == redline.PrimaryElement!.ElementID);
            if (node == null)
            {
                int id = Convert.ToInt32(redline.PrimaryElement!.ElementID & 0xFFFFFFFF);
                ObjectState? os = _design.ObjectStates.Find(id);
                if (os == null)
                {
                    return null;
                }
                eXpressComment? osNodeRedline = redline.ProposedValue == null ? redline : null;
                node = AddNode(osNode.Children, os.Name, os, osNodeRedline, "avares://DesignViewer/SvgImages/DesignState.svg");
            }

            if (redline.ProposedValue != null)
            {
                return AddNode(node.Children, redline.Label!, node.Entity!, redline, "avares://DesignViewer/SvgImages/redline.svg");
            }
            return node;
        }
        else
        {
            // Without a secondary ID, the state is a flat entry under OBJECT STATES, one per state
            // ID. The first redline is attached to it, and later ones return the existing node
            // unchanged.
            int id = Convert.ToInt32(redline.PrimaryElement!.ElementID & 0xFFFFFFFF);
            ObjectState? os = _design.ObjectStates.Find(id);
            if (os == null)
            {
                return null;
            }
            if (_objectStateNodes.TryGetValue(os.ID, out var objectStateNode) == false)
            {
                Item? item = _design.Items.Find(os.Item_ID);
                if (item == null)
                {
                    return null;
                }
                ItemObject? itemObject = item.Objects.Find(os.Object_ID);
                // The label joins the item, object and state names; for example, item PSU, object
                // A and state Off give "PSU-A:Off". When the object is not found it reads
                // "PSU:Off".
                string text  = itemObject != null ? $"{item.Name}-{itemObject.Name}:{os.Name}" : $"{item.Name}:{os.Name}";
                objectStateNode = AddNode(_objectStatesNode!.Children, text, os, redline, "avares://DesignViewer/SvgImages/DesignState.svg");
                _objectStateNodes.Add(os.ID, objectStateNode);
            }
            return objectStateNode;
        }
    }

    RedlineTreeNode? AddItemOrObjectNodeAsRequired(long elementId, eXpressComment redline)
    {
        // Finds or creates the component node for a key and, for items with several objects, an
        // object child node. Both maps use the full 64-bit key, so each distinct key gets its own
        // nodes.
        _itemNodes.TryGetValue(elementId, out RedlineTreeNode? itemNode);
        _itemObjectNodes.TryGetValue(elementId, out RedlineTreeNode? itemObjectNode);

        // The low 32 bits are tried first as an item or object ID, and an object resolves to its
        // parent item. If nothing is found, the high 32 bits are tried as an item ID.
        int id = Convert.ToInt32(elementId & 0xFFFFFFFF);
        IItemObject? iItem = _design.FindItemOrObjectByID(id);
        Item? item = iItem as Item;
        ItemObject? itemObject = iItem as ItemObject;
        if (itemObject != null)
        {
            item = itemObject.ParentItem;
        }
        if (item == null)
        {
            id = Convert.ToInt32(elementId >> 32 & 0xFFFFFFFF);
            item = _design.Items.Find(id);
        }
        if (item == null)
        {
            return null;
        }

        // Existing nodes are reused: the object node when one exists, otherwise the item node. Any
        // redline without a proposed value replaces that node's redline.
        if (itemNode != null)
        {
            if (itemObjectNode != null)
            {
                if (redline.ProposedValue == null)
                {
                    itemObjectNode.Redline = redline;
                }
                return itemObjectNode;
            }
            if (redline.ProposedValue == null)
            {
                itemNode.Redline = redline;
            }
            return itemNode;
        }
        else
        {
            // A new item node gets the redline only when it targets a component, has no proposed
            // value, and no object node exists for the key.
            eXpressComment? itemNodeRedline = itemObjectNode == null && redline.PrimaryElement!.ElementType == eXpressCommentEntityType.Component ? redline : null;
            eXpressComment? itemRedline = itemNodeRedline?.ProposedValue == null ? itemNodeRedline : null;
            itemNode = AddNode(_componentsNode!.Children, item.Name, item, itemRedline, "avares://DesignViewer/SvgImages/Component16.svg");
            _itemNodes.Add(elementId, itemNode);
            if (itemObjectNode != null)
            {
                if (redline.PrimaryElement!.ElementType == eXpressCommentEntityType.Component)
                {
                    itemObjectNode.Redline = redline;
                }
            }
            else
            {
                // An item with exactly one object, or a key that resolved directly to an item,
                // stays a single item node with no object child.
                if (item.Objects.Count == 1 || itemObject == null)
                {
                    return itemNode;
                }
                // The object child gets the redline under the same condition as the item node: the
                // redline targets a component and has no proposed value.
                eXpressComment? itemChildNodeRedline = redline.PrimaryElement!.ElementType == eXpressCommentEntityType.Component ? redline : null;
                eXpressComment? itemObjectRedline = itemChildNodeRedline?.ProposedValue == null ? itemChildNodeRedline : null;
                itemObjectNode = AddNode(itemNode.Children, itemObject.Name, itemObject, itemObjectRedline, "avares://DesignViewer/SvgImages/Component16.svg");
                _itemObjectNodes.Add(elementId, itemObjectNode);
                return itemObjectNode;
            }
        }

        return itemNode;
    }

    static RedlineTreeNode AddNode(ObservableCollection<RedlineTreeNode> nodes, string text, object? entity,
        eXpressComment? redline, string iconPath)
    {
        // Creates the node and appends it to the given collection, which may be a category root, a
        // folder or an entity node, so it appears in the tree at once.
        var node = new RedlineTreeNode(text, entity, redline, iconPath);
        nodes.Add(node);
        return node;
    }

    partial void OnContextSelectedIndexChanged(int value)
    {
        // Switching between "all" and "filtered" rebuilds the tree, and the current selection is
        // restored if it survives the filter.
        FillTree();
    }

    partial void OnCommentTextChanged(string value)
    {
        // Writes user-typed text into the selected comment. It skips programmatic updates, and the
        // equality check avoids assigning an unchanged value.
        if (_settingValues || _selectedComment == null)
        {
            return;
        }

        if (_selectedComment.CommentText != value)
        {
            _selectedComment.CommentText = value;
        }
    }

    partial void OnCommentLabelChanged(string value)
    {
        // Mirrors the label edit into the comment under the same guard and equality check as the
        // comment text.
        if (_settingValues || _selectedComment == null)
        {
            return;
        }

        if (_selectedComment.Label != value)
        {
            _selectedComment.Label = value;
        }
    }

    partial void OnCommentTypeSelectedIndexChanged(int value)
    {
        // Maps the combo index back to an enum value. An index of -1 or one past the end is
        // ignored, which leaves the comment's type unchanged.
        if (_settingValues || _selectedComment == null || value < 0 || value >= CommentTypeItems.Count)
        {
            return;
        }

        _selectedComment.Type = CommentTypeItems[value].Value;
    }

    partial void OnCommentStatusSelectedIndexChanged(int value)
    {
        // Applies the same index-to-value mapping and bounds check as the type combo, for the
        // comment's status.
        if (_settingValues || _selectedComment == null || value < 0 || value >= CommentStatusItems.Count)
        {
            return;
        }

        _selectedComment.Status = CommentStatusItems[value].Value;
    }

    partial void OnEditorTextChanged(string value)
    {
        // Writes back only while a comment and a property are selected and the proposed-value box
        // is being edited. Text shown from the current value is read-only and ignored.
        if (_settingValues || _selectedComment == null || _selectedPropertyValue == null || _editingProposedValue == false)
        {
            return;
        }

        ProposedValueText = value;

        // Mirrors the edit into the proposed-value box and passes it to the comment collection
        // through SetFromEditor.
        _redLines?.SetFromEditor(_selectedPropertyValue, value);
    }
}
