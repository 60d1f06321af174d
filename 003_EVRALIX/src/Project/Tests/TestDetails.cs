/*
 * Holds the presentation settings of one design test and tracks whether any of them changed.
 * Property setters go through the shared Set helper, which raises UpdateRequired only on a real
 * change, while Import writes the backing fields directly, so loading from XML does not mark the
 * details changed. InitializeReader stores the diagnostic's default address and port, and they
 * stay unless a SendIPAddress or SendTcpPort node names others. WriteXml leaves those two elements
 * out while they still equal the defaults passed in, so the defaults stay implicit in the file.
 */
using System;
using System.Xml;

using EVRALIX.Collections;
using EVRALIX.Project.Text;
using EVRALIX.Views;
using EVRALIX.Workbench;
using EVRALIX.Xml;
using SkiaSharp;

namespace EVRALIX.Project.Tests
{
    /// <summary>
    /// How a diagnostic presents one test of the design: its name and description, the panel
    /// layout, the buttons the user answers with, its behaviours, its popup messages and the host
    /// a remote command test is sent to.
    /// </summary>
    public class TestDetails : UpdatableObject, IDescriptionSourceObject, IXmlReader, IXmlReaderPreProcess
    {
        /// <summary>
        /// Clears the flag on the nested description source collection as well as on the details,
        /// so both report unchanged afterwards.
        /// </summary>
        public override void ResetUpdateRequired()
        {
            base.ResetUpdateRequired();
            DescriptionSources.ResetUpdateRequired();
        }

        /// <summary>
        /// The ID of the design test these details belong to.
        /// </summary>
        public int ID { get; set; }

        public Test? Test { get; set; }
        public WorkbenchDiagnostic? Diagnostic { get; set; }

        public TestDetails()
        {
        }

        /// <summary>
        /// Links both ways: the details take the test's ID, and the test's TestDetails points back
        /// here. DefaultName starts true, so Name then follows the test's name.
        /// </summary>
        public TestDetails(Test test)
        {
            ID = test.ID;
            Test = test;
            test.TestDetails = this;
        }

        #region properties
        // Each setter marks the details changed only when the value really changes.
        void Set<T>(ref T field, T value)
        {
            // Uses object.Equals, so strings compare by content and SKColor by value; setting
            // Button1Text to "OK" when it already holds "OK" leaves UpdateRequired untouched.
            if (!Equals(field, value))
            {
                field = value;
                UpdateRequired = true;
            }
        }

        bool _defaultName = true;
        /// <summary>
        /// While true, Name is the name of the design test.
        /// </summary>
        public bool DefaultName
        {
            get => _defaultName;
            set
            {
                // A no-op assignment returns early, so it does not raise UpdateRequired.
                if (_defaultName == value)
                    return;
                _defaultName = value;
                // Turning the default back on discards the custom name, so switching it off again
                // later starts from an empty name rather than the earlier one.
                if (_defaultName)
                    _name = string.Empty;
                UpdateRequired = true;
            }
        }

        string _name = string.Empty;
        public string Name
        {
            // With DefaultName true and no linked Test this returns an empty string; the stored
            // _name is only visible once DefaultName is false.
            get => _defaultName ? Test?.Name ?? string.Empty : _name;
            // Null becomes an empty string. Assigning a name does not clear DefaultName, so it is
            // not shown until DefaultName is set to false.
            set => Set(ref _name, value ?? string.Empty);
        }

        string _description = string.Empty;
        public string Description { get => _description; set => Set(ref _description, value ?? string.Empty); }

        public DescriptionSourceCollection DescriptionSources { get; } = new DescriptionSourceCollection();

        /// <summary>
        /// A single source whether or not it is flagged default; otherwise the first default one,
        /// else a new source for these details.
        /// </summary>
        public DescriptionSource DescriptionSource
        {
            get
            {
                // With exactly one source it is returned even if it is not flagged default. With
                // two sources and neither flagged, a fresh source is built on every call, and it
                // is not added to DescriptionSources.
                if (DescriptionSources.Count == 1)
                    return DescriptionSources[0];
                foreach (DescriptionSource ds in DescriptionSources)
                {
                    if (ds.IsDefault)
                        return ds;
                }
                return new DescriptionSource(null, this);
            }
        }

        /// <summary>
        /// IDs of the popup messages shown with the test.
        /// </summary>
        public SortedIntList Messages { get; } = new SortedIntList();

        string _infoDesignName = string.Empty;
        public string InfoDesignName { get => _infoDesignName; set => Set(ref _infoDesignName, value ?? string.Empty); }

        /// <summary>
        /// Starts at -1 and is written back as "-1" in the LayoutID element until a layout is set.
        /// </summary>
        int _screenLayoutID = -1;
        public int ScreenLayoutID { get => _screenLayoutID; set => Set(ref _screenLayoutID, value); }

        GuidedTroubleshootingDescriptionType _descriptionType = GuidedTroubleshootingDescriptionType.Inherited;
        public GuidedTroubleshootingDescriptionType GuidedTroubleshootingDescriptionType { get => _descriptionType; set => Set(ref _descriptionType, value); }

        TestBehavior _testBehavior = TestBehavior.Normal;
        public TestBehavior TestBehavior { get => _testBehavior; set => Set(ref _testBehavior, value); }

        RetestBehavior _retestBehavior = RetestBehavior.ResetAllTests;
        public RetestBehavior RetestBehavior { get => _retestBehavior; set => Set(ref _retestBehavior, value); }

        TestParameterBehavior _parameterBehavior = TestParameterBehavior.NormalPassFail;
        public TestParameterBehavior ParameterBehavior { get => _parameterBehavior; set => Set(ref _parameterBehavior, value); }

        ButtonIconType _buttonIcon = ButtonIconType.Normal;
        public ButtonIconType ButtonIcon { get => _buttonIcon; set => Set(ref _buttonIcon, value); }

        string _button1Text = string.Empty;
        public string Button1Text { get => _button1Text; set => Set(ref _button1Text, value ?? string.Empty); }

        SKColor _button1TextColor = SKColors.Black;
        public SKColor Button1TextColor { get => _button1TextColor; set => Set(ref _button1TextColor, value); }

        string _button1IconFile = string.Empty;
        public string Button1IconFile { get => _button1IconFile; set => Set(ref _button1IconFile, value ?? string.Empty); }

        string _button2Text = string.Empty;
        public string Button2Text { get => _button2Text; set => Set(ref _button2Text, value ?? string.Empty); }

        SKColor _button2TextColor = SKColors.Black;
        public SKColor Button2TextColor { get => _button2TextColor; set => Set(ref _button2TextColor, value); }

        string _button2IconFile = string.Empty;
        public string Button2IconFile { get => _button2IconFile; set => Set(ref _button2IconFile, value ?? string.Empty); }

        string _sendIPAddress = string.Empty;
        /// <summary>
        /// The host a remote command test is sent to; starts as the diagnostic's default.
        /// </summary>
        public string SendIPAddress { get => _sendIPAddress; set => Set(ref _sendIPAddress, value ?? string.Empty); }

        /// <summary>
        /// Stays 0 until InitializeReader or a SendTcpPort node supplies a port.
        /// </summary>
        int _sendTcpPort;
        public int SendTcpPort { get => _sendTcpPort; set => Set(ref _sendTcpPort, value); }
        #endregion

        public void LoadDefaultDescription(WorkbenchDiagnostic diagnostic, DescriptionControl textControl, DescriptionSource descriptionSource)
        {
            // Falls back to the stored description when the diagnostic has no defaults or the
            // defaults give no description for this test.
            string description = diagnostic.GetDefaults()?.TestDefaults.GetDefaultTestDescription(diagnostic.Design, Test) ?? _description;
            textControl.SetSource(diagnostic, descriptionSource, description, true);
        }

        #region Xml
        /// <summary>
        /// The reader parameters carry the diagnostic's default address and port, which the
        /// details keep unless the file names others.
        /// </summary>
        public void InitializeReader(MlReader reader)
        {
            // Needs at least two parameters. Element 0 is used only when it is a string, and
            // element 1 only when it is an int; otherwise that field keeps its value. Fields are
            // written directly, so UpdateRequired stays as it was.
            if (reader.Parameters is object[] parms && parms.Length > 1)
            {
                if (parms[0] is string address)
                    _sendIPAddress = address;
                if (parms[1] is int port)
                    _sendTcpPort = port;
            }
        }

        public bool Import(MlReader reader, string NodeName)
        {
            // Reads the current node's text, turning a missing value into an empty string.
            string Text() => reader.ReadTextNodeValue(NodeName) ?? string.Empty;

            // Node names match exactly and case-sensitively. For the enum nodes the TryParse
            // result is ignored and the out field takes the parser's fallback. For example, an
            // unrecognised RetestBehavior text gives ResetLastFailedTestAsUnknown, while a missing
            // node keeps ResetAllTests. Each MessageID node adds one ID to Messages.
            if (NodeName.Equals("ID"))
                ID = reader.ReadIntNodeValue(NodeName);
            else if (NodeName.Equals("Name"))
            {
                // A Name node switches off the default name, so the stored name replaces the
                // test's name from then on.
                _name = Text();
                _defaultName = false;
            }
            else if (NodeName.Equals("Description"))
                _description = reader.ReadTextNodeValueWithWhiteSpace(NodeName) ?? string.Empty;
            else if (NodeName.Equals("DescriptionSource"))
            {
                // A source that reads as null is skipped. Each kept source gets these details as
                // its parent before it joins the collection.
                DescriptionSource ds = reader.ReadClassData<DescriptionSource>(NodeName);
                if (ds != null)
                {
                    ds.Parent = this;
                    DescriptionSources.Add(ds);
                }
            }
            else if (NodeName.Equals("MessageID"))
                Messages.Add(reader.ReadIntNodeValue(NodeName));
            else if (NodeName.Equals("InfoDesign"))
                _infoDesignName = Text();
            else if (NodeName.Equals("LayoutID"))
                _screenLayoutID = reader.ReadIntNodeValue(NodeName);
            else if (NodeName.Equals("DescriptionType"))
                _descriptionType = GuidedTroubleshootingDescriptionTypeClass.ParseString(Text());
            else if (NodeName.Equals("TestBehavior"))
                TestBehaviorClass.TryParseStringValue(Text(), out _testBehavior);
            else if (NodeName.Equals("RetestBehavior"))
                RetestBehaviorClass.TryParseStringValue(Text(), out _retestBehavior);
            else if (NodeName.Equals("ParameterBehavior"))
                TestParameterBehaviorClass.TryParseStringValue(Text(), out _parameterBehavior);
            else if (NodeName.Equals("ButtonIcon"))
                ButtonIconTypeClass.TryParseString(Text(), out _buttonIcon);
            else if (NodeName.Equals("Button1Text"))
                _button1Text = Text();
            else if (NodeName.Equals("Button1TextColor"))
                _button1TextColor = ParseData.ReadSKColorNodeValue(reader, NodeName);
            else if (NodeName.Equals("Button1IconFile"))
                _button1IconFile = Text();
            else if (NodeName.Equals("Button2Text"))
                _button2Text = Text();
            else if (NodeName.Equals("Button2TextColor"))
                _button2TextColor = ParseData.ReadSKColorNodeValue(reader, NodeName);
            else if (NodeName.Equals("Button2IconFile"))
                _button2IconFile = Text();
            else if (NodeName.Equals("SendIPAddress"))
                _sendIPAddress = Text();
            else if (NodeName.Equals("SendTcpPort"))
                _sendTcpPort = reader.ReadIntNodeValue(NodeName);
            else
                return false;
            // True tells the reader the node was used; any other name falls to the final else and
            // returns false.
            return true;
        }

        /// <summary>
        /// The address and port are written only when they differ from the diagnostic's defaults,
        /// which the reader passes back in.
        /// </summary>
        public void WriteXml(XmlWriter writer, string defaultIPAddress, int defaultTcpPort)
        {
            writer.WriteStartElement("TestDetails");
            writer.WriteElementString("ID", ID.ToString());
            // The name is written only when it is custom, so on reading back its absence leaves
            // DefaultName true.
            if (!_defaultName)
                writer.WriteElementString("Name", _name);
            writer.WriteElementString("Description", _description);
            // Each source writes its own element inside TestDetails, in collection order.
            foreach (DescriptionSource ds in DescriptionSources)
                ds.WriteXml(writer);
            // One MessageID element is written per ID, which Import adds back one at a time.
            foreach (int id in Messages)
                writer.WriteElementString("MessageID", id.ToString());
            writer.WriteElementString("InfoDesign", _infoDesignName);
            writer.WriteElementString("LayoutID", _screenLayoutID.ToString());
            writer.WriteElementString("DescriptionType", _descriptionType.ToXmlString());
            writer.WriteElementString("TestBehavior", _testBehavior.ToXmlString());
            writer.WriteElementString("RetestBehavior", _retestBehavior.ToXmlString());
            writer.WriteElementString("ParameterBehavior", _parameterBehavior.ToXmlString());
            writer.WriteElementString("ButtonIcon", _buttonIcon.ToXmlString());
            writer.WriteElementString("Button1Text", _button1Text);
            // The packed colour is written as a signed 32-bit number; opaque black, 0xFF000000, is
            // written as -16777216.
            writer.WriteElementString("Button1TextColor", ((int)(uint)_button1TextColor).ToString());
            writer.WriteElementString("Button1IconFile", _button1IconFile);
            writer.WriteElementString("Button2Text", _button2Text);
            writer.WriteElementString("Button2TextColor", ((int)(uint)_button2TextColor).ToString());
            writer.WriteElementString("Button2IconFile", _button2IconFile);
            // A value equal to the default passed in is omitted, so reading it back with the same
            // default restores it through InitializeReader.
            if (_sendIPAddress != defaultIPAddress)
                writer.WriteElementString("SendIPAddress", _sendIPAddress);
            if (_sendTcpPort != defaultTcpPort)
                writer.WriteElementString("SendTcpPort", _sendTcpPort.ToString());
            // Closes the TestDetails element opened at the start.
            writer.WriteEndElement();
        }
        #endregion
    }
}
