/*
 * Shows report configurations in a grid, with a fixed name column and optional detail columns that
 * the user picks by checking nodes in a tree. FillViewControlTree builds a "Report Details" node
 * from the static column table. TreeControlAfterCheck adds checked columns to the inherited
 * SelectedColumns list and removes unchecked ones. InitializeGrid and FillGrid then use that list
 * to lay out columns and build one value row per configuration that passes RowIsNotFiltered. Of
 * the detail columns, only the two save flags are written back, through UpdateObject and
 * UpdateCell.
 */
using EVRALIX.AvaloniaTreeNodes;
using EVRALIX.Collections.SelectedObjects;
using EVRALIX.Draw;
using EVRALIX.Project.Design;
using EVRALIX.Workbench;
using Avalonia.Controls;
using Avalonia.Data;
using System;
using System.Collections.Generic;
using System.Linq;
using EVRALIX.Project.Text;
using EVRALIX.Workbench.Reports;

namespace EVRALIX.Controls.GridView.ViewSettings;

public class ReportConfigurationViewSettings : AbstractViewSettings
{

    /// <summary>
    /// The column table has seven entries, and their names must match the string cases in FillGrid
    /// and RowIsNotFiltered for values to appear or filter. "Report Format" lists four labelled
    /// ReportFormat choices. Each save flag has True/False choices with their own colours. "Report
    /// Type" has no choice list.
    /// </summary>
    private static readonly GridContextItem[] _reportConfigurationDetails = new GridContextItem[]{
        new GridContextItem("Is Default", GridDataType.String, ContextItemType.ItemDetails, true)
        , new GridContextItem("Report Format", GridDataType.Enum, ContextItemType.ItemDetails, true, Colors.Pink.ToSKColor()
            , new ComboBoxGridItem[]{ new ComboBoxGridItem("HTML", ReportFormat.Html), new ComboBoxGridItem("MS Word", ReportFormat.MSWord)
                , new ComboBoxGridItem("PDF", ReportFormat.PDF), new ComboBoxGridItem("RTF", ReportFormat.RTF) }
            , typeof(ReportFormat))
        , new GridContextItem("Report Type", GridDataType.Enum, ContextItemType.ItemDetails, true, Colors.Pink.ToSKColor())
        , new GridContextItem("Save Report Document", GridDataType.Boolean, ContextItemType.ItemDetails, false
            , Colors.Purple.ToSKColor()
            , new ComboBoxGridItem[]{ new ComboBoxGridItem("True", true, Colors.Purple.ToSKColor())
                , new ComboBoxGridItem("False", false, Colors.DarkKhaki.ToSKColor()) }
            , typeof(Boolean))
        , new GridContextItem("Report Document Location", GridDataType.String, ContextItemType.ItemDetails, true)
        , new GridContextItem("Save Xml Report", GridDataType.Boolean, ContextItemType.ItemDetails, false
        , Colors.Purple.ToSKColor()
        , new ComboBoxGridItem[]{ new ComboBoxGridItem("True", true, Colors.Purple.ToSKColor())
                , new ComboBoxGridItem("False", false, Colors.DarkKhaki.ToSKColor()) }
        , typeof(Boolean))
        , new GridContextItem("Xml Report Location", GridDataType.String, ContextItemType.ItemDetails, true)
    };

    public override GridContentsType ContentsType => GridContentsType.ReportConfigurations;

    /// <summary>
    /// Returns the shared static array itself rather than a copy, so every instance sees the same
    /// column items.
    /// </summary>
    public static GridContextItem[] ReportConfigurationDetails { get => _reportConfigurationDetails; }

    static ReportConfigurationViewSettings()
    {

    }

    public ReportConfigurationViewSettings() : base()
    {
    }

    public override void FillViewControlTree(List<GridViewTreeNode> rootList, WorkbenchDiagnostic diagnostic, SelectedObjectGridContextTypeCollection contentTypes)
    {
        // With no diagnostic the tree gets no node at all.
        if (diagnostic == null) { return; }
        // The node name must equal the string tested in TreeControlAfterCheck, which tells the
        // parent node apart from its column children.
        GridViewTreeNode reportDetails = new GridViewTreeNode { Name = "Report Details" };
        rootList.Add(reportDetails);
        UpdateNode(reportDetails, _reportConfigurationDetails);
    }

    public override void TreeControlAfterCheck(GridViewTreeNode node, WorkbenchDiagnostic diagnostic)
    {
        if (diagnostic == null) { return; }
        if (diagnostic.Design == null) { return; }
        if (node != null)
        {
            // Checking the parent node adds or removes its column children as a group. Any other
            // node stands for a single column.
            if (node.Name == "Report Details")
            {
                AddRemoveChildren(node, ReportConfigurationDetails);
            }
            else
            {
                GridContextItem item = node.Item;
                if (item != null)
                {
                    if (node.IsChecked)
                    {
                        // A checked child's item joins SelectedColumns, which FillGrid walks in
                        // order to place values.
                        SelectedColumns.Add(item);
                    }
                    else
                    {
                        SelectedColumns.Remove(item);
                    }
                }
            }
        }
    }

    public override void InitializeGrid(DataGrid gridView)
    {
        // This column is added before BuildGridColumns, so it sits at index 0. FillGrid reads the
        // header of Columns[j + 1] for SelectedColumns[j], so it relies on this column staying
        // first.
        GridContextItem item = new GridContextItem("Report Name", GridDataType.String, ContextItemType.ItemDetails, false, Colors.Pink.ToSKColor()) { MinimumColumnWidth = 200 };
        DataGridTextColumn col = new DataGridTextColumn
        {
            Header = "Report Name", IsReadOnly = true, MinWidth = 200, Binding = new Binding("Values[0]") { Mode = BindingMode.TwoWay }, Tag = item
        };
        gridView.Columns.Add(col);
        BuildGridColumns(gridView);
    }

    public override void FillGrid(DataGrid gridView, SelectedObjectCollection2 selectedObjects, WorkbenchDiagnostic diagnostic, String filter)
    {
        if (diagnostic == null) { return; }
        if (diagnostic.Design == null) { return; }
        int selectedIndex;
        // PreFill provides the selection index and first column to restore. If it gives no first
        // column, the grid is left unfilled.
        GridContextItem firstColumn; PreFill(gridView, out selectedIndex, out firstColumn);
        if (firstColumn == null) { return; }
        SelectedReportConfigurationLayoutCollection rcs = selectedObjects.ReportConfigurations;
        int rcCount = rcs.Count;
        int columnCount = SelectedColumns.Count;
        List<object[]> rows = new List<object[]>(rcCount);
        List<object> rowobjects = new List<object>(rcCount);
        // rowobjects gets an entry only for configurations that pass the filter, so it stays in
        // step with rows index for index.
        for (int i = 0; i < rcCount; i++)
        {
            IReportConfiguration rc = rcs[i];
            bool passesFilter = RowIsNotFiltered(rc, filter, firstColumn, diagnostic);
            if (passesFilter)
            {
                rowobjects.Add(rc);
                // Row layout is the configuration at 0, its name at 1, then one slot per selected
                // column. For example, with "Report Format" and "Save Xml Report" selected the row
                // is [rc, name, format, saveXml], length 4.
                Object[] r = new object[SelectedColumns.Count + 2];
                r[0] = rc;
                r[1] = rc.Name;
                for (int j = 0; j < columnCount; j++)
                {
                    // The value is chosen by the grid column's header text. If a header matches no
                    // case, its slot stays null.
                    string columnHeader = gridView.Columns[j + 1].Header?.ToString() ?? "";
                    string columnName = SelectedColumns[j].ColumnName;
                    switch (columnHeader)
                    {
                        case "Is Default":
                            r[j + 2] = rc.IsDefault;
                            break;
                        case "Report Format":
                            r[j + 2] = rc.ReportFormat;
                            break;
                        case "Report Type":
                            r[j + 2] = rc.ReportType;
                            break;
                        case "Save Report Document":
                            r[j + 2] = rc.SaveReportDocument;
                            break;
                        case "Report Document Location":
                            r[j + 2] = rc.ReportDocumentLocation;
                            break;
                        case "Save Xml Report":
                            r[j + 2] = rc.SaveXmlReport;
                            break;
                        case "Xml Report Location":
                            r[j + 2] = rc.XmlReportLocation;
                            break;
                        default:
                            break;
                    }
                }
                rows.Add(r);
            }
        }
        // The filled rows, their objects, the first column and the saved index go to
        // PostFillAndSelect together, so it can show the rows and restore the selection.
        PostFillAndSelect(gridView, rows, rowobjects, firstColumn, selectedIndex);
    }

    public override bool RowIsNotFiltered(object rowobject, string filter, GridContextItem item, WorkbenchDiagnostic diagnostic)
    {
        // Each guard returns true, so a missing diagnostic, column, filter or configuration keeps
        // the row visible.
        if (diagnostic == null) { return true; }
        if (item == null) { return true; }
        if (String.IsNullOrWhiteSpace(filter)) { return true; }
        String lowerFilter = filter.ToLower();
        String column = item.ColumnName;
        IReportConfiguration row = rowobject as IReportConfiguration;
        if (row == null) { return true; }
        // The switch uses the column name of the item passed in, which FillGrid gives as PreFill's
        // first column. A column with no case here, such as "Report Type", keeps every row.
        switch (column)
        {
            case "Report Name":
                return row.Name.ToLower().Contains(lowerFilter, StringComparison.CurrentCultureIgnoreCase);
            case "Is Default":
                // Booleans are matched through their "True"/"False" text. For example, the filter
                // "tru" keeps only default configurations.
                return row.IsDefault.ToString().ToLower().Contains(lowerFilter, StringComparison.CurrentCultureIgnoreCase);
            case "Report Format":
                if (item.ValueToString == null) { return true; }
                // The format is matched through the column's own display text. If there is no
                // converter, or it returns null, the row is kept.
                return item.ValueToString.Invoke(row.ReportFormat)?.ToLower().Contains(lowerFilter, StringComparison.CurrentCultureIgnoreCase) ?? true;
            case "Save Report Document":
                return row.SaveReportDocument.ToString().ToLower().Contains(lowerFilter, StringComparison.CurrentCultureIgnoreCase);
            case "Report Document Location":
                return row.ReportDocumentLocation.ToLower().Contains(lowerFilter, StringComparison.CurrentCultureIgnoreCase);
            case "Save Xml Report":
                return row.SaveXmlReport.ToString().ToLower().Contains(lowerFilter, StringComparison.CurrentCultureIgnoreCase);
            case "Xml Report Location":
                return row.XmlReportLocation.ToLower().Contains(lowerFilter, StringComparison.CurrentCultureIgnoreCase);
            default:
                return true;
        }
    }

    public override void UpdateObject(DynamicRow row, Object selectedObject, GridContextItem contextItem, Object value, WorkbenchDiagnostic diagnostic)
    {
        if (diagnostic == null) { return; }
        if (diagnostic.Design == null) { return; }
        if (contextItem == null) { return; }
        IReportConfiguration configuration = selectedObject as IReportConfiguration;
        if (configuration == null) { return; }
        // Only the two save flags are written to the configuration. Other columns, and values that
        // are not Boolean, are ignored.
        if (contextItem.ColumnName.Equals("Save Report Document"))
        { if (value is Boolean save) { configuration.SaveReportDocument = save; } }
        else if (contextItem.ColumnName.Equals("Save Xml Report"))
        { if (value is Boolean save) { configuration.SaveXmlReport = save; } }
    }

    public override void UpdateCell(DynamicRow dynamicRow, Object selectedObject, GridContextItem contextItem, Object value, WorkbenchDiagnostic diagnostic)
    {
        if (diagnostic == null) { return; }
        if (diagnostic.Design == null) { return; }
        if (contextItem == null) { return; }
        if (!(selectedObject is IReportConfiguration)) { return; }
        String name = contextItem.ColumnName;
        // The row's cell is updated under the column name only for the same two flags with a
        // Boolean value, matching UpdateObject.
        if (name.Equals("Save Report Document") || name.Equals("Save Xml Report"))
        { if (value is Boolean save) { dynamicRow.UpdateValue(name, save); } }
    }
}
