/*
 * Drives the grid when it lists ports. It keeps a static list of optional port columns, offers
 * them as check boxes under one tree node, and builds a grid whose first column is always an
 * editable Port Name column. FillGrid gathers ports from the current selection and hierarchy level
 * into the selection's port collection, skipping any already present. It then turns each port that
 * passes RowIsNotFiltered into one object array, with cells ordered by the grid's column headers.
 * Edits come back through UpdateObject, which writes only a port's name and flags the project for
 * update, and UpdateCell, which copies that same name into the row.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EVRALIX.AvaloniaTreeNodes;
using Avalonia.Controls;
using EVRALIX.Project.Design;
using EVRALIX.Collections.SelectedObjects;
using EVRALIX.Project;
using EVRALIX.Workbench;
using EVRALIX.Project.Design.ports;
using SkiaSharp;
using EVRALIX.Draw;

namespace EVRALIX.Controls.GridView.ViewSettings
{
    public class PortViewSettings : AbstractViewSettings
    {
        #region Property overrides

        /// <summary>
        /// Built once by the static constructor and shared by every instance. The column names here
        /// must match the string cases in FillGrid and RowIsNotFiltered exactly, since both switch
        /// on them.
        /// </summary>
        private static readonly GridContextItem[] _portDetails;

        public override GridContentsType ContentsType => GridContentsType.Ports;

        #endregion Property overrides

        #region Properties

        /// <summary>
        /// Returns the shared array itself, so a caller that changes an element changes the column
        /// catalog for every instance.
        /// </summary>
        public static GridContextItem[] PortDetails => _portDetails;

        #endregion Properties

        #region  Constructor

        /// <summary>
        /// Runs once, before the type is first used. Every catalog entry is read-only, so only Port
        /// Name, which InitializeGrid adds, can be edited in this grid.
        /// </summary>
        static PortViewSettings()
        {
            // Object Type and Net both use this light blue default. Flow Direction sets its own
            // default, and Object and Object Context set none.
            SKColor defaultColor = ColorsExtensions.ToSKColor(Colors.LightBlue);
            _portDetails = new GridContextItem[]
            {
                new(columnName: "Object"          , dataType:GridDataType.String, itemType: ContextItemType.ItemDetails, readOnly: true),
                new(columnName: "Object Context"  , dataType:GridDataType.String, itemType: ContextItemType.ItemDetails, readOnly: true),
                new(columnName: "Object Type" , dataType:GridDataType.Enum, itemType: ContextItemType.ItemDetails, readOnly: true, defaultColor:defaultColor,
                    comboBoxItems: [ new ComboBoxGridItem("Component", ObjectType.Component, ColorsExtensions.ToSKColor(Colors.LightGreen)),
                                     new ComboBoxGridItem("Assembly" , ObjectType.Assembly , ColorsExtensions.ToSKColor(Colors.Yellow)),
                                     new ComboBoxGridItem("IO Flag"  , ObjectType.IOFlag   , ColorsExtensions.ToSKColor(Colors.LightCyan)),
                                     new ComboBoxGridItem("Annotation", ObjectType.Annotation, ColorsExtensions.ToSKColor(Colors.LightGoldenrodYellow))
                                   ],
                    valueType:typeof(ObjectType)),
                new(columnName: "Flow Direction"  , dataType: GridDataType.Enum  , itemType: ContextItemType.ItemDetails, readOnly: true, defaultColor:ColorsExtensions.ToSKColor(Colors.LightCoral),
                     comboBoxItems: [ new ComboBoxGridItem("Input"        , PortType.Input        , ColorsExtensions.ToSKColor(Colors.LightCoral)),
                                      new ComboBoxGridItem("Output"       , PortType.Output       , ColorsExtensions.ToSKColor(Colors.LightGoldenrodYellow)),
                                      new ComboBoxGridItem("Bidirectional", PortType.Bidirectional, ColorsExtensions.ToSKColor(Colors.LightSkyBlue)),
                                      new ComboBoxGridItem("Control"      , PortType.Control      , ColorsExtensions.ToSKColor(Colors.AliceBlue)),
                                      new ComboBoxGridItem("Unused"       , PortType.Unused       , ColorsExtensions.ToSKColor(Colors.WhiteSmoke))
                                    ],
                    valueType:typeof(PortType)),
                new(columnName: "Net"             , dataType: GridDataType.String, itemType: ContextItemType.ItemDetails, readOnly: true, defaultColor: defaultColor),

            };
        }

        #endregion Constructor

        #region Methods

        /// <summary>
        /// Adds exactly one root node, named "Port Details", and fills its children from the
        /// catalog. With no diagnostic or no design, rootList is left as it was.
        /// TreeControlAfterCheck finds this root by the same name string.
        /// </summary>
        public override void FillViewControlTree(List<GridViewTreeNode> rootList, WorkbenchDiagnostic diagnostic, SelectedObjectGridContextTypeCollection contentTypes)
        {
            if (diagnostic == null) { return; }
            if (diagnostic.Design == null) { return; }
            GridViewTreeNode rootNode = new()
            {
                Name = "Port Details",
            };
            rootList.Add(rootNode);

            UpdateNode(rootNode, _portDetails);
        }

        /// <summary>
        /// A check change on the root adds or removes all catalog children. A check change on a
        /// child adds its GridContextItem to SelectedColumns or removes it. SelectedColumns is what
        /// FillGrid later sizes its rows from.
        /// </summary>
        public override void TreeControlAfterCheck(GridViewTreeNode node, WorkbenchDiagnostic diagnostic)
        {
            if (diagnostic == null) { return; }
            if (diagnostic.Design == null) { return; }

            if (node != null)
            {
                // The root is recognised only by its name, so renaming it in FillViewControlTree
                // without changing it here would make the root fall through to the per-column
                // branch.
                if (node.Name == "Port Details")
                {
                    AddRemoveChildren(node, PortDetails);
                    return;
                }
                // A node without an Item, such as a root of another name, changes nothing.
                GridContextItem? item = node.Item;
                if (item != null)
                {
                    if (node.IsChecked)
                    {
                        SelectedColumns.Add(item);
                    }
                    else
                    {
                        SelectedColumns.Remove(item);
                    }
                }
            }
        }

        /// <summary>
        /// The Port Name column is added before BuildGridColumns, so it always sits at index 0.
        /// FillGrid depends on that when it reads the headers of the selected columns at
        /// Columns[x+1].
        /// </summary>
        public override void InitializeGrid(DataGrid gridView)
        {

            // This item describes the Port Name column for filtering and editing. It is created
            // with readOnly false, and only its Tag links it to the grid column.
            var infoColumn = new GridContextItem(columnName: "Port Name", dataType: GridDataType.String,
                                              itemType: ContextItemType.ItemDetails, readOnly: false,
                                              defaultColor:ColorsExtensions.ToSKColor(Colors.LightBlue) )
            { MinimumColumnWidth = 200 };
            // The binding is two-way, so an edit in this cell is written back to the row's
            // Values[0]. The Tag carries infoColumn so that code holding only the grid column can
            // recover its GridContextItem.
            var portNameColumn = new DataGridTextColumn
            {
                Header = "Port Name",
                IsReadOnly = false,
                MinWidth = 200,
                Tag = infoColumn,
                Binding = new Avalonia.Data.Binding("Values[0]") { Mode = Avalonia.Data.BindingMode.TwoWay },
            };

            gridView.Columns.Add(portNameColumn);
            BuildGridColumns(gridView);
        }

        /// <summary>
        /// The steps run in a fixed order. PreFill captures the selected index and filter column,
        /// ports are gathered in several passes, rows are built, and PostFillAndSelect applies
        /// them. Each pass adds to the collection returned by selectedObjects.Ports and checks
        /// Contains first, so a port reached by more than one pass appears only once.
        /// </summary>
        public override void FillGrid(DataGrid gridView, SelectedObjectCollection2 selectedObjects, WorkbenchDiagnostic diagnostic, string? filter)
        {
            if (diagnostic == null) { return; }
            ProjectData? design = diagnostic.Design; 
            if (design == null) { return; }

            PreFill(gridView, out int selectedIndex, out GridContextItem? filterColumn);

            SelectedPortCollection ports = selectedObjects.Ports;
            // When a hierarchy node is selected, every design item and IO object whose HierID
            // equals the ParentID of the current hierarchy object contributes its ports.
            if (selectedObjects.HierDataIsSelected)
            {
                foreach (Project.Design.Item designItem in design.Items)
                {
                    if (designItem.HierID == selectedObjects.CurrentHierDataObject?.ParentID)
                    {
                        // An item with more than one object gives the ports of each object. For
                        // example, an item with 3 objects gives the ports of all 3. An item with
                        // one object or none gives its own Ports instead.
                        if (designItem.Objects.Count > 1)
                        {
                            foreach (ItemObject itemObject in designItem.Objects)
                            {
                                foreach (Port port in itemObject.Ports)
                                {
                                    if (!ports.Contains(port))
                                    {
                                        ports.Add(port);
                                    }
                                }
                            }
                        }
                        else
                        {
                            foreach (Project.Design.Port port in designItem.Ports)
                            {
                                if (!ports.Contains(port))
                                {
                                    ports.Add(port);
                                }
                            }
                        }
                    }
                }

                foreach (IoObject ioObject in design.IoObjects)
                {
                    if (ioObject.HierID == selectedObjects.CurrentHierDataObject?.ParentID)
                    {
                        foreach (Port port in ioObject.Ports)
                        {
                            if (!ports.Contains(port))
                            {
                                ports.Add(port);
                            }
                        }
                    }
                }
            }

            // Items outside the current hierarchy level are skipped. Assemblies count only when
            // AllAssemblies is set, and other items only when AllComponents is set. For example,
            // with AllComponents true and AllAssemblies false, an assembly reaches the continue
            // after its IsAssembly check.
            if (selectedObjects.AllComponents || selectedObjects.AllAssemblies)
            {
                foreach (Project.Design.Item designItem in design.Items)
                {
                    if (designItem.HierID != selectedObjects.CurrentHierDataObject?.ParentID)
                    {
                        continue;
                    }

                    if (designItem.IsAssembly)
                    {
                        if (!selectedObjects.AllAssemblies)
                        {
                            continue;
                        }
                    }
                    else if(!selectedObjects.AllComponents)
                    {
                        continue;
                    }

                    if (designItem.Objects.Count > 1)
                    {
                        foreach (ItemObject obj in designItem.Objects)
                        {
                            foreach (Project.Design.Port port in obj.Ports)
                            {
                                if (!ports.Contains(port))
                                {
                                    ports.Add(port);
                                }
                            }
                        }
                    }
                    else
                    {
                        foreach (Project.Design.Port port in designItem.Ports)
                        {
                            if (!ports.Contains(port))
                            {
                                ports.Add(port);
                            }
                        }
                    }
                }
            }
            else
            {
                // With neither "all" flag for components or assemblies set, only explicitly
                // selected objects that are FunctionalObject add their ports.
                foreach (DesignObject @object in selectedObjects.Objects)
                {
                    if (@object is FunctionalObject functionalObject)
                    {
                        foreach (Project.Design.Port port in functionalObject.Ports)
                        {
                            if (!ports.Contains(port))
                            {
                                ports.Add(port);
                            }
                        }
                    }
                }
            }

            // AllIoObjects adds the ports of every IO object at the current hierarchy level.
            if (selectedObjects.AllIoObjects)
            {
                foreach (IoObject ioObject in design.IoObjects)
                {
                    if (ioObject.HierID != selectedObjects.CurrentHierDataObject?.ParentID)
                    {
                        continue;
                    }

                    foreach (Port port in ioObject.Ports)
                    {
                        if (!ports.Contains(port))
                        {
                            ports.Add(port);
                        }
                    }
                }
            }

            // This pass repeats the explicit-object walk when no "all" flag is set. The earlier
            // else branch has already run in that case, so the Contains checks stop it from adding
            // anything twice.
            if (!selectedObjects.AllComponents && !selectedObjects.AllAssemblies && !selectedObjects.AllIoObjects)
            {
                foreach (DesignObject @object in selectedObjects.Objects)
                {
                    if (@object is FunctionalObject functionalObject)
                    {
                        foreach (Port port in functionalObject.Ports)
                        {
                            if (!ports.Contains(port))
                            {
                                ports.Add(port);
                            }
                        }
                    }
                }
            }

            // A selected function adds the ports of its parent object named by the ParentPortIDs
            // of each dependent port ID. Functions without a parent object, and IDs that Find does
            // not resolve, are skipped.
            if (selectedObjects.Functions.Count > 0)
            {
                foreach (Function function in selectedObjects.Functions)
                {
                    IItemObject? parentObject = function.ParentItemObject;
                    if (parentObject == null) { continue; }
                    foreach (DepPortID depPortID in function.DepPortIDs)
                    {
                        foreach (int parentPortID in depPortID.ParentPortIDs)
                        {
                            Port? port = parentObject.Ports.Find(parentPortID);
                            if (port != null && !ports.Contains(port))
                            {
                                ports.Add(port);
                            }
                        }
                    }
                }
            }

            // Each row array has SelectedColumns.Count + 2 slots: slot 0 holds the port, slot 1
            // its name, and slot x+2 holds selected column x. For example, 3 selected columns give
            // arrays of length 5.
            int portCount = ports.Count;
            int columnCount = SelectedColumns.Count;
            List<object[]> list = new(portCount);
            List<object> rowMap = new(portCount);
            for (int y = 0; y < portCount; y++)
            {
                Project.Design.Port port = ports[y];

                // A port that fails the filter adds neither a row nor a rowMap entry, so rowMap[i]
                // always belongs to list[i].
                if (RowIsNotFiltered(port, filter, filterColumn, diagnostic))
                {
                    rowMap.Add(port);
                    object[] array = new object[SelectedColumns.Count+2];
                    array[0] = port;
                    array[1] = port.Name;
                    for (int x = 0; x < columnCount; x++)
                    {
                        // The header of grid column x+1 chooses what goes into slot x+2, so the
                        // grid columns after Port Name must follow the same order as
                        // SelectedColumns. A header that matches no case leaves its slot null.
                        switch (gridView.Columns[x+1].Header?.ToString() ?? string.Empty)
                        {
                            case "Object":
                                // A port without a parent object shows the placeholder text, and
                                // RowIsNotFiltered matches against the same placeholder.
                                array[x+2] = port.ParentObject != null ? port.ParentObject.Name : "<Unknown Object>";
                                break;
                            case "Object Context":
                                // An IItemObject parent gives its computed context and an IoObject
                                // parent its Context property. Any other parent, or none, gives an
                                // empty string.
                                if (port.ParentObject is Project.Design.IItemObject itemObject)
                                {
                                    array[x+2] = itemObject.GetContext();
                                }
                                else if (port.ParentObject is Project.Design.IoObject ioObject)
                                {
                                    array[x+2] = ioObject.Context;
                                }
                                else
                                {
                                    array[x+2] = string.Empty;
                                }
                                break;
                            case "Object Type":
                                // An IItemObject parent is tested first and becomes Component. An
                                // IoObject parent becomes IOFlag, and any other parent, or none,
                                // becomes Unknown. This column therefore only ever receives these
                                // three values.
                                if (port.ParentObject is Project.Design.IItemObject)
                                {
                                    array[x+2] = ObjectType.Component;
                                }
                                else if (port.ParentObject is Project.Design.ItemObject)
                                {
                                    array[x+2] = ObjectType.Component;
                                }
                                else if (port.ParentObject is Project.Design.IoObject)
                                {
                                    array[x+2] = ObjectType.IOFlag;
                                }
                                else
                                {
                                    array[x+2] = ObjectType.Unknown;
                                }
                                break;
                            case "Flow Direction":
                                // The raw PortType enum is stored, and the Enum column's combo
                                // items supply its label and colour.
                                array[x+2] = port.PortType;
                                break;
                            case "Net":
                                if (design != null)
                                {
                                    // The net is found by the port's NetID. When no net matches,
                                    // the cell shows "<Unknown Net>".
                                    Net? net = design.Nets.Find(port.NetID);
                                    if (net != null)
                                    {
                                        array[x+2] = net.Name;
                                    }
                                    else
                                    {
                                        array[x+2] = "<Unknown Net>";
                                    }
                                }
                                else
                                {
                                    array[x+2] = "<Unknown Net>";
                                }
                                break;
                        }
                    }
                    list.Add(array);
                }
            }

            PostFillAndSelect(gridView, list, rowMap, filterColumn, selectedIndex);
        }

        /// <summary>
        /// Returning true keeps a row. A row is kept without testing whenever there is no
        /// diagnostic, no design, no filter column, a blank filter, or a row object that is not a
        /// Port. Otherwise the value of the filter column is tested for containing the filter text,
        /// ignoring case. For example, port "CLK_IN" with filter "In" becomes "in" and matches, so
        /// the row is kept.
        /// </summary>
        public override bool RowIsNotFiltered(object rowobject, string? filter, GridContextItem? item, WorkbenchDiagnostic? diagnostic)
        {
            if (diagnostic == null) { return true; }
            ProjectData? design = diagnostic?.Design;
            if (design == null) { return true; }
            if (item == null) { return true; }
            if (string.IsNullOrWhiteSpace(filter)) { return true; }
            string filterStr = filter!.ToLower();

            string columnName = item.ColumnName;

            if (rowobject is not Port port) { return true; }

            switch (columnName)
            {
                case "Port Name":
                    return port.Name.Contains(filterStr, StringComparison.CurrentCultureIgnoreCase);
                case "Object":
                    // When the parent or its name is null, the filter is matched against the
                    // "<Unknown Object>" text, which is what FillGrid shows for a missing parent.
                    return port.ParentObject?.Name?.Contains(filterStr, StringComparison.CurrentCultureIgnoreCase) ?? "<Unknown Object>".Contains(filterStr, StringComparison.CurrentCultureIgnoreCase);
                case "Object Context":
                    // Ports whose parent is neither an IItemObject nor an IoObject always pass
                    // this filter. The IoObject branch compares in the invariant culture, while
                    // the others use the current culture.
                    if (port.ParentObject is Project.Design.IItemObject itemObject)
                    {
                        return itemObject.GetContext().Contains(filterStr, StringComparison.CurrentCultureIgnoreCase);
                    }
                    if (port.ParentObject is Project.Design.IoObject ioObject)
                    {
                        return ioObject.Context.Contains(filterStr, StringComparison.InvariantCultureIgnoreCase);
                    }
                    return true;
                // The type is worked out here from an ItemObject or IoObject parent, and anything
                // else counts as Unknown. The filter then matches against the label from
                // ValueToString. A row is kept when that delegate is missing or returns null.
                case "Object Type":
                    ObjectType type = ObjectType.Unknown;
                    if (port.ParentObject is Project.Design.ItemObject)
                    {
                        type = ObjectType.Component;
                    }
                    else if (port.ParentObject is Project.Design.IoObject)
                    {
                        type = ObjectType.IOFlag;
                    }
                    if (item.ValueToString != null)
                    {
                        return item.ValueToString(type)?.ToLower().Contains(filterStr, StringComparison.CurrentCultureIgnoreCase) ?? true;
                    }
                    return true;
                case "Flow Direction":
                    // The label comes from the column's ValueToString for the port's PortType. A
                    // missing delegate or a result that is not a string keeps the row.
                    if (item.ValueToString != null)
                    {
                        if (item.ValueToString(port.PortType) is string en)
                        {
                            return en.ToLower().Contains(filterStr, StringComparison.CurrentCultureIgnoreCase);
                        }
                        return true;
                    }
                    return true;
                case "Net":
                    if (design != null)
                    {
                        // A port is kept when its net name contains the filter text.
                        Net? net = design.Nets.Find(port.NetID);
                        if (net != null)
                        {
                            return net.Name.Contains(filterStr, StringComparison.CurrentCultureIgnoreCase);
                        }
                    }
                    // A port with no known net is tested against the lowercase placeholder
                    // instead, so a filter such as "unknown" keeps every port without a net.
                    return "<unknown net>".Contains(filterStr, StringComparison.CurrentCultureIgnoreCase);
                default:
                    return true;
            }
        }

        /// <summary>
        /// Only the Port Name column writes back to the model. Edits to any other column, values
        /// that are not strings, and rows whose object is not a Port are ignored. After a rename,
        /// UpdateRequired is set on the project so the change is noticed.
        /// </summary>
        public override void UpdateObject(DynamicRow row, object selectedObject, GridContextItem contextItem, object value, WorkbenchDiagnostic diagnostic)
        {
            if (diagnostic == null) { return; }
            ProjectData? project = diagnostic?.Design;
            if (project == null) { return; }   
            if (contextItem == null) { return; }            
            if (selectedObject is not Port port) { return; }

            if (contextItem.ColumnName.Equals("Port Name"))
            {
                if (value as string != null)
                {
                    port.Name = (string)value;
                    if (project != null) { project.UpdateRequired = true; }
                }
            }
        }

        /// <summary>
        /// Mirrors an accepted Port Name edit into the row's field keyed by the column name. It
        /// does not touch the port itself; UpdateObject does that.
        /// </summary>
        public override void UpdateCell(DynamicRow dynamicRow, object selectedObject, GridContextItem contextItem, object value, WorkbenchDiagnostic diagnostic)
        {
            if (diagnostic == null) { return; }
            if (diagnostic?.Design == null) { return; }
            if (contextItem == null) { return; }
            if (selectedObject is not Port) { return; }

            string dataField = contextItem.ColumnName;

            if (dataField.Equals("Port Name"))
            {
                if (value as string != null)
                {
                    dynamicRow.UpdateValue(dataField, (string)value);
                }
            }
        }
        #endregion Methods
    }
}
