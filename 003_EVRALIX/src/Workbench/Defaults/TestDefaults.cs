/*
 * Holds default settings for tests. These cover the layout style, pass and fail texts, how
 * parameter behaviour is sourced, XML attribute names for test codes and remote commands, a remote
 * test host and port, and an ordered list of description source definitions. Public setters mark
 * the object as changed through UpdateRequired, which raises UpdateStateChanged, while loading
 * writes fields directly and leaves the flag alone. Loading relies on this order: InitializeReader
 * empties the description list, Import and ReadDescriptionSources fill fields and the list, and
 * ReaderPostProcessing restores a default entry if none was read and renumbers the list. WriteXml
 * renumbers and sorts the list again before writing it.
 */
using System;
using System.Collections.Generic;

using EVRALIX.Project.Text;
using EVRALIX.Xml;

namespace EVRALIX.Workbench.Defaults
{
    public class TestDefaults : IXmlReader, IXmlReaderPreProcess, IXmlReaderPostProcessing, IDisposable
    {
        /// <summary>
        /// Raised on every assignment to UpdateRequired, including ones that do not change it;
        /// ResetUpdateRequired clears the flag without raising it.
        /// </summary>
        public event EventHandler? UpdateStateChanged;
        private void OnUpdateStateChanged(EventArgs e)
        {
            if (UpdateStateChanged != null)
            {
                UpdateStateChanged(this, e);
            }
        }

        private GuidedTroubleshootingLayoutStyle _layoutStyle;
        public GuidedTroubleshootingLayoutStyle LayoutStyle
        {
            get => _layoutStyle;
            set
            {
                // An equal value returns early, so re-assigning the current setting does not mark
                // the object as changed; every setter in this class keeps this rule.
                if (_layoutStyle == value)
                    return;
                _layoutStyle = value;
                UpdateRequired = true;
            }
        }

        private string _defaultPassText;
        public string DefaultPassText
        {
            get => _defaultPassText;
            set
            {
                if (_defaultPassText == value)
                    return;
                _defaultPassText = value;
                UpdateRequired = true;
            }
        }

        private string _defaultFailText;
        public string DefaultFailText
        {
            get => _defaultFailText;
            set
            {
                if (_defaultFailText == value)
                    return;
                _defaultFailText = value;
                UpdateRequired = true;
            }
        }

        private ParameterBehaviorSource _parameterBehaviorSource;
        public ParameterBehaviorSource ParameterBehaviorSource
        {
            get => _parameterBehaviorSource;
            set
            {
                if (_parameterBehaviorSource == value)
                    return;
                _parameterBehaviorSource = value;
                UpdateRequired = true;
            }
        }
        private string _parameterAttribute;
        public string ParameterAttribute
        {
            get => _parameterAttribute;
            set
            {
                if (_parameterAttribute == value)
                    return;
                _parameterAttribute = value;
                UpdateRequired = true;
            }
        }

        /// <summary>
        /// The name of the XML Attribute that specifies the code attached to the default test definition(s)
        /// </summary>
        private string _testCodeAttribute;
        public string TestCodeAttribute
        {
            get => _testCodeAttribute;
            set
            {
                if (_testCodeAttribute != value)
                {
                    _testCodeAttribute = value;
                    UpdateRequired = true;
                }
            }
        }

        /// <summary>
        /// The name of the XML Attribute that defines any remote command, if one is associated with the default test definition(s)
        /// </summary>
        private string _remoteCommandAttribute;
        public string RemoteCommandAttribute
        {
            get => _remoteCommandAttribute;
            set
            {
                if (_remoteCommandAttribute != value)
                {
                    _remoteCommandAttribute = value;
                    UpdateRequired = true;
                }
            }
        }

        /// <summary>
        /// The name of the XML Attribute that defines any remote command parameter, if needed for any default test definition(s)
        /// </summary>
        private string _remoteParameterAttribute;
        public string RemoteParameterAttribute
        {
            get => _remoteParameterAttribute;
            set
            {
                if (_remoteParameterAttribute != value)
                {
                    _remoteParameterAttribute = value;
                    UpdateRequired = true;
                }
            }
        }

        /// <summary>
        /// The name of the host machine that defines where remote TCC Screens will reside by default
        /// </summary>
        private string _defaultRemoteTestHost = "localhost";
        /// <summary>
        /// Starts as "localhost" until it is set or loaded. A loaded DefaultRemoteTestHost element
        /// with no text replaces it with an empty string.
        /// </summary>
        public string DefaultRemoteTestHost
        {
            get => _defaultRemoteTestHost;
            set
            {
                if (_defaultRemoteTestHost != value)
                {
                    _defaultRemoteTestHost = value;
                    UpdateRequired = true;
                }
            }
        }

        /// <summary>
        /// The TCP port number of the remote test host server
        /// </summary>
        private int _defaultRemoteTestTCPPort = 17650;
        /// <summary>
        /// Starts at 17650. A loaded value comes from ReadIntNodeValue, and this class does no
        /// range check on it.
        /// </summary>
        public int DefaultRemoteTestTCPPort
        {
            get => _defaultRemoteTestTCPPort;
            set
            {
                if (_defaultRemoteTestTCPPort != value)
                {
                    _defaultRemoteTestTCPPort = value;
                    UpdateRequired = true;
                }
            }
        }

        /// <summary>
        /// Starts with the single default definition, so a newly constructed object has one source.
        /// InitializeReader clears it before loading.
        /// </summary>
        public List<DescriptionSourceDefinition> DescriptionSources { get; private set; } = [DescriptionSourceDefinition.DefaultTestDefinition];

        private bool _updateRequired = false;
        public bool UpdateRequired // when a parent object loads a child object, do not force the parent object to update!
        {
            get => _updateRequired;
            set
            {
                _updateRequired = value;
                // The event fires even when false is assigned; use ResetUpdateRequired to clear
                // the flag quietly.
                OnUpdateStateChanged(EventArgs.Empty);
            }
        }
        public void ResetUpdateRequired()
        {
            _updateRequired = false;
        }

        /// <summary>
        /// Returns one more than the largest ID in the list, or 0 when the list is empty or every
        /// ID is negative. Example: for IDs 0, 3, 1 the running value goes 1, then 4, then stays 4,
        /// so 4 is returned.
        /// </summary>
        public int NextSourceID
        {
            get
            {
                int id = 0;
                foreach (DescriptionSourceDefinition item in this.DescriptionSources)
                {
                    if (item.ID >= id) id = item.ID + 1;
                }
                return id;
            }
        }

        /// <summary>
        /// Gives every string field a non-null starting value; the remote host and port keep their
        /// field initializers.
        /// </summary>
        public TestDefaults()
        {
            _layoutStyle = GuidedTroubleshootingLayoutStyle.ClassicWorkbench;
            _defaultPassText = WinFormStrings.PassText1;
            _defaultFailText = WinFormStrings.FailText1;
            _parameterBehaviorSource = ParameterBehaviorSource.ExplicitlyDefined;
            _parameterAttribute = string.Empty;
            _testCodeAttribute = string.Empty;
            _remoteCommandAttribute = string.Empty;
            _remoteParameterAttribute = string.Empty;
        }
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        /// <summary>
        /// With disposing true, every handler is removed from UpdateStateChanged, so this object
        /// stops holding references to its subscribers. The loop uses a separate invocation-list
        /// array, so unsubscribing inside it is allowed.
        /// </summary>
        public void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (UpdateStateChanged != null)
                {
                    foreach (var item in UpdateStateChanged.GetInvocationList())
                    {
                        UpdateStateChanged -= (EventHandler)item;
                    }
                }
            }
        }

        /// <summary>
        /// Removes the default entry added by the property initializer, so loaded definitions
        /// replace it instead of being appended after it. An empty loaded list is refilled in
        /// ReaderPostProcessing.
        /// </summary>
        public void InitializeReader(MlReader reader)
        {
            DescriptionSources.Clear();
        }
        /// <summary>
        /// Maps each known child element to its field, bypassing the setters so loading neither
        /// sets UpdateRequired nor raises UpdateStateChanged. Returns false for any name it does
        /// not know; matching is ordinal and case-sensitive.
        /// </summary>
        public bool Import(MlReader reader, string NodeName)
        {

            if (NodeName.Equals("LayoutStyle"))
            {
                _layoutStyle = GuidedTroubleshootingLayoutStyleClass.ParseString(reader.ReadTextNodeValue(NodeName) ?? string.Empty);
            }
            else if (NodeName.Equals("DefaultPassText"))
            {
                _defaultPassText = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
            }
            else if (NodeName.Equals("DefaultFailText"))
            {
                _defaultFailText = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
            }
            else if (NodeName.Equals("DescriptionSources"))
            {
                // ReadDescriptionSources is passed as the import callback for the children of this
                // element.
                reader.ReadData(new MlReader.Import(this.ReadDescriptionSources), NodeName, "DescriptionSources Read Error.");
            }
            else if (NodeName.Equals("ParameterBehaviorSource"))
            {
                // If the text does not parse, the current value is kept; without a previous load
                // or set, that is ExplicitlyDefined from the constructor.
                if (ParameterBehaviorSourceClass.TryParseStringValue(reader.ReadTextNodeValue(NodeName) ?? string.Empty, out var result))
                {
                    _parameterBehaviorSource = result;
                }
            }
            else if (NodeName.Equals("ParameterAttribute"))
            {
                _parameterAttribute = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
            }
            else if (NodeName.Equals("TestCodeAttribute"))
            {
                _testCodeAttribute = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
            }
            else if (NodeName.Equals("RemoteCommandAttribute"))
            {
                _remoteCommandAttribute = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
            }
            else if (NodeName.Equals("RemoteParameterAttribute"))
            {
                _remoteParameterAttribute = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
            }
            else if (NodeName.Equals("DefaultRemoteTestHost"))
            {
                _defaultRemoteTestHost = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
            }
            else if (NodeName.Equals("DefaultRemoteTestTCPPort"))
            {
                _defaultRemoteTestTCPPort = reader.ReadIntNodeValue(NodeName);
            }
            else return false;
            return true;
        }
        /// <summary>
        /// Accepts only DescriptionSourceDefinition children and appends them in document order. A
        /// null result from ReadClassData is skipped but is still reported as handled.
        /// </summary>
        public bool ReadDescriptionSources(MlReader reader, string NodeName)
        {
            if (NodeName.Equals("DescriptionSourceDefinition"))
            {
                DescriptionSourceDefinition? source = reader.ReadClassData<DescriptionSourceDefinition>(NodeName);
                if (source != null)
                {
                    DescriptionSources.Add(source);
                }
            }
            else
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// After loading, an empty list gets the default definition back. Each entry's SortOrder is
        /// then set to its load position before sorting, so the list order follows document order.
        /// Example: three loaded entries get SortOrder 0, 1, 2 whatever values they carried.
        /// </summary>
        public void ReaderPostProcessing(MlReader reader)
        {
            if (this.DescriptionSources.Count == 0)
            {
                this.DescriptionSources.Add(DescriptionSourceDefinition.DefaultTestDefinition);
            }
            for (int i = 0; i < DescriptionSources.Count; i++)
            {
                DescriptionSources[i].SortOrder = i;
            }
            this.SortDescriptionSources();
        }
        public void WriteXml(System.Xml.XmlWriter writer)
        {
            // The first sort orders the list with the comparer. The loop then replaces the held
            // SortOrder values with 0 to n-1 in that order, and the second sort re-applies the
            // comparer to the renumbered entries.
            SortDescriptionSources();
            for (int i = 0; i < DescriptionSources.Count; i++)
            {
                DescriptionSources[i].SortOrder = i;
            }

            SortDescriptionSources();

            writer.WriteStartElement("TestDefaults");
            writer.WriteElementString("LayoutStyle", _layoutStyle.ToXmlString());
            writer.WriteElementString("DefaultPassText", _defaultPassText);
            writer.WriteElementString("DefaultFailText", _defaultFailText);

            writer.WriteElementString("ParameterBehaviorSource", ParameterBehaviorSourceClass.ToXmlString(_parameterBehaviorSource));
            // The four attribute names are written only when they hold non-whitespace text. On
            // reading, an absent element leaves the field at its empty constructor value, so a
            // whitespace-only name comes back empty after a save and reload.
            if (!string.IsNullOrWhiteSpace(_parameterAttribute))
            {
                writer.WriteElementString("ParameterAttribute", _parameterAttribute);
            }
            if (!string.IsNullOrWhiteSpace(_testCodeAttribute))
            {
                writer.WriteElementString("TestCodeAttribute", _testCodeAttribute);
            }
            if (!string.IsNullOrWhiteSpace(_remoteCommandAttribute))
            {
                writer.WriteElementString("RemoteCommandAttribute", _remoteCommandAttribute);
            }
            if (!string.IsNullOrWhiteSpace(_remoteParameterAttribute))
            {
                writer.WriteElementString("RemoteParameterAttribute", _remoteParameterAttribute);
            }
            // The host and port are always written, even when they still hold their initial
            // values.
            writer.WriteElementString("DefaultRemoteTestHost", _defaultRemoteTestHost);
            writer.WriteElementString("DefaultRemoteTestTCPPort", _defaultRemoteTestTCPPort.ToString());

            // The description list is written last, after the scalar settings, inside the
            // TestDefaults element.
            WriteDescriptionSourcesXml(writer);

            writer.WriteEndElement();
        }

        /// <summary>
        /// Each definition writes its own element in the current list order, so callers that want
        /// the renumbered order must sort first, as WriteXml does.
        /// </summary>
        public void WriteDescriptionSourcesXml(System.Xml.XmlWriter writer)
        {
            writer.WriteStartElement("DescriptionSources");
            foreach (DescriptionSourceDefinition source in this.DescriptionSources)
            {
                source.WriteXml(writer);
            }
            writer.WriteEndElement();
        }

        /// <summary>
        /// List.Sort is not a stable sort, so entries the comparer treats as equal may swap their
        /// relative order.
        /// </summary>
        public void SortDescriptionSources()
        {
            DescriptionSources.Sort(DescriptionSourceDefinition.CompareBySortOrder);
        }
    }
}
