/*
 * Holds the display settings of a suspect list and keeps them in step with the project. A change
 * through any property setter marks the object dirty via UpdateRequired, which raises
 * UpdateStateChanged for listeners; ResetUpdateRequired clears the flag silently. The same
 * settings travel in two formats. One is a versioned binary record handled by Read and Write. The
 * other is an XML element written by WriteXml and read back one child node at a time by Import.
 * Read and Import assign fields directly, so loading never marks the object dirty or raises the
 * event.
 */
using EVRALIX.Serialization;
using EVRALIX.Xml;
using System;
using System.Collections.Generic;
using System.Xml;

namespace EVRALIX.Workbench.Configuration
{
    /// <summary>
    /// Implements both the binary project interface and the XML reader interface, so one instance
    /// can be filled from either format.
    /// </summary>
    public class SuspectListConfiguration : IDSISerializer, IXmlReader
    {
        /// <summary>
        /// Version stamp written ahead of every binary record; 0x65 is 101. Read only reads the two
        /// trailing flags when the stamp is at least 101, so this value and that check must move
        /// together.
        /// </summary>
        private static readonly short FILEVER = 0x65;

        /// <summary>
        /// Free-text sort key, compared by string equality in its setter and written as-is to both
        /// formats.
        /// </summary>
        private string _sortSuspectsBy;
        private bool _showDownstreamConnections;
        private bool _showUpstreamConnections;
        private bool _showProbabilities;
        private bool _showRootFailures;
        /// <summary>
        /// Ordered names of the attributes to show. The list is exposed by reference through
        /// DisplayAtributes, so edits made through that list bypass UpdateRequired and raise no
        /// event.
        /// </summary>
        private List<string> _displayAttributes;
        /// <summary>
        /// Stored as a single byte in the binary record and as its enum name in XML.
        /// </summary>
        private IndependentModeListType _independentModeListType;
        private bool _alwaysDisplayByType;
        private bool _showObjectReferences;

        /// <summary>
        /// Raised on every assignment to UpdateRequired, including assignments of false or of the
        /// value it already holds.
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
        /// Each setter in this class returns early on an unchanged value. Re-assigning the same
        /// setting therefore neither marks the object dirty nor raises UpdateStateChanged.
        /// </summary>
        public string SortSuspectsBy
        {
            get
            {
                return _sortSuspectsBy;
            }
            set
            {
                if (_sortSuspectsBy == value)
                    return;

                _sortSuspectsBy = value;
                UpdateRequired = true;
            }
        }
        public bool ShowDownstreamConnections
        {
            get { return _showDownstreamConnections; }
            set
            {
                if (_showDownstreamConnections == value)
                    return;

                _showDownstreamConnections = value;
                UpdateRequired = true;
            }
        }
        public bool ShowUpstreamConnections
        {
            get { return _showUpstreamConnections; }
            set
            {
                if (_showUpstreamConnections == value)
                    return;
                _showUpstreamConnections = value;
                UpdateRequired = true;
            }
        }
        public bool ShowProbabilities
        {
            get { return _showProbabilities; }
            set
            {
                if (_showProbabilities == value)
                    return;

                _showProbabilities = value;
                UpdateRequired = true;
            }
        }
        public bool ShowRootFailures
        {
            get { return _showRootFailures; }
            set
            {
                if (_showRootFailures == value)
                    return;

                _showRootFailures = value;
                UpdateRequired = true;
            }
        }
        public List<string> DisplayAtributes => _displayAttributes;
        public IndependentModeListType IndependentModeListType
        {
            get { return _independentModeListType; }
            set
            {
                if (_independentModeListType == value)
                    return;

                _independentModeListType = value;
                UpdateRequired = true;
            }
        }
        public bool AlwaysDisplayByType
        {
            get { return _alwaysDisplayByType; }
            set
            {
                if (_alwaysDisplayByType == value)
                    return;

                _alwaysDisplayByType = value;
                UpdateRequired = true;
            }
        }
        public bool ShowObjectReferences
        {
            get { return _showObjectReferences; }
            set
            {
                if (_showObjectReferences == value)
                    return;

                _showObjectReferences = value;
                UpdateRequired = true;
            }
        }
        private bool _updateRequired;
        /// <summary>
        /// Dirty flag for unsaved changes. Its setter raises UpdateStateChanged unconditionally, so
        /// a handler of that event that assigns UpdateRequired again triggers itself.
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
        /// Clears the dirty flag without raising UpdateStateChanged, unlike assigning
        /// UpdateRequired = false.
        /// </summary>
        public void ResetUpdateRequired()
        {
            _updateRequired = false;
        }

        /// <summary>
        /// Handler shape for a child object's change event: any change reported by the sender marks
        /// this object dirty, which in turn raises this object's own event.
        /// </summary>
        private void Member_UpdateStateChanged(object sender, EventArgs e)
        {
            UpdateRequired = true;
        }

        #endregion

        #region Constructor

        /// <summary>
        /// Defaults for a new list: alphabetical sorting, both connection directions and root
        /// failures shown, probabilities and object references hidden, a grouped independent-mode
        /// list, no attributes, and not dirty.
        /// </summary>
        public SuspectListConfiguration()
        {
            _sortSuspectsBy = "Alphabetically";
            _showDownstreamConnections = true;
            _showUpstreamConnections = true;
            _showProbabilities = false;
            _showRootFailures = true;
            _displayAttributes = new List<string>();
            _independentModeListType = IndependentModeListType.Grouped;
            _alwaysDisplayByType = false;
            _showObjectReferences = false;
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
        /// With disposing true, walks the array returned by GetInvocationList and removes each
        /// delegate, leaving UpdateStateChanged null. With false it does nothing.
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
        /// Reads one binary record in the order Write produced it, and the leading version decides
        /// the layout. A version 100 record has no upstream flag, so upstream copies the downstream
        /// value. Version 101 and later carry the upstream and object-reference flags at the end.
        /// Example: a record stamped 100 with downstream true yields upstream true, and object
        /// references keep their current value.
        /// </summary>
        public void Read(ProjectReader reader)
        {
            var fileVersion = reader.ReadInt16();

            _sortSuspectsBy = reader.ReadString();
            _showDownstreamConnections = reader.ReadBoolean();
            if (fileVersion == 100)
                _showUpstreamConnections = _showDownstreamConnections;
            _showProbabilities = reader.ReadBoolean();
            _showRootFailures = reader.ReadBoolean();

            // Names are appended to the current list rather than replacing it, so only a fresh
            // instance ends up with exactly the stored names. A count of zero or less reads none.
            var attributeCount = reader.ReadInt32();
            for (int index = 0; index < attributeCount; index++)
            {
                _displayAttributes.Add(reader.ReadString());
            }

            // The enum comes back from a single byte; the cast accepts any byte without checking
            // that the value is defined.
            _independentModeListType = (IndependentModeListType)reader.ReadByte();
            _alwaysDisplayByType = reader.ReadBoolean();
            if (fileVersion >= 101)
            {
                _showUpstreamConnections = reader.ReadBoolean();
                _showObjectReferences = reader.ReadBoolean();
            }
        }

        /// <summary>
        /// Writes the layout Read handles for version 101: stamp, sort key, downstream,
        /// probabilities, root failures, attribute count and names, list-type byte, always-by-type,
        /// then upstream and object references. The order must match Read field for field. Upstream
        /// sits with the version-101 fields at the end, not next to downstream.
        /// </summary>
        public int Write(ProjectWriter writer)
        {
            writer.Write(FILEVER);

            int bytesWritten = 0;

            bytesWritten += writer.WriteString(_sortSuspectsBy);
            writer.Write(_showDownstreamConnections);
            writer.Write(_showProbabilities);
            writer.Write(_showRootFailures);

            int attributeCount = _displayAttributes.Count;
            // The count precedes the names so Read knows how many strings to consume.
            writer.Write(attributeCount);
            for (int index = 0; index < attributeCount; index++)
            {
                bytesWritten += writer.WriteString(_displayAttributes[index]);
            }

            writer.Write((byte)_independentModeListType);
            writer.Write(_alwaysDisplayByType);
            writer.Write(_showUpstreamConnections);
            writer.Write(_showObjectReferences);
            return 11;
        }

        #endregion
        #region IXmlReader Members

        /// <summary>
        /// Called with the name of one child node of the XML element. Matches the name exactly and
        /// case-sensitively, reads that node's value into the matching field and returns true. Any
        /// unknown name returns false and leaves the state unchanged.
        /// </summary>
        public bool Import(MlReader reader, string NodeName)
        {
            bool returnValue = true;
            //
            // Parse the XML
            //
            if (NodeName.Equals("SortSuspectsBy"))
            {
                // Absent text becomes an empty string, so the sort key is never null after import.
                _sortSuspectsBy = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
            }
            else if (NodeName.Equals("ShowSuspectedConnections"))
            {
                // Only appears in older project, but this will still work if a user tries to open an older project
                // Just read the value into ShowDownstreamConnections and ShowUpstreamConnections
                bool suspect = reader.ReadBooleanNodeValue(NodeName);
                // A later call for ShowDownstreamConnections or ShowUpstreamConnections overwrites
                // the value set here.
                _showDownstreamConnections = _showUpstreamConnections = suspect;
            }
            else if (NodeName.Equals("ShowDownstreamConnections"))
            {
                _showDownstreamConnections = reader.ReadBooleanNodeValue(NodeName);
            }
            else if (NodeName.Equals("ShowUpstreamConnections"))
            {
                _showUpstreamConnections = reader.ReadBooleanNodeValue(NodeName);
            }
            else if (NodeName.Equals("ShowProbabilities"))
            {
                _showProbabilities = reader.ReadBooleanNodeValue(NodeName);
            }
            else if (NodeName.Equals("ShowRootFailures"))
            {
                _showRootFailures = reader.ReadBooleanNodeValue(NodeName);
            }
            else if (NodeName.Equals("DisplayAttribute"))
            {
                // Each DisplayAttribute node adds one entry. Blank or whitespace-only values are
                // dropped, while repeated names are kept.
                String attribute = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
                if (!string.IsNullOrWhiteSpace(attribute))
                {
                    _displayAttributes.Add(attribute);
                }
            }
            else if (NodeName.Equals("IndependentModeListType"))
            {
                // An absent value reaches IndependentModeListTypeClass.ParseString as an empty
                // string.
                _independentModeListType = IndependentModeListTypeClass.ParseString(reader.ReadTextNodeValue(NodeName) ?? string.Empty);
            }
            else if (NodeName.Equals("AlwaysDisplayByType"))
            {
                _alwaysDisplayByType = reader.ReadBooleanNodeValue(NodeName);
            }
            else if (NodeName.Equals("ShowObjectReferences"))
            {
                _showObjectReferences = reader.ReadBooleanNodeValue(NodeName);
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
        /// Writes a SuspectListConfiguration element whose child names match those Import
        /// recognises. Booleans are written through bool.ToString as True or False. The attribute
        /// list becomes one DisplayAttribute element per entry, in list order. The legacy
        /// ShowSuspectedConnections node is never written.
        /// </summary>
        public void WriteXml(XmlWriter writer)
        {
            writer.WriteStartElement("SuspectListConfiguration");
            writer.WriteElementString("SortSuspectsBy", _sortSuspectsBy);
            writer.WriteElementString("ShowDownstreamConnections", _showDownstreamConnections.ToString());
            writer.WriteElementString("ShowUpstreamConnections", _showUpstreamConnections.ToString());
            writer.WriteElementString("ShowProbabilities", _showProbabilities.ToString());
            writer.WriteElementString("ShowRootFailures", _showRootFailures.ToString());
            foreach (var item in _displayAttributes)
            {
                writer.WriteElementString("DisplayAttribute", item);
            }
            // Written with the enum's ToString name, while Import turns the text back through
            // IndependentModeListTypeClass.ParseString.
            writer.WriteElementString("IndependentModeListType", _independentModeListType.ToString());
            writer.WriteElementString("AlwaysDisplayByType", _alwaysDisplayByType.ToString());
            writer.WriteElementString("ShowObjectReferences", _showObjectReferences.ToString());
            writer.WriteEndElement();
        }
        #endregion
    }
}
