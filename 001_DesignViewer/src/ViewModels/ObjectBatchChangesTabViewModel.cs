/*
 * Lets the user edit several selected design objects at once by recording proposed changes in a
 * red-line collection; the objects themselves are not changed. SetContext stores the hierarchy
 * data and that collection. SetSelectedObjects stores the selection, clears every field, then
 * pre-fills only the values on which all selected objects agree. ApplyCommand runs OnApply, which
 * walks the selection and, for each attribute group whose Enabled flag is on, adds a proposed
 * value wherever the new value differs from the current one. Apply needs SetContext to have been
 * called and at least two objects selected; otherwise it does nothing.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using DesignViewer.Commenting;
using EVRALIX.Draw;
using EVRALIX.Project.Design;
using EVRALIX.Project.Types;
using SkiaSharp;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DesignViewer.ViewModels;

public class ObjectBatchChangesTabViewModel : ObservableObject
{
    /// <summary>
    /// Set only by SetContext; OnApply returns early while this or _redLines is null.
    /// </summary>
    private HierData _hierData;
    private eXpressCommentsCollection _redLines;
    /// <summary>
    /// Holds the caller's list reference as passed, so later changes to that list are seen by
    /// OnApply but do not re-run the pre-fill.
    /// </summary>
    private List<DesignObject> _selectedObjects;

    /// <summary>
    /// Each Enabled flag gates one attribute group in OnApply. ClearAll resets every flag to false
    /// on each selection change, so the user must opt in again for a new selection.
    /// </summary>
    private bool _objectTypeEnabled;
    private ObjectTypeItem _selectedObjectType;
    private bool _itemReferenceEnabled;
    /// <summary>
    /// Text inputs start as empty strings rather than null, so the IsNullOrWhiteSpace checks and
    /// string comparisons in OnApply behave the same before any edit.
    /// </summary>
    private string _itemReferenceText = string.Empty;
    private bool _objectColorEnabled;
    private ColorItem _selectedObjectColor;
    private bool _sizeEnabled;
    private string _widthText = string.Empty;
    private string _heightText = string.Empty;
    private bool _textColorEnabled;
    private ColorItem _selectedTextColor;
    private bool _textPositionEnabled;
    private string _textXText = string.Empty;
    private string _textYText = string.Empty;
    private bool _textRotationEnabled;
    private bool _rotateTextWithObject;

    /// <summary>
    /// These four entries are the only types the pre-fill can match; if the selection shares a type
    /// not listed here, SelectedObjectType stays null.
    /// </summary>
    public IReadOnlyList<ObjectTypeItem> ObjectTypes { get; } = new[]
    {
        new ObjectTypeItem("Component", EVRALIX.Project.Design.ObjectType.Component),
        new ObjectTypeItem("Assembly", EVRALIX.Project.Design.ObjectType.Assembly),
        new ObjectTypeItem("I/O Flag", EVRALIX.Project.Design.ObjectType.IOFlag),
        new ObjectTypeItem("Annotation", EVRALIX.Project.Design.ObjectType.Annotation),
    };

    /// <summary>
    /// Both colour lists come from the same palette, so pre-fill matching and applied values use
    /// the same set of entries.
    /// </summary>
    public IReadOnlyList<ColorItem> ObjectColors => ColorItem.LesserExpressColors;
    public IReadOnlyList<ColorItem> TextColors => ColorItem.LesserExpressColors;

    public bool ObjectTypeEnabled
    {
        get => _objectTypeEnabled;
        // SetProperty raises the change notification only when the value actually differs.
        set => SetProperty(ref _objectTypeEnabled, value);
    }

    public ObjectTypeItem SelectedObjectType
    {
        get => _selectedObjectType;
        set => SetProperty(ref _selectedObjectType, value);
    }

    public bool ItemReferenceEnabled
    {
        get => _itemReferenceEnabled;
        set => SetProperty(ref _itemReferenceEnabled, value);
    }

    public string ItemReferenceText
    {
        get => _itemReferenceText;
        set => SetProperty(ref _itemReferenceText, value);
    }

    public bool ObjectColorEnabled
    {
        get => _objectColorEnabled;
        set => SetProperty(ref _objectColorEnabled, value);
    }

    public ColorItem SelectedObjectColor
    {
        get => _selectedObjectColor;
        set => SetProperty(ref _selectedObjectColor, value);
    }

    public bool SizeEnabled
    {
        get => _sizeEnabled;
        set => SetProperty(ref _sizeEnabled, value);
    }

    public string WidthText
    {
        get => _widthText;
        set => SetProperty(ref _widthText, value);
    }

    public string HeightText
    {
        get => _heightText;
        set => SetProperty(ref _heightText, value);
    }

    public bool TextColorEnabled
    {
        get => _textColorEnabled;
        set => SetProperty(ref _textColorEnabled, value);
    }

    public ColorItem SelectedTextColor
    {
        get => _selectedTextColor;
        set => SetProperty(ref _selectedTextColor, value);
    }

    public bool TextPositionEnabled
    {
        get => _textPositionEnabled;
        set => SetProperty(ref _textPositionEnabled, value);
    }

    public string TextXText
    {
        get => _textXText;
        set => SetProperty(ref _textXText, value);
    }

    public string TextYText
    {
        get => _textYText;
        set => SetProperty(ref _textYText, value);
    }

    public bool TextRotationEnabled
    {
        get => _textRotationEnabled;
        set => SetProperty(ref _textRotationEnabled, value);
    }

    public bool RotateTextWithObject
    {
        get => _rotateTextWithObject;
        set => SetProperty(ref _rotateTextWithObject, value);
    }

    public CommunityToolkit.Mvvm.Input.RelayCommand ApplyCommand { get; }

    public ObjectBatchChangesTabViewModel()
    {
        // No can-execute predicate is given, so the command is always enabled; OnApply does its
        // own guarding.
        ApplyCommand = new CommunityToolkit.Mvvm.Input.RelayCommand(OnApply);
    }

    /// <summary>
    /// No null checks here; passing null just makes OnApply a no-op until valid values are set.
    /// </summary>
    public void SetContext(HierData hierData, eXpressCommentsCollection redLines)
    {
        _hierData = hierData;
        _redLines = redLines;
    }

    /// <summary>
    /// Pre-fill runs immediately and discards anything the user had entered for the previous
    /// selection.
    /// </summary>
    public void SetSelectedObjects(List<DesignObject> selectedObjects)
    {
        _selectedObjects = selectedObjects;
        PopulateFromSelection();
    }

    /// <summary>
    /// Every attribute uses the first object as the reference and is filled only when all objects
    /// match it; otherwise it keeps ClearAll's blank value. No Enabled flag is ever turned on here.
    /// </summary>
    private void PopulateFromSelection()
    {
        ClearAll();
        // An empty, null or single-object selection leaves everything cleared, matching the guard
        // in OnApply.
        if (_selectedObjects == null || _selectedObjects.Count < 2)
            return;

        var first = _selectedObjects[0];

        // For example, three Components select the "Component" entry, while a Component mixed with
        // an Assembly leaves the type null.
        if (_selectedObjects.All(o => o.ObjectType == first.ObjectType))
            SelectedObjectType = ObjectTypes.FirstOrDefault(t => t.ObjectType == first.ObjectType);

        // Null and empty references count as equal. Any object that is not an IItemObject blocks
        // the match. A shared reference that is blank or whitespace is not shown.
        if (first is EVRALIX.Project.Design.IItemObject firstItemObj)
        {
            string firstItemRef = firstItemObj.ItemReference ?? string.Empty;
            if (_selectedObjects.All(o =>
                    o is EVRALIX.Project.Design.IItemObject itemObj
                    && (itemObj.ItemReference ?? string.Empty) == firstItemRef))
            {
                if (!string.IsNullOrWhiteSpace(firstItemRef))
                    ItemReferenceText = firstItemRef;
            }
        }

        var firstAppearance = first.Appearance;

        // If the first object has no symbol, colour, width and height all stay blank, even if
        // other objects have symbols.
        if (firstAppearance?.Symbol != null)
        {
            var firstColor = firstAppearance.Symbol.Color;
            if (_selectedObjects.All(o =>
                    o.Appearance?.Symbol != null && o.Appearance.Symbol.Color.Equals(firstColor)))
            {
                // Palette entries are rebuilt from R, G and B alone before being turned into the
                // same string form, so an entry's own alpha plays no part. If no entry matches,
                // the selection stays null.
                string xml = firstColor.ToXmlString();
                SelectedObjectColor = ObjectColors.FirstOrDefault(c =>
                    new SKColor(c.Color.R, c.Color.G, c.Color.B).ToXmlString() == xml);
            }

            // Width and height are checked separately, so a shared width can show while the height
            // stays blank.
            if (_selectedObjects.All(o =>
                    o.Appearance?.Symbol != null
                    && o.Appearance.Symbol.Width == firstAppearance.Symbol.Width))
            {
                WidthText = firstAppearance.Symbol.Width.ToString();
            }

            if (_selectedObjects.All(o =>
                    o.Appearance?.Symbol != null
                    && o.Appearance.Symbol.Height == firstAppearance.Symbol.Height))
            {
                HeightText = firstAppearance.Symbol.Height.ToString();
            }
        }

        // Text colour, anchors and rotation follow the same unanimity rule, but are based on
        // TextFormat rather than Symbol.
        if (firstAppearance?.TextFormat != null)
        {
            var firstTextColor = firstAppearance.TextFormat.TextColor;
            if (_selectedObjects.All(o =>
                    o.Appearance?.TextFormat != null
                    && o.Appearance.TextFormat.TextColor.Equals(firstTextColor)))
            {
                string xml = firstTextColor.ToXmlString();
                SelectedTextColor = TextColors.FirstOrDefault(c =>
                    new SKColor(c.Color.R, c.Color.G, c.Color.B).ToXmlString() == xml);
            }

            if (_selectedObjects.All(o =>
                    o.Appearance?.TextFormat != null
                    && o.Appearance.TextFormat.XAnchor == firstAppearance.TextFormat.XAnchor))
            {
                TextXText = firstAppearance.TextFormat.XAnchor.ToString();
            }

            if (_selectedObjects.All(o =>
                    o.Appearance?.TextFormat != null
                    && o.Appearance.TextFormat.YAnchor == firstAppearance.TextFormat.YAnchor))
            {
                TextYText = firstAppearance.TextFormat.YAnchor.ToString();
            }

            if (_selectedObjects.All(o =>
                    o.Appearance?.TextFormat != null
                    && o.Appearance.TextFormat.TextRotate == firstAppearance.TextFormat.TextRotate))
            {
                // Any nonzero shared TextRotate shows as checked; OnApply writes back only 1 or 0.
                RotateTextWithObject = firstAppearance.TextFormat.TextRotate != 0;
            }
        }
    }

    /// <summary>
    /// Each setter raises its own change notification, so the view clears field by field.
    /// </summary>
    private void ClearAll()
    {
        ObjectTypeEnabled = false;
        ItemReferenceEnabled = false;
        ObjectColorEnabled = false;
        SizeEnabled = false;
        TextColorEnabled = false;
        TextPositionEnabled = false;
        TextRotationEnabled = false;
        RotateTextWithObject = false;
        SelectedObjectType = null;
        ItemReferenceText = string.Empty;
        SelectedObjectColor = null;
        SelectedTextColor = null;
        WidthText = string.Empty;
        HeightText = string.Empty;
        TextXText = string.Empty;
        TextYText = string.Empty;
    }

    /// <summary>
    /// Each object can get up to nine proposals: object colour, width, height, text colour, X, Y,
    /// rotation, item reference and type. Every call passes the Component entity type for both
    /// entity arguments and 0 as the index, whatever the object's type. Old values are recorded as
    /// strings.
    /// </summary>
    private void OnApply()
    {
        if (_selectedObjects == null || _selectedObjects.Count < 2 || _redLines == null || _hierData == null)
            return;

        foreach (var obj in _selectedObjects)
        {
            // Object color
            if (ObjectColorEnabled && SelectedObjectColor != null)
            {
                // An object with no symbol gets an empty old value, so it still receives a colour
                // proposal. Size, by contrast, skips objects without a symbol.
                string oldColor = obj.Appearance?.Symbol != null
                    ? obj.Appearance.Symbol.Color.ToXmlString()
                    : string.Empty;
                string newColor = new SKColor(
                    SelectedObjectColor.Color.R,
                    SelectedObjectColor.Color.G,
                    SelectedObjectColor.Color.B).ToXmlString();

                // Comparison uses string forms, so an object that already has the chosen colour
                // produces no red line.
                if (oldColor != newColor)
                {
                    _redLines.AddNewProposedValue(_hierData, eXpressCommentEntityType.Component,
                        new ProposedValue(oldColor, newColor, FieldType.Property, "Comp:Shape:XColor", "ObjectColor"),
                        oldColor, obj.ID, 0, eXpressCommentEntityType.Component);
                }
            }

            // Size
            if (SizeEnabled)
            {
                if (obj.Appearance?.Symbol != null)
                {
                    // Blank or unparseable text silently skips width for every object. The default
                    // integer parse accepts surrounding whitespace and leading zeros, so " 0120 "
                    // becomes "120"; against a current width of 100, it proposes "100" to "120".
                    if (!string.IsNullOrWhiteSpace(WidthText) && int.TryParse(WidthText, out var w))
                    {
                        string oldW = obj.Appearance.Symbol.Width.ToString();
                        string newW = w.ToString();
                        if (oldW != newW)
                        {
                            _redLines.AddNewProposedValue(_hierData, eXpressCommentEntityType.Component,
                                new ProposedValue(oldW, newW, FieldType.Property, "Comp:Shape:Size:w", "ObjectWidth"),
                                oldW, obj.ID, 0, eXpressCommentEntityType.Component);
                        }
                    }

                    // Height is parsed independently, so a valid height still applies when the
                    // width text is invalid.
                    if (!string.IsNullOrWhiteSpace(HeightText) && int.TryParse(HeightText, out var h))
                    {
                        string oldH = obj.Appearance.Symbol.Height.ToString();
                        string newH = h.ToString();
                        if (oldH != newH)
                        {
                            _redLines.AddNewProposedValue(_hierData, eXpressCommentEntityType.Component,
                                new ProposedValue(oldH, newH, FieldType.Property, "Comp:Shape:Size:h", "ObjectHeight"),
                                oldH, obj.ID, 0, eXpressCommentEntityType.Component);
                        }
                    }
                }
            }

            // Text color
            if (TextColorEnabled && SelectedTextColor != null)
            {
                // As with object colour, a missing TextFormat gives an empty old value, so a
                // proposal is still added.
                string oldTextColor = obj.Appearance?.TextFormat != null
                    ? obj.Appearance.TextFormat.TextColor.ToXmlString()
                    : string.Empty;
                string newTextColor = new SKColor(
                    SelectedTextColor.Color.R,
                    SelectedTextColor.Color.G,
                    SelectedTextColor.Color.B).ToXmlString();

                if (oldTextColor != newTextColor)
                {
                    _redLines.AddNewProposedValue(_hierData, eXpressCommentEntityType.Component,
                        new ProposedValue(oldTextColor, newTextColor, FieldType.Property, "Comp:Text:XColor", "TextColor"),
                        oldTextColor, obj.ID, 0, eXpressCommentEntityType.Component);
                }
            }

            // Text position
            if (TextPositionEnabled)
            {
                if (obj.Appearance?.TextFormat != null)
                {
                    // Same parsing rules as the size fields; objects without a TextFormat are
                    // skipped entirely.
                    if (!string.IsNullOrWhiteSpace(TextXText) && int.TryParse(TextXText, out var x))
                    {
                        string oldX = obj.Appearance.TextFormat.XAnchor.ToString();
                        string newX = x.ToString();
                        if (oldX != newX)
                        {
                            _redLines.AddNewProposedValue(_hierData, eXpressCommentEntityType.Component,
                                new ProposedValue(oldX, newX, FieldType.Property, "Comp:Text:TPos:x", "TextXAnchor"),
                                oldX, obj.ID, 0, eXpressCommentEntityType.Component);
                        }
                    }

                    if (!string.IsNullOrWhiteSpace(TextYText) && int.TryParse(TextYText, out var y))
                    {
                        string oldY = obj.Appearance.TextFormat.YAnchor.ToString();
                        string newY = y.ToString();
                        if (oldY != newY)
                        {
                            _redLines.AddNewProposedValue(_hierData, eXpressCommentEntityType.Component,
                                new ProposedValue(oldY, newY, FieldType.Property, "Comp:Text:TPos:y", "TextYAnchor"),
                                oldY, obj.ID, 0, eXpressCommentEntityType.Component);
                        }
                    }
                }
            }

            // Text rotation
            if (TextRotationEnabled)
            {
                if (obj.Appearance?.TextFormat != null)
                {
                    // The checkbox maps to 1 or 0. A stored rotation of 2 with the box checked
                    // proposes "2" to "1", because the values are compared as strings.
                    int newRot = RotateTextWithObject ? 1 : 0;
                    string oldRot = obj.Appearance.TextFormat.TextRotate.ToString();
                    string newRotStr = newRot.ToString();
                    if (oldRot != newRotStr)
                    {
                        _redLines.AddNewProposedValue(_hierData, eXpressCommentEntityType.Component,
                            new ProposedValue(oldRot, newRotStr, FieldType.Property, "Comp:Text:TextRotate", "TextRotation"),
                            oldRot, obj.ID, 0, eXpressCommentEntityType.Component);
                    }
                }
            }

            // Item reference
            if (ItemReferenceEnabled)
            {
                // Objects that are not IItemObject are skipped. Turning this on with empty text
                // proposes clearing the reference on every object that has a non-empty one.
                if (obj is EVRALIX.Project.Design.IItemObject itemObj)
                {
                    string oldRef = itemObj.ItemReference ?? string.Empty;
                    string newRef = ItemReferenceText ?? string.Empty;
                    if (oldRef != newRef)
                    {
                        _redLines.AddNewProposedValue(_hierData, eXpressCommentEntityType.Component,
                            new ProposedValue(oldRef, newRef, FieldType.Property, "Comp:ItemRef", "ItemReference"),
                            oldRef, obj.ID, 0, eXpressCommentEntityType.Component);
                    }
                }
            }

            // Object type
            if (ObjectTypeEnabled && SelectedObjectType != null)
            {
                // Types are compared by their XML string form, so objects that already have the
                // chosen type are left out.
                string oldType = obj.ObjectType.ToXmlString();
                string newType = SelectedObjectType.ObjectType.ToXmlString();
                if (oldType != newType)
                {
                    _redLines.AddNewProposedValue(_hierData, eXpressCommentEntityType.Component,
                        new ProposedValue(oldType, newType, FieldType.Property, "Comp:ObjectType", "ObjectType"),
                        oldType, obj.ID, 0, eXpressCommentEntityType.Component);
                }
            }
        }
    }
}
