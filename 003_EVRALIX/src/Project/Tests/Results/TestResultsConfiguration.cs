/*
 * Holds the rules for accepting results files against a project, plus the collection of results
 * references. The rules cover model, version and serial-number matching for single and multi-file
 * loads, along with two monitor-mode flags. Public setters mark UpdateRequired only on a real
 * change, and UpdateRequired raises UpdateStateChanged so listeners know the stored copy needs
 * writing. Values travel two ways: Import and WriteXml for XML, carrying all seven flags and the
 * references, and Read and Write for the binary project file, carrying five flags and the
 * references. FindEntryReferenceForProcedure resolves which procedure-entry reference a workbench
 * procedure uses.
 */
using System;
using System.Linq;
using System.Xml;
using EVRALIX.Serialization;
using EVRALIX.Workbench;
using EVRALIX.Xml;

namespace EVRALIX.Project.Tests.Results
{
    public class TestResultsConfiguration : IDSISerializer, IXmlReader, IDisposable
    {
        /// <summary>
        /// Written as a two-byte short ahead of the flags; Read consumes it without branching on
        /// it.
        /// </summary>
        private static readonly short FILEVER = 100;

        /// <summary>
        /// Defaults: only the project model match and the multi-file model match start out
        /// required; all other flags start false.
        /// </summary>
        private bool requireProjectModelMatch = true;
        private bool requireProjectVersionMatch = false;
        private bool monitorModeLoadLastResults = false;
        private bool monitorModeAlwaysPrompt = false;
        private bool requireMultiFileModelMatch = true;
        private bool requireMultiFileVersionMatch = false;
        private bool requireMultiFileSerialNumberMatch = false;

        // information for managing updates to the XML version of Configration
        private bool updateRequired;

        /// <summary>
        /// Raised on every assignment to UpdateRequired, whether or not the value changed, but not
        /// by ResetUpdateRequired.
        /// </summary>
        public event EventHandler UpdateStateChanged;

        private void OnUpdateStateChanged(EventArgs e)
        {
            UpdateStateChanged?.Invoke(this, e);
        }

        /// <summary>
        /// Each flag property follows the same rule: an unchanged value is ignored, and a changed
        /// one sets UpdateRequired, which raises UpdateStateChanged.
        /// </summary>
        public bool RequireProjectModelMatch
        {
            get => requireProjectModelMatch;
            set
            {
                if (requireProjectModelMatch != value)
                {
                    requireProjectModelMatch = value;
                    UpdateRequired = true;
                }
            }
        }

        public bool RequireProjectVersionMatch
        {
            get => requireProjectVersionMatch;
            set
            {
                if (requireProjectVersionMatch != value)
                {
                    requireProjectVersionMatch = value;
                    UpdateRequired = true;
                }
            }
        }

        public bool MonitorModeLoadLastResults
        {
            get => monitorModeLoadLastResults;
            set
            {
                if (monitorModeLoadLastResults != value)
                {
                    monitorModeLoadLastResults = value;
                    UpdateRequired = true;
                }
            }
        }

        public bool MonitorModeAlwaysPrompt
        {
            get => monitorModeAlwaysPrompt;
            set
            {
                if (monitorModeAlwaysPrompt != value)
                {
                    monitorModeAlwaysPrompt = value;
                    UpdateRequired = true;
                }
            }
        }

        public bool RequireMultiFileModelMatch
        {
            get => requireMultiFileModelMatch;
            set
            {
                if (requireMultiFileModelMatch != value)
                {
                    requireMultiFileModelMatch = value;
                    UpdateRequired = true;
                }
            }
        }

        public bool RequireMultiFileVersionMatch
        {
            get => requireMultiFileVersionMatch;
            set
            {
                if (requireMultiFileVersionMatch != value)
                {
                    requireMultiFileVersionMatch = value;
                    UpdateRequired = true;
                }
            }
        }

        public bool RequireMultiFileSerialNumberMatch
        {
            get => requireMultiFileSerialNumberMatch;
            set
            {
                if (requireMultiFileSerialNumberMatch != value)
                {
                    requireMultiFileSerialNumberMatch = value;
                    UpdateRequired = true;
                }
            }
        }

        /// <summary>
        /// The setter raises UpdateStateChanged even when assigning the value already held.
        /// </summary>
        public bool UpdateRequired
        {
            get => updateRequired;
            set
            {
                updateRequired = value;
                OnUpdateStateChanged(EventArgs.Empty);
            }
        }

        /// <summary>
        /// Clears the flag by writing the field directly, so UpdateStateChanged is not raised.
        /// </summary>
        public void ResetUpdateRequired()
        {
            updateRequired = false;
        }

        /// <summary>
        /// Both delegate to the references collection, so they reflect whatever has been loaded
        /// into TestResultsReferences.
        /// </summary>
        public bool HasFaultCodes => TestResultsReferences.HasFaultCodes;

        public bool HasMonitorResults => TestResultsReferences.HasMonitorResults;

        public TestResultsReferenceCollection TestResultsReferences { get; private set; } = new TestResultsReferenceCollection();
        
        /// <summary>
        /// Settable by callers; none of Import, WriteXml, Read or Write touch it, so this class
        /// does not persist it.
        /// </summary>
        public TestResultsReference DefaultReference { get; set;  } = new EvralixTestResultsReference();

        /// <summary>
        /// Empty constructor.
        /// </summary>
        public TestResultsConfiguration()
        {
            
        }

        /// <summary>
        /// IDisposable implementation so we can release event handlers.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Helper function to manage Disposing of the class instance.
        /// </summary>
        public void Dispose(bool disposing)
        {
            // Only the explicit Dispose path removes subscribers and disposes the references; this
            // class declares no finalizer.
            if (disposing)
            {
                if (UpdateStateChanged != null)
                {
                    foreach (var invocation in UpdateStateChanged.GetInvocationList().Cast<EventHandler>())
                    {
                        UpdateStateChanged -= invocation;
                    }
                }
                TestResultsReferences.Dispose();
            }
        }

        /// <summary>
        /// Inport function to read from XML file.
        /// </summary>
        public bool Import(MlReader reader, string NodeName)
        {
            // Called once per child node. Fields are assigned directly rather than through the
            // properties, so loading does not mark UpdateRequired. Unknown names return false so
            // the caller can handle or skip them.
            if (NodeName.Equals("RequireProjectModelMatch"))
            {
                requireProjectModelMatch = reader.ReadBooleanNodeValue(NodeName);
            }
            else if (NodeName.Equals("RequireProjectVersionMatch"))
            {
                requireProjectVersionMatch = reader.ReadBooleanNodeValue(NodeName);
            }
            else if (NodeName.Equals("MonitorModeLoadLastResults"))
            {
                monitorModeLoadLastResults = reader.ReadBooleanNodeValue(NodeName);
            }
            else if (NodeName.Equals("MonitorModeAlwaysPrompt"))
            {
                monitorModeAlwaysPrompt = reader.ReadBooleanNodeValue(NodeName);
            }
            else if (NodeName.Equals("RequireMultiFileModelMatch"))
            {
                requireMultiFileModelMatch = reader.ReadBooleanNodeValue(NodeName);
            }
            else if (NodeName.Equals("RequireMultiFileVersionMatch"))
            {
                requireMultiFileVersionMatch = reader.ReadBooleanNodeValue(NodeName);
            }
            else if (NodeName.Equals("RequireMultiFileSerialNumberMatch"))
            {
                requireMultiFileSerialNumberMatch = reader.ReadBooleanNodeValue(NodeName);
            }
            else if (NodeName.Equals("TestResultsReference"))
            {
                // Each TestResultsReference node adds another entry, so repeated nodes accumulate.
                TestResultsReferences.AddFromXml(reader, NodeName);
            }
            else
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Export function to write to XML file.
        /// </summary>
        public void WriteXml(XmlWriter writer)
        {
            // Element names match the ones Import recognises; bool.ToString writes True or False.
            writer.WriteStartElement("TestResultsConfiguration");
            writer.WriteElementString("RequireProjectModelMatch", requireProjectModelMatch.ToString());
            writer.WriteElementString("RequireProjectVersionMatch", requireProjectVersionMatch.ToString());
            writer.WriteElementString("MonitorModeLoadLastResults", monitorModeLoadLastResults.ToString());
            writer.WriteElementString("MonitorModeAlwaysPrompt", monitorModeAlwaysPrompt.ToString());
            writer.WriteElementString("RequireMultiFileModelMatch", requireMultiFileModelMatch.ToString());
            writer.WriteElementString("RequireMultiFileVersionMatch", requireMultiFileVersionMatch.ToString());
            writer.WriteElementString("RequireMultiFileSerialNumberMatch", requireMultiFileSerialNumberMatch.ToString());

            // Written inside the TestResultsConfiguration element, so the end element closes after
            // the references.
            TestResultsReferences.WriteXml(writer);
            writer.WriteEndElement(); 
        }

        /// <summary>
        /// Read in the object from a project binary file.
        /// </summary>
        public void Read(ProjectReader reader)
        {
            // Field order must mirror Write. The monitor-mode flags are not in the binary layout
            // and keep whatever values they had before Read.
            short filever = reader.ReadInt16();
            requireProjectModelMatch = reader.ReadBoolean();
            requireProjectVersionMatch = reader.ReadBoolean();
            requireMultiFileModelMatch = reader.ReadBoolean();
            requireMultiFileVersionMatch = reader.ReadBoolean();
            requireMultiFileSerialNumberMatch = reader.ReadBoolean();
            reader.ReadClassData(TestResultsReferences);
        }

        /// <summary>
        /// Write out the object to a project binary file.
        /// </summary>
        public int Write(ProjectWriter writer)
        {
            // size accumulates only what WriteObject reports for the references; 2 is added for
            // the version short.
            int size = 0;
            writer.Write(FILEVER);
            writer.Write(requireProjectModelMatch);
            writer.Write(requireProjectVersionMatch);
            writer.Write(requireMultiFileModelMatch);
            writer.Write(requireMultiFileVersionMatch);
            writer.Write(requireMultiFileSerialNumberMatch);
            size += writer.WriteObject(TestResultsReferences);
            return 2 + size;
        }

        public ProcedureEntryReference FindEntryReferenceForProcedure(WorkbenchProcedure procedure)
        {
            // A null procedure yields null.
            if (procedure == null) return null;
            // -1 means the procedure names no reference. The parent strategy's default ID is then
            // used, or -1 again when there is no parent strategy. Example: a procedure ID of -1
            // with a strategy default of 4 looks up reference 4.
            int referenceID = procedure.ResultsReferenceID;
            if (referenceID == -1) referenceID = procedure.ParentStrategy?.Defaults.DefaultResultsID ?? -1;
            // The as-cast yields null when the ID is not found or when the match is not a
            // ProcedureEntryReference.
            ProcedureEntryReference entryReference = TestResultsReferences.FindReferenceByID(referenceID) as ProcedureEntryReference;
            if (entryReference == null)
            {
                // for backwards compatibility to suport one default reference
                foreach (TestResultsReference r in TestResultsReferences)
                {
                    // The fallback picks the first reference in collection order whose ResultsType
                    // is ProcedureEntry; the result stays null when there is none.
                    if (r.ResultsType == TestResultsType.ProcedureEntry)
                    {
                        entryReference = r as ProcedureEntryReference;
                        break;
                    }
                }
            }

            return entryReference;
        }
    }
}
