/*
 * Defines the columns a data grid can show for design objects and moves values between those
 * objects and the grid. Three static GridContextItem arrays list the fixed column choices.
 * FillViewControlTree turns them, together with the design's item attributes and the diagnostic's
 * classifications, into check-box tree groups, and TreeControlAfterCheck updates SelectedColumns
 * as boxes are ticked. InitializeGrid puts an abbreviation column first. FillGrid then builds a
 * value row and a read-only mask for each object that passes RowIsNotFiltered. Edits flow back
 * through UpdateCell to the grid row and through UpdateObject to the design object. Column names
 * are plain strings that must match exactly in every method.
 */
using Avalonia.Controls;
using EVRALIX.AvaloniaTreeNodes;
using EVRALIX.Collections.SelectedObjects;
using EVRALIX.Draw;
using EVRALIX.Project.Design;
using EVRALIX.Project.Types;
using EVRALIX.Project.Types.Appearance;
using EVRALIX.Workbench;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace EVRALIX.Controls.GridView.ViewSettings
{
    /// <summary>
    /// Grid settings used when the grid lists design objects. SelectedColumns and helpers such as
    /// UpdateNode, AddRemoveChildren, PreFill, BuildGridColumns and PostFillAndSelect come from the
    /// base class. In the _objectDetails array below, each GridContextItem carries a display name
    /// that also serves as the column key, plus a GridDataType. Enum and boolean entries add a
    /// ComboBoxGridItem list that pairs a label with the value it stands for, each with a color.
    /// </summary>
    public class IoObjectViewSettings : AbstractViewSettings
    {
        /// <summary>
        /// Define the root level View Settings names and order
        /// </summary>

        private static readonly GridContextItem[] _objectDetails = [
            new GridContextItem("Context", GridDataType.String, ContextItemType.ItemDetails, true),
            new GridContextItem("Object Type", GridDataType.Enum, ContextItemType.ItemDetails, true, Draw.Colors.Gold.ToSKColor(),
                [
                    new ComboBoxGridItem("Component", ObjectType.Component, Draw.Colors.PaleTurquoise.ToSKColor()),
                    new ComboBoxGridItem( "Assembly", ObjectType.Assembly, Draw.Colors.LightSteelBlue.ToSKColor()),
                    new ComboBoxGridItem( "IO Flag", ObjectType.IOFlag, Draw.Colors.LightSalmon.ToSKColor()),
                    new ComboBoxGridItem( "Annotation", ObjectType.Annotation, Draw.Colors.Cornsilk.ToSKColor()),
                ],
                typeof(ObjectType)),
            new GridContextItem("In Scope", GridDataType.Boolean, ContextItemType.ItemDetails, false, Draw.Colors.LightPink.ToSKColor(),
                [
                    new ComboBoxGridItem("In Scope", true, Draw.Colors.LightPink.ToSKColor()),
                    new ComboBoxGridItem("Out of Scope", false, Draw.Colors.Cornsilk.ToSKColor()),
                ],
                typeof(bool)),
            new GridContextItem("Failure Rate", GridDataType.Reliability, ContextItemType.ItemDetails, true, Draw.Colors.Gold.ToSKColor()),
            new GridContextItem("Relative Failure Rate", GridDataType.Reliability, ContextItemType.ItemDetails, true, Draw.Colors.Gold.ToSKColor()),
            new GridContextItem("Description", GridDataType.String, ContextItemType.ItemDetails, false, Draw.Colors.Gold.ToSKColor())
        ];

        /// <summary>
        /// Appearance group, in the order the tree shows it. Each boolean entry lists the true
        /// choice first and the false choice second, each with its own label, so a drop-down can
        /// offer words such as "In Foreground" instead of True or False. These names are matched as
        /// strings in FillGrid, RowIsNotFiltered, UpdateObject and UpdateCell, so renaming an entry
        /// means changing those case labels as well.
        /// </summary>
        private static readonly GridContextItem[] _objectAppearance = [
            new GridContextItem("Symbol Color", GridDataType.Color, ContextItemType.ItemDetails, false, Draw.Colors.Gold.ToSKColor()),
            new GridContextItem("Location", GridDataType.Point, ContextItemType.ItemDetails, false, Draw.Colors.Gold.ToSKColor()),
            new GridContextItem("Size", GridDataType.Size, ContextItemType.ItemDetails, false, Draw.Colors.Gold.ToSKColor()),
            new GridContextItem("In Background", GridDataType.Boolean, ContextItemType.ItemDetails, false, Draw.Colors.LightPink.ToSKColor(),
                [
                    new ComboBoxGridItem("In Background", true, Draw.Colors.LightPink.ToSKColor()),
                    new ComboBoxGridItem("In Foreground", false, Draw.Colors.Cornsilk.ToSKColor()),
                ],
                typeof(bool)),
            new GridContextItem("Horizontally Flipped", GridDataType.Boolean, ContextItemType.ItemDetails, false, Draw.Colors.LightPink.ToSKColor(),
                [
                    new ComboBoxGridItem("Horizontally Flipped", true, Draw.Colors.LightPink.ToSKColor()),
                    new ComboBoxGridItem("Not Horizontally Flipped", false, Draw.Colors.Cornsilk.ToSKColor()),
                ],
                typeof(bool)),
            new GridContextItem("Vertically Flipped", GridDataType.Boolean, ContextItemType.ItemDetails, false, Draw.Colors.LightPink.ToSKColor(),
                [
                    new ComboBoxGridItem("Vertically Flipped", true, Draw.Colors.LightPink.ToSKColor()),
                    new ComboBoxGridItem("Not Vertically Flipped", false, Draw.Colors.Cornsilk.ToSKColor()),
                ],
                typeof(bool)),
            new GridContextItem("Vertically Flipped", GridDataType.Boolean, ContextItemType.ItemDetails, false, Draw.Colors.LightPink.ToSKColor(),
                [
                    new ComboBoxGridItem("Vertically Flipped", true, Draw.Colors.LightPink.ToSKColor()),
                    new ComboBoxGridItem("Not Vertically Flipped", false, Draw.Colors.Cornsilk.ToSKColor()),
                ],
                typeof(bool)),
            new GridContextItem("Rotation", GridDataType.Double, ContextItemType.ItemDetails, false, Draw.Colors.Gold.ToSKColor()),
            new GridContextItem("Symbol Name", GridDataType.String, ContextItemType.ItemDetails, false, Draw.Colors.Gold.ToSKColor()),
            new GridContextItem("Default View", GridDataType.String, ContextItemType.ItemDetails, true, Draw.Colors.Gold.ToSKColor()),
            new GridContextItem("Views", GridDataType.String, ContextItemType.ItemDetails, true, Draw.Colors.Gold.ToSKColor())
       ];

        /// <summary>
        /// Text format group. Font Type is built by CreateFontTypeItem because its choices come
        /// from the fonts installed on the machine rather than from a fixed list. Justification,
        /// Text Style and Vertical Alignment supply ValueToString so that an enum value can be
        /// turned into text.
        /// </summary>
        private static readonly GridContextItem[] _objectTextFormat = [
            new GridContextItem("Font Size", GridDataType.Integer, ContextItemType.ItemDetails, false, Draw.Colors.Gold.ToSKColor()),
            CreateFontTypeItem(),
            new GridContextItem("Justification", GridDataType.Enum, ContextItemType.ItemDetails, false, Draw.Colors.Gold.ToSKColor(),
                [
                    new ComboBoxGridItem("Left", Justification.Left, Draw.Colors.PaleTurquoise.ToSKColor()),
                    new ComboBoxGridItem("Center", Justification.Center, Draw.Colors.LightYellow.ToSKColor()),
                    new ComboBoxGridItem("Right", Justification.Right, Draw.Colors.LightCoral.ToSKColor()),
                ],
                typeof(Justification)) {
                // Gives the enum name, so Justification.Center becomes "Center"; null or any value
                // that is not a Justification gives an empty string.
                ValueToString = (sv) => { return sv is Justification j ? j.ToString() : string.Empty; }},
            new GridContextItem("Is Default Color", GridDataType.Boolean, ContextItemType.ItemDetails, false, Draw.Colors.LightPink.ToSKColor(),
                [
                    new ComboBoxGridItem("Is Default Color", true, Draw.Colors.LightPink.ToSKColor()),
                    new ComboBoxGridItem("Custom Color", false, Draw.Colors.Cornsilk.ToSKColor()),
                ],
                typeof(bool)),
            new GridContextItem("Text Color", GridDataType.Color, ContextItemType.ItemDetails, false, Draw.Colors.Gold.ToSKColor()),
            new GridContextItem("Text Rotate", GridDataType.Integer, ContextItemType.ItemDetails, false, Draw.Colors.Gold.ToSKColor()),
            new GridContextItem("Text Style", GridDataType.Enum, ContextItemType.ItemDetails, false, Draw.Colors.Gold.ToSKColor(),
                [
                    new ComboBoxGridItem("None", TextStyle.None, Draw.Colors.Gold.ToSKColor()),
                    new ComboBoxGridItem("Bold", TextStyle.Bold, Draw.Colors.Gold.ToSKColor()),
                    new ComboBoxGridItem("Italic", TextStyle.Italic, Draw.Colors.Gold.ToSKColor()),
                    new ComboBoxGridItem("Underline", TextStyle.Underline, Draw.Colors.Gold.ToSKColor()),
                ],
                typeof(TextStyle)) {
                // Text Style pairs a named converter with a per-cell item delegate.
                // GetTextStyleItems builds the drop-down from the cell's current style instead of
                // from the fixed list above.
                ValueToString = TextStyleToString,
                ComboBoxItemDelegate = GetTextStyleItems },
            new GridContextItem("Vertical Alignment", GridDataType.Enum, ContextItemType.ItemDetails, false, Draw.Colors.Gold.ToSKColor(),
                [
                    new ComboBoxGridItem("Top", VAlignment.Top, Draw.Colors.PaleTurquoise.ToSKColor()),
                    new ComboBoxGridItem("Middle", VAlignment.Middle, Draw.Colors.LightYellow.ToSKColor()),
                    new ComboBoxGridItem("Bottom", VAlignment.Bottom, Draw.Colors.LightCoral.ToSKColor()),
                ],
                typeof(VAlignment)) {
                // Same pattern as Justification: the VAlignment name, such as "Middle", or an
                // empty string for anything else.
                ValueToString = (sv) => { return sv is VAlignment j ? j.ToString() : string.Empty; } },
            new GridContextItem("Text Location", GridDataType.Point, ContextItemType.ItemDetails, false, Draw.Colors.Gold.ToSKColor()),
       ];

        /// <summary>
        /// Builds the Font Type column with one drop-down entry per installed system font. It is
        /// called while the static _objectTextFormat array is initialized, so it runs once for the
        /// type. The font list is therefore captured at that moment and is not refreshed
        /// afterwards.
        /// </summary>
        private static GridContextItem CreateFontTypeItem()
        {
            // One Gold color is shared by the column and by every font entry.
            var skCol = Draw.Colors.Gold.ToSKColor();

            // The list capacity is set to the font count, so the loop below fills the list without
            // it having to grow.
            var fontItem = new GridContextItem("Font Type", GridDataType.Enum, ContextItemType.ItemDetails, false, skCol)
            {
                IsSelection = true,
                ComboBoxItems = new List<ComboBoxGridItem>(Avalonia.Media.FontManager.Current.SystemFonts.Count) // Pre-defined capacity
            };
            foreach (var font in Avalonia.Media.FontManager.Current.SystemFonts)
            {
                // The font name is used twice: first as the text shown, then as the value a chosen
                // cell receives. UpdateObject's Font Type case stores that value as a plain
                // string.
                fontItem.ComboBoxItems.Add(new ComboBoxGridItem(font.Name, font.Name, skCol));
            }
            return fontItem;
        }

        /// <summary>
        /// Builds the Text Style drop-down for one cell. The first entry is always None. Then, for
        /// each of Bold, Italic and Underline, it adds "-Name" when the cell's current TextStyle
        /// already has that style and "+Name" when it does not, with the single style flag as the
        /// value. For example, a cell holding Bold and Italic gets None, -Bold, -Italic,
        /// +Underline.
        /// </summary>
        private static List<ComboBoxGridItem> GetTextStyleItems(DataGridCell cell)
        {
            var skCol = Draw.Colors.Gold.ToSKColor();

            List<ComboBoxGridItem> items = new List<ComboBoxGridItem>();
            items.Add(new ComboBoxGridItem("None", TextStyle.None, skCol));
            // The pattern match fails for a null context or any context that is not a TextStyle,
            // which sends control to the else branch.
            if (cell.DataContext is TextStyle dc)
            {
                // The sign in the label only shows the user which way the toggle goes; the value
                // is the bare flag either way. UpdateCell maps both "+Bold" and "-Bold" text to
                // TextStyle.Bold.
                if (dc.HasStyle(TextStyle.Bold))
                {
                    items.Add(new ComboBoxGridItem("-Bold", TextStyle.Bold, skCol));
                }
                else
                {
                    items.Add(new ComboBoxGridItem("+Bold", TextStyle.Bold, skCol));
                }

                if (dc.HasStyle(TextStyle.Italic))
                {
                    items.Add(new ComboBoxGridItem("-Italic", TextStyle.Italic, skCol));
                }
                else
                {
                    items.Add(new ComboBoxGridItem("+Italic", TextStyle.Italic, skCol));
                }

                if (dc.HasStyle(TextStyle.Underline))
                {
                    items.Add(new ComboBoxGridItem("-Underline", TextStyle.Underline, skCol));
                }
                else
                {
                    items.Add(new ComboBoxGridItem("+Underline", TextStyle.Underline, skCol));
                }
            }
            else
            {
                // With no current style to read, every style is offered as an addition.
                items.Add(new ComboBoxGridItem("+Bold", TextStyle.Bold, skCol));
                items.Add(new ComboBoxGridItem("+Italic", TextStyle.Italic, skCol));
                items.Add(new ComboBoxGridItem("+Underline", TextStyle.Underline, skCol));
            }
            return items;
        }

        /// <summary>
        /// These properties hand out the static arrays themselves rather than copies, so a change
        /// to an element is seen by every caller and by the tree and grid code in this class.
        /// </summary>
        public static GridContextItem[] ObjectDetails => _objectDetails;
        public static GridContextItem[] ObjectAppearanceDetails => _objectAppearance;
        public static GridContextItem[] ObjectTextFormat => _objectTextFormat;
        /// <summary>
        /// Marks this settings object as the one for grids of design objects.
        /// </summary>
        public override GridContentsType ContentsType => GridContentsType.Objects;

        /// <summary>
        /// Builds the root groups of the column-choice tree. The groups are Object Details, Object
        /// Attributes, Object Appearance, Object Text Format and Item Classifications, in that
        /// order. The second and last groups appear only when their source lists are non-empty.
        /// Group names must match the case labels in TreeControlAfterCheck, which uses them to
        /// route check changes.
        /// </summary>
        public override void FillViewControlTree(List<GridViewTreeNode> rootList, WorkbenchDiagnostic? diagnostic,
                        SelectedObjectGridContextTypeCollection contentTypes)
        {
            // Without a diagnostic or its design there is nothing to describe, and rootList is
            // left exactly as it was passed in.
            if (diagnostic is null)
            {
                return;
            }
            var design = diagnostic.Design;
            if (design is null)
            {
                return;
            }

            var detailsNode = new GridViewTreeNode() { Name = "Object Details" };
            rootList.Add(detailsNode);
            UpdateNode(detailsNode, _objectDetails);

            // The attribute group is only added when the design has item attributes, which are
            // its children.
            if (design is not null && design.ItemAttributes.Count > 0)
            {
                // The children come from design.ItemAttributes, so this group follows the
                // attributes defined in the current design.
                var attributeNode = new GridViewTreeNode() { Name = "Object Attributes" };
                rootList.Add(attributeNode);
                UpdateAttributesNode(attributeNode, design.ItemAttributes);
            }
            
            // The appearance and text format groups are always added once a design exists, because
            // their children come from the static arrays.
            var appearanceNode = new GridViewTreeNode() { Name = "Object Appearance" };
            rootList.Add(appearanceNode);
            UpdateNode(appearanceNode, _objectAppearance);

            var formatNode = new GridViewTreeNode() { Name = "Object Text Format" };
            rootList.Add(formatNode);
            UpdateNode(formatNode, _objectTextFormat);

            // Classifications come from the diagnostic, not the design; when none are defined the
            // group is left out.
            if (diagnostic is not null && diagnostic.Classifications.Count > 0)
            {
                var classificationNode = new GridViewTreeNode() { Name = "Item Classifications" };
                rootList.Add(classificationNode);
                UpdateItemClassificationsNode(classificationNode, diagnostic.Classifications);
            }
        }

        /// <summary>
        /// Reacts to a check box change in the tree. A group node, recognized by its fixed name,
        /// goes to a helper that deals with its children as a block. The attribute and
        /// classification groups use the live design and diagnostic lists rather than static
        /// arrays. A leaf node whose Item is a GridContextItem is added to or removed from
        /// SelectedColumns to match IsChecked. Any other node is ignored.
        /// </summary>
        public override void TreeControlAfterCheck(GridViewTreeNode? node, WorkbenchDiagnostic? diagnostic)
        {
            if (diagnostic is null)
            {
                return;
            }
            // The design is required up front because the Object Attributes case passes its
            // ItemAttributes and the design itself to the helper.
            var design = diagnostic.Design;
            if (design is null)
            {
                return;
            }

            // return if nothing further is checked
            if (node is null) { return; }

            // Special handling for fixed nodes
            switch (node.Name)
            {
                // Every group case returns, so the leaf handling below never treats a group node
                // as a column.
                case "Object Details":
                    AddRemoveChildren(node, ObjectDetails);
                    return;
                case "Object Attributes":
                    AddAttributeChildren(node, design.ItemAttributes, design);
                    return;
                case "Object Appearance":
                    AddRemoveChildren(node, ObjectAppearanceDetails);
                    return;
                case "Object Text Format":
                    AddRemoveChildren(node, ObjectTextFormat);
                    return;
                case "Item Classifications":
                    AddClassificationChildren(node, diagnostic.Classifications);
                    return;
            }

            // A node whose Item is null or not a GridContextItem changes nothing.
            if (node.Item is GridContextItem gcItem)
            {
                if (node.IsChecked)
                {
                    SelectedColumns.Add(gcItem);
                }
                else
                {
                    SelectedColumns.Remove(gcItem);
                }
            }
        }

        /// <summary>
        /// Sets up the grid's columns. The abbreviation column is added before BuildGridColumns, so
        /// it sits at index 0. FillGrid relies on this when it reads the header of grid column jj +
        /// 1 for selected column jj.
        /// </summary>
        public override void InitializeGrid(DataGrid gridView)
        {
            // First column is always the abbreviation
            var itmAbbr = new GridContextItem("Object Abbreviation", GridDataType.String, ContextItemType.ItemDetails, false,
                Draw.Colors.Gold.ToSKColor()) { MinimumColumnWidth = 150 };
            // The column is editable and bound two-way to Values[0] of its row. Tag keeps itmAbbr
            // with the column, and MinWidth matches its MinimumColumnWidth of 150.
            var abbrCol = new DataGridTextColumn()
            {
                Header = "Object Abbreviation",
                IsReadOnly = false,
                MinWidth = 150,
                Tag = itmAbbr,
                Binding = new Avalonia.Data.Binding("Values[0]")
                {
                    Mode = Avalonia.Data.BindingMode.TwoWay,
                }
            };
            gridView.Columns.Add(abbrCol);

            BuildGridColumns(gridView);
        }


        /// <summary>
        /// Fills the grid with one row per selected design object that passes the filter. PreFill
        /// supplies the index to reselect and the GridContextItem used for filtering, and both are
        /// handed on unchanged to PostFillAndSelect. It returns early when there is no diagnostic
        /// or design. It also returns early when nothing is selected, but that check comes after
        /// PreFill has already run.
        /// </summary>
        public override void FillGrid(DataGrid gridView, SelectedObjectCollection2 selectedObjects,
                                      WorkbenchDiagnostic? diagnostic, string filter)
        {
            if (diagnostic is null)
            {
                return;
            }
            if (diagnostic.Design is null)
            {
                return;
            }

            PreFill(gridView, out int selectedIndex, out GridContextItem? abbr);
            var sobjs = selectedObjects.Objects;
            int nVals = sobjs.Count;
            if (nVals <= 0)
            {
                return;
            }

            // Only add non-filted rows
            var rows = new List<object[]>(nVals);
            // The three lists grow together, one entry per kept object, so the same index in rows,
            // readOnly and rowObjs refers to the same object. The nVals capacity is only an upper
            // bound, since filtered objects are skipped.
            var readOnly = new List<bool[]>(nVals);
            var rowObjs = new List<object>(nVals);

            // The count is taken once; the loops below assume SelectedColumns does not change
            // while the grid is being filled.
            int nSelectedColumns = SelectedColumns.Count;
            for (int ii = 0; ii < nVals; ii++)
            {
                DesignObject dobj = sobjs[ii];
                // RowIsNotFiltered returns true to keep a row, so false means the object is
                // skipped.
                if (RowIsNotFiltered(dobj, filter, abbr!, diagnostic) == false)
                {
                    continue;
                }
                rowObjs.Add(dobj);

                // values has two leading slots: index 0 holds the DesignObject itself and index 1
                // its Name, so selected column jj lands at index jj + 2. ro has no leading slots,
                // so ro[jj] pairs with values[jj + 2]. Every ro flag starts false, meaning
                // editable unless a case below sets it.
                var values = new object[SelectedColumns.Count + 2];
                var ro = new bool[SelectedColumns.Count];

                values[0] = dobj;
                values[1] = dobj.Name;

                for (int jj = 0; jj < nSelectedColumns; jj++)
                {
                    // Grid column 0 is the abbreviation column from InitializeGrid, so selected
                    // column jj is read from grid column jj + 1. The header text, not the item,
                    // picks the details case below, so it must equal the GridContextItem name. A
                    // null header gives an empty string, which falls to the default case.
                    string colName = gridView.Columns[jj + 1].Header?.ToString() ?? string.Empty;
                    if (SelectedColumns[jj] is GridContextItem itm)
                    {
                        // ItemType picks where the value comes from: a fixed detail, a named
                        // attribute or a classification.
                        switch (itm.ItemType)
                        {
                            case ContextItemType.ItemDetails:
                                switch (colName)
                                {
                                    // Context comes only from an IItemObject. The break inside the
                                    // if leaves the switch, so ro stays false for those objects;
                                    // any other object gets a read-only empty string.
                                    case "Context":
                                        if (dobj is IItemObject itemObject)
                                        {
                                            values[jj + 2] = itemObject.GetContext();
                                            break;
                                        }
                                        values[jj + 2] = string.Empty;
                                        ro[jj] = true;
                                        break;
                                    // Object Type and In Scope are shown but marked read-only in
                                    // the grid.
                                    case "Object Type":
                                        {
                                            values[jj + 2] = dobj.ObjectType;
                                            ro[jj] = true;
                                            break;
                                        }
                                    case "In Scope":
                                        {
                                            values[jj + 2] = dobj.InScope;
                                            ro[jj] = true;
                                            break;
                                        }
                                    // An Item shows its own failure rate and an ItemObject shows
                                    // its parent item's rate, or 0.0 when there is no parent; both
                                    // stay editable. Any other object gets a read-only 0.0.
                                    case "Failure Rate":
                                        {
                                            if (dobj is Item i)
                                            {
                                                values[jj + 2] = i.FailureRate;
                                                break;
                                            }
                                            if (dobj is ItemObject item)
                                            {
                                                values[jj + 2] = item.ParentItem?.FailureRate ?? 0.0;
                                                break;
                                            }
                                            values[jj + 2] = 0.0;
                                            ro[jj] = true;
                                            break;
                                        }
                                    // Same rule as Failure Rate, using RelativeFailProb.
                                    case "Relative Failure Rate":
                                        {
                                            if (dobj is Item i)
                                            {
                                                values[jj + 2] = i.RelativeFailProb;
                                                break;
                                            }
                                            if (dobj is ItemObject item)
                                            {
                                                values[jj + 2] = item.ParentItem?.RelativeFailProb ?? 0.0;
                                                break;
                                            }
                                            values[jj + 2] = 0.0;
                                            ro[jj] = true;
                                            break;
                                        }
                                    // Only a FunctionalObject has a description; every other
                                    // object gets a read-only empty string.
                                    case "Description":
                                        if (dobj is FunctionalObject fo)
                                        {
                                            values[jj + 2] = fo.Description;
                                        }
                                        else
                                        {
                                            values[jj + 2] = string.Empty;
                                            ro[jj] = true;
                                        }
                                        break;
                                    // When an Appearance exists but its Symbol or Symbol color is
                                    // missing, PaleTurquoise is shown instead. The cell is
                                    // read-only either way.
                                    case "Symbol Color":
                                        if (dobj.Appearance is not null)
                                        {
                                            values[jj + 2] = dobj.Appearance?.Symbol?.Color ?? Draw.Colors.PaleTurquoise.ToSKColor();
                                        }
                                        else
                                        {
                                            values[jj + 2] = null;
                                        }
                                        ro[jj] = true;
                                        break;
                                    // Location is shown as text built by ToPointString. Edits come
                                    // back as strings and are read with TryParsePointString.
                                    case "Location":
                                        if (dobj.Appearance is not null && dobj.Appearance.Placement is not null)
                                        {
                                            var plcmnt = dobj.Appearance.Placement;
                                            values[jj + 2] = ToPointString(plcmnt.X, plcmnt.Y);
                                            ro[jj] = false;
                                        }
                                        else
                                        {
                                            values[jj + 2] = null;
                                            ro[jj] = true;
                                        }
                                        break;
                                    // Height is passed before width, the same order UpdateCell
                                    // uses when it rebuilds the size text.
                                    case "Size":
                                        if (dobj.Appearance is not null && dobj.Appearance.Symbol is not null)
                                        {
                                            var symbl = dobj.Appearance.Symbol;
                                            values[jj + 2] = ToSizeString(symbl.Height, symbl.Width);
                                            ro[jj] = false;
                                        }
                                        else
                                        {
                                            values[jj + 2] = null;
                                            ro[jj] = true;
                                        }
                                        break;
                                    // The boolean appearance flags are read-only here, and a
                                    // missing Appearance or Symbol gives a null cell.
                                    case "In Background":
                                        if (dobj.Appearance is not null)
                                        { values[jj + 2] = dobj.Appearance.InBackground; }
                                        else
                                        {
                                            values[jj + 2] = null;
                                        }
                                        ro[jj] = true;
                                        break;
                                    case "Horizontally Flipped":
                                        if (dobj.Appearance is not null && dobj.Appearance.Symbol is not null)
                                        {
                                            var symbl = dobj.Appearance.Symbol;
                                            values[jj + 2] = symbl.IsFlipHorizontal;
                                        }
                                        else
                                        {
                                            values[jj + 2] = null;
                                        }
                                        ro[jj] = true;
                                        break;
                                    case "Vertically Flipped":
                                        if (dobj.Appearance is not null && dobj.Appearance.Symbol is not null)
                                        {
                                            var symbl = dobj.Appearance.Symbol;
                                            values[jj + 2] = symbl.IsFlipVertical;
                                        }
                                        else
                                        {
                                            values[jj + 2] = null;
                                        }
                                        ro[jj] = true;
                                        break;
                                    // Rotation stays a double rather than text, which UpdateObject
                                    // can take directly.
                                    case "Rotation":
                                        if (dobj.Appearance is not null && dobj.Appearance.Symbol is not null)
                                        {
                                            var symbl = dobj.Appearance.Symbol;
                                            values[jj + 2] = symbl.Rotation;
                                            ro[jj] = false;
                                        }
                                        else
                                        {
                                            values[jj + 2] = null;
                                            ro[jj] = true;
                                        }
                                        break;
                                    // All three levels must be present: Appearance, its Symbol,
                                    // and that Symbol's own Symbol, whose Name is shown.
                                    case "Symbol Name":
                                        if (dobj.Appearance is not null && dobj.Appearance.Symbol is not null && dobj.Appearance.Symbol.Symbol is not null)
                                        {
                                            var symbl = dobj.Appearance.Symbol.Symbol;
                                            values[jj + 2] = symbl.Name;
                                            ro[jj] = false;
                                        }
                                        else
                                        {
                                            values[jj + 2] = null;
                                            ro[jj] = true;
                                        }
                                        break;
                                    // DefaultViewName is read from the appearance symbol itself,
                                    // one level above the object used for Symbol Name and Views.
                                    case "Default View":
                                        if (dobj.Appearance is not null && dobj.Appearance.Symbol is not null)
                                        {
                                            var symbl = dobj.Appearance.Symbol;
                                            values[jj + 2] = symbl.DefaultViewName;
                                            ro[jj] = false;
                                        }
                                        else
                                        {
                                            values[jj + 2] = null;
                                            ro[jj] = true;
                                        }
                                        break;
                                    // Lists every view name of the inner symbol, one per line,
                                    // joined with CR LF; views "Front" and "Side" give
                                    // "Front\r\nSide". The cell is read-only.
                                    case "Views":
                                        if (dobj.Appearance is not null && dobj.Appearance.Symbol is not null)
                                        {
                                            var symbl = dobj.Appearance.Symbol;
                                            StringBuilder sb = new StringBuilder(250);
                                            var sym = symbl.Symbol;
                                            if (sym is not null)
                                            {
                                                foreach (var v in sym.Views)
                                                {
                                                    // The length check keeps a separator from appearing
                                                    // before the first name.
                                                    if (sb.Length > 0)
                                                    {
                                                        sb.Append("\r\n");
                                                    }
                                                    sb.Append(v.ViewName);
                                                }
                                            }

                                            // When the appearance symbol has no inner symbol the
                                            // builder is still empty, so the cell shows an empty
                                            // string rather than null.
                                            values[jj + 2] = sb.ToString();
                                        }
                                        else
                                        {
                                            values[jj + 2] = null;
                                        }
                                        ro[jj] = true;
                                        break;
                                    // The text format fields follow one pattern: when Appearance
                                    // and TextFormat exist the cell gets the value and stays
                                    // editable, otherwise it gets a read-only null.
                                    case "Font Size":
                                        if (dobj.Appearance is not null && dobj.Appearance.TextFormat is not null)
                                        {
                                            var format = dobj.Appearance.TextFormat;
                                            values[jj + 2] = format.FontSize;
                                            ro[jj] = false;
                                        }
                                        else
                                        {
                                            values[jj + 2] = null;
                                            ro[jj] = true;
                                        }
                                        break;
                                    case "Font Type":
                                        if (dobj.Appearance is not null && dobj.Appearance.TextFormat is not null)
                                        {
                                            var format = dobj.Appearance.TextFormat;
                                            values[jj + 2] = format.FontType;
                                            ro[jj] = false;
                                        }
                                        else
                                        {
                                            values[jj + 2] = null;
                                            ro[jj] = true;
                                        }
                                        break;
                                    case "Justification":
                                        if (dobj.Appearance is not null && dobj.Appearance.TextFormat is not null)
                                        {
                                            var format = dobj.Appearance.TextFormat;
                                            values[jj + 2] = format.Justification;
                                            ro[jj] = false;
                                        }
                                        else
                                        {
                                            values[jj + 2] = null;
                                            ro[jj] = true;
                                        }
                                        break;
                                    // Is Default Color is the exception in this group: it is
                                    // read-only even when the value is present.
                                    case "Is Default Color":
                                        if (dobj.Appearance is not null && dobj.Appearance.TextFormat is not null)
                                        {
                                            var format = dobj.Appearance.TextFormat;
                                            values[jj + 2] = format.IsDefaultColor;
                                        }
                                        else
                                        {
                                            values[jj + 2] = null;
                                        }
                                        ro[jj] = true;
                                        break;
                                    case "Text Color":
                                        if (dobj.Appearance is not null && dobj.Appearance.TextFormat is not null)
                                        {
                                            var format = dobj.Appearance.TextFormat;
                                            values[jj + 2] = format.TextColor;
                                            ro[jj] = false;
                                        }
                                        else
                                        {
                                            values[jj + 2] = null;
                                            ro[jj] = true;
                                        }
                                        break;
                                    case "Text Rotate":
                                        if (dobj.Appearance is not null && dobj.Appearance.TextFormat is not null)
                                        {
                                            var format = dobj.Appearance.TextFormat;
                                            values[jj + 2] = format.TextRotate;
                                            ro[jj] = false;
                                        }
                                        else
                                        {
                                            values[jj + 2] = null;
                                            ro[jj] = true;
                                        }
                                        break;
                                    case "Text Style":
                                        if (dobj.Appearance is not null && dobj.Appearance.TextFormat is not null)
                                        {
                                            var format = dobj.Appearance.TextFormat;
                                            values[jj + 2] = format.TextStyle;
                                            ro[jj] = false;
                                        }
                                        else
                                        {
                                            values[jj + 2] = null;
                                            ro[jj] = true;
                                        }
                                        break;
                                    case "Vertical Alignment":
                                        if (dobj.Appearance is not null && dobj.Appearance.TextFormat is not null)
                                        {
                                            var format = dobj.Appearance.TextFormat;
                                            values[jj + 2] = format.VAlignment;
                                            ro[jj] = false;
                                        }
                                        else
                                        {
                                            values[jj + 2] = null;
                                            ro[jj] = true;
                                        }
                                        break;
                                    // Text Location shows the XAnchor, YAnchor point in the same
                                    // ToPointString form as Location.
                                    case "Text Location":
                                        if (dobj.Appearance is not null && dobj.Appearance.TextFormat is not null)
                                        {
                                            var format = dobj.Appearance.TextFormat;
                                            values[jj + 2] = ToPointString(format.XAnchor, format.YAnchor);
                                            ro[jj] = false;
                                        }
                                        else
                                        {
                                            values[jj + 2] = null;
                                            ro[jj] = true;
                                        }
                                        break;
                                    // A name with no case leaves the slot null and the cell
                                    // editable.
                                    default:
                                        break;
                                }
                                break;

                            // Attribute columns look the value up on the object's attribute list
                            // by column name. An object without that attribute leaves a null,
                            // editable slot. An object that is not an IItemObject gets a read-only
                            // empty string.
                            case ContextItemType.Attribute:
                                if (dobj is IItemObject attrFo)
                                {
                                    // The lookup key is the grid header text, so an attribute
                                    // column's header must equal the attribute name.
                                    var attrVal = attrFo.Attributes.FindAttibuteByName(colName);
                                    if (attrVal is null)
                                    {
                                        break;
                                    }
                                    values[jj + 2] = attrVal.Value?.AttrValue;
                                    ro[jj] = false;
                                    break;
                                }
                                values[jj + 2] = string.Empty;
                                ro[jj] = true;
                                break;

                            // A classification column shows the ClassificationItem chosen for this
                            // object. The object's own entry for the column's classification
                            // supplies an item ID, which is resolved through
                            // diagnostic.AllClassificationItems. Only a resolved item is editable;
                            // every missing step, and any object that is not a FunctionalObject,
                            // gives a read-only null.
                            case ContextItemType.ItemClassification:
                                var clsf = itm.Classification;
                                if (clsf is not null)
                                {
                                    if (dobj is FunctionalObject fobj)
                                    {
                                        var fndClsf = fobj.Classifications.Find(clsf);
                                        if (fndClsf is not null)
                                        {
                                            ClassificationItem? cm = diagnostic.AllClassificationItems.FindByID(fndClsf.ClassificationItemID);
                                            if (cm is not null)
                                            {
                                                values[jj + 2] = cm;
                                                ro[jj] = false;
                                            }
                                            else
                                            {
                                                values[jj + 2] = null;
                                                ro[jj] = true;
                                            }
                                        }
                                        else
                                        {
                                            values[jj + 2] = null;
                                            ro[jj] = true;
                                        }
                                    }
                                    else
                                    {
                                        values[jj + 2] = null;
                                        ro[jj] = true;
                                    }
                                }
                                else
                                {
                                    values[jj + 2] = null;
                                    ro[jj] = true;
                                }
                                break;
                        }
                    }
                }

                // Row and mask are added together, so their indexes stay aligned with rowObjs.
                rows.Add(values);
                readOnly.Add(ro);
            }

            // Hands the rows, their objects, the filter item, the index to reselect and the
            // read-only masks to the base class helper.
            PostFillAndSelect(gridView, rows, rowObjs, abbr!, selectedIndex, readOnly);
        }

        /// <summary>
        /// Returns true when a row should be shown. A missing diagnostic or item, a blank filter,
        /// or a row object that is not a DesignObject keeps the row. The filter is lower-cased
        /// once, and each column's value is turned into text and searched with a case-insensitive
        /// Contains. Missing data usually hides the row, but some cases below keep it instead.
        /// </summary>
        public override bool RowIsNotFiltered(object rowobject, string filter, GridContextItem item, WorkbenchDiagnostic diagnostic)
        {
            if (diagnostic is null)
            {
                return true;
            }
            if (item is null)
            {
                return true;
            }
            if (string.IsNullOrWhiteSpace(filter))
            {
                return true;
            }
            // With filter "TR", fltr becomes "tr", so an In Scope row whose value text is "True"
            // matches and stays.
            var fltr = filter.ToLower();

            // The column name comes from the filter item here, not from the grid header as in
            // FillGrid.
            string colName = item.ColumnName;
            if (rowobject is not DesignObject obj)
            {
                return true;
            }

            switch (item.ItemType)
            {
                case ContextItemType.ItemDetails:
                    switch (colName)
                    {
                        // The abbreviation is matched against the object's Name, the same value
                        // FillGrid puts in values[1].
                        case "Object Abbreviation": return obj.Name.Contains(fltr, StringComparison.CurrentCultureIgnoreCase);
                        // Object Type goes through the item's ValueToString. With no converter
                        // every row is kept, and an empty converted text hides the row.
                        case "Object Type":
                            {
                                if (item.ValueToString is null)
                                { return true; }
                                string vals = item.ValueToString(obj.ObjectType);
                                return string.IsNullOrWhiteSpace(vals) == false && vals.ToLower().Contains(fltr, StringComparison.CurrentCultureIgnoreCase);
                            }
                        case "In Scope": return obj.InScope.ToString().ToLower().Contains(fltr, StringComparison.CurrentCultureIgnoreCase);
                        // Rates are matched on the double's text in the current culture; 0.0025
                        // becomes "0.0025", so the filter "25" matches. An ItemObject with no
                        // parent is kept, and an object that is neither an Item nor an ItemObject
                        // is hidden.
                        case "Failure Rate":
                            {
                                if (obj is Item designItem)
                                {
                                    double rate = designItem.FailureRate;
                                    return rate.ToString().ToLower().Contains(fltr, StringComparison.CurrentCultureIgnoreCase);
                                }
                                if (obj is ItemObject itm)
                                {
                                    var parent = itm.ParentItem;
                                    if (parent is null)
                                    { return true; }
                                    double rate = parent.FailureRate;
                                    return rate.ToString().ToLower().Contains(fltr, StringComparison.CurrentCultureIgnoreCase);
                                }
                                return false;
                            }
                        case "Relative Failure Rate":
                            {
                                if (obj is Item designItem)
                                {
                                    double rate = designItem.RelativeFailProb;
                                    return rate.ToString().ToLower().Contains(fltr, StringComparison.CurrentCultureIgnoreCase);
                                }
                                if (obj is ItemObject itm)
                                {
                                    var parent = itm.ParentItem;
                                    if (parent is null)
                                    { return true; }
                                    double rate = parent.RelativeFailProb;
                                    return rate.ToString().ToLower().Contains(fltr, StringComparison.CurrentCultureIgnoreCase);
                                }
                                return false;
                            }
                        // When a filter is set, blank descriptions and objects that are not
                        // FunctionalObject are hidden.
                        case "Description":
                            if (obj is FunctionalObject fo)
                            {
                                var desc = fo.Description;
                                if (string.IsNullOrWhiteSpace(desc) == false)
                                {
                                    return desc.ToLower().Contains(fltr, StringComparison.CurrentCultureIgnoreCase);
                                }
                            }
                            return false;
                        // The three boolean appearance filters match the text "true" or "false".
                        // Unlike most other cases, they keep rows that lack the data.
                        case "In Background":
                            if (obj.Appearance is not null)
                            { return obj.Appearance.InBackground.ToString().ToLower().Contains(fltr, StringComparison.CurrentCultureIgnoreCase); }
                            return true;
                        case "Horizontally Flipped":
                            if (obj.Appearance is not null && obj.Appearance.Symbol is not null)
                            { return obj.Appearance.Symbol.IsFlipHorizontal.ToString().ToLower().Contains(fltr, StringComparison.CurrentCultureIgnoreCase); }
                            return true;
                        case "Vertically Flipped":
                            if (obj.Appearance is not null && obj.Appearance.Symbol is not null)
                            { return obj.Appearance.Symbol.IsFlipVertical.ToString().ToLower().Contains(fltr, StringComparison.CurrentCultureIgnoreCase); }
                            return true;
                        case "Symbol Name":
                            if (obj.Appearance is not null && obj.Appearance.Symbol is not null && obj.Appearance.Symbol.Symbol is not null)
                            {
                                var symbl = obj.Appearance.Symbol.Symbol;
                                if (symbl.Name is null) { return false; }
                                return symbl.Name.ToLower().Contains(fltr, StringComparison.CurrentCultureIgnoreCase);
                            }
                            return false;
                        case "Default View":
                            if (obj.Appearance is not null && obj.Appearance.Symbol is not null)
                            {
                                var symbl = obj.Appearance.Symbol;
                                if (symbl.DefaultViewName is null) { return false; }
                                return symbl.DefaultViewName.ToLower().Contains(fltr, StringComparison.CurrentCultureIgnoreCase);
                            }
                            return false;
                        // Builds the same CR LF-joined list as FillGrid's Views cell and searches
                        // it, so a filter can match any single view name.
                        case "Views":
                            if (obj.Appearance is not null && obj.Appearance.Symbol is not null && obj.Appearance.Symbol.Symbol is not null)
                            {
                                var symbl = obj.Appearance.Symbol.Symbol;
                                StringBuilder sb = new StringBuilder(250);

                                foreach (var v in symbl.Views)
                                {
                                    if (sb.Length > 0)
                                    {
                                        sb.Append("\r\n");
                                    }
                                    sb.Append(v.ViewName);
                                }

                                return sb.ToString().ToLower().Contains(fltr, StringComparison.CurrentCultureIgnoreCase);
                            }
                            return false;
                        // Short-circuit evaluation hides rows without Appearance or TextFormat
                        // before FontType is read.
                        case "Font Type":
                            return obj.Appearance is not null && obj.Appearance.TextFormat is not null
                                   && obj.Appearance.TextFormat.FontType.ToLower().Contains(fltr, StringComparison.CurrentCultureIgnoreCase);
                        case "Justification":
                            if (obj.Appearance is not null && obj.Appearance.TextFormat is not null)
                            {
                                return obj.Appearance.TextFormat.Justification.ToString().ToLower().Contains(fltr, StringComparison.CurrentCultureIgnoreCase);
                            }
                            return false;
                        case "Is Default Color":
                            if (obj.Appearance is not null && obj.Appearance.TextFormat is not null)
                            {
                                return obj.Appearance.TextFormat.IsDefaultColor.ToString().ToLower().Contains(fltr, StringComparison.CurrentCultureIgnoreCase);
                            }
                            return false;
                        case "Text Style":
                            if (obj.Appearance is not null && obj.Appearance.TextFormat is not null)
                            {
                                return obj.Appearance.TextFormat.TextStyle.ToString().ToLower().Contains(fltr, StringComparison.CurrentCultureIgnoreCase);
                            }
                            return false;
                        case "Vertical Alignment":
                            if (obj.Appearance is not null && obj.Appearance.TextFormat is not null)
                            {
                                return obj.Appearance.TextFormat.VAlignment.ToString().ToLower().Contains(fltr, StringComparison.CurrentCultureIgnoreCase);
                            }
                            return false;
                        // Details columns without a case here, such as Context, Location, Size,
                        // Rotation, Symbol Color, Font Size, Text Color, Text Rotate and Text
                        // Location, break out to the final return true, so they never hide a row.
                        default: break;
                    }
                    break;

                // Attribute filtering looks the attribute up by the item's ColumnName. A missing
                // attribute, a blank value or an object that is not an IItemObject hides the row.
                case ContextItemType.Attribute:
                    if (obj is IItemObject bio)
                    {
                        var attr = bio.Attributes.FindAttibuteByName(item.ColumnName);
                        if (attr is not null)
                        {
                            // The attribute value is compared through its ToString text, so
                            // numeric and other non-string values match on how they print.
                            string? val = attr.Value?.AttrValue?.ToString();
                            if (string.IsNullOrWhiteSpace(val) == false)
                            {
                                return val.ToLower().Contains(fltr, StringComparison.CurrentCultureIgnoreCase);
                            }
                        }
                    }
                    return false;
            }

            // Reached by unmatched details columns and by any other ItemType, including
            // classifications.
            return true;
        }

        /// <summary>
        /// Writes an edited grid value back to the design object, choosing the case by ItemType and
        /// then by ColumnName. Each details case checks the parts it needs, tries the value's
        /// native type first, then tries to parse a string. It sets design.UpdateRequired only when
        /// a value was actually stored. A wrong type or unparseable text returns with nothing
        /// changed. Columns without a case here, such as Object Type, Context or Default View, are
        /// never written.
        /// </summary>
        public override void UpdateObject(DynamicRow row, object selectedObject, GridContextItem contextItem, object value, WorkbenchDiagnostic diagnostic)
        {
            if (diagnostic is null)
            {
                return;
            }
            var design = diagnostic.Design;
            if (design is null)
            {
                return;
            }
            if (contextItem is null)
            {
                return;
            }
            // A selectedObject that is not a DesignObject is ignored: nothing is written and the
            // flag stays unset.
            if (selectedObject is not DesignObject dobj)
            {
                return;
            }

            switch (contextItem.ItemType)
            {
                case ContextItemType.ItemDetails:
                    switch (contextItem.ColumnName)
                    {
                        case "In Scope":
                            // A bool is stored directly. Text such as "True" or "false" is parsed
                            // with bool.TryParse, and any other text is ignored.
                            if (value is bool b) { dobj.InScope = b; design.UpdateRequired = true; return; }
                            if (value is string bst && bool.TryParse(bst, out bool bres)) { dobj.InScope = bres; design.UpdateRequired = true; }
                            return;
                        case "Description":
                            if (dobj is not FunctionalObject fo) { return; }
                            if (value is not string str) { return; }
                            fo.Description = str; design.UpdateRequired = true;
                            return;
                        // Expects a SkiaSharp SKColor, the same type as the PaleTurquoise fallback
                        // that FillGrid shows.
                        case "Symbol Color":
                            if (dobj.Appearance is null || dobj.Appearance.Symbol is null)
                            { return; }
                            if (value is not SkiaSharp.SKColor scol) { return; }
                            dobj.Appearance.Symbol.Color = scol; design.UpdateRequired = true;
                            return;
                        // Both coordinates are written together, and only after
                        // TryParsePointString succeeds, so bad text never leaves a half-moved
                        // placement.
                        case "Location":
                            if (dobj.Appearance is null || dobj.Appearance.Placement is null)
                            { return; }
                            var plcmnt = dobj.Appearance.Placement;
                            if (value is not string plcstr) { return; }
                            if (TryParsePointString(plcstr, out var pntres))
                            {
                                plcmnt.X = pntres.X; plcmnt.Y = pntres.Y; design.UpdateRequired = true;
                            }
                            return;
                        // As with Location, height and width are written together after a
                        // successful parse.
                        case "Size":
                            if (dobj.Appearance is null || dobj.Appearance.Symbol is null)
                            { return; }
                            var symbl = dobj.Appearance.Symbol;
                            if (value is not string sizestr) { return; }
                            if (TryParseSizeString(sizestr, out var sizeres))
                            {
                                symbl.Height = sizeres.Height; symbl.Width = sizeres.Width; design.UpdateRequired = true;
                            }
                            return;
                        case "In Background":
                            if (dobj.Appearance is null)
                            { return; }
                            if (value is bool bg) { dobj.Appearance.InBackground = bg; design.UpdateRequired = true; return; }
                            if (value is string bgstr && bool.TryParse(bgstr, out bool bgres))
                            {
                                dobj.Appearance.InBackground = bgres; design.UpdateRequired = true;
                            }
                            return;
                        case "Horizontally Flipped":
                            if (dobj.Appearance is null || dobj.Appearance.Symbol is null)
                            { return; }
                            var symf = dobj.Appearance.Symbol;
                            if (value is bool hflip) { symf.IsFlipHorizontal = hflip; design.UpdateRequired = true; return; }
                            if (value is string hfst && bool.TryParse(hfst, out bool hfres)) { symf.IsFlipHorizontal = hfres; design.UpdateRequired = true; }
                            return;
                        case "Vertically Flipped":
                            if (dobj.Appearance is null || dobj.Appearance.Symbol is null)
                            { return; }
                            var symv = dobj.Appearance.Symbol;
                            if (value is bool vflip) { symv.IsFlipVertical = vflip; design.UpdateRequired = true; return; }
                            if (value is string vfst && bool.TryParse(vfst, out bool vfres)) { symv.IsFlipVertical = vfres; design.UpdateRequired = true; }
                            return;
                        // A double is stored as is. A string goes through double.TryParse, which
                        // reads it in the current culture.
                        case "Rotation":
                            if (dobj.Appearance is null || dobj.Appearance.Symbol is null)
                            { return; }
                            var symr = dobj.Appearance.Symbol;
                            if (value is double dbl) { symr.Rotation = dbl; design.UpdateRequired = true; return; }
                            if (value is string rotst && double.TryParse(rotst, out double rotres)) { symr.Rotation = rotres; design.UpdateRequired = true; }
                            return;
                        // The name is written to the inner symbol object, the same object whose
                        // Name FillGrid shows. Any string is accepted, including an empty one.
                        case "Symbol Name":
                            if (dobj.Appearance is null || dobj.Appearance.Symbol is null || dobj.Appearance.Symbol.Symbol is null)
                            { return; }
                            var syml = dobj.Appearance.Symbol.Symbol;
                            if (value is not string symNam) { return; }
                            syml.Name = symNam; design.UpdateRequired = true;
                            return;
                        // Font Size and Text Rotate accept an int or an integer string; text such
                        // as "12.5" fails int.TryParse and changes nothing.
                        case "Font Size":
                            if (dobj.Appearance is null || dobj.Appearance.TextFormat is null)
                            { return; }
                            var fntsz = dobj.Appearance.TextFormat;
                            if (value is int txtsz) { fntsz.FontSize = txtsz; design.UpdateRequired = true; return; }
                            if (value is string fntsizestr && int.TryParse(fntsizestr, out int fntsizeres))
                            {
                                fntsz.FontSize = fntsizeres; design.UpdateRequired = true;
                            }
                            return;
                        // Any string is stored as the font type; it is not compared with the
                        // system fonts that CreateFontTypeItem offers.
                        case "Font Type":
                            if (dobj.Appearance is null || dobj.Appearance.TextFormat is null)
                            { return; }
                            var fnt = dobj.Appearance.TextFormat;
                            if (value is not string fnttyp) { return; }
                            fnt.FontType = fnttyp; design.UpdateRequired = true;
                            return;
                        // The enum value is tried first, then text is parsed with
                        // JustificationClass.TryParseString.
                        case "Justification":
                            if (dobj.Appearance is null || dobj.Appearance.TextFormat is null)
                            { return; }
                            var fntj = dobj.Appearance.TextFormat;
                            if (value is Justification jstf) { fntj.Justification = jstf; design.UpdateRequired = true; return; }
                            if (value is string jstfts && JustificationClass.TryParseString(jstfts, out Justification jstfres))
                            {
                                fntj.Justification = jstfres; design.UpdateRequired = true;
                            }
                            return;
                        case "Is Default Color":
                            if (dobj.Appearance is null || dobj.Appearance.TextFormat is null)
                            { return; }
                            var fntdc = dobj.Appearance.TextFormat;
                            if (value is bool dc) { fntdc.IsDefaultColor = dc; design.UpdateRequired = true; return; }
                            if (value is string fntdcts && bool.TryParse(fntdcts, out bool fntdcres))
                            {
                                fntdc.IsDefaultColor = fntdcres; design.UpdateRequired = true;
                            }
                            return;
                        // Text Color takes only an SKColor; strings are not parsed.
                        case "Text Color":
                            if (dobj.Appearance is null || dobj.Appearance.TextFormat is null)
                            { return; }
                            var fnttc = dobj.Appearance.TextFormat;
                            if (value is not SkiaSharp.SKColor tcol) { return; }
                            fnttc.TextColor = tcol; design.UpdateRequired = true;
                            return;
                        case "Text Rotate":
                            if (dobj.Appearance is null || dobj.Appearance.TextFormat is null)
                            { return; }
                            var fntr = dobj.Appearance.TextFormat;
                            if (value is int tr) { fntr.TextRotate = tr; design.UpdateRequired = true; return; }
                            if (value is string trst && int.TryParse(trst, out int trres))
                            {
                                fntr.TextRotate = trres; design.UpdateRequired = true;
                            }
                            return;
                        // A TextStyle value replaces the stored style as a whole. Text is parsed
                        // with TextStyleClass.TryParseString.
                        case "Text Style":
                            if (dobj.Appearance is null || dobj.Appearance.TextFormat is null)
                            { return; }
                            var fntst = dobj.Appearance.TextFormat;
                            if (value is TextStyle ts) { fntst.TextStyle = ts; design.UpdateRequired = true; return; }
                            if (value is string tsts && TextStyleClass.TryParseString(tsts, out TextStyle tsres))
                            {
                                fntst.TextStyle = tsres; design.UpdateRequired = true;
                            }
                            return;
                        case "Vertical Alignment":
                            if (dobj.Appearance is null || dobj.Appearance.TextFormat is null)
                            { return; }
                            var fntv = dobj.Appearance.TextFormat;
                            if (value is VAlignment va) { fntv.VAlignment = va; design.UpdateRequired = true; return; }
                            if (value is string vast && VAlignmentClass.TryParseString(vast, out VAlignment vares))
                            {
                                fntv.VAlignment = vares; design.UpdateRequired = true;
                            }
                            return;
                        // XAnchor and YAnchor are written together once the point text parses.
                        case "Text Location":
                            if (dobj.Appearance is null || dobj.Appearance.TextFormat is null)
                            { return; }
                            var fntl = dobj.Appearance.TextFormat;
                            if (value is not string fnts) { return; }
                            if (TryParsePointString(fnts, out var resp))
                            {
                                fntl.XAnchor = resp.X; fntl.YAnchor = resp.Y; design.UpdateRequired = true;
                            }
                            return;
                    }
                    // Unmatched details names fall out of the inner switch and end here with no
                    // change.
                    break;
                // Attribute edits are passed to UpdateAttribute with the object's attribute list
                // and the design; objects that are not IItemObject are skipped.
                case ContextItemType.Attribute:
                    if (dobj is IItemObject attrFo)
                    {
                        UpdateAttribute(contextItem, attrFo.Attributes, value, design);
                    }
                    break;
            }
        }

        /// <summary>
        /// Puts an edited value into the grid row through DynamicRow.UpdateValue, keyed by column
        /// name. Like UpdateObject, it accepts the native type or parses text, but it stores the
        /// result in the row rather than on the object. Point and size text is parsed and rebuilt,
        /// so the cell shows the formatted form. Only the Symbol Color and Vertical Alignment
        /// branches set design.UpdateRequired here.
        /// </summary>
        public override void UpdateCell(DynamicRow dynamicRow, object selectedObject, GridContextItem contextItem,
                                        object value, WorkbenchDiagnostic diagnostic)
        {
            if (diagnostic is null)
            {
                return;
            }
            var design = diagnostic.Design;
            if (design is null)
            {
                return;
            }
            if (contextItem is null)
            {
                return;
            }
            if (selectedObject is not DesignObject dobj)
            {
                return;
            }

            switch (contextItem.ItemType)
            {
                case ContextItemType.ItemDetails:
                    switch (contextItem.ColumnName)
                    {
                        case "In Scope":
                            // As in UpdateObject, a bool or parsable text is accepted, and the row
                            // gets a bool either way.
                            if (value is bool bln) { dynamicRow.UpdateValue(contextItem.ColumnName, bln); return; }
                            if (value is string blnst && bool.TryParse(blnst, out bool blnres))
                            {
                                dynamicRow.UpdateValue(contextItem.ColumnName, blnres);
                            }
                            return;
                        // The value is cast straight to string. A null value passes through as
                        // null, and a value of any other type would throw InvalidCastException.
                        case "Description":
                            dynamicRow.UpdateValue(contextItem.ColumnName, (string)value);
                            return;
                        // Here the color is matched as an Avalonia.Media.Color, and this branch
                        // also marks the design for update.
                        case "Symbol Color":
                            if (value is Avalonia.Media.Color scol)
                            {
                                dynamicRow.UpdateValue(contextItem.ColumnName, scol);
                                design.UpdateRequired = true;
                            }
                            return;
                        // Parsing and rebuilding normalizes the text, so the cell shows the
                        // ToPointString form of whatever TryParsePointString accepted. Unparseable
                        // text leaves the cell as it was.
                        case "Location":
                            if (value is string plcstr)
                            {
                                if (TryParsePointString(plcstr, out var pntres))
                                {
                                    dynamicRow.UpdateValue(contextItem.ColumnName, ToPointString(pntres.X, pntres.Y));
                                }
                            }
                            return;
                        // Same as Location but with ToSizeString, height first.
                        case "Size":
                            if (value is string sizestr)
                            {
                                if (TryParseSizeString(sizestr, out var sizeres))
                                {
                                    dynamicRow.UpdateValue(contextItem.ColumnName, ToSizeString(sizeres.Height, sizeres.Width));
                                }
                            }
                            return;
                        case "In Background":
                            // In Background and both flip columns follow the same bool-or-text
                            // rule as In Scope.
                            if (value is bool b) { dynamicRow.UpdateValue(contextItem.ColumnName, b); return; }
                            if (value is string bins && bool.TryParse(bins, out bool binsres))
                            {
                                dynamicRow.UpdateValue(contextItem.ColumnName, binsres);
                            }
                            return;
                        case "Horizontally Flipped":
                            if (value is bool flipH) { dynamicRow.UpdateValue(contextItem.ColumnName, flipH); return; }
                            if (value is string fheSt && bool.TryParse(fheSt, out bool fheRes))
                            {
                                dynamicRow.UpdateValue(contextItem.ColumnName, fheRes);
                            }
                            return;
                        case "Vertically Flipped":
                            if (value is bool flipV) { dynamicRow.UpdateValue(contextItem.ColumnName, flipV); return; }
                            if (value is string flveSt && bool.TryParse(flveSt, out bool fvlres))
                            {
                                dynamicRow.UpdateValue(contextItem.ColumnName, fvlres);
                            }
                            return;
                        // Rotation text becomes a double in the row, matching the double FillGrid
                        // put there.
                        case "Rotation":
                            if (value is double rot) { dynamicRow.UpdateValue(contextItem.ColumnName, rot); return; }
                            if (value is string rotStr && double.TryParse(rotStr, out double rotRes))
                            {
                                dynamicRow.UpdateValue(contextItem.ColumnName, rotRes);
                            }
                            return;
                        // Symbol Name and Font Type accept any string without further checks.
                        case "Symbol Name":
                            if (value is not string nvst) { return; }
                            dynamicRow.UpdateValue(contextItem.ColumnName, nvst);
                            return;
                        // Font Size and Text Rotate put an int in the row; text must parse as an
                        // integer.
                        case "Font Size":
                            if (value is int txtsz) { dynamicRow.UpdateValue(contextItem.ColumnName, txtsz); return; }
                            if (value is string fntsizestr && int.TryParse(fntsizestr, out int fntsizeres))
                            {
                                dynamicRow.UpdateValue(contextItem.ColumnName, fntsizeres);
                            }
                            return;
                        case "Font Type":
                            if (value is not string fnttyp) { return; }
                            dynamicRow.UpdateValue(contextItem.ColumnName, fnttyp);
                            return;
                        // Justification text goes through JustificationClass.TryParseString, as in
                        // UpdateObject.
                        case "Justification":
                            if (value is Justification jstf) { dynamicRow.UpdateValue(contextItem.ColumnName, jstf); return; }
                            if (value is string jstfts && JustificationClass.TryParseString(jstfts, out Justification jstfres))
                            {
                                dynamicRow.UpdateValue(contextItem.ColumnName, jstfres);
                            }
                            return;
                        case "Is Default Color":
                            if (value is bool dc) { dynamicRow.UpdateValue(contextItem.ColumnName, dc); return; }
                            if (value is string fntdcts && bool.TryParse(fntdcts, out bool fntdcres))
                            {
                                dynamicRow.UpdateValue(contextItem.ColumnName, fntdcres);
                            }
                            return;
                        // Only an Avalonia.Media.Color is put into the row.
                        case "Text Color":
                            if (value is Avalonia.Media.Color tcol)
                            {
                                dynamicRow.UpdateValue(contextItem.ColumnName, tcol);
                            }
                            return;
                        case "Text Rotate":
                            if (value is int tr) { dynamicRow.UpdateValue(contextItem.ColumnName, tr); return; }
                            if (value is string trst && int.TryParse(trst, out int trres))
                            {
                                dynamicRow.UpdateValue(contextItem.ColumnName, trres);
                            }
                            return;
                        // A TextStyle goes straight to UpdateTextStyleCell. Text is matched by
                        // substring in the order Bold, Italic, Underline, so both "+Bold" and
                        // "-Bold" from GetTextStyleItems pass TextStyle.Bold. The sign is dropped,
                        // and text naming none of the three, such as "None", changes nothing.
                        case "Text Style":
                            if (value is TextStyle ts) { UpdateTextStyleCell(dynamicRow, contextItem.ColumnName, ts); return; }
                            if (value is not string tsts) { return; }
                            if (tsts.Contains("Bold")) { UpdateTextStyleCell(dynamicRow, contextItem.ColumnName, TextStyle.Bold); return; }
                            if (tsts.Contains("Italic")) { UpdateTextStyleCell(dynamicRow, contextItem.ColumnName, TextStyle.Italic); return; }
                            if (tsts.Contains("Underline")) { UpdateTextStyleCell(dynamicRow, contextItem.ColumnName, TextStyle.Underline); return; }
                            return;
                        // Vertical Alignment sets design.UpdateRequired both for the enum value
                        // and for parsed text.
                        case "Vertical Alignment":
                            if (value is VAlignment vac)
                            {
                                dynamicRow.UpdateValue(contextItem.ColumnName, vac); design.UpdateRequired = true;
                                return;
                            }
                            if (value is string vast && VAlignmentClass.TryParseString(vast, out VAlignment vares))
                            {
                                dynamicRow.UpdateValue(contextItem.ColumnName, vares); design.UpdateRequired = true;
                            }
                            return;
                        // Text Location is normalized the same way as Location.
                        case "Text Location":
                            if (value is not string fnts) { return; }
                            if (TryParsePointString(fnts, out var resp))
                            {
                                dynamicRow.UpdateValue(contextItem.ColumnName, ToPointString(resp.X, resp.Y));
                            }
                            return;
                    }
                    break;
                // Attribute edits first update the object through UpdateAttribute. The cell is
                // then set from the attribute as stored, so it shows the stored value rather than
                // the raw input. If no attribute is found by column name, the cell is left
                // unchanged.
                case ContextItemType.Attribute:
                    if (dobj is IItemObject attrFo)
                    {
                        UpdateAttribute(contextItem, attrFo.Attributes, value, design);
                        // test if pre-defined attribute, get current value
                        var preDef = attrFo.Attributes.FindAttibuteByName(contextItem.ColumnName);
                        if (preDef is not null)
                        {
                            dynamicRow.UpdateValue(contextItem.ColumnName, preDef.Value?.AttrValue);
                        }
                    }
                    break;
            }
        }
    }
}
