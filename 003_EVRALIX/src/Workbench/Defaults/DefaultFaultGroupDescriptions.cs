using System.Xml;
using EVRALIX.Project;
using EVRALIX.Project.Design;
using EVRALIX.Project.Diagnostics;
using EVRALIX.Project.Maintenance;
using EVRALIX.Workbench.Session;
using EVRALIX.Xml;

namespace EVRALIX.Workbench.Defaults
{
    /// <summary>
    /// The template of the default description of a fault group. "{BulletedList}" in the
    /// template is replaced by one bulleted line per repair item, root failure or repair object
    /// of the group, as ListFormat selects. Any change sets UpdateRequired, which raises
    /// UpdateStateChanged. Written as the FaultGroupDefaults element of the defaults.
    /// </summary>
    public class DefaultFaultGroupDescriptions : IXmlReader, IDisposable
    {
        private string _faultGroupDescription = "Repair or replace:\n{BulletedList}";
        private BulletedListFormat _listFormat = BulletedListFormat.RepairItems;
        private bool _updateRequired;

        public event EventHandler UpdateStateChanged;

        public DefaultFaultGroupDescriptions(DiagnosticDefaults parent)
        {
            Parent = parent;
        }

        public DiagnosticDefaults Parent { get; }

        public string FaultGroupDescription
        {
            get => _faultGroupDescription;
            set { if (_faultGroupDescription != value) { _faultGroupDescription = value; UpdateRequired = true; } }
        }

        public BulletedListFormat ListFormat
        {
            get => _listFormat;
            set { if (_listFormat != value) { _listFormat = value; UpdateRequired = true; } }
        }

        public bool UpdateRequired
        {
            get => _updateRequired;
            set
            {
                _updateRequired = value;
                UpdateStateChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// The description of a fault group from its repair items and root failures.
        /// </summary>
        public string GetDefaultFaultGroupDescription(ProjectData design, FaultGroup faultGroup)
        {
            if (faultGroup == null)
                return Fill(design, [], [], []);
            return Fill(design, faultGroup.RepairItems, faultGroup.RootFunction_IDs, faultGroup.RootFailureMode_IDs);
        }

        /// <summary>
        /// The description of the fault group a diagnosis has reached at a location, from the
        /// suspects found so far.
        /// </summary>
        public string GetDefaultFaultGroupDescription(WorkbenchDiagnostic diagnostic, FaultGroupLocation location, SuspectedFailures suspectedFailures)
        {
            return Fill(diagnostic?.Design,
                suspectedFailures.RepairItems.Select(r => r.SuspectID),
                suspectedFailures.SuspectedFunctions.Select(r => r.SuspectID),
                suspectedFailures.SuspectedFailureModes.Select(r => r.SuspectID));
        }

        /// <summary>
        /// The description of the fault group a session has reached at a location, from the
        /// suspects of the session's current procedure.
        /// </summary>
        public string GetDefaultFaultGroupDescription(WorkbenchDiagnostic diagnostic, WorkbenchSession session, FaultGroupLocation location)
        {
            return GetDefaultFaultGroupDescription(diagnostic, location, session?.CurrentSuspectedFailures ?? new SuspectedFailures());
        }

        private string Fill(ProjectData design, IEnumerable<int> repairItems, IEnumerable<int> functions, IEnumerable<int> failureModes)
        {
            var names = new List<string>();
            if (design != null)
            {
                if (_listFormat.HasFlag(BulletedListFormat.RepairItems))
                    names.AddRange(repairItems.Select(id => design.FindItemOrObjectByID(id)?.Name));
                if (_listFormat.HasFlag(BulletedListFormat.RootFailures))
                {
                    names.AddRange(functions.Select(id => design.Functions.Find(id)?.Name));
                    names.AddRange(failureModes.Select(id => design.FailureModes.Find(id)?.Name));
                }
                if (_listFormat.HasFlag(BulletedListFormat.RepairObjects))
                    names.AddRange(repairItems.Select(id => design.FindDesignObjectByID(id)?.Name));
            }
            string list = string.Join("\n", names.Where(n => !string.IsNullOrEmpty(n)).Distinct().Select(n => "\u2022 " + n));
            return _faultGroupDescription.Replace("{BulletedList}", list);
        }

        public bool Import(MlReader reader, string NodeName)
        {
            if (NodeName.Equals("FaultGroupDescription"))
                _faultGroupDescription = reader.ReadTextNodeValueWithWhiteSpace(NodeName) ?? string.Empty;
            else if (NodeName.Equals("ListFormat"))
                _listFormat = BulletedListFormatClass.ParseString(reader.ReadTextNodeValue(NodeName));
            else
                return false;
            return true;
        }

        public void WriteXml(XmlWriter writer)
        {
            writer.WriteStartElement("FaultGroupDefaults");
            writer.WriteElementString("FaultGroupDescription", _faultGroupDescription);
            writer.WriteElementString("ListFormat", _listFormat.ToXmlString());
            writer.WriteEndElement();
        }

        public void Dispose()
        {
            UpdateStateChanged = null;
        }
    }
}
