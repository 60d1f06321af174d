using EVRALIX.DataConverters.DASH.eXpressML;
using EVRALIX.Project;
using EVRALIX.Project.Diagnostics;
using EVRALIX.Workbench;
using EVRALIX.Xml;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;

namespace EVRALIX.DataConverters.DASH
{
    /// <summary>
    /// The DASHConverter2 class
    /// </summary>
    public class DASHConverter2 : IXmlReader, IXmlReaderPreProcess, IXmlReaderPostProcessing, IDisposable
    {
        private string _name = string.Empty;
        private string _description = string.Empty;
        private string _lru = string.Empty;
        private string _prefixFormat = "A{0000}";
        private readonly SuspectUpdateSettings _suspectUpdateSettings = new SuspectUpdateSettings();
        private readonly SubfunctionSequencingSettings _sequencingSettings = new SubfunctionSequencingSettings();
        private readonly TestSubfunctions _testSubfunctions = new TestSubfunctions();
        private readonly StepSubfunctions _stepSubfunctions = new StepSubfunctions();
        private readonly DASH_SubfunctionCollection _localSubfunctions;
        private readonly StatementCollection _localStatements = new StatementCollection();

        private DiagnosticStrategy? _strategy;
        public int NextID = 1;
        private int _prefixIndex = 1;
        private int _testIndex = 1;
        private bool _updateRequired;

        #region Events
        public event EventHandler UpdateStateChanged;
        private void OnUpdateStateChanged(EventArgs e)
        {
            UpdateStateChanged?.Invoke(this, e);
        }
        
        public event EventHandler NameChanged;
        protected virtual void OnNameChanged(EventArgs e)
        {
            NameChanged?.Invoke(this, e);
        }
        #endregion

        public event EventHandler ConverterTypeChanged;
        protected virtual void OnConverterTypeChanged(EventArgs e)
        {
            ConverterTypeChanged?.Invoke(this, e);
        }
        /// <summary>
        /// Initializes the reader.
        /// </summary>
        /// <param name="reader">The reader.</param>
        public void InitializeReader(MlReader reader)
        {
            _name = reader.ReadAttributeTextValue("Name");
            _lru = reader.ReadAttributeTextValue("LRU");
        }
        /// <summary>
        /// Imports data from the XML reader.
        /// </summary>
        /// <param name="reader">The XML reader.</param>
        /// <param name="NodeName">The node name.</param>
        /// <returns>True if the import was successful, otherwise false.</returns>
        public bool Import(MlReader reader, string NodeName)
        {
            if (NodeName.Equals("Description"))
            {
                _description = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
            }
            else if (NodeName.Equals("StartPrefix"))
            {
                // A StartPrefix with no text becomes empty, which GetNextPrefix treats as the
                // "A{0:0000}" pattern.
                _prefixFormat = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
            }
            else if (NodeName.Equals("SuspectedUpdateSettings"))
            {
                reader.ReadObjectData(_suspectUpdateSettings, NodeName);
            }
            else if (NodeName.Equals("SequencingSettings"))
            {
                reader.ReadObjectData(_sequencingSettings, NodeName);
            }
            else if (NodeName.Equals("TestSubfunctions"))
            {
                reader.ReadObjectData(_testSubfunctions, NodeName);
            }
            else if (NodeName.Equals("StepSubfunctions"))
            {
                reader.ReadObjectData(_stepSubfunctions, NodeName);
            }
            else if (NodeName.Equals("LocalStatements"))
            {
                reader.ReadObjectData(_localStatements, NodeName);
            }
            else if (NodeName.Equals("LocalSubfunctions"))
            {
                // Nested subfunction readers reach this converter through the reader parameters,
                // which replace whatever was set before.
                reader.Parameters = [this];
                reader.ReadObjectData(_localSubfunctions, NodeName);
            }
            else
                return false;
            return true;
        }
        /// <summary>
        /// Performs any post-processing after reading.
        /// </summary>
        /// <param name="reader">The XML reader.</param>
        public void ReaderPostProcessing(MlReader reader)
        {
            // Rebuilt once all child elements are read, replacing the instance the constructor
            // created.
            DASH_Suspects = new DASH_Suspects(this, Design);
        }
        /// <summary>
        /// Writes the XML content.
        /// </summary>
        /// <param name="writer">The XML writer.</param>
        public void WriteXml(XmlWriter writer)
        {
            writer.WriteStartElement("DASHConverter2");

            writer.WriteAttributeString("Name", _name);
            writer.WriteAttributeString("LRU", _lru);

            // Description and StartPrefix are written only when not blank; when an element is
            // absent on reading, Import is not called for it and the field keeps its current
            // value.
            if (!string.IsNullOrWhiteSpace(_description))
            {
                writer.WriteElementString("Description", _description);
            }
            if (!string.IsNullOrWhiteSpace(_prefixFormat))
            {
                writer.WriteElementString("StartPrefix", _prefixFormat);
            }

            _suspectUpdateSettings.WriteXml(writer);
            _sequencingSettings.WriteXml(writer);
            _testSubfunctions.WriteXml(writer);
            _stepSubfunctions.WriteXml(writer);
            _localSubfunctions.WriteXml(writer, "LocalSubfunctions");
            _localStatements.WriteXml(writer, "LocalStatements");

            writer.WriteEndElement();
        }

        /// <summary>
        /// Gets or sets the name of this DASH Converter File
        /// </summary>
        /// <value>The name.</value>
        public string Name
        {
            get => _name;
            set
            {
                // Assigning the same value returns early, so neither the flag nor NameChanged is
                // raised.
                if (_name == value)
                    return;
                _name = value;
                // UpdateStateChanged, if raised, fires before NameChanged.
                UpdateRequired = true;
                OnNameChanged(EventArgs.Empty);
            }
        }
        /// <summary>
        /// Gets or sets the description of this DASH Converter File
        /// </summary>
        /// <value>The description.</value>
        public string Description
        {
            get => _description;
            set
            {
                if (_description == value)
                    return;
                _description = value;
                UpdateRequired = true;
            }
        }
        /// <summary>
        /// Gets or sets the LRU.
        /// </summary>
        /// <value>The LRU.</value>
        public string LRU
        {
            get => _lru;
            set
            {
                if (_lru == value)
                    return;
                _lru = value;
                UpdateRequired = true;
            }
        }
        /// <summary>
        /// Gets or sets the format for generating prefixes.
        /// </summary>
        /// <value>The format.</value>
        public string PrefixFormat
        {
            get => _prefixFormat;
            set
            {
                if (_prefixFormat == value)
                    return;
                _prefixFormat = value;
                UpdateRequired = true;
            }
        }
        /// <summary>
        /// Gets or sets the index for prefix generation
        /// default = 1
        /// </summary>
        /// <value>The index.</value>
        public int PrefixIndex
        {
            get => _prefixIndex;
            set
            {
                if (_prefixIndex == value)
                    return;
                _prefixIndex = value;
                UpdateRequired = true;
            }
        }
        /// <summary>
        /// Gets the suspect update settings.
        /// </summary>
        /// <value>The suspect update settings.</value>
        public SuspectUpdateSettings SuspectUpdateSettings => _suspectUpdateSettings;
        /// <summary>
        /// Gets the sequencing settings.
        /// </summary>
        /// <value>The sequencing settings.</value>
        public SubfunctionSequencingSettings SequencingSettings => _sequencingSettings;
        /// <summary>
        /// Gets the diagnostic test subfunction names.
        /// </summary>
        /// <value>The test subfunctions.</value>
        public TestSubfunctions TestSubfunctions => _testSubfunctions;
        /// <summary>
        /// Gets the step subfunction names.
        /// </summary>
        /// <value>The step subfunctions.</value>
        public StepSubfunctions StepSubfunctions => _stepSubfunctions;
        /// <summary>
        /// Gets the local statements.
        /// </summary>
        /// <value>The local statements.</value>
        public StatementCollection LocalStatements => _localStatements;
        /// <summary>
        /// Gets or sets the dash suspects.
        /// </summary>
        /// <value>The dash suspects.</value>
        public DASH_Suspects DASH_Suspects { get; set; }
        /// <summary>
        /// Gets the local subfunctions.
        /// </summary>
        /// <value>The local subfunctions.</value>
        public DASH_SubfunctionCollection LocalSubfunctions => _localSubfunctions;
        /// <summary>
        /// Gets the diagnostic workbench source file
        /// </summary>
        /// <value>The diagnostic.</value>
        public WorkbenchDiagnostic? Diagnostic { get; private set; }
        /// <summary>
        /// Gets the project design.
        /// </summary>
        /// <value>The design.</value>
        public ProjectData? Design { get; private set; }
        /// <summary>
        /// Gets a value indicating whether an updated is required.
        /// True when any change has been made and an update requires a save to recognize those changes.
        /// </summary>
        /// <value><c>true</c> if [update required]; otherwise, <c>false</c>.</value>
        public bool UpdateRequired
        {
            get => _updateRequired;
            set
            {
                // UpdateStateChanged is raised only on an actual change of the flag.
                if(_updateRequired != value)
                {
                    _updateRequired = value;
                    OnUpdateStateChanged(EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Resets the update required.
        /// </summary>
        public void ResetUpdateRequired()
        {
            // Clears the flag without raising UpdateStateChanged, so listeners are not told about
            // the reset.
            _updateRequired = false;
        }
        
        /// <summary>
        /// Initializes a new instance of the <see cref="DASHConverter2" /> class.
        /// </summary>
        public DASHConverter2()
        {
            // Empty Diagnostic and Design objects mean DASH_Suspects is always built with a design
            // here.
            Diagnostic = new WorkbenchDiagnostic();
            Design = new ProjectData();

            _name = string.Empty;
            _lru = string.Empty;
            // The subfunction collection needs this converter, so it is created in the constructor
            // rather than where the field is declared.
            _localSubfunctions = new DASH_SubfunctionCollection(this);
            // These handlers only ever set this converter's flag; a child clearing its own flag
            // never clears this one.
            _suspectUpdateSettings.UpdateStateChanged += new EventHandler(SequencingSettings_UpdateStateChanged);
            _sequencingSettings.UpdateStateChanged += new EventHandler(SequencingSettings_UpdateStateChanged);
            _testSubfunctions.UpdateStateChanged += new EventHandler(TestSubfunctionName_UpdateStateChanged);
            _stepSubfunctions.UpdateStateChanged += new EventHandler(StepSubfunctions_UpdateStateChanged);
            DASH_Suspects = new DASH_Suspects(this, Design);
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="DASHConverter2" /> class.
        /// </summary>
        /// <param name="diagnostic">The diagnostic.</param>
        /// <param name="design">The design.</param>
        public DASHConverter2(WorkbenchDiagnostic diagnostic, ProjectData design)
        {
            Diagnostic = diagnostic;
            // Name and LRU both start from the diagnostic's name.
            _name = diagnostic.Name;
            _lru = diagnostic.Name;
            Design = design;
            _localSubfunctions = new DASH_SubfunctionCollection(this);
            _suspectUpdateSettings.UpdateStateChanged += new EventHandler(SequencingSettings_UpdateStateChanged);
            _sequencingSettings.UpdateStateChanged += new EventHandler(SequencingSettings_UpdateStateChanged);
            _testSubfunctions.UpdateStateChanged += new EventHandler(TestSubfunctionName_UpdateStateChanged);
            _stepSubfunctions.UpdateStateChanged += new EventHandler(StepSubfunctions_UpdateStateChanged);
            DASH_Suspects = new DASH_Suspects(this, Design);
        }

        private void SequencingSettings_UpdateStateChanged(object? sender, EventArgs e)
        {
            if (_sequencingSettings.UpdateRequired || _suspectUpdateSettings.UpdateRequired)
            {
                UpdateRequired = true;
            }
        }
        private void TestSubfunctionName_UpdateStateChanged(object? sender, EventArgs e)
        {
            if (TestSubfunctions.UpdateRequired)
            {
                UpdateRequired = true;
            }
        }
        private void StepSubfunctions_UpdateStateChanged(object? sender, EventArgs e)
        {
            if (StepSubfunctions.UpdateRequired)
            {
                UpdateRequired = true;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        public void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (UpdateStateChanged != null)
                {
                    // GetInvocationList returns an array, so removing handlers inside the loop
                    // does not change what is iterated.
                    foreach (var ev in UpdateStateChanged.GetInvocationList().Cast<EventHandler>())
                    {
                        UpdateStateChanged -= ev;
                    }
                }
                if (NameChanged != null)
                {
                    foreach (var ev in NameChanged.GetInvocationList().Cast<EventHandler>())
                    {
                        NameChanged -= ev;
                    }
                }
                if (ConverterTypeChanged != null)
                {
                    foreach (var ev in ConverterTypeChanged.GetInvocationList().Cast<EventHandler>())
                    {
                        ConverterTypeChanged -= ev;
                    }
                }
                TestSubfunctions?.Dispose();
                StepSubfunctions?.Dispose();
            }
        }

        /// <summary>
        /// Parses the design to dash shapes.
        /// </summary>
        public void ParseDesignTODASHShapes()
        {
            // With no Design, the existing statements and subfunctions are left as they are.
            if (Design == null)
                return;
            // Clearing comes before the strategy check, so a design without a strategy leaves both
            // collections empty.
            _localSubfunctions.Clear();
            _localStatements.Clear();
            // Goes through the property, so resetting from any other value marks the converter as
            // needing a save.
            PrefixIndex = 1;

            _strategy = Design.FirstStrategy;
            if (_strategy == null)
                return;
            
            foreach (var test in Design.TestActions)
            {
                // Only Prompt actions whose details are PromptDetails become statements, each
                // keyed by its PromptID.
                if (test.ActionType == EVRALIX.Project.Tests.Implement.TestActionType.Prompt)
                {
                    if (test.Details is EVRALIX.Project.Tests.Implement.Details.PromptDetails prompt)
                    {
                        _localStatements.Add(new Statement(prompt.PromptID, prompt.Prompt, prompt.ImageFile, string.Empty));
                    }
                }
            }
            foreach (var proc in _strategy.PrimaryProcedures)
            {
                ParseDiagnosticsProcedureToDASHShapes(proc);
            }
            // Only alert, info statement and user decision shapes are linked to a statement by
            // PromptID; other shapes are skipped.
            foreach(var subfunction in _localSubfunctions)
            {
                foreach (var shape in subfunction.Shapes)
                {
                    if(shape is AlertNode alertNode)
                    {
                        alertNode.ParsedStatement = _localStatements.Find(alertNode.PromptID);
                    }
                    else if(shape is InfoStatementNode infoNode)
                    {
                        infoNode.ParsedStatement = _localStatements.Find(infoNode.PromptID);
                    }
                    else if(shape is UserDecisionNode userNode)
                    {
                        userNode.ParsedStatement = _localStatements.Find(userNode.PromptID);
                    }
                }
            }
        }

        /// <summary>
        /// Parses the diagnostics procedure to DASH shapes.
        /// </summary>
        /// <param name="procedure">The procedure.</param>
        public void ParseDiagnosticsProcedureToDASHShapes(DiagnosticProcedure procedure)
        {
            _localSubfunctions.AddSequenceFunction(this, null, procedure, null);
        }

        private static void PathNode(StringBuilder Xml, ref int nodeID)
        {
            nodeID++;
            Xml.Append(string.Format(" <path type='next'>{0}</path>\r\n", nodeID));
        }

        #region Load and Save

        /// <summary>
        /// Loads the workbench diagnostic.
        /// </summary>
        /// <param name="URI">The uri.</param>
        /// <returns>DASHConverter2.</returns>
        public static DASHConverter2? LoadXML(Uri URI)
        {
            // The folder of the URI path becomes the root for the relative lookup in the other
            // overload.
            string directory = Path.GetDirectoryName(URI.LocalPath);
            return LoadXML(URI.LocalPath, directory);
        }
        /// <summary>
        /// Loads the XML.
        /// </summary>
        /// <param name="filename">The filename.</param>
        /// <param name="rootPath">The root path.</param>
        /// <returns>DASHConverter2.</returns>
        public static DASHConverter2? LoadXML(string filename, string rootPath)
        {
            DASHConverter2? workbench = null;
            try
            {
                // A name not found as given is retried relative to rootPath; a failure to combine
                // the paths is ignored and the name is kept.
                if (!File.Exists(filename))
                {
                    try
                    {
                        if (rootPath != null)
                            filename = Path.Combine(rootPath, filename);
                    }
                    catch { }
                }
                if (File.Exists(filename))
                {
                    XmlNamespaceManager manager = new(new NameTable());
                    // XmlSpace.Preserve keeps whitespace in text nodes as it was read.
                    XmlParserContext context = new(null, manager, null, XmlSpace.Preserve);
                    using Stream reader = new FileStream(filename, FileMode.Open, FileAccess.Read);
                    using XmlTextReader textReader = new(reader, XmlNodeType.Document, context);
                    // With no resolver, external entities and DTDs named in the file are not
                    // fetched.
                    textReader.XmlResolver = null;
                    using MlReader MLR = new(textReader);
                    if ((MLR != null) && MLR.IsType("DASHConverter2", "Error - Invalid DASH Converter File"))
                    {
                        // The file name and root path are visible to nested readers only for the
                        // duration of this read.
                        MLR.Parameters = [filename, rootPath];
                        workbench = MLR.ReadClassData<DASHConverter2>("DASHConverter2");
                        MLR.Parameters = null;
                    }
                }
                else
                    ErrorMessages.ErrorMessage("Unable to locate file " + filename, "Error - File Open Error");
            }
            catch (Exception E)
            {
                ErrorMessages.ErrorMessage(E, "Error - Exception Reading DASH Converter File");
            }
            return workbench;
        }

        #endregion
        /// <summary>
        /// Gets the next prefix.
        /// </summary>
        /// <returns>Prefix.</returns>
        public string GetNextPrefix()
        {
            string val;
            try
            {
                // Formats the current index and then advances it. Examples with index 7: a blank
                // format gives "A0007"; "B{0:000}" contains ':' and is used as is, giving "B007";
                // the default "A{0000}" has every '{' turned into "{0:", becoming "A{0:0000}" and
                // giving "A0007"; "X" gets "{0:0000}" appended and gives "X0007".
                if (string.IsNullOrWhiteSpace(_prefixFormat))
                    val = string.Format("A{0:0000}", _prefixIndex);
                else if (_prefixFormat.Contains(':'))
                    val = string.Format(_prefixFormat, _prefixIndex);
                else if (_prefixFormat.Contains('{'))
                    val = string.Format(_prefixFormat.Replace("{", "{0:"), _prefixIndex);
                else
                    val = string.Format(_prefixFormat + "{0:0000}", _prefixIndex);
            }
            catch
            {
                // A format that string.Format rejects falls back to the default pattern instead of
                // throwing.
                val = string.Format("A{0:0000}", _prefixIndex);
            }
            // The index advances even after the fallback, so a rejected format still uses up a
            // number.
            _prefixIndex++;
            return val;
        }
        /// <summary>
        /// Gets the next test sequence function name.
        /// </summary>
        /// <returns>System.String.</returns>
        public string GetNextTestSequenceFunctionName()
        {
            string val;
            try
            {
                // Same rules as GetNextPrefix with a "T" default. Examples with index 7: blank
                // gives "T0007"; "T{000}" gives "T007"; the default "T####" has neither ':' nor
                // '{', so "{0:0000}" is appended and the result is "T####0007".
                if (string.IsNullOrWhiteSpace(TestSubfunctions.ID_Sequence))
                    val = string.Format("T{0:0000}", _testIndex);
                else if (TestSubfunctions.ID_Sequence.Contains(':'))
                    val = string.Format(TestSubfunctions.ID_Sequence, _testIndex);
                else if (TestSubfunctions.ID_Sequence.Contains('{'))
                    val = string.Format(TestSubfunctions.ID_Sequence.Replace("{", "{0:"), _testIndex);
                else
                    val = string.Format(TestSubfunctions.ID_Sequence + "{0:0000}", _testIndex);
            }
            catch
            {
                val = string.Format("T{0:0000}", _testIndex);
            }
            // No code in this class resets this counter, unlike PrefixIndex, so names keep
            // counting up across repeated parses.
            _testIndex++;
            return val;
        }
        /// <summary>
        /// Clones this instance.
        /// </summary>
        /// <param name="original">The original.</param>
        private DASHConverter2(DASHConverter2 original)
        {
            // Diagnostic, Design and the strategy are shared with the original by reference;
            // settings, statements, subfunctions and suspects are cloned. The prefix and test
            // counters are not copied, so the clone starts both at 1.
            Diagnostic = original.Diagnostic;
            Design = original.Design;

            _name = original._name;
            _description = original._description;
            _lru = original._lru;
            _prefixFormat = original._prefixFormat;
            _suspectUpdateSettings = original._suspectUpdateSettings.Clone();
            _sequencingSettings = original._sequencingSettings.Clone();
            _testSubfunctions = original._testSubfunctions.Clone();
            _stepSubfunctions = original._stepSubfunctions.Clone();

            foreach (Statement statement in original.LocalStatements)
            {
                _localStatements.Add(statement.Clone());
            }
            _localSubfunctions = original.LocalSubfunctions.Clone();
            _strategy = original._strategy;
            // Copied directly, so the clone carries the original's unsaved state without raising
            // UpdateStateChanged.
            _updateRequired = original._updateRequired;
            DASH_Suspects = original.DASH_Suspects.Clone();
        }
        /// <summary>
        /// Clones this instance.
        /// </summary>
        /// <returns>DASHConverter2.</returns>
        public DASHConverter2 Clone()
        {
            return new DASHConverter2(this);
        }
        /// <summary>
        /// Updates from converter.
        /// </summary>
        /// <param name="source">The source.</param>
        public DASHConverter2 UpdateFrom(DASHConverter2 source)
        {
            Name = source.Name;
            Description = source.Description;
            LRU = source.LRU;
            PrefixFormat = source.PrefixFormat;

            // Suspect Review Settings
            this.SuspectUpdateSettings.UpdateFrom(source.SuspectUpdateSettings);

            // Sequencing Settings
            SequencingSettings.UpdateFrom(source.SequencingSettings);

            // Test Subfunctions
            this.TestSubfunctions.UpdateFrom(source.TestSubfunctions);

            // Step Subfunctions
            this.StepSubfunctions.UpdateFrom(source.StepSubfunctions);

            // Statements
            LocalStatements.Clear();
            foreach (var statement in source.LocalStatements)
            {
                LocalStatements.Add(statement.Clone());
            }

            // Subfunctions
            LocalSubfunctions.Clear();
            foreach (var subfunction in source.LocalSubfunctions)
            {
                LocalSubfunctions.Add(subfunction.Clone());
            }
            return this;
        }

        /// <summary>
        /// Parses the node names.
        /// </summary>
        /// <param name="subfunctions">The subfunctions.</param>
        public static void ParseNodeNames(IEnumerable<DASH_Subfunction> subfunctions)
        {
            // One map spans all subfunctions, so a name used in two subfunctions resolves to one
            // Guid, and an open path left by the last shape of one subfunction carries into the
            // first shape of the next.
            SortedList<string, Guid> subfunctionNames = [];
            PathNode? priorPath = null;
            foreach (DASH_Subfunction subfunction in subfunctions)
            {
                foreach (DASH_Shape shape in subfunction.Shapes)
                {
                    ParseShapeNodeName(subfunctionNames, shape, ref priorPath);
                }
            }
        }
        /// <summary>
        /// Gives one shape a Guid name and resolves the Guids of its outgoing links, sharing the
        /// name map and the open path across the whole walk. A shape with no outgoing links gets a
        /// new 'next' path that the following shape in the walk adopts, so shapes listed in order
        /// chain together. Example: A has no links and B has a blank name; A gets a path to new
        /// Guid g, and B is named g.
        /// </summary>
        private static void ParseShapeNodeName(SortedList<string, Guid> subfunctionNames, DASH_Shape shape, ref PathNode? priorPath)
        {
            string importNodeName = shape.Name.ToString();
            Guid id;
            // A name equal to the string form of Guid.Empty counts as unset, the same as a blank
            // one.
            string EmptyID = Guid.Empty.ToString();
            // An open path from the previous shape decides this shape's name unless the shape
            // already carries a parsable Guid or a name that is already mapped.
            if (priorPath != null)
            {
                if (string.IsNullOrWhiteSpace(importNodeName) || importNodeName.Equals(EmptyID))
                    shape.Name = priorPath.NextNodeID;
                else if (Guid.TryParse(importNodeName, out id))
                {
                    // The shape's own Guid wins, so the open path is redirected to it rather than
                    // the shape being renamed.
                    if (priorPath.NextNodeID != id)
                        priorPath.NextNodeID = id;
                    // The key may already be present from an earlier link, and SortedList.Add
                    // throws on a duplicate key.
                    if (!subfunctionNames.ContainsKey(importNodeName))
                        subfunctionNames.Add(importNodeName, id);
                    shape.Name = id;
                }
                else
                {
                    if (subfunctionNames.TryGetValue(importNodeName, out Guid mappedID))
                        priorPath.NextNodeID = mappedID;
                    else
                        subfunctionNames.Add(importNodeName, priorPath.NextNodeID);
                    shape.Name = priorPath.NextNodeID;
                }
            }
            else
            {
                // Without an open path, a blank name gets a fresh Guid, and a fresh Guid cannot
                // already be a key, so this Add is not guarded.
                if (string.IsNullOrWhiteSpace(importNodeName) || importNodeName.Equals(EmptyID))
                {
                    id = Guid.NewGuid();
                    importNodeName = id.ToString();
                    subfunctionNames.Add(importNodeName, id);
                    shape.Name = id;
                }
                else
                {
                    // Reusing the mapped Guid makes every shape or link that uses the same import
                    // name point at the same Guid.
                    if (subfunctionNames.TryGetValue(importNodeName, out Guid foundID))
                        shape.Name = foundID;
                    else
                    {
                        // A name that is not a Guid stays the map key and is mapped to a new Guid.
                        if (!Guid.TryParse(importNodeName, out id))
                            id = Guid.NewGuid();
                        subfunctionNames.Add(importNodeName, id);
                        shape.Name = id;
                    }
                }
            }
            if (shape.NextNodes.Count > 0)
            {
                foreach (var node in shape.NextNodes)
                {
                    // Link targets go through the same map, so a target seen before its shape is
                    // registered now, and the shape picks up the same Guid when the walk reaches
                    // it.
                    importNodeName = node.ImportID;
                    // A blank ImportID leaves the link pointing at Guid.Empty.
                    id = Guid.Empty;
                    if (!string.IsNullOrWhiteSpace(importNodeName))
                    {
                        if (subfunctionNames.TryGetValue(importNodeName, out Guid foundID))
                            id = foundID;
                        else
                        {
                            if (!Guid.TryParse(importNodeName, out id))
                                id = Guid.NewGuid();
                            subfunctionNames.Add(importNodeName, id);
                        }
                    }
                    if (!node.NextNodeID.Equals(id))
                        node.NextNodeID = id;
                }
                // A shape with explicit links closes the chain; the next shape starts without an
                // open path.
                priorPath = null;
            }
            else
            {
                // The shape in last place of the whole walk keeps this path pointing at a Guid no
                // shape takes.
                priorPath = shape.AddPathNode(PathType.Next);
                priorPath.NextNodeID = Guid.NewGuid();
                // Registering the path's Guid string lets a later shape or link that names that
                // Guid reuse it.
                subfunctionNames.Add(priorPath.NextNodeID.ToString(), priorPath.NextNodeID);
            }
        }
    }

    /// <summary>
    /// Class TestSubfunctions.
    /// Implements the <see cref="EVRALIX.Xml.IXmlReaderScanAttributes" />
    /// </summary>
    public class TestSubfunctions : IXmlReaderScanAttributes, IXmlReader, IDisposable
    {
        /// <summary>
        /// All settings here come from attributes through ScanAttributes; the element has no child
        /// content.
        /// </summary>
        private TestSubfunctionNaming _id_Source;
        private string _id_Attribute = string.Empty;
        private string _id_Sequence = "T####";
        private bool _updateRequired;

        #region Events
        public event EventHandler UpdateStateChanged;
        private void OnUpdateStateChanged(EventArgs e)
        {
            UpdateStateChanged?.Invoke(this, e);
        }
        #endregion
        /// <summary>
        /// Gets or sets the source for test subfunctions.
        /// NODE, ATTRIBUTE, or SEQUENCE
        /// </summary>
        /// <value>The identifier source.</value>
        public TestSubfunctionNaming ID_Source
        {
            get => _id_Source;
            set
            {
                if (_id_Source == value)
                    return;
                _id_Source = value;
                UpdateRequired = true;
            }
        }
        /// <summary>
        /// Gets or sets the source attribute for test subfunctions.
        /// </summary>
        /// <value>The identifier attribute.</value>
        public string ID_Attribute
        {
            get => _id_Attribute;
            set
            {
                if (_id_Attribute == value)
                    return;
                _id_Attribute = value;
                UpdateRequired = true;
            }
        }
        /// <summary>
        /// Gets or sets the source node details.
        /// </summary>
        /// <value>The identifier sequence.</value>
        public string ID_Sequence
        {
            get => _id_Sequence;
            set
            {
                if (_id_Sequence == value)
                    return;
                _id_Sequence = value;
                UpdateRequired = true;
            }
        }
        /// <summary>
        /// Gets a value indicating whether an updated is required.
        /// True when any change has been made and an update requires a save to recognize those changes.
        /// </summary>
        /// <value><c>true</c> if [update required]; otherwise, <c>false</c>.</value>
        public bool UpdateRequired
        {
            get => _updateRequired;
            set
            {
                if (_updateRequired != value)
                {
                    _updateRequired = value;
                    OnUpdateStateChanged(EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Resets the update required.
        /// </summary>
        public void ResetUpdateRequired()
        {
            _updateRequired = false;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        public void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (UpdateStateChanged != null)
                {
                    foreach (var ev in UpdateStateChanged.GetInvocationList().Cast<EventHandler>())
                    {
                        UpdateStateChanged -= ev;
                    }
                }
            }
        }
        /// <summary>
        /// Scans the attributes.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="value">The value.</param>
        public void ScanAttributes(string name, string value)
        {
            // Writes the fields directly, so loading neither sets UpdateRequired nor raises
            // UpdateStateChanged.
            if (name.Equals("type"))
                _id_Source = TestSubfunctionNamingClass.Parse(value);
            if (name.Equals("attr"))
                _id_Attribute = value;
            if (name.Equals("seq"))
                _id_Sequence = value;
        }
        /// <summary>
        /// Imports the specified reader.
        /// </summary>
        /// <param name="reader">The reader.</param>
        /// <param name="NodeName">Name of the node.</param>
        /// <returns>true if successful, false otherwise</returns>
        public bool Import(MlReader reader, string NodeName)
        {
            // Always reports success, so any child element is accepted without being read.
            return true;
        }
        /// <summary>
        /// Writes the XML.
        /// </summary>
        /// <param name="writer">The writer.</param>
        public void WriteXml(XmlWriter writer)
        {
            writer.WriteStartElement("TestSubfunctions");
            writer.WriteAttributeString("type", TestSubfunctionNamingClass.ToXmlString(_id_Source));
            // attr and seq are written only for the source that uses them, so after a save and
            // reload the other value is back at its field default.
            if ((_id_Source == TestSubfunctionNaming.TestAttribute) && !string.IsNullOrWhiteSpace(_id_Attribute))
                writer.WriteAttributeString("attr", _id_Attribute);
            if ((_id_Source == TestSubfunctionNaming.Sequence) && !string.IsNullOrWhiteSpace(_id_Sequence))
                writer.WriteAttributeString("seq", _id_Sequence);
            writer.WriteEndElement();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="TestSubfunctions" /> class.
        /// </summary>
        public TestSubfunctions() { }
        /// <summary>
        /// Clones this instance.
        /// </summary>
        /// <param name="original">The original.</param>
        public TestSubfunctions(TestSubfunctions original)
        {
            // Only the values are copied; the copy starts with UpdateRequired false and no
            // handlers.
            _id_Source = original._id_Source;
            _id_Attribute = original._id_Attribute;
            _id_Sequence = original._id_Sequence;
        }
        /// <summary>
        /// Clones this instance.
        /// </summary>
        /// <returns>TestSubfunctions.</returns>
        public TestSubfunctions Clone()
        {
            return new TestSubfunctions(this);
        }
        /// <summary>
        /// Updates from names.
        /// </summary>
        /// <param name="source">The source.</param>
        public void UpdateFrom(TestSubfunctions source)
        {
            // Uses the setters, so each differing value sets UpdateRequired and notifies
            // listeners.
            ID_Source = source.ID_Source;
            ID_Attribute = source.ID_Attribute;
            ID_Sequence = source.ID_Sequence;
        }
    }
    /// <summary>
    /// Class StepSubfunctions.
    /// Implements the <see cref="EVRALIX.Xml.IXmlReaderScanAttributes" />
    /// </summary>
    public class StepSubfunctions : IXmlReaderScanAttributes, IXmlReader, IDisposable
    {
        private StepSubfunctionNaming _id_Source;
        private string _id_Sequence = "AAA-###";
        private bool _updateRequired;

        #region Events
        public event EventHandler UpdateStateChanged;
        private void OnUpdateStateChanged(EventArgs e)
        {
            UpdateStateChanged?.Invoke(this, e);
        }
        #endregion
        /// <summary>
        /// Gets or sets the source for test subfunctions.
        /// Node or Sequence
        /// </summary>
        /// <value>The identifier source.</value>
        public StepSubfunctionNaming ID_Source
        {
            get => _id_Source;
            set
            {
                if (_id_Source == value)
                    return;
                _id_Source = value;
                UpdateRequired = true;
            }
        }
        /// <summary>
        /// Gets or sets the source node details.
        /// </summary>
        /// <value>The identifier sequence.</value>
        public string ID_Sequence
        {
            get => _id_Sequence;
            set
            {
                if (_id_Sequence == value)
                    return;
                _id_Sequence = value;
                UpdateRequired = true;
            }
        }
        /// <summary>
        /// Gets a value indicating whether an updated is required.
        /// True when any change has been made and an update requires a save to recognize those changes.
        /// </summary>
        /// <value><c>true</c> if [update required]; otherwise, <c>false</c>.</value>
        public bool UpdateRequired
        {
            get => _updateRequired;
            set
            {
                if (_updateRequired != value)
                {
                    _updateRequired = value;
                    OnUpdateStateChanged(EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Resets the update required.
        /// </summary>
        public void ResetUpdateRequired()
        {
            _updateRequired = false;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        public void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (UpdateStateChanged != null)
                {
                    foreach (var ev in UpdateStateChanged.GetInvocationList().Cast<EventHandler>())
                    {
                        UpdateStateChanged -= ev;
                    }
                }
            }
        }
        /// <summary>
        /// Scans the attributes.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="value">The value.</param>
        public void ScanAttributes(string name, string value)
        {
            // Writes the fields directly, so loading neither sets UpdateRequired nor raises
            // UpdateStateChanged.
            if (name.Equals("type"))
                _id_Source = StepSubfunctionNamingClass.Parse(value);
            if (name.Equals("seq"))
                _id_Sequence = value;
        }
        /// <summary>
        /// Imports the specified reader.
        /// </summary>
        /// <param name="reader">The reader.</param>
        /// <param name="NodeName">Name of the node.</param>
        /// <returns>true if successful, false otherwise</returns>
        public bool Import(MlReader reader, string NodeName)
        {
            // Always reports success, so any child element is accepted without being read.
            return true;
        }
        /// <summary>
        /// Writes the XML.
        /// </summary>
        /// <param name="writer">The writer.</param>
        public void WriteXml(XmlWriter writer)
        {
            writer.WriteStartElement("StepSubfunctions");
            writer.WriteAttributeString("type", StepSubfunctionNamingClass.ToXmlString(_id_Source));
            // seq is written only for the Sequence source, so after a save and reload under
            // another source it is back at "AAA-###".
            if ((_id_Source == StepSubfunctionNaming.Sequence) && !string.IsNullOrWhiteSpace(_id_Sequence))
                writer.WriteAttributeString("seq", _id_Sequence);
            writer.WriteEndElement();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="StepSubfunctions" /> class.
        /// </summary>
        public StepSubfunctions() { }
        /// <summary>
        /// Clones this instance.
        /// </summary>
        /// <param name="original">The original.</param>
        public StepSubfunctions(StepSubfunctions original)
        {
            // Only the values are copied; the copy starts with UpdateRequired false and no
            // handlers.
            _id_Source = original._id_Source;
            _id_Sequence = original._id_Sequence;
        }
        /// <summary>
        /// Clones this instance.
        /// </summary>
        /// <returns>StepSubfunctions.</returns>
        public StepSubfunctions Clone()
        {
            return new StepSubfunctions(this);
        }
        /// <summary>
        /// Updates from names.
        /// </summary>
        /// <param name="source">The source.</param>
        public void UpdateFrom(StepSubfunctions source)
        {
            // Uses the setters, so each differing value sets UpdateRequired and notifies
            // listeners.
            ID_Source = source.ID_Source;
            ID_Sequence = source.ID_Sequence;
        }
    }

    /// <summary>
    /// Class SubfunctionSequencingSettings.
    /// Implements the <see cref="EVRALIX.Xml.IXmlReaderScanAttributes" />
    /// </summary>
    public class SubfunctionSequencingSettings : IXmlReaderScanAttributes, IXmlReader, IDisposable
    {
        private SubfunctionSequenceType _SequenceType = SubfunctionSequenceType.SubfunctionsForSteps;
        private bool _updateRequired;

        #region Events
        public event EventHandler UpdateStateChanged;
        private void OnUpdateStateChanged(EventArgs e)
        {
            UpdateStateChanged?.Invoke(this, e);
        }
        #endregion
        /// <summary>
        /// Gets or sets the type of the sequence.
        /// </summary>
        /// <value>The type of the sequence.</value>
        public SubfunctionSequenceType SequenceType
        {
            get => _SequenceType;
            set
            {
                if (_SequenceType == value)
                    return;
                _SequenceType = value;
                UpdateRequired = true;
            }
        }
        /// <summary>
        /// Gets a value indicating whether an updated is required.
        /// True when any change has been made and an update requires a save to recognize those changes
        /// </summary>
        /// <value><c>true</c> if [update required]; otherwise, <c>false</c>.</value>
        public bool UpdateRequired
        {
            get => _updateRequired;
            set
            {
                if (_updateRequired != value)
                {
                    _updateRequired = value;
                    OnUpdateStateChanged(EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Resets the update required.
        /// </summary>
        public void ResetUpdateRequired()
        {
            _updateRequired = false;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        public void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (UpdateStateChanged != null)
                {
                    foreach (var ev in UpdateStateChanged.GetInvocationList().Cast<EventHandler>())
                    {
                        UpdateStateChanged -= ev;
                    }
                }
            }
        }
        /// <summary>
        /// Scans the attributes.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="value">The value.</param>
        public void ScanAttributes(string name, string value)
        {
            // Writes the field directly, so loading neither sets UpdateRequired nor raises
            // UpdateStateChanged.
            if (name.Equals("type"))
                _SequenceType = SubfunctionSequenceTypeClass.Parse(value);
        }
        /// <summary>
        /// Imports the specified reader.
        /// </summary>
        /// <param name="reader">The reader.</param>
        /// <param name="NodeName">Name of the node.</param>
        /// <returns>true if successful, false otherwise</returns>
        public bool Import(MlReader reader, string NodeName)
        {
            // Always reports success, so any child element is accepted without being read.
            return true;
        }
        /// <summary>
        /// Writes the XML.
        /// </summary>
        /// <param name="writer">The writer.</param>
        public void WriteXml(XmlWriter writer)
        {
            writer.WriteStartElement("SequencingSettings");
            writer.WriteAttributeString("type", SubfunctionSequenceTypeClass.ToXmlString(_SequenceType));
            writer.WriteEndElement();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SubfunctionSequencingSettings" /> class.
        /// </summary>
        public SubfunctionSequencingSettings() { }
        /// <summary>
        /// Clones this instance.
        /// </summary>
        /// <param name="original">The original.</param>
        public SubfunctionSequencingSettings(SubfunctionSequencingSettings original)
        {
            // Only the value is copied; the copy starts with UpdateRequired false and no handlers.
            _SequenceType = original._SequenceType;
        }
        /// <summary>
        /// Clones this instance.
        /// </summary>
        /// <returns>SubfunctionSequencingSettings.</returns>
        public SubfunctionSequencingSettings Clone()
        {
            return new SubfunctionSequencingSettings(this);
        }
        /// <summary>
        /// Updates from names.
        /// </summary>
        /// <param name="source">The source.</param>
        public void UpdateFrom(SubfunctionSequencingSettings source)
        {
            // Uses the setter, so a differing value sets UpdateRequired and notifies listeners.
            SequenceType = source.SequenceType;
        }
    }
}
