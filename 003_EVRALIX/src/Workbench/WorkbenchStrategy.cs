/*
 * Represents one diagnostic strategy on the workbench: its ID and name, a link to the design
 * strategy, its defaults and its sorted collection of procedures. It is either built from a design
 * strategy, with one WorkbenchProcedure per design procedure, or created empty and filled by
 * Import from XML. A change in any procedure or in the defaults sets UpdateRequired here, which
 * raises UpdateStateChanged for the owning WorkbenchStrategyCollection. WriteXml writes a
 * DiagnosticStrategy element whose ID, Name and Procedure children are the node names Import
 * reads.
 */
using System;
using EVRALIX.Xml;
using System.Xml;
using EVRALIX.Project.Diagnostics;
using EVRALIX.Project;
using EVRALIX.Project.IDs;
using EVRALIX.Workbench.Defaults;

namespace EVRALIX.Workbench
{
    public sealed class WorkbenchStrategy : IXmlReader, IDisposable
    {

        #region Events

        public event EventHandler UpdateStateChanged;
        private void OnUpdateStateChanged(EventArgs e)
        {
            if (UpdateStateChanged != null)
                UpdateStateChanged(this, e);
        }

        #endregion Events

        #region Updater

        bool updateRequired = false;
        /// <summary>
        /// Every assignment raises UpdateStateChanged. The strategy collection subscribes to that
        /// event to propagate the flag.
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

        /// <summary>
        /// Writes the field directly so no event fires, then resets each procedure.
        /// </summary>
        public void ResetUpdateRequired()
        {
            updateRequired = false;
            foreach (WorkbenchProcedure workbenchProcedure in WorkbenchProcedures)
                workbenchProcedure.ResetUpdateRequired();
        }

        #endregion Updater

        #region Properties

        public int ID { get; set; }
        public string Name { get; set; } = string.Empty;

        /// <summary>
        /// Set by the design constructor and refreshed by
        /// WorkbenchStrategyCollection.InitializeAsRequired. It starts as null when the strategy is
        /// made with the parameterless constructor.
        /// </summary>
        public DiagnosticStrategy DesignStrategy { get; internal set; }


        public WorkbenchProcedureCollection WorkbenchProcedures { get; private set; } = new();

        /// <summary>
        /// Cleared and then set by WorkbenchStrategyCollection.InitializeAsRequired. A strategy
        /// still unmarked at the end of that pass is removed.
        /// </summary>
        internal bool found = false;

        public Defaults.DiagnosticDefaults Defaults { get; set; } = new();

        #endregion Workbench Properties

        #region Constructor / Destructor

        /// <summary>
        /// diagnosticStrategy must not be null. Procedures are added without notification, so
        /// construction leaves the strategy unflagged. Design procedures that share an ID keep only
        /// the first one.
        /// </summary>
        public WorkbenchStrategy(DiagnosticStrategy diagnosticStrategy)
        {
            updateRequired = false;
            this.DesignStrategy = diagnosticStrategy;
            ID = diagnosticStrategy.ID;
            Name = diagnosticStrategy.Name;
            WorkbenchProcedures = new WorkbenchProcedureCollection();
            foreach (var item in diagnosticStrategy.DiagnosticProcedures)
            {
                var dp = new WorkbenchProcedure(item) { ParentStrategy = this };
                // The strategy listens to each procedure directly, so a procedure edit sets this
                // strategy's flag.
                dp.UpdateStateChanged += Member_UpdateStateChanged;

                WorkbenchProcedures.Add(dp, false);
            }

            // Replaces the initial Defaults instance, so the subscription below is on the instance
            // that is kept.
            Defaults = new DiagnosticDefaults();
            Defaults.UpdateStateChanged += Member_UpdateStateChanged;
        }

        public WorkbenchStrategy()
        {
            updateRequired = false;
            ID = 0;
            Name = string.Empty;
            WorkbenchProcedures = new WorkbenchProcedureCollection();
            Defaults = new DiagnosticDefaults();
            Defaults.UpdateStateChanged += Member_UpdateStateChanged;
        }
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
        /// Removes outside subscribers, then unsubscribes from and disposes each procedure and the
        /// defaults. The disposed procedures stay in the collection.
        /// </summary>
        public void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (UpdateStateChanged != null)
                    foreach (var del in UpdateStateChanged.GetInvocationList())
                        UpdateStateChanged -= (EventHandler)del;
                foreach (var item in WorkbenchProcedures)
                {
                    item.UpdateStateChanged -= Member_UpdateStateChanged;
                    item.Dispose();
                }
                if (Defaults != null)
                {
                    Defaults.UpdateStateChanged -= Member_UpdateStateChanged;
                    Defaults.Dispose();
                }
            }
        }

        #endregion Constructor / Destructor

        #region Comms

        /// <summary>
        /// Each Procedure node is read into a new WorkbenchProcedure, linked to this strategy and
        /// added without notification, so loading leaves the strategy unflagged. A later Procedure
        /// with an ID already present is not added. Unrecognised names return false.
        /// </summary>
        public bool Import(MlReader reader, string NodeName)
        {
            if (NodeName.Equals("ID"))
                ID = reader.ReadIntNodeValue(NodeName);
            else if (NodeName.Equals("Name"))
                Name = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
            else if (NodeName.Equals("Procedure"))
            {
                var workbenchProcedure = reader.ReadClassData<WorkbenchProcedure>(NodeName);

                workbenchProcedure.ParentStrategy = this;
                workbenchProcedure.UpdateStateChanged += Member_UpdateStateChanged;

                WorkbenchProcedures.Add(workbenchProcedure, false);
            }
            else if (NodeName.Equals("Defaults"))
                reader.ReadObjectData(Defaults, NodeName);
            else
                return false;
            return true;
        }

        /// <summary>
        /// Procedures are written in collection order, which is ascending ID.
        /// </summary>
        public void WriteXml(XmlWriter writer)
        {
            writer.WriteStartElement("DiagnosticStrategy");
            writer.WriteElementString("ID", ID.ToString());
            writer.WriteElementString("Name", Name);
            foreach (WorkbenchProcedure workbenchProcedure in WorkbenchProcedures)
                workbenchProcedure.WriteXml(writer);
            Defaults.WriteXml(writer);

            writer.WriteEndElement();
        }

        #endregion Comms
    }
}
