/*
 * Keeps one unit's test results as a list of TestResult objects, each tied to a design Test and to
 * a match key (Test_ID). The list can be built from a design's tests or from a set of test
 * outcomes, made empty by the Create* factories, and loaded or saved as binary (Read/Write) or XML
 * (LoadXML, Import, WriteXml, SaveXML). Lookup, insert and remove use binary searches on Test.ID,
 * so they rely on the list being ordered by the linked test's ID with every probed entry linked to
 * a test. Inserts go through Add or SetTestResult, which keep that order and subscribe to each
 * result's PropertyChanged. Each change is then reported through TestResultChanged.
 */
using EVRALIX.Views;
using EVRALIX.Project.Diagnostics;
using EVRALIX.Project.IDs;
using EVRALIX.Project.Types;
using EVRALIX.Project.Tests.Results;
using EVRALIX.Serialization;
using EVRALIX.Xml;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;

namespace EVRALIX.Project.Tests.Results;

/// <summary>
/// Implementing IEnumerable lets callers and this class's own loops run foreach directly over
/// Results, in the list's current order.
/// </summary>
public class TestResults : IXmlReader, IEnumerable<TestResult>, 
    IDisposable, ITestResultsType, IDSISerializer
{
    //
    // ----- constants ------------------------------------------------
    //
    private static readonly short FILEVER = 100;
    /// <summary>
    /// Caption passed to reader.ReadData when the children of the Results node are read.
    /// </summary>
    private const string Error_Results = "Error - Test Results Read Error";
    //
    // ----- Events --------------------------------------------------
    //
    public event EventHandler IsAppliedChanged;
    /// <summary>
    /// Handlers receive this TestResults as the sender; with no subscribers the call does nothing.
    /// </summary>
    protected void OnIsAppliedChanged(EventArgs e)
    {
        if (IsAppliedChanged != null)
        {
            IsAppliedChanged(this, e);
        }
    }
    /// <summary>
    /// Raised after results are added, removed, updated or cleared, and also with the args
    /// forwarded from any subscribed result's PropertyChanged.
    /// </summary>
    public event EventHandler TestResultChanged;
    protected void OnTestResultChanged(EventArgs e)
    {
        if (TestResultChanged != null)
        {
            TestResultChanged(this, e);
        }
    }
    //
    // ----- properties ----------------------------------------------
    //
    public string Source { get; set; } = String.Empty;
    public DateTime PostedOn { get; set; }
    /// <summary>
    /// Set true only by Read and Import, so callers can tell a match type that came from a file
    /// from the default value.
    /// </summary>
    public bool IsLoadedMatchType { get; private set; } = false;
    public MatchType MatchType { get; set; }
    /// <summary>
    /// Set true only by Read and Import, as with IsLoadedMatchType.
    /// </summary>
    public bool IsLoadedMatchName { get; private set; } = false;
    public string MatchName { get; set; } = String.Empty;
    public TestResultsUUT UUT { get; set; } = new TestResultsUUT();
    /// <summary>
    /// Defaults to true. Import writes this field directly, so loading a file never raises
    /// IsAppliedChanged.
    /// </summary>
    private bool isApplied = true;
    public bool IsApplied
    {
        get => isApplied;
        set
        {
            // Assigning the same value raises nothing; only a real change fires IsAppliedChanged.
            if (isApplied != value)
            {
                isApplied = value;
                OnIsAppliedChanged(EventArgs.Empty);
            }
        }
    }
    public ResultBy ResultBy { get; set; }
    /// <summary>
    /// The setter is private, and Clone is the only code here that replaces the whole list.
    /// </summary>
    public List<TestResult> Results { get; private set; } = new();
    public string Filename { get; set; } = string.Empty;
    public TestResultsReference? Reference { get; set; }
    public ProjectData? Design { get; set; }
    /// <summary>
    /// Filled from the ReferenceID XML node on import; WriteXml writes Reference.ID instead, and
    /// only when Reference is set.
    /// </summary>
    public int ReferenceID { get; set; } = -1; // used in design file to reference the results
    public List<ResultHeader> Headers { get; private set; } = new ();
    //
    // ----- results list --------------------------------------------
    //
    public TestResult this[int index]
    {
        get => this.Results[index];
        // Writes the slot directly: it neither subscribes to the result's PropertyChanged nor
        // keeps the Test.ID order that the binary searches need.
        set => this.Results[index] = value;
    }
    // get count results functions
    public int Count => this.Results.Count;
    //
    // ----- constructors --------------------------------------------
    // empty: used in the reader
    public TestResults() { }
    /// <summary>
    /// Builds one blank result per design test, keyed by the test name when matching by name,
    /// otherwise by the value of the attribute named by the reference. Tests without that
    /// attribute, or whose value is blank, get no result.
    /// </summary>
    public TestResults(TestResultsReference reference, ProjectData design)
    {
        this.Reference = reference;
        this.Design = design;
        //
        TestCollection tests = design.Tests;
        Attr attribute;
        // Result count is at most nTests; it is lower when attributes are missing or blank.
        int nTests = tests.Count;
        //
        this.MatchType = reference.IDMatchType.ToMatchType();
        this.MatchName = reference.AttributeName;
        for (int i = 0; i < nTests; i++)
        {
            if (this.MatchType == MatchType.TestName)
            {
                this.Results.Add(new TestResult(tests[i].Name));
            }
            else
            {
                attribute = tests[i].Attributes.FindAttibuteByName(this.MatchName);
                if (attribute != null)
                {
                    string id = attribute.ToString();
                    // A value of whitespace only, such as "  ", counts as blank and is skipped.
                    if (id.Trim().Length > 0)
                    {
                        this.Results.Add(new TestResult(id));
                    }
                }
            }
        }
        //sort list by test id
        this.Results.Sort(delegate (TestResult r1, TestResult r2)
        {
            // Orders by the Test_ID text, not by number, so "10" sorts before "9".
            return r1.Test_ID.CompareTo(r2.Test_ID);
        });
        //
        this.PostedOn = DateTime.Now;
        // Every result set built from a design carries this fixed source text, which is written
        // out as the Equipment element.
        this.Source = "Automated Equipment Source";
        //
        this.UUT.Model_ID = design.Model;
        this.UUT.Version = design.ModelVersion;
        // Replaces the list created by the field initializer, so these results start with no
        // headers.
        this.Headers = new List<ResultHeader>();
    }
    /// <summary>
    /// Builds results from a set of outcomes. AddResultToListByType marks a result Fail whenever
    /// its test's ID is in tests, and Pass otherwise, unless the outcome itself is flagged not
    /// passing.
    /// </summary>
    public TestResults(TestResultsReference reference, ProjectData design, SortedIIDList<ProjectTestOutcome> tests,
        bool priorTestsOnly)
    {
        this.Reference = reference;
        this.Design = design;
        //
        TestCollection design_tests = design.Tests;
        int nTests = design_tests.Count;
        //
        this.MatchType = reference.IDMatchType.ToMatchType();
        this.MatchName = reference.AttributeName;
        // With priorTestsOnly, only the listed outcomes and the tests of steps that lead up to
        // them in the first procedure are added. Otherwise every design test is added.
        if (priorTestsOnly)
        {
            DiagnosticProcedure? procedure = design.FirstProcedure;
            //
            // test points
            foreach (ProjectTestOutcome test in tests)
            {
                // Add keeps the first result per Test.ID, so a repeated outcome for the same test
                // is ignored.
                AddResultToListByType(test, tests);
            }
            // detection tests: only do this is if all the test points did not pass
            int nDetections = 0;
            if (procedure != null)
            {
                foreach (ProjectTestOutcome test in tests)
                {
                    // Only outcomes whose test is a detection test of the first procedure start
                    // the backward walk below.
                    DiagnosticStep? step = procedure.FindDetectionTest(test.ID);
                    if (step != null)
                    {
                        nDetections++;
                        // Walks back through PriorStep links toward the start of the procedure,
                        // adding each earlier step's test as a passing result unless a result for
                        // it already exists.
                        step = step.PriorStep as DiagnosticStep;
                        while (step != null)
                        {
                            // This Contains is a binary search by Test.ID, which works here
                            // because every result so far was inserted by Add in ID order.
                            if (!this.Contains(step.Execution.TestID))
                            {
                                Test? prior_test = design.Tests.FindTestByDiagnosticStep(step);
                                if (prior_test == null)
                                {
                                    // A step with no matching design test ends the walk for this
                                    // detection test; steps before it are not visited.
                                    break;
                                }
                                ProjectTestOutcome? prior_outcome;
                                prior_outcome = new ProjectTestOutcome(prior_test, step.ID) { IsPassing = true };
                                if (prior_outcome != null)
                                {
                                    AddResultToListByType(prior_outcome, tests);
                                }
                            }
                            step = step.PriorStep as DiagnosticStep;
                        }
                    }
                }
                // When none of the outcomes is a detection test, every detection step of the
                // procedure is added as a passing result instead, subject to the Fail override in
                // AddResultToListByType.
                if (nDetections == 0)
                {
                    // this happens if the OBU fails UUT voltage
                    // or display which means there are no test points
                    // we can add the detection test points
                    foreach (AbstractStep step in procedure.DetectionSteps)
                    {
                        Test? test = design.Tests.FindTestByDiagnosticStep(step);
                        if (test != null)
                        {
                            ProjectTestOutcome? outcome = new ProjectTestOutcome(test, step.ID) { IsPassing = true };
                            if (outcome != null)
                            {
                                AddResultToListByType(outcome, tests);
                            }
                        }
                    }
                }
            }
        }
        else
        {
            // Every design test is offered as passing; those whose IDs appear in tests become Fail
            // in AddResultToListByType.
            for (int i = 0; i < nTests; i++)
            {
                ProjectTestOutcome outcome = new (design_tests[i], design_tests[i].ID) { IsPassing = true };
                AddResultToListByType(outcome, tests);
            }
        }

        //sort list by test id
        this.Results.Sort(delegate (TestResult r1, TestResult r2)
        {
            // Reorders by the Test_ID text, replacing the Test.ID order that Add built. For
            // example, results keyed "12" and "3" end as "12", "3".
            return r1.Test_ID.CompareTo(r2.Test_ID);
        });
        //
        this.PostedOn = DateTime.Now;
        // Same fixed source text as the other design constructor.
        this.Source = "Automated Equipment Source";
        //
        this.UUT.Model_ID = design.Model;
        this.UUT.Version = design.ModelVersion;
        // Headers start empty here as well.
        this.Headers = new List<ResultHeader>();
    }
    /// <summary>
    /// Turns one outcome into a TestResult whose start and end times are both the current time. Its
    /// Test_ID is the test name, or the matching attribute value; with a missing or blank
    /// attribute, nothing is added.
    /// </summary>
    private void AddResultToListByType(ProjectTestOutcome test, SortedIIDList<ProjectTestOutcome> tests)
    {
        Attr attribute;
        TestResult? result = null;
        //
        if (this.MatchType == MatchType.TestName)
        {
            result = new TestResult(test.Test, ResultBy.Guided,
                test.IsPassing ? Result.Pass : Result.Fail,
                DateTime.Now, DateTime.Now,
                string.Empty, string.Empty, OutcomeType.Sequence)
            { Test_ID = test.Name };
        }
        else
        {
            attribute = test.Test.Attributes.FindAttibuteByName(this.MatchName);
            if (attribute != null)
            {
                string id = attribute.ToString();
                if (id.Trim().Length > 0)
                {
                    // Same result as the name branch except that Test_ID carries the attribute
                    // text.
                    result = new TestResult(test.Test, ResultBy.Guided,
                        test.IsPassing ? Result.Pass : Result.Fail,
                        DateTime.Now, DateTime.Now,
                        string.Empty, string.Empty, OutcomeType.Sequence)
                    { Test_ID = id };
                }
            }
        }
        if (result != null)
        {
            // the list only contains passing, so failing
            // must be changed
            if (result.Test != null)
            {
                // The outcome list doubles as the set of failed tests: any result whose test's ID
                // is in it is forced to Fail, even when its outcome was built with IsPassing true.
                bool isFailure = tests.Contains(result.Test.ID);
                if (isFailure)
                {
                    result.SetResult(Result.Fail, OutcomeType.Sequence, false);
                }
                // Add drops the result if a result for the same Test.ID is already present, and
                // inserts it in ID order otherwise.
                Add(result);
            }
        }
    }
    //
    // ----- IDisposable ---------------------------
    //
    public void Dispose()
    {
        // The results in the list are not disposed here; only event subscribers are detached.
        Dispose(true);
        GC.SuppressFinalize(this);
    }
    protected virtual void Dispose(bool disposing)
    {
        if (disposing)
        {
            if (IsAppliedChanged != null)
            {
                // GetInvocationList returns a copy, so removing handlers inside this loop is
                // allowed.
                foreach (EventHandler? handler in IsAppliedChanged.GetInvocationList().Cast<EventHandler>())
                {
                    IsAppliedChanged -= handler;
                }
            }
            // Same detaching for TestResultChanged, which also drops the forwarding from results
            // to listeners outside this object.
            if (TestResultChanged != null)
            {
                foreach (EventHandler? handler in TestResultChanged.GetInvocationList().Cast<EventHandler>())
                {
                    TestResultChanged -= handler;
                }
            }
        }
    }
    //
    // ----- create method --------------------
    //
    public static TestResults CreateSessionResults(string model, string version, string unitID, ProjectData design)
    {
        // match type cannot be attribute
        MatchType matchType = MatchType.TestID;
        // The four Create* factories differ only in ResultBy and in the object built. Each starts
        // with no results, an empty Source and no Reference.
        ResultBy resultBy = ResultBy.Guided;
        DateTime postedOn = DateTime.Now;
        // MatchType is fixed to TestID, so Test_ID values are matched by parsing them as integer
        // test IDs in FindMatchingTestByResult.
        return new TestResults()
        {
            MatchType = matchType,
            ResultBy = resultBy,
            PostedOn = postedOn,
            UUT = new TestResultsUUT()
            {
                Model_ID = model,
                Version = version,
                Unit_ID = unitID
            },
            Design = design
        };
    }
    /// <summary>
    /// Same as CreateSessionResults but tags the results as manual entry.
    /// </summary>
    public static TestResults CreateManualResults(string model, string version, string unitID, ProjectData design)
    {
        // match type cannot be attribute
        MatchType matchType = MatchType.TestID;
        ResultBy resultBy = ResultBy.ManualEntry;
        DateTime postedOn = DateTime.Now;
        return new TestResults()
        {
            MatchType = matchType,
            ResultBy = resultBy,
            PostedOn = postedOn,
            UUT = new TestResultsUUT()
            {
                Model_ID = model,
                Version = version,
                Unit_ID = unitID
            },
            Design = design
        };
    }
    /// <summary>
    /// Unlike the other factories, a null design yields null rather than results with no design.
    /// </summary>
    public static TestResults? CreateImportedResults(string model, string version, string unitID, ProjectData design)
    {
        if (design == null)
        {
            return null;
        }
        // match type cannot be attribute
        MatchType matchType = MatchType.TestID;
        ResultBy resultBy = ResultBy.Import;
        DateTime postedOn = DateTime.Now;
        return new TestResults()
        {
            MatchType = matchType,
            ResultBy = resultBy,
            PostedOn = postedOn,
            UUT = new TestResultsUUT()
            {
                Model_ID = model,
                Version = version,
                Unit_ID = unitID
            },
            Design = design
        };
    }
    /// <summary>
    /// Builds a FaultCodes object, returned through the TestResults type with ResultBy set to
    /// FaultCodes.
    /// </summary>
    public static TestResults CreateFaultCodeResults(string model, string version, string unitID, ProjectData design)
    {
        // match type cannot be attribute
        MatchType matchType = MatchType.TestID;
        ResultBy resultBy = ResultBy.FaultCodes;
        DateTime postedOn = DateTime.Now;
        return new FaultCodes()
        {
            MatchType = matchType,
            ResultBy = resultBy,
            PostedOn = postedOn,
            UUT = new TestResultsUUT()
            {
                Model_ID = model,
                Version = version,
                Unit_ID = unitID
            },
            Design = design
        };
    }
    //
    // ----- read/write -------------------------
    //
    public void Read(ProjectReader reader)
    {
        // The version short that Write puts first is read and discarded; the remaining fields must
        // be read in exactly the order Write writes them.
        reader.ReadInt16();
        // PostedOn is stored as a Windows file time, a 64-bit count of 100-nanosecond intervals,
        // converted back to local time here.
        this.PostedOn = DateTime.FromFileTime(reader.ReadInt64());
        // The byte is cast with no range check, so an unknown value becomes an unnamed MatchType.
        this.MatchType = (MatchType)reader.ReadByte();
        this.IsLoadedMatchType = true;
        this.MatchName = reader.ReadString();
        this.IsLoadedMatchName = true;
        this.Source = reader.ReadString();
        // Fills the existing UUT object in place rather than creating a new one.
        reader.ReadClassData(this.UUT);
        this.ResultBy = (ResultBy)reader.ReadByte();
        // Results read here are not linked to design tests, subscribed to or sorted by this
        // method.
        reader.ReadList(this.Results);
    }
    public int Write(ProjectWriter writer)
    {
        // Writes FILEVER (100) first, matching the short that Read skips.
        writer.Write(FILEVER);
        // ToFileTime converts to UTC file time; Read turns it back into local time with
        // FromFileTime.
        writer.Write(this.PostedOn.ToFileTime());
        writer.Write((byte)this.MatchType);
        int length = writer.WriteString(this.MatchName);
        length += writer.WriteString(this.Source);
        length += writer.WriteObject(this.UUT);
        writer.Write((byte)ResultBy);
        length += writer.WriteList(Results);
        // length adds up the sizes returned by the string, object and list writers, and the 2
        // counts the version short. The Int64 and the two single bytes are not counted in the
        // total.
        return 2 + length;
    }
    //
    // ----- LOAD: Instantiate: static methods -------------
    //
    public static TestResults? LoadXML(ProjectData design, Uri URI)
    {
        // Only the local path of the URI is used, so the URI must point to a local file.
        return LoadXML(design, URI.LocalPath);
    }
    public static TestResults? LoadXML(ProjectData design, string filename)
    {
        // Loads with format validation turned on.
        return LoadXML(design, filename, true);
    }
    /// <summary>
    /// Returns null when the file is missing or fails validation. After an exception the error is
    /// shown, and any partly loaded object still goes through the cleanup below and is returned.
    /// </summary>
    public static TestResults? LoadXML(ProjectData design, string Filename, bool validateFormat)
    {
        TestResults? test_results = null;
        try
        {
            //
            // read headers
            if (File.Exists(Filename))
            {
                // Fragment conformance lets the reader accept content that need not be a single
                // well-formed document.
                XmlReaderSettings settings = new XmlReaderSettings
                {
                    ConformanceLevel = ConformanceLevel.Fragment,
                    IgnoreWhitespace = false,
                    IgnoreComments = true
                };
                using (MlReader reader = new (Filename, settings))
                {
                    if (validateFormat)
                    {
                        // IsTestResults leaves the reader on the root element, where
                        // ReadObjectData then reads its children through Import. A failed check
                        // returns null without any message.
                        if (IsTestResults(reader))
                        {
                            test_results = new TestResults();
                            test_results.Design = design;
                            test_results.Filename = Filename;
                            reader.ReadObjectData(test_results, "TestResults");
                        }
                    }
                    else
                    {
                        // Read results
                        while (!reader.EOF && !reader.IsStartElement())
                        {
                            reader.Read();
                        }
                        test_results = new TestResults();
                        test_results.Design = design;
                        test_results.Filename = Filename;
                        reader.ReadObjectData(test_results, "TestResults");
                    }
                }
                if (test_results != null)
                {
                    foreach (TestResult result in test_results)
                    {
                        // Every loaded result is flagged for initial detection before outdated
                        // results are removed.
                        result.InitialDetection = true;
                    }
                }
            }
            else
            {
                ErrorMessages.ErrorMessage("Unable to locate file " + Filename, "Error - File Open Error");
            }
        }
        catch (Exception e)
        {
            // A read failure is reported, but test_results keeps any results already imported.
            ErrorMessages.ErrorMessage(e, "Error - Invalid Test Results File");
        }
        //
        // remove outdated results
        if (test_results != null)
        {
            // The loop runs backwards so removing an entry doesn't shift the entries still to be
            // checked. Each RemoveAt disposes the result and raises TestResultChanged.
            int index = test_results.Results.Count;
            while (--index >= 0)
            {
                if (test_results.Results[index].Test == null)
                {
                    // Results that could not be linked to a design test, by internal ID or by
                    // match key, are dropped.
                    test_results.RemoveAt(index);
                }
            }
            // Import appends in file order, so this sort sets up the Test.ID order that the binary
            // searches rely on.
            test_results.SortByTestID();
        }
        return test_results;
}
    /// <summary>
    /// Accepts only a first element named TestResults whose xsi:type attribute is
    /// SimpleTestResults, as WriteXml writes it. Read errors count as not matching.
    /// </summary>
    private static bool IsTestResults(MlReader reader)
    {
        bool isTestResults = false;
        try
        {
            // use to read to first element
            // bail if EOF reader
            while (!reader.EOF && !reader.IsStartElement())
            {
                reader.Read();
            }
            // An empty file, or one with no element, reaches EOF and is rejected.
            if (!reader.EOF)
            {
                if (reader.LocalName.Equals("TestResults"))
                {
                    int nAttributes = reader.Reader.AttributeCount;
                    for (int i = 0; i < nAttributes; i++)
                    {
                        string? attribute = reader.Reader.GetAttribute(i);
                    }
                    // Looked up by the qualified name "xsi:type", so a prefix other than xsi is
                    // not recognised.
                    string? xsiType = reader.GetAttribute("xsi:type");
                    if (xsiType != null && xsiType.Equals("SimpleTestResults"))
                    {
                        isTestResults = true;
                    }
                }
            }
        }
        catch
        {
            // ignore the exception
        }
        return isTestResults;
    }
    /// <summary>
    /// Called once for each child element of TestResults. It returns true when the node name is
    /// handled, and false for unknown names or when reading the node throws.
    /// </summary>
    public bool Import(MlReader reader, string NodeName)
    {
        try
        {
            if (NodeName.Equals("PostedOn"))
            {
                this.PostedOn = reader.ReadDateNodeValue(NodeName);
            }
            else if (NodeName.Equals("MatchType"))
            {
                // MatchType and MatchName come before Results in WriteXml output, so they are
                // already set when ImportResults matches each result to a test.
                this.MatchType = MatchTypeClass.ParseString(reader.ReadTextNodeValue(NodeName)??string.Empty);
                this.IsLoadedMatchType = true;
            }
            else if (NodeName.Equals("MatchName"))
            {
                this.MatchName = reader.ReadTextNodeValue(NodeName)??string.Empty;
                this.IsLoadedMatchName = true;
            }
            else if (NodeName.Equals("Equipment"))
            {
                // The Equipment element maps to Source, mirroring WriteXml.
                this.Source = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
            }
            else if (NodeName.Equals("UUT"))
            {
                // Replaces the UUT object rather than filling the existing one as Read does.
                this.UUT = reader.ReadClassData<TestResultsUUT>(NodeName);
            }
            else if (NodeName.Equals("Results"))
            {
                // ImportResults is called for each child of the Results node.
                reader.ReadData(this.ImportResults, NodeName, Error_Results);
            }
            else if (NodeName.Equals("ResultsBy"))
            {
                // The element name is ResultsBy, which differs from the property name ResultBy.
                this.ResultBy = ResultByClass.ParseString(reader.ReadTextNodeValue(NodeName) ?? string.Empty);
            }
            else if (NodeName.Equals("ReferenceID"))
            {
                this.ReferenceID = reader.ReadIntNodeValue(NodeName);
            }
            else if (NodeName.Equals("IsApplied"))
            {
                // The field is set directly, so loading doesn't raise IsAppliedChanged.
                this.isApplied = reader.ReadBooleanNodeValue(NodeName);
            }
            else if (NodeName.Equals("Header"))
            {
                // Each Header element adds one entry, so Headers grows with repeated imports into
                // the same object.
                ResultHeader? header = reader.ReadClassData<ResultHeader>(NodeName);
                if (header != null)
                {
                    this.Headers.Add(header);
                }
            }
            else
            {
                return false;
            }
            return true;
        }
        catch (Exception)
        {
            return false;
        }
    }
    /// <summary>
    /// Returns false for any child other than TestResult. A result is kept only when Design is set;
    /// otherwise it is read and dropped.
    /// </summary>
    private bool ImportResults(MlReader reader, string NodeName)
    {
        if (NodeName.Equals("TestResult"))
        {
            TestResult? test_result = reader.ReadClassData<TestResult>(NodeName);
            if (test_result != null && this.Design != null)
            {
                // A Test_Int_ID of -1 means no internal ID was stored; the result is then linked
                // by its match key alone.
                if (test_result.Test_Int_ID != -1)
                {
                    test_result.Test = this.Design.Tests.FindTestByID(test_result.Test_Int_ID);
                }
                if (test_result.Test == null)
                {
                    // Falls back to the match key under the current MatchType. For example, with
                    // TestID matching, Test_ID "42" links to the test with ID 42.
                    test_result.Test = FindMatchingTestByResult(this.Design, test_result.Test_ID);
                }
                // Appended directly, with no ordering and no PropertyChanged subscription; LoadXML
                // sorts the list afterwards.
                this.Results.Add(test_result);
            }
        }
        else
        {
            return false;
        }
        return true;
    }
    //
    // ----- write xml--------------------------------
    //
    //  For Test Results Server
    public void WriteXml(XmlWriter writer, ResultsPubOptions options)
    {
        // The xmlns:xsi declaration and xsi:type SimpleTestResults are what IsTestResults checks
        // for on reading.
        writer.WriteStartElement("TestResults");
        writer.WriteAttributeString("xmlns", "xsi", null, "http://www.w3.org/2001/XMLSchema-instance");
        writer.WriteAttributeString("xsi", "type", null, "SimpleTestResults");
        // Formatted with the current culture's default date format.
        writer.WriteElementString("PostedOn", this.PostedOn.ToString());
        writer.WriteElementString("MatchType", this.MatchType.ToXmlString());
        writer.WriteElementString("MatchName", this.MatchName);
        writer.WriteElementString("Equipment", this.Source);
        if (options.IncludeResultsBy)
        {
            writer.WriteElementString("ResultsBy", this.ResultBy.ToXmlString());
        }
        if (this.Reference != null)
        {
            // Reference.ID is written, not the ReferenceID field, and nothing is written when
            // Reference is null.
            writer.WriteElementString("ReferenceID", Reference.ID.ToString());
        }
        if (!this.IsApplied)
        {
            // Written only when false, since a missing element reads back as the default true.
            writer.WriteElementString("IsApplied", this.IsApplied.ToString());
        }
        if (options.IncludeUUT)
        {
            this.UUT.WriteXml(writer);
        }
        // Headers
        foreach (ResultHeader header in Headers)
        {
            header.WriteXml(writer);
        }
        WriteResults(writer, options);
        writer.WriteEndElement();
    }
    //  For Diagnostic Session Server
    public void WriteXmlFromSession(XmlWriter writer, ResultsPubOptions options)
    {
        // Same content as WriteXml but without the namespace declaration and xsi:type.
        // IsTestResults therefore rejects this output, and only IsResultType with secondaryChecks
        // accepts it.
        writer.WriteStartElement("TestResults");
        writer.WriteElementString("PostedOn", this.PostedOn.ToString());
        writer.WriteElementString("MatchType", this.MatchType.ToXmlString());
        writer.WriteElementString("MatchName", this.MatchName);
        writer.WriteElementString("Equipment", this.Source);
        if (options.IncludeResultsBy)
        {
            writer.WriteElementString("ResultsBy", this.ResultBy.ToXmlString());
        }
        if (this.Reference != null)
        {
            writer.WriteElementString("ReferenceID", Reference.ID.ToString());
        }
        if (!this.IsApplied)
        {
            writer.WriteElementString("IsApplied", this.IsApplied.ToString());
        }
        if (options.IncludeUUT)
        {
            this.UUT.WriteXml(writer);
        }
        // Headers
        foreach (ResultHeader header in Headers)
        {
            header.WriteXml(writer);
        }
        WriteResults(writer, options);
        writer.WriteEndElement();
    }
    /// <summary>
    /// Each result writes its own XML inside a single Results element, using the same options.
    /// </summary>
    private void WriteResults(XmlWriter writer, ResultsPubOptions options)
    {
        writer.WriteStartElement("Results");
        foreach (TestResult result in Results)
        {
            result.WriteXml(writer, options);
        }
        writer.WriteEndElement();
    }
    //
    // ----- xml helper -----------------------------
    //
    public static bool IsResultType(string filename)
    {
        // Runs only the strict xsi:type check.
        return IsResultType(filename, false);
    }
    /// <summary>
    /// With secondaryChecks, a root TestResults without the SimpleTestResults type still counts
    /// when any child element is PostedOn, MatchType or Results. Read errors or a missing file give
    /// false.
    /// </summary>
    public static bool IsResultType(string filename, bool secondaryChecks)
    {
        bool isResultType = false;
        try
        {
            if (File.Exists(filename))
            {
                XmlReaderSettings settings = new XmlReaderSettings
                {
                    ConformanceLevel = ConformanceLevel.Fragment,
                    IgnoreWhitespace = false,
                    IgnoreComments = true
                };
                using (MlReader reader = new (filename, settings))
                {
                    isResultType = IsTestResults(reader);
                    // Relies on IsTestResults having left the reader on the first element, so
                    // LocalName is the root name here.
                    if (!isResultType && secondaryChecks && reader.LocalName.Equals("TestResults"))
                    {
                        while (!reader.EOF)
                        {
                            reader.Read();
                            if (reader.IsStartElement())
                            {
                                string nodeName = reader.LocalName;
                                if (nodeName.Equals("PostedOn") || nodeName.Equals("MatchType")
                                    || nodeName.Equals("Results"))
                                {
                                    isResultType = true;
                                    break;
                                }
                                // Skips the whole subtree of a child that doesn't qualify, so its
                                // inner elements are not tested.
                                reader.ReadToEndElement(nodeName);
                                if (isResultType)
                                {
                                    break;
                                }
                            }
                        }
                    }
                }
            }
        }
        catch
        {
        }
        return isResultType;
    }
    //
    // ----- Save results to file ------------
    //
    public static string CreateXmlFileForDesign(TestResults testResults, ResultsPubOptions options)
    {
        // Returns the XML as a string, or an empty string if writing fails after the error is
        // shown.
        string xmlString = string.Empty;
        MemoryStream ms = new ();
        try
        {
            // Encoding.Default is used both here and in ConvertMemoryStreamToString, so the bytes
            // are decoded with the encoding they were written in.
            XmlWriterSettings settings = new XmlWriterSettings()
            {
                Encoding = Encoding.Default,
                Indent = true
            };
            using (XmlWriter xmlWriter = XmlWriter.Create(ms, settings))
            {
                xmlWriter.WriteStartDocument();
                testResults.WriteXml(xmlWriter, options);
                xmlWriter.WriteEndDocument();
                // Closing flushes the writer, so all output is in the stream before it is
                // converted.
                xmlWriter.Close();
            }
            xmlString = ConvertMemoryStreamToString(ms);
        }
        catch (Exception e)
        {
            ErrorMessages.ErrorMessage(e, "Error - Workbench Diagnostic Save Error");
        }
        finally
        {
            // The stream is closed and disposed whether or not the write succeeded.
            ms.Close();
            ms.Dispose();
        }
        return xmlString;
    }
    public static string CreateXmlFileForDesign(TestResultsReference reference, ProjectData design, ResultsPubOptions options)
    {
        // Exports one blank result per design test without keeping the TestResults object.
        return CreateXmlFileForDesign(new TestResults(reference, design), options);
    }
    public static string CreateXmlFileForDesign(TestResultsReference reference, ProjectData design,
        ResultsPubOptions options, SortedIIDList<ProjectTestOutcome> tests, bool priorTestsOnly)
    {
        // Exports the results built from an outcome set, as described at the four-argument
        // constructor.
        TestResults results = new TestResults(reference, design, tests, priorTestsOnly);
        return CreateXmlFileForDesign(results, options);
    }
    /// <summary>
    /// The writer leaves the stream position at the end, so the seek is required before reading.
    /// </summary>
    private static string ConvertMemoryStreamToString(MemoryStream ms)
    {
        // Move to the start of the stream
        ms.Seek(0, SeekOrigin.Begin);
        // Convert the memory stream to a byte array
        byte[] data = new byte[ms.Length];
        // A single Read is enough because a MemoryStream returns all the requested bytes that it
        // holds.
        ms.Read(data, 0, (int)ms.Length);
        // Convert the byte array to a string
        return Encoding.Default.GetString(data);
    }
    //
    // ----- save xml--------------------------------
    //
    public void SaveXML(string Filename, bool OverwritePrompt, bool SaveBackup, Avalonia.Controls.Window? owner)
    {
        // Stores the new path, then saves through the shared method below.
        this.Filename = Filename;
        this.SaveXML(OverwritePrompt, SaveBackup, owner);
    }
    public void SaveXML(Uri URI, bool OverwritePrompt, bool SaveBackup, Avalonia.Controls.Window? owner)
    {
        // Only the local path of the URI is kept as Filename.
        this.Filename = URI.LocalPath;
        this.SaveXML(OverwritePrompt, SaveBackup, owner);
    }
    /// <summary>
    /// Handles an existing file first. With a prompt, any answer but Yes cancels the save; Yes with
    /// SaveBackup renames the file to its name plus "BAK", so "run.xml" becomes "run.xmlBAK".
    /// Without a prompt, the file is deleted.
    /// </summary>
    public void SaveXML(bool OverwritePrompt, bool SaveBackup, Avalonia.Controls.Window? owner)
    {
        try
        {
            if (File.Exists(Filename))
            {
                if (OverwritePrompt)
                {
                    OverwritePromptYesNo dlg = new (Path.GetFileName(Filename));
                    if (dlg.ShowDialog(owner) != null && dlg.Results == OverwritePromptYesNo.Overwrite.Yes)
                    {
                        if (File.Exists(Filename))
                        {
                            if (SaveBackup)
                            {
                                string backupFile = Filename + "BAK";
                                if (File.Exists(backupFile))
                                {
                                    // An older backup is removed first, because File.Move fails if
                                    // the target file exists.
                                    File.Delete(backupFile);
                                }
                                File.Move(Filename, backupFile);
                            }
                        }
                    }
                    else
                    {
                        return;
                    }
                }
                else
                {
                    File.Delete(Filename);
                }
            }
        }
        catch
        { /* ignore error */ }
        try
        {
            //
            // create settings for writer
            XmlWriterSettings settings = new XmlWriterSettings()
            {
                Encoding = Encoding.Default,
                Indent = true
            };
            // XmlWriter.Create with a path creates the file or overwrites it, so Yes without a
            // backup also replaces the old file.
            using (XmlWriter xmlWriter = XmlWriter.Create(Filename, settings))
            {
                xmlWriter.WriteStartDocument();
                this.WriteXml(xmlWriter, new ResultsPubOptions(true, true, false));
                xmlWriter.WriteEndDocument();
                xmlWriter.Close();
            }
        }
        catch (Exception e)
        {
            // Write errors are shown to the user, not thrown.
            ErrorMessages.ErrorMessage(e, "Error - Workbench Diagnostic Save Error");
        }
    }
    //
    // ------- matching test results -----------
    //
    public Test? FindMatchingTestByResult(ProjectData design, string Test_ID)
    {
        // TestID matching needs an integer key. "42" finds test 42, while "T42" fails to parse and
        // yields null.
        if (this.MatchType == MatchType.TestID)
        {
            if (int.TryParse(Test_ID, out int ID))
            {
                return design.Tests.FindTestByID(ID);
            }
            return null;
        }
        else if (this.MatchType == MatchType.TestName)
        {
            return design.Tests.FindTestByName(Test_ID);
        }
        // Any other match type looks the key up as the value of the attribute named MatchName.
        return design.Tests.FindTestByAttributeValue(this.MatchName, Test_ID);
    }
    /// <summary>
    /// Works in the opposite direction from FindMatchingTestByResult: it builds the key the test
    /// would have under the current MatchType, then searches the results for that key.
    /// </summary>
    public TestResult? FindMatchingResultByTest(Test? test)
    {
        if (test == null)
        {
            return null;
        }
        switch (this.MatchType)
        {
            case MatchType.TestName:
                return this.FindTestResultByResultID(test.Name);
            case MatchType.TestAttribute:
                Attr? attr = test.Attributes.FindAttibuteByName(MatchName);
                if (attr != null)
                {
                    string? id = attr.Value?.ToString();
                    if (!string.IsNullOrEmpty(id))
                    {
                        return this.FindTestResultByResultID(id);
                    }
                }
                // A missing attribute, or an empty value, gives null.
                break;
            case MatchType.TestID:
                return this.FindTestResultByResultID(test.ID.ToString());
        }
        return null;
    }
    /// <summary>
    /// A linear search with exact, case-sensitive string equality, so it works whatever order the
    /// list is in. Null, empty or whitespace keys return null.
    /// </summary>
    public TestResult? FindTestResultByResultID(string result_ID)
    {
        if (string.IsNullOrWhiteSpace(result_ID))
        {
            return null;
        }
        int nResults = Results.Count;
        for (int j = 0; j < nResults; j++)
        {
            if (Results[j].Test_ID.Equals(result_ID))
            {
                return Results[j];
            }
        }
        return null;
    }
    /// <summary>
    /// Scans from the end and stops at the first Fail found; an empty list gives false.
    /// </summary>
    public bool HasFailure
    {
        get
        {
            int i = this.Results.Count;
            while (--i >= 0)
            {
                if (Results[i].Result == Result.Fail)
                {
                    return true;
                }
            }
            return false;
        }
    }
    //
    // ---- iteratable -----------------------
    //
    public IEnumerator<TestResult> GetEnumerator()
    {
        // Enumerates the underlying list, so adding or removing results during a foreach makes
        // List throw.
        return Results.GetEnumerator();
    }
    IEnumerator IEnumerable.GetEnumerator()
    {
        return Results.GetEnumerator();
    }
    //
    // ----- Modify List Results ----------------------------
    //
    public void SortByMatchType(ProjectData? design)
    {
        // Without a design, unlinked results can't be matched, and nothing is done.
        if (design == null)
        {
            return;
        }
        // this function is only called when they change something
        // in the setup file
        foreach(TestResult result in Results)
        {
            if (result.Test == null)
            {
                // Links only results that have no test yet, by their match key.
                result.Test = FindMatchingTestByResult(design, result.Test_ID);
            }
        }
        // Orders by Test.ID, the order the binary-search methods expect. A result with no Test on
        // the left compares as equal.
        Results.Sort(delegate (TestResult tr1, TestResult tr2)
        {
            int? t1 = tr1.Test?.ID;
            if (t1 == null)
                return 0;
            return ((int)t1).CompareTo(tr2.Test?.ID);
        });
    }
    /// <summary>
    /// Same ordering as SortByMatchType, without first linking unlinked results.
    /// </summary>
    public void SortByTestID()
    {
        Results.Sort(delegate (TestResult tr1, TestResult tr2)
        {
            int? t1 = tr1.Test?.ID;
            if (t1 == null)
                return 0;
            return ((int)t1).CompareTo(tr2.Test?.ID);
        });
    }
    /// <summary>
    /// Lower-bound binary search by Test.ID. For IDs [3, 7, 9] and a search for 7, the probes are
    /// index 1 (7, so ub=1), then index 0 (3&lt;7, so lb=1); at lb=1 the ID matches and that result
    /// is returned. A search for 8 ends at lb=2, whose ID 9 doesn't match, so it returns null.
    /// </summary>
    public TestResult? FindTestResultByTestID(int testID)
    {
        int lb = 0;
        int nResults = this.Results.Count;
        int ub = nResults;
        int index;
        Test? test;
        while (lb < ub)
        {
            index = lb + (ub - lb) / 2;
            test = this[index].Test;
            if (test == null)
            {
                // A probed result with no Test ends the search with null, even if the wanted ID is
                // present elsewhere.
                return null;
            }
            else if (test.ID < testID)
            {
                lb = index + 1;
            }
            else
            {
                ub = index;
            }
        }
        if (lb < nResults)
        {
            if (this[lb].Test?.ID == testID)
            {
                return this[lb];
            }
        }
        return null;
    }
    public TestResult? FindTestResultByDiagnosticStep(AbstractStep? step)
    {
        if (step == null)
        {
            return null;
        }
        // Steps are resolved through their execution, so a step with a null Execution returns
        // null.
        return FindTestResultByDiagnosticStepExecution(step.Execution);
    }
    public TestResult? FindTestResultByDiagnosticStepExecution(StepExecution? execution)
    {
        if (execution == null)
        {
            return null;
        }
        TestResult? result;
        switch (execution.ExecutionType)
        {
            case ExecutionType.Test:
                result = FindTestResultByTestID(execution.ID);
                break;
            case ExecutionType.DiagnosticProcedure:
                // A procedure execution is looked up by the ID of the test it runs, not by its own
                // ID.
                result = FindTestResultByTestID(((DiagnosticProcedureExecution)execution).TestID);
                break;
            default:
                // Other execution types have no test result.
                result = default;
                break;
        }
        return result;
    }
    public void AddTestResult(TestResult result)
    {
        // The event fires only when the result was actually inserted.
        if (Add(result))
        {
            OnTestResultChanged(EventArgs.Empty);
        }
    }
    /// <summary>
    /// Inserts at the lower-bound position, which keeps the list ordered by Test.ID. It returns
    /// false without inserting for a result with no Test, for an ID already present (the existing
    /// entry is kept), or when a probed entry has no Test.
    /// </summary>
    private bool Add(TestResult result)
    {
        Test? test = result.Test;
        if (test == null)
        {
            return false;
        }
        int testID = test.ID;
        int lb = 0;
        int index;
        int nResults = this.Results.Count;
        int ub = nResults;
        Test? indexTest;
        while (lb < ub)
        {
            index = lb + (ub - lb) / 2;
            indexTest = this[index].Test;
            if (indexTest == null)
            {
                return false;
            }
            else if (indexTest.ID < testID)
            {
                lb = index + 1;
            }
            else
            {
                ub = index;
            }
        }
        if (lb < nResults)
        {
            if (this[lb].Test?.ID == testID)
            {
                // never replace
                return false;
            }
        }
        // Subscribing here forwards later property changes of this result as TestResultChanged.
        result.PropertyChanged += Result_PropertyChanged;
        this.Results.Insert(lb, result);
        return true;
    }
    /// <summary>
    /// Inserts each result through Add and raises at most one event for the whole batch, and only
    /// when something was inserted.
    /// </summary>
    public void AddRange(List<TestResult> results)
    {
        if (results == null)
        {
            return;
        }
        bool changed = false;
        foreach (TestResult result in results)
        {
            changed |= Add(result);
        }
        if (changed)
        {
            OnTestResultChanged(EventArgs.Empty);
        }
    }
    /// <summary>
    /// Removes by the result's Test.ID, so the entry removed may be a different object holding the
    /// same test. A result with no Test is ignored.
    /// </summary>
    public void Remove(TestResult result)
    {
        Test? test = result.Test;
        if (test == null)
        {
            return;
        }
        RemoveTestResult(test.ID);
    }
    /// <summary>
    /// Same lower-bound search as FindTestResultByTestID. The removed result is disposed, and the
    /// event fires only when something was removed.
    /// </summary>
    public void RemoveTestResult(int testID)
    {
        int lb = 0;
        int nResults = this.Results.Count;
        int ub = nResults;
        while (lb < ub)
        {
            int index = lb + (ub - lb) / 2;
            Test? test = this[index].Test;
            if (test == null)
            {
                return;
            }
            else if (test.ID < testID)
            {
                lb = index + 1;
            }
            else
            {
                ub = index;
            }
        }
        if (lb < nResults)
        {
            if (this[lb].Test?.ID == testID)
            {
                TestResult result = Results[lb];
                this.Results.RemoveAt(lb);
                result.Dispose();
                OnTestResultChanged(EventArgs.Empty);
            }
        }
    }
    public void RemoveTestResultByStep(AbstractStep? step)
    {
        if (step == null || step.Execution == null)
        {
            return;
        }
        // Uses the test ID of the step's execution, as FindTestResultByDiagnosticStepExecution
        // does for procedures.
        RemoveTestResult(step.Execution.TestID);
    }
    /// <summary>
    /// Searches for and removes each ID in turn, disposing removed results, and raises a single
    /// event at the end when any were removed.
    /// </summary>
    public void RemoveAllTestResult(List<int> testIDs)
    {
        bool changed = false;
        foreach (int testID in testIDs)
        {
            int lb = 0;
            int index;
            int nResults = this.Results.Count;
            int ub = nResults;
            Test? test;
            while (lb < ub)
            {
                index = lb + (ub - lb) / 2;
                test = this[index].Test;
                if (test == null)
                {
                    return;
                }
                else if (test.ID < testID)
                {
                    lb = index + 1;
                }
                else
                {
                    ub = index;
                }
            }
            if (lb < nResults)
            {
                if (this[lb].Test?.ID == testID)
                {
                    TestResult result = Results[lb];
                    this.Results.RemoveAt(lb);
                    result.Dispose();
                    changed = true;
                }
            }
        }
        if (changed)
        {
            OnTestResultChanged(EventArgs.Empty);
        }
    }
    /// <summary>
    /// An out-of-range index is ignored. A valid one removes and disposes the result and raises
    /// TestResultChanged.
    /// </summary>
    public void RemoveAt(int index)
    {
        if (index < 0 || index >= this.Results.Count)
        {
            return;
        }
        TestResult result = this[index];
        this.Results.RemoveAt(index);
        result.Dispose();
        OnTestResultChanged(EventArgs.Empty);
    }
    //
    // ----- set results: using DAQ interface -------------
    //
    public TestResult? SetTestResult(Test? test, Result result, ResultBy resultBy,
        DateTime startDateTime, DateTime endDateTime, string resultValue,
        string outcomeID, OutcomeType outcomeType)
    {
        // Updates the existing result for this test in place, or inserts a new one in ID order.
        // The return value is the new result, or null both when an existing one was updated and
        // when nothing could be done.
        if (test == null)
        {
            return null;
        }
        TestResult? newTestResult = null;
        int testID = test.ID;
        //
        int lb = 0;
        int nResults = this.Results.Count;
        int ub = nResults;
        int index;
        Test? indexTest;
        while (lb < ub)
        {
            index = lb + (ub - lb) / 2;
            indexTest = this[index].Test;
            if (indexTest == null)
            {
                // A probed entry with no Test stops the call with no change and no event.
                return null;
            }
            else if (indexTest.ID < testID)
            {
                lb = index + 1;
            }
            else
            {
                ub = index;
            }
        }
        if (lb < nResults)
        {
            if (this[lb].Test?.ID == testID)
            {
                TestResult r = this[lb];
                // The false passed to each setter is the same for every field, and the single
                // TestResultChanged below covers the whole update.
                r.SetResult(result, outcomeType, false);
                r.SetResultBy(resultBy, false);
                r.SetOutcomeID(outcomeID, false);
                r.SetStartDateTime(startDateTime, false);
                r.SetEndDateTime(endDateTime, false);
                r.ResultValue = resultValue;
                OnTestResultChanged(EventArgs.Empty);
                return newTestResult;
            }
        }
        // New results are inserted at the lower-bound index, which keeps the Test.ID order, and
        // are subscribed like those added through Add.
        TestResult testResult = new TestResult(test, resultBy, result,
            startDateTime, endDateTime, resultValue, outcomeID, outcomeType);
        testResult.PropertyChanged += Result_PropertyChanged;
        this.Results.Insert(lb, testResult);
        newTestResult = testResult;
        OnTestResultChanged(EventArgs.Empty);
        return newTestResult;
    }
    //
    // ----- set results: using TMA interface -------------
    //
    public TestResult? SetTestResult(Test? test, string matchID, Result result,
        ResultBy resultBy, string? resultValue, DateTime timeStamp, TestLimitType limitType,
        string? testParameter1, string? testParameter2, string outcomeID, OutcomeType outcomeType)
    {
        // Follows the same search, update and insert rules as the DAQ overload, with the
        // differences marked below.
        TestResult? newTestResult = null;
        int testID = test.ID;
        //
        int lb = 0;
        int nResults = this.Results.Count;
        int ub = nResults;
        int index;
        Test? indexTest;
        while (lb < ub)
        {
            index = lb + (ub - lb) / 2;
            indexTest = this[index].Test;
            if (indexTest == null)
            {
                return null;
            }
            else if (indexTest.ID< testID)
            {
                lb = index + 1;
            }
            else
            {
                ub = index;
            }
        }
        if (lb < nResults)
        {
            if (this[lb].Test?.ID == testID)
            {
                TestResult r = this[lb];
                r.SetResult(result, outcomeType, false);
                r.SetResultBy(resultBy, false);
                r.SetOutcomeID(outcomeID, false);
                // A single time stamp sets both start and end.
                r.SetStartDateTime(timeStamp, false);
                r.SetEndDateTime(timeStamp, false);
                // Null strings are stored as empty text.
                r.ResultValue = resultValue ?? string.Empty;
                r.TestParameter1 = testParameter1 ?? string.Empty;
                r.TestParameter2 = testParameter2 ?? string.Empty;
                OnTestResultChanged(EventArgs.Empty);
                return newTestResult;
            }
        }
        // The new result also records matchID, the limit type and the two test parameters.
        TestResult testResult = new TestResult(test, matchID, resultBy, result,
            resultValue, timeStamp, limitType, testParameter1, testParameter2, outcomeID);
        testResult.PropertyChanged += Result_PropertyChanged;
        this.Results.Insert(lb, testResult);
        newTestResult = testResult;
        OnTestResultChanged(EventArgs.Empty);
        return newTestResult;
    }
    //
    // ----- set results: using procedure -------------
    //
    public TestResult? SetTestResult(DiagnosticProcedure procedure, Result result, ResultBy resultBy,
        DateTime startDateTime, DateTime endDateTime, string resultValue,
        string outcomeID, OutcomeType outcomeType)
    {
        // The procedure is recorded against the test it runs.
        return SetTestResult(procedure.Test, result, resultBy, startDateTime, endDateTime, resultValue,
                outcomeID, outcomeType);
    }
    private void Result_PropertyChanged(object? sender, EVRALIX.Events.PropertyChangedArgs e)
    {
        // The result's own PropertyChanged args are passed on as the event args.
        OnTestResultChanged(e);
    }
    //
    // -------- clone ----------
    //
    public TestResults Clone()
    {
        // Copies the header fields only; Reference, Design, Headers and ReferenceID are left at
        // their defaults. IsApplied goes through its setter, but the new object has no subscribers
        // yet.
        TestResults clone = new TestResults()
        {
            PostedOn = PostedOn,
            MatchType = MatchType,
            MatchName = MatchName,
            Source = Source,
            Results = [],
            Filename = Filename,
            IsApplied = IsApplied,
            ResultBy = ResultBy
        };
        foreach (TestResult result in Results)
        {
            // Each result is cloned and inserted through Add, so clones without a Test are dropped
            // and the rest are subscribed to the new container.
            clone.AddTestResult(result.Clone());
        }
        if (UUT != null)
        {
            // The UUT is cloned rather than shared.
            clone.UUT = UUT.Clone();
        }
        return clone;
    }
    //
    // ------ is this the correct kind of test results -------
    //
    public TestResultsType ResultsType => TestResultsType.EVRALIX;
    /// <summary>
    /// Returns a clone. When the reference's match type or attribute name differs from this
    /// object's, the clone takes the reference's settings and Reference; otherwise its Reference
    /// stays null, as Clone leaves it.
    /// </summary>
    public TestResults ToDesignResults(ProjectData design, TestResultsReference reference)
    {
        TestResults the_clone = Clone();
        // set match type
        if (!this.MatchType.Equals(reference.IDMatchType.ToMatchType())
            || !this.MatchName.Equals(reference.AttributeName))
        {
            the_clone.Reference = reference;
            the_clone.MatchType = reference.IDMatchType.ToMatchType();
            the_clone.MatchName = reference.AttributeName;
            foreach (TestResult result in the_clone)
            {
                if (result.Test == null)
                {
                    TestMatches? matches = reference.FindLimitTestsByMatchType(result.Test_ID.GetHashCode());
                    if (matches != null && matches.Count == 1)
                    {
                        result.Test = matches[0];
                    }
                    else if (matches != null && matches.Count > 1)
                    {
                        // get result for test first in list
                        result.Test = matches[0];
                    }
                }
            }
        }
        return the_clone;
    }
    public void Clear()
    {
        int index = this.Results.Count;
        // Removes from the end, disposing each result. TestResultChanged fires once, even when the
        // list was already empty.
        while (--index >= 0)
        {
            TestResult result = this.Results[index];
            this.Results.RemoveAt(index);
            result.Dispose();
        }
        OnTestResultChanged(EventArgs.Empty);
    }
    public bool Contains(Test test)
    {
        // Uses the binary search, so it depends on the list being ordered by Test.ID.
        return FindTestResultByTestID(test.ID) != null;
    }
    public bool Contains(int testID)
    {
        // Same binary search as Contains(Test), keyed directly by ID.
        return FindTestResultByTestID(testID) != null;
    }
    public bool IsEmpty => this.Results.Count == 0;
}
