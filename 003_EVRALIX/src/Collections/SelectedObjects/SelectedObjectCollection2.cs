using DesignViewer.ViewModels;
using EVRALIX.Project;
using EVRALIX.Project.Design;
using EVRALIX.Project.Maintenance;
using EVRALIX.Project.Overlays;
using EVRALIX.Project.Scripting;
using EVRALIX.Project.Tests;
using EVRALIX.Project.Views;
using EVRALIX.Workbench.PopupMessages;
using EVRALIX.Workbench.Reports;

namespace EVRALIX.Collections.SelectedObjects
{
    /// <summary>
    /// What is selected in a design view or the design tree: the objects of each kind, the
    /// hierarchy level shown, and whether a whole folder (all components, all nets, ...) is
    /// selected. GridContextTypes tells the grids which kinds are present. SelectedObjectsChanged
    /// is raised by NotifySelectedObjectsChanged once a change is complete.
    /// </summary>
    public class SelectedObjectCollection2 : IDisposable
    {
        public event EventHandler SelectedObjectsChanged;

        public SelectedDesignObjectCollection Objects { get; } = new();
        public SelectedPortCollection Ports { get; } = new();
        public SelectedNetCollection Nets { get; } = new();
        public SelectedFunctionCollection Functions { get; } = new();
        public SelectedFailureModeCollection FailureModes { get; } = new();
        public SelectedOverlayReferenceCollection OverlayReferences { get; } = new();
        public SelectedTestCollection Tests { get; } = new();
        public SelectedTestDetailsCollection TestDetails { get; } = new();
        public SelectedMaintenanceProcedureCollection MaintenanceProcedures { get; } = new();
        public SelectedFaultGroupCollection RootFailureFaultGroups { get; } = new();
        public SelectedRepairItemGroupCollection RepairItemFaultGroups { get; } = new();
        public SelectedMessageCollection Messages { get; } = new();
        public SelectedReportConfigurationLayoutCollection ReportConfigurations { get; } = new();
        public SelectedViewDetailsCollection ViewDetails { get; } = new();
        public SelectedViewCategoryCollection ViewCategories { get; } = new();
        public SelectedViewPanelLayoutCollection ViewPanelLayouts { get; } = new();

        public SelectedObjectGridContextTypeCollection GridContextTypes { get; } = new();

        /// <summary>
        /// The hierarchy level the selection belongs to.
        /// </summary>
        public HierData CurrentHierDataObject { get; set; }

        /// <summary>
        /// True when the hierarchy level itself is selected (AddHierData).
        /// </summary>
        public bool HierDataIsSelected { get; private set; }

        public bool AllComponents { get; private set; }
        public bool AllAssemblies { get; private set; }
        public bool AllIoObjects { get; private set; }
        public bool AllNets { get; private set; }
        public bool AllTests { get; private set; }

        /// <summary>
        /// How many objects of all kinds are selected.
        /// </summary>
        public int Count => Objects.Count + Ports.Count + Nets.Count + Functions.Count + FailureModes.Count + OverlayReferences.Count + Tests.Count + TestDetails.Count
            + MaintenanceProcedures.Count + RootFailureFaultGroups.Count + RepairItemFaultGroups.Count + Messages.Count
            + ReportConfigurations.Count + ViewDetails.Count + ViewCategories.Count + ViewPanelLayouts.Count;

        /// <summary>
        /// Empties the selection; the current hierarchy level stays.
        /// </summary>
        public void Clear()
        {
            Objects.Clear();
            Ports.Clear();
            Nets.Clear();
            Functions.Clear();
            FailureModes.Clear();
            OverlayReferences.Clear();
            Tests.Clear();
            TestDetails.Clear();
            MaintenanceProcedures.Clear();
            RootFailureFaultGroups.Clear();
            RepairItemFaultGroups.Clear();
            Messages.Clear();
            ReportConfigurations.Clear();
            ViewDetails.Clear();
            ViewCategories.Clear();
            ViewPanelLayouts.Clear();
            GridContextTypes.Clear();
            HierDataIsSelected = AllComponents = AllAssemblies = AllIoObjects = AllNets = AllTests = false;
        }

        /// <summary>
        /// Selects the hierarchy level itself, which also makes it the current one.
        /// </summary>
        public void AddHierData(HierData hierData)
        {
            CurrentHierDataObject = hierData;
            HierDataIsSelected = true;
            GridContextTypes.HasHierData = true;
        }

        /// <summary>
        /// Adds an object picked in a design view or the design tree to the collection of its
        /// kind; other objects are ignored. With notify the change is announced at once.
        /// </summary>
        public void AddDesignViewerObject(object selected, ProjectData design, bool notify)
        {
            switch (selected)
            {
                case Port port:
                    GridContextTypes.HasPorts |= Ports.Add(port);
                    break;
                case Net net:
                    GridContextTypes.HasNets |= Nets.Add(net);
                    break;
                case Function function:
                    GridContextTypes.HasFunctions |= Functions.Add(function);
                    break;
                case IoObject ioObject:
                    Objects.Add(ioObject);
                    GridContextTypes.HasIoObjects = true;
                    break;
                case DesignObject designObject:
                    Objects.Add(designObject);
                    GridContextTypes.HasObjects = true;
                    break;
                case FailureMode failureMode:
                    FailureModes.Add(failureMode);
                    GridContextTypes.HasFailureModes = true;
                    break;
                case OverlayReference overlayReference:
                    OverlayReferences.Add(overlayReference);
                    GridContextTypes.HasOverlayReferences = true;
                    break;
                case Test test:
                    GridContextTypes.HasTests |= Tests.Add(test);
                    break;
                case TestDetails details:
                    GridContextTypes.HasTestDetails |= TestDetails.Add(details);
                    break;
                case MaintenanceProcedure procedure:
                    GridContextTypes.HasMaintenanceProcedures |= MaintenanceProcedures.Add(procedure);
                    break;
                case FaultGroup faultGroup:
                    GridContextTypes.HasRootFailureFaultGroups |= RootFailureFaultGroups.Add(faultGroup);
                    break;
                case FaultGroupRepairItemHashList repairGroup:
                    GridContextTypes.HasRepairItemFaultGroups |= RepairItemFaultGroups.Add(repairGroup);
                    break;
                case Message message:
                    GridContextTypes.HasMessages |= Messages.Add(message);
                    break;
                case IReportConfiguration configuration:
                    GridContextTypes.HasReportConfigurations |= ReportConfigurations.Add(configuration);
                    break;
                case ViewDetails viewDetails:
                    ViewDetails.Add(viewDetails);
                    GridContextTypes.HasViewDetails = true;
                    break;
                case ViewCategory viewCategory:
                    ViewCategories.Add(viewCategory);
                    GridContextTypes.HasViewCategories = true;
                    break;
                case ViewPanelLayout layout:
                    ViewPanelLayouts.Add(layout);
                    GridContextTypes.HasViewPanelLayouts = true;
                    break;
                case HierData hierData:
                    AddHierData(hierData);
                    break;
            }
            if (notify)
            {
                NotifySelectedObjectsChanged();
            }
        }

        /// <summary>
        /// Replaces the selection with the nodes selected in the design tree and announces it. A
        /// folder node (one without a tag) selects all objects of its kind.
        /// </summary>
        public void UpdateSelectedObjectsForDesignViewer(IEnumerable<DesignViewerTreeNode> nodes, ProjectData design)
        {
            Clear();
            foreach (DesignViewerTreeNode node in nodes)
            {
                if (node.Tag != null)
                {
                    AddDesignViewerObject(node.Tag, design, false);
                    continue;
                }
                switch (node.Text)
                {
                    case "COMPONENTS": AllComponents = GridContextTypes.HasObjects = true; break;
                    case "ASSEMBLIES": AllAssemblies = GridContextTypes.HasObjects = true; break;
                    case "I/O FLAGS": AllIoObjects = GridContextTypes.HasIoObjects = true; break;
                    case "NETS": AllNets = GridContextTypes.HasNets = true; break;
                    case "TEST GROUPS": AllTests = GridContextTypes.HasTests = true; break;
                }
            }
            NotifySelectedObjectsChanged();
        }

        public void NotifySelectedObjectsChanged()
        {
            SelectedObjectsChanged?.Invoke(this, EventArgs.Empty);
        }

        public void Dispose()
        {
            SelectedObjectsChanged = null;
            Clear();
        }
    }
}
