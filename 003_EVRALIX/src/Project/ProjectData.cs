/*
 * Holds one diagnostic project in memory, with its design items, objects, functions, failure
 * modes, nets, symbols, tests, maintenance procedures and diagnostic strategies, and the lookups
 * between them. Data arrives in one of three ways: XML import through Import and then
 * ReaderPostProcessing, the binary Read of a GZip file, or ReadEmbeddedFormat. Each way ends by
 * rebuilding cross-links such as parent items, item indexes, hierarchy data, test procedures and
 * measurement references. Many lookups binary-search lists sorted by ID. Display methods color
 * appearances and overlay associations by status, coverage or test location, and the Save methods
 * write, back up and compress the project.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Xml;
using Avalonia.Controls;
using Avalonia.Platform.Storage;
using EVRALIX.Collections;
using EVRALIX.Draw;
using EVRALIX.EmbeddedFormat;
using EVRALIX.Serialization;
using EVRALIX.Utility;
using EVRALIX.Workbench;
using EVRALIX.Workbench.Defaults;
using EVRALIX.Xml;
using EVRALIX.Project.Design;
using EVRALIX.Project.Design.nets;
using EVRALIX.Project.Design.symbols;
using EVRALIX.Project.Diagnostics;
using EVRALIX.Project.Events;
using EVRALIX.Project.Forms;
using EVRALIX.Project.Info;
using EVRALIX.Project.Instructions;
using EVRALIX.Project.Maintenance;
using EVRALIX.Project.Publishing;
using EVRALIX.Project.Tests;
using EVRALIX.Project.Tests.Implement;
using EVRALIX.Project.Types;
using EVRALIX.Project.Views;
using SkiaSharp;
using Path = System.IO.Path;

namespace EVRALIX.Project
{
    /// <summary>
    /// ProjectData class constains all information to describe a Diagability project <see href="DiagML.doc"/>. The information
    /// was loaded from an XML file and is in a format required to peform all of Diagability's BIST analysis functions. 
    /// The object is the central depository for all Diagability data and available to all open Diagability windows.
    /// </summary>
    public sealed class ProjectData : IDSISerializer, IDisposable, EVRALIX.Xml.IXmlReader, EVRALIX.Xml.IXmlReaderPreProcess, EVRALIX.Xml.IXmlReaderPostProcessing, IDSIEmbeddedSerializer
    {

        #region File Version

        /// <summary>
        /// Written as the first value by Write. Read compares the stored version against 101 to 109
        /// and reads each later block only when the file is new enough, so a version-105 file skips
        /// the condition, state, reasoner, action and instance blocks and keeps their defaults. A
        /// new block needs a higher value here, data appended at the end of Write, and a matching
        /// version branch at the end of Read.
        /// </summary>
        private static readonly short FILEVER = 109;
        /// <summary>
        /// Written as the first Int16 of the uncompressed stream by Save and SaveEmbeddedFormat,
        /// before the encoding name. Load and LoadWithoutErrors read this value and discard it,
        /// then read the encoding name.
        /// </summary>
        public static readonly short DatabaseVersion = 101;
        /// <summary>
        /// Leading Int16 of WriteEmbeddedFormat. ReadEmbeddedFormat reads the same slot and expects
        /// DesignInstances only when the value is at least 101.
        /// </summary>
        private static readonly short DiagnosticDesignFILEVER = 101;
        /// <summary>
        /// Each of these section versions is written as an Int16 at the start of its embedded
        /// section. That is why the section writers add 2 (or 6 with an Int32 count) to the byte
        /// totals they return.
        /// </summary>
        private static readonly short EmbeddedFaultGroupCollectionFILEVER = 100;
        private static readonly short EmbeddedFaultGroupFILEVER = 100;
        private static readonly short MaintenanceActionCollectionFILEVER = 100;
        private static readonly short EmbeddedAnnoObjectCollectionFILEVER = 100;
        private static readonly short EmbeddedDesignInstancesCollectionFILEVER = 100;
        private static readonly short EmbeddedDesignCommentsCollectionFILEVER = 100;
        private static readonly short EmbeddedItemCollectionFILEVER = 100;
        private static readonly short EmbeddedIoOjbectCollectionFILEVER = 100;
        private static readonly short EmbeddedFunctionCollectionFILEVER = 100;
        private static readonly short EmbeddedSeveritiesCollectionFILEVER = 100;
        private static readonly short EmbeddedFailureModeCollectionFILEVER = 100;
        private static readonly short EmbeddedNetCollectionFILEVER = 100;
        private static readonly short EmbeddedSymbolCollectionFILEVER = 100;
        private static readonly short UnitSystemInfoFILEVER = 100;

        #endregion
        #region Fields

        /// <summary>
        /// Backing field for SelectedObject. Dispose sets it to null so the project stops
        /// referencing whatever was selected last.
        /// </summary>
        private object selectedObject;
        /// <summary>
        /// Read (version 102 and later) and ImportDiagnosticData set this field directly instead of
        /// the property, so loading never sets UpdateRequired or raises UpdateStateChanged.
        /// </summary>
        private bool _isDynamicProcedure;
        private bool updateRequired;
        /// <summary>
        /// Set by the Save overloads: the WebPublishOptions overload stores its argument and the
        /// others store null. Write checks it, and when it is set with IncludeDiagnostics false, it
        /// writes empty maintenance-procedure and strategy lists in place of the real ones.
        /// </summary>
        internal WebPublishOptions webPublishingOptions;
        /// <summary>
        /// Static, so there is one load dialog for the whole application. PromptAndLoadDiagML sets
        /// it, and Worker_DoWork takes the status callbacks from it.
        /// </summary>
        public static EVRALIX.Views.LoadDialog LoadDialog { get; set; } = null;
        /// <summary>
        /// Static cancel flag for XML loading. Every Import handler returns false once it is set,
        /// LoadXML clears it before loading, and Worker_DoWork marks the background work as
        /// cancelled when it is still set after loading.
        /// </summary>
        public static bool CancelPending { get; set; } = false;
        /// <summary>
        /// Working set filled by AddItemToCoverageIDs and read by SetCoverageItemColors.
        /// SetCoverageItemColors clears it at the start of each call, so its contents belong to the
        /// most recent coverage only.
        /// </summary>
        private readonly SortedIntList coverageIDs = new SortedIntList();

        /// <summary>
        /// Created in DiagnosticPostProcessing at the end of either load path, so it is null until
        /// a load has finished.
        /// </summary>
        public DynamicProcedure DynamicProcedure { get; private set; }
        #endregion
        #region Events
        /// <summary>
        /// Each On... helper raises its event with this project as sender. When nothing is
        /// attached, the null-conditional call does nothing.
        /// </summary>
        public event EventHandler CurrentStrategyChanged;
        private void OnCurrentStrategyChanged(EventArgs e)
        {
            CurrentStrategyChanged?.Invoke(this, e);
        }
        /// <summary>
        /// Raised by the SelectedObject setter on every assignment, including one that repeats the
        /// current value.
        /// </summary>
        public event ObjectSelectedHandler ObjectSelected;
        private void OnObjectSelected(ObjectSelectedArgs e)
        {
            ObjectSelected?.Invoke(this, e);
        }
        public event AppearanceChangedHandler AppearanceChanged;
        private void OnAppearanceChanged(EventArgs e)
        {
            AppearanceChanged?.Invoke(this, e);
        }
        /// <summary>
        /// Raised by the UpdateRequired setter only when the flag actually changes, so listeners
        /// see each transition once.
        /// </summary>
        public event EventHandler UpdateStateChanged;
        private void OnUpdateStateChanged(EventArgs e)
        {
            UpdateStateChanged?.Invoke(this, e);
        }
        public event EventHandler AnyCurrentStepChanged;
        private void OnAnyCurrentStepChanged(EventArgs e)
        {
            AnyCurrentStepChanged?.Invoke(this, e);
        }
        #endregion
        #region Constructor/Destructor
        #region Dispose
        /// <summary>
        /// Runs the managed cleanup through Dispose(true) and tells the GC not to run a finalizer
        /// for this object.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        /// <summary>
        /// With disposing true, strips every handler from the five events, disposes the strategies
        /// and symbols, and removes the handler that AddDesignComments and Read attached to
        /// comments and attributes. Those objects then no longer raise into this project.
        /// DiagnosticStrategies is not emptied, while Symbols is cleared after disposal.
        /// </summary>
        public void Dispose(bool disposing) 
        {
            if (disposing)
            {
                // Each of these is an event with a list of delegates that must be removed
                if (CurrentStrategyChanged != null)
                {
                    // GetInvocationList returns an array snapshot. Removing handlers from the
                    // event while looping over that array does not change the array being looped.
                    foreach (EventHandler a in CurrentStrategyChanged.GetInvocationList().Cast<EventHandler>())
                    {
                        CurrentStrategyChanged -= a;
                    }
                }
                if (ObjectSelected != null)
                {
                    foreach (ObjectSelectedHandler a in ObjectSelected.GetInvocationList().Cast<ObjectSelectedHandler>())
                    {
                        ObjectSelected -= a;
                    }
                }
                if (AppearanceChanged != null)
                {
                    foreach (AppearanceChangedHandler a in AppearanceChanged.GetInvocationList().Cast<AppearanceChangedHandler>())
                    {
                        AppearanceChanged -= a;
                    }
                }
                if (UpdateStateChanged != null)
                {
                    foreach (EventHandler a in UpdateStateChanged.GetInvocationList().Cast<EventHandler>())
                    {
                        UpdateStateChanged -= a;
                    }
                }
                if (AnyCurrentStepChanged != null)
                {
                    foreach (EventHandler a in AnyCurrentStepChanged.GetInvocationList().Cast<EventHandler>())
                    {
                        AnyCurrentStepChanged -= a;
                    }
                }
                // The strategies stay in the list after disposal. Only Symbols is cleared further
                // down.
                foreach (DiagnosticStrategy strategy in DiagnosticStrategies)
                {
                    strategy.Dispose();
                }
                // Removes Object_UpdateStateChanged, which AddDesignComments and Read attached, so
                // a later change to a comment no longer sets UpdateRequired here.
                for (int x = 0; x < DesignComments.Count; x++)
                {
                    DesignComments[x].UpdateStateChanged -= Object_UpdateStateChanged;
                }
                for (int x = 0; x < DesignAttributes.Count; x++)
                {
                    DesignAttributes[x].UpdateStateChanged -= Object_UpdateStateChanged;
                }
                selectedObject = null;

                // Each symbol is disposed before the list is emptied. This keeps the symbol's own
                // cleanup from depending on the list still holding it.
                for (int i = 0; i < Symbols.Count; i++)
                {
                    Symbols[i].Dispose();
                }

                Symbols.Clear();
            }
        }
        #endregion
        #endregion
        #region Public Properties

        /// <summary>
        /// Read from the AggregateFailRate node of the XML design data or from the binary stream.
        /// Write stores both rates, while WriteEmbeddedFormat stores only this first one.
        /// </summary>
        public double AggregateFailRate { get; set; }
        public double AggregateFailRate_Full { get; set; }
        #region Model
        /// <summary>
        /// Picks a display name in this order: the first design comment with ID 1000 whose Title is
        /// not empty, the UUT name, the top-level hierarchy name, then Name. UUT starts as a new
        /// UUT, so the hierarchy and Name fallbacks are reached only after UUT has been set to
        /// null. Example: with no titled comment 1000 and a UUT named Pump, the result is Pump even
        /// if the hierarchy is named otherwise.
        /// </summary>
        public string Model
        {
            get
            {
                string nameString = null;

                foreach (DesignComments comments in DesignComments)
                {
                    if (comments.ID == 1000)
                    {
                        nameString = comments.Title;
                        break;
                    }
                }

                if (!string.IsNullOrEmpty(nameString))
                {
                    return nameString;
                }

                if (UUT != null)
                {
                    return UUT.Name;
                }

                // Reading TopLevel creates the hierarchy entry for ID 1000 when it is missing, so
                // this fallback can add to HierDataCollection.
                nameString = TopLevel.Name;

                if (!string.IsNullOrEmpty(nameString))
                {
                    return nameString;
                }

                return Name;
            }
        }
        #endregion
        #region ModelVersion
        /// <summary>
        /// Unlike Model, a design comment with ID 1000 ends the search even when its Revision is
        /// null or empty. The UUT revision is used only when UUT and its Version are set, then the
        /// project Version, then "-".
        /// </summary>
        public string ModelVersion
        {
            get
            {
                foreach (DesignComments comments in DesignComments)
                {
                    if (comments.ID == 1000)
                    {
                        return comments.Revision;
                    }
                }

                if (UUT != null && UUT.Version != null)
                {
                    return UUT.Version.Revision.ToString();
                }

                if (Version != null && Version.Revision != null)
                {
                    return Version.Revision.ToString();
                }

                return "-";
            }
        }
        #endregion
        #region IsMultipleProcedures
        /// <summary>
        /// A dynamic-procedure project always reports false. Otherwise the answer comes from the
        /// first strategy, and no strategy means false.
        /// </summary>
        public bool IsMultipleProcedures
        {
            get
            {
                if (IsDynamicProcedure)
                {
                    return false;
                }
                DiagnosticStrategy strategy = FirstStrategy;
                return strategy != null && strategy.IsMultipleProcedures;
            }
        }
        #endregion
        #region FirstStrategy
        /// <summary>
        /// Index 0 of DiagnosticStrategies, or null when the list is empty. The embedded writers
        /// and IsMultipleProcedures use only this strategy.
        /// </summary>
        public DiagnosticStrategy FirstStrategy
        {
            get
            {
                if (DiagnosticStrategies.Count > 0)
                {
                    return DiagnosticStrategies[0];
                }
                else
                {
                    return null;
                }
            }
        }
        #endregion
        #region FirstProcedure
        /// <summary>
        /// Prefers the first strategy's StartDiagnosticProcedure, then its first primary procedure.
        /// GetRepairItem and the embedded writers treat the result as the procedure whose repair
        /// items and detection approach apply, and act as if none exist when it is null.
        /// </summary>
        public DiagnosticProcedure FirstProcedure
        {
            get
            {
                if (DiagnosticStrategies == null || DiagnosticStrategies.Count == 0)
                {
                    return null;
                }
                DiagnosticStrategy strat = DiagnosticStrategies[0];
                if (strat == null)
                {
                    return null;
                }
                DiagnosticProcedure proc = strat.StartDiagnosticProcedure;
                if (proc != null)
                {
                    return proc;
                }
                if (strat.PrimaryProcedures.Count > 0)
                {
                    return strat.PrimaryProcedures[0];
                }
                return null;
            }
        }
        #endregion
        #region SelectedObject
        /// <summary>
        /// The setter stores the value and then raises ObjectSelected, with no equality check, so
        /// assigning the current object notifies listeners again.
        /// </summary>
        public object SelectedObject
        {
            get
            {
                return selectedObject;
            }
            set
            {
                selectedObject = value;
                OnObjectSelected(new ObjectSelectedArgs(value));
            }
        }
        #endregion
        #region ProjectName
        /// <summary>
        /// Returns the trimmed UUT name, else the file name without its extension (pump.evralix
        /// gives pump), else "Project".
        /// </summary>
        public string ProjectName
        {
            get
            {
                StringBuilder sb = new StringBuilder();
                string nameString;
                if (UUT != null)
                {
                    nameString = UUT.Name.Trim();
                }
                else
                {
                    nameString = string.Empty;
                }

                if (nameString.Length > 0)
                {
                    sb.Append(nameString);
                }
                if (sb.Length > 0)
                {
                    return sb.ToString();
                }

                // A Filename that is only whitespace is treated like no filename, so the result
                // falls through to "Project".
                if (Filename != null && Filename.Trim().Length > 0)
                {
                    string confNameString = Path.GetFileNameWithoutExtension(Filename);
                    sb.Append(confNameString);
                }
                if (sb.Length == 0)
                {
                    sb.Append("Project");
                }
                return sb.ToString();
            }
        }
        #endregion
        #region IsDynamicProcedure
        /// <summary>
        /// When the value of this property is true the database is using dynamic procedures
        /// only with the diagnostic engine. 
        /// </summary>

        public bool IsDynamicProcedure
        {
            // The setter sets UpdateRequired only when the value really changes. The load paths
            // write _isDynamicProcedure directly to avoid setting it.
            get => _isDynamicProcedure;
            set
            {
                if (_isDynamicProcedure == value)
                    return;

                _isDynamicProcedure = value;
                UpdateRequired = true;
            }
        }
        #endregion
        #region UpdateRequired
        /// <summary>
        /// When the value of this property is true one or more tables in the internal database have been updated from within Diagability
        /// and must be flushed to the original location in the file system. The value of this property can only be determines by 
        /// actually viewing the database and making a decision whether it should be flushed.
        /// </summary>

        public bool UpdateRequired
        {
            get
            {
                return updateRequired;
            }
            set
            {
                // Comparing first means repeated true assignments, such as several comments
                // changing one after another, raise UpdateStateChanged only once.
                if (updateRequired != value)
                {
                    updateRequired = value;
                    OnUpdateStateChanged(EventArgs.Empty);
                }
            }
        }
        /// <summary>
        /// Unlike assigning false, this clears the flag without raising UpdateStateChanged, so
        /// listeners keep showing the old state until the next transition.
        /// </summary>
        public void ResetUpdateRequired()
        {
            updateRequired = false;
        }
        #endregion
        #region TextEncoding
        ///<summary>
        /// The TextEncoding consitutes the encoding required to support the system's language. 
        ///</summary>
        public string TextEncoding { get; set; } = "utf-8";
        #endregion
        #region Diagml_Version
        /// <summary>
        /// The DiagML_Version constitutes the version of the XML Diagnostic database <see href="DiagML.doc"/>.
        /// </summary>
        public string DiagML_Version { get; set; } = string.Empty;
        #endregion
        #region ProjectType
        /// <summary>
        /// The ProjectType constitutes the type of database. Currently only Diagnostic is a valid type.
        /// </summary>
        public string ProjectType { get; set; } = string.Empty;
        #endregion
        #region Name
        /// <summary>
        /// Name is the name of the Diagnostic BIST database. Currently not used.
        /// </summary>
        public string Name { get; set; } = string.Empty;
        #endregion
        #region Description
        /// <summary>
        /// Name is the description of the Diagnostic BIST database. Currently not used.
        /// see <see cref="Project.Design.IDesignComments"/> for design description. 
        /// </summary>
        public string Description { get; set; } = string.Empty;
        #endregion
        #region Version
        /// <summary>
        /// Identifies the version of the project.
        /// </summary>

        public DiagnosticVersion Version { get; set; } = new DiagnosticVersion();
        #endregion
        #region UUT
        /// <summary>
        /// UUT (Unit Under Test) contains information about the unit used to desing this Diagability database. <see href="DiagML.doc"/>
        /// </summary>
        public UUT UUT { get; set; } = new UUT();
        #endregion
        #region DesignInstances
        /// <summary>
        /// The list of model instances associated for this database. <see href="DiagML.doc"/>
        /// </summary>
        public List<DesignInstance> DesignInstances { get; private set; } = new List<DesignInstance>();
        #endregion
        #region DesignComments
        /// <summary>
        /// The list of comments from the engineering design, supplied from other use cases but not necessarily used.
        /// </summary>
        public List<DesignComments> DesignComments { get; private set; } = new List<DesignComments>();
        #endregion
        #region DesignAttributes
        /// <summary>
        /// The list of design attributes, supplied from other use cases but not necessarily used.
        /// </summary>

        public List<Project.Design.DesignAttributes> DesignAttributes { get; private set; } = new List<Project.Design.DesignAttributes>();
        #endregion
        #region ColorLabels
        /// <summary>
        /// The list of Color Labels used for color schematic. <see href="DiagML.doc"/>
        /// </summary>
        public ColorLabels ColorLabels { get; set; } = new ColorLabels();
        #endregion
        #region ItemIDs
        /// <summary>
        /// The list of 3rd-party (eXpress) IDs used to identify Items.  These values are from the engineering design. <see href="DiagML.doc"/>
        /// </summary>

        public IDs.SortedIIDList<Item> Items { get; private set; } = new IDs.SortedIIDList<Item>();

        /// <summary>
        /// Two indexes built by SetupSortedItemLists. They share one inner SortedList per
        /// hierarchy, reached either by the hierarchy's Hier_Ext_ID string or by its HierID, and
        /// the inner key is the item's eXpressID. Example: an item with HierID 7, Hier_Ext_ID "H7"
        /// and eXpressID 42 can be reached as [7][42] or ["H7"][42].
        /// </summary>
        public SortedList<string, SortedList<int, Item>> ItemsByHierExtIDAndeXpressID { get; private set; } = new SortedList<string, SortedList<int, Item>>();
        public SortedList<int, SortedList<int, Item>> ItemsByHierIDAndeXpressID { get; private set; } = new SortedList<int, SortedList<int, Item>>();
        #endregion
        #region IoObjects
        /// <summary>
        /// The list of 3rd-party (eXpress) IDs used to identify IO Objects. These values are from the engineering design. <see href="DiagML.doc"/>
        /// </summary>

        public IDs.SortedIIDList<IoObject> IoObjects { get; private set; } = new IDs.SortedIIDList<IoObject>();
        #endregion
        #region AnnoObjects
        /// <summary>
        /// The list of 3rd-party (eXpress) IDs used to identify Annotation Objects. These values are from the engineering design. <see href="DiagML.doc"/>
        /// </summary>

        public IDs.SortedIIDList<AnnoObject> AnnoObjects { get; private set; } = new IDs.SortedIIDList<AnnoObject>();
        #endregion
        #region ObjectIDs
        /// <summary>
        /// The list of 3rd-party (eXpress) IDs used to identify Objects (such as a Symbol) that are part of an Item. <see href="DiagML.doc"/>
        /// </summary>

        public IDs.SortedIIDList<ItemObject> Objects { get; private set; } = new IDs.SortedIIDList<ItemObject>();
        #endregion
        #region FunctionIDs
        /// <summary>
        /// The list of 3rd-party (eXpress) IDs used to identify Functions. These values are from the engineering design. <see href="DiagML.doc"/>
        /// </summary>

        public IDs.SortedIIDList<Function> Functions { get; private set; } = new IDs.SortedIIDList<Function>();
        #endregion
        #region FailureModeIDs
        /// <summary>
        /// The list of 3rd-party (eXpress) IDs used to identify Failure Modes. These values are from the engineering design. <see href="DiagML.doc"/>
        /// </summary>

        public IDs.SortedIIDList<FailureMode> FailureModes { get; private set; } = new IDs.SortedIIDList<FailureMode>();
        #endregion
        #region ObjectStates
        /// <summary>
        /// Filled from ObjectState nodes or the version-107 binary block. Both load paths call
        /// FillItemReferences on it after the items exist.
        /// </summary>
        public ObjectStateCollection ObjectStates { get; private set; } = new ObjectStateCollection();
        #endregion
        #region NetStates
        /// <summary>
        /// Filled from DesignState nodes or the version-107 binary block, and written right after
        /// ObjectStates by Write.
        /// </summary>
        public DesignStateCollection DesignStates { get; private set; } = new Design.DesignStateCollection();
        #endregion
        #region Nets
        /// <summary>
        /// The list of 3rd-party (eXpress) IDs used to identify Nets. These values are from the engineering design. <see href="DiagML.doc"/>
        /// </summary>

        public IDs.SortedIIDList<Net> Nets { get; private set; } = new IDs.SortedIIDList<Net>();
        #endregion
        #region SymbolIDs
        /// <summary>
        /// The list of 3rd-party (eXpress) IDs used to identify Symbols. These values are from the engineering design. <see href="DiagML.doc"/>
        /// </summary>

        public IDs.SortedIIDList<Symbol> Symbols { get; private set; } = new IDs.SortedIIDList<Symbol>();
        #endregion
        #region HierData

        /// <summary>
        /// The hierarchy data of the eXpress project, keyed by its unique identifier. 
        /// </summary>

        public HierDataCollection HierDataCollection { get; set; } = new HierDataCollection();
        #endregion
        #region MaintenanceProcedures
        /// <summary>
        /// The list of maintenance procedures selected for this database. <see href="DiagML.doc"/>
        /// </summary>

        public List<MaintenanceProcedure> MaintenanceProcedures { get; set; } = new List<MaintenanceProcedure>();
        #endregion
        #region TestProcedures
        /// <summary>
        /// The list of test procedures, supplied in the DiagML document. <see href="DiagML.doc"/>
        /// </summary>

        public List<TestProcedure> TestProcedures { get; set; } = new List<TestProcedure>();
        #endregion
        #region Tests
        /// <summary>
        /// The list of tests associated with this diagnostic database. <see href="DiagML.doc"/>
        /// </summary>

        public TestCollection Tests { get; set; } = new TestCollection();
        #endregion
        #region TestInterpretations

        /// <summary>
        /// The list of Test interpretations, supplied in the DiagML document. <see href="DiagML.doc"/>
        /// </summary>

        public List<TestDataInterpretation> TestInterpretations { get; set; } = new List<TestDataInterpretation>();
        #endregion
        #region TestGroups
        /// <summary>
        /// The list of test groups, supplied in the DiagML document. <see href="DiagML.doc"/>
        /// </summary>

        public TestGroupCollection TestGroups { get; set; } = new TestGroupCollection();
        #endregion
        #region Measurements
        /// <summary>
        /// Implementation constraint that is not used currently.
        /// </summary>

        public MeasurementCollection Measurements { get; set; } = new MeasurementCollection();

        #endregion
        #region Stimuli
        /// <summary>
        /// Implementation constraint that is not used currently.
        /// </summary>

        public StimulusCollection Stimuli { get; set; } = new StimulusCollection();
        #endregion
        #region Resources
        /// <summary>
        /// Implementation constraint that is not used currently.
        /// </summary>

        public ResourceCollection Resources { get; set; } = new ResourceCollection();
        #endregion
        #region Conditions

        /// <summary>
        /// Implementation constraint that is not used currently.
        /// </summary>

        public SystemConditionCollection Conditions { get; set; } = new SystemConditionCollection();
        #endregion
        #region TestActions
        /// <summary>
        /// Implementation constraint that is not used currently.
        /// </summary>

        public TestActionCollection TestActions { get; set; } = new TestActionCollection();
        #endregion
        #region DiagnosticStrategies
        /// <summary>
        /// The diagnostic strategies supplied in the DiagML document. <see href="DiagML.doc"/>
        /// </summary>

        public List<DiagnosticStrategy> DiagnosticStrategies { get; set; } = new List<DiagnosticStrategy>();
        #endregion
        #region DiagnosticReasoners
        /// <summary>
        /// The diagnostic reasoners supplied in the DiagML document. This is variable used with the Diagability Enterprise product is not used for this product. <see href="DiagML.doc"/>
        /// </summary>

        public List<string> DiagnosticReasoners { get; set; } = new List<string>();
        #endregion
        #region Attributes
        /// <summary>
        /// Contains information about unique attributes from the design, test and maintenance that are specific to a product. <see href="DiagML.doc"/> and the eXpress attributes.
        /// </summary>

        public ValueTemplateList Attributes { get; set; } = new ValueTemplateList();
        #endregion
        #region _itemAttributes
        /// <summary>
        /// _itemAttributes contains the list reduced from Attributes with those that are for Item (includes objects and hierarchy). <see cref=" Attributes"/>
        /// </summary>

        public List<ValueTemplate> ItemAttributes { get; set; } = new List<ValueTemplate>();
        #endregion
        #region _testAttributes
        /// <summary>
        /// _testAttributes contains the list reduced from Attributes with those that are for Tests. <see cref=" Attributes"/>
        /// </summary>

        public List<ValueTemplate> TestAttributes { get; set; } = new List<ValueTemplate>();
        #endregion
        #region _maintenanceAttributes
        /// <summary>
        /// _maintenanceAttributes contains the list reduced from Attributes with those that are for Maintenancee Procedures. <see cref=" Attributes"/>
        /// </summary>

        public List<ValueTemplate> MaintenanceAttributes { get; set; } = new List<ValueTemplate>();
        #endregion
        #region _functionAttributes
        /// <summary>
        /// _functionAttributes contains the list reduced from Attributes with those that are for Functions. <see cref=" Attributes"/>
        /// </summary>

        public List<ValueTemplate> FunctionAttributes { get; set; } = new List<ValueTemplate>();
        #endregion
        #region _failureModeAttributes
        /// <summary>
        /// _failureModeAttributes contains the list reduced from Attributes with those that are for Failure Modes. <see cref=" Attributes"/>
        /// </summary>

        public List<ValueTemplate> FailureModeAttributes { get; set; } = new List<ValueTemplate>();
        #endregion
        #region Parameters
        /// <summary>
        /// Read and written right after Attributes in both the binary and the embedded formats.
        /// </summary>
        public ValueTemplateList Parameters { get; set; } = new ValueTemplateList();
        #endregion
        #region PortReferences
        /// <summary>
        /// Used to cross reference Ports from the NetList CSV design file.
        /// </summary>
        public PortReferenceCollection PortReferences { get; set; } = new PortReferenceCollection();
        #endregion
        #region Severities
        /// <summary>
        /// Initialize replaces this with the main loader's list when a loader exists, so both then
        /// refer to the same List object. Read and ReadEmbeddedFormat append into whichever list is
        /// current.
        /// </summary>
        public List<EndItemSeverity> Severities { get; set; } = new List<EndItemSeverity>();
        #endregion
        #region StatusObjects
        /// <summary>
        /// Overlay holders that the color methods repaint. Read replaces this with an empty list,
        /// and the color loops skip null entries and entries without an Overlay.
        /// </summary>
        public List<ViewDetails> StatusObjects { get; set; } = new List<ViewDetails>();
        #endregion
        #region Instructions
        public List<AbstractInstructions> Instructions { get; set; } = new List<AbstractInstructions>();
        #endregion
        #region DymanicRepairItems
        /// <summary>
        /// Item IDs treated as repair items when IsDynamicProcedure is true. Filled from
        /// Repair_Item_ID nodes through the main loader's GetItemID, or read as a sorted list from
        /// version-107 files.
        /// </summary>
        public SortedIntList DymanicRepairItems { get; private set; } = new SortedIntList();
        #endregion
        #region Root Path
        /// <summary>
        /// The root directory for the project or any associated files.
        /// </summary>
        public string RootPath { get; set; } = string.Empty;
        #endregion
        #endregion
        #region Public Interface
        #region Constructor
        /// <summary>
        /// Every new project runs Initialize, so a project created while a loader is active shares
        /// that loader's severity list.
        /// </summary>
        public ProjectData()
        {
            Initialize();
        }
        /// <summary>
        /// Called by the constructor. With no main loader the project keeps its own empty
        /// Severities list.
        /// </summary>
        public void Initialize()
        {
            if (ProjectLoader.MainLoader != null)
            {
                Severities = ProjectLoader.MainLoader.Severities;
            }
        }
        #endregion
        #region IEXpressProject IMembers
        /// <summary>
        /// Appends without sorting and hooks the change handler. FindDesignCommentsByID
        /// binary-searches, so ParseDesignData sorts DesignComments once all nodes are read.
        /// </summary>
        public void AddDesignComments(DesignComments comments)
        {
            DesignComments.Add(comments);
            comments.UpdateStateChanged += Object_UpdateStateChanged;
        }


        /// <summary>
        /// Any change in a hooked comment or attribute marks the whole project as needing a save.
        /// The UpdateRequired setter then decides whether to raise UpdateStateChanged.
        /// </summary>
        private void Object_UpdateStateChanged(object sender, EventArgs e)
        {
            UpdateRequired = true;
        }
        #endregion
        #region IDiagKitSerializer Implementation
        #region Clear Scope
        /// <summary>
        /// Resets the per-analysis flags: every item and every object of each item go back in
        /// scope, and every test is marked unused and not a detection test.
        /// </summary>
        public void ClearScope()
        {
            for (int x = Items.Count - 1; x >= 0; x--)
            {
                Items[x].InScope = true;
                for (int y = Items[x].Objects.Count - 1; y >= 0; y--)
                {
                    Items[x].Objects[y].InScope = true;
                }
            }
            foreach (Test test in Tests)
            {
                test.IsUsed = false;
                test.IsDetectionTest = false;
            }
        }
        #endregion
        #region SetCurrentStepViews
        /// <summary>
        /// Always resets to default views first. A null step, a step without Execution, or a
        /// non-test step therefore leaves every symbol on its default view.
        /// </summary>
        public void SetCurrentStepViews(AbstractStep currentStep)
        {
            SetDefaultViews();
            if (currentStep == null || currentStep.Execution == null || currentStep.Execution.ExecutionType != ExecutionType.Test)
            {
                return;
            }
            // The found test may be null. SetViewAppearancesForTest returns early in that case, so
            // only the default views remain.
            Test test = Tests.FindTestByDiagnosticStep(currentStep);
            SetViewAppearancesForTest(test);
        }
        #endregion
        #region SetViewsForTest
        /// <summary>
        /// Unlike SetCurrentStepViews, returns before resetting when the test or its appearance is
        /// missing, so the views shown before the call stay as they were.
        /// </summary>
        public void SetViewsForTest(Test test)
        {
            if (test == null || test.Appearance == null)
            {
                return;
            }
            SetDefaultViews();
            SetViewAppearancesForTest(test);
        }
        /// <summary>
        /// For each object view, an Object_ID of 0 targets the item itself and any other value
        /// targets that object inside the item. Entries without a resolvable symbol appearance are
        /// skipped.
        /// </summary>
        private void SetViewAppearancesForTest(Test test)
        {
            if (test?.Appearance == null)
            {
                return;
            }
            foreach (Object_View objectView in test.Appearance.ObjectViews)
            {
                IItemObject ixOObject;
                ixOObject = FindItemOrObjectByID(objectView.Item_ID, objectView.Object_ID);
                if (ixOObject != null && ixOObject.Appearance != null && ixOObject.Appearance.Symbol != null)
                {
                    ixOObject.Appearance.Symbol.CurrentView = objectView.ShapeView;
                }
            }
        }
        #endregion
        #region SetDefaultViews
        /// <summary>
        /// Delegates to the hierarchy collection, which owns every appearance registered by
        /// FillHierData.
        /// </summary>
        public void SetDefaultViews()
        {
            HierDataCollection.SetDefaultViews();
        }
        #endregion
        #region GetFirstFaultGroup
        /// <summary>
        /// When no repair item resolves, the text separates an item whose ID is also a hierarchy ID
        /// ("Lower Level Components") from any other item ("Unknown"). Otherwise it joins Context
        /// and Name with no separator between them.
        /// </summary>
        public string GetRepairItemString(Item item)
        {
            if (item == null)
            {
                return string.Empty;
            }
            Item repairItem = GetRepairItem(item);
            if (repairItem == null)
            {
                return FindHierDataByID(item.ID) != null ? "Lower Level Components" : "Unknown";
            }
            return repairItem.Context + repairItem.Name;
        }
        #endregion
        #region GetRepairItem
        /// <summary>
        /// In dynamic mode an item listed in DymanicRepairItems is returned as is, an item with no
        /// parent is returned itself, and otherwise the search moves on to the parent. In procedure
        /// mode the first procedure's IsRepairItem decides, and a Parent_Item_ID of 1000 gives
        /// null. With neither mode available the result is null. Example: item 5 is not a repair
        /// item and its parent item 3 is, so the parent lookup yields item 3.
        /// </summary>
        public Item GetRepairItem(Item item)
        {
            if (IsDynamicProcedure)
            {
                if (DymanicRepairItems.Contains(item.ID))
                {
                    return item;
                }
                return item.ParentItemObject == null ? item : GetRepairItem(item.ParentItemObject);
            }
            DiagnosticProcedure proc = FirstProcedure;
            if (proc != null)
            {
                if (proc.IsRepairItem(item.ID))
                {
                    return item;
                }
                return item.Parent_Item_ID == 1000
                    ? null
                    : item.ParentItemObject == null ? item : GetRepairItem(item.ParentItemObject);
            }
            return null;
        }
        /// <summary>
        /// Starts from the item itself or, for an ItemObject, from its parent item, then climbs
        /// parents, stepping from an object to its item, until a repair item is reached. If the
        /// parents run out, tempItem becomes null and null is returned. In procedure mode with no
        /// first procedure the loop does not run, so the starting item is returned.
        /// </summary>
        public Item GetRepairItem(IItemObject item)
        {
            Item tempItem;
            if (item is ItemObject obj)
            {
                tempItem = obj.ParentItem;
            }
            else
            {
                tempItem = (Item)item;
            }
            DiagnosticProcedure proc = FirstProcedure;
            if (!IsDynamicProcedure)
            {
                while (tempItem != null && proc != null && !proc.IsRepairItem(tempItem.ID))
                {
                    tempItem = tempItem.ParentItemObject is ItemObject o ? o.ParentItem : tempItem.ParentItemObject as Item;
                }
            }
            else
            {
                while (tempItem != null && !DymanicRepairItems.Contains(tempItem.ID))
                {
                    tempItem = tempItem.ParentItemObject is ItemObject o ? o.ParentItem : tempItem.ParentItemObject as Item;
                }
            }
            return tempItem;
        }
        #endregion
        #region SetDesignColorsToGray
        /// <summary>
        /// Grays the design and makes status overlays transparent with status Unknown. ClearStatus
        /// does the same to the overlays, while ResetDesignColors uses Default.
        /// </summary>
        internal void SetDesignColorsToGray()
        {
            HierDataCollection.SetDesignColorsToGray();
            foreach (ViewDetails details in StatusObjects)
            {
                if (details == null || details.Overlay == null)
                {
                    continue;
                }
                details.Overlay.Associations.FillColor(SKColors.Transparent, ObjectStatus.Unknown);
            }
        }
        #endregion
        #region ResetDesignColors
        /// <summary>
        /// Restores the design's normal colors. The overlays become transparent with status
        /// Default, and entries without an Overlay are skipped.
        /// </summary>
        internal void ResetDesignColors()
        {
            HierDataCollection.ResetDesignColors();
            foreach (ViewDetails details in StatusObjects)
            {
                if (details == null || details.Overlay == null)
                {
                    continue;
                }
                details.Overlay.Associations.FillColor(SKColors.Transparent, ObjectStatus.Default);
            }
        }
        #endregion
        #region ClearStatus
        /// <summary>
        /// Clears status through the hierarchy collection, and overlays become transparent with
        /// status Unknown, the same as after SetDesignColorsToGray.
        /// </summary>
        internal void ClearStatus()
        {
            HierDataCollection.ClearStatus();
            foreach (ViewDetails details in StatusObjects)
            {
                if (details == null || details.Overlay == null)
                {
                    continue;
                }
                details.Overlay.Associations.FillColor(SKColors.Transparent, ObjectStatus.Unknown);
            }
        }
        #endregion
        #region SetStatusColors
        /// <summary>
        /// Colors items by diagnostic outcome. Each status set is painted only if its color label
        /// is missing or not set to Never. SetHierStatusColor lowers an appearance's status only,
        /// so the order of these calls and the ObjectStatus order decide which status an item in
        /// several sets keeps. Suspected functions, failure modes and aspects come next, and the
        /// selected test's locations and stimuli last.
        /// </summary>
        internal void SetStatusColors(ItemStatuses itemStatuses, SuspectedFailures suspectedFailures, Test selectedTest, bool fullyIsolated, bool primariesAsSecondaries = false)
        {
            if (itemStatuses != null)
            {
                // When anything is suspected or isolated, all status sets are painted. Otherwise
                // only the partially and fully proven-good sets are shown.
                if (itemStatuses.PrimarySuspect.Count > 0 || itemStatuses.Isolated.Count > 0 || itemStatuses.IsolatedWithin.Count > 0)
                {
                    ColorLabel colorLabel = ColorLabels.Diagnostic_Labels.Find(cl => cl.Label == "Proven Good (Partially)");
                    if (colorLabel == null || colorLabel.StatusVisibility != ColorLabelStatusVisibility.Never)
                    {
                        SetHierStatusColor(itemStatuses.PartiallyGood, ObjectStatus.PartiallyGood, DefaultColors.PartiallyGood);
                    }

                    ColorLabel label = ColorLabels.Diagnostic_Labels.Find(cl => cl.Label == "Proven Good (Fully)");
                    if (label == null || label.StatusVisibility != ColorLabelStatusVisibility.Never)
                    {
                        SetHierStatusColor(itemStatuses.Good, ObjectStatus.Good, DefaultColors.Good);
                    }

                    // When fullyIsolated is true, primary suspects are painted as Isolated before
                    // the suspect pass below. Whether that pass can still change them depends on
                    // how PrimarySuspect ranks against Isolated.
                    if (fullyIsolated)
                    {
                        ColorLabel isolatedLabel2 = ColorLabels.Diagnostic_Labels.Find(cl => cl.Label == "Isolated Failure");
                        if (isolatedLabel2 == null || isolatedLabel2.StatusVisibility != ColorLabelStatusVisibility.Never)
                        {
                            SetHierStatusColor(itemStatuses.PrimarySuspect, ObjectStatus.Isolated, DefaultColors.Isolated);
                        }
                    }

                    // Chooses whether primary suspects are shown with the secondary-suspect status
                    // and color or with their own. Both branches check the same "Primary Suspect"
                    // label.
                    if (primariesAsSecondaries)
                    {
                        ColorLabel suspectLabel = ColorLabels.Diagnostic_Labels.Find(cl => cl.Label == "Primary Suspect");
                        if (suspectLabel == null || suspectLabel.StatusVisibility != ColorLabelStatusVisibility.Never)
                        {
                            SetHierStatusColor(itemStatuses.PrimarySuspect, ObjectStatus.SecondarySuspect, DefaultColors.SecondarySuspect);
                        }
                    }
                    else
                    {
                        ColorLabel suspectLabel = ColorLabels.Diagnostic_Labels.Find(cl => cl.Label == "Primary Suspect");
                        if (suspectLabel == null || suspectLabel.StatusVisibility != ColorLabelStatusVisibility.Never)
                        {
                            SetHierStatusColor(itemStatuses.PrimarySuspect, ObjectStatus.PrimarySuspect, DefaultColors.PrimarySuspect);
                        }
                    }

                    ColorLabel isolatedLabel = ColorLabels.Diagnostic_Labels.Find(cl => cl.Label == "Isolated Failure");
                    if (isolatedLabel == null || isolatedLabel.StatusVisibility != ColorLabelStatusVisibility.Never)
                    {
                        SetHierStatusColor(itemStatuses.Isolated, ObjectStatus.Isolated, DefaultColors.Isolated);
                    }

                    ColorLabel isolatedWithinLabel = ColorLabels.Diagnostic_Labels.Find(cl => cl.Label == "Failure Isolated Within");
                    if (isolatedWithinLabel == null || isolatedWithinLabel.StatusVisibility != ColorLabelStatusVisibility.Never)
                    {
                        SetHierStatusColor(itemStatuses.IsolatedWithin, ObjectStatus.IsolatedWithin, DefaultColors.IsolatedWithin);
                    }
                }
                else
                {
                    ColorLabel colorLabel = ColorLabels.Diagnostic_Labels.Find(cl => cl.Label == "Proven Good (Partially)");
                    if (colorLabel == null || colorLabel.StatusVisibility != ColorLabelStatusVisibility.Never)
                    {
                        SetHierStatusColor(itemStatuses.PartiallyGood, ObjectStatus.PartiallyGood, DefaultColors.PartiallyGood);
                    }

                    ColorLabel goodLabel = ColorLabels.Diagnostic_Labels.Find(cl => cl.Label == "Proven Good (Fully)");
                    if (goodLabel == null || goodLabel.StatusVisibility != ColorLabelStatusVisibility.Never)
                    {
                        SetHierStatusColor(itemStatuses.Good, ObjectStatus.Good, DefaultColors.Good);
                    }
                }
            }
            // The first repair item's Isolated flag decides. With no repair items, any entry in
            // itemStatuses.Isolated makes the status Isolated. Example: zero repair items and two
            // isolated items give the Isolated status and color.
            if (suspectedFailures != null)
            {
                SuspectedFailures failures = suspectedFailures;
                bool isolatedStatus = false;
                if (failures.RepairItems.Count > 0)
                {
                    isolatedStatus = failures.RepairItems[0].Isolated;
                }
                else if (!isolatedStatus)
                {
                    if (itemStatuses != null)
                    {
                        isolatedStatus |= itemStatuses.Isolated.Count > 0;
                    }
                }
                ObjectStatus status = isolatedStatus ? ObjectStatus.Isolated : ObjectStatus.PrimarySuspect;
                SKColor statusColor = isolatedStatus ? DefaultColors.Isolated : DefaultColors.PrimarySuspect;
                if (itemStatuses != null)
                {
                    // Suspected aspects receive the status and color unconditionally, with none of
                    // the rank checks the hierarchy painting uses.
                    foreach (ItemAspect aspect in itemStatuses.SuspectedAspects)
                    {
                        foreach (Overlays.Association association in aspect.Associations)
                        {
                            association.ObjectStatus = status;
                            association.FillColor = statusColor;
                        }
                    }
                }
                SetFunctionStatusColor(failures.SuspectedFunctions, status, statusColor);
                SetFailureModeStatusColor(failures.SuspectedFailureModes, status, statusColor);
            }
            // Runs even when both status arguments are null. A null test returns at once inside
            // the method.
            SetTestLocationsAndStimuli(selectedTest);
        }

        /// <summary>
        /// Ranking rule: an appearance takes the new status only when its current ObjectStatus is
        /// greater, so the lower enum value wins. Items with more than one object paint each
        /// object's appearance instead of the item's. Associations on the item and its aspects are
        /// overwritten regardless of rank when the new status is Unknown, Default, Stimuli or
        /// TestLocation.
        /// </summary>
        private void SetHierStatusColor(SortedIntList statusList, ObjectStatus status, SKColor statusColor)
        {
            for (int i = statusList.Count - 1; i >= 0; i--)
            {
                Item item = Items.Find(statusList[i]);
                if (item != null)
                {
                    if (item.Objects.Count > 1)
                    {
                        for (int y = item.Objects.Count - 1; y >= 0; y--)
                        {
                            ObjectAppearance statusObject = item.Objects[y].Appearance;
                            if (statusObject != null && statusObject.ObjectStatus > status)
                            {
                                statusObject.ForegroundColor = statusColor;
                                statusObject.ObjectStatus = status;
                            }
                        }
                    }
                    else
                    {
                        ObjectAppearance statusObject = item.Appearance;
                        if (statusObject != null && statusObject.ObjectStatus > status)
                        {
                            statusObject.ForegroundColor = statusColor;
                            statusObject.ObjectStatus = status;
                        }
                    }
                    foreach (Project.Overlays.Association association in item.Associations)
                    {
                        if (status == ObjectStatus.Unknown || status == ObjectStatus.Default || status == ObjectStatus.Stimuli || status == ObjectStatus.TestLocation)
                        {
                            association.FillColor = statusColor;
                            association.ObjectStatus = status;
                        }
                        else if (association.ObjectStatus > status)
                        {
                            association.FillColor = statusColor;
                            association.ObjectStatus = status;
                        }
                    }
                    foreach (Project.Design.ItemAspect aspect in item.Aspects)
                    {
                        foreach (Project.Overlays.Association association in aspect.Associations)
                        {
                            if (status == ObjectStatus.Unknown || status == ObjectStatus.Default || status == ObjectStatus.Stimuli || status == ObjectStatus.TestLocation)
                            {
                                association.FillColor = statusColor;
                                association.ObjectStatus = status;
                            }
                            else if (association.ObjectStatus > status)
                            {
                                association.FillColor = statusColor;
                                association.ObjectStatus = status;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Paints one suspect's design object. Appearances are overwritten without a rank check,
        /// and an Item also paints every one of its objects. Here the rank rule looks at each
        /// association's current status: Unknown, Default, Stimuli or TestLocation are always
        /// replaced, and any other status only when it ranks above the new one.
        /// </summary>
        internal static void SetStatusColor(Design.Suspects.SuspectItem sitem, SKColor StatusColor, ObjectStatus status)
        {
            if (sitem == null)
            {
                return;
            }
            IItemObject designObject = sitem.IItemObject;
            if (designObject?.Appearance != null)
            {
                designObject.Appearance.ForegroundColor = StatusColor;
            }
            if (designObject is Item item)
            {
                if (item.Appearance != null)
                {
                    item.Appearance.ForegroundColor = StatusColor;
                    item.Appearance.ObjectStatus = status;
                }
                foreach (ItemObject nextObject in item.Objects)
                {
                    if (nextObject.Appearance != null)
                    {
                        nextObject.Appearance.ForegroundColor = StatusColor;
                        nextObject.Appearance.ObjectStatus = status;
                    }
                }
            }
            else if (designObject is ItemObject obj && obj.Appearance != null)
            {
                obj.Appearance.ForegroundColor = StatusColor;
                obj.Appearance.ObjectStatus = status;
            }
            if (designObject != null)
            {
                if (designObject.Associations.Count > 0)
                {
                    foreach (Overlays.Association association in designObject.Associations)
                    {
                        ObjectStatus associationStatus = association.ObjectStatus;
                        if (associationStatus == ObjectStatus.Unknown || associationStatus == ObjectStatus.Default || associationStatus == ObjectStatus.Stimuli || associationStatus == ObjectStatus.TestLocation)
                        {
                            association.FillColor = StatusColor;
                            association.ObjectStatus = status;
                        }
                        else if (associationStatus > status)
                        {
                            association.FillColor = StatusColor;
                            association.ObjectStatus = status;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Like SetHierStatusColor, but appearances are overwritten with no rank check and item
        /// aspects are not touched. Only the item's own associations follow the rank rule.
        /// </summary>
        private void SetStatusColor(List<int> statusList, ObjectStatus status, SKColor statusColor)
        {
            for (int i = statusList.Count - 1; i >= 0; i--)
            {
                Item item = Items.Find(statusList[i]);
                if (item != null)
                {
                    if (item.Objects.Count > 1)
                    {
                        for (int y = item.Objects.Count - 1; y >= 0; y--)
                        {
                            ObjectAppearance statusObject;
                            statusObject = item.Objects[y].Appearance;
                            if (statusObject != null)
                            {
                                statusObject.ForegroundColor = statusColor;
                                statusObject.ObjectStatus = status;
                            }
                        }
                    }
                    else
                    {
                        ObjectAppearance statusObject;
                        statusObject = item.Appearance;
                        if (statusObject != null)
                        {
                            statusObject.ForegroundColor = statusColor;
                            statusObject.ObjectStatus = status;
                        }
                    }
                    foreach (Overlays.Association association in item.Associations)
                    {
                        if (status == ObjectStatus.Unknown || status == ObjectStatus.Default || status == ObjectStatus.Stimuli || status == ObjectStatus.TestLocation)
                        {
                            association.FillColor = statusColor;
                            association.ObjectStatus = status;
                        }
                        else if (association.ObjectStatus > status)
                        {
                            association.FillColor = statusColor;
                            association.ObjectStatus = status;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Looks up each root failure's SuspectID among Functions and paints the associations of
        /// that function's aspects under the rank rule. IDs with no matching function are skipped.
        /// </summary>
        private void SetFunctionStatusColor(RootFailureCollection statusList, ObjectStatus status, SKColor statusColor)
        {
            for (int i = statusList.Count - 1; i >= 0; i--)
            {
                Function nextFunction = Functions.Find(statusList[i].SuspectID);
                if (nextFunction != null)
                {
                    foreach (Project.Design.ItemAspect aspect in nextFunction.Aspects)
                    {
                        foreach (Project.Overlays.Association association in aspect.Associations)
                        {
                            if (status == ObjectStatus.Unknown || status == ObjectStatus.Default || status == ObjectStatus.Stimuli || status == ObjectStatus.TestLocation)
                            {
                                association.FillColor = statusColor;
                                association.ObjectStatus = status;
                            }
                            else if (association.ObjectStatus > status)
                            {
                                association.FillColor = statusColor;
                                association.ObjectStatus = status;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Same as SetFunctionStatusColor, but the SuspectIDs are looked up among FailureModes and
        /// their aspects are painted.
        /// </summary>
        private void SetFailureModeStatusColor(RootFailureCollection statusList, ObjectStatus status, SKColor statusColor)
        {
            for (int i = statusList.Count - 1; i >= 0; i--)
            {
                FailureMode failure = FailureModes.Find(statusList[i].SuspectID);
                if (failure != null)
                {
                    foreach (Project.Design.ItemAspect aspect in failure.Aspects)
                    {
                        foreach (Project.Overlays.Association association in aspect.Associations)
                        {
                            if (status == ObjectStatus.Unknown || status == ObjectStatus.Default || status == ObjectStatus.Stimuli || status == ObjectStatus.TestLocation)
                            {
                                association.FillColor = statusColor;
                                association.ObjectStatus = status;
                            }
                            else if (association.ObjectStatus > status)
                            {
                                association.FillColor = statusColor;
                                association.ObjectStatus = status;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Collects into coverageIDs every item and object reached from the coverage's failure
        /// modes and functions, including their ancestors and linked functions, then paints each
        /// collected ID. Only colors change, never statuses, and no rank check applies, so of two
        /// calls the later one wins for an item reached by both.
        /// </summary>
        private void SetCoverageItemColors(Coverage coverage, SKColor coverageColor)
        {
            if (coverage == null)
            {
                return;
            }

            coverageIDs.Clear();

            int x;
            IItemObject designObject;
            Item mappedItem;
            x = coverage.TestFailureMode_IDs.Count;
            // The loop visits indices Count-1 down to 0. Failure modes without a ParentItemObject
            // add nothing.
            while (--x >= 0)
            {
                FailureMode failureMode = FailureModes.Find(coverage.TestFailureMode_IDs[x]);
                designObject = failureMode?.ParentItemObject;
                if (designObject != null)
                {
                    AddItemToCoverageIDs(designObject);
                }
            }
            x = coverage.TestFunction_IDs.Count;
            while (--x >= 0)
            {
                Function function = Functions.Find(coverage.TestFunction_IDs[x]);
                if (function != null)
                {
                    AddFunctionIDs(function);
                }
            }

            x = coverageIDs.Count;
            while (--x >= 0)
            {
                // An item found without an appearance falls through to the object lookup with the
                // same ID. An ID matching neither is skipped.
                mappedItem = Items.Find(coverageIDs[x]);
                if (mappedItem != null && mappedItem.Appearance != null)
                {
                    mappedItem.Appearance.ForegroundColor = coverageColor;
                    foreach (Project.Overlays.Association association in mappedItem.Associations)
                    {
                        association.FillColor = coverageColor;
                    }
                }
                else
                {
                    ItemObject mappedObject = Objects.Find(coverageIDs[x]);
                    if (mappedObject != null && mappedObject.Appearance != null)
                    {
                        mappedObject.Appearance.ForegroundColor = coverageColor;
                        foreach (Project.Overlays.Association association in mappedObject.Associations)
                        {
                            association.FillColor = coverageColor;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Adds the object's ID, then follows its parent object when Parent_Object_ID is not 0 and
        /// its parent item when Parent_Item_ID is not 1000, so every ancestor is included. Example:
        /// object 12 in item 5, whose parent is item 2, whose parent ID is 1000, adds 12, 5 and 2.
        /// </summary>
        private void AddItemToCoverageIDs(IItemObject designObject)
        {
            if (designObject != null)
            {
                coverageIDs.Add(designObject.ID);
                if (designObject.Parent_Object_ID != 0)
                {
                    ItemObject parentObject = Objects.Find(designObject.Parent_Object_ID);
                    if (parentObject != null)
                    {
                        AddItemToCoverageIDs(parentObject);
                    }
                }
                if (designObject.Parent_Item_ID != 1000)
                {
                    Item parentItem = Items.Find(designObject.Parent_Item_ID);
                    if (parentItem != null)
                    {
                        AddItemToCoverageIDs(parentItem);
                    }
                }
            }
        }

        /// <summary>
        /// Starts a full walk in both directions. Passing 0 as ignoreFunction means no neighbor is
        /// skipped on the first step.
        /// </summary>
        private void AddFunctionIDs(Function function)
        {
            AddFunctionIDs(function, 0, true, true);
        }

        /// <summary>
        /// Marks the function's owner, then walks the function graph. Upward it follows Parent_IDs
        /// and continues only upward; downward it follows every function that lists this one as a
        /// parent and continues only downward. The direction flags keep the walk from turning back,
        /// and ignoreFunction skips the function just left. Example: function 4 with parent 2 and
        /// child 9 marks the owners of 4, of 2 and its ancestors, and of 9 and its descendants.
        /// </summary>
        private void AddFunctionIDs(Function function, int ignoreFunction, bool seekParents, bool seekChildren)
        {
            IItemObject designObject = function.ParentItemObject;
            // A function with no ParentItemObject ends the walk here, so its parents and children
            // are not visited through it.
            if (designObject != null)
            {
                AddItemToCoverageIDs(designObject);
                SortedIntList funcPrntIDs = function.Parent_IDs;
                if (seekParents)
                {
                    for (int x = funcPrntIDs.Count - 1; x >= 0; x--)
                    {
                        if (funcPrntIDs[x] != ignoreFunction)
                        {
                            Function prntFunction = Functions.Find(funcPrntIDs[x]);
                            if (prntFunction != null)
                            {
                                AddFunctionIDs(prntFunction, function.ID, true, false);
                            }
                        }
                    }
                }
                if (seekChildren)
                {
                    int functionID = function.ID;
                    // Finding children scans every function, so each downward step costs a full
                    // pass over Functions.
                    int x = Functions.Count;
                    while (--x >= 0)
                    {
                        if (Functions[x].Parent_IDs.Contains(functionID))
                        {
                            AddFunctionIDs(Functions[x], functionID, false, true);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Starts from gray, then marks the related nets, the test's locations and stimuli, the
        /// interference (fail coverage) and the covered items (pass coverage). Pass coverage is
        /// painted last, so an item in both coverages ends with the Covered color. A null test, or
        /// one without an appearance, leaves everything gray.
        /// </summary>
        internal void SetTestColors(Test test)
        {
            SetDesignColorsToGray();
            if (test == null)
            {
                return;
            }
            if (test.Appearance == null)
            {
                return;
            }
            ColorLabel netLabel = ColorLabels.TestCoverage_Labels.Find(cl => cl.Label == "Related Net");
            if (netLabel == null || netLabel.StatusVisibility != ColorLabelStatusVisibility.Never)
            {
                Net net;
                // Related net IDs that match no net are skipped. Found nets switch view type
                // instead of color.
                SortedIntList relNetIDs = test.Appearance.RelatedNets;
                for (int x = relNetIDs.Count - 1; x >= 0; x--)
                {
                    net = Nets.Find(relNetIDs[x]);
                    if (net != null)
                    {
                        net.Appearance.ViewType = NetViewType.InCoverage;
                    }
                }
            }
            SetTestLocationsAndStimuli(test);
            ColorLabel interferenceLabel = ColorLabels.TestCoverage_Labels.Find(cl => cl.Label == "Test Interference");
            if (interferenceLabel == null || interferenceLabel.StatusVisibility != ColorLabelStatusVisibility.Never)
            {
                SetCoverageItemColors(test.FailCoverage, DefaultColors.Interference);
            }

            ColorLabel label = ColorLabels.TestCoverage_Labels.Find(cl => cl.Label == "Test Coverage");
            if (label == null || label.StatusVisibility != ColorLabelStatusVisibility.Never)
            {
                SetCoverageItemColors(test.PassCoverage, DefaultColors.Covered);
            }
        }

        /// <summary>
        /// Paints each location by type: IoObject, Item and ItemObject appearances get the Location
        /// color and the TestLocation status, and nets switch to the Location view type. Stimuli
        /// are IoObject IDs painted with the Stimuli color but, through SetLocationColor, also with
        /// the TestLocation status. Location types not listed in the switch are ignored.
        /// </summary>
        private void SetTestLocationsAndStimuli(Test selectedTest)
        {
            if (selectedTest == null)
            {
                return;
            }
            ColorLabel locationLabel = ColorLabels.Diagnostic_Labels.Find(cl => cl.Label == "Test Location");
            if (locationLabel == null || locationLabel.StatusVisibility != ColorLabelStatusVisibility.Never)
            {
                List<Tests.Location> locations = selectedTest.Locations;
                if (locations != null)
                {
                    Tests.Location location;
                    for (int x = locations.Count - 1; x >= 0; x--)
                    {
                        location = locations[x];
                        switch (location.LocationType)
                        {
                            case LocationType.IoObject:
                                IoObject displayIO;
                                displayIO = IoObjects.Find(location.ID);
                                if (displayIO != null)
                                {
                                    SetLocationColor(displayIO, DefaultColors.Location);
                                }
                                break;
                            case LocationType.Item:
                                Item displayItem;
                                displayItem = Items.Find(location.ID);
                                if (displayItem != null)
                                {
                                    SetLocationColor(displayItem, DefaultColors.Location);
                                }
                                break;
                            case LocationType.ItemObject:
                                ItemObject displayEObject;
                                displayEObject = Objects.Find(location.ID);
                                if (displayEObject != null)
                                {
                                    SetLocationColor(displayEObject, DefaultColors.Location);
                                }
                                break;
                            case LocationType.Net:
                                Net displayNet;
                                displayNet = Nets.Find(location.ID);
                                if (displayNet != null && displayNet.Appearance != null)
                                {
                                    displayNet.Appearance.ViewType = NetViewType.Location;
                                }
                                break;
                        }
                    }
                }
            }
            ColorLabel label = ColorLabels.Diagnostic_Labels.Find(cl => cl.Label == "Test Stimuli");
            if (label == null || label.StatusVisibility != ColorLabelStatusVisibility.Never)
            {
                if (selectedTest.Appearance != null && selectedTest.Appearance.Stimuli != null)
                {
                    SortedIntList stimuli = selectedTest.Appearance.Stimuli;
                    for (int x = stimuli.Count - 1; x >= 0; x--)
                    {
                        IoObject displayStimuli;
                        displayStimuli = IoObjects.Find(stimuli[x]);
                        if (displayStimuli != null)
                        {
                            SetLocationColor(displayStimuli, DefaultColors.Stimuli);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Always sets the TestLocation status whatever color is given, so stimuli share the status
        /// of locations. A missing object or appearance is ignored.
        /// </summary>
        private static void SetLocationColor(FunctionalObject fobject, SKColor LocationColor)
        {
            if (fobject == null || fobject.Appearance == null)
            {
                return;
            }
            fobject.Appearance.ForegroundColor = LocationColor;
            fobject.Appearance.ObjectStatus = ObjectStatus.TestLocation;
        }
        #endregion
        #region FindDesignInstanceByID
        /// <summary>
        /// Linear scan with exact, case-sensitive string equality, and the first match wins.
        /// AddToHierDataList uses it to fill Model_Ext_ID.
        /// </summary>
        public DesignInstance FindInstanceByID(string instanceID)
        {
            foreach (DesignInstance instance in DesignInstances)
            {
                if (instance.Instance_ID.Equals(instanceID))
                {
                    return instance;
                }
            }
            return null;
        }
        #endregion
        #region FindDesignCommentsByID
        /// <summary>
        /// A binary search is used.
        /// </summary>

        public DesignComments FindDesignCommentsByID(int ID)
        {
            // Lower-bound search: the loop stops at the first comment whose ID is not below the
            // target, and the final check confirms an exact match. Example: IDs [3, 8, 10] and
            // target 8 give mid 1 (8 is not below 8, so high becomes 1), then mid 0 (3 is below 8,
            // so low becomes 1), which returns the comment with ID 8. The list must be sorted by
            // ID; ParseDesignData sorts it, and Read keeps the stored order.
            int low = 0;
            int count = DesignComments.Count;
            int high = count;
            int comparedToIndex;
            while (low < high)
            {
                comparedToIndex = low + (high - low) / 2;
                if (DesignComments[comparedToIndex].ID < ID)
                {
                    low = comparedToIndex + 1;
                }
                else
                {
                    high = comparedToIndex;
                }
            }
            return low < count && DesignComments[low].ID == ID ? DesignComments[low] : null;
        }
        #endregion
        #region FindDesignAttributesByID
        /// <summary>
        /// A binary search is used.
        /// </summary>

        public Project.Design.DesignAttributes FindDesignAttributesByID(int ID)
        {
            // Same lower-bound search over DesignAttributes. ParseDesignData sorts the list by ID,
            // and binary reads keep the stored order.
            int lower = 0;
            int count = DesignAttributes.Count;
            int high = count;
            int half;
            while (lower < high)
            {
                half = lower + (high - lower) / 2;
                if (DesignAttributes[half].ID < ID)
                {
                    lower = half + 1;
                }
                else
                {
                    high = half;
                }
            }
            if (lower < count && DesignAttributes[lower].ID == ID)
            {
                return DesignAttributes[lower];
            }
            return null;
        }
        #endregion
        #region FindItemByObjectID
        /// <summary>
        /// A binary search is used.
        /// </summary>

        public Item FindItemByObjectID(int ID)
        {
            // Lower-bound search over Objects by object ID. It returns the object's ParentItem,
            // which SetupSortedItemLists assigns, rather than the object itself.
            int mid;
            int count = Objects.Count;
            int low = 0; int high = count;
            while (low < high)
            {
                mid = low + (high - low) / 2;
                if (Objects[mid].ID < ID)
                {
                    low = mid + 1;
                }
                else
                {
                    high = mid;
                }
            }
            return low < count && Objects[low].ID == ID ? Objects[low].ParentItem : null;
        }
        #endregion
        #region FindDesignObjectByID
        /// <summary>
        /// Tries items, then objects, then IO objects, then annotations, so when an ID exists in
        /// several lists the earlier list wins.
        /// </summary>
        public Design.DesignObject FindDesignObjectByID(int ID)
        {
            Design.DesignObject designObject = Items.Find(ID);
            designObject ??= Objects.Find(ID);
            designObject ??= IoObjects.Find(ID);
            designObject ??= AnnoObjects.Find(ID);
            return designObject;
        }
        #endregion
        #region FindItemOrObjectByID
        public IItemObject FindItemOrObjectByID(int Item_ID, int Object_ID)
        {
            // An Object_ID of 0 means the item itself. Any other value is looked up only within
            // that item's objects, so the result is that object and not the item.
            IItemObject designObject = Items.Find(Item_ID);
            if (designObject != null && Object_ID != 0)
            {
                designObject = ((Item)designObject).Objects.Find(Object_ID);
            }
            return designObject;
        }
        public IItemObject FindItemOrObjectByID(int id)
        {
            // Item IDs are tried before object IDs, so an ID present in both resolves to the item.
            IItemObject designObject = Items.Find(id);
            designObject ??= Objects.Find(id);
            return designObject;
        }
        #endregion
        #region FindItemOrObjectByItemReference
        /// <summary>
        /// Builds the item indexes on first use when they are empty, then finds the item by
        /// Hier_Ext_ItemID and eXpress_ID. A nonzero eXpress_Object_ID selects the object in that
        /// item with the same eXpressID by a linear scan. A miss at any step returns null.
        /// </summary>
        public IItemObject FindItemOrObjectByItemReference(ItemReference reference)
        {
            if (ItemsByHierExtIDAndeXpressID.Count == 0)
            {
                SetupSortedItemLists();
            }

            if (ItemsByHierExtIDAndeXpressID.TryGetValue(reference.Hier_Ext_ItemID, out SortedList<int, Item> e) && e.TryGetValue(reference.eXpress_ID, out Item item))
            {
                if (reference.eXpress_Object_ID == 0)
                {
                    return item;
                }
                ItemObjectCollection itemObjects = item.Objects;
                for (int i = itemObjects.Count, x = 0; x < i; x++)
                {
                    if (itemObjects[x].eXpressID == reference.eXpress_Object_ID)
                    {
                        return itemObjects[x];
                    }
                }
            }
            return null;
        }
        #endregion
        #region FindItemOrObjectByRelativeReference
        /// <summary>
        /// Same lookup, keyed by a numeric hierarchy ID instead of the reference's Hier_Ext_ItemID.
        /// On success it writes the item's Hier_Ext_ID, or the object's parent item's, back into
        /// the reference, so a later FindItemOrObjectByItemReference with it resolves directly.
        /// Unlike that method, it does not build empty indexes.
        /// </summary>
        public IItemObject FindItemOrObjectByRelativeReference(ItemReference reference, int HierID)
        {
            if (ItemsByHierIDAndeXpressID.TryGetValue(HierID, out SortedList<int, Item> e))
            {
                if (e.TryGetValue(reference.eXpress_ID, out Item itemByHier))
                {
                    if (reference.eXpress_Object_ID == 0)
                    {
                        reference.Hier_Ext_ItemID = itemByHier.Hier_Ext_ID;
                        return itemByHier;
                    }
                    ItemObjectCollection itemObjects = itemByHier.Objects;
                    for (int i = itemObjects.Count, x = 0; x < i; x++)
                    {
                        ItemObject itemObject = itemObjects[x];
                        if (itemObject.eXpressID == reference.eXpress_Object_ID)
                        {
                            reference.Hier_Ext_ItemID = itemObject.ParentItem?.Hier_Ext_ID ?? string.Empty;
                            return itemObject;
                        }
                    }
                }
            }
            return null;
        }
        #endregion
        #region FindItemOrObjectByObjectReference
        /// <summary>
        /// Same matching as FindItemOrObjectByItemReference, for an ObjectReference. It does not
        /// build the indexes, so it returns null until they have been set up.
        /// </summary>
        public IItemObject FindItemOrObjectByObjectReference(Project.References.ObjectReference reference)
        {
            if (ItemsByHierExtIDAndeXpressID.TryGetValue(reference.Hier_Ext_ItemID, out SortedList<int, Item> e) && e.TryGetValue(reference.eXpress_ID, out Item item))
            {
                if (reference.eXpress_Object_ID == 0)
                {
                    return item;
                }
                ItemObjectCollection itemObjects = item.Objects;
                for (int i = itemObjects.Count, x = 0; x < i; x++)
                {
                    if (itemObjects[x].eXpressID == reference.eXpress_Object_ID)
                    {
                        return itemObjects[x];
                    }
                }
            }
            return null;
        }
        #endregion
        #region FindItemOrObjectByDesignReference
        /// <summary>
        /// Same matching for a DesignReference, and it also relies on indexes that have already
        /// been built.
        /// </summary>
        public IItemObject FindItemOrObjectByDesignReference(Project.References.DesignReference reference)
        {
            if (ItemsByHierExtIDAndeXpressID.TryGetValue(reference.Hier_Ext_ItemID, out SortedList<int, Item> e) && e.TryGetValue(reference.eXpress_ID, out Item item))
            {
                if (reference.eXpress_Object_ID == 0)
                {
                    return item;
                }
                ItemObjectCollection itemObjects = item.Objects;
                for (int i = itemObjects.Count, x = 0; x < i; x++)
                {
                    if (itemObjects[x].eXpressID == reference.eXpress_Object_ID)
                    {
                        return itemObjects[x];
                    }
                }
            }
            return null;
        }
        #endregion
        #region FindFunctionsByFunctionIDs
        /// <summary>
        /// Keeps only IDs that match a function, so the result can be shorter than the input.
        /// </summary>
        public IDs.SortedIIDList<Function> FindFunctionsByFunctionIDs(SortedIntList IDs)
        {
            IDs.SortedIIDList<Function> list = new IDs.SortedIIDList<Function>();
            for (int i = IDs.Count, x = 0; x < i; x++)
            {
                Function function = Functions.Find(IDs[x]);
                if (function != null)
                {
                    list.Add(function);
                }
            }
            return list;
        }
        #endregion
        #region FindFunctionsByItemID
        /// <summary>
        /// An unknown item ID gives a new empty list. Otherwise the result is the item's Functions
        /// list, which UpdateFailureReferences and FillParentItemObjects fill.
        /// </summary>
        public IDs.SortedIIDList<Function> FindFunctionsByItemID(int ID)
        {
            Item item = Items.Find(ID);
            return item == null ? new IDs.SortedIIDList<Function>() : item.Functions;
        }
        #endregion
        #region FindFunctionsByItemIDs
        /// <summary>
        /// Concatenates each item's functions in the order the item IDs are given. Unknown IDs add
        /// nothing.
        /// </summary>
        public IDs.SortedIIDList<Function> FindFunctionsByItemIDs(List<int> IDs)
        {
            IDs.SortedIIDList<Function> list = new IDs.SortedIIDList<Function>();
            for (int x = 0; x < IDs.Count; x++)
            {
                list.AddRange(FindFunctionsByItemID(IDs[x]));
            }
            return list;
        }
        #endregion
        #region FindFunctionsByFailureModeID
        /// <summary>
        /// Linear scan of every function's FailureMode_IDs. The break stops at the first match, so
        /// each function is added at most once.
        /// </summary>
        public IDs.SortedIIDList<Function> FindFunctionsByFailureModeID(int FailureMode_ID)
        {
            IDs.SortedIIDList<Function> list = new IDs.SortedIIDList<Function>();
            for (int i = Functions.Count, x = 0; x < i; x++)
            {
                Function nextFunction = Functions[x];
                int idIndex = nextFunction.FailureMode_IDs.Count;
                while (--idIndex >= 0)
                {
                    if (nextFunction.FailureMode_IDs[idIndex] == FailureMode_ID)
                    {
                        list.Add(nextFunction);
                        break;
                    }
                }
            }
            return list;
        }
        #endregion
        #region FindFunctionIDsByObject
        /// <summary>
        /// An ItemObject returns a clone of its own FunctionIDs, and an Item builds the list from
        /// its Functions. Any other FunctionalObject gives an empty list.
        /// </summary>
        public static SortedIntList FindFunctionIDsByObject(FunctionalObject fobject)
        {
            SortedIntList functionIDs = new SortedIntList();
            if (fobject is ItemObject obj)
            {
                return obj.FunctionIDs.Clone();
            }
            if (fobject is Item item)
            {
                IDs.SortedIIDList<Function> functions = item.Functions;
                for (int i = functions.Count, x = 0; x < i; x++)
                {
                    functionIDs.AddNonSorted(functions[x].ID);
                }
            }
            return functionIDs;
        }
        #endregion
        #region FindFunctionIDsByObjectAppearance
        /// <summary>
        /// Resolves through the appearance's parent object. A parent that is not a FunctionalObject
        /// gives an empty list.
        /// </summary>
        public static SortedIntList FindFunctionIDsByObjectAppearance(ObjectAppearance Appearance)
        {
            if (Appearance.ParentObject != null && Appearance.ParentObject is FunctionalObject fobject)
            {
                return FindFunctionIDsByObject(fobject);
            }
            return new SortedIntList();
        }
        #endregion
        #region FindFailureModesByFailureModeIDs
        /// <summary>
        /// Keeps only the IDs that match a failure mode, in the order found.
        /// </summary>
        public IDs.SortedIIDList<FailureMode> FindFailureModesByFailureModeIDs(SortedIntList IDs)
        {
            IDs.SortedIIDList<FailureMode> list = new IDs.SortedIIDList<FailureMode>();
            for (int i = IDs.Count, x = 0; x < i; x++)
            {
                FailureMode failureMode = FailureModes.Find(IDs[x]);
                if (failureMode != null)
                {
                    list.Add(failureMode);
                }
            }
            return list;
        }
        #endregion
        #region FindFailureModesByItemID
        /// <summary>
        /// An unknown item ID gives a new empty list. Otherwise the result is the item's
        /// FailureModes list.
        /// </summary>
        public IDs.SortedIIDList<FailureMode> FindFailureModesByItemID(int ID)
        {
            Item item = Items.Find(ID);
            return item != null ? item.FailureModes : new IDs.SortedIIDList<FailureMode>();
        }
        #endregion
        #region FindFailureModesByItemIDs
        /// <summary>
        /// Concatenates the failure modes of each listed item. Unknown IDs contribute nothing.
        /// </summary>
        public IDs.SortedIIDList<FailureMode> FindFailureModesByItemIDs(List<int> IDs)
        {
            IDs.SortedIIDList<FailureMode> list = new IDs.SortedIIDList<FailureMode>();
            for (int x = 0; x < IDs.Count; x++)
            {
                list.AddRange(FindFailureModesByItemID(IDs[x]));
            }
            return list;
        }
        #endregion
        #region FindFailureModeIDsByObject
        /// <summary>
        /// Mirrors FindFunctionIDsByObject for failure modes. An ItemObject's list is cloned, and
        /// an Item's IDs are added one by one with Add.
        /// </summary>
        public static SortedIntList FindFailureModeIDsByObject(FunctionalObject fobject)
        {
            SortedIntList functionIDs = new SortedIntList();
            if (fobject is ItemObject obj)
            {
                return obj.FailureModeIDs.Clone();
            }
            if (fobject is Item item)
            {
                IDs.SortedIIDList<FailureMode> failureModes = item.FailureModes;
                for (int i = failureModes.Count, x = 0; x < i; x++)
                {
                    functionIDs.Add(failureModes[x].ID);
                }
            }
            return functionIDs;
        }
        #endregion
        #region FindFailureModeIDsByObjectAppearance
        /// <summary>
        /// Resolves through the appearance's parent. A non-functional parent gives an empty list.
        /// </summary>
        public static SortedIntList FindFailureModeIDsByObjectAppearance(ObjectAppearance Appearance)
        {
            if (Appearance.ParentObject != null && Appearance.ParentObject is FunctionalObject fobject)
            {
                return FindFailureModeIDsByObject(fobject);
            }
            return new SortedIntList();
        }
        #endregion
        #region FindSeverityByValue
        /// <summary>
        /// Exact double equality, scanning from the end, so when values repeat the last matching
        /// severity in the list wins.
        /// </summary>
        public EndItemSeverity FindSeverityByValue(double Value)
        {
            for (int x = Severities.Count - 1; x >= 0; x--)
            {
                if (Severities[x].Value.Equals(Value))
                {
                    return Severities[x];
                }
            }
            return null;
        }
        #endregion
        #region FindHierDataByID
        /// <summary>
        /// Hierarchy IDs and item IDs are looked up in the same collection. GetRepairItemString
        /// relies on this to test whether an item ID is also a hierarchy.
        /// </summary>
        public HierData FindHierDataByID(int ID)
        {
            return HierDataCollection.Find(ID);
        }
        #endregion
        #region FindMaintenanceProcedureByID
        /// <summary>
        /// A binary search is used.
        /// </summary>

        public MaintenanceProcedure FindMaintenanceProcedureByID(int ID)
        {
            // Same lower-bound search by ID. Both load paths sort MaintenanceProcedures, and the
            // fault-group assignment and embedded writers depend on that order.
            int mid;
            int count = MaintenanceProcedures.Count;
            int low = 0; int high = count;
            while (low < high)
            {
                mid = low + (high - low) / 2;
                if (MaintenanceProcedures[mid].ID < ID)
                {
                    low = mid + 1;
                }
                else
                {
                    high = mid;
                }
            }
            return low < count && MaintenanceProcedures[low].ID == ID ? MaintenanceProcedures[low] : null;
        }
        #endregion
        #region FindTestsByObjectFailureItemsInPassCoverage
        /// <summary>
        /// Collects the tests whose pass coverage names any of the object's functions or failure
        /// modes. For an assembly it also recurses through every appearance in the hierarchy entry
        /// whose ID equals the object's ID. One list is shared through the recursion, and
        /// AddToTestListAsRequired adds each test to it.
        /// </summary>
        public List<Test> FindTestsByObjectFailureItemsInPassCoverage(FunctionalObject fobject)
        {
            List<Test> objectTests = new List<Test>();
            return LookupTestsByObjectFailureItemsInPassCoverage(fobject, objectTests);
        }

        private List<Test> LookupTestsByObjectFailureItemsInPassCoverage(FunctionalObject fobject, List<Test> objectTests)
        {
            // Functions are searched first and failure modes second. The shared list decides when
            // a test repeats.
            AddIDsToObjectTests(FindFunctionIDsByObject, FindTestsByPassFunctionCoverage, fobject, objectTests);
            AddIDsToObjectTests(FindFailureModeIDsByObject, FindTestsByPassFailureModeCoverage, fobject, objectTests);
            // If fobject is an assembly...
            if (fobject.IsAssembly)
            {
                // ...Look at children objects.
                List<ObjectAppearance> hierAppearances = FindHierDataByID(fobject.ID)?.Appearances ?? new List<ObjectAppearance>();
                // Appearances whose parent is not an IItemObject, such as IO objects or
                // annotations, are not followed.
                foreach (ObjectAppearance appear in hierAppearances)
                {
                    DesignObject designObject = appear.ParentObject;
                    if (designObject is IItemObject)
                    {
                        FunctionalObject childObject = (FunctionalObject)designObject;
                        LookupTestsByObjectFailureItemsInPassCoverage(childObject, objectTests);
                    }
                }
            }
            return objectTests;
        }

        /// <summary>
        /// These two delegates let AddIDsToObjectTests pair an ID source with a coverage search, so
        /// functions and failure modes share one loop.
        /// </summary>
        private delegate SortedIntList GetIDs(FunctionalObject fobject);
        private delegate List<Test> GetTestByCoverage(int ID);

        /// <summary>
        /// For every ID the object yields, runs the coverage search and merges the tests it finds
        /// into objectTests. IDs are visited from last to first.
        /// </summary>
        private static void AddIDsToObjectTests(GetIDs getIDs, GetTestByCoverage getTests, FunctionalObject fobject, List<Test> objectTests)
        {
            SortedIntList IDs = getIDs(fobject);
            int x = IDs.Count;
            while (--x >= 0)
            {
                List<Test> newTests = getTests(IDs[x]);
                int i = newTests.Count;
                while (--i >= 0)
                {
                    Test.AddToTestListAsRequired(objectTests, newTests[i]);
                }
            }
        }
        #endregion
        #region FindTestsByFunctionCoverage
        public List<Test> FindTestsByFunctionCoverage(int Function_ID, CoverageType type)
        {
            List<Test> coverageTests = new List<Test>();
            return LookupTestsByFunctionCoverage(Function_ID, type, coverageTests);
        }
        /// <summary>
        /// A test counts once one of its coverages of the requested type names the function, and
        /// the break then moves on to the next test. The search then repeats for each parent
        /// function, so tests that cover an ancestor are included. Example: function 9 has parent
        /// 4, and a test whose pass coverage names 4 is returned for 9.
        /// </summary>
        public List<Test> LookupTestsByFunctionCoverage(int Function_ID, CoverageType type, List<Test> coverageTests)
        {
            for (int x = Tests.Count - 1; x >= 0; x--)
            {
                Test test = Tests[x];
                for (int i = test.Coverages.Count - 1; i >= 0; i--)
                {
                    Coverage coverage = test.Coverages[i];
                    if (coverage.CoverageType == type && coverage.TestFunction_IDs.Contains(Function_ID))
                    {
                        Test.AddToTestListAsRequired(coverageTests, test);
                        break;
                    }
                }
            }
            // An unknown function ID has no parents, so the climb stops there.
            SortedIntList parents = Functions.Find(Function_ID)?.Parent_IDs ?? new SortedIntList();

            for (int x = parents.Count - 1; x >= 0; x--)
            {
                LookupTestsByFunctionCoverage(parents[x], type, coverageTests);
            }
            return coverageTests;
        }
        public List<Test> FindTestsByPassFunctionCoverage(int Function_ID)
        {
            return FindTestsByFunctionCoverage(Function_ID, CoverageType.Pass);
        }
        public List<Test> FindTestsByFailFunctionCoverage(int Function_ID)
        {
            return FindTestsByFunctionCoverage(Function_ID, CoverageType.Fail);
        }
        #endregion
        #region FindTestsByFailureModeCoverage
        /// <summary>
        /// Same matching as the function search, but it looks only at the given failure mode and
        /// never climbs to parents.
        /// </summary>
        public List<Test> FindTestsByFailureModeCoverage(int FailureMode_ID, CoverageType type)
        {
            List<Test> coverageTests = new List<Test>();
            Test test;
            Coverage coverage;
            for (int x = Tests.Count - 1; x >= 0; x--)
            {
                test = Tests[x];
                for (int i = test.Coverages.Count - 1; i >= 0; i--)
                {
                    coverage = test.Coverages[i];
                    if (coverage.CoverageType == type && coverage.TestFailureMode_IDs.Contains(FailureMode_ID))
                    {
                        Test.AddToTestListAsRequired(coverageTests, test);
                        break;
                    }
                }
            }
            return coverageTests;
        }
        public List<Test> FindTestsByPassFailureModeCoverage(int FailureMode_ID)
        {
            return FindTestsByFailureModeCoverage(FailureMode_ID, CoverageType.Pass);
        }
        public List<Test> FindTestsByFailFailureModeCoverage(int FailureMode_ID)
        {
            return FindTestsByFailureModeCoverage(FailureMode_ID, CoverageType.Fail);
        }
        #endregion
        #region FindProcedure

        /// <summary>
        /// Finds a diagnostic procedure for a given strategy and procedure ID.
        /// </summary>
        /// <param name="strategyID">The ID of the strategy to search within.</param>
        /// <param name="procedureID">The ID of the procedure to find.</param>
        /// <returns>The found diagnostic procedure, or null if the strategy or procedure isn't found.</returns>
        public DiagnosticProcedure FindProcedure(int strategyID, int procedureID)
        {
            // Find the strategy with the given ID.
            DiagnosticStrategy strategy = this.DiagnosticStrategies.Find((DiagnosticStrategy strategy1) => { return strategy1.ID == strategyID; });

            // If the strategy is not found, return null.
            if (strategy == null)
            {
                return null;
            }

            // Otherwise, attempt to find the procedure within the strategy and return the result.
            return strategy.FindProcedureByID(procedureID);
        }
        #endregion
        #region CreatePlaceholderTest
        /// <summary>
        /// Creates a test and its procedure that share testID as ID, Ext_ID and procedure ID, then
        /// sorts both lists. FindTestProcedureByID and other binary searches need that sorted
        /// order.
        /// </summary>
        public Test CreatePlaceholderTest(int testID, string name)
        {
            Test test = new Test { ID = testID, ParentDesign = this, TestProcedure_ID = testID };
            TestProcedure proc = new TestProcedure { ID = testID, Ext_ID = testID, Name = name };
            test.Procedure = proc;
            Tests.Add(test);
            Tests.Sort();
            TestProcedures.Add(proc);
            TestProcedures.Sort();
            return test;
        }
        #endregion
        #region FindTestProcedureByID
        /// <summary>
        /// Binary search, so TestProcedures must be sorted by ID, as FillTestDetails and
        /// DiagnosticPostProcessing leave it.
        /// </summary>
        public TestProcedure FindTestProcedureByID(int ID)
        {
            return FindByID<TestProcedure, List<TestProcedure>>(ID, TestProcedures);
        }
        /// <summary>
        /// Generic form of the same lower-bound search. It returns null when the list is empty or
        /// the ID is missing.
        /// </summary>
        private static T FindByID<T, L>(int ID, L list) where T : class, IDs.IID where L : List<T>
        {
            int count = (list).Count;
            int low = 0; int high = count;
            int comparedToIndex;
            while (low < high)
            {
                comparedToIndex = low + (high - low) / 2;
                if (list[comparedToIndex].ID < ID)
                {
                    low = comparedToIndex + 1;
                }
                else
                {
                    high = comparedToIndex;
                }
            }
            return low < count && list[low].ID == ID ? list[low] : null;
        }
        /// <summary>
        /// Ascending ID order, used by every Sort that feeds a binary search here.
        /// </summary>
        private static int CompareIIDByID(IDs.IID obj1, IDs.IID obj2)
        {
            return obj1.ID.CompareTo(obj2.ID);
        }
        #endregion
        #region Serialization
        #region Read
        /// <summary>
        /// Reads the binary layout written by Write, in the same order. The leading Int16 is the
        /// file version, and blocks after version 101 are read only when the version allows, so
        /// older files keep defaults. Rebuild calls are placed where their inputs already exist:
        /// item indexes right after items, links after symbols, test details after groups, and
        /// hierarchy, attribute and diagnostic passes last. Any failure is rethrown as a new
        /// Exception carrying only the inner message.
        /// </summary>
        public void Read(ProjectReader reader)
        {
            try
            {
                reader.Context = this;
                short version = reader.ReadInt16();
                DiagML_Version = reader.ReadString();
                ProjectType = reader.ReadString();
                Name = reader.ReadString();
                Description = reader.ReadString();
                reader.ReadClassData(Version);
                reader.ReadClassData(Attributes);
                reader.ReadClassData(Parameters);
                reader.ReadClassData(UUT);
                // ReadList may return null, which becomes an empty list. The change handler is
                // attached here because these comments bypass AddDesignComments.
                DesignComments = reader.ReadList<DesignComments>() ?? new List<DesignComments>();
                for (int x = DesignComments.Count - 1; x >= 0; x--)
                {
                    DesignComments[x].UpdateStateChanged += Object_UpdateStateChanged;
                }
                // read the Items into a sorted array
                Items = IDs.SortedIIDList<Item>.Read(reader);
                // Run right after items so that Objects and the item indexes exist for
                // FindItemOrObjectByID in UpdateFailureReferences and FillParentItemObjects.
                SetupSortedItemLists();
                IoObjects = IDs.SortedIIDList<IoObject>.Read(reader);
                AnnoObjects = IDs.SortedIIDList<AnnoObject>.Read(reader);
                Functions = IDs.SortedIIDList<Function>.Read(reader);
                // Appends into the current Severities, which after Initialize may be the main
                // loader's shared list.
                reader.ReadList(Severities);
                FailureModes = IDs.SortedIIDList<FailureMode>.Read(reader);
                // Needs both Functions and FailureModes read. It copies failure-mode-to-function
                // links onto the functions.
                FillFunctionFailureModes();
                Nets = IDs.SortedIIDList<Net>.Read(reader);
                Symbols = IDs.SortedIIDList<Symbol>.Read(reader);
                AggregateFailRate = reader.ReadDouble();
                AggregateFailRate_Full = reader.ReadDouble();
                // Attaches functions and failure modes to their items, then sets default colors
                // and parent links. This order follows the complete design lists above.
                UpdateFailureReferences();
                ResetDesignColors();
                FillParentItemObjects();

                reader.ReadList(MaintenanceProcedures);
                // Binary searches over maintenance procedures need this sort. The stored order is
                // not relied on.
                MaintenanceProcedures.Sort(CompareIIDByID);
                reader.ReadClassData(Tests);
                reader.ReadList(TestProcedures);
                reader.ReadList(TestInterpretations);
                TestGroups.ReadData(reader);
                // Sorts tests and procedures and links them. It needs Items and Symbols already
                // read to resolve the object views.
                FillTestDetails();
                reader.ReadList(DiagnosticStrategies);
                // Files before version 101 carry no color labels, so a fresh set is used.
                if (version >= 101)
                {
                    reader.ReadClassData(ColorLabels);
                }
                else
                {
                    ColorLabels = new ColorLabels();
                }

                if (version >= 102)
                {
                    // Assigns the field, not the property, so loading does not set UpdateRequired.
                    _isDynamicProcedure = reader.ReadBoolean();
                }

                if (version >= 103)
                {
                    reader.ReadList(DesignAttributes);
                    for (int x = DesignAttributes.Count - 1; x >= 0; x--)
                    {
                        DesignAttributes[x].UpdateStateChanged += Object_UpdateStateChanged;
                    }
                }

                if (version >= 104)
                {
                    reader.ReadClassData(Measurements);
                }

                if (version >= 105)
                {
                    reader.ReadClassData(Stimuli);
                    reader.ReadClassData(Resources);
                }

                if (version >= 106)
                {
                    reader.ReadClassData(Conditions);
                }

                if (version >= 107)
                {
                    reader.ReadClassData(ObjectStates);
                    reader.ReadClassData(DesignStates);

                    // Count-prefixed list of reasoner names, matching the count and strings
                    // written by Write.
                    int i = reader.ReadInt32();
                    for (int x = 0; x < i; x++)
                    {
                        DiagnosticReasoners.Add(reader.ReadString());
                    }

                    DymanicRepairItems = reader.ReadSortedIntList();
                }

                // Null actions are dropped, so the loaded count can be lower than the stored
                // count.
                if (version >= 108)
                {
                    int i = reader.ReadInt32();
                    for (int x = 0; x < i; x++)
                    {
                        TestAction testAction = reader.ReadObject<TestAction>();
                        if (testAction != null)
                        {
                            TestActions.Add(testAction);
                        }
                    }
                }

                if (version >= 109)
                {
                    reader.ReadList(DesignInstances);
                }

                // Hierarchy data is built last because it needs items, IO objects, annotations,
                // nets and ports, and tests read above.
                FillHierData();
                StatusObjects = new List<ViewDetails>();
                FillAttributeLists();
                // Post-read links each procedure to its test by TestID before post-processing
                // sorts tests and computes probabilities.
                DiagnosticPostRead();
                DiagnosticPostProcessing();
                ObjectStates.FillItemReferences();
            }
            catch (Exception ex)
            {
                throw new Exception("Error reading project data: " + ex.Message);
            }
        }

        /// <summary>
        /// Splits Attributes into per-entity lists using each template's Entity flags, and each
        /// list is sorted by name with StringUtil.PartialCompare. An empty category is filled from
        /// the templates actually attached to that kind of object. Last, every template's Entity
        /// flags are widened to each kind of object found carrying it, and that widening does not
        /// change the lists already built. The lists are appended to, not cleared.
        /// </summary>
        private void FillAttributeLists()
        {
            foreach (ValueTemplate template in Attributes)
            {
                if (template.Entity.IsItemAttribute())
                {
                    ItemAttributes.Add(template);
                }
            }
            if (ItemAttributes.Count == 0) // something is wrong with template data
            {
                // Only the items' objects are scanned in this fallback, not the item's own
                // attribute list.
                foreach (Item item in Items)
                {
                    foreach (ItemObject obj in item.Objects)
                    {
                        foreach (Attr attr in obj.Attributes)
                        {
                            if (attr.Template != null && !ItemAttributes.Contains(attr.Template))
                            {
                                ItemAttributes.Add(attr.Template);
                            }
                        }
                    }
                }
            }
            // Each category is sorted by name right after it is built, so the lists are ordered
            // for display.
            ItemAttributes.Sort(new Comparison<ValueTemplate>(CompareAttrByName));

            foreach (ValueTemplate template in Attributes)
            {
                if (template.Entity.IsTestAttribute())
                {
                    TestAttributes.Add(template);
                }
            }
            if (TestAttributes.Count == 0) // something is wrong with template data
            {
                foreach (Test test in Tests)
                {
                    foreach (Attr attr in test.Attributes)
                    {
                        if (attr.Template != null && !TestAttributes.Contains(attr.Template))
                        {
                            TestAttributes.Add(attr.Template);
                        }
                    }
                }
            }
            TestAttributes.Sort(new Comparison<ValueTemplate>(CompareAttrByName));

            foreach (ValueTemplate template in Attributes)
            {
                if (template.Entity.IsMaintenanceAttribute())
                {
                    MaintenanceAttributes.Add(template);
                }
            }
            if (MaintenanceAttributes.Count == 0) // something is wrong with template data
            {
                foreach (MaintenanceProcedure procedure in MaintenanceProcedures)
                {
                    foreach (Attr attr in procedure.Attributes)
                    {
                        if (attr.Template != null && !MaintenanceAttributes.Contains(attr.Template))
                        {
                            MaintenanceAttributes.Add(attr.Template);
                        }
                    }
                }
            }
            MaintenanceAttributes.Sort(new Comparison<ValueTemplate>(CompareAttrByName));

            foreach (ValueTemplate template in Attributes)
            {
                if (template.Entity.IsFailureModeAttribute())
                {
                    FailureModeAttributes.Add(template);
                }
            }
            if (FailureModeAttributes.Count == 0) // something is wrong with template data
            {
                foreach (FailureMode failureMode in FailureModes)
                {
                    foreach (Attr attr in failureMode.Attributes)
                    {
                        if (attr.Template != null && !FailureModeAttributes.Contains(attr.Template))
                        {
                            FailureModeAttributes.Add(attr.Template);
                        }
                    }
                }
            }
            FailureModeAttributes.Sort(new Comparison<ValueTemplate>(CompareAttrByName));

            foreach (ValueTemplate template in Attributes)
            {
                if (template.Entity.IsFunctionAttribute())
                {
                    FunctionAttributes.Add(template);
                }
            }
            if (FunctionAttributes.Count == 0) // something is wrong with template data
            {
                foreach (Function function in Functions)
                {
                    foreach (Attr attr in function.Attributes)
                    {
                        if (attr.Template != null && !FunctionAttributes.Contains(attr.Template))
                        {
                            FunctionAttributes.Add(attr.Template);
                        }
                    }
                }
            }
            FunctionAttributes.Sort(new Comparison<ValueTemplate>(CompareAttrByName));

            // something may have gone wrong with entity type so we are seeing data where app says it has no type
            foreach (ValueTemplate template in Attributes)
            {
                // Each template ID is checked against every kind of object not already flagged,
                // and every match ORs in that entity flag.
                int id = template.ID;
                if (!template.Entity.IsItemAttribute())
                {
                    bool found = false;
                    // An item counts when its own attributes hold the ID or, for items with more
                    // than one object, when any of its objects does.
                    foreach (Item item in Items)
                    {
                        if (item.Attributes.FindAttibuteByID(id) != null)
                        {
                            found = true;
                            break;
                        }
                        else if (item.Objects.Count > 1)
                        {
                            foreach (ItemObject obj in item.Objects)
                            {
                                if (obj.Attributes.FindAttibuteByID(id) != null)
                                {
                                    found = true;
                                    break;
                                }
                            }
                        }
                        if (found)
                        {
                            break;
                        }
                    }
                    if (found)
                    {
                        template.Entity |= EntityType.Item;
                    }
                }

                if (!template.Entity.IsFunctionAttribute())
                {
                    foreach (Function function in Functions)
                    {
                        if (function.Attributes.FindAttibuteByID(id) != null)
                        {
                            template.Entity |= EntityType.Function;
                            break;
                        }
                    }
                }

                if (!template.Entity.IsFailureModeAttribute())
                {
                    foreach (FailureMode failMode in FailureModes)
                    {
                        if (failMode.Attributes.FindAttibuteByID(id) != null)
                        {
                            template.Entity |= EntityType.FailureMode;
                            break;
                        }
                    }
                }

                // Test procedures are matched through their Parameters' templates rather than
                // through attributes.
                if (!template.Entity.IsTestProcedureAttribute())
                {
                    foreach (TestProcedure testProc in TestProcedures)
                    {
                        foreach (Parameter param in testProc.Parameters)
                        {
                            if (param.Template != null && param.Template.ID == id)
                            {
                                template.Entity |= EntityType.TestProcedure;
                                break;
                            }
                        }
                    }
                }

                if (!template.Entity.IsTestAttribute())
                {
                    foreach (Test test in Tests)
                    {
                        foreach (Attr attr in test.Attributes)
                        {
                            if (attr.Template != null && attr.Template.ID == id)
                            {
                                template.Entity |= EntityType.Test;
                                break;
                            }
                        }
                    }
                }

                // Checked again after the test scan above, which may already have changed the
                // Entity flags tested here.
                if (!template.Entity.IsTestAttribute())
                {
                    foreach (TestGroup testGroup in TestGroups)
                    {
                        foreach (Attr attr in testGroup.Attributes)
                        {
                            if (attr.Template != null && attr.Template.ID == id)
                            {
                                template.Entity |= EntityType.TestGroup;
                                break;
                            }
                        }
                    }
                }

                if (!template.Entity.IsMaintenanceAttribute())
                {
                    foreach (MaintenanceProcedure procedure in MaintenanceProcedures)
                    {
                        foreach (Attr attr in procedure.Attributes)
                        {
                            if (attr.Template != null && attr.Template.ID == id)
                            {
                                template.Entity |= EntityType.Maintenance;
                                break;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// PartialCompare decides the ordering of the attribute names in the per-entity lists.
        /// </summary>
        private int CompareAttrByName(ValueTemplate t1, ValueTemplate t2)
        {
            return StringUtil.PartialCompare(t1.Name, t2.Name);
        }

        /// <summary>
        /// One-shot flag for AssignMaintenanceProceduresToFaultGroups. Once set, later saves do not
        /// assign again.
        /// </summary>
        private bool proceduresAssigned = false;
        /// <summary>
        /// Step handed from WriteEmbeddedFaultGroupCollection to the per-group writers, because the
        /// WriteData callbacks receive only the writer.
        /// </summary>
        private Project.Diagnostics.DiagnosticStep _faultGroupStep;
        /// <summary>
        /// Summed by WriteEmbeddedMaintenanceActionCollection and then written by
        /// WriteFaultGroupEmbeddedFormat right after the action collection.
        /// </summary>
        private double _isolatedProbability;

        /// <summary>
        /// Assigns maintenance procedures to fault groups in the diagnostic project.
        /// Will not do it again if already done.
        /// </summary>
        private void AssignMaintenanceProceduresToFaultGroups()
        {
            if (proceduresAssigned)
            {
                return;
            }
            // The flag is set before the loops, so strategies changed after the first embedded
            // save are not assigned again.
            proceduresAssigned = true;
            foreach (DiagnosticStrategy strategy in DiagnosticStrategies)
            {
                foreach (DiagnosticProcedure procedure in strategy.DiagnosticProcedures)
                {
                    foreach (AbstractStep absStep in procedure.DetectionSteps)
                    {
                        // Only detection steps that execute a maintenance procedure and whose
                        // fault group has no procedure yet are assigned. The procedure is found by
                        // binary search on the execution's ID.
                        if (absStep.FaultGroup != null &&
                            absStep.FaultGroup.AssignedMaintenanceProcedure == null &&
                            absStep.Execution.ExecutionType == ExecutionType.MaintenanceProcedure)
                        {
                            MaintenanceProcedureExecution execution = (MaintenanceProcedureExecution)absStep.Execution;
                            absStep.FaultGroup.AssignedMaintenanceProcedure = FindMaintenanceProcedureByID(execution.ID);
                        }
                    }
                }
            }
        }
        #endregion
        #region ReadEmbeddedFormat
        /// <summary>
        /// Reads the embedded layout with this project as the reader context, after saving the
        /// caller's context. That saved context must be a WorkbenchDiagnostic, since fault groups
        /// and test result references are read into it. It ends by appending one strategy that
        /// holds one procedure with the stored detection approach, so FirstStrategy is no longer
        /// null.
        /// </summary>
        public void ReadEmbeddedFormat(ProjectReader reader)
        {
            object callerContext = reader.Context;
            reader.Context = this;

            // Version
            short version = reader.ReadInt16();

            // Project
            Name = reader.ReadString();
            Description = reader.ReadString();
            reader.ReadEmbeddedClassData(Version);
            reader.ReadEmbeddedClassData(Attributes);
            reader.ReadEmbeddedClassData(Parameters);

            // Five strings follow here, and only the first is kept, as UUT.Name.
            // WriteUnitSystemInfo writes five strings: model, model version and three empty ones.
            UUT.Name = reader.ReadString();
            
            reader.ReadString();
            reader.ReadString();
            reader.ReadString();
            reader.ReadString();
            
            // Design Data
            ReadEmbeddedSortedIIDListFormat(reader, Items);
            // Parents are resolved as soon as the items are in, because the read helper has
            // already sorted Items for FindItemOrObjectByID.
            for (int i = Items.Count, x = 0; x < i; x++)
            {
                Item item = Items[x];
                item.ParentItemObject = FindItemOrObjectByID(item.Parent_Item_ID, item.Parent_Object_ID);
            }
            ReadEmbeddedSortedIIDListFormat(reader, Functions);
            reader.ReadEmbeddedList(Severities);
            ReadEmbeddedSortedIIDListFormat(reader, FailureModes);
            AggregateFailRate = reader.ReadDouble();
            UpdateFailureReferences();
            // Throws when the caller's context is wrong, after the design data has already been
            // read into the project.
            WorkbenchDiagnostic diagnostic = callerContext as WorkbenchDiagnostic ?? throw new Exception("Embedded format reader context is not WorkbenchDiagnostic.");
            reader.ReadEmbeddedClassData(diagnostic.FaultGroups);
            reader.ReadEmbeddedClassData(Tests);
            reader.ReadEmbeddedClassData(TestGroups);
            reader.ReadEmbeddedClassData(diagnostic.TestResultsConfiguration.TestResultsReferences);
            // One byte holds the detection approach, matching the byte WriteEmbeddedFormat writes
            // from FirstProcedure.
            var proc = new DiagnosticProcedure { DetectionApproach = (DetectionApproach)reader.ReadByte() };
            if (version >= 101)
            {
                reader.ReadList(DesignInstances);
            }
            var strategy = new DiagnosticStrategy();
            strategy.DiagnosticProcedures.Add(proc);
            DiagnosticStrategies.Add(strategy);
        }


        #region WriteEmbeddedFormat
        /// <summary>
        /// Writes the compact layout for SaveEmbeddedFormat. The writer's Context must be a
        /// WorkbenchDiagnostic, which supplies the name (its parent item's name), the embedded
        /// configuration, fault-group data and test result references. Collections go through
        /// WriteEmbeddedDataAsObject with a section method that writes its own version Int16. When
        /// the first strategy or FirstProcedure is null, the detection byte and step list are left
        /// out, while an empty fault-group collection and an empty repair-item list are still
        /// written.
        /// </summary>
        public int WriteEmbeddedFormat(ProjectWriter writer)
        {
            // The version is written before the context check, so a wrong context throws after
            // these bytes are already in the stream.
            writer.Write(DiagnosticDesignFILEVER);
            WorkbenchDiagnostic diagnostic = writer.Context as WorkbenchDiagnostic;
            if (diagnostic == null)
            {
                throw new Exception("Embedded format writer context is not WorkbenchDiagnostic.");
            }

            // Project
            int bytes = writer.WriteString(diagnostic.ParentItem?.Name ?? string.Empty);
            bytes += writer.WriteString(Description);
            EmbeddedDiagnosticConfiguration conf = diagnostic.EmbeddedConfiguration;
            bytes += writer.WriteEmbeddedObject(conf);
            bytes += writer.WriteEmbeddedObject(Version);
            bytes += writer.WriteEmbeddedObject(Attributes);
            bytes += writer.WriteEmbeddedObject(Parameters);
            ProjectWriter.WriteData writeData;

            writeData = new ProjectWriter.WriteData(WriteUnitSystemInfo);
            bytes += writer.WriteEmbeddedDataAsObject(writeData);

            writeData = new ProjectWriter.WriteData(WriteEmbeddedDesignCommentsCollection);
            bytes += writer.WriteEmbeddedDataAsObject(writeData);

            writeData = new ProjectWriter.WriteData(WriteEmbeddedItemCollection);
            bytes += writer.WriteEmbeddedDataAsObject(writeData);

            writeData = new ProjectWriter.WriteData(WriteEmbeddedIoObjectCollection);
            bytes += writer.WriteEmbeddedDataAsObject(writeData);

            writeData = new ProjectWriter.WriteData(WriteEmbeddedAnnoObjectCollection);
            bytes += writer.WriteEmbeddedDataAsObject(writeData);

            writeData = new ProjectWriter.WriteData(WriteEmbeddedFunctionCollection);
            bytes += writer.WriteEmbeddedDataAsObject(writeData);

            writeData = new ProjectWriter.WriteData(WriteEmbeddedSeveritiesCollection);
            bytes += writer.WriteEmbeddedDataAsObject(writeData);

            writeData = new ProjectWriter.WriteData(WriteEmbeddedFailureModeCollection);
            bytes += writer.WriteEmbeddedDataAsObject(writeData);

            writeData = new ProjectWriter.WriteData(WriteEmbeddedNetCollection);
            bytes += writer.WriteEmbeddedDataAsObject(writeData);

            writeData = new ProjectWriter.WriteData(WriteEmbeddedSymbolCollection);
            bytes += writer.WriteEmbeddedDataAsObject(writeData);

            writer.Write(AggregateFailRate);

            EmbeddedFaultGroupCollection faultGroups = new EmbeddedFaultGroupCollection();
            DiagnosticStrategy strategy = FirstStrategy;
            DiagnosticProcedure proc = FirstProcedure;
            if (strategy != null && proc != null)
            {
                foreach (DiagnosticProcedure aProc in strategy.DiagnosticProcedures)
                {
                    // Cast<DiagnosticStep> throws InvalidCastException for any step that is not a
                    // DiagnosticStep. Only maintenance-procedure steps become fault groups.
                    foreach (DiagnosticStep step in aProc.DiagnosticSteps.Cast<DiagnosticStep>())
                    {
                        if (step != null && step.Execution.ExecutionType == ExecutionType.MaintenanceProcedure)
                        {
                            faultGroups.Add(step, diagnostic);
                        }
                    }
                }
            }
            bytes += writer.WriteEmbeddedObject(faultGroups);
            bytes += writer.WriteEmbeddedObject(Tests);
            bytes += writer.WriteEmbeddedObject(TestGroups);
            bytes += writer.WriteEmbeddedObject(diagnostic.TestResultsConfiguration.TestResultsReferences);

            // Union of the repair items of every procedure in the first strategy, written even
            // when empty.
            SortedIntList repairItemIDs = new SortedIntList();
            if (strategy != null && proc != null)
            {
                // Steps from every procedure are merged into one ID-keyed list and then written in
                // that list's order.
                IDs.SortedIIDList<DiagnosticStep> steps = new IDs.SortedIIDList<DiagnosticStep>();
                foreach (DiagnosticProcedure aProc in strategy.DiagnosticProcedures)
                {
                    repairItemIDs.AddSortedList(aProc.RepairItems);
                    foreach (DiagnosticStep step in aProc.DiagnosticSteps.Cast<DiagnosticStep>())
                    {
                        steps.Add(step);
                    }
                }
                // The detection approach comes from FirstProcedure only, even when the strategy
                // holds several procedures.
                writer.Write((byte)proc.DetectionApproach);
                int subCount = steps.Count;
                writer.Write(subCount);
                for (int x = 0; x < subCount; x++)
                {
                    bytes += ProjectWriterExtensions.WriteEmbeddedDiagnosticStep(writer, steps[x]);
                }
            }

            bytes += writer.WriteSortedIntList(repairItemIDs);

            writeData = new ProjectWriter.WriteData(WriteEmbeddedDesignInstancesCollection);
            bytes += writer.WriteEmbeddedDataAsObject(writeData);

            return bytes;

        }
        #endregion
        /// <summary>
        /// Writes one embedded object per maintenance-procedure step of the first strategy, passing
        /// each step through _faultGroupStep. It returns 6 + bytes: the Int16 version plus the
        /// Int32 count, which Write does not add to bytes.
        /// </summary>
        private int WriteEmbeddedFaultGroupCollection(ProjectWriter writer)
        {
            writer.Write(EmbeddedFaultGroupCollectionFILEVER);
            DiagnosticStrategy strategy = FirstStrategy;
            DiagnosticProcedure proc = FirstProcedure;

            IDs.SortedIIDList<DiagnosticStep> steps = new IDs.SortedIIDList<DiagnosticStep>();
            if (strategy != null && proc != null)
            {
                foreach (DiagnosticProcedure aProc in strategy.DiagnosticProcedures)
                {
                    foreach (DiagnosticStep step in aProc.DiagnosticSteps.Cast<DiagnosticStep>())
                    {
                        if (step?.Execution.ExecutionType == ExecutionType.MaintenanceProcedure)
                        {
                            steps.Add(step);
                        }
                    }
                }
            }
            int i = steps.Count;
            writer.Write(i);
            int bytes = 0;
            for (int x = 0; x < i; x++)
            {
                _faultGroupStep = steps[x];
                bytes += writer.WriteEmbeddedDataAsObject(WriteFaultGroupEmbeddedFormat);
            }
            return 6 + bytes;
        }

        /// <summary>
        /// Writes one fault group for _faultGroupStep: maintenance ID, name, description, fault
        /// code, an empty string, the maintenance actions, root function and failure-mode IDs,
        /// suspected connections, the summed isolated probability, and attributes. The fault code
        /// follows the configured FaultCodeAttribute: empty when blank, the group name for "[Fault
        /// Group Name]", or for "Attribute: X" the value of X on the maintenance procedure.
        /// </summary>
        public int WriteFaultGroupEmbeddedFormat(ProjectWriter writer)
        {
            writer.Write(EmbeddedFaultGroupFILEVER);

            WorkbenchDiagnostic diagnostic = writer.Context as WorkbenchDiagnostic;
            if (diagnostic == null)
                throw new Exception("Embedded format writer context is not WorkbenchDiagnostic.");

            if (FirstStrategy == null) new DiagnosticDefaults();
            else if (diagnostic.GetWorkenchStrategy(FirstStrategy)?.Defaults == null)
                new DiagnosticDefaults();

            // Throws when no step was set. _faultGroupStep must be assigned before this callback
            // runs.
            DiagnosticStep step = _faultGroupStep ?? throw new Exception("Fault group step is not set.");
            Maintenance.FaultGroup group = step.FaultGroup;
            MaintenanceProcedureExecution proc = step.Execution as MaintenanceProcedureExecution;
            int maintID = proc?.ID ?? 0;
            writer.Write(maintID);

            int bytes = 0;
            // A missing group, or a group name starting with '<', falls back to the step's name.
            if (group == null || group.Name.StartsWith('<'))
            {
                bytes = writer.WriteString(step.Name);
            }
            else
            {
                bytes = writer.WriteString(group.Name);
            }

            bytes = writer.WriteString(group?.Description ?? "");
            string attributeLookup = diagnostic.EmbeddedConfiguration.FaultCodeAttribute;
            string fault;
            MaintenanceProcedure mProc = FindMaintenanceProcedureByID(step.Execution.ID);
            if (string.IsNullOrWhiteSpace(attributeLookup))
            {
                fault = string.Empty;
            }
            else if (attributeLookup.Equals("[Fault Group Name]"))
            {
                fault = group?.Name ?? string.Empty;
            }
            else if (attributeLookup.StartsWith("Attribute: "))
            {
                // Drops the 11 characters of the "Attribute: " prefix. Example: "Attribute: Code"
                // gives "Code".
                string attribute = attributeLookup.Substring(11);
                if (mProc == null) fault = string.Empty;
                else
                {
                    Attr attr = mProc?.Attributes.FindAttibuteByName(attribute);
                    fault = attr != null ? attr.ToString() : string.Empty;
                }
            }
            else
            {
                fault = string.Empty;
            }
            bytes = writer.WriteString(fault);
            bytes += writer.WriteString(string.Empty);
            // Reset before the action collection is written, because that writer fills the sum
            // that is written after it.
            _isolatedProbability = 0;
            bytes += writer.WriteEmbeddedDataAsObject(WriteEmbeddedMaintenanceActionCollection);
            bytes += writer.WriteSortedIntList(group?.RootFunction_IDs ?? new SortedIntList());
            bytes += writer.WriteSortedIntList(group?.RootFailureMode_IDs ?? new SortedIntList());
            bytes += writer.WriteEmbeddedObject(proc?.SuspectedConnections);
            writer.Write(_isolatedProbability);
            if (mProc != null)
            {
                bytes += writer.WriteEmbeddedObject(mProc.Attributes);
            }
            else
            {
                bytes += writer.WriteEmbeddedObject(group?.Attributes);
            }
            // 14 covers the values written directly: the Int16 version (2), the Int32 maintenance
            // ID (4) and the double probability (8).
            return 14 + bytes;
        }

        /// <summary>
        /// With a maintenance procedure, writes its actions and adds each IsolatedFailProb to
        /// _isolatedProbability. Without one, writes one blank action per repair item of the group
        /// with DesignItem set to the item ID, and the probability stays 0. Returns 6 + bytes for
        /// the version and the count.
        /// </summary>
        private int WriteEmbeddedMaintenanceActionCollection(ProjectWriter writer)
        {
            Maintenance.FaultGroup group = _faultGroupStep?.FaultGroup;
            MaintenanceProcedure proc = FindMaintenanceProcedureByID(_faultGroupStep?.Execution.ID ?? 0);
            writer.Write(MaintenanceActionCollectionFILEVER);
            _isolatedProbability = 0;
            MaintenanceAction action;
            int bytes = 0;

            if (proc != null)
            {
                int subCount = proc.Actions.Count;
                writer.Write(subCount);
                for (int x = 0; x < subCount; x++)
                {
                    action = proc.Actions[x];
                    bytes += writer.WriteEmbeddedObject(action);
                    _isolatedProbability += action.IsolatedFailProb;
                }
            }
            else
            {
                int subCount = group?.RepairItems.Count ?? 0;
                writer.Write(subCount);
                for (int x = 0; x < subCount; x++)
                {
                    action = new MaintenanceAction();
                    int itemID = group?.RepairItems[x] ?? -1;
                    if (itemID != -1)
                    {
                        action.DesignItem = itemID;
                    }
                    bytes += writer.WriteEmbeddedObject(action);
                }
            }

            return 6 + bytes;
        }

        /// <summary>
        /// The 2 is the Int16 section version. WriteEmbeddedSortedIIDListFormat adds its own 4 for
        /// the element count.
        /// </summary>
        private int WriteEmbeddedAnnoObjectCollection(ProjectWriter writer)
        {
            writer.Write(EmbeddedAnnoObjectCollectionFILEVER);
            int bytes = WriteEmbeddedSortedIIDListFormat(writer, AnnoObjects);
            return 2 + bytes;
        }

        /// <summary>
        /// 6 covers the Int16 version and the Int32 count written directly. The instances report
        /// their own sizes.
        /// </summary>
        private int WriteEmbeddedDesignInstancesCollection(ProjectWriter writer)
        {
            writer.Write(EmbeddedDesignInstancesCollectionFILEVER);
            int i = DesignInstances.Count;
            writer.Write(i);
            int bytes = 0;
            for (int x = 0; x < i; x++)
            {
                bytes += writer.WriteEmbeddedObject(DesignInstances[x]);
            }
            return 6 + bytes;
        }

        /// <summary>
        /// Same shape as the instance section, with one embedded object per design comment in list
        /// order.
        /// </summary>
        private int WriteEmbeddedDesignCommentsCollection(ProjectWriter writer)
        {
            writer.Write(EmbeddedDesignCommentsCollectionFILEVER);
            int i = DesignComments.Count;
            writer.Write(i);
            int bytes = 0;
            for (int x = 0; x < i; x++)
            {
                bytes += writer.WriteEmbeddedObject(DesignComments[x]);
            }
            return 6 + bytes;
        }

        private int WriteEmbeddedItemCollection(ProjectWriter writer)
        {
            writer.Write(EmbeddedItemCollectionFILEVER);
            int bytes = WriteEmbeddedSortedIIDListFormat(writer, Items);
            return 2 + bytes;
        }

        private int WriteEmbeddedIoObjectCollection(ProjectWriter writer)
        {
            writer.Write(EmbeddedIoOjbectCollectionFILEVER);
            int bytes = WriteEmbeddedSortedIIDListFormat(writer, IoObjects);
            return 2 + bytes;
        }

        private int WriteEmbeddedFunctionCollection(ProjectWriter writer)
        {
            writer.Write(EmbeddedFunctionCollectionFILEVER);
            int bytes = WriteEmbeddedSortedIIDListFormat(writer, Functions);
            return 2 + bytes;
        }

        /// <summary>
        /// Severities use the writer's generic embedded list rather than the sorted-list helper.
        /// </summary>
        private int WriteEmbeddedSeveritiesCollection(ProjectWriter writer)
        {
            writer.Write(EmbeddedSeveritiesCollectionFILEVER);
            int bytes = writer.WriteEmbeddedList(Severities);
            return 2 + bytes;
        }

        private int WriteEmbeddedFailureModeCollection(ProjectWriter writer)
        {
            writer.Write(EmbeddedFailureModeCollectionFILEVER);
            int bytes = WriteEmbeddedSortedIIDListFormat(writer, FailureModes);
            return 2 + bytes;
        }

        private int WriteEmbeddedNetCollection(ProjectWriter writer)
        {
            writer.Write(EmbeddedNetCollectionFILEVER);
            int bytes = WriteEmbeddedSortedIIDListFormat(writer, Nets);
            return 2 + bytes;
        }

        private int WriteEmbeddedSymbolCollection(ProjectWriter writer)
        {
            writer.Write(EmbeddedSymbolCollectionFILEVER);
            int bytes = WriteEmbeddedSortedIIDListFormat(writer, Symbols);
            return 2 + bytes;
        }

        /// <summary>
        /// Writes Model and ModelVersion, each with its own fallback chain, then three empty
        /// strings. ReadEmbeddedFormat keeps only the first string.
        /// </summary>
        private int WriteUnitSystemInfo(ProjectWriter writer)
        {
            writer.Write(UnitSystemInfoFILEVER);

            int bytes = writer.WriteString(Model);
            bytes += writer.WriteString(ModelVersion);
            bytes += writer.WriteString(string.Empty);
            bytes += writer.WriteString(string.Empty);
            bytes += writer.WriteString(string.Empty);

            return 2 + bytes;

        }

        /// <summary>
        /// Writes the count and then each element in list order. Returns 4 + bytes for the Int32
        /// count.
        /// </summary>
        internal static int WriteEmbeddedSortedIIDListFormat<T>(ProjectWriter writer, IDs.SortedIIDList<T> list) where T : class, IDs.IID, IDSISerializer, IDSIEmbeddedSerializer, new()
        {
            int subCount = list.Count;
            writer.Write(subCount);
            int bytes = 0;

            for (int x = 0; x < subCount; x++)
            {
                bytes += writer.WriteEmbeddedObject(list[x]);
            }

            return 4 + bytes;
        }

        /// <summary>
        /// Reader counterpart that also reads and discards the section's Int16 version. Capacity is
        /// set to the stored count, null elements are skipped, and elements are added unsorted and
        /// sorted once at the end. Elements already in the list are kept.
        /// </summary>
        public static void ReadEmbeddedSortedIIDListFormat<T>(ProjectReader reader, IDs.SortedIIDList<T> list) where T : class, IDs.IID, IDSISerializer, IDSIEmbeddedSerializer, new()
        {
            reader.ReadInt16();
            int i = reader.ReadInt32();
            list.Capacity = i;
            for (int x = 0; x < i; x++)
            {
                T obj = reader.ReadEmbeddedObject<T>();
                if (obj != null)
                {
                    list.NonSortedAdd(obj);
                }
            }
            list.Sort();
        }
        #endregion
        #region Write
        /// <summary>
        /// Mirror of Read: the order here must match Read exactly, and new data goes at the end
        /// together with a higher FILEVER. Test procedures of type DiagnosticProcedureTestProcedure
        /// are not written. On load, DiagnosticPostRead creates a new test and procedure for any
        /// diagnostic procedure whose test ID is not found.
        /// </summary>
        public int Write(ProjectWriter writer)
        {
            writer.Write(FILEVER);
            int bytes = writer.WriteString(DiagML_Version);
            bytes += writer.WriteString(ProjectType);
            bytes += writer.WriteString(Name);
            bytes += writer.WriteString(Description);
            bytes += writer.WriteObject(Version);
            bytes += writer.WriteObject(Attributes);
            bytes += writer.WriteObject(Parameters);
            bytes += writer.WriteObject(UUT);
            bytes += writer.WriteList(DesignComments);
            bytes += Items.Write(writer);
            bytes += IoObjects.Write(writer);
            bytes += AnnoObjects.Write(writer);
            bytes += Functions.Write(writer);
            bytes += writer.WriteList(Severities);
            bytes += FailureModes.Write(writer);
            bytes += Nets.Write(writer);
            bytes += Symbols.Write(writer);
            writer.Write(AggregateFailRate);
            writer.Write(AggregateFailRate_Full);
            // Publishing without diagnostics writes an empty list in the same slot, so Read still
            // finds a list there.
            if (webPublishingOptions == null || webPublishingOptions.IncludeDiagnostics)
            {
                bytes += writer.WriteList(MaintenanceProcedures);
            }
            else
            {
                List<MaintenanceProcedure> maintenanceProcedures = new List<MaintenanceProcedure>();
                bytes += writer.WriteList(maintenanceProcedures);
            }
            bytes += writer.WriteObject(Tests);

            // A null list is written as a count of -1.
            if (TestProcedures == null)
            {
                writer.Write(-1);
            }
            else
            {
                int count = 0;
                foreach (TestProcedure tp in TestProcedures)
                {
                    if (!(tp is DiagnosticProcedureTestProcedure))
                    {
                        count++;
                    }
                }
                writer.Write(count);
                // The count's 4 bytes are added here because Write(int) does not report a size.
                bytes += 4;
                foreach (TestProcedure tp in TestProcedures)
                {
                    if (!(tp is DiagnosticProcedureTestProcedure))
                    {
                        bytes += writer.WriteObject(tp);
                    }
                }
            }
            bytes += writer.WriteList(TestInterpretations);
            bytes += TestGroups.WriteData(writer);
            if (webPublishingOptions == null || webPublishingOptions.IncludeDiagnostics)
            {
                bytes += writer.WriteList(DiagnosticStrategies);
            }
            else
            {
                List<DiagnosticStrategy> diagnosticStrategies = new List<DiagnosticStrategy>();
                bytes += writer.WriteList(diagnosticStrategies);
            }
            bytes += writer.WriteObject(ColorLabels);
            writer.Write(_isDynamicProcedure);
            bytes += writer.WriteList(DesignAttributes);
            bytes += writer.WriteObject(Measurements);
            bytes += writer.WriteObject(Stimuli);
            bytes += writer.WriteObject(Resources);
            bytes += writer.WriteObject(Conditions);
            bytes += writer.WriteObject(ObjectStates);
            bytes += writer.WriteObject(DesignStates);
            int i = DiagnosticReasoners.Count;
            writer.Write(i);
            for (int x = 0; x < i; x++)
            {
                bytes += writer.WriteString(DiagnosticReasoners[x]);
            }
            bytes += writer.WriteSortedIntList(DymanicRepairItems);
            int actionCount = TestActions.Count;
            writer.Write(actionCount);
            for (int x = 0; x < actionCount; x++)
            {
                bytes += writer.WriteObject(TestActions[x]);
            }
            bytes += writer.WriteList(DesignInstances);
            // 27 covers the values written with Write: FILEVER (2), two fail-rate doubles (16),
            // the dynamic flag (1), the reasoner count (4) and the action count (4).
            return 27 + bytes;
        }
        #endregion
        #endregion
        #endregion
        #endregion
        #region EVRALIX.Xml.IXmlReader Members

        /// <summary>
        /// Pre-sizes the lists from the counts the main loader gathered, so XML import adds without
        /// regrowing. With no loader every capacity is 0.
        /// </summary>
        public void InitializeReader(MlReader reader)
        {
            reader.LoadedObject = this;

            ProjectLoader loader = ProjectLoader.MainLoader;
            Items.Capacity = loader?.ItemIDs.Count ?? 0;
            IoObjects.Capacity = loader?.SortedIoObjectIDs.Count ?? 0;
            AnnoObjects.Capacity = loader?.SortedAnnoObjectIDs.Count ?? 0;
            Functions.Capacity = loader?.SortedFunctionIDs.Count ?? 0;
            FailureModes.Capacity = loader?.SortedFailureModeIDs.Count ?? 0;
            Nets.Capacity = loader?.SortedNetIDs.Count ?? 0;
            Objects.Capacity = loader?.SortedObjectIDs.Count ?? 0;
            Symbols.Capacity = loader?.SymbolIDs.Count ?? 0;
            TestProcedures.Capacity = loader?.SortedTestProcedureIDs.Count ?? 0;
            Tests.Capacity = loader?.SortedTestIDs.Count ?? 0;
            TestGroups.Capacity = loader?.TestGroupIDs.Count ?? 0;
        }

        /// <summary>
        /// Dispatches top-level project nodes to their parse routines. Returns true only for a
        /// recognized name, and false for any other name and for every node once CancelPending is
        /// set.
        /// </summary>
        bool EVRALIX.Xml.IXmlReader.Import(MlReader reader, string NodeName)
        {
            if (CancelPending)
            {
                return false;
            }
            if (NodeName.Equals("DiagML_Version"))
            {
                DiagML_Version = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
            }
            else if (NodeName.Equals("Name"))
            {
                Name = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
            }
            else if (NodeName.Equals("Description"))
            {
                Description = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
            }
            else if (NodeName.Equals("Version"))
            {
                Version = reader.ReadClassData<DiagnosticVersion>(NodeName);
            }
            else if (NodeName.Equals("DesignData"))
            {
                ParseDesignData(reader, NodeName);
            }
            else if (NodeName.Equals("MaintenanceData"))
            {
                ParseMaintenanceData(reader, NodeName);
            }
            else if (NodeName.Equals("TestData"))
            {
                ParseTestData(reader, NodeName);
            }
            else if (NodeName.Equals("DiagnosticData"))
            {
                ParseDiagnosticData(reader, NodeName);
            }
            else
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Writes the project header and the design data. The maintenance, test and diagnostic
        /// sections are written as empty elements.
        /// </summary>
        public void WriteXml(XmlWriter writer)
        {
            writer.WriteStartElement("DiagML_Project");
            writer.WriteElementString("DiagML_Version", DiagML_Version);
            writer.WriteElementString("Name", Name);
            writer.WriteElementString("Description", Description);

            if (Version != null && Version.HasData)
            {
                Version.WriteXml(writer, "Version");
            }

            WriteDesignDataXml(writer);
            WriteMaintenanceDataXml(writer);
            WriteTestDataXml(writer);
            WriteDiagnosticDataXml(writer);

            writer.WriteEndElement();
        }

        /// <summary>
        /// Order written: UUT, instances, comments with data, design attributes, color labels,
        /// items, IO objects, annotations, functions and failure modes.
        /// </summary>
        public void WriteDesignDataXml(XmlWriter writer)
        {
            writer.WriteStartElement("DesignData");
            if (UUT != null && UUT.HasData)
            {
                UUT.WriteXml(writer, "UUT");
            }
            foreach (DesignInstance instance in DesignInstances)
            {
                instance.WriteXml(writer, "Instance");
            }
            foreach (DesignComments theDesignnComments in DesignComments)
            {
                if (theDesignnComments.HasData)
                {
                    theDesignnComments.WriteXml(writer, "Design_Comments");
                }
            }
            foreach (EVRALIX.Project.Design.DesignAttributes attributes in DesignAttributes)
            {
                attributes.WriteXml(writer);
            }
            if (ColorLabels != null && ColorLabels.HasData)
            {
                ColorLabels.WriteXml(writer, "ColorLabels");
            }
            foreach (Item item in Items)
            {
                item.WriteXml(writer, "Item");
            }
            foreach (IoObject ioObject in IoObjects)
            {
                ioObject.WriteXml(writer, "IoObject");
            }
            foreach (AnnoObject annoObject in AnnoObjects)
            {
                annoObject.WriteXml(writer, "AnnoObject");
            }
            foreach (Function func in Functions)
            {
                func.WriteXml(writer, "Function");
            }
            foreach (FailureMode failureMode in FailureModes)
            {
                failureMode.WriteXml(writer, "FailureMode");
            }
            writer.WriteEndElement();
        }

        public static void WriteMaintenanceDataXml(XmlWriter writer)
        {
            writer.WriteStartElement("MaintenanceData");
            writer.WriteEndElement();
        }

        public static void WriteTestDataXml(XmlWriter writer)
        {
            writer.WriteStartElement("TestData");
            writer.WriteEndElement();
        }

        public static void WriteDiagnosticDataXml(XmlWriter writer)
        {
            writer.WriteStartElement("DiagnosticData");
            writer.WriteEndElement();
        }

        /// <summary>
        /// Returns the first item in Items order whose symbol appearance carries the given
        /// Symbol_ID, or null.
        /// </summary>
        public Item FindFirstItemForSymbol(int symbolID)
        {
            foreach (Item item in Items)
            {
                if (item.Appearance != null && item.Appearance.Symbol != null)
                {
                    if (item.Appearance.Symbol.Symbol_ID == symbolID)
                    {
                        return item;
                    }
                }
            }
            return null;
        }
        #endregion
        #region Private Implementation
        #region ParseDesignData
        #region Parse Design Data String Constants
        internal static readonly string Error_DesignData = "Error - DesignData Read Error";
        #endregion
        /// <summary>
        /// Static progress hooks shared by all loads. Worker_DoWork points them at the load dialog,
        /// and LoadXML clears them after each XML load.
        /// </summary>
        public delegate void StatusLoadingDelegate(DatumType datumType);
        public delegate void SetStatusCountDelegate(DatumType datumType, int count);
        public static StatusLoadingDelegate StatusLoading { get; set; } = null;
        public static SetStatusCountDelegate SetStatusCount { get; set; } = null;
        public static StatusLoadingDelegate StatusComplete { get; set; } = null;

        /// <summary>
        /// After all design nodes are read, builds the links in dependency order: the item indexes
        /// and Objects, sorted comments and attributes for the binary searches, functions and
        /// failure modes attached to items, hierarchy data, default colors, parent links, function
        /// failure modes and object-state references.
        /// </summary>
        private void ParseDesignData(MlReader reader, string EndNode)
        {
            StatusLoading?.Invoke(DatumType.DesignData);
            reader.ReadData(ImportDesignData, EndNode, Error_DesignData);
            SetupSortedItemLists();
            DesignComments.Sort(CompareIIDByID);
            DesignAttributes.Sort(CompareIIDByID);
            UpdateFailureReferences();
            FillHierData();
            ResetDesignColors();
            FillParentItemObjects();
            FillFunctionFailureModes();
            ObjectStates.FillItemReferences();
            StatusComplete?.Invoke(DatumType.DesignData);
        }

        /// <summary>
        /// Attaches each function and failure mode to the item named by its Item_ID. When no item
        /// has that ID, the ID is tried as an object ID, and the function or failure mode ID is
        /// added to that object's list if it is not already there. IDs matching neither are
        /// ignored.
        /// </summary>
        private void UpdateFailureReferences()
        {
            foreach (Function function in Functions)
            {
                Item mappedItem;
                mappedItem = Items.Find(function.Item_ID);
                if (mappedItem == null)
                {
                    IItemObject mappedObject = FindItemOrObjectByID(function.Item_ID);
                    if (mappedObject != null)
                    {
                        if (mappedObject is ItemObject obj && !obj.FunctionIDs.Contains(function.ID))
                        {
                            obj.FunctionIDs.Add(function.ID);
                        }
                    }
                }
                else
                {
                    mappedItem.Functions.Add(function);
                }
            }

            foreach (FailureMode failure in FailureModes)
            {
                Item mappedItem;
                mappedItem = Items.Find(failure.Item_ID);
                if (mappedItem == null)
                {
                    IItemObject mappedObject = FindItemOrObjectByID(failure.Item_ID);
                    if (mappedObject != null)
                    {
                        if (mappedObject is ItemObject obj && !obj.FailureModeIDs.Contains(failure.ID))
                        {
                            obj.FailureModeIDs.Add(failure.ID);
                        }
                    }
                }
                else
                {
                    mappedItem.FailureModes.Add(failure);
                }
            }
        }

        /// <summary>
        /// Dispatches each DesignData child node and adds the matching entity flag to every
        /// attribute template it sees. It reports running counts through SetStatusCount when a
        /// listener is set.
        /// </summary>
        private bool ImportDesignData(MlReader reader, string NodeName)
        {
            if (CancelPending)
            {
                return false;
            }
            if (NodeName.Equals("UUT"))
            {
                UUT = reader.ReadClassData<UUT>(NodeName);
            }
            else if (NodeName.Equals("Instance"))
            {
                DesignInstances.Add(reader.ReadClassData<DesignInstance>(NodeName));
                SetStatusCount?.Invoke(DatumType.DesignInstances, DesignInstances.Count);
            }
            else if (NodeName.Equals("Design_Comments"))
            {
                AddDesignComments(reader.ReadClassData<DesignComments>(NodeName));
                SetStatusCount?.Invoke(DatumType.DesignComments, DesignComments.Count);
            }
            else if (NodeName.Equals("Design_Attributes"))
            {
                Project.Design.DesignAttributes designAttributes = reader.ReadClassData<Project.Design.DesignAttributes>(NodeName);
                foreach (Attr attr in designAttributes.Attributes)
                {
                    if (attr.Template != null)
                    {
                        attr.Template.Entity |= EntityType.Design;
                    }
                }
                if (designAttributes != null)
                {
                    DesignAttributes.Add(designAttributes);
                }
            }
            else if (NodeName.Equals("ColorLabels"))
            {
                reader.ReadObjectData(ColorLabels, NodeName);
                // The reported count sums the IO, net and object labels only.
                SetStatusCount?.Invoke(DatumType.ColorLabels, ColorLabels.IO_Labels.Count + ColorLabels.Net_Labels.Count + ColorLabels.Object_Labels.Count);
            }
            else if (NodeName.Equals("Item"))
            {
                Item item = reader.ReadClassData<Item>(NodeName);
                foreach (Attr attr in item.Attributes)
                {
                    if (attr.Template != null)
                    {
                        attr.Template.Entity |= EntityType.Item;
                    }
                }
                Items.Add(item);
                SetStatusCount?.Invoke(DatumType.Items, Items.Count);
            }
            else if (NodeName.Equals("IoObject"))
            {
                IoObjects.Add(reader.ReadClassData<IoObject>(NodeName));
                SetStatusCount?.Invoke(DatumType.IOObjects, IoObjects.Count);
            }
            else if (NodeName.Equals("AnnoObject"))
            {
                AnnoObjects.Add(reader.ReadClassData<AnnoObject>(NodeName));
                SetStatusCount?.Invoke(DatumType.Annotations, AnnoObjects.Count);
            }
            else if (NodeName.Equals("Function"))
            {
                Function function = reader.ReadClassData<Function>(NodeName);
                foreach (Attr attr in function.Attributes)
                {
                    if (attr.Template != null)
                    {
                        attr.Template.Entity |= EntityType.Function;
                    }
                }
                Functions.Add(function);
                SetStatusCount?.Invoke(DatumType.Functions, Functions.Count);
            }
            else if (NodeName.Equals("FailureMode"))
            {
                FailureMode failureMode = reader.ReadClassData<FailureMode>(NodeName);
                foreach (Attr attr in failureMode.Attributes)
                {
                    if (attr.Template != null)
                    {
                        attr.Template.Entity |= EntityType.FailureMode;
                    }
                }
                FailureModes.Add(failureMode);
                SetStatusCount?.Invoke(DatumType.FailureModes, FailureModes.Count);
            }
            else if (NodeName.Equals("ObjectState"))
            {
                ObjectStates.Add(reader.ReadClassData<ObjectState>(NodeName));
            }
            else if (NodeName.Equals("DesignState"))
            {
                DesignStates.Add(reader.ReadClassData<DesignState>(NodeName));
            }
            else if (NodeName.Equals("Net"))
            {
                Nets.Add(reader.ReadClassData<Net>(NodeName));
                SetStatusCount?.Invoke(DatumType.Nets, Nets.Count);
            }
            else if (NodeName.Equals("Symbol"))
            {
                Symbols.Add(reader.ReadClassData<Symbol>(NodeName));
                SetStatusCount?.Invoke(DatumType.Symbols, Symbols.Count);
            }
            else if (NodeName.Equals("AttributeDefinition"))
            {
                // NOTE: Added to ensure that outsider tool definitions go into Valuetemplates also
                ValueTemplate template = reader.ReadClassData<ValueTemplate>(NodeName);
                Attributes.FindOrAddTemplateByDefinition(template);
            }
            else if (NodeName.Equals("AggregateFailRate"))
            {
                // Read as a double node value. AggregateFailRate_Full below is read the same way.
                AggregateFailRate = reader.ReadDoubleNodeValue(NodeName);
            }
            else if (NodeName.Equals("AggregateFailRate_Full"))
            {
                AggregateFailRate_Full = reader.ReadDoubleNodeValue(NodeName);
            }
            else
            {
                return false;
            }
            return true;
        }
        #region UpdateSortedItemLists
        /// <summary>
        /// Builds both item indexes and fills Objects from every item's objects, setting each
        /// object's ParentItem. A new inner list is created and stored under both keys only when a
        /// HierID is first seen, so all items of one hierarchy share that list. Within a hierarchy
        /// the first item with a given eXpressID wins, and later ones are left out of the index.
        /// Nothing is cleared first.
        /// </summary>
        private void SetupSortedItemLists()
        {
            SortedList<int, Item> itemsByeXpressID;

            foreach (Item item in Items)
            {
                if (ItemsByHierIDAndeXpressID.TryGetValue(item.HierID, out SortedList<int, Item> et))
                {
                    itemsByeXpressID = et;
                }
                else
                {
                    itemsByeXpressID = new SortedList<int, Item>();
                    // The string key comes from the first item seen for this HierID.
                    ItemsByHierExtIDAndeXpressID.Add(item.Hier_Ext_ID, itemsByeXpressID);
                    ItemsByHierIDAndeXpressID.Add(item.HierID, itemsByeXpressID);
                }

                if (!itemsByeXpressID.ContainsKey(item.eXpressID))
                {
                    itemsByeXpressID.Add(item.eXpressID, item);
                }

                foreach (ItemObject childObj in item.Objects)
                {
                    childObj.ParentItem = item;
                    Objects.Add(childObj);
                }
            }
        }
        #endregion
        #endregion
        #region ParseMaintenanceData
        /// <summary>
        /// The sort after reading supports the binary search in FindMaintenanceProcedureByID.
        /// </summary>
        private void ParseMaintenanceData(MlReader reader, string NodeName)
        {
            StatusLoading?.Invoke(DatumType.MaintenanceData);
            reader.ReadData(ImportMaintenanceData, NodeName, Error_MaintenanceData);
            MaintenanceProcedures.Sort(CompareIIDByID);
            StatusComplete?.Invoke(DatumType.MaintenanceData);
        }

        /// <summary>
        /// Adds the Maintenance flag to the template of each procedure attribute, so
        /// FillAttributeLists can sort it into the maintenance category.
        /// </summary>
        private bool ImportMaintenanceData(MlReader reader, string NodeName)
        {
            if (CancelPending)
            {
                return false;
            }
            if (NodeName.Equals("MaintenanceProcedure"))
            {
                var procedure = reader.ReadClassData<MaintenanceProcedure>(NodeName);
                foreach (Attr attr in procedure.Attributes)
                {
                    if (attr.Template != null)
                    {
                        attr.Template.Entity |= EntityType.Maintenance;
                    }
                }

                MaintenanceProcedures.Add(procedure);
                SetStatusCount?.Invoke(DatumType.MaintenanceProcedures,MaintenanceProcedures.Count);
            }
            else
            {
                return false;
            }
            return true;
        }
        #endregion
        #region ParseTestData
        #region ParseTestData String Constants
        internal static readonly string Error_MaintenanceData = "Error - MaintenanceData Read Error";
        internal static readonly string Error_TestData = "Error - TestData Read Error";
        internal static readonly string Error_TestInterpretations = "Error - TestInterpretations Read Error";
        internal static readonly string Error_TestImplementations = "Error - TestData Implementation Read Error";
        #endregion
        /// <summary>
        /// Links tests to procedures and object views only after every test node is in.
        /// </summary>
        private void ParseTestData(MlReader reader, string NodeName)
        {
            StatusLoading?.Invoke(DatumType.TestData);
            reader.ReadData(ImportTestData, NodeName, Error_TestData);
            FillTestDetails();
            StatusLoading?.Invoke(DatumType.TestData);
            StatusComplete?.Invoke(DatumType.TestData);
        }

        /// <summary>
        /// Interpretations and Implementation are container nodes whose children are read by their
        /// own handlers. Attribute templates on tests and test groups gain the matching entity
        /// flag.
        /// </summary>
        private bool ImportTestData(MlReader reader, string NodeName)
        {
            if (CancelPending)
            {
                return false;
            }
            if (NodeName.Equals("TestProcedure"))
            {
                TestProcedures.Add(reader.ReadClassData<TestProcedure>(NodeName));
                SetStatusCount?.Invoke(DatumType.TestProcedures,TestProcedures.Count);
            }
            else if (NodeName.Equals("Test"))
            {
                var test = reader.ReadClassData<Test>(NodeName);
                foreach (Attr attr in test.Attributes)
                {
                    if (attr.Template != null)
                    {
                        attr.Template.Entity |= EntityType.Test;
                    }
                }
                Tests.Add(test);
                SetStatusCount?.Invoke(DatumType.Tests, Tests.Count);
            }
            else if (NodeName.Equals("Interpretations"))
            {
                reader.ReadData(ImportTestInterpretations, NodeName, Error_TestInterpretations);
            }
            else if (NodeName.Equals("TestGroup"))
            {
                TestGroup testGroup = reader.ReadClassData<TestGroup>(NodeName);
                foreach (Attr attr in testGroup.Attributes)
                {
                    if (attr.Template != null)
                    {
                        attr.Template.Entity |= EntityType.TestGroup;
                    }
                }
                TestGroups.Add(testGroup);
                SetStatusCount?.Invoke(DatumType.TestGroups, TestGroups.Count);
            }
            else if (NodeName.Equals("Implementation"))
            {
                reader.ReadData(ImportTestImplementation, NodeName, Error_TestImplementations);
            }
            else
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Handles Interpretation children only. Any other node name returns false.
        /// </summary>
        private bool ImportTestInterpretations(MlReader reader, string NodeName)
        {
            if (NodeName.Equals("Interpretation"))
            {
                TestInterpretations.Add(reader.ReadClassData<TestDataInterpretation>(NodeName));
            }
            else
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Implementation constraints go into their own collections. DiagnosticPostProcessing later
        /// links limits to Measurements by integer ID.
        /// </summary>
        private bool ImportTestImplementation(MlReader reader, string NodeName)
        {
            if (NodeName.Equals("Measurement"))
            {
                Measurements.Add(reader.ReadClassData<Project.Tests.Implement.Measurement>(NodeName));
            }
            else if (NodeName.Equals("Stimulus"))
            {
                Stimuli.Add(reader.ReadClassData<Stimulus>(NodeName));
            }
            else if (NodeName.Equals("Resource"))
            {
                Resources.Add(reader.ReadClassData<Resource>(NodeName));
            }
            else if (NodeName.Equals("Condition"))
            {
                Conditions.Add(reader.ReadClassData<SystemCondition>(NodeName));
            }
            else if (NodeName.Equals("Action"))
            {
                TestActions.Add(reader.ReadClassData<TestAction>(NodeName));
            }
            else
            {
                return false;
            }
            return true;
        }
        #endregion
        #region ParseDiagnosticData
        #region ParseDiagnosticData String Constants
        internal static readonly string Error_DiagnosticData = "Error - DiagnosticData Read Error";
        #endregion
        /// <summary>
        /// Exceptions from reading diagnostic data are caught and dropped here. StatusComplete is
        /// then not raised, and loading continues with whatever strategies were read.
        /// </summary>
        private void ParseDiagnosticData(MlReader reader, string NodeName)
        {
            try
            {
                StatusLoading?.Invoke(DatumType.DiagnosticData);
                reader.ReadData(ImportDiagnosticData, NodeName, Error_DiagnosticData);
                StatusComplete?.Invoke(DatumType.DiagnosticData);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// First maps each procedure ID to the test ID of the first step that calls it, then gives
        /// every procedure a Test: the mapped test when found, otherwise a new
        /// DiagnosticProcedureTest added to Tests together with its procedure. Example: a step runs
        /// procedure 12 with test 30, and since test 30 exists, procedure 12's Test becomes test
        /// 30.
        /// </summary>
        private void DiagnosticPostImport()
        {
            SortedList<int, int> procTest = new SortedList<int, int>();
            foreach (DiagnosticStrategy strategy in DiagnosticStrategies)
            {
                foreach (DiagnosticProcedure proc in strategy.DiagnosticProcedures)
                {
                    foreach (AbstractStep step in proc.DiagnosticSteps)
                    {
                        if (step.Execution.ExecutionType == ExecutionType.DiagnosticProcedure)
                        {
                            DiagnosticProcedureExecution exp = (DiagnosticProcedureExecution)step.Execution;
                            if (!procTest.ContainsKey(exp.ID))
                            {
                                procTest.Add(exp.ID, exp.TestID);
                            }
                        }
                    }
                }
            }
            foreach (DiagnosticStrategy strategy in DiagnosticStrategies)
            {
                foreach (DiagnosticProcedure proc in strategy.DiagnosticProcedures)
                {
                    int testID;
                    if (procTest.TryGetValue(proc.ID, out testID))
                    {
                        Test diagTest;
                        diagTest = Tests.FindTestByID(testID);
                        if (diagTest != null)
                        {
                            proc.Test = diagTest;
                        }
                        else
                        {
                            proc.Test = new DiagnosticProcedureTest(proc);
                            Tests.Add(proc.Test);
                            if (proc.Test.Procedure != null)
                            {
                                TestProcedures.Add(proc.Test.Procedure);
                            }
                        }
                    }
                    else
                    {
                        proc.Test = new DiagnosticProcedureTest(proc);
                        Tests.Add(proc.Test);
                        if (proc.Test.Procedure != null)
                        {
                            TestProcedures.Add(proc.Test.Procedure);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Binary-load counterpart of DiagnosticPostImport. It uses each procedure's own TestID,
        /// and a new DiagnosticProcedureTest is created when no test has that ID.
        /// </summary>
        private void DiagnosticPostRead()
        {
            foreach (DiagnosticStrategy strategy in DiagnosticStrategies)
            {
                foreach (DiagnosticProcedure proc in strategy.DiagnosticProcedures)
                {
                    int testID = proc.TestID;
                    Test diagTest = Tests.FindTestByID(testID);
                    if (diagTest != null)
                    {
                        proc.Test = diagTest;
                    }
                    else
                    {
                        proc.Test = new DiagnosticProcedureTest(proc);
                        Tests.Add(proc.Test);
                        if (proc.Test.Procedure != null)
                        {
                            TestProcedures.Add(proc.Test.Procedure);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Final link pass shared by both load paths. It creates DynamicProcedure, fills port
        /// references, sorts tests and procedures by ID, links limits and comparisons to
        /// measurements, sets step references and probabilities, records used tests, groups tests
        /// with the same name, sets net label types, and adds failure-mode-to-function back links.
        /// </summary>
        private void DiagnosticPostProcessing()
        {
            DynamicProcedure = new DynamicProcedure(this);
            PortReferences.FillReferences(this);

            Tests.Sort(new Comparison<Test>((t1, t2)=>
            {
                return t1.ID.CompareTo(t2.ID);
            }));
            TestProcedures.Sort(new Comparison<TestProcedure>((t1, t2)=>
            {
                return t1.ID.CompareTo(t2.ID);
            }));

            // Sorted before the Find calls below, which look measurements up by integer ID.
            this.Measurements.Sort();

            foreach (var test in Tests)
            {
                if (test.Procedure != null && test.Procedure.Implementation != null)
                {
                    foreach (LimitSet limitSet in test.Procedure.Implementation.LimitSets)
                    {
                        foreach (Limit limit in limitSet.Limits)
                        {
                            // An ID of 0 means no measurement, and the limit is left unlinked.
                            if (limit.MeasurementIntID != 0)
                            {
                                limit.Measurement = Measurements.Find(limit.MeasurementIntID);
                            }
                            if (limit.Comparison != null)
                            {
                                // Only arithmetic, plus-minus, binary and string comparisons that
                                // compare against a measurement with a nonzero ID are linked. The
                                // other comparison types need nothing.
                                switch (limit.Comparison.Type)
                                {
                                    case ComparisonType.Unspecified:
                                        break;
                                    case ComparisonType.Expression:
                                        break;
                                    case ComparisonType.Exists:
                                        break;
                                    case ComparisonType.Arithmetic:
                                        ComparisonArithmetic comparisonArithmetic = (ComparisonArithmetic)limit.Comparison;
                                        if (comparisonArithmetic.Comparison == ArithmeticComparisonType.Measurement && comparisonArithmetic.MeasurementIntID != 0)
                                        {
                                            comparisonArithmetic.Measurement = Measurements.Find(comparisonArithmetic.MeasurementIntID);
                                        }
                                        break;
                                    case ComparisonType.PlusMinus:
                                        ComparisonPlusMinus comparisonPlusMinus = (ComparisonPlusMinus)limit.Comparison;
                                        if (comparisonPlusMinus.Comparison == ArithmeticComparisonType.Measurement && comparisonPlusMinus.MeasurementIntID != 0)
                                        {
                                            comparisonPlusMinus.Measurement = Measurements.Find(comparisonPlusMinus.MeasurementIntID);
                                        }
                                        break;
                                    case ComparisonType.BinaryCompare:
                                        ComparisonBinaryCompare comparisonBinaryCompare = (ComparisonBinaryCompare)limit.Comparison;
                                        if (comparisonBinaryCompare.Comparison == ArithmeticComparisonType.Measurement && comparisonBinaryCompare.MeasurementIntID != 0)
                                        {
                                            comparisonBinaryCompare.Measurement = Measurements.Find(comparisonBinaryCompare.MeasurementIntID);
                                        }
                                        break;
                                    case ComparisonType.StringCompare:
                                        ComparisonStringCompare comparisonStringCompare = (ComparisonStringCompare)limit.Comparison;
                                        if (comparisonStringCompare.Comparison == ArithmeticComparisonType.Measurement && comparisonStringCompare.MeasurementIntID != 0)
                                        {
                                            comparisonStringCompare.Measurement = Measurements.Find(comparisonStringCompare.MeasurementIntID);
                                        }
                                        break;
                                }
                            }
                        }
                    }
                }
            }

            foreach (DiagnosticStrategy strategy in DiagnosticStrategies)
            {
                foreach (DiagnosticProcedure proc in strategy.DiagnosticProcedures)
                {
                    AbstractStep prior = null;
                    // Walks detection steps from last to first and passes each step its
                    // predecessor, with null for the first step.
                    for (int x = proc.DetectionSteps.Count - 1; x >= 0; x--)
                    {
                        if (x == 0)
                        {
                            prior = null;
                        }
                        else
                        {
                            prior = proc.DetectionSteps[(x - 1)];
                        }
                        proc.SetStepReferencesAndProbability(proc.DetectionSteps[x] as DiagnosticStep, prior);
                    }

                    // Every test is marked as in sequence, once for each procedure, before that
                    // procedure's test probabilities are set.
                    Tests.ForEach(new Action<Test>((T) => { T.InSequence = true;}));
                    proc.SetTestProbabilitiesToDiagnostic(false);
                    // Test IDs of test and maintenance steps are gathered first, and each ID that
                    // matches a test is then added to the procedure's UsedTests.
                    SortedIntList testIDs = new SortedIntList();
                    foreach (AbstractStep step in proc.DiagnosticSteps)
                    {
                        if (step.Execution.ExecutionType == ExecutionType.Test || step.Execution.ExecutionType == ExecutionType.MaintenanceProcedure)
                        {
                            testIDs.Add(step.Execution.TestID);
                        }
                    }
                    foreach (int testID in testIDs)
                    {
                        Test test2 = Tests.FindTestByID(testID);
                        if (test2 != null)
                        {
                            proc.UsedTests.Add(test2);
                        }
                    }
                }
            }
            BuildSameNameTestLists();
            // Net labels take the Pipe or Wire type from their IsPipe flag.
            foreach (EVRALIX.Project.Types.ColorLabel label in ColorLabels.Net_Labels)
            {
                label.LabelType = label.IsPipe ? ColorLabelType.Pipe : ColorLabelType.Wire;
            }
            // Reverses the links FillFunctionFailureModes made: each function's failure-mode IDs
            // become function IDs on those failure modes.
            foreach (Function function in Functions)
            {
                foreach (int failureID in function.FailureMode_IDs)
                {
                    FailureMode failureMode = FailureModes.Find(failureID);
                    failureMode?.Function_IDs.Add(function.ID);
                }
            }
        }

        /// <summary>Sets test to used or not used on diagnostic path.
        /// </summary>
        /// <param name="DiagProc_ID">strategy id</param>
        /// <param name="InSequence">when true sets test probabilities to 0 than sums them in sequence
        ///     when false, sets test probabilities to 0 than sums them without concern of sequence.
        /// </param>

        public void SetTestProbabilitiesToDiagnostic(int DiagProc_ID, bool InSequence)
        {
            // Every test's probability is cleared first, so tests not used by the procedure end at
            // 0.
            foreach (Test test in Tests)
            {
                test.TestProbability = 0;
            }
            if (DiagnosticStrategies.Count > 0)
            {
                // Only the first strategy is searched. Example: two test steps for test 5 with
                // probabilities 0.2 and 0.3 and InSequence false leave test 5 at 0.5.
                DiagnosticProcedure procedure = DiagnosticStrategies[0].FindProcedureByID(DiagProc_ID);
                if (procedure != null)
                {
                    Test test;
                    foreach (AbstractStep step in procedure.DiagnosticSteps.Where(step => (step.Execution != null && step.Execution.ExecutionType == ExecutionType.Test)))
                    {
                        test = ((Diagnostics.TestExecution)step.Execution).Test;
                        if (test != null)
                        {
                            if (!InSequence || test.InSequence)
                            {
                                test.TestProbability += step.StepProbability;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Sets reader.Parent to this project before reading each strategy. A Repair_Items node
        /// switches the project to dynamic procedures through the field, so UpdateRequired is not
        /// set.
        /// </summary>
        private bool ImportDiagnosticData(MlReader reader, string NodeName)
        {
            if (CancelPending)
            {
                return false;
            }
            if (NodeName.Equals("DiagnosticStrategy"))
            {
                reader.Parent = this;
                DiagnosticStrategies.Add(reader.ReadClassData<DiagnosticStrategy>(NodeName));
            }
            else if (NodeName.Equals("DiagnosticReasoner"))
            {
                string reasoner = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
                if (!string.IsNullOrWhiteSpace(reasoner))
                {
                    DiagnosticReasoners.Add(reasoner);
                }
            }
            else if (NodeName.Equals("Repair_Items"))
            {
                reader.ReadData(ImportRepairItem, NodeName, Error_RepairItem);
                _isDynamicProcedure = true;
            }
            else
            {
                return false;
            }
            return true;
        }

        #region Parse Repair_Items String Constants
        internal static readonly string Error_RepairItem = "Error - RepairItem Read Error";
        #endregion

        /// <summary>
        /// Converts the text ID to an item ID through the main loader. With no loader the value 0
        /// is added.
        /// </summary>
        public bool ImportRepairItem(MlReader reader, string NodeName)
        {
            if (NodeName.Equals("Repair_Item_ID"))
            {
                DymanicRepairItems.Add(ProjectLoader.MainLoader?.GetItemID(reader.ReadTextNodeValue(NodeName) ?? string.Empty) ?? 0);
            }
            else
            {
                return false;
            }
            return true;
        }
        #endregion
        #region ReaderPostProcessing
        /// <summary>
        /// Final step of the XML path. Integer exclusion IDs and attribute lists come first, then
        /// tests are attached to procedures, which post-processing needs before it sorts and
        /// computes probabilities.
        /// </summary>
        void EVRALIX.Xml.IXmlReaderPostProcessing.ReaderPostProcessing(MlReader reader)
        {
            CheckSystemConditions();
            FillAttributeLists();
            DiagnosticPostImport();
            DiagnosticPostProcessing();
        }

        /// <summary>
        /// Runs only when some condition's string and integer exclusion lists differ in length.
        /// Each string exclusion ID is then turned into the position LocateID returns in a list of
        /// all conditions keyed by Condition_ID. IDs it cannot find (-1) are skipped.
        /// </summary>
        private void CheckSystemConditions() // fill in the integer IDs, if necessary
        {
            bool fill = false;
            foreach (SystemCondition condition in Conditions)
            {
                if (condition.Exclusion_IDs.Count != condition.Int_Exclusion_IDs.Count)
                {
                    fill = true;
                    break;
                }
            }
            if (fill)
            {
                IDs.SortedIDHashList sortedConditions = new IDs.SortedIDHashList();
                foreach (SystemCondition condition in Conditions)
                {
                    sortedConditions.FindorAddID(condition.Condition_ID, condition);
                }
                foreach (SystemCondition condition in Conditions)
                {
                    foreach (string id in condition.Exclusion_IDs)
                    {
                        int index = sortedConditions.LocateID(id);
                        if (index != -1)
                        {
                            condition.Int_Exclusion_IDs.Add(index);
                        }
                    }
                }
            }
        }
        #endregion
        #region Diag Post-processing helper functions
        #region FillHierData
        /// <summary>
        /// Registers appearances with their hierarchy entries: each object's appearance for items
        /// with more than one object, otherwise the item's own, then IO objects, annotations and
        /// nets. After HierDataCollection.FillLists, tests with a blank Instance_ID take the
        /// top-level hierarchy's Instance_ID.
        /// </summary>
        private void FillHierData()
        {

            if (ColorLabels == null)
            {
                ColorLabels = new EVRALIX.Project.Design.ColorLabels();
            }

            foreach (Item item in Items)
            {
                if (item.Objects.Count > 1) //multiple object type
                    {
                    foreach (ItemObject childObject in item.Objects)
                    {
                        AddToHierDataList(childObject);
                    }
                }
                else
                {
                    AddToHierDataList(item);
                }
            }

            foreach (IoObject ioObj in IoObjects)
            {
                AddToHierDataList(ioObj);
            }

            foreach (AnnoObject annoObj in AnnoObjects)
            {
                AddToHierDataList(annoObj);
            }

            foreach (Net net in Nets)
            {
                AddNetToHierDataList(net);
            }

            HierDataCollection.FillLists(this);

            if (TopLevel != null)
            {
                foreach (Test test in Tests)
                {
                    if (string.IsNullOrWhiteSpace(test.Instance_ID))
                    {
                        test.Instance_ID = TopLevel.Instance_ID;
                    }
                }
            }
        }
        #endregion
        #region FillTestDetails
        /// <summary>
        /// Sorts tests, procedures and groups, then links each test to its procedure by binary
        /// search and to this project. Each object view's ShapeView becomes the first symbol view
        /// with the same ViewName.
        /// </summary>
        private void FillTestDetails()
        {
            Tests.Sort(CompareIIDByID);
            TestProcedures.Sort(CompareIIDByID);
            TestGroups.Sort();
            foreach (Test ixOTest in Tests)
            {
                TestProcedure procedure = FindTestProcedureByID(ixOTest.TestProcedure_ID);
                ixOTest.Procedure = procedure;
                ixOTest.ParentDesign = this;
                TestAppearance appearance = ixOTest.Appearance;
                if (appearance != null)
                {
                    foreach (Object_View view in appearance.ObjectViews)
                    {
                        IItemObject item = FindItemOrObjectByID(view.Item_ID, view.Object_ID);
                        if (item != null)
                        {
                            var appearance2 = item.Appearance;
                            if (appearance2 != null && appearance2.Symbol != null)
                            {
                                Symbol sym = appearance2.Symbol.Symbol;
                                if (sym != null)
                                {
                                    view.ShapeView = sym.Views.Find(symbolView => symbolView.ViewName == view.ViewName);
                                }
                            }
                        }
                    }
                }
            }
        }
        #endregion
        #region AddToHierDataList
        /// <summary>
        /// For functional objects, first links each port to its owner and adds it to the net named
        /// by its NetID, which is how nets get their ports. Then gets or creates the hierarchy
        /// entry for HierID and fills Instance_ID and Model_Ext_ID only while they are blank. An
        /// item's Hier_Ext_ID is copied onto the entry. The appearance is filed as foreground or
        /// background.
        /// </summary>
        private void AddToHierDataList(DesignObject designObject)
        {
            if (designObject == null)
            {
                return;
            }
            //--Create a container for all instance of this DesignObject in the diagnostic --
            HierData hierData;
            if (designObject is FunctionalObject fObject)
            {
                Project.IDs.SortedIIDList<Port> ports = fObject.Ports;
                if (ports != null)
                {
                    foreach (Port port in ports)
                    {
                        port.ParentObject = fObject;
                        Net port_net = Nets.Find(port.NetID);
                        if (port_net != null)
                        {
                            port_net.Ports.Add(port);
                        }
                    }
                }
            }

            hierData = HierDataCollection.AddOrReturnExisting(designObject.HierID, this);

            if (string.IsNullOrWhiteSpace(hierData.Instance_ID))
            {
                hierData.Instance_ID = designObject.Instance_ID;
            }

            if (string.IsNullOrWhiteSpace(hierData.Model_Ext_ID))
            {
                // With no matching instance this stays an empty string, which still counts as
                // blank, so the next object of the same hierarchy tries again.
                DesignInstance intst = FindInstanceByID(designObject.Instance_ID);
                hierData.Model_Ext_ID = intst?.Model_Ext_ID ?? "";
            }

            if (designObject is Item item)
            {
                if (hierData.Hier_Ext_ID != item.Hier_Ext_ID)
                {
                    hierData.Hier_Ext_ID = item.Hier_Ext_ID;
                }
            }

            ObjectAppearance appearance = designObject.Appearance;
            if (appearance != null)
            {
                appearance.ParentObject = designObject;
                if (appearance.InBackground)
                {
                    hierData.BackAnnoAppearances.Add(appearance);
                }
                else
                {
                    hierData.Appearances.Add(appearance);
                }
            }
        }
        #endregion
        #region AddNetToHierDataList
        /// <summary>
        /// Nets join their hierarchy entry only through their appearance, and a net without one is
        /// registered in no list.
        /// </summary>
        private void AddNetToHierDataList(Net net)
        {
            if (net == null)
            {
                return;
            }
            //--Create a container for all instance of this DesignObject in the diagnostic --
            HierData hierData = HierDataCollection.AddOrReturnExisting(net.HierID, this);
            if (net.Appearance != null)
            {
                net.Appearance.ParentNet = net;
                hierData.NetAppearances.Add(net.Appearance);
            }
        }
        #endregion
        #region FillFunctionFailureModes
        /// <summary>
        /// Copies each failure mode's Function_IDs onto the named functions. Unknown function IDs
        /// are skipped.
        /// </summary>
        private void FillFunctionFailureModes()
        {
            foreach (FailureMode failureMode in FailureModes)
            {
                foreach (int id in failureMode.Function_IDs)
                {
                    Function mappedFunction = Functions.Find(id);
                    mappedFunction?.FailureMode_IDs.Add(failureMode.ID);
                }
            }
        }
        #endregion
        #region FillParentItemObjects
        /// <summary>
        /// Sets failure modes and functions to their item, then each item's parent item or object.
        /// It also reassigns failure modes and functions listed on an item's objects to those
        /// objects and adds them to the item's lists. The object pass runs last, so it overrides
        /// the item assignment made by the first loops.
        /// </summary>
        private void FillParentItemObjects()
        {
            foreach (FailureMode failureMode in FailureModes)
            {
                failureMode.ParentItemObject = Items.Find(failureMode.Item_ID);
            }
            foreach (Function function in Functions)
            {
                function.ParentItemObject = Items.Find(function.Item_ID);
            }
            foreach (Item item in Items)
            {
                item.ParentItemObject = FindItemOrObjectByID(item.Parent_Item_ID, item.Parent_Object_ID);
                foreach (ItemObject obj in item.Objects)
                {
                    foreach (int id in obj.FailureModeIDs)
                    {
                        var failureMode = FailureModes.Find(id);
                        if (failureMode != null)
                        {
                            failureMode.ParentItemObject = obj;
                            item.FailureModes.Add(failureMode);
                        }
                    }
                    foreach (int id in obj.FunctionIDs)
                    {
                        var function = Functions.Find(id);
                        if (function != null)
                        {
                            function.ParentItemObject = obj;
                            item.Functions.Add(function);
                        }
                    }
                }
            }
        }
        #endregion
        #endregion
        #endregion
        #region Filename
        /// <summary>
        /// Set by the Save overloads and by the load methods, and used by ProjectName as its second
        /// fallback.
        /// </summary>
        public string Filename { get; set; }
        #endregion Filename
        #region EmbeddedFilename
        /// <summary>
        /// Target of SaveEmbeddedFormat. It is kept apart from Filename, so an embedded save does
        /// not change the project's main file.
        /// </summary>
        public string EmbeddedFilename { get; set; }
        #endregion EmbeddedFilename
        /// <summary>
        /// Resolves the filename by appending the root path to the given filename and checking if the resolved file exists in the file system.
        /// If the resolved file exists, it returns the resolved file path. Otherwise, it returns the original filename.
        /// </summary>
        /// <param name="filename">The filename to be resolved.</param>
        /// <returns>The resolved file path if it exists, otherwise the original filename.</returns>
        public string ResolvedFilename(string filename)
        {
            // Append the root path to the given filename
            string resolvedFile = Path.Combine(this.RootPath, filename);

            // Check if the resolved file exists in the file system
            if (File.Exists(resolvedFile))
            {
                // Return the resolved file path
                return resolvedFile;
            }

            // Return the original filename
            return filename;
        }
        #region Save
        /// <summary>Saves this project to the given filename.
        /// </summary>
        /// <param name="filename">the filename including directory path</param>
        /// <param name="overwritePrompt">when true prompt before overwriting an existing file</param>
        /// <param name="saveBackup">when true make a backup of the original file</param>
        /// <param name="options">the web publishing options, or null</param>
        /// <param name="owner">the window that owns the overwrite prompt</param>
        public void Save(string filename, bool overwritePrompt, bool saveBackup, WebPublishOptions options, Window owner = null)
        {
            // The options stay on the project after the save and affect every later Write, until
            // another Save overload sets them back to null.
            webPublishingOptions = options;
            Filename = filename;
            Save(overwritePrompt, saveBackup, owner);
        }
        public void Save(string filename, bool overwritePrompt, bool saveBackup, Window owner = null)
        {
            webPublishingOptions = null;
            Filename = filename;
            Save(overwritePrompt, saveBackup, owner);
        }
        public void Save(Uri uri, bool overwritePrompt, bool saveBackup, Window owner = null)
        {
            webPublishingOptions = null;
            Filename = uri.LocalPath;
            Save(overwritePrompt, saveBackup, owner);
        }
        /// <summary>
        /// This is async void, so control returns to the caller at the first await. When the
        /// overwrite prompt is shown, the file is written only after the dialog closes. A file
        /// error is reported here, since exceptions thrown here would not reach the caller.
        /// </summary>
        public async void Save(bool overwritePrompt, bool saveBackup, Window owner = null)
        {
            // An invalid path is reported and nothing is written.
            if (!FileUtil.IsValidWindowsPath(Filename))
            {
                ErrorMessages.ErrorMessage("Invalid URI " + Filename, "Error - Invalid URI");
                return;
            }

            // The prompt appears only when the file exists, overwritePrompt is true and an owner
            // is given. With no owner, confirmed stays false and nothing is written.
            bool confirmed = !File.Exists(Filename) || !overwritePrompt;
            if (!confirmed && owner != null)
            {

                Button okButton = new Button { Content = "OK", HorizontalAlignment = Avalonia.Layout.HorizontalAlignment.Right };
                Button cancelButton = new Button { Content = "Cancel", HorizontalAlignment = Avalonia.Layout.HorizontalAlignment.Right };

                Window dialog = new Window
                {
                    Title = "Overwrite Confirmation",
                    Width = 300,
                    Height = 150,
                    WindowStartupLocation = WindowStartupLocation.CenterOwner,
                    CanResize = false
                };

                StackPanel panel = new StackPanel
                {
                    Margin = new Avalonia.Thickness(20),
                    Spacing = 15,
                    Children =
                {
                    new TextBlock { Text = "Select OK to overwrite existing file.", TextWrapping = Avalonia.Media.TextWrapping.Wrap },
                    new StackPanel
                    {
                        Orientation = Avalonia.Layout.Orientation.Horizontal,
                        HorizontalAlignment = Avalonia.Layout.HorizontalAlignment.Right,
                        Spacing = 10,
                        Children = { okButton, cancelButton }
                    }
                }
                };

                dialog.Content = panel;

                // Only OK sets confirmed. Cancel or closing the window leaves it false, so the
                // save is skipped.
                okButton.Click += (_, _) => { confirmed = true; dialog.Close(); };
                cancelButton.Click += (_, _) => { dialog.Close(); };

                await dialog.ShowDialog(owner);
            }

            try
            {
            if (confirmed && !string.IsNullOrWhiteSpace(Filename))
            {
                if (File.Exists(Filename))
                {
                    if (saveBackup)
                    {
                        // The backup name is the full file name with BAK appended; for example,
                        // pump.evralix becomes pump.evralixBAK.
                        String backupFilename = Filename + "BAK";
                        if (File.Exists(backupFilename))
                        {
                            File.Delete(backupFilename);
                        }
                        File.Move(Filename, backupFilename);
                    }
                    else
                    {
                        // Without a backup the old file is deleted before the new one is created.
                        File.Delete(Filename);
                    }
                }
                // The stream starts with DatabaseVersion and the encoding's web name, both written
                // with UTF-8. The writer then switches to TextEncoding for the project object
                // itself.
                using (FileStream stream = File.Create(Filename))
                {
                    using (BufferedStream buffer = new BufferedStream(stream))
                    {
                        ProjectWriter projectWriter = new ProjectWriter(buffer, Encoding.UTF8);
                        Encoding encoding = System.Text.Encoding.GetEncoding(TextEncoding) ?? Encoding.UTF8;
                        projectWriter.Write(DatabaseVersion);
                        projectWriter.WriteString(encoding.WebName);
                        projectWriter.TextEncoding = encoding;
                        projectWriter.WriteObject(this);
                        buffer.Close();
                    }
                }
                // For example, pump.evralix is moved to pump.evralixTMP, and the GZip output is
                // written under pump.evralix.
                string tempFilename = Filename + "TMP";
                // Two passes: the uncompressed data is written under the final name, renamed to
                // the TMP name, and compressed back into the final name.
                File.Move(Filename, tempFilename);
                // now create a compressed file
                using (FileStream infile = File.Open(tempFilename, FileMode.Open))
                {
                    using (FileStream outFile = File.Create(Filename))
                    {
                        using (GZipStream Compress = new GZipStream(outFile, CompressionMode.Compress))
                        {
                            infile.CopyTo(Compress);
                        }
                    }
                }
                // now remove temp file
                try
                {
                    // Failure to delete the temporary file is ignored, so the save still counts as
                    // done.
                    File.Delete(tempFilename);
                }
                catch
                {

                }
            }
            }
            catch (Exception ex)
            {
                // Errors are shown to the user here, since this async void method cannot pass an
                // exception to its caller.
                ErrorMessages.ErrorMessage(ex, "Error - File Save Error");
            }
        }
        /// <summary>
        /// Stores the target in EmbeddedFilename and leaves Filename unchanged.
        /// </summary>
        public void SaveEmbeddedFormat(string filename, bool overwritePrompt, bool saveBackup, WorkbenchDiagnostic diagnostic, Window owner = null)
        {
            EmbeddedFilename = filename;
            SaveEmbeddedFormat(overwritePrompt, saveBackup, diagnostic, owner);
        }
        public void SaveEmbeddedFormat(Uri uri, bool overwritePrompt, bool saveBackup, WorkbenchDiagnostic diagnostic, Window owner = null)
        {
            EmbeddedFilename = uri.LocalPath;
            SaveEmbeddedFormat(overwritePrompt, saveBackup, diagnostic, owner);
        }
        /// <summary>
        /// Same flow as Save with three differences: maintenance procedures are assigned to fault
        /// groups first, the target directory is created if needed, and the project is written with
        /// WriteEmbeddedObject with the diagnostic as writer Context, which WriteEmbeddedFormat
        /// requires.
        /// </summary>
        public async void SaveEmbeddedFormat(bool overwritePrompt, bool saveBackup, WorkbenchDiagnostic diagnostic, Window owner = null)
        {
            AssignMaintenanceProceduresToFaultGroups();

            if (!FileUtil.IsValidWindowsPath(EmbeddedFilename))
            {
                ErrorMessages.ErrorMessage("Invalid URI " + EmbeddedFilename, "Error - Invalid URI");
                return;
            }

            bool confirmed = !File.Exists(EmbeddedFilename) || !overwritePrompt;
            if (!confirmed && owner != null)
            {

                Button okButton = new Button { Content = "OK", HorizontalAlignment = Avalonia.Layout.HorizontalAlignment.Right };
                Button cancelButton = new Button { Content = "Cancel", HorizontalAlignment = Avalonia.Layout.HorizontalAlignment.Right };

                Window dialog = new Window
                {
                    Title = "Overwrite Confirmation",
                    Width = 300,
                    Height = 150,
                    WindowStartupLocation = WindowStartupLocation.CenterOwner,
                    CanResize = false
                };

                StackPanel panel = new StackPanel
                {
                    Margin = new Avalonia.Thickness(20),
                    Spacing = 15
                };

                panel.Children.Add(new TextBlock { Text = "Select OK to overwrite existing file.", TextWrapping = Avalonia.Media.TextWrapping.Wrap });
                panel.Children.Add(new StackPanel
                {
                    Orientation = Avalonia.Layout.Orientation.Horizontal,
                    HorizontalAlignment = Avalonia.Layout.HorizontalAlignment.Right,
                    Spacing = 10,
                    Children = { okButton, cancelButton }
                });

                dialog.Content = panel;

                okButton.Click += (_, _) => { confirmed = true; dialog.Close(); };
                cancelButton.Click += (_, _) => { dialog.Close(); };

                await dialog.ShowDialog(owner);
            }

            try
            {
            if (confirmed && !string.IsNullOrWhiteSpace(EmbeddedFilename))
            {
                if (File.Exists(EmbeddedFilename))
                {
                    if (saveBackup)
                    {
                        string backupFilename = EmbeddedFilename + "BAK";
                        
                        if (File.Exists(backupFilename))
                        {
                            File.Delete(backupFilename);
                        }
                        File.Move(EmbeddedFilename, backupFilename);
                    }
                    else
                    {
                        File.Delete(EmbeddedFilename);
                    }
                }
                // GetDirectoryName returns null for a root path, and no directory is created then.
                string parts = Path.GetDirectoryName(EmbeddedFilename);
                if (parts != null)
                {
                    if (!Directory.Exists(parts))
                    {
                        Directory.CreateDirectory(parts);
                    }
                }
                using (FileStream stream = File.Create(EmbeddedFilename))
                {
                    using (BufferedStream buffer = new BufferedStream(stream))
                    {
                        ProjectWriter projectWriter = new ProjectWriter(buffer, Encoding.UTF8);
                        Encoding encoding = System.Text.Encoding.GetEncoding(TextEncoding) ?? Encoding.UTF8;
                        projectWriter.Write(DatabaseVersion);
                        projectWriter.WriteString(encoding.WebName);
                        projectWriter.TextEncoding = encoding;
                        projectWriter.Context = diagnostic;
                        projectWriter.WriteEmbeddedObject(this);
                        buffer.Close();
                    }
                }
                string tempFilename = EmbeddedFilename + "TMP";
                File.Move(EmbeddedFilename, tempFilename);
                // now create a compressed file
                using (FileStream infile = File.Open(tempFilename, FileMode.Open))
                {
                    using (FileStream outFile = File.Create(EmbeddedFilename))
                    {
                        using (GZipStream Compress = new GZipStream(outFile, CompressionMode.Compress))
                        {
                            infile.CopyTo(Compress);
                        }
                    }
                }
                // now remove temp file
                try
                {
                    File.Delete(tempFilename);
                }
                catch
                {

                }
            }
            }
            catch (Exception ex)
            {
                ErrorMessages.ErrorMessage(ex, "Error - File Save Error");
            }
        }
        #endregion
        #region Load
        #region LoadWithWorkerThread
        /// <summary>
        /// Runs on the worker thread. It points the static progress hooks at the load dialog, loads
        /// the file given as the argument, and puts the project or null in Result. It then removes
        /// itself from the worker's DoWork so that reusing the worker does not run it twice, and
        /// flags cancellation when CancelPending is set.
        /// </summary>
        private static void Worker_DoWork(object sender, DoWorkEventArgs e)
        {
            if (LoadDialog != null)
            {
                ProjectData.StatusLoading = LoadDialog.SetStatusLoading;
                ProjectData.StatusComplete = LoadDialog.SetStatusComplete;
                SetStatusCount = LoadDialog.SetStatusCount;
            }

            if (e.Argument is String uriFilename)
            {
                e.Result = LoadDiagML(uriFilename);
                if (LoadDialog != null && LoadDialog.Worker != null)
                {
                    LoadDialog.Worker.DoWork -= Worker_DoWork;
                }
                if (CancelPending)
                {
                    e.Cancel = true;
                }
            }
        }
        #region PromptAndLoadDiagML
        /// <summary>
        /// Async void, so it returns to the caller at the first await. It clears the previous
        /// dialog and callback, asks for a file, then shows the load options dialog. It then shows
        /// a LoadDialog and starts the worker with the chosen path. A missing owner or top level,
        /// no file chosen, or cancelling the options dialog ends it without loading.
        /// </summary>
        public static async void PromptAndLoadDiagML(string caption, string initialDirectory, BackgroundWorker worker, Window owner = null)
        {
            if (callback != null)
            {
                callback = null;
            }
            if (LoadDialog != null)
            {
                LoadDialog = null;
            }

            if (owner == null) return;
            Avalonia.Controls.TopLevel topLevel = Avalonia.Controls.TopLevel.GetTopLevel(owner);
            if (topLevel == null) return;

            var storageProvider = topLevel.StorageProvider;
            var options = new FilePickerOpenOptions
            {
                Title = caption,
                AllowMultiple = false,
                SuggestedStartLocation = await topLevel.StorageProvider.TryGetFolderFromPathAsync(new Uri(initialDirectory)),
                FileTypeFilter = new List<FilePickerFileType>
                {
                    new FilePickerFileType("DiagML files")
                    {
                        Patterns = new List<string> { "*.diagml" }
                    },
                    new FilePickerFileType("All files")
                    {
                        Patterns = new List<string> { "*.*" }
                    }
                }
            };

            var files = await storageProvider.OpenFilePickerAsync(options);

            if (files == null || files.Count == 0) return;

            // Only the first chosen file is used, because AllowMultiple is false.
            string DiagMLFilename = files[0].Path.LocalPath;

            bool leaveOpen = false;
            var leaveOpenCheckBox = new CheckBox
            {
                Content = "Leave open after loading",
                IsChecked = false,
                Margin = new Avalonia.Thickness(0, 0, 0, 5)
            };

            Button okButton = new Button { Content = "OK", HorizontalAlignment = Avalonia.Layout.HorizontalAlignment.Right };
            Button cancelButton = new Button { Content = "Cancel", HorizontalAlignment = Avalonia.Layout.HorizontalAlignment.Right };

            bool loadConfirmed = false;
            var optionsDialog = new Window
            {
                Title = "Load Options",
                Width = 300,
                Height = 160,
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                CanResize = false
            };

            var optionsPanel = new StackPanel
            {
                Margin = new Avalonia.Thickness(20),
                Spacing = 10,
                Children =
                {
                    leaveOpenCheckBox,
                    new StackPanel
                    {
                        Orientation = Avalonia.Layout.Orientation.Horizontal,
                        HorizontalAlignment = Avalonia.Layout.HorizontalAlignment.Right,
                        Spacing = 10,
                        Children = { okButton, cancelButton }
                    }
                }
            };

            optionsDialog.Content = optionsPanel;

            okButton.Click += (_, _) =>
            {
                leaveOpen = leaveOpenCheckBox.IsChecked ?? false;
                loadConfirmed = true;
                optionsDialog.Close();
            };

            cancelButton.Click += (_, _) =>
            {
                optionsDialog.Close();
            };

            await optionsDialog.ShowDialog(owner);

            if (!loadConfirmed)
            {
                return;
            }

            LoadDialog = new EVRALIX.Views.LoadDialog(DiagMLFilename) { LeaveOpen = leaveOpen };
            LoadDialog.Show();
            // Keeps the dialog's paint callback in the static field that the next prompt clears.
            callback = new CallBackPaint(LoadDialog.CallbackPaint);

            try
            {
                // Cancellation must be enabled before the run. Worker_DoWork reports cancellation
                // when CancelPending is set.
                worker.WorkerSupportsCancellation = true;
                worker.DoWork += Worker_DoWork;
                LoadDialog.Worker = worker;
                worker.RunWorkerAsync(DiagMLFilename);
            }
            catch (Exception ex)
            {
                ErrorMessages.ErrorMessage(ex, "Load DiagML Error");
            }
        }

        /// <summary>
        /// Static paint callback, shared by every load and reset at the start of each prompt.
        /// </summary>
        private delegate void CallBackPaint();
        private static CallBackPaint callback;
        #endregion
        #endregion
        #region LoadDiagML
        /// <summary>
        /// Reports any error and returns null, and sets Filename only on success.
        /// </summary>
        public static ProjectData LoadDiagML(string filename)
        {
            ProjectData loaded = null;
            try
            {
                loaded = LoadXML(filename);
                if (loaded != null)
                {
                    loaded.Filename = filename;
                }
            }
            catch (Exception ex)
            {
                ErrorMessages.ErrorMessage(ex, "Load DiagML Error");
            }
            return loaded;
        }
        #endregion
        #region Serialized Load
        public static ProjectData Load(Uri uri)
        {
            return Load(uri.LocalPath);
        }

        /// <summary>
        /// Decompresses the GZip stream, reads and discards DatabaseVersion, reads the encoding
        /// name, then reads the project, whose Read rebuilds all links. A missing file, an unknown
        /// encoding name or a read error is reported, and the method returns null. After a
        /// successful open, GC.Collect is called twice.
        /// </summary>
        public static ProjectData Load(string filename)
        {
            ProjectData loaded = null;
            try
            {
                if (File.Exists(filename))
                {
                    using (FileStream infile = File.Open(filename, FileMode.Open))
                    {
                        using (BufferedStream input = new BufferedStream(infile))
                        {
                            // leaveOpen is true for the GZip stream. The outer using blocks still
                            // close the buffered and file streams.
                            using (GZipStream Compress = new GZipStream(input, CompressionMode.Decompress, true))
                            {
                                ProjectReader reader = new ProjectReader(Compress, System.Text.Encoding.UTF8);
                                reader.ReadInt16();
                                Encoding encoding = System.Text.Encoding.GetEncoding(reader.ReadString()) ?? Encoding.UTF8;
                                reader.TextEncoding = encoding;
                                loaded = reader.ReadObject<ProjectData>(true);
                                if (loaded != null)
                                {
                                    loaded.Filename = filename;
                                }
                                Compress.Close();
                            }
                        }
                    }
                    GC.Collect();
                    GC.Collect();
                }
                else
                {
                    ErrorMessages.ErrorMessage("Unable to locate file " + filename, "Error - File Open Error");
                }
            }
            catch (Exception ex)
            {
                ErrorMessages.ErrorMessage(ex, "Error - File Open Error");
            }
            return loaded;
        }
        #endregion
        #region Serialized Load without Errors
        /// <summary>
        /// Same steps as Load, but a missing file or any failure gives null with no message.
        /// </summary>
        public static ProjectData LoadWithoutErrors(string filename)
        {
            ProjectData loaded = null;
            try
            {
                if (File.Exists(filename))
                {
                    using (FileStream infile = File.Open(filename, FileMode.Open))
                    {
                        using (BufferedStream input = new BufferedStream(infile))
                        {
                            using (GZipStream Compress = new GZipStream(input, CompressionMode.Decompress, true))
                            {
                                ProjectReader reader = new ProjectReader(Compress, System.Text.Encoding.UTF8);
                                reader.ReadInt16();
                                Encoding encoding = System.Text.Encoding.GetEncoding(reader.ReadString()) ?? Encoding.UTF8;
                                reader.TextEncoding = encoding;
                                loaded = reader.ReadObject<ProjectData>(true);
                                if (loaded != null)
                                {
                                    loaded.Filename = filename;
                                }
                                Compress.Close();
                            }
                        }
                    }
                    GC.Collect();
                    GC.Collect();
                }
            }
            catch
            {

            }
            return loaded;
        }
        #endregion
        #region Uni-code XML load
        /// <summary>
        /// Clears CancelPending before loading and clears the static progress hooks after it, so
        /// the next load starts with no listeners.
        /// </summary>
        public static ProjectData LoadXML(string filename)
        {
            ProjectLoader p = new ProjectLoader();
            CancelPending = false;
            ProjectData project = p.LoadProject(filename);
            StatusLoading = null;
            StatusComplete = null;
            SetStatusCount = null;
            return project;
        }
        #endregion
        #endregion
        #region FindTopLevelHierData
        /// <summary>
        /// Uses hierarchy ID 1000 and creates the entry when it is missing, so reading this
        /// property can add to HierDataCollection.
        /// </summary>
        public HierData TopLevel
        {
            get => HierDataCollection.AddOrReturnExisting(1000, this);
        }
        #endregion
        #region ToString
        /// <summary>
        /// Prefers the top-level hierarchy's name and falls back to Name only when that entry is
        /// null.
        /// </summary>
        public override string ToString()
        {
            var data = TopLevel;
            return data != null ? data.Name : Name;
        }
        #endregion
        #region GetSuspectItems
        /// <summary>
        /// Lists items, and for items with more than one object also each object, whose appearance
        /// status is Isolated, PartiallyGood or PrimarySuspect. The result reflects the last status
        /// painting.
        /// </summary>
        public List<IItemObject> GetSuspectItems()
        {
            List<IItemObject> list = new List<IItemObject>();
            foreach (Item item in Items)
            {
                AddToListAsRequired(list, item);
                if (item.Objects.Count > 1)
                {
                    foreach (ItemObject obj in item.Objects)
                    {
                        AddToListAsRequired(list, obj);
                    }
                }
            }
            return list;
        }

        /// <summary>
        /// Objects without an appearance are never listed.
        /// </summary>
        private static void AddToListAsRequired(List<IItemObject> list, IItemObject iItemObject)
        {
            if (iItemObject.Appearance != null)
            {
                ObjectStatus status = iItemObject.Appearance.ObjectStatus;
                if (status == ObjectStatus.Isolated || status == ObjectStatus.PartiallyGood || status == ObjectStatus.PrimarySuspect)
                {
                    list.Add(iItemObject);
                }
            }
        }

        #endregion
        #region FindHierIDByExtID
        /// <summary>
        /// Delegates to the hierarchy collection, which maps external hierarchy IDs to numeric
        /// ones.
        /// </summary>
        public int FindHierIDByExtID(string HierExtID)
        {
            return HierDataCollection.FindHierIDByExtID(HierExtID);
        }
        #endregion
        #region GetAttributeValue
        /// <summary>
        /// Defaults to ItemContext.Object, which reads the attribute from the object itself.
        /// </summary>
        public object GetAttributeValue(string attributeName, IInfoObject infoObject)
        {
            // Reads the attribute from the object itself rather than from its repair item.
            return GetAttributeValue(attributeName, infoObject, ItemContext.Object);
        }
        /// <summary>
        /// Returns the value of an attribute for a given info object.
        /// </summary>
        /// <param name="attributeName">The name of the attribute.</param>
        /// <param name="infoObject">The info object to retrieve the attribute value from.</param>
        /// <param name="context">The context in which the attribute value should be retrieved.</param>
        /// <returns>The value of the attribute.</returns>
        public object GetAttributeValue(string attributeName, IInfoObject infoObject, Project.Info.ItemContext context)
        {
            // Initialize the targetObject variable.
            IInfoObject targetObject;

            // Determine the target object based on the type of infoObject.
            if (infoObject is IItemObject iitemObject)
            {
                // If the context is Object, the target object is the infoObject itself.
                // Otherwise, the target object is the repair item of the IItemObject.
                targetObject = context == ItemContext.Object ? infoObject : this.GetRepairItem(iitemObject);
            }
            else if (infoObject is FaultGroup || infoObject is FaultGroupRepairItemHashList)
            {
                // If the infoObject is of type FaultGroup or FaultGroupRepairItemHashList,
                // set the target object to null.
                targetObject = null;
            }
            else
            {
                // For all other types of infoObject, the target object is the infoObject itself.
                targetObject = infoObject;
            }

            // Return the attribute value of the target object, if it exists.
            return targetObject?.Attributes.FindAttributeValueByName(attributeName);
        }
        #endregion
        #region GetTestByName
        /// <summary>
        /// Sorts tests into buckets by name hash, keeping the bucket list sorted by hash through
        /// binary-search insertion. In buckets with more than one test, each pair with equal names
        /// is linked both ways through SameNameTests. Tests whose names share a hash but differ are
        /// not linked, because of the Equals check. Example: A and B named "Vout" and C named "Iin"
        /// give A→B and B→A, and C gets nothing.
        /// </summary>
        private void BuildSameNameTestLists()
        {
            List<TestHatch> hatches = new List<TestHatch>();
            foreach (Test test in Tests)
            {
                int hash = test.Name.GetHashCode();
                int first = 0;
                int index;
                int high = hatches.Count;
                int last = high;
                while (first < last)
                {
                    index = first + (last - first) / 2;
                    if (hatches[index].HashCode < hash)
                    {
                        first = index + 1;
                    }
                    else
                    {
                        last = index;
                    }
                }
                if (first < high && hatches[first].HashCode == hash)
                {
                    hatches[first].Tests.Add(test);
                }
                else
                {
                    hatches.Insert(first, new TestHatch(test));
                }
            }
            foreach (TestHatch hatch in hatches)
            {
                if (hatch.Tests.Count != 1)
                {
                    foreach (Test testA in hatch.Tests)
                    {
                        foreach (Test testB in hatch.Tests)
                        {
                            if (!ReferenceEquals(testA, testB) && testA.Name.Equals(testB.Name))
                            {
                                testA.SameNameTests.Add(testB);
                            }
                        }
                    }
                }
            }
        }
        #endregion
        #region Testhatch
        /// <summary>
        /// One hash bucket for BuildSameNameTestLists. The hash is computed once, from the first
        /// test's name.
        /// </summary>
        private class TestHatch
        {
            public TestHatch(Test test)
            {
                this.Tests.Add(test);
                HashCode = test.Name.GetHashCode();
            }
            public int HashCode { get; private set; }
            public List<Test> Tests { get; private set; } = new List<Test>();
        }
        #endregion
        #region ItemList
        /// <summary>
        /// Pairs an item or object with a list of child entries. HasChildren is true only when that
        /// list exists and holds at least one entry.
        /// </summary>
        private class ItemList
        {
            internal ItemList(IItemObject Item)
            {
                this.Item = Item;
                Children = new List<object>();
            }
            internal IItemObject Item;
            internal List<object> Children;
            internal bool HasChildren => Children != null && Children.Count > 0;
        }
        #endregion
        #region SuspectItem
        /// <summary>
        /// Sets Item again after the base constructor has already stored the same value.
        /// </summary>
        private class SuspectItem : ItemList
        {
            internal SuspectItem(IItemObject Item) : base(Item)
            {
                this.Item = Item;
            }
        }
        #endregion
        #region ProcedureTest
        /// <summary>
        /// Pairs a procedure ID with a test ID. Both are set in the constructor and can be changed
        /// later.
        /// </summary>
        private class ProcedureTest
        {
            #region ProcedureID
            public int ProcedureID
            {
                get; set;
            }
            #endregion
            #region TestID
            public int TestID
            {
                get; set;
            }
            #endregion
            public ProcedureTest(int procedureID, int testID)
            {
                this.ProcedureID = procedureID;
                this.TestID = testID;
            }
        }
        #endregion
    }
}
