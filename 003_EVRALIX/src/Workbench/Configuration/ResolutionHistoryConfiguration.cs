/*
 * Holds the settings for a resolution history display: the history method, the start date range, a
 * most-recent count, four display and include flags, and a sorted list of attribute IDs. Each
 * property setter ignores a value equal to the current one and otherwise sets UpdateRequired,
 * whose setter raises UpdateStateChanged so an owner can see that the settings changed. The
 * settings persist two ways: a versioned binary record through Read and Write, and XML through
 * WriteXml and Import, which the caller invokes once per child node name. Attribute IDs travel
 * only through XML, and Clone returns a copy whose attribute list starts empty.
 */
using EVRALIX.Serialization;
using EVRALIX.Xml;
using System;
using System.Linq;

namespace EVRALIX.Workbench.Configuration
{
    public class ResolutionHistoryConfiguration : IDSISerializer, IXmlReader, IDisposable
    {
        #region UpdateStateChanged Event Members
        /// <summary>
        /// Raised every time UpdateRequired is assigned, including when it is set to false;
        /// ResetUpdateRequired is the only way to clear the flag without raising it.
        /// </summary>
        public event System.EventHandler? UpdateStateChanged;
        private void OnUpdateStateChanged(System.EventArgs e)
        {
            UpdateStateChanged?.Invoke(this, e);
        }
        #endregion

        #region Member Variables
        private ResolutionHistoryMethod _resolutionHistoryMethod;
        private DateRange _resolutionStartDateRange;
        private int _mostRecentCount;
        private bool _displayByCondition;
        private bool _showEffectivity;
        private bool _groupResolutionsByCategory;
        private bool _includeByStep;
        private bool _includeByTest;
        /// <summary>
        /// Filled by Import from a comma-separated node and written back by WriteXml; neither the
        /// binary record nor Clone carries it.
        /// </summary>
        private EVRALIX.Collections.SortedIntList _attributeIDs;
        private bool _updateRequired;
        #endregion

        #region Public Properties
        public ResolutionHistoryMethod ResolutionHistoryMethod
        {
            get
            {
                return _resolutionHistoryMethod;
            }
            set
            {
                // An equal value returns early, so assigning the current value does not mark the
                // settings as needing an update or raise UpdateStateChanged.
                if (_resolutionHistoryMethod == value)
                    return;
                _resolutionHistoryMethod = value;
                UpdateRequired = true;
            }
        }

        public DateRange ResolutionStartDateRange
        {
            get
            {
                return _resolutionStartDateRange;
            }
            set
            {
                if (_resolutionStartDateRange == value)
                    return;
                _resolutionStartDateRange = value;
                UpdateRequired = true;
            }
        }

        public int MostRecentCount
        {
            get
            {
                return _mostRecentCount;
            }
            set
            {
                if (_mostRecentCount == value)
                    return;
                _mostRecentCount = value;
                UpdateRequired = true;
            }
        }

        public bool DisplayByCondition
        {
            get
            {
                return _displayByCondition;
            }
            set
            {
                if (_displayByCondition == value)
                    return;
                _displayByCondition = value;
                UpdateRequired = true;
            }
        }

        public bool ShowEffectivity
        {
            get
            {
                return _showEffectivity;
            }
            set
            {
                if (_showEffectivity == value)
                    return;
                _showEffectivity = value;
                UpdateRequired = true;
            }
        }

        public bool GroupResolutionsByCategory
        {
            get
            {
                return _groupResolutionsByCategory;
            }
            set
            {
                if (_groupResolutionsByCategory == value)
                    return;
                _groupResolutionsByCategory = value;
                UpdateRequired = true;
            }
        }

        public bool IncludeByStep
        {
            get
            {
                return _includeByStep;
            }
            set
            {
                if (_includeByStep == value)
                    return;
                _includeByStep = value;
                UpdateRequired = true;
            }
        }

        public bool IncludeByTest
        {
            get
            {
                return _includeByTest;
            }
            set
            {
                if (_includeByTest == value)
                    return;
                _includeByTest = value;
                UpdateRequired = true;
            }
        }

        public EVRALIX.Collections.SortedIntList AttributeIDs
        {
            get
            {
                return _attributeIDs;
            }
            set
            {
                // Only replacing the list goes through this setter; adding IDs to the existing
                // list does not set UpdateRequired.
                if (_attributeIDs == value)
                    return;
                _attributeIDs = value;
                UpdateRequired = true;
            }
        }

        /// <summary>
        /// Setting this property to either value raises UpdateStateChanged, so listeners are told
        /// about false as well as true.
        /// </summary>
        public bool UpdateRequired
        {
            get
            {
                return _updateRequired;
            }
            set
            {
                _updateRequired = value;
                OnUpdateStateChanged(EventArgs.Empty);
            }
        }

        /// <summary>
        /// Writes the field directly and bypasses the property, so no UpdateStateChanged event is
        /// raised after a save or refresh clears the flag.
        /// </summary>
        public void ResetUpdateRequired()
        {
            _updateRequired = false;
        }
        #endregion

        #region Event Functions
        /// <summary>
        /// Handler with the standard event signature that marks this configuration dirty when a
        /// member it listens to reports a change.
        /// </summary>
        private void Member_UpdateStateChanged(object sender, EventArgs e)
        {
            UpdateRequired = true;
        }
        #endregion

        #region Constructors
        /// <summary>
        /// Defaults: quantity-based history over the last 90 days, the 100 most recent entries,
        /// grouping by category on, and both step and test resolutions included.
        /// </summary>
        public ResolutionHistoryConfiguration()
        {
            _resolutionHistoryMethod = ResolutionHistoryMethod.ByQuantity;
            _resolutionStartDateRange = DateRange.Last90Days;
            _mostRecentCount = 100;
            _displayByCondition = false;
            _showEffectivity = false;
            _groupResolutionsByCategory = true;
            _includeByStep = true;
            _includeByTest = true;
            _attributeIDs = new EVRALIX.Collections.SortedIntList();
            _updateRequired = false;
        }

        /// <summary>
        /// The attribute list always starts empty and the update flag false, whatever the arguments
        /// are.
        /// </summary>
        public ResolutionHistoryConfiguration(ResolutionHistoryMethod method, DateRange dateRange, int mostRecentCount, bool displayByCondition, bool showEffectivity, bool groupResolutionsByCategory, bool includeByStep, bool includeByTest)
        {
            _resolutionHistoryMethod = method;
            _resolutionStartDateRange = dateRange;
            _mostRecentCount = mostRecentCount;
            _displayByCondition = displayByCondition;
            _showEffectivity = showEffectivity;
            _groupResolutionsByCategory = groupResolutionsByCategory;
            _includeByStep = includeByStep;
            _includeByTest = includeByTest;
            _attributeIDs = new EVRALIX.Collections.SortedIntList();
            _updateRequired = false;
        }
        #endregion

        #region IDispose Members
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Strips every subscriber from UpdateStateChanged so that this object no longer holds
        /// references to its listeners.
        /// </summary>
        public void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (UpdateStateChanged is not null)
                {
                    // GetInvocationList returns a separate array, so removing handlers from the
                    // event inside the loop does not disturb the iteration.
                    foreach (EventHandler handler in UpdateStateChanged.GetInvocationList().Cast<EventHandler>())
                        UpdateStateChanged -= handler;
                }
            }
        }

        #endregion

        #region IDSISerializer Members
        /// <summary>
        /// Version stamp written at the head of each binary record; Read uses it to decide which
        /// trailing fields are present.
        /// </summary>
        private static readonly short FILEVER = 101;

        public void Read(ProjectReader reader)
        {
            // The version must be read first. A record older than 101 stops after the grouping
            // flag, so IncludeByStep and IncludeByTest keep their current values, which are true
            // on a default-constructed object.
            short filever = reader.ReadInt16();
            _resolutionHistoryMethod = (ResolutionHistoryMethod)reader.ReadByte();
            _resolutionStartDateRange = (DateRange)reader.ReadByte();
            _mostRecentCount = reader.ReadInt32();
            _displayByCondition = reader.ReadBoolean();
            _showEffectivity = reader.ReadBoolean();
            _groupResolutionsByCategory = reader.ReadBoolean();
            if (filever >= 101)
            {
                _includeByStep = reader.ReadBoolean();
                _includeByTest = reader.ReadBoolean();
            }
        }

        /// <summary>
        /// Fields are written in the same order Read consumes them, always with the current
        /// version, so both include flags are always present in newly written records.
        /// </summary>
        public int Write(ProjectWriter writer)
        {
            writer.Write(FILEVER);
            writer.Write((byte)_resolutionHistoryMethod);
            writer.Write((byte)_resolutionStartDateRange);
            writer.Write(_mostRecentCount);
            writer.Write(_displayByCondition);
            writer.Write(_showEffectivity);
            writer.Write(_groupResolutionsByCategory);
            writer.Write(_includeByStep);
            writer.Write(_includeByTest);
            return 9;
        }
        #endregion

        #region IXmlReader Members
        /// <summary>
        /// Returns true when NodeName is one of the recognized settings and the value was consumed;
        /// an unrecognized name returns false so the caller can handle or skip that node. Fields
        /// are assigned directly, so importing does not set UpdateRequired.
        /// </summary>
        public bool Import(MlReader reader, string NodeName)
        {
            if (NodeName.Equals("ResolutionHistoryMethod"))
            {
                // A missing text value becomes an empty string before it is parsed, so ParseString
                // never receives null.
                string textValue = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
                _resolutionHistoryMethod = ResolutionHistoryMethodClass.ParseString(textValue);
            }
            else if (NodeName.Equals("ResolutionStartDateRange"))
            {
                string textValue = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
                _resolutionStartDateRange = DateRangeClass.ParseString(textValue);
            }
            else if (NodeName.Equals("MostRecentCount"))
            {
                _mostRecentCount = reader.ReadIntNodeValue(NodeName);
            }
            else if (NodeName.Equals("DisplayByCondition"))
            {
                _displayByCondition = reader.ReadBooleanNodeValue(NodeName);
            }
            else if (NodeName.Equals("ShowEffectivity"))
            {
                _showEffectivity = reader.ReadBooleanNodeValue(NodeName);
            }
            else if (NodeName.Equals("GroupResolutionsByCategory"))
            {
                _groupResolutionsByCategory = reader.ReadBooleanNodeValue(NodeName);
            }
            else if (NodeName.Equals("IncludeByStep"))
            {
                _includeByStep = reader.ReadBooleanNodeValue(NodeName);
            }
            else if (NodeName.Equals("IncludeByTest"))
            {
                _includeByTest = reader.ReadBooleanNodeValue(NodeName);
            }
            else if (NodeName.Equals("AttributeIDs"))
            {
                // IDs are added to the existing list rather than replacing it. For example,
                // "3,x,,7" splits to "3", "x" and "7", because the empty entry is dropped; "x"
                // fails TryParse and is skipped, so only 3 and 7 are added.
                string value = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
                if (value.Length > 0)
                {
                    string[] values = value.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                    foreach (string s in values)
                    {
                        if (int.TryParse(s, out int intVal))
                            _attributeIDs.Add(intVal);
                    }
                }
            }
            else
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Writes one wrapper element with a child per setting. Enums are written with ToString and
        /// read back by the ParseString helpers in Import, and booleans and integers are written in
        /// their ToString form.
        /// </summary>
        public void WriteXml(System.Xml.XmlWriter writer)
        {
            writer.WriteStartElement("ResolutionHistoryConfiguration");
            writer.WriteElementString("ResolutionHistoryMethod", _resolutionHistoryMethod.ToString());
            writer.WriteElementString("ResolutionStartDateRange", _resolutionStartDateRange.ToString());
            writer.WriteElementString("MostRecentCount", _mostRecentCount.ToString());
            writer.WriteElementString("DisplayByCondition", _displayByCondition.ToString());
            writer.WriteElementString("ShowEffectivity", _showEffectivity.ToString());
            writer.WriteElementString("GroupResolutionsByCategory", _groupResolutionsByCategory.ToString());
            writer.WriteElementString("IncludeByStep", _includeByStep.ToString());
            writer.WriteElementString("IncludeByTest", _includeByTest.ToString());
            System.Text.StringBuilder sb = new System.Text.StringBuilder(100);
            foreach (int attributeId in _attributeIDs)
            {
                // A comma goes only between entries, so the list 4, 9 becomes "4,9".
                if (sb.Length > 0)
                    sb.Append(',');
                sb.Append(attributeId);
            }
            // An empty attribute list writes no AttributeIDs element at all, and Import then
            // leaves the list untouched.
            if (sb.Length > 0)
                writer.WriteElementString("AttributeIDs", sb.ToString());
            writer.WriteEndElement();
        }
        #endregion

        #region Private Functions
        /// <summary>
        /// Builds the copy through the eight-argument constructor, so the copy has no subscribers,
        /// an update flag of false and an empty attribute list.
        /// </summary>
        public ResolutionHistoryConfiguration Clone()
        {
            return new ResolutionHistoryConfiguration(_resolutionHistoryMethod, _resolutionStartDateRange, _mostRecentCount, _displayByCondition, _showEffectivity, _groupResolutionsByCategory, _includeByStep, _includeByTest);
        }
        #endregion
    }
}
