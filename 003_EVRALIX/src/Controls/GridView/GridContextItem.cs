using System;
using System.Collections.Generic;
using SkiaSharp;
using Avalonia.Controls;
using EVRALIX.AvaloniaTreeNodes;
using EVRALIX.Draw;

namespace EVRALIX.Controls.GridView;

/// <summary>
/// Object containing information on the the content to display in a data grid
/// </summary>
public class GridContextItem
{
    /// <summary>
    /// Gets or sets the name of the column.
    /// </summary>
    /// <value>The name of the column.</value>
    public string ColumnName { get; set; }

    /// <summary>
    /// Gets or sets the width of the minimum column, used when displaying grid without any headers.
    /// </summary>
    /// <value>The width of the minimum column.</value>
    public int MinimumColumnWidth { get; set; }

    /// <summary>
    /// Gets or sets the maximum width when displayed in a grid without headers.
    /// </summary>
    /// <value>The maximum width of the auto column.</value>
    public int MaximumAutoColumnWidth { get; set; }

    /// <summary>
    /// Gets or sets the type of the column.
    /// </summary>
    /// <value>The type of the column.</value>
    public GridDataType DataType { get; set; }

    /// <summary>
    /// Gets or sets the item type.
    /// </summary>
    /// <value>The item type.</value>
    public ContextItemType ItemType { get; set; }

    /// <summary>
    /// Gets or sets whether or not the item is readonly.
    /// </summary>
    /// <value><c>true</c> if read only; otherwise, <c>false</c>.</value>
    public bool ReadOnly { get; set; }

    /// <summary>
    /// Gets or sets whether the item should be a selection
    /// </summary>
    public bool IsSelection { get; set; }

    /// <summary>
    /// Gets or sets the combo box items.
    /// </summary>
    /// <value>The combo box items.</value>
    public List<ComboBoxGridItem> ComboBoxItems{ get; set; }

    /// <summary>
    /// Gets or sets the color of the default.
    /// </summary>
    /// <value>The color of the default.</value>
    public SKColor DefaultColor { get; set; }

    /// <summary>
    /// Gets or sets the type of the value.
    /// </summary>
    /// <value>The type of the value.</value>
    public Type ValueType { get; set; }

    /// <summary>
    /// Gets or sets the value to string delegate.
    /// </summary>
    /// <value>The value to string.</value>
    public ToStringDelegate ValueToString { get; set; }

    /// <summary>
    /// Gets or sets the set cell value to string.
    /// </summary>
    /// <value>The set cell value to string.</value>
    public SetCellValueToString SetCellValueToString { get; set; }

    /// <summary>
    /// Gets or sets the combo box item delegate.
    /// </summary>
    /// <value>The combo box item delegate.</value>
    public ComboBoxItemDelegate ComboBoxItemDelegate { get; set; }

    /// <summary>
    /// The attribute
    /// </summary>
    public EVRALIX.Project.Types.ValueTemplate Attribute { get; set; }

    /// <summary>
    /// The project classification
    /// </summary>
    public EVRALIX.Project.Design.Classification Classification { get; set; }

    /// <summary>
    /// Gets or sets a value indicating the item supports mulitline editing
    /// </summary>
    public bool Multiline { get; set; }

    /// <summary>
    /// Initializes a new instance of the <see cref="GridContextItem" /> class. The default constructor provides a base implementation, suitable
    /// for use with strings.
    /// </summary>
    public GridContextItem(EVRALIX.Project.Types.ValueTemplate attribute)
    {
        // Columns built from a value template start as plain editable strings and keep the
        // template in Attribute; Classification stays null, so tree changes never rebuild this
        // column's choices.
        ColumnName = attribute.Name;
        MinimumColumnWidth = 0;
        // int.MaxValue leaves auto-sizing effectively unbounded; only the constructor taking
        // maxAutoColumnWidth sets a real cap.
        MaximumAutoColumnWidth = int.MaxValue;
        DataType = GridDataType.String;
        ItemType = ContextItemType.Attribute;
        ReadOnly = false;
        IsSelection = false;
        ComboBoxItems = new List<ComboBoxGridItem>();
        // Black is used wherever a value has no matching choice, as GetValueColor returns
        // DefaultColor in that case.
        DefaultColor = Colors.Black.ToSKColor();
        ValueToString = null;
        SetCellValueToString = null;
        Multiline = false;

        Attribute = attribute;
        Classification = null;
    }



    /// <summary>
    /// For Classification 
    /// Initializes a new instance of the <see cref="GridContextItem" /> class. The default constructor provides a base implementation, suitable
    /// for use with strings.
    /// </summary>
    public GridContextItem(EVRALIX.Project.Design.Classification classification)
    {
        ColumnName = classification.Name;
        MinimumColumnWidth = 0;
        MaximumAutoColumnWidth = int.MaxValue;
        // A classification column is always an enum selection whose cell values are
        // ClassificationItem objects, matching ValueType below.
        DataType = GridDataType.Enum;
        ItemType = ContextItemType.ItemClassification;
        ReadOnly = false;
        IsSelection = true;

        // The list must exist before AddClassificationItemsToComboBox runs, since that method
        // appends to it.
        ComboBoxItems = new List<ComboBoxGridItem>();
        // This dereferences classification before the null check further down, so a null
        // classification throws here.
        AddClassificationItemsToComboBox(classification.ChildItems);


        DefaultColor = Colors.Black.ToSKColor();
        ValueToString = null;

        ValueType = typeof(EVRALIX.Project.Design.ClassificationItem);
        SetCellValueToString = null;
        Multiline = false;

        Attribute = null;
        Classification = classification;

        // Subscribing keeps the column heading in step when the classification is renamed; the
        // handler holds this item alive as long as the classification lives.
        if (Classification != null)
        {
            Classification.NameChanged += Classification_NameChanged;
        }
    }

    void Classification_NameChanged(object sender, EventArgs e)
    {
        // An empty string replaces null so Equals and GetHashCode never see a null name from a
        // rename.
        ColumnName = Classification?.Name ?? string.Empty;
    }

    /// <summary>
    /// Walks the tree depth first, so each item is followed by its descendants; for A with children
    /// B and C the list is A, B, C.
    /// </summary>
    void AddClassificationItemsToComboBox(EVRALIX.Project.Design.ClassificationItemDisplayCollection items)
    {
        // Removing before adding keeps exactly one subscription per collection, so repeated
        // rebuilds do not fire the handler several times for one change.
        items.CollectionChanged -= Items_CollectionChanged;
        items.CollectionChanged += Items_CollectionChanged;

        foreach (EVRALIX.Project.Design.ClassificationItem item in items)
        {
            // HierarchicalName is the display text, so items with equal leaf names in different
            // branches stay distinguishable.
            ComboBoxGridItem newItem = new ComboBoxGridItem(item.HierarchicalName, item, Colors.Blue.ToSKColor());

            ComboBoxItems.Add(newItem);

            // Leaf items recurse too, so their empty child list is subscribed and a child added
            // to them later rebuilds the list.
            AddClassificationItemsToComboBox(item.ChildItems);
        }
    }

    /// <summary>
    /// The top level is not resubscribed here because its subscription from construction remains;
    /// deeper levels go through AddClassificationItemsToComboBox and are resubscribed.
    /// </summary>
    void UpdateClassificationComboBox(EVRALIX.Project.Design.ClassificationItemDisplayCollection items)
    {
        foreach (EVRALIX.Project.Design.ClassificationItem item in items)
        {
            ComboBoxGridItem newItem = new ComboBoxGridItem(item.HierarchicalName, item, Colors.Blue.ToSKColor());

            ComboBoxItems.Add(newItem);

            AddClassificationItemsToComboBox(item.ChildItems);
        }
    }

    /// <summary>
    /// Any change at any depth rebuilds the whole list from the root, since the sender is not used.
    /// </summary>
    void Items_CollectionChanged(object sender, EventArgs e)
    {
        // Clearing first prevents duplicates, as the rebuild appends every item again.
        this.ComboBoxItems.Clear();
        if (Classification != null)
        {
            UpdateClassificationComboBox(Classification.ChildItems);
        }
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="GridContextItem" /> class.
    /// </summary>
    public GridContextItem()
    {
        ColumnName = string.Empty;
        MinimumColumnWidth = 0;
        MaximumAutoColumnWidth = int.MaxValue;
        DataType = GridDataType.String;
        ItemType = ContextItemType.Attribute;
        ReadOnly = false;
        IsSelection = false;
        ComboBoxItems = new List<ComboBoxGridItem>();
        DefaultColor = Colors.Black.ToSKColor();
        ValueToString = null;
        SetCellValueToString = null;
        Multiline = false;

        Attribute = null;
        Classification = null;
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="GridContextItem" /> class.
    /// </summary>
    /// <param name="columnName">Name of the column.</param>
    /// <param name="itemType">The item type.</param>
    public GridContextItem(string columnName, ContextItemType itemType)
    {
        ColumnName = columnName;
        MinimumColumnWidth = 0;
        MaximumAutoColumnWidth = int.MaxValue;
        DataType = GridDataType.String;
        ItemType = itemType;
        ReadOnly = false;
        IsSelection = false;
        ComboBoxItems = new List<ComboBoxGridItem>();
        DefaultColor = Colors.Black.ToSKColor();
        ValueToString = null;
        SetCellValueToString = null;
        Multiline = false;

        Attribute = null;
        Classification = null;
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="GridContextItem" /> class.
    /// </summary>
    /// <param name="columnName">Name of the column.</param>
    /// <param name="dataType">Type of the data.</param>
    /// <param name="itemType">The item type.</param>
    /// <param name="readOnly">if set to <c>true</c> [read only].</param>
    public GridContextItem(string columnName, GridDataType dataType, ContextItemType itemType, bool readOnly)
    {
        ColumnName = columnName;
        MinimumColumnWidth = 0;
        MaximumAutoColumnWidth = int.MaxValue;
        DataType = dataType;
        ItemType = itemType;
        ReadOnly = readOnly;
        IsSelection = false;
        ComboBoxItems = new List<ComboBoxGridItem>();
        DefaultColor = Colors.Black.ToSKColor();
        ValueToString = null;
        SetCellValueToString = null;
        Multiline = false;

        Attribute = null;
        Classification = null;
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="GridContextItem" /> class.
    /// </summary>
    /// <param name="columnName">Name of the column.</param>
    /// <param name="dataType">Type of the data.</param>
    /// <param name="itemType">The item type.</param>
    /// <param name="readOnly">if set to <c>true</c> [read only].</param>
    /// <param name="defaultColor">Color of the default.</param>
    public GridContextItem(string columnName, GridDataType dataType, ContextItemType itemType, bool readOnly, SKColor defaultColor)
    {
        ColumnName = columnName;
        MinimumColumnWidth = 0;
        MaximumAutoColumnWidth = int.MaxValue;
        DataType = dataType;
        ItemType = itemType;
        ReadOnly = readOnly;
        IsSelection = false;
        ComboBoxItems = new List<ComboBoxGridItem>();
        DefaultColor = defaultColor;
        ValueToString = null;
        SetCellValueToString = null;
        Multiline = false;

        Attribute = null;
        Classification = null;
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="GridContextItem" /> class.
    /// </summary>
    /// <param name="columnName">Name of the column.</param>
    /// <param name="dataType">Type of the data.</param>
    /// <param name="itemType">The item type.</param>
    /// <param name="readOnly">if set to <c>true</c> [read only].</param>
    /// <param name="defaultColor">Color of the default.</param>
    /// <param name="maxAutoColumnWidth">Maximum auto column width</param>
    public GridContextItem(string columnName, GridDataType dataType, ContextItemType itemType, bool readOnly, SKColor defaultColor, int maxAutoColumnWidth)
    {
        // Unlike the other constructors this one caps auto width and turns on multiline editing.
        ColumnName = columnName;
        MinimumColumnWidth = 0;
        MaximumAutoColumnWidth = maxAutoColumnWidth;
        DataType = dataType;
        ItemType = itemType;
        ReadOnly = readOnly;
        IsSelection = false;
        ComboBoxItems = new List<ComboBoxGridItem>();
        DefaultColor = defaultColor;
        ValueToString = null;
        SetCellValueToString = null;
        Multiline = true;

        Attribute = null;
        Classification = null;
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="GridContextItem" /> class. Constructor suitable for comboboxes
    /// </summary>
    /// <param name="columnName">Name of the column.</param>
    /// <param name="dataType">Type of the data.</param>
    /// <param name="itemType">The item type.</param>
    /// <param name="readOnly">if set to <c>true</c> [read only].</param>
    /// <param name="defaultColor">Color of the default.</param>
    /// <param name="comboBoxItems">The combo box items.</param>
    public GridContextItem(string columnName, GridDataType dataType, ContextItemType itemType, bool readOnly, SKColor defaultColor, ComboBoxGridItem[] comboBoxItems, Type valueType)
    {
        ColumnName = columnName;
        MinimumColumnWidth = 0;
        MaximumAutoColumnWidth = int.MaxValue;
        DataType = dataType;
        ItemType = itemType;
        ReadOnly = readOnly;
        // Any column given a choice list is a selection even when the array is null and the list
        // stays empty.
        IsSelection = true;
        ComboBoxItems = new List<ComboBoxGridItem>();
        // A null array is accepted and leaves an empty list rather than throwing.
        if (comboBoxItems != null)
            ComboBoxItems.AddRange(comboBoxItems);
        DefaultColor = defaultColor;
        ValueType = valueType;
        ValueToString = null;
        SetCellValueToString = null;
        Multiline = false;

        Attribute = null;
        Classification = null;
    }

    /// <summary>
    /// Gets the color of the value.
    /// </summary>
    /// <param name="value">The value.</param>
    /// <returns>Color.</returns>
    public SKColor GetValueColor(object value)
    {
        // With no choices or a null value there is nothing to match, so the default colour is
        // returned at once.
        if (ComboBoxItems.Count == 0 || value == null)
            return DefaultColor;
        else
        {
            foreach (ComboBoxGridItem item in ComboBoxItems)
            {
                // The first matching choice wins, so with duplicate values only the earlier one's
                // colour is ever used.
                if (item.Value != null && item.Value.Equals(value))
                    return item.BackgroundColor;
            }
        }

        return DefaultColor;
    }

    /// <summary>
    /// Avalonia based control methods
    /// Gets the combo box items.
    /// </summary>
    /// <param name="cell">The cell.</param>
    /// <returns>List of ComboBoxGridItems.</returns>
    public List<ComboBoxGridItem> GetComboBoxItems(DataGridCell cell)
    {
        // A per-cell delegate, when set, fully replaces the static list, letting choices depend on
        // the row.
        if (this.ComboBoxItemDelegate != null)
        {
            return this.ComboBoxItemDelegate(cell);
        }
        return ComboBoxItems;
    }

    /// <summary>
    /// Determines whether the specified <see cref="System.Object" /> is equal to this instance.
    /// </summary>
    /// <param name="obj">The object.</param>
    /// <returns><c>true</c> if obj == this, otherwise <c>false</c>.</returns>
    public override bool Equals(object obj)
    {
        // Identity is name plus item type only; data type, widths and choices are ignored, so two
        // differently configured columns with the same name and type are equal.
        if (obj != null && obj is GridContextItem o)
        {
            // Throws if o has a null ColumnName, which the string constructors allow.
            return ((o.ColumnName.Equals(this.ColumnName) && (o.ItemType.Equals(this.ItemType))));
        }

        return false;
    }

    /// <summary>
    /// Returns a hash code for this instance.
    /// </summary>
    /// <returns>A hash code for this object.</returns>
    public override int GetHashCode()
    {
        // Matches Equals by hashing only the name and item type; a null or empty name contributes
        // nothing, so equal items always hash alike.
        int retVal = 0;

        if (!string.IsNullOrEmpty(this.ColumnName))
            retVal += this.ColumnName.GetHashCode();
        retVal += this.ItemType.GetHashCode();

        return retVal;
    }
}
