/*
 * Fills an object-properties panel from one design object. SetItemObject stores the design and
 * resets the displayed properties and collections through ClearAll. It then fills, in order, the
 * object and repair-item identity, description, attributes, the functions and failure-modes trees,
 * the ports grid and the tests. The two trees are cross-linked views of the same data: functions
 * with their failure modes beneath them, and failure modes with the functions that reference them.
 * The ports grid is an external control that must first be handed in through SetPortsGrid.
 * Selecting a tree node drives OnFailureItemSelected, which swaps in that node's attributes.
 */
using Avalonia.Layout;
using Avalonia.Media;
using CommunityToolkit.Mvvm.ComponentModel;
using EVRALIX.Controls;
using EVRALIX.Project;
using EVRALIX.Project.Design;
using EVRALIX.Project.Design.ports;
using EVRALIX.Project.Tests;
using EVRALIX.Project.Types;
using EVRALIX.Utility;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using EVRALIX.Project.IDs;

namespace DesignViewer.ViewModels
{
    public class ObjectPanelViewModel : ObservableObject
    {
        private bool _objectContextVisible;
        private bool _repairContextVisible;
        /// <summary>
        /// Set only by SetPortsGrid; while it is null, SetPortsTree and ClearAll skip the ports
        /// grid entirely.
        /// </summary>
        private AvaloniaTreeGridView? _portsGrid;
        /// <summary>
        /// Replaced on every SetItemObject call, before the null check, so it holds the design of
        /// the latest call even when no object was given.
        /// </summary>
        private ProjectData? _design;

        public string ObjectName
        {
            get => _objectName;
            set => SetProperty(ref _objectName, value);
        }

        private string _objectName = string.Empty;

        public string ObjectContext
        {
            get => _objectContext;
            set => SetProperty(ref _objectContext, value);
        }

        private string _objectContext = string.Empty;

        public bool ObjectContextVisible
        {
            get => _objectContextVisible;
            set => SetProperty(ref _objectContextVisible, value);
        }

        public string RepairItemName
        {
            get => _repairItemName;
            set => SetProperty(ref _repairItemName, value);
        }

        private string _repairItemName = string.Empty;

        public string RepairItemContext
        {
            get => _repairItemContext;
            set => SetProperty(ref _repairItemContext, value);
        }

        private string _repairItemContext = string.Empty;

        public bool RepairContextVisible
        {
            get => _repairContextVisible;
            set => SetProperty(ref _repairContextVisible, value);
        }

        public string Description
        {
            get => _description;
            set => SetProperty(ref _description, value);
        }

        private string _description = string.Empty;

        public ObservableCollection<AttributeRowItem> ObjectAttributes { get; } = new();

        public ObservableCollection<FailureItemTreeNodeViewModel> FunctionsTree { get; } = new();

        public ObservableCollection<FailureItemTreeNodeViewModel> FailureModesTree { get; } = new();

        public TestDetailsPanelViewModel TestDetails { get; } = new();

        public ObservableCollection<AttributeRowItem> SelectedFailureItemAttributes { get; } = new();

        public string FailureItemAttributesTitle
        {
            get => _failureItemAttributesTitle;
            set => SetProperty(ref _failureItemAttributesTitle, value);
        }

        private string _failureItemAttributesTitle = "Attributes";

        /// <summary>
        /// Normal text colours for tree nodes: purple marks functions and blue marks failure modes.
        /// A node switches to white while selected and back to its own colour afterwards.
        /// </summary>
        private static readonly IBrush FunctionForeground =
            new SolidColorBrush(Color.FromRgb(160, 0, 160));

        private static readonly IBrush FailureModeForeground =
            new SolidColorBrush(Color.FromRgb(0, 0, 160));

        /// <summary>
        /// Static, so it is shared by every panel instance and keyed by resource URI. A failed load
        /// is stored as null, so that URI is not retried and simply shows no image.
        /// </summary>
        private static readonly ConcurrentDictionary<string, IImage?> _svgCache = new();

        /// <summary>
        /// ClearAll runs before the null check, so passing null leaves an empty panel instead of
        /// the previous object's data. Each fill step reads only the object and design, so their
        /// order only affects when bindings update.
        /// </summary>
        public void SetItemObject(IItemObject? itemObject, ProjectData design)
        {
            _design = design;
            ClearAll();

            if (itemObject == null || design == null)
                return;

            SetObjectIdentity(itemObject, design);
            SetDescription(itemObject);
            SetObjectAttributes(itemObject);
            SetFunctionsTree(itemObject, design);
            SetFailureModesTree(itemObject, design);
            SetPortsTree(itemObject, design);
            SetTests(itemObject, design);
        }

        private void ClearAll()
        {
            ObjectName = string.Empty;
            ObjectContext = string.Empty;
            ObjectContextVisible = false;
            RepairItemName = string.Empty;
            RepairItemContext = string.Empty;
            RepairContextVisible = false;
            Description = string.Empty;
            ObjectAttributes.Clear();
            FunctionsTree.Clear();
            FailureModesTree.Clear();
            SelectedFailureItemAttributes.Clear();
            _portsGrid?.ClearAll();
            FailureItemAttributesTitle = "Attributes";
            // Tests are reset with an empty list and no design, the same state SetTests uses for
            // objects that are not FunctionalObject.
            TestDetails.SetTests(new List<Test>(), null);
        }

        /// <summary>
        /// An Item shows its own name and context. An ItemObject shows "parent:name" with its
        /// parent's context; for example, parent U1 and object A give "U1:A", and a missing parent
        /// gives ":A".
        /// </summary>
        private void SetObjectIdentity(IItemObject itemObject, ProjectData design)
        {
            if (itemObject is Item item)
            {
                ObjectName = item.Name;
                ObjectContext = item.GetContext();
            }
            else if (itemObject is ItemObject itemObj)
            {
                ObjectName = (itemObj.ParentItem?.Name ?? string.Empty) + ":" + itemObj.Name;
                ObjectContext = itemObj.ParentItem?.GetContext() ?? string.Empty;
            }

            ObjectContextVisible = !string.IsNullOrWhiteSpace(ObjectContext);

            // The repair item starts from the parent item (or the item itself) and is then mapped
            // through design.GetRepairItem. If either step yields null, the panel shows "Unknown"
            // with no context.
            Item? repairItem = null;
            if (itemObject is ItemObject io)
                repairItem = io.ParentItem;
            else if (itemObject is Item i)
                repairItem = i;

            if (repairItem != null)
                repairItem = design.GetRepairItem(repairItem);

            if (repairItem != null)
            {
                RepairItemName = repairItem.Name;
                RepairItemContext = repairItem.Context;
                RepairContextVisible = !string.IsNullOrWhiteSpace(RepairItemContext);
            }
            else
            {
                RepairItemName = "Unknown";
                RepairItemContext = string.Empty;
                RepairContextVisible = false;
            }
        }

        private void SetDescription(IItemObject itemObject)
        {
            Description = itemObject.Description ?? string.Empty;
        }

        /// <summary>
        /// Each attribute becomes a template-name/value row; a missing template or value becomes an
        /// empty string rather than a null cell.
        /// </summary>
        private void SetObjectAttributes(IItemObject itemObject)
        {
            ObjectAttributes.Clear();
            if (itemObject.Attributes != null)
            {
                foreach (Attr attr in itemObject.Attributes)
                    ObjectAttributes.Add(new AttributeRowItem(attr.Template?.Name ?? string.Empty,
                                                              attr.Value?.ToString()   ?? string.Empty));
            }
        }

        /// <summary>
        /// An Item carries its own function list, while an ItemObject only holds IDs that are
        /// resolved through the design. Any other IItemObject leaves the tree empty.
        /// </summary>
        private void SetFunctionsTree(IItemObject itemObject, ProjectData design)
        {
            FunctionsTree.Clear();

            SortedIIDList<Function>? funcs = null;
            if (itemObject is Item item) { funcs = item.Functions; }
        else if (itemObject is ItemObject io)
        { funcs = design.FindFunctionsByFunctionIDs(io.FunctionIDs); }

            if (funcs == null) return;

            foreach (Function func in funcs)
            {
                var fnNode = new FailureItemTreeNodeViewModel(
                    func.Name, func.RelativeFailProb, func,
                    "avares://DesignViewer/SvgImages/Function.svg", FunctionForeground);

                // Failure mode IDs that the design cannot find are skipped silently, so a function
                // node may have fewer children than IDs.
                foreach (int fmId in func.FailureMode_IDs)
                {
                    FailureMode? fm = design.FailureModes.Find(fmId);
                    if (fm != null)
                        fnNode.Children.Add(new FailureItemTreeNodeViewModel(
                            fm.Name, fm.RelativeFailProb, fm,
                            "avares://DesignViewer/SvgImages/FailureMode.svg", FailureModeForeground));
                }

                FunctionsTree.Add(fnNode);
            }
        }

        /// <summary>
        /// The reverse of the functions tree: each failure mode lists, as children, the functions
        /// that FindFunctionsByFailureModeID returns for its ID.
        /// </summary>
        private void SetFailureModesTree(IItemObject itemObject, ProjectData design)
        {
            FailureModesTree.Clear();

            SortedIIDList<FailureMode>? fms = null;
            if (itemObject is Item item) { fms = item.FailureModes; }
        else if (itemObject is ItemObject io) { fms = design.FindFailureModesByFailureModeIDs(io.FailureModeIDs); }

            if (fms == null) return;

            foreach (FailureMode fm in fms)
            {
                var fmNode = new FailureItemTreeNodeViewModel(
                    fm.Name, fm.RelativeFailProb, fm,
                    "avares://DesignViewer/SvgImages/FailureMode.svg", FailureModeForeground);

                var relatedFunctions = design.FindFunctionsByFailureModeID(fm.ID);
                foreach (Function func in relatedFunctions)
                    fmNode.Children.Add(new FailureItemTreeNodeViewModel(
                        func.Name, func.RelativeFailProb, func,
                        "avares://DesignViewer/SvgImages/Function.svg", FunctionForeground));

                FailureModesTree.Add(fmNode);
            }
        }

        /// <summary>
        /// Must be called before SetItemObject for ports to appear. Column 0 is the tree of port,
        /// function and dependency names; the text columns show port flow and net name, filled from
        /// Cells[1] and Cells[2] in SetPortsTree.
        /// </summary>
        public void SetPortsGrid(AvaloniaTreeGridView grid)
        {
            _portsGrid = grid;

            grid.ShowLines                  = true;
            grid.SpanLowerLevelsAcrossTable = true;
            grid.IsReadOnly                 = true;
            grid.AddTreeColumn("Port\n ▶ Output Function", 300, TextAlignment.Left);
            grid.AddTextColumn("Port\nFlow",               1, 100, HorizontalAlignment.Center,     null, true, TextAlignment.Center);
            grid.AddTextColumn("Net",                      2, 300, HorizontalAlignment.Left,       null, true, TextAlignment.Left);
        }

        /// <summary>
        /// Builds a three-level tree: each port, the functions on that port, and under each
        /// function the ports it depends on. The grid is cleared even when the object has no ports.
        /// </summary>
        private void SetPortsTree(IItemObject itemObject, ProjectData design)
        {
            if (_portsGrid == null) return;
            _portsGrid.ClearAll();

            SortedIIDList<Port> portList = itemObject.Ports;
            if (portList == null) return;

            // Both early returns come before BeginUpdate, so every BeginUpdate reaches its
            // EndUpdate.
            _portsGrid.BeginUpdate();

            // Each port is paired with its net, looked up once; null ports are skipped, and a net
            // that cannot be found leaves the Net column empty.
            var sortedPorts = new List<(Port Port, Net? Net)>();
            foreach(Port? p in portList)
            {
                if (p == null) continue;
                Net? net = design.Nets.Find(p.NetID);
                sortedPorts.Add(new (p, net));
            }
            // Ports, functions and dependency ports are each ordered with
            // StringUtil.PartialCompare on their names, so siblings appear in the same order at
            // every level.
            sortedPorts.Sort((a, b) => StringUtil.PartialCompare(a.Port.Name, b.Port.Name));

            foreach ((Port port, Net? net) in sortedPorts)
            {
                var portNode = new AvaloniaTreeGridNode();
                portNode.Cells[0].Value = port.Name;
                portNode.Cells[1].Value = port.PortType.ToString();
                portNode.Cells[2].Value = net?.Name ?? string.Empty;
                portNode.Image          = LoadSvgImage(GetPortIconPath(port.PortType));
                portNode.IsExpanded     = true;
                _portsGrid.Nodes.Add(portNode);

                // Function IDs that do not resolve in the design are dropped before sorting.
                var functions = new List<Function>();
                foreach (int fnId in port.FunctionIDs)
                {
                    Function? fn = design.Functions.Find(fnId);
                    if (fn != null)
                        functions.Add(fn);
                }
                functions.Sort((a, b) => StringUtil.PartialCompare(a.Name, b.Name));

                foreach (Function function in functions)
                {
                    var fnNode = new AvaloniaTreeGridNode();
                    fnNode.Cells[0].Value = function.Name;
                    fnNode.Image = LoadSvgImage("avares://DesignViewer/SvgImages/Function.svg");
                    portNode.Nodes.Add(fnNode);

                    var depPorts = new List<Port>();
                    // A dependency with no ParentPortIDs applies to every port of the function;
                    // otherwise it appears only under the listed ports. For example, a function on
                    // P1 and P2 with a dependency listing only P1 shows that dependency under P1
                    // and not under P2.
                    foreach (DepPortID dep in function.DepPortIDs)
                    {
                        if (dep.ParentPortIDs.Count == 0 || dep.ParentPortIDs.Contains(port.ID))
                        {
                            // Dependencies are resolved through port references, and a missing
                            // reference or port is skipped.
                            PortReference? reference = design.PortReferences.FindByPortID(dep.DependencyPortID);
                            if (reference?.Port != null)
                                depPorts.Add(reference.Port);
                        }
                    }
                    depPorts.Sort((a, b) => StringUtil.PartialCompare(a.Name, b.Name));

                    foreach (Port dependency in depPorts)
                    {
                        var depNode = new AvaloniaTreeGridNode();
                        depNode.Cells[0].Value = dependency.Name;
                        depNode.Image = LoadSvgImage(GetPortIconPath(dependency.PortType));
                        fnNode.Nodes.Add(depNode);
                    }
                }
            }

        // The flat list is rebuilt only after the full node tree exists, and before EndUpdate
        // releases the grid.
        _portsGrid.RebuildFlatList();
        _portsGrid.EndUpdate();
        }

        /// <summary>
        /// Only FunctionalObject instances have tests, namely those whose pass coverage touches the
        /// object's failure items; any other object gets an empty list and no design.
        /// </summary>
        private void SetTests(IItemObject itemObject, ProjectData design)
        {
        if (itemObject is FunctionalObject functionalObject)
        {
        List<Test> tests = design.FindTestsByObjectFailureItemsInPassCoverage(functionalObject);
        TestDetails.SetTests(tests, design);
        }
        else
        {
        TestDetails.SetTests(new List<Test>(), null);
        }
        }

        /// <summary>
        /// Receives the selected tree item. A non-node, or a node without data, resets the title. A
        /// node whose data is neither a FailureMode nor a Function leaves the list empty and the
        /// title unchanged.
        /// </summary>
        public void OnFailureItemSelected(object? dataObject)
        {
            SelectedFailureItemAttributes.Clear();

                if (dataObject is FailureItemTreeNodeViewModel treeVm && treeVm.DataObject != null)
                {
                    if (treeVm.DataObject is FailureMode fm)
                    {
                        FailureItemAttributesTitle = "Failure Mode Attributes [" + fm.Name + "]";
                        FillFailureItemAttributes(fm.Attributes);
                    }
                    else if (treeVm.DataObject is Function fn)
                    {
                        FailureItemAttributesTitle = "Function Attributes [" + fn.Name + "]";
                        FillFailureItemAttributes(fn.Attributes);
                    }
                }
                else
                {
                    FailureItemAttributesTitle = "Attributes";
                }
        }

        /// <summary>
        /// The list is cleared again here, so it is also safe to call apart from
        /// OnFailureItemSelected; null attributes leave it empty.
        /// </summary>
        private void FillFailureItemAttributes(IEnumerable<Attr>? attributes)
        {
            SelectedFailureItemAttributes.Clear();
            if (attributes == null)
                return;

            foreach(Attr attr in attributes)
                SelectedFailureItemAttributes.Add(new AttributeRowItem(attr.Template?.Name ?? string.Empty,
                                                                       attr.Value?.ToString()   ?? string.Empty));
        }

        /// <summary>
        /// Port types not listed here fall back to the generic ports icon.
        /// </summary>
        private static string GetPortIconPath(PortType portType) => portType switch
        {
            PortType.Input          => "avares://DesignViewer/SvgImages/InputPort.svg",
            PortType.Output        => "avares://DesignViewer/SvgImages/OutputPort.svg",
            PortType.Bidirectional       => "avares://DesignViewer/SvgImages/BidirectionalPort.svg",
            PortType.Control       => "avares://DesignViewer/SvgImages/ControlPort.svg",
            PortType.Unused        => "avares://DesignViewer/SvgImages/UnusedPort.svg",
            _                      => "avares://DesignViewer/SvgImages/ports.svg"
        };

        /// <summary>
        /// Values below 1e-6, including zero and negatives, show as "&lt;0.000001"; any other value
        /// is rounded to six decimals. For example, 0.0123456 becomes "0.012346".
        /// </summary>
        private static string FormatProbability(double prob)
        {
            if (prob < 1e-6)
                return "<0.000001";
            return prob.ToString("0.000000");
        }

        /// <summary>
        /// GetOrAdd may run the factory more than once under concurrent first calls, but only one
        /// result is kept. Any load exception yields null, which is cached like a real image.
        /// </summary>
        private static IImage? LoadSvgImage(string uri) =>
            _svgCache.GetOrAdd(uri, static u =>
            {
                try
                {
                    return new Avalonia.Svg.Skia.SvgImage
                    {
                        Source = Avalonia.Svg.Skia.SvgSource.Load(u)
                    };
                }
                catch { return null; }
            });

        /// <summary>
        /// Immutable name/value pair used for both the object attribute grid and the selected
        /// failure item's attributes.
        /// </summary>
        public class AttributeRowItem
        {
            public string Name  { get; }
            public string Value { get; }
            public AttributeRowItem(string name, string value)
            {
                Name  = name;
                Value = value;
            }
        }

        /// <summary>
        /// One node type serves both trees. DataObject holds the FailureMode or Function itself, so
        /// OnFailureItemSelected can tell them apart.
        /// </summary>
        public class FailureItemTreeNodeViewModel : ObservableObject
        {
            public string Name { get; }
            public string Probability { get; }
            public object? DataObject { get; }
            public string IconPath { get; }
            public ObservableCollection<FailureItemTreeNodeViewModel> Children { get; } = new();

            private bool _isExpanded;
            public bool IsExpanded
            {
                get => _isExpanded;
                set => SetProperty(ref _isExpanded, value);
            }

            private bool _isSelected;
            public bool IsSelected
            {
                get => _isSelected;
                set
                {
                    SetProperty(ref _isSelected, value);
                    // The colour is recomputed on every set, even if the value is unchanged, so it
                    // always matches the selection state.
                    Foreground = _isSelected ? Brushes.White : NormalText;
                }
            }

            public IBrush NormalText { get; }

            private IBrush _foreGround = Brushes.Black;
            public IBrush Foreground
            {
                get => _foreGround;
                set => SetProperty(ref _foreGround, value);
            }

            /// <summary>
            /// The probability is formatted once at construction, so Probability is a fixed display
            /// string and not a live value.
            /// </summary>
            public FailureItemTreeNodeViewModel(string name, double probability, object? dataObject,
                                                string iconPath, IBrush foreground)
            {
                Name        = name;
                Probability = FormatProbability(probability);
                DataObject  = dataObject;
                IconPath    = iconPath;
                NormalText  = foreground;
                Foreground  = foreground;
            }
        }
    }
}
