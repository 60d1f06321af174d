/*
 * Holds the text templates for default test descriptions, saves and loads them as XML, and turns a
 * chosen template into RTF text for a given test. Each template is a string with placeholders in
 * braces. GetDefaultTestDescription picks a first/second template pair from the test's procedure
 * type. It then checks whether the first template would get real content, and walks the chosen
 * template, copying literal text and expanding each placeholder into an RTF document. Property
 * setters set UpdateRequired, which raises UpdateStateChanged, while Import assigns fields
 * directly and raises nothing. Coverage and suspect placeholders build a suspect tree from the
 * test's coverages and write it as indented paragraphs, using the CoverageItem and TestRootFailure
 * templates.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Schema;
using EVRALIX.Collections;
using EVRALIX.Rtf;
using EVRALIX.Project;
using EVRALIX.Project.Design;
using EVRALIX.Project.Tests;
using EVRALIX.Project.Types;
using EVRALIX.Project.Diagnostics;
using EVRALIX.Project.Design.Suspects;
using EVRALIX.Xml;

namespace EVRALIX.Workbench.Defaults
{
    /// <summary>
    /// Implements IXmlReader so a parent reader can hand it named child nodes, and IDisposable so
    /// that disposing it detaches all event subscribers and the parent reference.
    /// </summary>
    public class DefaultTestDescriptions : IXmlReader, IDisposable
    {
        #region Member Variables

        /// <summary>
        /// Name of the attribute whose value is read as test instructions for items and failures;
        /// it starts empty until set or imported.
        /// </summary>
        private string _testInstructionAttribute;
        /// <summary>
        /// Template for one covered item line in a coverage list; it may use ItemName,
        /// HierarchicalContext, TestType and TestInstructions.
        /// </summary>
        private string _coverageItem;
        /// <summary>
        /// Template for one failure line; it may use RootFailureName, TestType, TestInstructions,
        /// ItemName and ObjectName.
        /// </summary>
        private string _testRootFailure;
        /// <summary>
        /// Each test kind has a first template, used when it would expand to real content, and a
        /// second template used otherwise.
        /// </summary>
        private string _pathTestsFirstDefault;
        private string _pathTestsSecondDefault;
        private string _signatureTestsFirstDefault;
        private string _signatureTestsSecondDefault;
        private string _coverageTestsFirstDefault;
        private string _coverageTestsSecondDefault;
        private string _diagnosticProcedureFirstDefault;
        private string _diagnosticProcedureSecondDefault;
        /// <summary>
        /// Dirty flag for unsaved edits; the property setter raises UpdateStateChanged and
        /// ResetUpdateRequired clears it silently.
        /// </summary>
        private bool _updateRequired;

        #endregion

        #region Construction and Destruction Methods

        public DefaultTestDescriptions(
            DiagnosticDefaults parent)
        {
            // Each format default pairs a first template built on the procedure's description with
            // a second template built from location and coverage placeholders, so a test without a
            // description still gets useful text.
            _testInstructionAttribute = string.Empty;
            _coverageItem = "{ItemName}";
            _testRootFailure = "{RootFailureName}";
            _pathTestsFirstDefault = "{TestDesignDescription}";
            _pathTestsSecondDefault = "Test at {TestLocation}";
            _signatureTestsFirstDefault = "{TestDesignDescription}";
            _signatureTestsSecondDefault = "Test at {TestLocation}\nFor Failures:\n{BulletedFullCoverageList}";
            _coverageTestsFirstDefault = "{TestDesignDescription}";
            _coverageTestsSecondDefault = "Check for Failures:\n{BulletedFullCoverageList}";
            _diagnosticProcedureFirstDefault = "{TestDesignDescription}";
            _diagnosticProcedureSecondDefault = "Select failure from list.";

            // Parent stays set until Dispose(true) clears it.
            Parent = parent;
        }

        #endregion

        #region Events

        /// <summary>
        /// Raised whenever UpdateRequired is assigned, including assignments that leave the value
        /// unchanged.
        /// </summary>
        public event EventHandler UpdateStateChanged;

        #endregion

        #region Event Processing

        private void OnUpdateStateChanged(
            EventArgs e)
        {
            UpdateStateChanged?.Invoke(this, e);
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Every template property follows the same pattern: assigning the current value does
        /// nothing, and any other value is stored and sets UpdateRequired, which raises
        /// UpdateStateChanged.
        /// </summary>
        public string TestInstructionAttribute
        {
            get { return _testInstructionAttribute; }

            set
            {
                // Comparing with the current value keeps redundant assignments, such as a UI
                // re-posting the same text, from marking the defaults as changed.
                if(_testInstructionAttribute == value)
                {
                    return;
                }

                _testInstructionAttribute = value;
                UpdateRequired = true;
            }
        }

        public string CoverageItem
        {
            get { return _coverageItem; }

            set
            {
                if(_coverageItem == value)
                {
                    return;
                }

                _coverageItem = value;
                UpdateRequired = true;
            }
        }

        public string TestRootFailure
        {
            get { return _testRootFailure; }

            set
            {
                if(_testRootFailure == value)
                {
                    return;
                }

                _testRootFailure = value;
                UpdateRequired = true;
            }
        }

        public string PathTestsFirstDefault
        {
            get { return _pathTestsFirstDefault; }

            set
            {
                if(_pathTestsFirstDefault == value)
                {
                    return;
                }

                _pathTestsFirstDefault = value;
                UpdateRequired = true;
            }
        }

        public string PathTestsSecondDefault
        {
            get { return _pathTestsSecondDefault; }

            set
            {
                if(_pathTestsSecondDefault == value)
                {
                    return;
                }

                _pathTestsSecondDefault = value;
                UpdateRequired = true;
            }
        }

        public string SignatureTestsFirstDefault
        {
            get { return _signatureTestsFirstDefault; }

            set
            {
                if(_signatureTestsFirstDefault == value)
                {
                    return;
                }

                _signatureTestsFirstDefault = value;
                UpdateRequired = true;
            }
        }

        public string SignatureTestsSecondDefault
        {
            get { return _signatureTestsSecondDefault; }

            set
            {
                if(_signatureTestsSecondDefault == value)
                {
                    return;
                }

                _signatureTestsSecondDefault = value;
                UpdateRequired = true;
            }
        }

        public string CoverageTestsFirstDefault
        {
            get { return _coverageTestsFirstDefault; }

            set
            {
                if(_coverageTestsFirstDefault == value)
                {
                    return;
                }

                _coverageTestsFirstDefault = value;
                UpdateRequired = true;
            }
        }

        public string CoverageTestsSecondDefault
        {
            get { return _coverageTestsSecondDefault; }

            set
            {
                if(_coverageTestsSecondDefault == value)
                {
                    return;
                }

                _coverageTestsSecondDefault = value;
                UpdateRequired = true;
            }
        }

        public string DiagnosticProcedureFirstDefault
        {
            get { return _diagnosticProcedureFirstDefault; }

            set
            {
                if(_diagnosticProcedureFirstDefault == value)
                {
                    return;
                }

                _diagnosticProcedureFirstDefault = value;
                UpdateRequired = true;
            }
        }

        public string DiagnosticProcedureSecondDefault
        {
            get { return _diagnosticProcedureSecondDefault; }

            set
            {
                if(_diagnosticProcedureSecondDefault == value)
                {
                    return;
                }

                _diagnosticProcedureSecondDefault = value;
                UpdateRequired = true;
            }
        }

        /// <summary>
        /// The setter does not compare old and new values, so each assignment, even true over true,
        /// notifies subscribers.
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
                // Notification is raised after the field changes, so handlers reading
                // UpdateRequired see the new value.
                OnUpdateStateChanged(EventArgs.Empty);
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Clears the flag through the field rather than the property, so UpdateStateChanged is not
        /// raised; use this after saving, when listeners need no notice.
        /// </summary>
        public void ResetUpdateRequired()
        {
            _updateRequired = false;
        }

        #endregion

        #region IDisposable Methods

        /// <summary>
        /// Follows the standard dispose pattern; no finalizer is declared here, so SuppressFinalize
        /// only matters for a derived class that adds one.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        public void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The invocation list is copied to a List first so that removing handlers does not
                // change the sequence being enumerated; afterwards UpdateStateChanged has no
                // subscribers.
                UpdateStateChanged?.GetInvocationList().Cast<EventHandler>().ToList().ForEach(handler => UpdateStateChanged -= handler);

                // Dropping the parent reference lets the owning DiagnosticDefaults be collected
                // even if this object is still referenced elsewhere.
                Parent = null;
            }
        }

        #endregion

        #region IXmlReader Properties

        /// <summary>
        /// Only settable from inside the class: assigned in the constructor and cleared on dispose.
        /// </summary>
        public DiagnosticDefaults Parent { get; private set; }

        #endregion

        #region IXmlReader Methods

        /// <summary>
        /// Handles one child node by name and returns true when the name is one of the eleven known
        /// template elements, false otherwise, so the caller can route unknown nodes elsewhere.
        /// </summary>
        public bool Import(
            MlReader reader,
            string NodeName)
        {
            // Name matching uses string.Equals, which is ordinal and case-sensitive, so element
            // names must match exactly the ones WriteXml emits.
            if (NodeName.Equals("TestInstructionAttribute"))
            {
                // A missing or null text value becomes an empty string, so templates are never
                // null after import; fields are assigned directly, so importing does not set
                // UpdateRequired.
                _testInstructionAttribute = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
            }
            else if (NodeName.Equals("CoverageItem"))
            {
                _coverageItem = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
            }
            else if(NodeName.Equals("TestRootFailure"))
            {
                _testRootFailure = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
            }
            else if(NodeName.Equals("PathTestsFirstDefault"))
            {
                _pathTestsFirstDefault = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
            }
            else if(NodeName.Equals("PathTestsSecondDefault"))
            {
                _pathTestsSecondDefault = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
            }
            else if(NodeName.Equals("SignatureTestsFirstDefault"))
            {
                _signatureTestsFirstDefault = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
            }
            else if(NodeName.Equals("SignatureTestsSecondDefault"))
            {
                _signatureTestsSecondDefault = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
            }
            else if(NodeName.Equals("CoverageTestsFirstDefault"))
            {
                _coverageTestsFirstDefault = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
            }
            else if(NodeName.Equals("CoverageTestsSecondDefault"))
            {
                _coverageTestsSecondDefault = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
            }
            else if(NodeName.Equals("DiagnosticProcedureFirstDefault"))
            {
                _diagnosticProcedureFirstDefault = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
            }
            else if(NodeName.Equals("DiagnosticProcedureSecondDefault"))
            {
                _diagnosticProcedureSecondDefault = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
            }
            else
            {
                // Unknown node names leave every field unchanged.
                return false;
            }

            return true;
        }

        /// <summary>
        /// Writes all templates under one TestDefaults element; each child element name matches a
        /// branch in Import, so written values can be read back.
        /// </summary>
        public void WriteXml(
            XmlWriter writer)
        {
            // Callers must have an open writer positioned where a child element is allowed; the
            // element is closed before returning.
            writer.WriteStartElement("TestDefaults");

            writer.WriteElementString("TestInstructionAttribute", _testInstructionAttribute);
            writer.WriteElementString("CoverageItem", _coverageItem);
            writer.WriteElementString("TestRootFailure", _testRootFailure);
            writer.WriteElementString("PathTestsFirstDefault", _pathTestsFirstDefault);
            writer.WriteElementString("PathTestsSecondDefault", _pathTestsSecondDefault);
            writer.WriteElementString("SignatureTestsFirstDefault", _signatureTestsFirstDefault);
            writer.WriteElementString("SignatureTestsSecondDefault", _signatureTestsSecondDefault);
            writer.WriteElementString("CoverageTestsFirstDefault", _coverageTestsFirstDefault);
            writer.WriteElementString("CoverageTestsSecondDefault", _coverageTestsSecondDefault);
            writer.WriteElementString("DiagnosticProcedureFirstDefault", _diagnosticProcedureFirstDefault);
            writer.WriteElementString("DiagnosticProcedureSecondDefault", _diagnosticProcedureSecondDefault);

            writer.WriteEndElement();
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Returns the text of the item's attribute named by TestInstructionAttribute, or an empty
        /// string when the item is null or has no such attribute.
        /// </summary>
        public string GetTestInstructions(
            IItemObject item)
        {
            if(item == null)
            {
                return string.Empty;
            }

            // The lookup key is the configured attribute name, so changing
            // TestInstructionAttribute changes which attribute every instruction placeholder
            // reads.
            Attr attribValue = item.Attributes.FindAttibuteByName(_testInstructionAttribute);
            if(attribValue != null)
            {
                return attribValue.ToString();
            }

            return string.Empty;
        }

        /// <summary>
        /// Same lookup as the item overload, applied to a failure's attribute collection.
        /// </summary>
        public string GetTestInstructions(
            FailureItem item)
        {
            if(item == null)
            {
                return string.Empty;
            }

            Attr attribValue = item.Attributes.FindAttibuteByName(_testInstructionAttribute);
            if(attribValue != null)
            {
                return attribValue.ToString();
            }

            return string.Empty;
        }

        /// <summary>
        /// Expands the CoverageItem template for one item of a test; the named values supply the
        /// placeholders and the item's attributes are passed along with them.
        /// </summary>
        public string GetCoverageItemValue(
            Test test,
            IItemObject item)
        {
            string testInstruction = GetTestInstructions(item);
            // Uses TreeTestType from the procedure, or Unspecified when the test has no procedure,
            // so the TestType placeholder always gets a value.
            string testType = test.Procedure != null ? test.Procedure.TreeTestType.ToString() : EVRALIX.Project.Tests.TestType.Unspecified.ToString();

            // The formatted result is passed through FormatForWindowsControls before it is placed
            // in RTF paragraph text.
            return DiagnosticDefaults.FormatForWindowsControls(DiagnosticDefaults.GetFormatedValue(_coverageItem,
                new DiagnosticDefaults.ParamValues[]
                    {
                        new DiagnosticDefaults.ParamValues("ItemName", item.Name),
                        new DiagnosticDefaults.ParamValues("HierarchicalContext", item.GetContextName()),
                        new DiagnosticDefaults.ParamValues("TestType", testType),
                        new DiagnosticDefaults.ParamValues("TestInstructions", testInstruction)},
                item.Attributes));
        }

        /// <summary>
        /// Expands the TestRootFailure template for one failure, filling ItemName and ObjectName
        /// from the failure's parent.
        /// </summary>
        public string GetTestRootFailure(
            Test test,
            FailureItem item)
        {
            string testInstruction = GetTestInstructions(item);
            string testType = test.Procedure != null ? test.Procedure.TreeTestType.ToString() : EVRALIX.Project.Tests.TestType.Unspecified.ToString();
            string itemName;
            string objectName;

            // When the failure belongs to an object, ObjectName is the object and ItemName is the
            // item owning that object, or empty if the object has no parent item.
            if(item.ParentItemObject is ItemObject itemObject)
            {
                objectName = itemObject.Name;
                itemName = itemObject.ParentItem?.Name ?? string.Empty;
            }
            else if(item.ParentItemObject is Item parentItem)
            {
                // A failure attached directly to an item has no object, so ObjectName is empty and
                // ItemName is the item.
                objectName = string.Empty;
                itemName = parentItem.Name;
            }
            else
            {
                // Any other parent kind, or none, leaves both names empty, so placeholders for
                // them expand to nothing.
                itemName = objectName = string.Empty;
            }

            // Example: failure "Open" on object "R1" of item "Board" with template
            // "{RootFailureName} ({ObjectName} on {ItemName})" gives roughly "Open (R1 on Board)".
            return DiagnosticDefaults.FormatForWindowsControls(DiagnosticDefaults.GetFormatedValue(_testRootFailure,
                new DiagnosticDefaults.ParamValues[]
                        {
                            new DiagnosticDefaults.ParamValues("RootFailureName", item.Name),
                            new DiagnosticDefaults.ParamValues("TestType", testType),
                            new DiagnosticDefaults.ParamValues("TestInstructions", testInstruction),
                            new DiagnosticDefaults.ParamValues("ItemName", itemName),
                            new DiagnosticDefaults.ParamValues("ObjectName", objectName)},
                item.Attributes));
        }

        /// <summary>
        /// Entry point that picks the template pair for the test's kind and returns the rendered
        /// RTF text; a null design or test gives an empty string.
        /// </summary>
        public string GetDefaultTestDescription(
            ProjectData design,
            Test test)
        {
            if(design == null || test == null)
            {
                return string.Empty;
            }

            // A test without a procedure uses the coverage templates.
            if(test.Procedure == null)
            {
                return GetDefaultTestDescription(design, test, _coverageTestsFirstDefault, _coverageTestsSecondDefault);
            }

            string testDescription;
            // The switch uses ComplexTextType, while the coverage and failure lines use
            // TreeTestType for their TestType placeholder.
            TestType type = test.Procedure.ComplexTextType;
            switch(type)
            {
            // Operational, Probe and Unspecified procedures share the path templates.
            case EVRALIX.Project.Tests.TestType.Operational:
            case EVRALIX.Project.Tests.TestType.Probe:
            case EVRALIX.Project.Tests.TestType.Unspecified:
                testDescription = GetDefaultTestDescription(design, test, _pathTestsFirstDefault, _pathTestsSecondDefault);
                break;
            case EVRALIX.Project.Tests.TestType.Signature:
                testDescription = GetDefaultTestDescription(design, test, _signatureTestsFirstDefault, _signatureTestsSecondDefault);
                break;
            case EVRALIX.Project.Tests.TestType.DiagnosticProc:
                testDescription =  GetDefaultTestDescription(design, test, _diagnosticProcedureFirstDefault, _diagnosticProcedureSecondDefault);
                break;
            default:
                // Any other type, for example Inspection or UserInitiated, falls back to the
                // coverage templates.
                testDescription = GetDefaultTestDescription(design, test, _coverageTestsFirstDefault, _coverageTestsSecondDefault);
                break;
            }

            return testDescription;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Chooses between the two templates: the first is used only when one of its placeholders
        /// is sure to produce content, otherwise the second is rendered. A blank first template
        /// always selects the second.
        /// </summary>
        private string GetDefaultTestDescription(
            ProjectData design,
            Test test,
            string primaryFormat,
            string secondaryFormat)
        {
            bool usePrimaryFormat = false;
            // With no procedure the type counts as Inspection and the description as empty, so
            // neither of the first two checks below can select the first template.
            TestType type = test.Procedure?.ComplexTextType ?? TestType.Inspection;
            string testDesignDescription = test.Procedure?.Description ?? string.Empty;

            if(!string.IsNullOrWhiteSpace(primaryFormat))
            {
                // A description placeholder counts only when the procedure's description has
                // non-whitespace text.
                if(primaryFormat.Contains("{TestDesignDescription}") && !string.IsNullOrWhiteSpace(testDesignDescription))
                {
                    usePrimaryFormat = true;
                }
                else if(primaryFormat.Contains("{TestLocation}") &&
                        (type == TestType.Operational || type == TestType.Probe || type == TestType.UserInitiated || type == TestType.Signature))
                {
                    // A location placeholder counts only for Operational, Probe, UserInitiated or
                    // Signature procedures.
                    usePrimaryFormat = true;
                }
                else if(primaryFormat.Contains("{BulletedFullCoverageList}") || primaryFormat.Contains("{BulletedRootSuspectsList}") ||
                        primaryFormat.Contains("{CommaDelimitedSuspectsList}"))
                {
                    // Any coverage or suspect list placeholder selects the first template without
                    // checking that the lists are non-empty.
                    usePrimaryFormat = true;
                }
                else
                {
                    // Otherwise scan every brace pair and select the first template as soon as one
                    // placeholder names an attribute present on the test. Example: path test,
                    // empty description, first template "{TestDesignDescription}": the checks
                    // above fail, the scan looks up an attribute named TestDesignDescription,
                    // finds none, and "Test at {TestLocation}" is used.
                    int index = 0;
                    int startIndex = primaryFormat.IndexOf('{', index);
                    while(startIndex >= 0)
                    {
                        int endIndex = primaryFormat.IndexOf('}', startIndex);
                        if(endIndex < 0)
                        {
                            break;
                        }
                        else if(endIndex > (startIndex + 1))
                        {
                            // Empty braces are skipped because the branch above requires at least
                            // one character between them.
                            string attrName = primaryFormat.Substring(startIndex + 1, endIndex - startIndex - 1);
                            if(test.Attributes.FindAttibuteByName(attrName) != null)
                            {
                                usePrimaryFormat = true;
                                break;
                            }
                        }

                        // The next search starts at the closing brace, which cannot be an opening
                        // brace, so each pair is examined once and the loop always moves forward.
                        index = endIndex;
                        startIndex = primaryFormat.IndexOf('{', index);
                    }
                }
            }

            // Rendering goes through the three-argument overload, with only the chosen template.
            if(usePrimaryFormat)
            {
                return GetDefaultTestDescription(design, test, primaryFormat);
            }

            return GetDefaultTestDescription(design, test, secondaryFormat);
        }

        /// <summary>
        /// Renders one template into RTF text: literal runs are copied as text, known placeholders
        /// are expanded, other names are looked up as test attributes, and unknown names produce
        /// nothing.
        /// </summary>
        private string GetDefaultTestDescription(
            ProjectData design,
            Test test,
            string format)
        {
            // The font table matches CreateDocument: Tahoma first, then Wingdings.
            RtfDocument document = new (RtfCodePage.Windows1251);
            document.FontTable.Add(new RtfFont("Tahoma"));
            document.FontTable.Add(new RtfFont("Wingdings"));

            AttributeCollection attrCollection = test.Attributes;
            int count = format.Length;
            // Each pass handles the text up to and including the next brace pair. Example "Test at
            // {TestLocation}" (length 22): start 8, end 21, "Test at " is added, the location is
            // expanded, index becomes 21, then 22 after the loop increment, and the loop ends.
            for(int index = 0; index < count; index++)
            {
                int startIndex = format.IndexOf('{', index);
                if(startIndex < 0)
                {
                    // No more placeholders: the rest of the template, from index to the end, is
                    // added as literal text. In "A {X} B", after {X} index is 5 and " B" is added
                    // here.
                    RtfDescriptionsHelper.AddTextToDocument(document, format.Substring(index));
                    break;
                }
                else
                {
                    int endIndex = format.IndexOf('}', startIndex);
                    if(endIndex < 0)
                    {
                        // An opening brace without a closing one is copied literally together with
                        // everything after it.
                        RtfDescriptionsHelper.AddTextToDocument(document, format.Substring(index));
                        break;
                    }
                    else
                    {
                        // Text between the previous placeholder and this one is added only when it
                        // is non-empty.
                        if(index < startIndex)
                        {
                            RtfDescriptionsHelper.AddTextToDocument(document, format.Substring(index, startIndex - index));
                        }

                        // "{}" is dropped from the output: neither brace nor any text is added for
                        // it.
                        if((endIndex - startIndex) > 1)
                        {
                            string attrName = format.Substring(startIndex + 1, endIndex - startIndex - 1);
                            // Built-in placeholder names are checked before attributes, so a test
                            // attribute with one of these names is never used here.
                            if(attrName.Equals("TestDesignDescription"))
                            {
                                RtfDescriptionsHelper.AddTextToDocument(document, test.Procedure?.Description);
                            }
                            else if(attrName.Equals("TestLocation"))
                            {
                                RtfDescriptionsHelper.AddTextToDocument(document, GetLocationString(test.Locations, design));
                            }
                            else if(attrName.Equals("BulletedFullCoverageList"))
                            {
                                FullCoverageList(document, design, test);
                            }
                            else if(attrName.Equals("BulletedRootSuspectsList"))
                            {
                                AddBulletedRootSuspectsList(document, GetSuspects(test, design), test);
                            }
                            else if(attrName.Equals("CommaDelimitedSuspectsList"))
                            {
                                AddCommaDelimitedSuspectList(document, design, test);
                            }
                            else if(attrCollection != null)
                            {
                                // A name that matches no attribute adds nothing, so the braces and
                                // the name disappear from the output.
                                Attr attr = attrCollection.FindAttibuteByName(attrName);
                                if(attr != null)
                                {
                                    RtfDescriptionsHelper.AddTextToDocument(document, attr.Value?.ToString());
                                }
                            }
                        }

                        // Setting index to the closing brace means the loop increment resumes
                        // scanning just after it.
                        index = endIndex;
                        continue;
                    }
                }
            }

            // The assembled document is written out as RTF text, which is the value callers store
            // as the description.
            return new RtfWriter().ToText(document);
        }

        private static void AddBulletedFullCoverageList(
            Test test)
        {
        }

        /// <summary>
        /// Writes the names of the items reached through the test's coverages as one
        /// comma-separated list.
        /// </summary>
        private static void AddCommaDelimitedSuspectList(
            RtfDocument document,
            ProjectData design,
            Test test)
        {
            // Item IDs come from each covered failure mode and each covered function; IDs not
            // found in the design are skipped.
            SortedIntList itemIDsSorted = new();

            foreach(var coverage in test.Coverages)
            {
                foreach(int failureModeID in coverage.TestFailureMode_IDs)
                {
                    FailureMode failureMode = design.FailureModes.Find(failureModeID);
                    if(failureMode != null)
                    {
                        itemIDsSorted.Add(failureMode.Item_ID);
                    }
                }

                foreach(int functionID in coverage.TestFunction_IDs)
                {
                    EVRALIX.Project.Design.Function function = design.Functions.Find(functionID);
                    if(function != null)
                    {
                        itemIDsSorted.Add(function.Item_ID);
                    }
                }
            }

            // Names are gathered in the order the sorted ID list enumerates them, and items
            // missing from the design are left out.
            List<string> itemNames = new(itemIDsSorted.Count);
            foreach(int itemID in itemIDsSorted)
            {
                Item item = design.Items.Find(itemID);
                if(item != null)
                {
                    itemNames.Add(item.Name);
                }
            }

            // The joined list is appended through the shared RTF helper, like the other
            // placeholder text.
            RtfDescriptionsHelper.AddCommaDelimitedList(document, itemNames);
        }

        private static string GetBulletedRootSuspectsLists(
            Test test)
        {
            return string.Empty;
        }

        /// <summary>
        /// Creates an empty document with the same code page and font order used when rendering
        /// templates.
        /// </summary>
        public static RtfDocument CreateDocument()
        {
            RtfDocument document = new(RtfCodePage.Windows1251);
            document.FontTable.Add(new RtfFont("Tahoma"));
            document.FontTable.Add(new RtfFont("Wingdings"));

            return document;
        }

        /// <summary>
        /// Appends text to the document's last paragraph when that is a formatted paragraph;
        /// otherwise a new justified paragraph is added first, so repeated calls join into one
        /// paragraph.
        /// </summary>
        public static void AddFormattedText(
            RtfDocument document,
            string text)
        {
            RtfParagraphFormatting paragraphFormatting = new (10.25f, RtfTextAlign.Justified);

            // With no contents, or a last element of another kind, the pattern variable is
            // assigned in the block below, so it is always set before use.
            if((document.Contents.Count <= 0) || ((document.Contents[document.Contents.Count - 1] is not RtfFormattedParagraph paragraph)))
            {
                paragraph = new (paragraphFormatting);
                document.Contents.Add(paragraph);
            }

            // Text is added with no character formatting at the same 10.25 size as the paragraph.
            RtfFormattedText rtfText = new (text, RtfCharacterFormatting.None, 0, 10.25f);
            paragraph.Contents.Add(rtfText);
        }

        /// <summary>
        /// Joins the names of the test's locations with ", "; a null or empty list gives an empty
        /// string. Example: an item "A" and a net "B" give "A, B".
        /// </summary>
        private static string GetLocationString(
            List<Location> locations,
            ProjectData design)
        {
            // Each location type is resolved through its own design collection, and ItemObject
            // locations use a lookup that covers both items and objects.
            if((locations == null) || (locations.Count == 0))
            {
                return string.Empty;
            }

            int index = 0;
            string value = string.Empty;
            StringBuilder sb = new();

            foreach(var location in locations)
            {
                var locationType = location.LocationType;
                switch(locationType)
                {
                    case LocationType.IoObject:
                        IoObject ioObject = design.IoObjects.Find(location.ID);
                        if(ioObject != null) { value = ioObject.Name; }
                        break;
                    case LocationType.Item:
                        Item item = design.Items.Find(location.ID);
                        if(item != null) { value = item.Name; }
                        break;
                    case LocationType.ItemObject:
                        IItemObject itemObject = design.FindItemOrObjectByID(location.ID);
                        if(itemObject != null) { value = itemObject.Name; }
                        break;
                    case LocationType.Net:
                        Net net = design.Nets.Find(location.ID);
                        if(net != null) { value = net.Name; }
                        break;
                }

                // The separator goes before every entry except the first, so there is no leading
                // or trailing comma.
                if(index > 0) { sb.Append(", "); }
                sb.Append(value);
                index++;
            }

            return sb.ToString();
        }

        /// <summary>
        /// Expands BulletedFullCoverageList: builds the suspect tree from the test's coverages and
        /// writes it as a bulleted, indented list.
        /// </summary>
        private void FullCoverageList(
            RtfDocument document,
            ProjectData design,
            Test test)
        {
            var suspects = GetSuspects(test, design);

            FullSuspectList(document, suspects, test);
        }

        /// <summary>
        /// Writes each top-level suspect as a bulleted paragraph and then its children indented
        /// beneath it; entries that are not SuspectItem are ignored.
        /// </summary>
        private void FullSuspectList(
            RtfDocument document,
            List<object> suspectList,                              
            Test test)
        {
            RtfParagraphFormatting paragraphFormatting = new(10.25f, RtfTextAlign.Left);

            foreach(var obj in suspectList)
            {
                if(obj is SuspectItem suspect)
                {
                    // The top-level line uses the item's plain name, while nested lines use the
                    // CoverageItem and TestRootFailure templates.
                    string coverageItemValue = $"    • {suspect.IItemObject.Name}";
                    var rtfParagraph = new RtfFormattedParagraph(paragraphFormatting);
                    rtfParagraph.Contents.Add(new RtfFormattedText(coverageItemValue, RtfCharacterFormatting.None, 0, 10.25f));
                    document.Contents.Add(rtfParagraph);

                    // Children start at level 1, which gives eight leading spaces in
                    // AddCoverageChildren.
                    AddCoverageChildren(document, test, suspect.Children, 1);
                }
            }
        }

        /// <summary>
        /// Expands BulletedRootSuspectsList: writes only the failures found under each suspect,
        /// flattened into one bulleted list without the item headings.
        /// </summary>
        private void AddBulletedRootSuspectsList(
            RtfDocument document,
            List<object> suspectList,
            Test test)
        {                          
            foreach(var obj in suspectList)
            {
                if(obj is SuspectItem suspect)
                {
                    // Only the children are walked, so the suspect item itself produces no line.
                    AddRootFailures(document, test, suspect.Children);
                }
            }
        }

        /// <summary>
        /// Walks a suspect subtree depth-first, descending into item lists without writing them and
        /// writing one bulleted paragraph per failure.
        /// </summary>
        private void AddRootFailures(
            RtfDocument document,
            Test test,
            List<object> list)
        {
            RtfParagraphFormatting paragraphFormatting = new(10.25f, RtfTextAlign.Left);

            foreach(var obj in list)
            {
                // Nested item lists are descended into, so failures at any depth reach the output
                // in tree order.
                if(obj is ItemList itemList)
                {
                    AddRootFailures(document, test, itemList.Children);
                }
                else if(obj is FailureItem failure)
                {
                    // Each failure line is its TestRootFailure expansion behind the same
                    // four-space bullet as the top-level suspects.
                    string rootFailure = GetTestRootFailure(test, failure);
                    string lineText = $"    • {rootFailure}";
                    var rtfParagraph = new RtfFormattedParagraph(paragraphFormatting);
                    rtfParagraph.Contents.Add(new RtfFormattedText(lineText, RtfCharacterFormatting.None, 0, 10.25f));
                    document.Contents.Add(rtfParagraph);
                }
            }
        }

        /// <summary>
        /// Writes a suspect subtree with indentation growing by level: item lists use the
        /// CoverageItem template and recurse one level deeper, and failures use the TestRootFailure
        /// template.
        /// </summary>
        private void AddCoverageChildren(
            RtfDocument document,
            Test test,
            List<object> list,
            int level)
        {
            RtfParagraphFormatting paragraphFormatting = new(10.25f, RtfTextAlign.Left);
            // The token is level spaces and is added twice after a six-space base, so level 1
            // indents by 8 spaces, level 2 by 10, level 3 by 12.
            string token = new string(' ', level);

            foreach(var obj in list)
            {
                string lineText;

                if(obj is ItemList itemList)
                {
                    string coverageItemValue = GetCoverageItemValue(test, itemList.IItemObject);
                    // Item lines and failure lines at the same level line up, since both use the
                    // same prefix.
                    lineText = "      " + token + token + coverageItemValue;

                    var rtfParagraph = new RtfFormattedParagraph(paragraphFormatting);
                    rtfParagraph.Contents.Add(new RtfFormattedText(lineText, RtfCharacterFormatting.None, 0, 10.25f));
                    document.Contents.Add(rtfParagraph);

                    // Children of an item list go one level deeper, so they are indented two more
                    // spaces than their parent.
                    AddCoverageChildren(document, test, itemList.Children, level+1);
                }
                else if(obj is FailureItem failure)
                {
                    // Failures are leaves here, so nothing is written below them.
                    string rootFailure = GetTestRootFailure(test, failure);
                    lineText = "      " + token + token + rootFailure;

                    var rtfParagraph = new RtfFormattedParagraph(paragraphFormatting);
                    rtfParagraph.Contents.Add(new RtfFormattedText(lineText, RtfCharacterFormatting.None, 0, 10.25f));
                    document.Contents.Add(rtfParagraph);
                }
            }
        }

        /// <summary>
        /// Writes one bulleted paragraph per covered function and failure mode, naming the item or
        /// object they belong to.
        /// </summary>
        private static void AddRtfCoverage(
            RtfDocument document,
            ProjectData design,
            Test test)
        {
            RtfParagraphFormatting paragraphFormatting = new(10.25f, RtfTextAlign.Left);

            foreach(var coverage in test.Coverages)
            {
                // Coverage entries of type Fail are skipped entirely.
                if(coverage.CoverageType == CoverageType.Fail)
                {
                    continue;
                }

                int count = 0;
                foreach(int functionID in coverage.TestFunction_IDs)
                {
                    var function = design.Functions.Find(functionID);
                    if(function != null)
                    {
                        var rtfParagraph = new RtfFormattedParagraph(paragraphFormatting);

                        // A function with no parent gets its name only; an item parent adds "on
                        // Item X", and an object parent adds the object and its owning item.
                        if(function.ParentItemObject == null)
                        {
                            rtfParagraph.Contents.Add(new RtfFormattedText("    ", RtfCharacterFormatting.None, 0, 10.25f));
                            rtfParagraph.Contents.Add(new RtfFormattedText("•", RtfCharacterFormatting.None, 0, 10.25f));
                            rtfParagraph.Contents.Add(new RtfFormattedText($" {function.Name}", RtfCharacterFormatting.None, 0, 10.25f));
                        }
                        else if(function.ParentItemObject is Item item)
                        {
                            rtfParagraph.Contents.Add(new RtfFormattedText("    ", RtfCharacterFormatting.None, 0, 10.25f));
                            rtfParagraph.Contents.Add(new RtfFormattedText("•", RtfCharacterFormatting.None, 0, 10.25f));
                            rtfParagraph.Contents.Add(new RtfFormattedText($" {function.Name} on Item {item.Name}", RtfCharacterFormatting.None, 0, 10.25f));
                        }
                        else if(function.ParentItemObject is ItemObject itemObject)
                        {
                            rtfParagraph.Contents.Add(new RtfFormattedText("    ", RtfCharacterFormatting.None, 0, 10.25f));
                            rtfParagraph.Contents.Add(new RtfFormattedText("•", RtfCharacterFormatting.None, 0, 10.25f));
                            rtfParagraph.Contents.Add(new RtfFormattedText($" {function.Name} on Object {itemObject.Name} of Item {itemObject.ParentItem?.Name}", RtfCharacterFormatting.None, 0, 10.25f));
                        }

                        document.Contents.Add(rtfParagraph);
                        count++;
                    }
                }

                // Failure modes follow all functions of the same coverage, with the same parent
                // wording and the bullet joined to its leading spaces in one run.
                foreach(int failureModeID in coverage.TestFailureMode_IDs)
                {
                    var aFailureMode = design.FailureModes.Find(failureModeID);
                    if(aFailureMode != null)
                    {
                        var rtfParagraph = new RtfFormattedParagraph(paragraphFormatting);

                        if(aFailureMode.ParentItemObject == null)
                        {
                            rtfParagraph.Contents.Add(new RtfFormattedText("    •", RtfCharacterFormatting.None, 0, 10.25f));
                            rtfParagraph.Contents.Add(new RtfFormattedText($" {aFailureMode.Name}", RtfCharacterFormatting.None, 0, 10.25f));
                        }
                        else if(aFailureMode.ParentItemObject is Item item)
                        {
                            rtfParagraph.Contents.Add(new RtfFormattedText("    •", RtfCharacterFormatting.None, 0, 10.25f));
                            rtfParagraph.Contents.Add(new RtfFormattedText($" {aFailureMode.Name} on Item {item.Name}", RtfCharacterFormatting.None, 0, 10.25f));
                        }
                        else if(aFailureMode.ParentItemObject is ItemObject itemObject)
                        {
                            rtfParagraph.Contents.Add(new RtfFormattedText("    •", RtfCharacterFormatting.None, 0, 10.25f));
                            rtfParagraph.Contents.Add(new RtfFormattedText($" {aFailureMode.Name} on Object {itemObject.Name} of Item {itemObject.ParentItem?.Name}", RtfCharacterFormatting.None, 0, 10.25f));
                        }

                        document.Contents.Add(rtfParagraph);
                        count++;
                    }
                }
            }
        }

        /// <summary>
        /// Builds the suspect tree for the test from the functions and failure modes listed in all
        /// its coverages, plus the items that own them.
        /// </summary>
        private static List<object> GetSuspects(
            Test test,
            ProjectData design)
        {
            var suspectedFailures = new SuspectedFailures();

            foreach(var coverage in test.Coverages)
            {
                foreach(int functionID in coverage.TestFunction_IDs)
                {
                    // Every function ID is added, even one not found in the design; its owning
                    // item is added as a repair item only when the function is found.
                    suspectedFailures.SuspectedFunctions.Add(functionID, false);

                    var function = design.Functions.Find(functionID);
                    if(function != null)
                    {
                        // Functions and failure modes on the same item add the same item ID again;
                        // how repeated keys are handled depends on SuspectedFailures.
                        suspectedFailures.RepairItems.Add(function.Item_ID, false);
                    }
                }

                foreach(int failureModeID in coverage.TestFailureMode_IDs)
                {
                    suspectedFailures.SuspectedFailureModes.Add(failureModeID, false);

                    var failureMode = design.FailureModes.Find(failureModeID);
                    if(failureMode != null)
                    {
                        suspectedFailures.RepairItems.Add(failureMode.Item_ID, false);
                    }
                }
            }

            // The design resolves the collected IDs into the nested suspect objects that the list
            // renderers walk.
            return suspectedFailures.GetSuspects(design);
        }

        #endregion
    }
}
