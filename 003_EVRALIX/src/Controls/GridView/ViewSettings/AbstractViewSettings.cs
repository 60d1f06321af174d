using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Data.Converters;
using EVRALIX.AvaloniaTreeNodes;
using EVRALIX.Collections.SelectedObjects;
using EVRALIX.Project;
using EVRALIX.Project.Design;
using EVRALIX.Project.Types;
using EVRALIX.Project.Types.Appearance;
using EVRALIX.Workbench;
using SkiaSharp;

namespace EVRALIX.Controls.GridView.ViewSettings
{
    /// <summary>
    /// Base of the per-contents grid settings. Grid column 0 is the name column each subclass adds in
    /// InitializeGrid; column j + 1 shows SelectedColumns[j]. A row array holds the row object at 0,
    /// the name at 1 and SelectedColumns[j] at j + 2; the row shown in the grid drops slot 0.
    /// </summary>
    public abstract class AbstractViewSettings
    {
        /// <summary>Per-cell flags handed to PostFillAndSelect; a set flag keeps that cell from editing.</summary>
        private static readonly ConditionalWeakTable<DynamicRow, bool[]> _cellFlags = new();

        public abstract GridContentsType ContentsType { get; }

        /// <summary>The detail columns shown after the name column, in the order they were checked.</summary>
        public List<GridContextItem> SelectedColumns { get; } = new List<GridContextItem>();

        public abstract void FillViewControlTree(List<GridViewTreeNode> rootList, WorkbenchDiagnostic diagnostic, SelectedObjectGridContextTypeCollection contentTypes);

        public abstract void TreeControlAfterCheck(GridViewTreeNode node, WorkbenchDiagnostic diagnostic);

        public abstract void InitializeGrid(DataGrid gridView);

        public abstract void FillGrid(DataGrid gridView, SelectedObjectCollection2 selectedObjects, WorkbenchDiagnostic diagnostic, string filter);

        public abstract bool RowIsNotFiltered(object rowobject, string filter, GridContextItem item, WorkbenchDiagnostic diagnostic);

        public abstract void UpdateObject(DynamicRow row, object selectedObject, GridContextItem contextItem, object value, WorkbenchDiagnostic diagnostic);

        public abstract void UpdateCell(DynamicRow dynamicRow, object selectedObject, GridContextItem contextItem, object value, WorkbenchDiagnostic diagnostic);

        /// <summary>
        /// Deletes the objects of the selected rows from the design. Contents that cannot be deleted
        /// from the grid keep this default, which leaves the design as it is.
        /// </summary>
        public virtual void DeleteContent(WorkbenchDiagnostic diagnostic, DataGrid gridView)
        {
        }

        /// <summary>
        /// Replaces every column after the name column with one text column per selected column.
        /// </summary>
        public void BuildGridColumns(DataGrid gridView)
        {
            while (gridView.Columns.Count > 1)
                gridView.Columns.RemoveAt(gridView.Columns.Count - 1);

            for (int j = 0; j < SelectedColumns.Count; j++)
            {
                GridContextItem item = SelectedColumns[j];
                Binding binding = new Binding($"Values[{j + 1}]") { Mode = item.ReadOnly ? BindingMode.OneWay : BindingMode.TwoWay };
                if (item.ValueToString != null)
                {
                    binding.Mode = BindingMode.OneWay;
                    binding.Converter = new FuncValueConverter<object, string>(v => v == null ? string.Empty : item.ValueToString(v));
                }

                gridView.Columns.Add(new DataGridTextColumn
                {
                    Header = item.ColumnName,
                    Tag = item,
                    IsReadOnly = item.ReadOnly || item.ValueToString != null,
                    MinWidth = item.MinimumColumnWidth,
                    Binding = binding
                });
            }
        }

        /// <summary>
        /// Before the rows are replaced: gives the grid's selected row index and the item of its first
        /// visible column, which is the column the filter text is matched against (null without one).
        /// </summary>
        public static void PreFill(DataGrid gridView, out int selectedIndex, out GridContextItem firstItem)
        {
            selectedIndex = gridView.SelectedIndex;
            firstItem = gridView.Columns.FirstOrDefault(c => c.IsVisible && c.Tag is GridContextItem)?.Tag as GridContextItem;
        }

        /// <summary>
        /// Puts the rows into the grid, one per row object, and selects the row at selectedIndex again
        /// (the last row when there are fewer rows now). cellFlags, when given, holds one flag per
        /// selected column for each row; a flagged cell cannot be edited.
        /// </summary>
        public static void PostFillAndSelect(DataGrid gridView, List<object[]> rows, List<object> rowObjects, GridContextItem item, int selectedIndex, List<bool[]> cellFlags = null)
        {
            Dictionary<string, int> columnMap = new Dictionary<string, int>();
            Dictionary<int, string> columnNames = new Dictionary<int, string>();
            for (int c = 0; c < gridView.Columns.Count; c++)
            {
                string name = (gridView.Columns[c].Tag as GridContextItem)?.ColumnName ?? gridView.Columns[c].Header?.ToString() ?? string.Empty;
                columnMap.TryAdd(name, c);
                columnNames[c] = name;
            }

            List<DynamicRow> gridRows = new List<DynamicRow>(rows.Count);
            for (int i = 0; i < rows.Count; i++)
            {
                object[] values = rows[i];
                DynamicRow row = new DynamicRow(values.Skip(1).ToArray(), columnMap, columnNames, i < rowObjects.Count ? rowObjects[i] : values[0]);
                if (cellFlags != null && i < cellFlags.Count && cellFlags[i] != null)
                    _cellFlags.AddOrUpdate(row, cellFlags[i]);
                gridRows.Add(row);
            }

            gridView.BeginningEdit -= GridView_BeginningEdit;
            gridView.BeginningEdit += GridView_BeginningEdit;
            gridView.ItemsSource = gridRows;

            if (gridRows.Count > 0 && selectedIndex >= 0)
                gridView.SelectedIndex = Math.Min(selectedIndex, gridRows.Count - 1);
        }

        private static void GridView_BeginningEdit(object sender, DataGridBeginningEditEventArgs e)
        {
            // Grid column c shows selected column c - 1; the name column has no flag.
            int column = e.Column.DisplayIndex - 1;
            if (e.Row.DataContext is DynamicRow row && _cellFlags.TryGetValue(row, out bool[] flags) && column >= 0 && column < flags.Length && flags[column])
                e.Cancel = true;
        }

        /// <summary>
        /// Fills a group node with one unchecked child per item; the group is checked only when all its
        /// children are.
        /// </summary>
        public static void UpdateNode(GridViewTreeNode node, GridContextItem[] items)
        {
            node.Children.Clear();
            foreach (GridContextItem item in items)
                node.Children.Add(new GridViewTreeNode { Name = item.ColumnName, Item = item });
            node.IsChecked = node.Children.Count > 0 && node.Children.All(c => c.IsChecked);
        }

        /// <summary>
        /// Fills a group node with one child per attribute template, each carrying an attribute column.
        /// </summary>
        public static void UpdateAttributesNode(GridViewTreeNode node, IEnumerable<ValueTemplate> attributes)
        {
            UpdateNode(node, attributes.Select(a => new GridContextItem(a)).ToArray());
        }

        /// <summary>
        /// Fills a group node with one child per classification, each carrying a classification column.
        /// </summary>
        public static void UpdateItemClassificationsNode(GridViewTreeNode node, IEnumerable<Classification> classifications)
        {
            UpdateNode(node, classifications.Select(c => new GridContextItem(c)).ToArray());
        }

        /// <summary>
        /// A checked group node checks all its children and shows their columns; an unchecked one
        /// hides them all.
        /// </summary>
        public void AddRemoveChildren(GridViewTreeNode node, GridContextItem[] items)
        {
            foreach (GridContextItem item in items)
            {
                SelectedColumns.Remove(item);
                if (node.IsChecked)
                    SelectedColumns.Add(item);

                foreach (GridViewTreeNode child in node.Children)
                {
                    if (item.Equals(child.Item))
                        child.IsChecked = node.IsChecked;
                }
            }
        }

        /// <summary>
        /// As AddRemoveChildren, for the attribute columns of the given templates.
        /// </summary>
        public void AddAttributeChildren(GridViewTreeNode node, IEnumerable<ValueTemplate> attributes, ProjectData design)
        {
            AddRemoveChildren(node, attributes.Select(a => new GridContextItem(a)).ToArray());
        }

        /// <summary>
        /// As AddRemoveChildren, for the classification columns.
        /// </summary>
        public void AddClassificationChildren(GridViewTreeNode node, IEnumerable<Classification> classifications)
        {
            AddRemoveChildren(node, classifications.Select(c => new GridContextItem(c)).ToArray());
        }

        /// <summary>
        /// Gives the named column its display conversion and, when given, its text-to-cell writer.
        /// </summary>
        public static void SetValueToString(GridContextItem[] items, string columnName, ToStringDelegate valueToString, SetCellValueToString setCellValueToString = null)
        {
            foreach (GridContextItem item in items)
            {
                if (item.ColumnName == columnName)
                {
                    item.ValueToString = valueToString;
                    if (setCellValueToString != null)
                        item.SetCellValueToString = setCellValueToString;
                }
            }
        }

        /// <summary>
        /// Writes an attribute cell's text into the object's attribute of that column as the edited
        /// value, adding the attribute from the column's template when the object has none yet.
        /// </summary>
        public static void UpdateAttribute(GridContextItem contextItem, AttributeCollection attributes, object value, ProjectData design)
        {
            if (contextItem == null || attributes == null)
                return;

            Attr attr = attributes.FindAttibuteByName(contextItem.ColumnName);
            if (attr == null)
            {
                if (contextItem.Attribute == null)
                    return;
                attr = new Attr { Template = contextItem.Attribute };
                attributes.Add(attr);
            }

            attr.EditedValue = value?.ToString();
            if (design != null)
                design.UpdateRequired = true;
        }

        /// <summary>
        /// Toggles one style flag in the cell's current text style; None clears all flags.
        /// </summary>
        public static void UpdateTextStyleCell(DynamicRow dynamicRow, string columnName, TextStyle style)
        {
            TextStyle current = dynamicRow.GetValue(columnName) is TextStyle ts ? ts : TextStyle.None;
            dynamicRow.UpdateValue(columnName, style == TextStyle.None ? TextStyle.None : current ^ style);
        }

        public static string TextStyleToString(object value)
        {
            return value is TextStyle ts ? ts.ToString() : string.Empty;
        }

        public static string ToPointString(int x, int y)
        {
            return string.Format(CultureInfo.InvariantCulture, "{0}, {1}", x, y);
        }

        public static bool TryParsePointString(string text, out SKPointI point)
        {
            point = default;
            if (!TryParsePair(text, out int x, out int y))
                return false;
            point = new SKPointI(x, y);
            return true;
        }

        public static string ToSizeString(int height, int width)
        {
            return string.Format(CultureInfo.InvariantCulture, "{0}, {1}", height, width);
        }

        /// <summary>
        /// Reads the "height, width" text that ToSizeString writes.
        /// </summary>
        public static bool TryParseSizeString(string text, out SKSizeI size)
        {
            size = default;
            if (!TryParsePair(text, out int height, out int width))
                return false;
            size = new SKSizeI(width, height);
            return true;
        }

        private static bool TryParsePair(string text, out int first, out int second)
        {
            first = second = 0;
            string[] parts = (text ?? string.Empty).Split(',');
            return parts.Length == 2
                && int.TryParse(parts[0].Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out first)
                && int.TryParse(parts[1].Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out second);
        }
    }
}
