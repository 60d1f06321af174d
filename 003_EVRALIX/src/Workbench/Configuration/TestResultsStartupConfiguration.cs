/*
 * Holds the start-up view settings of a test-results list: sort field and order, an optional
 * attribute, a nested results filter, and eight flags that hide details or columns. Property
 * setters mark the object dirty through UpdateRequired, which raises UpdateStateChanged;
 * ResetUpdateRequired clears it without an event. The settings are stored either as a binary
 * record by Read and Write, with the filter nested after the flat fields, or as XML by WriteXml
 * and per-node Import. In the XML form, a blank attribute is omitted and the hide flags appear
 * only when true.
 */
using EVRALIX.Project.Tests.Results;
using EVRALIX.Serialization;
using EVRALIX.Xml;
using System;
using System.Linq;
using System.Xml;

namespace EVRALIX.Workbench.Configuration
{
    public class TestResultsStartupConfiguration : IDSISerializer, IXmlReader
    {
        /// <summary>
        /// Version stamp written at the head of each binary record; Read reads it, but its layout
        /// does not vary with it.
        /// </summary>
        private static readonly short FILEVER = 100;

        /// <summary>
        /// Filter owned by this configuration. Read and Import fill this same instance in place and
        /// never reassign the field, so references obtained through TestResultsFilter stay current.
        /// </summary>
        private TestResultsFilter _testResultsFilter;
        private SortTestsBy _sortTestsBy;
        private SortOrder _sortOrder;
        /// <summary>
        /// Optional attribute name, empty by default and written to XML only when it holds
        /// non-whitespace text.
        /// </summary>
        private string _attribute;
        private bool _hideSourceDetails;
        private bool _hideAttributeColumn;
        private bool _hideProbabilityColumn;
        private bool _hideSourceColumn;
        private bool _hideSkipColumn;
        private bool _hidePassColumn;
        private bool _hideFailColumn;
        private bool _hideUnknownColumn;
        /// <summary>
        /// Raised on every assignment to UpdateRequired, whatever the value.
        /// </summary>
        public event EventHandler UpdateStateChanged;
        /// <summary>
        /// Invokes the subscribed handlers with this instance as sender; with no subscribers
        /// nothing happens.
        /// </summary>
        private void OnUpdateStateChanged(EventArgs e)
        {
            if (UpdateStateChanged != null)
            {
                UpdateStateChanged(this, e);
            }
        }
        /// <summary>
        /// The setters below skip unchanged values, so only a real change marks the object dirty
        /// and notifies listeners.
        /// </summary>
        public SortTestsBy SortTestsBy
        {
            get { return _sortTestsBy; }
            set
            {
                if (_sortTestsBy == value)
                    return;
                _sortTestsBy = value;
                UpdateRequired = true;
            }
        }
        public string Attribute
        {
            get { return _attribute; }
            set
            {
                if (_attribute == value)
                    return;
                _attribute = value;
                UpdateRequired = true;
            }
        }
        public SortOrder SortOrder
        {
            get { return _sortOrder; }
            set
            {
                if (_sortOrder == value)
                    return;
                _sortOrder = value;
                UpdateRequired = true;
            }
        }
        /// <summary>
        /// Uses the == operator of TestResultsFilter. Assigning a different instance therefore
        /// counts as a change unless that type defines == to compare contents.
        /// </summary>
        public TestResultsFilter TestResultsFilter
        {
            get { return _testResultsFilter; }
            set
            {
                if (_testResultsFilter == value)
                    return;
                _testResultsFilter = value;
                UpdateRequired = true;
            }
        }
        public bool HideSourceDetails
        {
            get { return _hideSourceDetails; }
            set
            {
                if (_hideSourceDetails == value)
                    return;

                _hideSourceDetails = value;
                UpdateRequired = true;
            }
        }
        public bool HideAttributeColumn
        {
            get { return _hideAttributeColumn; }
            set
            {
                if (_hideAttributeColumn == value)
                    return;

                _hideAttributeColumn = value;
                UpdateRequired = true;
            }
        }
        public bool HideProbabilityColumn
        {
            get { return _hideProbabilityColumn; }
            set
            {
                if (_hideProbabilityColumn == value)
                    return;

                _hideProbabilityColumn = value;
                UpdateRequired = true;
            }
        }
        public bool HideSourceColumn
        {
            get { return _hideSourceColumn; }
            set
            {
                if (_hideSourceColumn == value)
                    return;

                _hideSourceColumn = value;
                UpdateRequired = true;
            }
        }
        public bool HideSkipColumn
        {
            get { return _hideSkipColumn; }
            set
            {
                if (_hideSkipColumn == value)
                    return;

                _hideSkipColumn = value;
                UpdateRequired = true;
            }
        }
        public bool HidePassColumn
        {
            get { return _hidePassColumn; }
            set
            {
                if (_hidePassColumn == value)
                    return;

                _hidePassColumn = value;
                UpdateRequired = true;
            }
        }
        public bool HideFailColumn
        {
            get { return _hideFailColumn; }
            set
            {
                if (_hideFailColumn == value)
                    return;

                _hideFailColumn = value;
                UpdateRequired = true;
            }
        }
        public bool HideUnknownColumn
        {
            get { return _hideUnknownColumn; }
            set
            {
                if (_hideUnknownColumn == value)
                    return;

                _hideUnknownColumn = value;
                UpdateRequired = true;
            }
        }
        private bool _updateRequired;
        /// <summary>
        /// Dirty flag; its setter raises UpdateStateChanged even when clearing the flag or
        /// re-setting the value it already has.
        /// </summary>
        public bool UpdateRequired
        {
            get { return _updateRequired; }
            set
            {
                _updateRequired = value;
                OnUpdateStateChanged(EventArgs.Empty);
            }
        }
        #region Member_UpdateStateChanged
        /// <summary>
        /// Marks the settings as saved without notifying listeners, unlike assigning UpdateRequired
        /// = false.
        /// </summary>
        public void ResetUpdateRequired()
        {
            _updateRequired = false;
        }

        /// <summary>
        /// Handler shape for a nested object's change event: any change reported by the sender
        /// marks this object dirty and raises this object's event.
        /// </summary>
        private void Member_UpdateStateChanged(object sender, EventArgs e)
        {
            UpdateRequired = true;
        }

        #endregion

        #region Constructor

        /// <summary>
        /// Defaults: sort by probability in descending order, no attribute, a fresh filter, every
        /// column and detail shown, and not dirty.
        /// </summary>
        public TestResultsStartupConfiguration()
        {
            _sortTestsBy = SortTestsBy.Probability;
            _attribute = string.Empty;
            _sortOrder = SortOrder.Descending;
            _testResultsFilter = new TestResultsFilter();
            _hideSourceDetails = false;
            _hideAttributeColumn = false;
            _hideProbabilityColumn = false;
            _hideSourceColumn = false;
            _hideSkipColumn = false;
            _hidePassColumn = false;
            _hideFailColumn = false;
            _hideUnknownColumn = false;
            _updateRequired = false;
        }
        #endregion
        #region IDisposable Members

        /// <summary>
        /// Detaches every listener through Dispose(true), then suppresses finalization.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// With disposing true, walks the array from GetInvocationList and removes each delegate,
        /// leaving UpdateStateChanged null. With false it does nothing.
        /// </summary>
        public void Dispose(bool disposing)
        {
            //
            // Remove all events listeners that are still listening for this object
            //
            if (disposing)
            {

                if (UpdateStateChanged != null)
                {
                    foreach (EventHandler d in UpdateStateChanged.GetInvocationList())
                    {
                        UpdateStateChanged -= d;
                    }
                }
            }
        }
        #endregion
        #region IDSISerializer Members

        /// <summary>
        /// Reads fields in exactly the order Write emits them: version, sort field and order as
        /// single bytes, the attribute string, the eight hide flags, then the filter's own record.
        /// The version is only read to move past it, so every stored record is parsed with this one
        /// layout.
        /// </summary>
        public void Read(ProjectReader reader)
        {
            var fileVersion = reader.ReadInt16();

            // Enum values are cast straight from a byte without checking that they are defined.
            _sortTestsBy = (SortTestsBy)reader.ReadByte();
            _sortOrder = (SortOrder)reader.ReadByte();
            _attribute = reader.ReadString();
            _hideSourceDetails = reader.ReadBoolean();
            _hideAttributeColumn = reader.ReadBoolean();
            _hideProbabilityColumn = reader.ReadBoolean();
            _hideSourceColumn = reader.ReadBoolean();
            _hideSkipColumn = reader.ReadBoolean();
            _hidePassColumn = reader.ReadBoolean();
            _hideFailColumn = reader.ReadBoolean();
            _hideUnknownColumn = reader.ReadBoolean();

            // The nested filter record is read into the existing filter instance. It comes last
            // because Write emits it after all flat fields.
            reader.ReadClassData(_testResultsFilter);
        }

        /// <summary>
        /// Writes the record Read expects. Neither side stores names or lengths for the flat
        /// fields, so the field order here and in Read must stay identical.
        /// </summary>
        public int Write(ProjectWriter writer)
        {
            writer.Write(FILEVER);

            writer.Write((byte)_sortTestsBy);
            writer.Write((byte)_sortOrder);
            writer.WriteString(_attribute);
            writer.Write(_hideSourceDetails);
            writer.Write(_hideAttributeColumn);
            writer.Write(_hideProbabilityColumn);
            writer.Write(_hideSourceColumn);
            writer.Write(_hideSkipColumn);
            writer.Write(_hidePassColumn);
            writer.Write(_hideFailColumn);
            writer.Write(_hideUnknownColumn);
            // The filter is serialized as a nested object after every flat field.
            writer.WriteObject(_testResultsFilter);

            return 9;
        }

        #endregion
        #region IXmlReader Members

        /// <summary>
        /// Applies one child node of the XML element, chosen by its exact, case-sensitive name, and
        /// returns true. An unknown name returns false and changes nothing. Nodes absent from the
        /// XML are never visited, so their fields keep the values they already had, which on a new
        /// instance are the constructor defaults.
        /// </summary>
        public bool Import(MlReader reader, string NodeName)
        {
            bool returnValue = true;
            //
            // Parse the XML
            //
            if (NodeName.Equals("SortTestsBy"))
            {
                // Absent text becomes an empty string before SortTestsByClass.ParseString converts
                // it.
                _sortTestsBy = SortTestsByClass.ParseString(reader.ReadTextNodeValue(NodeName) ?? string.Empty);
            }
            else if (NodeName.Equals("Attribute"))
            {
                _attribute = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
            }
            else if (NodeName.Equals("SortOrder"))
            {
                _sortOrder = SortOrderByClass.ParseString(reader.ReadTextNodeValue(NodeName) ?? string.Empty);
            }
            else if (NodeName.Equals("TestResultsFilter"))
            {
                // This node carries a nested object rather than a single value, so the reader
                // fills the existing filter from the node's content.
                reader.ReadObjectData(_testResultsFilter, NodeName);
            }
            else if (NodeName.Equals("HideSourceDetails"))
            {
                _hideSourceDetails = reader.ReadBooleanNodeValue(NodeName);
            }
            else if (NodeName.Equals("HideAttributeColumn"))
            {
                _hideAttributeColumn = reader.ReadBooleanNodeValue(NodeName);
            }
            else if (NodeName.Equals("HideProbabilityColumn"))
            {
                _hideProbabilityColumn = reader.ReadBooleanNodeValue(NodeName);
            }
            else if (NodeName.Equals("HideSourceColumn"))
            {
                _hideSourceColumn = reader.ReadBooleanNodeValue(NodeName);
            }
            else if (NodeName.Equals("HideSkipColumn"))
            {
                _hideSkipColumn = reader.ReadBooleanNodeValue(NodeName);
            }
            else if (NodeName.Equals("HidePassColumn"))
            {
                _hidePassColumn = reader.ReadBooleanNodeValue(NodeName);
            }
            else if (NodeName.Equals("HideFailColumn"))
            {
                _hideFailColumn = reader.ReadBooleanNodeValue(NodeName);
            }
            else if (NodeName.Equals("HideUnknownColumn"))
            {
                _hideUnknownColumn = reader.ReadBooleanNodeValue(NodeName);
            }
            else
            {
                returnValue = false;
            }
            return returnValue;
        }
        #endregion
        #region IXmlWriter Members

        /// <summary>
        /// Writes a TestResultsConfiguration element whose child names match those Import
        /// recognises. SortTestsBy and SortOrder go out through ToXmlString, the text form that
        /// Import feeds to the matching ParseString calls.
        /// </summary>
        public void WriteXml(XmlWriter writer)
        {
            writer.WriteStartElement("TestResultsConfiguration");
            writer.WriteElementString("SortTestsBy", _sortTestsBy.ToXmlString());
            // A blank attribute is left out entirely. On import a missing Attribute node keeps the
            // current value, which on a fresh instance is empty.
            if (!string.IsNullOrWhiteSpace(_attribute))
            {
                writer.WriteElementString("Attribute", _attribute);
            }
            writer.WriteElementString("SortOrder", _sortOrder.ToXmlString());
            // The filter writes its own element here, between the sort settings and the hide
            // flags, reached through the public property.
            TestResultsFilter.WriteXml(writer);

            //
            // Only values differing from the default false are written
            //
            if (_hideSourceDetails)
            {
                // Leaving out false flags works because the constructor default is false.
                // Importing into an instance that already has a flag set would keep it set, since
                // the missing node never clears it.
                writer.WriteElementString("HideSourceDetails", _hideSourceDetails.ToString());
            }
            if (_hideAttributeColumn)
            {
                writer.WriteElementString("HideAttributeColumn", _hideAttributeColumn.ToString());
            }
            if (_hideProbabilityColumn)
            {
                writer.WriteElementString("HideProbabilityColumn", _hideProbabilityColumn.ToString());
            }
            if (_hideSourceColumn)
            {
                writer.WriteElementString("HideSourceColumn", _hideSourceColumn.ToString());
            }
            if (_hideSkipColumn)
            {
                writer.WriteElementString("HideSkipColumn", _hideSkipColumn.ToString());
            }
            if (_hidePassColumn)
            {
                writer.WriteElementString("HidePassColumn", _hidePassColumn.ToString());
            }
            if (_hideFailColumn)
            {
                writer.WriteElementString("HideFailColumn", _hideFailColumn.ToString());
            }
            if (_hideUnknownColumn)
            {
                writer.WriteElementString("HideUnknownColumn", _hideUnknownColumn.ToString());
            }
            writer.WriteEndElement();
        }
        #endregion
    }
}
