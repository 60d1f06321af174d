/*
 * Holds one named session report configuration: its header collection, XML and document output
 * settings, general and database option objects, and an update flag. Property setters ignore an
 * equal value; otherwise they set UpdateRequired, which raises UpdateStateChanged. Option objects
 * assigned through the private setters, as Clone does, are subscribed so that their own changes
 * set the flag too. Loading runs InitializeReader on the element's ID, Name and Default
 * attributes, then Import on each child node, including flat node names that are mapped onto
 * GeneralOptions. WriteXml writes the attributes followed by the nested elements.
 */
using System;
using System.Linq;
using System.Xml;

using EVRALIX.Project.Tests.Results;
using EVRALIX.Project.Text;
using EVRALIX.Workbench.Reports;
using EVRALIX.Xml;

namespace EVRALIX.Workbench.Session.Report
{
    public class SessionReportOptions : IXmlReader, IDisposable, IXmlReaderPreProcess, IReportConfiguration, INameChanged
    {

        #region Constructors

        #endregion Constructors

        /// <summary>
        /// Raised on each assignment to UpdateRequired, including assignments made by
        /// Member_UpdateStateChanged for option object changes.
        /// </summary>
        public event EventHandler? UpdateStateChanged;

        private void OnUpdateStateChanged()
        {
            UpdateStateChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Raised by the Name setter only after a real change; InitializeReader writes the name
        /// field directly and raises nothing unless it falls back to the setter.
        /// </summary>
        public event EventHandler? NameChanged;

        private void OnNameChanged(EventArgs e)
        {
            NameChanged?.Invoke(this, e);
        }

        /// <summary>
        /// The initializer runs in written order, so updateRequired = false comes after the setters
        /// that may have set it and the copy starts clean. _name is copied through the field, so
        /// NameChanged is not raised. ID and IsDefault are not copied, so the copy keeps -1 and
        /// false. Results is shared by reference, while both option objects are cloned and then
        /// subscribed through their setters.
        /// </summary>
        public SessionReportOptions Clone()
        {
            SessionReportOptions sro = new() {
                _name = _name,
                SaveXmlReport = SaveXmlReport,
                ViewReport = ViewReport,
                XmlReportLocation = XmlReportLocation,
                SaveReportDocument = SaveReportDocument,
                ReportFormat = ReportFormat,
                ReportDocumentLocation = ReportDocumentLocation,
                GeneralOptions = GeneralOptions.Clone(),
                DatabaseOptions = DatabaseOptions.Clone(),
                Results = Results,
                updateRequired = false
            };
            // Each cloned header goes through Add, so it is subscribed to the copy's collection
            // and names stay unique; Add does not set UpdateRequired.
            foreach (SessionHeaderOption o in headers)
            {
                sro.Headers.Add(o.Clone());
            }
            return sro;
        }

        #region Properties

        /// <summary>
        /// Stays -1 until an ID attribute is loaded or ID is assigned.
        /// </summary>
        private int _id = -1;
        /// <summary>
        /// As in the other setters here, an equal value returns early, so UpdateRequired and its
        /// event fire only on a real change.
        /// </summary>
        public int ID
        {
            get => _id;
            set
            {
                if (_id == value) { return; }
                _id = value;
                UpdateRequired = true;
            }
        }

        /// <summary>
        /// Default name, which InitializeReader also restores when the element has no Name
        /// attribute.
        /// </summary>
        private string _name = "Session Report";
        public string Name
        {
            get => _name;
            set
            {
                if (_name == value) { return; }
                _name = value;
                UpdateRequired = true;
                OnNameChanged(EventArgs.Empty);
            }
        }

        private bool _isDefault;
        public bool IsDefault
        {
            get => _isDefault;
            set
            {
                if (_isDefault == value)
                { return; }
                _isDefault = value;
                UpdateRequired = true;
            }
        }

        public ReportType ReportType => ReportType.SessionReport;

        /// <summary>
        /// This class does not subscribe to the collection's UpdateStateChanged, so header edits
        /// show up in Headers.UpdateRequired rather than in this object's flag.
        /// </summary>
        private readonly SessionReportHeaderCollection headers = new();
        public SessionReportHeaderCollection Headers => headers;

        private string _xmlReportLocation = string.Empty;
        public string XmlReportLocation
        {
            get => _xmlReportLocation;
            set
            {
                if (_xmlReportLocation == value)
                {
                    return;
                }
                _xmlReportLocation = value;
                UpdateRequired = true;
            }
        }
        public bool SaveXmlReport
        {
            get => _saveXmlReport;
            set
            {
                if (_saveXmlReport == value)
                {
                    return;
                }
                _saveXmlReport = value;
                UpdateRequired = true;
            }
        }

        public bool ViewReport
        {
            get => _viewReport;
            set
            {
                if (_viewReport == value)
                {
                    return;
                }
                _viewReport = value;
                UpdateRequired = true;
            }
        }

       
        public string ReportDocumentLocation
        {
            get => _reportDocumentLocation;
            set
            {
                if (_reportDocumentLocation == value)
                {
                    return;
                }
                _reportDocumentLocation = value;
                UpdateRequired = true;
            }
        }

        private string _reportDocumentLocation = string.Empty;
        public bool SaveReportDocument
        {
            get => _saveReportDocument;
            set
            {
                if (_saveReportDocument == value)
                {
                    return;
                }
                _saveReportDocument = value;
                UpdateRequired = true;
            }
        }

      
        public ReportFormat ReportFormat
        {
            get => _reportFormat;
            set
            {
                if (_reportFormat == value)
                {
                    return;
                }
                _reportFormat = value;
                UpdateRequired = true;
            }
        }

        private bool _saveXmlReport;
        private bool _viewReport = true;
        private bool _saveReportDocument;
        private ReportFormat _reportFormat;

        /// <summary>
        /// The private setter moves the subscription from the old object to the new one, so changes
        /// in a replaced options object no longer set this object's flag; assigning the same
        /// reference returns early.
        /// </summary>
        public SessionReportDatabaseOptions DatabaseOptions
        {
            get => _databaseOptions;
            private set
            {
                if (_databaseOptions == value) { return; }
                if (_databaseOptions is not null)
                {
                    _databaseOptions.UpdateStateChanged -= Member_UpdateStateChanged;
                }
                _databaseOptions = value;
                if (_databaseOptions is not null)
                {
                    _databaseOptions.UpdateStateChanged += Member_UpdateStateChanged;
                }
            }
        }
        private SessionReportDatabaseOptions _databaseOptions = new(false);

        public SessionReportGeneralOptions GeneralOptions
        {
            get => _generalOptions;
            private set
            {
                if (_generalOptions == value) { return; }
                if (_generalOptions is not null)
                {
                    _generalOptions.UpdateStateChanged -= Member_UpdateStateChanged;
                }
                _generalOptions = value;
                if (_generalOptions is not null)
                {
                    _generalOptions.UpdateStateChanged += Member_UpdateStateChanged;
                }
            }
        }
        private SessionReportGeneralOptions _generalOptions = new(false);

        #endregion

        /// <summary>
        /// Forwards a change reported by either subscribed options object into this object's
        /// UpdateRequired and its event.
        /// </summary>
        private void Member_UpdateStateChanged(object? sender, EventArgs e)
        {
            UpdateRequired = true;
        }

        #region Update Properties

        private bool updateRequired;

        /// <summary>
        /// The setter raises UpdateStateChanged on every assignment, even when the value does not
        /// change.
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
                OnUpdateStateChanged();
            }
        }

        /// <summary>
        /// Clears the flag without raising UpdateStateChanged.
        /// </summary>
        public void ResetUpdateRequired()
        {
            updateRequired = false;
        }

        #endregion Update Properties

        /// <summary>
        /// Clone shares this reference between original and copy.
        /// </summary>
        public TestResults Results { get; set; }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        /// <summary>
        /// Removes all subscribers from both events, then detaches from and disposes the general
        /// and database options objects.
        /// </summary>
        public void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (UpdateStateChanged is not null)
                {
                    foreach (var d in UpdateStateChanged.GetInvocationList().Cast<EventHandler>())
                    {
                        UpdateStateChanged -= d;
                    }
                }
                if (NameChanged is not null)
                {
                    foreach (var d in NameChanged.GetInvocationList().Cast<EventHandler>())
                    {
                        NameChanged -= d;
                    }
                }

                if (_generalOptions is not null)
                {
                    _generalOptions.UpdateStateChanged -= Member_UpdateStateChanged;
                    _generalOptions.Dispose();
                }
                if (_databaseOptions is not null)
                {
                    _databaseOptions.UpdateStateChanged -= Member_UpdateStateChanged;
                    _databaseOptions.Dispose();
                }
            }
        }


        /// <summary>
        /// A plain new() instance has an empty header list; this factory fills it with the eleven
        /// standard headers.
        /// </summary>
        public static SessionReportOptions GetDefault()
        {
            SessionReportOptions returnValue = new();
            returnValue.Headers.FillWithDefaultHeaders();
            return returnValue;
        }

        /// <summary>
        /// Scalar values are written to backing fields, so loading them neither sets UpdateRequired
        /// nor raises events. A "Headers" node is read by the collection itself, and a bare
        /// "Header" node is added directly. Flat names such as CombineSections or ShowCost are
        /// mapped onto GeneralOptions properties, and names not listed here return false.
        /// </summary>
        public bool Import(MlReader reader, string NodeName)
        {
            if (NodeName.Equals("SaveXmlReport"))
            {
                _saveXmlReport = reader.ReadBooleanNodeValue(NodeName);
            }
            else if (NodeName.Equals("Headers"))
            {
                reader.ReadObjectData(headers, NodeName);
            }
            else if (NodeName.Equals("Header"))
            {
                Headers.Add(reader.ReadClassData<SessionHeaderOption>(NodeName));
            }
            else if (NodeName.Equals("XmlReportLocation"))
            {
                _xmlReportLocation = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
            }
            else if (NodeName.Equals("SaveReportDocument"))
            {
                _saveReportDocument = reader.ReadBooleanNodeValue(NodeName);
            }
            else if (NodeName.Equals("ReportFormat"))
            {
                _reportFormat = ReportFormatClass.ParseString(reader.ReadTextNodeValue(NodeName) ?? string.Empty);
            }
            else if (NodeName.Equals("ReportDocumentLocation"))
            {
                _reportDocumentLocation = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
            }
            else if (NodeName.Equals("CombineSections"))
            {
                GeneralOptions.CombineSections = reader.ReadBooleanNodeValue(NodeName);
            }
            else if (NodeName.Equals("DisplaySessionStatus"))
            {
                GeneralOptions.DisplaySessionStatus = reader.ReadBooleanNodeValue(NodeName);
            }
            else if (NodeName.Equals("DisplayRootFailures"))
            {
                GeneralOptions.DisplayRootFailures = reader.ReadBooleanNodeValue(NodeName);
            }
            else if (NodeName.Equals("DisplayIsolationSequence"))
            {
                // Only a true value changes DisplayTestResults and false leaves it as it is; if
                // both this node and DisplayAllTestResults are true, the one read later wins.
                if (reader.ReadBooleanNodeValue(NodeName))
                {
                    GeneralOptions.DisplayTestResults = SessionReportTestResults.DisplayUseful;
                }
            }
            else if (NodeName.Equals("DisplayAllTestResults"))
            {
                if (reader.ReadBooleanNodeValue(NodeName))
                {
                    GeneralOptions.DisplayTestResults = SessionReportTestResults.DisplayAll;
                }
            }
            else if (NodeName.Equals("DisplaySuspectedConnections"))
            {
                GeneralOptions.DisplaySuspectedConnections = reader.ReadBooleanNodeValue(NodeName);
            }
            else if (NodeName.Equals("GeneralOptions"))
            {
                // A nested GeneralOptions element is read into the existing object, so it
                // overrides any flat values read before it.
                reader.ReadObjectData(GeneralOptions, NodeName);
            }
            else if (NodeName.Equals("DatabaseOptions"))
            {
                reader.ReadObjectData(DatabaseOptions, NodeName);
            }
            else if (NodeName.Equals("ShowCost"))
            {
                GeneralOptions.DisplayCost = reader.ReadBooleanNodeValue(NodeName);
            }
            else if (NodeName.Equals("ShowTime"))
            {
                GeneralOptions.DisplayTime = reader.ReadBooleanNodeValue(NodeName);
            }
            else if (NodeName.Equals("ShowProb"))
            {
                GeneralOptions.DisplayProbability = reader.ReadBooleanNodeValue(NodeName);
            }
            else
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// The Default attribute is written only when true; on load a missing attribute leaves
        /// _isDefault unchanged. true.ToString() gives "True", which bool.TryParse accepts. Only
        /// the nested GeneralOptions form is written, not the flat node names Import also accepts.
        /// </summary>
        public void WriteXml(XmlWriter writer)
        {
            writer.WriteStartElement("SessionReportOptions");
            writer.WriteAttributeString("ID", ID.ToString());
            writer.WriteAttributeString("Name", Name);
            if (IsDefault) { writer.WriteAttributeString("Default", true.ToString()); }
            Headers.WriteXml(writer);
            writer.WriteElementString("SaveXmlReport", _saveXmlReport.ToString());
            writer.WriteElementString("XmlReportLocation", _xmlReportLocation);
            writer.WriteElementString("SaveReportDocument", _saveReportDocument.ToString());
            writer.WriteElementString("ReportFormat", _reportFormat.ToXmlString());
            writer.WriteElementString("ReportDocumentLocation", _reportDocumentLocation);
            GeneralOptions.WriteXml(writer);
            DatabaseOptions.WriteXml(writer);
            writer.WriteEndElement();
        }

        /// <summary>
        /// Delegates to the header collection, which skips the standard headers and returns only
        /// the extra displayed ones.
        /// </summary>
        public ReportRecord[] GetCustomerHeaders(WorkbenchSession session)
        {
            return Headers.GetCustomerHeaders(session);
        }

        #region IXmlReaderPreProcess Members

        /// <summary>
        /// Reads the attributes of the current element before its children are imported; an ID or
        /// Default value that fails to parse leaves the current field as it is, and a Name
        /// attribute is stored without raising NameChanged.
        /// </summary>
        public void InitializeReader(MlReader reader)
        {
            bool nameFound = false;
            while (reader.Reader.MoveToNextAttribute())
            {
                if (reader.Reader.Name.Equals("ID"))
                {
                    if (int.TryParse(reader.Reader.Value, out int i))
                    {
                        _id = i;
                    }
                }
                else if (reader.Reader.Name.Equals("Name"))
                {
                    _name = reader.Reader.Value;
                    nameFound = true;
                }
                else if (reader.Reader.Name.Equals("Default"))
                {
                    if (bool.TryParse(reader.Reader.Value, out bool b))
                    {
                        _isDefault = b;
                    }
                }
            }

            // Going through the setter means a change is flagged only when the current name
            // differs: an instance holding "Line A" and reloaded without a Name attribute becomes
            // "Session Report" and raises UpdateStateChanged and NameChanged, while a fresh
            // instance already has that name and nothing fires.
            if (!nameFound)
                Name = "Session Report";
        }

        #endregion
    }
}
