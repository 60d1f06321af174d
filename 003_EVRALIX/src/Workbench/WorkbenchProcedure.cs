/*
 * Holds the workbench settings for one diagnostic procedure and tracks whether they need saving:
 * its ID, name, description, object scripts, fault groups, defaults and results reference. The
 * tracked setters set UpdateRequired only when the value changes. The child collections'
 * UpdateStateChanged events feed Member_UpdateStateChanged, so a change below also marks this
 * procedure, and that raises this object's own UpdateStateChanged for the owning collection and
 * strategy. While XML is read, Import is called once per child node name. WriteXml writes a
 * Procedure element that holds the ID, Name, FaultGroups, UseStrategyDefaults and ResultRefID
 * nodes, and lets the scripts and defaults write their own parts. ResetUpdateRequired clears the
 * flags after a save, and Dispose detaches every subscription.
 */
using System;
using System.Collections.Generic;
using EVRALIX.Xml;
using System.Xml;
using EVRALIX.Project.Maintenance;
using EVRALIX.Project.Scripting;
using EVRALIX.Project.IDs;
using EVRALIX.Workbench.Defaults;

namespace EVRALIX.Workbench
{
    public sealed class WorkbenchProcedure : IXmlReader, IDisposable
    {
        #region Events

        /// <summary>
        /// Raised on every assignment to UpdateRequired, even one that does not change the value.
        /// The owning WorkbenchProcedureCollection and WorkbenchStrategy subscribe to it.
        /// </summary>
        public event EventHandler UpdateStateChanged;
        private void OnUpdateStateChanged(EventArgs e)
        {
            if (UpdateStateChanged != null)
                UpdateStateChanged(this, e);
        }

        #endregion Events

        #region Properties

        /// <summary>
        /// Only a real change sets UpdateRequired. The owning collection finds procedures by a
        /// binary search on this ID and placed this one by its ID when it was added.
        /// </summary>
        public int ID
        {
            get
            {
                return id;
            }
            set
            {
                if (id != value)
                {
                    id = value;
                    UpdateRequired = true;
                }
            }
        }
        int id;

        /// <summary>
        /// The constructors and Import write the field directly, so loading or building a procedure
        /// does not mark it as needing an update.
        /// </summary>
        public string Name
        {
            get
            {
                return name;
            }
            set
            {
                if (name != value)
                {
                    name = value;
                    UpdateRequired = true;
                }
            }
        }
        string name = string.Empty;

        public string Description
        {
            get
            {
                return _description;
            }
            set
            {
                if (_description != value)
                {
                    _description = value;
                    UpdateRequired = true;
                }
            }
        }
        string _description = string.Empty;

        /// <summary>
        /// Both constructors subscribe to this collection's UpdateStateChanged, so edits to the
        /// scripts mark this procedure as needing an update.
        /// </summary>
        public Project.Scripting.ObjectScriptCollection ObjectScripts { get; set; } = new();

        /// <summary>
        /// Connect to the defaults structure?
        /// </summary>
        public bool UseStrategyDefaults
        {
            get
            {
                return _useStrategyDefaults;
            }
            set
            {
                if (_useStrategyDefaults != value)
                {
                    _useStrategyDefaults = value;
                    UpdateRequired = true;
                }
            }
        }
        /// <summary>
        /// Both constructors set this to true before any XML is read, so a file with no
        /// UseStrategyDefaults node keeps the strategy defaults switched on.
        /// </summary>
        bool _useStrategyDefaults;

        /// <summary>
        /// WriteXml writes this as a single FaultGroups element with each group's own element
        /// inside it.
        /// </summary>
        public FaultGroupCollection FaultGroups { get; set; } = new();


        /// <summary>
        /// Strategy default information
        /// </summary>
        public DiagnosticDefaults Defaults { get; set; } = new();
        
        /// <summary>
        /// Persisted under the node name ResultRefID, not under the property name.
        /// </summary>
        public int ResultsReferenceID
        {
            get
            {
                return _resultsReferenceID;
            }
            set
            {
                if (_resultsReferenceID != value)
                {
                    _resultsReferenceID = value;
                    UpdateRequired = true;
                }
            }
        }
        int _resultsReferenceID;

        internal FaultGroupCollection OldFaultGroups { get; set; }

        /// <summary>
        /// Links the design-time procedure. When the local name or description is null or
        /// whitespace, the setter copies in the design's value; text that is already set is kept. A
        /// null design leaves those blank fields as empty strings. Unlike the other setters, this
        /// one does not set UpdateRequired.
        /// </summary>
        public EVRALIX.Project.Diagnostics.DiagnosticProcedure DesignProcedure
        {
            get
            {
                return _designProcedure;
            }
            set
            {
                if (_designProcedure == value)
                    return;
                _designProcedure = value;
                if (string.IsNullOrWhiteSpace(name))
                    this.name = _designProcedure?.Name ?? string.Empty;
                if (string.IsNullOrWhiteSpace(_description))
                    _description = _designProcedure?.Description ?? string.Empty;
            }
        }
        EVRALIX.Project.Diagnostics.DiagnosticProcedure _designProcedure;

        #endregion Properties

        #region Update Management

        /// <summary>
        /// Any assignment, true or false, raises UpdateStateChanged. The parents react by setting
        /// their own flag to true.
        /// </summary>
        public bool UpdateRequired
        {
            get
            {
                return updateRequired;
            }
            set
            {
                updateRequired = value;
                OnUpdateStateChanged(EventArgs.Empty);
            }
        }
        bool updateRequired = false;

        /// <summary>
        /// Writes the field, not the property, so clearing raises no UpdateStateChanged. It then
        /// resets the script and fault-group flags.
        /// </summary>
        public void ResetUpdateRequired()
        {
            updateRequired = false;
            ObjectScripts.ResetUpdateRequired();
            FaultGroups.ResetUpdateRequired();
        }

        /// <summary>
        /// WorkbenchStrategy sets this when it builds procedures from a design strategy and when it
        /// imports them from XML.
        /// </summary>
        public WorkbenchStrategy ParentStrategy { get; set; }
        #endregion Update Management

        #region Old Faults

        /// <summary>
        /// Groups fault groups under a failure ID, split into an old list and a new list. The
        /// three-argument constructor puts the given group into just one of the two lists, chosen
        /// by isOld.
        /// </summary>
        private class FailureList : IID
        {
            public int ID { get; set; }
            public string Name { get; set; } = string.Empty;
            public int ParentStrategy { get; private set; }
            public int ParentProcedure { get; private set; }

            public SortedIIDListBase<FaultGroup> OldFaultGroups { get; private set; } = new();
            public SortedIIDListBase<FaultGroup> NewFaultGroups { get; private set; } = new();

            public FailureList()
            {
            }

            public FailureList(int failure, FaultGroup faultGroup, bool isOld)
            {
                ID = failure;
                Name = string.Empty;
                OldFaultGroups = new SortedIIDListBase<FaultGroup>();
                NewFaultGroups = new SortedIIDListBase<FaultGroup>();
                if (isOld)
                    OldFaultGroups.Add(faultGroup);
                else
                    NewFaultGroups.Add(faultGroup);
            }
        }
        #endregion Old Faults

        #region Representation

        /// <summary>
        /// Marks that the design still has this procedure.
        /// WorkbenchStrategyCollection.InitializeAsRequired clears the mark first,
        /// WorkbenchProcedureCollection.InitializeAsRequired sets it, and ClearNotFound removes any
        /// procedure whose mark is still false.
        /// </summary>
        internal bool found = false;

        #endregion Representation

        #region Constructor / Destructor

        /// <summary>
        /// The procedure must not be null, because its ID is read directly. The DesignProcedure
        /// setter runs first and may fill the description from the design. ID and name are then
        /// written straight to the fields, so a freshly built procedure is not flagged for update.
        /// </summary>
        public WorkbenchProcedure(EVRALIX.Project.Diagnostics.DiagnosticProcedure procedure)
        {
            DesignProcedure = procedure;
            id = procedure.ID;
            name = procedure.Name;

            ObjectScripts.UpdateStateChanged += Member_UpdateStateChanged;
            FaultGroups.UpdateStateChanged += Member_UpdateStateChanged;
            OldFaultGroups = null;
            Defaults.UpdateStateChanged += Member_UpdateStateChanged;
            _useStrategyDefaults = true;
        }

        /// <summary>
        /// Leaves every value empty or zero for Import to fill, with strategy defaults switched on.
        /// </summary>
        public WorkbenchProcedure()
        {
            id = 0;
            name = string.Empty;
            _description = string.Empty;
            ObjectScripts.UpdateStateChanged += Member_UpdateStateChanged;
            FaultGroups.UpdateStateChanged += Member_UpdateStateChanged;
            OldFaultGroups = null;
            Defaults.UpdateStateChanged += Member_UpdateStateChanged;
            _useStrategyDefaults = true;
        }

        /// <summary>
        /// Pairs an object ID with its scripts. The two-argument constructor starts the list with
        /// that single script.
        /// </summary>
        private class ScritedObjectList : IID
        {
            public int ID { get; set; }
            public string Name { get; set; } = string.Empty;

            public List<ObjectScript> Scripts { get; private set; } = new();

            public ScritedObjectList()
            {
            }
            public ScritedObjectList(int objectID, ObjectScript objectScript)
            {
                ID = objectID;
                Name = string.Empty;
                Scripts = new List<ObjectScript>(1) { objectScript };
            }
        }
        /// <summary>
        /// One handler shared by the scripts, the fault groups and the defaults: a change in any of
        /// them marks this procedure, which then raises UpdateStateChanged to its parents.
        /// </summary>
        private void Member_UpdateStateChanged(object sender, EventArgs e)
        {
            UpdateRequired = true;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Removes every outside subscriber first, so nothing is notified during teardown. It then
        /// unsubscribes from each child before disposing it. When disposing is false, the method
        /// does nothing.
        /// </summary>
        public void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (UpdateStateChanged != null)
                    foreach (var del in UpdateStateChanged.GetInvocationList())
                        UpdateStateChanged -= (EventHandler)del;
                ObjectScripts.UpdateStateChanged -= Member_UpdateStateChanged;
                ObjectScripts.Dispose();
                FaultGroups.UpdateStateChanged -= Member_UpdateStateChanged;
                FaultGroups.Dispose();
                Defaults.UpdateStateChanged -= Member_UpdateStateChanged;
                Defaults.Dispose();
            }
        }

        #endregion Constructor / Destructor

        #region Communication Functions

        /// <summary>
        /// Handles one child node of a Procedure element. It returns false for node names it does
        /// not recognise, so the reader can handle them. Names are matched case-sensitively. Values
        /// go straight into the fields, so loading sets no update flag in this object.
        /// </summary>
        public bool Import(MlReader reader, string NodeName)
        {
            if (NodeName.Equals("ID"))
                id = reader.ReadIntNodeValue(NodeName);
            else if (NodeName.Equals("Name"))
                name = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
            else if (NodeName.Equals("FaultGroups"))
                reader.ReadObjectData(FaultGroups, NodeName);
            else if (NodeName.Equals("ObjectScripts"))
                reader.ReadObjectData(ObjectScripts, NodeName);
            else if (NodeName.Equals("UseStrategyDefaults"))
                _useStrategyDefaults = reader.ReadBooleanNodeValue(NodeName);
            else if (NodeName.Equals("Defaults"))
                reader.ReadObjectData(Defaults, NodeName);
            else if (NodeName.Equals("ResultRefID"))
                _resultsReferenceID = reader.ReadIntNodeValue(NodeName);
            else
                return false;
            return true;
        }

        /// <summary>
        /// Writes the names Import recognises, in this order: ID, Name, FaultGroups, object
        /// scripts, UseStrategyDefaults, defaults, ResultRefID. bool.ToString writes the flag as
        /// True or False.
        /// </summary>
        public void WriteXml(XmlWriter writer)
        {
            writer.WriteStartElement("Procedure");
            writer.WriteElementString("ID", ID.ToString());
            writer.WriteElementString("Name", Name);
            writer.WriteStartElement("FaultGroups");
            // An empty collection still writes an empty FaultGroups element.
            foreach (FaultGroup faultGroup in FaultGroups)
                faultGroup.WriteXml(writer);
            writer.WriteEndElement();
            ObjectScripts.WriteXml(writer);
            writer.WriteElementString("UseStrategyDefaults", _useStrategyDefaults.ToString());
            Defaults.WriteXml(writer);
            writer.WriteElementString("ResultRefID", _resultsReferenceID.ToString());
            writer.WriteEndElement();
        }

        #endregion Communication Functions
    }

}
