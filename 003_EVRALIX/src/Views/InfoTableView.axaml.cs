/*
 * Shows details of the object an InfoPanelView is displaying as rows of category, name, value and
 * tooltip in a DataGrid. FillInfoByType clears the table and adds fixed identification rows chosen
 * by the design's InfoType. It then adds attribute rows from the design's InfoList and subscribes
 * to each description's PropertyChanged, so later edits update the linked rows in place.
 * SetInfoPanel must be called first; without a panel, design or info object the table stays empty.
 * ShowGroups switches the grid between the plain row collection and a view grouped by Category.
 */
using Avalonia.Collections;
using Avalonia.Controls;
using EVRALIX.Project.Info;
using EVRALIX.Project.Maintenance;
using EVRALIX.Project.Types;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace EVRALIX.Views
{
    public partial class InfoTableView : UserControl
    {
        /// <summary>
        /// Source of the design, the shown object and the display strings; null until SetInfoPanel
        /// is called.
        /// </summary>
        private InfoPanelView _infoPanel;
        /// <summary>
        /// The single row store for the control's lifetime; it is cleared and refilled rather than
        /// replaced, and the grid shows either this collection or a grouping view wrapping it.
        /// </summary>
        private readonly ObservableCollection<InfoTableRow> _rows = new();
        private bool _showGroups;

        public bool ShowGroups
        {
            get => _showGroups;
            // Returning early on an unchanged value avoids rebuilding the grid's items source.
            set
            {
                if (_showGroups == value)
                {
                    return;
                }

                _showGroups = value;
                ApplyGrouping();
            }
        }

        public InfoTableView()
        {
            InitializeComponent();
            // Starts ungrouped, matching the false default of _showGroups.
            TableGrid.ItemsSource = _rows;
            // Tooltips are attached per row as the grid loads rows, not stored in a column.
            TableGrid.LoadingRow += TableGrid_LoadingRow;
        }

        public void SetInfoPanel(InfoPanelView infoPanel)
        {
            _infoPanel = infoPanel;
        }

        public void ClearRows()
        {
            // Handlers are removed before the rows go, so the next fill, which subscribes again,
            // leaves one handler per description in the current InfoList.
            UnsubscribePropertyChanged();
            _rows.Clear();
        }

        public void FillInfoByType()
        {
            // Clearing happens before the null check, so a missing panel, design or object yields
            // an empty table instead of stale rows.
            ClearRows();

            if (_infoPanel == null || _infoPanel.InfoDesign == null || _infoPanel.InfoObject == null)
            {
                return;
            }

            // The casts require the design object to be of the type its InfoType names, otherwise
            // they throw; any other InfoType adds no fixed rows.
            switch (_infoPanel.InfoDesign.InfoType)
            {
                case InfoType.Objects:
                    FillInfoObjectData((ObjectInfoDesign)_infoPanel.InfoDesign);
                    break;
                case InfoType.Tests:
                    FillInfoTestData((TestInfoDesign)_infoPanel.InfoDesign);
                    break;
                case InfoType.FaultGroups:
                    FillInfoFaultGroupData();
                    break;
            }

            // Added after the type-specific rows and before the attribute rows, which fixes their
            // order in the ungrouped grid.
            if (_infoPanel.InfoDesign.DisplayDescription &&
                _infoPanel.InfoDesign.DescriptionLocation == DisplayLocation.List)
            {
                AddRow(
                    InfoLabels.IDCategory,
                    InfoLabels.DescLabel,
                    _infoPanel.ObjectDescription,
                    description: null,
                    InfoLabels.ObjectNameDesc);
            }

            // Every non-null description with a source is subscribed below, even when it produced
            // no row.
            foreach (InfoDescription description in _infoPanel.InfoDesign.InfoList)
            {
                if (description == null || description.Source == null)
                {
                    continue;
                }

                if (description.Source.SourceType == SourceType.Attribute)
                {
                    var contextObj = _infoPanel.GetAttrObject(description.Context);
                    // No attribute rows are added when the context object is null, a FaultGroup or
                    // a FaultGroupRepairItemHashList.
                    if (contextObj is not FaultGroup &&
                        contextObj is not FaultGroupRepairItemHashList &&
                        contextObj != null)
                    {
                        EVRALIX.Project.Types.AttributeCollection attrList = contextObj.Attributes;
                        if (attrList != null)
                        {
                            foreach (Attr attr in attrList)
                            {
                                // Attributes without a template are skipped, and the name match is
                                // case-sensitive; each matching attribute adds its own row, so two
                                // attributes with the same template name give two rows.
                                if (attr.Template != null && attr.Template.Name.Equals(description.Source.Name))
                                {
                                    string value = attr.ToString();
                                    AddRow(
                                        description.Category,
                                        description.DisplayName,
                                        value,
                                        description,
                                        description.Description);
                                }
                            }
                        }
                    }
                }

                description.PropertyChanged += Description_PropertyChanged;
            }

            // Grouping is re-evaluated because the row count may have moved to or from zero.
            ApplyGrouping();
        }

        /// <summary>
        /// Both context rows test the same DisplayContext and ContextLocation flags, so with the
        /// name, the repair item and list context all enabled, the object context and repair
        /// context rows both appear.
        /// </summary>
        private void FillInfoObjectData(ObjectInfoDesign objectDesign)
        {
            // The panel's InfoDesign is the same object passed in as objectDesign.
            if (_infoPanel.InfoDesign.DisplayName)
            {
                if (objectDesign.NameLocation == DisplayLocation.List)
                {
                    AddRow(
                        InfoLabels.IDCategory,
                        InfoLabels.ObjectNameLabel,
                        _infoPanel.ObjectName,
                        description: null,
                        InfoLabels.ObjectNameDesc);
                }

                if (objectDesign.DisplayContext && objectDesign.ContextLocation == DisplayLocation.List)
                {
                    AddRow(
                        InfoLabels.IDCategory,
                        InfoLabels.ObjectContextLabel,
                        _infoPanel.ObjectContext,
                        description: null,
                        InfoLabels.ObjectContextDesc);
                }
            }

            if (objectDesign.DisplayRepairItem)
            {
                if (objectDesign.RepairItemLocation == DisplayLocation.List)
                {
                    AddRow(
                        InfoLabels.IDCategory,
                        InfoLabels.RepairNameLabel,
                        _infoPanel.ObjectRepairItem,
                        description: null,
                        InfoLabels.RepairNameDesc);
                }

                if (objectDesign.DisplayContext && objectDesign.ContextLocation == DisplayLocation.List)
                {
                    AddRow(
                        InfoLabels.IDCategory,
                        InfoLabels.RepairContextLabel,
                        _infoPanel.RepairObjectContext,
                        description: null,
                        InfoLabels.RepairContextDesc);
                }
            }
        }

        private void FillInfoTestData(TestInfoDesign testDesign)
        {
            if (testDesign.DisplayName && testDesign.NameLocation == DisplayLocation.List)
            {
                AddRow(
                    InfoLabels.IDCategory,
                    InfoLabels.TestNameLabel,
                    _infoPanel.ObjectName,
                    description: null,
                    InfoLabels.TestNameDesc);
            }

            if (testDesign.DisplayTestGroup && testDesign.TestGroupLocation == DisplayLocation.List)
            {
                AddRow(
                    InfoLabels.IDCategory,
                    InfoLabels.TestGroupLabel,
                    _infoPanel.TestGroup,
                    description: null,
                    InfoLabels.TestGroupDesc);
            }
        }

        /// <summary>
        /// Adds one row per description that has a source, labelled with the source name;
        /// non-attribute sources get an empty value. These rows carry no description link, so
        /// Description_PropertyChanged never updates them.
        /// </summary>
        private void FillInfoFaultGroupData()
        {
            if (_infoPanel == null || _infoPanel.InfoDesign == null)
            {
                return;
            }

            foreach (InfoDescription description in _infoPanel.InfoDesign.InfoList)
            {
                if (description == null || description.Source == null)
                {
                    continue;
                }

                object attrValue = null;
                if (description.Source.SourceType == SourceType.Attribute)
                {
                    // For fault-group objects the value comes from the panel's selected item, and
                    // with nothing selected the row shows an empty string.
                    if (_infoPanel.InfoObject is FaultGroup || _infoPanel.InfoObject is FaultGroupRepairItemHashList)
                    {
                        if (_infoPanel.SelectedItem != null)
                        {
                            attrValue = _infoPanel.SelectedItem.Attributes.FindAttributeValueByName(description.Source.Name);
                        }
                        else
                        {
                            attrValue = string.Empty;
                        }
                    }
                    else
                    {
                        // Other objects are resolved through the design, using the description's
                        // context.
                        attrValue = GetAttributeValue(description.Source.Name, description.Context);
                    }
                }

                AddRow(
                    InfoLabels.IDCategory,
                    description.Source.Name,
                    attrValue?.ToString() ?? string.Empty,
                    description: null,
                    InfoLabels.IDCategory);
            }
        }

        private void AddRow(string category, string name, string value, InfoDescription description, string toolTip)
        {
            // A blank or whitespace category becomes "Miscellaneous", so the grouped view has no
            // unnamed group.
            if (string.IsNullOrWhiteSpace(category))
            {
                category = "Miscellaneous";
            }

            _rows.Add(new InfoTableRow
            {
                Category = category,
                Name = name,
                Value = value,
                ToolTipText = toolTip,
                InfoDescription = description
            });
        }

        /// <summary>
        /// Returns null when there is no panel or the panel has no Design; the caller turns null
        /// into an empty string.
        /// </summary>
        private object GetAttributeValue(string attributeName, ItemContext context)
        {
            if (_infoPanel?.Design == null)
            {
                return null;
            }

            return _infoPanel.Design.GetAttributeValue(attributeName, _infoPanel.InfoObject, context);
        }

        /// <summary>
        /// A new DataGridCollectionView is built on every call. With ShowGroups true and rows in
        /// categories A, A and B, the grid shows two groups, A with two rows and B with one. An
        /// empty table falls back to the plain collection even when ShowGroups is true.
        /// </summary>
        private void ApplyGrouping()
        {
            if (_showGroups && _rows.Count > 0)
            {
                var view = new DataGridCollectionView(_rows);
                view.GroupDescriptions.Add(new DataGridPathGroupDescription(nameof(InfoTableRow.Category)));
                TableGrid.ItemsSource = view;
                return;
            }

            TableGrid.ItemsSource = _rows;
        }

        /// <summary>
        /// Only rows whose InfoDescription is the sender by reference are changed; rows without a
        /// description link are never touched.
        /// </summary>
        private void Description_PropertyChanged(object sender, EVRALIX.Events.PropertyChangedArgs e)
        {
            if (sender is not InfoDescription description)
            {
                return;
            }

            foreach (InfoTableRow row in _rows)
            {
                if (!ReferenceEquals(row.InfoDescription, description))
                {
                    continue;
                }

                // A change of Name or Context re-reads the value through the panel, and the value
                // becomes empty when no panel is set.
                if (e.Name.Equals("Name") || e.Name.Equals(nameof(InfoDescription.Context)))
                {
                    row.Value = _infoPanel?.GetAttrValue(description).ToString() ?? string.Empty;
                }
                else if (e.Name.Equals(nameof(InfoDescription.DisplayName)))
                {
                    // The row's own notification lets the grid refresh the name cell.
                    row.Name = description.DisplayName;
                }
                else if (e.Name.Equals(nameof(InfoDescription.Description)))
                {
                    // Updates the stored text; the grid's tooltip was set in TableGrid_LoadingRow
                    // when the row loaded.
                    row.ToolTipText = description.Description;
                }
            }
        }

        private void UnsubscribePropertyChanged()
        {
            // Nothing to detach when no design is available, for example before SetInfoPanel is
            // called.
            if (_infoPanel?.InfoDesign == null)
            {
                return;
            }

            foreach (InfoDescription description in _infoPanel.InfoDesign.InfoList)
            {
                if (description == null)
                {
                    continue;
                }

                description.PropertyChanged -= Description_PropertyChanged;
            }
        }

        private void TableGrid_LoadingRow(object sender, DataGridRowEventArgs e)
        {
            // Rows with empty tooltip text get no tooltip set.
            if (e.Row.DataContext is InfoTableRow row && !string.IsNullOrEmpty(row.ToolTipText))
            {
                global::Avalonia.Controls.ToolTip.SetTip(e.Row, row.ToolTipText);
            }
        }
    }

    /// <summary>
    /// Row model bound by the grid. Category is a plain property set once at creation and used as
    /// the grouping key. Name, Value and ToolTipText raise PropertyChanged so in-place edits reach
    /// the grid.
    /// </summary>
    public class InfoTableRow : INotifyPropertyChanged
    {
        private string _name = string.Empty;
        private string _value = string.Empty;
        private string _toolTipText = string.Empty;

        public string Category { get; set; } = string.Empty;

        public string Name
        {
            get => _name;
            set
            {
                // The equality check suppresses notifications when the value does not change.
                if (_name == value)
                {
                    return;
                }

                _name = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Name)));
            }
        }

        public string Value
        {
            get => _value;
            set
            {
                if (_value == value)
                {
                    return;
                }

                _value = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Value)));
            }
        }

        public string ToolTipText
        {
            get => _toolTipText;
            set
            {
                if (_toolTipText == value)
                {
                    return;
                }

                _toolTipText = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ToolTipText)));
            }
        }

        /// <summary>
        /// The description the row was built from; it stays null for fixed identification rows and
        /// fault-group rows.
        /// </summary>
        public InfoDescription InfoDescription { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
