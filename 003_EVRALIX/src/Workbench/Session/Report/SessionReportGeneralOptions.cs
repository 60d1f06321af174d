/*
 * Holds which sections and values a session report shows. Each property routes its write through
 * Set, which changes the field and sets UpdateRequired only when the new value differs. Setting
 * UpdateRequired always raises UpdateStateChanged. Import assigns the fields directly, so loaded
 * values do not mark an update. WriteXml writes the names Import reads, with the enum converted to
 * text and back through ToXmlString and ParseString. Clone uses a memberwise copy and then resets
 * the event and the pending flag.
 */
using System.Xml;
using EVRALIX.Xml;

namespace EVRALIX.Workbench.Session.Report
{
    /// <summary>
    /// What a session report shows. Any change sets UpdateRequired, which raises
    /// UpdateStateChanged. Written as the GeneralOptions element.
    /// </summary>
    public class SessionReportGeneralOptions : IXmlReader, IDisposable
    {
        private bool _updateRequired;
        private bool _combineSections;
        /// <summary>
        /// Four of the display flags start on; CombineSections, DisplayCost, DisplayTime and
        /// DisplayProbability start off.
        /// </summary>
        private bool _displayUUT = true;
        private bool _displaySessionStatus = true;
        private bool _displayRootFailures = true;
        private bool _displaySuspectedConnections = true;
        private bool _displayCost;
        private bool _displayTime;
        private bool _displayProbability;
        private SessionReportTestResults _displayTestResults = SessionReportTestResults.DisplayUseful;

        public event EventHandler UpdateStateChanged;

        /// <summary>
        /// The argument only sets the pending flag, with no event raised; the parameterless
        /// constructor starts with no pending update.
        /// </summary>
        public SessionReportGeneralOptions(bool updateRequired)
        {
            _updateRequired = updateRequired;
        }

        public SessionReportGeneralOptions() : this(false)
        {
        }

        public bool UpdateRequired
        {
            get => _updateRequired;
            set
            {
                // No equality check is made here, so assigning either value raises the event, even
                // when UpdateRequired already had that value.
                _updateRequired = value;
                UpdateStateChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// EqualityComparer&lt;T&gt;.Default compares the booleans and the enum by value, with no
        /// boxing. For example, with DisplayCost false, assigning true stores it and sets
        /// UpdateRequired, which raises the event once; assigning true again returns here with no
        /// event.
        /// </summary>
        private void Set<T>(ref T field, T value)
        {
            if (EqualityComparer<T>.Default.Equals(field, value))
                return;
            field = value;
            UpdateRequired = true;
        }

        /// <summary>
        /// Every property below shares the rule in Set, so adding a property the same way gives it
        /// the same change tracking.
        /// </summary>
        public bool CombineSections { get => _combineSections; set => Set(ref _combineSections, value); }
        public bool DisplayUUT { get => _displayUUT; set => Set(ref _displayUUT, value); }
        public bool DisplaySessionStatus { get => _displaySessionStatus; set => Set(ref _displaySessionStatus, value); }
        public bool DisplayRootFailures { get => _displayRootFailures; set => Set(ref _displayRootFailures, value); }
        public bool DisplaySuspectedConnections { get => _displaySuspectedConnections; set => Set(ref _displaySuspectedConnections, value); }
        public bool DisplayCost { get => _displayCost; set => Set(ref _displayCost, value); }
        public bool DisplayTime { get => _displayTime; set => Set(ref _displayTime, value); }
        public bool DisplayProbability { get => _displayProbability; set => Set(ref _displayProbability, value); }
        public SessionReportTestResults DisplayTestResults { get => _displayTestResults; set => Set(ref _displayTestResults, value); }

        /// <summary>
        /// A copy with the same settings, no handlers and no pending update.
        /// </summary>
        public SessionReportGeneralOptions Clone()
        {
            // MemberwiseClone copies every field, including the delegate behind the field-like
            // event, so the copy would call this instance's subscribers unless that field is
            // cleared.
            var clone = (SessionReportGeneralOptions)MemberwiseClone();
            clone.UpdateStateChanged = null;
            // The backing field is assigned directly so that resetting the copy's pending flag
            // raises no event.
            clone._updateRequired = false;
            return clone;
        }

        /// <summary>
        /// These fields are assigned directly rather than through Set, so loading does not count as
        /// a change.
        /// </summary>
        public bool Import(MlReader reader, string NodeName)
        {
            switch (NodeName)
            {
                case "CombineSections": _combineSections = reader.ReadBooleanNodeValue(NodeName); break;
                case "DisplayUUT": _displayUUT = reader.ReadBooleanNodeValue(NodeName); break;
                case "DisplaySessionStatus": _displaySessionStatus = reader.ReadBooleanNodeValue(NodeName); break;
                case "DisplayRootFailures": _displayRootFailures = reader.ReadBooleanNodeValue(NodeName); break;
                case "DisplaySuspectedConnections": _displaySuspectedConnections = reader.ReadBooleanNodeValue(NodeName); break;
                case "DisplayCost": _displayCost = reader.ReadBooleanNodeValue(NodeName); break;
                case "DisplayTime": _displayTime = reader.ReadBooleanNodeValue(NodeName); break;
                case "DisplayProbability": _displayProbability = reader.ReadBooleanNodeValue(NodeName); break;
                // A missing text value reaches ParseString as an empty string rather than null.
                case "DisplayTestResults": _displayTestResults = SessionReportTestResultsClass.ParseString(reader.ReadTextNodeValue(NodeName) ?? string.Empty); break;
                default: return false;
            }
            return true;
        }

        public void WriteXml(XmlWriter writer)
        {
            writer.WriteStartElement("GeneralOptions");
            writer.WriteElementString("CombineSections", _combineSections.ToString());
            writer.WriteElementString("DisplayUUT", _displayUUT.ToString());
            writer.WriteElementString("DisplaySessionStatus", _displaySessionStatus.ToString());
            writer.WriteElementString("DisplayRootFailures", _displayRootFailures.ToString());
            writer.WriteElementString("DisplaySuspectedConnections", _displaySuspectedConnections.ToString());
            writer.WriteElementString("DisplayCost", _displayCost.ToString());
            writer.WriteElementString("DisplayTime", _displayTime.ToString());
            writer.WriteElementString("DisplayProbability", _displayProbability.ToString());
            // ToXmlString gives the text that Import's ParseString reads back into the enum.
            writer.WriteElementString("DisplayTestResults", _displayTestResults.ToXmlString());
            writer.WriteEndElement();
        }
    
        public void Dispose()
        {
            // Clearing the event detaches every subscriber at once.
            UpdateStateChanged = null;
        }
    }
}
