/*
 * Models one DASH subfunction: a named, prefixed collection of shapes built from a diagnostic
 * step, a test or a diagnostic procedure, then written out as a DASH node list or to the binary
 * project format. The static builders and constructors take a fresh prefix from the converter,
 * fill Shapes, and link to other subfunctions through SubfunctionNode shapes whose path nodes
 * point at other shapes by their Guid names. The step builder recurses along pass and fail steps
 * and registers each result in the converter's LocalSubfunctions. After an XML load,
 * ReaderPostProcessing rebinds Step and Test from the stored IDs, so those IDs must be read first.
 * OriginalFunctionName and each shape's original values are the baseline that the change flags
 * compare against, and SetOriginalValues resets that baseline.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using EVRALIX.Project;
using EVRALIX.Project.Diagnostics;
using EVRALIX.Project.Maintenance;
using EVRALIX.Project.Tests;
using EVRALIX.Project.Tests.Implement;
using EVRALIX.Project.Tests.Implement.Details;
using EVRALIX.Project.Types;
using EVRALIX.Serialization;
using EVRALIX.Xml;

namespace EVRALIX.DataConverters.DASH.eXpressML;

/// <summary>
/// Import serves IXmlReader, ReaderPostProcessing serves IXmlReaderPostProcessing, and Read/Write
/// serve IDSISerializer; all of them fill or emit the same Shapes collection.
/// </summary>
public class DASH_Subfunction : IXmlReader, IXmlReaderPostProcessing, IDSISerializer
{

    #region Properties

    /// <summary>
    /// Kept beside Step so the binary format can store it and so ReaderPostProcessing can find Step
    /// again after loading. It is 0 when the subfunction was built without a step.
    /// </summary>
    public int StepID { get; set; }

    /// <summary>
    /// Gets the Diagnostic Step
    /// </summary>
    public AbstractStep? Step { get; set; } = null;

    /// <summary>
    /// Gets the Test ID
    /// </summary>
    public int TestID { get; private set; }

    /// <summary>
    /// Gets the Test
    /// </summary>
    public Test? Test { get; set; } = null;

    /// <summary>
    /// Gets or Sets the subfunction ID value
    /// </summary>
    public TestSubfunctionNaming SubfunctionID { get; set; }

    /// <summary>
    /// Gets the converter that created this subfuction
    /// </summary>
    public DASHConverter2? Converter { get; private set; } = null;

    /// <summary>
    /// Gets whether the function name has been changed (from the name initially assigned to it)
    /// </summary>
    public bool HasNameChange { get => FunctionName != OriginalFunctionName; }

    /// <summary>
    /// Gets whether the shapes of this subfunction have been changed (post conversion)
    /// </summary>
    public bool HasShapeChanged
    {
        // Stops at the first shape that reports a change; an empty collection gives false.
        get
        {
            foreach (DASH_Shape shape in Shapes)
            {
                if (shape.HasChanged) { return true; }
            }
            return false;
        }
    }

    /// <summary>
    /// Gets whether the shapes of this subfunction have shapes that can be 
    /// altered in the designer (e.g. add suspects shape)
    /// </summary>
    public bool HasLimitedChange
    {
        // Same short-circuit scan as HasShapeChanged, but on each shape's HasLimitedChange flag;
        // with no shapes the result is false.
        get
        {
            foreach (DASH_Shape shape in Shapes)
            {
                if (shape.HasLimitedChange) { return true; }
            }
            return false;
        }
    }

    /// <summary>
    /// Get/Set the Parent Subfunction (the calling subfunction)
    /// </summary>
    public DASH_Subfunction? Parent { get; set; } = null;

    #endregion Properties

    #region Public Fields

    /// <summary>
    /// Baseline for HasNameChange. The builders set it together with FunctionName, so a fresh
    /// subfunction starts unchanged. Read, Import and Clone leave it empty, so a loaded or cloned
    /// subfunction with a non-empty name reports a change until SetOriginalValues runs.
    /// </summary>
    private string OriginalFunctionName = string.Empty;

    /// <summary>
    /// Gets the name to be used for the subfunction
    /// </summary>
    public string FunctionName { get; set; } = string.Empty;

    /// <summary>
    /// Gets the Collection of DASH_Shapes that will comprise the Diagnostic Subfunction
    /// </summary>
    public DASH_ShapeCollection Shapes { get; private set; } = new DASH_ShapeCollection();

    /// <summary>
    /// Get/Set the Task Node Prefix (needed for connecting to the start node of this subfunction)
    /// </summary>
    public string Prefix { get; set; } = string.Empty;

    private string _displayName = string.Empty;

    /// <summary>
    /// Gets the DisplayName
    /// </summary>
    public string DisplayName { get; set; } = string.Empty;

    /// <summary>
    /// Gets the fault code associated with this subfunction
    /// </summary>
    public string FaultCode { get; set; } = string.Empty;

    public List<PathNode> ReturnNodes { get; private set; } = new List<PathNode>();

    /// <summary>
    /// Gets the child subfuntions that are to be inlined into this subfunction
    /// </summary>
    public List<DASH_Subfunction> Children { get; private set; } = new List<DASH_Subfunction>();

    #endregion Public Fields

    #region Constructors

    /// <summary>
    /// Used by Clone and the static builders, which fill the properties afterwards. It does not set
    /// Shapes.ParentSubfunction; Read sets it before adding shapes.
    /// </summary>
    public DASH_Subfunction() { }

    #endregion Constructors

    #region Public Methods

    /// <summary>
    /// Recursive function that handles the creation of subfunctions for a
    /// list of diagnostic steps (and all the steps they link to) that are also
    /// used by another test or procedure, or are not the first step of a test or procedure.
    /// </summary>
    /// <param name="step"></param>
    /// <returns></returns>
    public static DASH_Subfunction GetIndependentStepSubfunction(AbstractStep step, DASHConverter2 converter)
    {
        // Callers that recurse with a pass or fail step check for this null result before linking
        // a SubfunctionNode to it.
        if (step == null)
        {
            return null;
        }

        DASH_Subfunction retVal = new DASH_Subfunction();
        // Every subfunction takes the converter's next prefix, so node names from different
        // subfunctions do not collide.
        retVal.Prefix = converter.GetNextPrefix();
        retVal.Step = step;
        retVal.StepID = step.ID;
        // Both names get the underscored form, so HasNameChange starts false. For example, "Check
        // Pump" becomes "Check_Pump".
        retVal.OriginalFunctionName = retVal.FunctionName = step.Name.Replace(' ', '_');
        // Registered before the recursive calls below, so a caller always appears in
        // LocalSubfunctions ahead of the pass and fail subfunctions it leads to.
        converter.LocalSubfunctions.Add(retVal);
        PathNode nextNodeInSequence;
        // Replaces the default collection. The out parameter returns the open path that the next
        // shapes attach to; it is passed on by ref to the ambiguity update.
        retVal.Shapes = new DASH_ShapeCollection(retVal.Prefix, 0, retVal, out nextNodeInSequence);
        // One Guid is shared by every branch's Next path and by the closing ReturnNode, so all
        // branches converge on that single Return.
        Guid endNodeName = Guid.NewGuid();
        string faultCode = string.Empty;

        // The test comes either straight from a TestExecution or from the procedure of a
        // DiagnosticProcedureExecution. If neither yields a test, only the ambiguity shapes and
        // the Return are emitted.
        Test test = null;
        TestExecution testExecution = step.Execution as TestExecution;
        if (testExecution != null)
        {
            test = testExecution.Test;
        }
        else
        {
            DiagnosticProcedureExecution proc = step.Execution as DiagnosticProcedureExecution;
            if (proc != null)
            {
                test = proc.Procedure?.Test;
            }
        }

        ReturnNode returnNode;

        // Add Shapes to the collection (for Detection tests, convert into a single SubFunction node and call Return)
        converter.DASH_Suspects.AddUpdateAmbiguityNodes(retVal.Shapes, step, faultCode, ref nextNodeInSequence);

        if (test != null)
        {
            // The test's own shapes go into a separate subfunction that this node calls. NodeID is
            // the next position: with 3 shapes already present, the node gets 4.
            SubfunctionNode sub_fx_node = new SubfunctionNode(
                GetIndependentTestSubfunction(test, converter).FunctionName, retVal.Shapes.Count + 1);
            PathNode pass = sub_fx_node.AddPathNode(PathType.Pass);
            PathNode fail = sub_fx_node.AddPathNode(PathType.Fail);
            retVal.Shapes.Add(sub_fx_node);

            // Detection tests do not follow their pass step here; only non-detection tests chain a
            // subfunction onto the Pass path.
            if (!test.IsDetectionTest)
            {
                AbstractStep nextStepOnPass = step.NextPassStep;
                if (nextStepOnPass != null)
                {
                    // The recursion builds the whole chain reached from the pass step before this
                    // subfunction gets its next shape, so the NodeID below reflects only this
                    // subfunction's own shapes.
                    DASH_Subfunction sub_for_pass = GetIndependentStepSubfunction(nextStepOnPass, converter);
                    if (sub_for_pass != null)
                    {
                        SubfunctionNode passSubfunctionNode = new SubfunctionNode(
                            sub_for_pass.FunctionName, retVal.Shapes.Count + 1);
                        // Pass goes to the call node, and the call's Next path goes to the shared
                        // Return.
                        pass.NextNodeID = passSubfunctionNode.Name;
                        PathNode nextOnSubPath = passSubfunctionNode.AddPathNode(PathType.Next);
                        nextOnSubPath.NextNodeID = endNodeName;
                        retVal.Shapes.Add(passSubfunctionNode);
                    }
                }
            }

            // Records the fail steps already built by either branch below, so the final loop does
            // not build them a second time.
            List<AbstractStep> convertedFailSteps = new List<AbstractStep>();
            // A single-outcome test links only the first fail step to its Fail path. Any further
            // fail steps are built by the loop below but not linked from here.
            if (!test.IsMultiOutcomeTest)
            {
                if (step.NextFailSteps.Count > 0)
                {
                    AbstractStep fail_step = step.NextFailSteps.First();
                    if (fail_step != null)
                    {
                        DASH_Subfunction sub_for_fail = GetIndependentStepSubfunction(fail_step, converter);
                        convertedFailSteps.Add(fail_step);
                        if (sub_for_fail != null)
                        {
                            SubfunctionNode failSubfunctionNode = new SubfunctionNode(
                                sub_for_fail.FunctionName, retVal.Shapes.Count + 1);
                            fail.NextNodeID = failSubfunctionNode.Name;
                            PathNode nextOnSubPath = failSubfunctionNode.AddPathNode(PathType.Next);
                            nextOnSubPath.NextNodeID = endNodeName;
                            retVal.Shapes.Add(failSubfunctionNode);
                        }
                    }
                }
            }
            else
            {
                // A multi-outcome test sends its Fail path to a switch node. The switch gets its
                // own Guid name and the next NodeID.
                DecisionSwitchNode outcome_switch = new DecisionSwitchNode
                {
                    NodeID = retVal.Shapes.Count + 1,
                    Name = Guid.NewGuid(),
                };
                // For multi-outcome tests the fail path goes to the switch, and each outcome's
                // decision path leads on to that outcome's subfunction.
                fail.NextNodeID = outcome_switch.Name;
                retVal.Shapes.Add(outcome_switch);

                // Without a procedure there are no outcomes, and the switch is left with no
                // decision paths.
                if (test.Procedure != null)
                {
                    foreach (TestOutcome outcome in test.Procedure.Outcomes)
                    {
                        // Pass outcomes are skipped because the Pass path was handled above.
                        if (!outcome.IsPass)
                        {
                            // Each path compares the TestOutcome variable for equality with the
                            // outcome name, e.g. an outcome "Low" gives TestOutcome EQ "Low".
                            DecisionPath decision_path = new DecisionPath(
                                "TestOutcome", string.Empty,
                                DecisionOperator.EQ, outcome.Name);

                            // The fail step chosen is the one whose PriorStepOutcomeID equals the
                            // outcome name. An outcome with no matching step gets no decision path
                            // at all.
                            AbstractStep next_step = step.NextFailSteps.Find(
                                s => s.PriorStepOutcomeID == outcome.Name);

                            if (next_step == null) { continue; }

                            outcome_switch.AddDecisionPath(decision_path);

                            // The step is recorded as converted even if building it returned null,
                            // so the loop below skips it either way.
                            DASH_Subfunction sub_for_fail = GetIndependentStepSubfunction(next_step, converter);
                            convertedFailSteps.Add(next_step);
                            if (sub_for_fail != null)
                            {
                                SubfunctionNode sub_node = new SubfunctionNode(
                                       sub_for_fail.FunctionName, retVal.Shapes.Count + 1);
                                decision_path.NextNodeID = sub_node.Name;
                                PathNode nextOnSubPath = sub_node.AddPathNode(PathType.Next);
                                nextOnSubPath.NextNodeID = endNodeName;
                                retVal.Shapes.Add(sub_node);
                            }
                            else
                            {
                                outcome_switch.AddDecisionPath(decision_path);
                            }
                        }
                    }
                }
            }

            // Fail steps that were not already built above are turned into subfunctions here.
            foreach (AbstractStep fail_next_step in step.NextFailSteps)
            {
                // The results below are discarded. The subfunctions still exist afterwards because
                // each one registers itself in LocalSubfunctions when it is built.
                if (convertedFailSteps.Contains(fail_next_step)) { continue; }
                GetIndependentStepSubfunction(fail_next_step, converter);
            }
        }

        // Closes the subfunction. Its Name is endNodeName, so every Next path set above resolves
        // to it. With 5 shapes present, it gets NodeID 6.
        returnNode = new ReturnNode(ReturnValue.NONE)
        {
            Name = endNodeName,
            NodeID = retVal.Shapes.Count + 1,
        };
        retVal.Shapes.Add(returnNode);
        return retVal;
    }

    /// <summary>
    /// Creates the subfunction nodes and associated transition nodes for a test that is independent
    /// of a diagnostic step or procedure
    /// </summary>
    /// <param name="test"></param>
    /// <param name="converter"></param>
    /// <returns></returns>
    public static DASH_Subfunction GetIndependentTestSubfunction(Test test, DASHConverter2 converter)
    {
        // Only the test is bound; StepID stays 0. The result is not added to LocalSubfunctions
        // here, and every call makes a new instance with a new prefix, even for the same test.
        DASH_Subfunction retVal = new DASH_Subfunction
        {
            Prefix = converter.GetNextPrefix(),
            Test = test,
            TestID = test.ID,
        };
        PathNode nextNodeInSequence;
        retVal.Shapes = new DASH_ShapeCollection(retVal.Prefix, 0, retVal, out nextNodeInSequence);

        // Naming order: with the Sequence source and a non-blank sequence setting, the converter
        // supplies the next sequence name. With the TestAttribute source and a non-blank attribute
        // name, the attribute's text is used, falling back to the test name when the attribute is
        // missing or blank. Every other case uses the test name.
        string startNodeName = string.Empty;
        if (converter.TestSubfunctions.ID_Source == TestSubfunctionNaming.Sequence &&
            !string.IsNullOrWhiteSpace(converter.TestSubfunctions.ID_Sequence))
        {
            startNodeName = converter.GetNextTestSequenceFunctionName();
        }
        else if (converter.TestSubfunctions.ID_Source == TestSubfunctionNaming.TestAttribute &&
                 !string.IsNullOrWhiteSpace(converter.TestSubfunctions.ID_Attribute))
        {
            Attr value = test.Attributes.FindAttibuteByName(converter.TestSubfunctions.ID_Attribute);
            if (value == null)
            {
                startNodeName = test.Name;
            }
            else
            {
                string stringValue = value.ToString();
                if (string.IsNullOrWhiteSpace(stringValue))
                {
                    startNodeName = test.Name;
                }
                else
                {
                    startNodeName = stringValue;
                }
            }
        }
        else
        {
            startNodeName = test.Name;
        }

        // Only FunctionName is set here, not OriginalFunctionName or the display name.
        retVal.FunctionName = startNodeName.Replace(' ', '_');
        // A missing design or procedure falls back to empty collections, so AddShapesToCollection
        // always receives both action collections.
        TestActionCollection testActions = converter.Design?.TestActions ?? new TestActionCollection();
        TriggeredActionCollection triggeredActions = test?.Procedure?.Implementation.TriggeredActions
            ?? new TriggeredActionCollection();
        retVal.Shapes.AddShapesToCollection(test, triggeredActions, testActions, ref nextNodeInSequence);

        return retVal;
    }

    public DASH_Subfunction(AbstractStep step, DASHConverter2 converter, string startPrefix,
        string faultCode, out PathNode nextNodePath, int backgroundDelay = 0)
    {
        // Stays null when step is null, because no shape collection is built in that case.
        nextNodePath = null;
        // Set on the default collection. That collection is kept only when step is null; otherwise
        // it is replaced at the shape-building step with one constructed with this instance as
        // parent.
        Shapes.ParentSubfunction = this;
        Converter = converter;
        Step = step;
        StepID = step != null ? step.ID : 0;
        FaultCode = faultCode;
        Prefix = startPrefix;

        if (step != null)
        {
            // determine the test executed by the step
            TestExecution exec = step.Execution as TestExecution;
            if (exec != null)
            {
                Test = exec.Test;
            }
            else
            {
                DiagnosticProcedureExecution procExec = step.Execution as DiagnosticProcedureExecution;
                if (procExec != null)
                {
                    DiagnosticProcedure? proc = procExec.Procedure;
                    Test = proc?.Test;
                }
            }

            TriggeredActionCollection triggeredActions;
            TestActionCollection testActions;
            if (Test != null)
            {
                TestID = Test.ID;

                // determine the name to used by using the naming convention assigned to the subfunction
                // Name Generation
                string subfunctionName;
                // The rule here differs from GetIndependentTestSubfunction. The test name is used
                // only for the TestName source or a blank attribute name; any other source,
                // Sequence included, looks up the attribute. For example, the Sequence source with
                // a non-blank ID_Attribute takes the attribute's text.
                if (converter.TestSubfunctions.ID_Source == TestSubfunctionNaming.TestName ||
                    string.IsNullOrWhiteSpace(converter.TestSubfunctions.ID_Attribute))
                {
                    subfunctionName = Test.Name;
                }
                else
                {
                    Attr value = Test.Attributes.FindAttibuteByName(converter.TestSubfunctions.ID_Attribute);
                    if (value == null)
                    {
                        subfunctionName = Test.Name;
                    }
                    else
                    {
                        string stringValue = value.ToString();
                        if (string.IsNullOrWhiteSpace(stringValue))
                        {
                            subfunctionName = Test.Name;
                        }
                        else
                        {
                            subfunctionName = stringValue;
                        }
                    }
                }

                // The display name keeps its spaces, while the function name uses underscores.
                _displayName = subfunctionName;
                OriginalFunctionName = FunctionName = subfunctionName.Replace(' ', '_');

                // Both action collections fall back to empty ones, so AddShapesToCollection never
                // receives null.
                testActions = Converter.Design?.TestActions;
                if (testActions == null) { testActions = new TestActionCollection(); }

                triggeredActions = Test?.Procedure?.Implementation.TriggeredActions;
                if (triggeredActions == null) { triggeredActions = new TriggeredActionCollection(); }
            }
            else
            {
                // A step with no test takes its name from the step itself.
                _displayName = step.Name;
                OriginalFunctionName = FunctionName = _displayName.Replace(' ', '_');
                triggeredActions = new TriggeredActionCollection();
                testActions = new TestActionCollection();
            }

            // build the shapes collection
            Shapes = new DASH_ShapeCollection(startPrefix, backgroundDelay, this, out nextNodePath);
            Shapes.AddShapesToCollection(step, converter, triggeredActions, testActions, faultCode, ref nextNodePath);
        }

        // Runs in both branches, including on the empty default collection when step is null.
        Shapes.ResequenceNodeIDs();
    }

    /// <summary>
    /// Expanded version of the subfunction creation used to create subfunction shapes on an "inline" need basis
    /// </summary>
    /// <param name="procedure"></param>
    /// <param name="procedureStep"></param>
    /// <param name="converter"></param>
    /// <param name="nextNodePath"></param>
    /// <param name="backgroundDelay"></param>
    public DASH_Subfunction(DiagnosticProcedure procedure, AbstractStep procedureStep, DASHConverter2 converter,
        out PathNode nextNodePath, int backgroundDelay = 0)
    {
        // procedure must not be null because it is dereferenced just below; a null procedureStep
        // only leaves StepID at 0.
        Converter = converter;
        Step = procedureStep;
        StepID = procedureStep != null ? procedureStep.ID : 0;
        Test test = procedure.Test;
        if (test != null)
        {
            TestID = test.ID;
            Test = test;
        }
        else
        {
            // With no test, TestID holds the negated procedure ID. It keeps each procedure's
            // sequence apart in AddSequenceFunction, and ReaderPostProcessing finds no test for it.
            TestID = -procedure.ID;
            Test = null;
        }

        // The prefix always comes from the converter here, unlike the step constructor, which
        // takes it from its caller.
        Prefix = converter.GetNextPrefix();
        string subfunctionName;
        if (Test == null)
        {
            // The design's first procedure is named from the converter's LRU value. For example,
            // "Pump" gives "Pump Detection Sequence", and the function name becomes
            // "Pump_Detection_Sequence".
            if (Converter != null && Converter.Design != null && Converter.Design.FirstProcedure == procedure)
            {
                subfunctionName = Converter.LRU + " Detection Sequence";
            }
            else if (!string.IsNullOrWhiteSpace(procedure.Name))
            {
                subfunctionName = procedure.Name;
            }
            else
            {
                // Used when the procedure has no test, is not the first procedure, and has a blank
                // name.
                subfunctionName = "<Unknown>";
            }
        }
        else if (converter.TestSubfunctions.ID_Source == TestSubfunctionNaming.TestName ||
                 string.IsNullOrWhiteSpace(converter.TestSubfunctions.ID_Attribute))
        {
            subfunctionName = Test.Name;
        }
        else
        {
            Attr value = Test.Attributes.FindAttibuteByName(converter.TestSubfunctions.ID_Attribute);
            if (value == null)
            {
                subfunctionName = Test.Name;
            }
            else
            {
                string stringValue = value.ToString();
                if (string.IsNullOrWhiteSpace(stringValue))
                {
                    subfunctionName = Test.Name;
                }
                else
                {
                    subfunctionName = stringValue;
                }
            }
        }

        _displayName = subfunctionName;

        OriginalFunctionName = FunctionName = subfunctionName.Replace(' ', '_');

        // Only the starting shapes are created. The caller adds the rest through the returned open
        // path, as GetNewSequenceSubfunction does.
        Shapes = new DASH_ShapeCollection(Prefix, backgroundDelay, this, out nextNodePath);
    }

    public static DASH_Subfunction GetNewSequenceSubfunction(DASHConverter2 converter,
        AbstractStep procedureStep, DiagnosticProcedure procedure, DASH_Subfunction callingSequence)
    {
        PathNode lastPath = null;
        // lastPath starts as the open path after the start shapes. Each FindOrAdd call below
        // receives it by ref to extend the chain.
        DASH_Subfunction retVal = new DASH_Subfunction(procedure, procedureStep, converter, out lastPath)
        {
            Parent = callingSequence,
        };
        // The design may be null; the null-conditional lookup then leaves detTest null, and the
        // omitted branch adds nothing.
        ProjectData project = converter.Design;

        // assess the test for the procedure
        DASH_Subfunction subfx;

        // For an omitted detection approach, a synthetic step is created from the procedure's
        // detection test. The procedure's first step becomes its fail continuation, so the
        // procedure runs only after the detection test fails.
        if (procedure.DetectionApproach == DetectionApproach.Omitted)
        {
            Test detTest = project?.Tests.FindTestByID(procedure.DetectionTest_ID);
            string faultCode = string.Empty;
            if (detTest != null)
            {
                // add a dummy step
                DiagnosticStep det_step = DiagnosticStep.CreateTestStep(detTest.ID, "Test 1-0", detTest);
                // The synthetic step is marked both omitted and detection. The step builder does
                // not follow the pass branch of a detection test.
                det_step.IsOmitted = true;
                det_step.IsDetectionTest = true;

                // The link is made in both directions: the first step points back to the synthetic
                // step as its prior step.
                AbstractStep det_fail_step = procedure.FirstStep;
                if (det_fail_step != null)
                {
                    det_step.NextFailSteps.Add(det_fail_step);
                    det_fail_step.PriorStep = det_step;
                }

                // add a fail step
                NextTestStep test_fail_next_step = new NextTestStep()
                {
                    DiagnosticStep_ID = procedure.StartDiagnosticStep_ID,
                    StepType = NextStepType.TestFailed,
                    Outcome_ID = 0,
                };
                (det_step.Execution as TestExecution).FailSteps.Add(test_fail_next_step);

                // clear the detection flag of the procedure steps
                foreach (AbstractStep step in procedure.DiagnosticSteps)
                {
                    // The flag is cleared on every real procedure step, so only the synthetic step
                    // is treated as a detection test.
                    step.IsDetectionTest = false;
                }

                // build a subfunction from this step
                Attr fault_code_attr = detTest.Attributes.FindAttibuteByName(
                    converter.SuspectUpdateSettings.FaultCodeAttribute);
                // The fault code is the text of the attribute named by the converter's suspect
                // settings; it stays empty when the test lacks that attribute.
                if (fault_code_attr != null)
                {
                    faultCode = fault_code_attr.ToString();
                }

                subfx = converter.LocalSubfunctions.FindOrAdd(
                    det_step, faultCode, retVal, retVal.Shapes, ref lastPath);
                if (subfx != null)
                {
                    // The call node gets the next ID and references det_step. Its Next path leads
                    // to a new Return node, whose name AddReturnNode returns.
                    SubfunctionNode node = new SubfunctionNode(subfx.FunctionName, string.Empty, retVal.GetNextID(), det_step);
                    retVal.Shapes.Add(node);
                    lastPath = node.AddPathNode(PathType.Next);
                    lastPath.NextNodeID = retVal.Shapes.AddReturnNode(ReturnValue.NONE);
                }
            }
        }
        else
        {
            // Non-omitted approaches visit the detection steps in order, each chained through the
            // shared lastPath.
            foreach (AbstractStep step in procedure.DetectionSteps)
            {
                DASH_Subfunction newSubfx = null;
                Test? test = null;

                TestExecution? exec = step.Execution as TestExecution;
                if (exec != null)
                {
                    test = exec.Test;
                }
                else
                {
                    DiagnosticProcedureExecution procExec = step.Execution as DiagnosticProcedureExecution;
                    if (procExec != null)
                    {
                        test = procExec.Procedure?.Test;
                        if (test != null)
                        {
                            string faultCode = string.Empty;
                            Attr fault_code_attr = test.Attributes.FindAttibuteByName(
                                converter.SuspectUpdateSettings.FaultCodeAttribute);
                            if (fault_code_attr != null)
                            {
                                faultCode = fault_code_attr.ToString();
                            }
                            newSubfx = converter.LocalSubfunctions.FindOrAdd(
                                step, faultCode, retVal, retVal.Shapes, ref lastPath);
                        }
                    }
                }

                // Steps whose execution yields no test add nothing.
                if (test != null)
                {
                    string faultCode = string.Empty;
                    Attr fault_code_attr = test.Attributes.FindAttibuteByName(
                        converter.SuspectUpdateSettings.FaultCodeAttribute);
                    if (fault_code_attr != null)
                    {
                        faultCode = fault_code_attr.ToString();
                    }
                    newSubfx = converter.LocalSubfunctions.FindOrAdd(
                        step, faultCode, retVal, retVal.Shapes, ref lastPath);
                }
            }
        }

        // Closes the open chain with a Return when a path is still open. AddReturnNode returns the
        // Return node's name, which becomes the path's target.
        if (lastPath != null)
        {
            lastPath.NextNodeID = retVal.Shapes.AddReturnNode(ReturnValue.NONE);
        }

        return retVal;
    }

    /// <summary>
    /// Shape count plus one, e.g. 0 shapes gives 1. The value changes after every Add, so take it
    /// just before adding the shape that uses it.
    /// </summary>
    public int GetNextID() { return Shapes.Count + 1; }

    #region External Helper Functions

    /// <summary>
    /// Gathers shapes for triggered actions of the given type. Each action's ID is looked up among
    /// the test actions, and only CustomDetails details contribute their DASH shapes. Missing
    /// actions and other detail types add nothing. The same shape objects are returned, not clones.
    /// </summary>
    private static List<DASH_Shape> GetDASH_ShapesForTriggeredType(
        TestActionCollection testActions, TriggeredActionCollection triggeredActions, TriggeredType triggered)
    {
        List<DASH_Shape> retVal = new List<DASH_Shape>();

        foreach (TriggeredAction action in triggeredActions)
        {
            if (action.Triggered == triggered)
            {
                var testAction = testActions.Find(action.ID);
                if (testAction != null)
                {
                    var customDetails = testAction.Details as CustomDetails;
                    if (customDetails != null)
                    {
                        foreach (DASH_Shape shape in customDetails.DASHShapes)
                        {
                            retVal.Add(shape);
                        }
                    }
                }
            }
        }

        return retVal;
    }

    /// <summary>
    /// Gets an attribute string value for a given test & an attribute name
    /// </summary>
    /// <param name="test"></param>
    /// <param name="attributeName"></param>
    /// <returns></returns>
    private static string GetAttributeStringValue(Test test, string attributeName)
    {
        // Returns an empty string for a null test, a blank attribute name or a missing attribute;
        // otherwise it returns the attribute's ToString text.
        if (test == null) { return string.Empty; }
        if (string.IsNullOrWhiteSpace(attributeName)) { return string.Empty; }

        Attr? value = test.Attributes.FindAttibuteByName(attributeName);
        if (value == null) { return string.Empty; }
        return value.ToString();
    }

    /// <summary>
    /// Gets an attribute string value for a given fault group & an attribute name
    /// </summary>
    /// <param name="faultGroup"></param>
    /// <param name="attributeName"></param>
    /// <returns></returns>
    private static string GetAttributeStringValue(FaultGroup faultGroup, string attributeName)
    {
        // Same rule as the test overload, with a null Attributes collection also giving an empty
        // string.
        if (faultGroup == null || faultGroup.Attributes == null) { return string.Empty; }
        if (string.IsNullOrWhiteSpace(attributeName)) { return string.Empty; }

        Attr? value = faultGroup.Attributes.FindAttibuteByName(attributeName);
        if (value == null) { return string.Empty; }
        return value.ToString();
    }

    /// <summary>
    /// Gets an attribute string value for a given maintenance procedure & an attribute name
    /// </summary>
    /// <param name="mproc"></param>
    /// <param name="attributeName"></param>
    /// <returns></returns>
    private static string GetAttributeStringValue(MaintenanceProcedure mproc, string attributeName)
    {
        // Same rule as the fault group overload, applied to a maintenance procedure's attributes.
        if (mproc == null || mproc.Attributes == null) { return string.Empty; }
        if (string.IsNullOrWhiteSpace(attributeName)) { return string.Empty; }

        Attr? value = mproc.Attributes.FindAttibuteByName(attributeName);
        if (value == null) { return string.Empty; }
        return value.ToString();
    }

    /// <summary>
    /// Gets an attribute boolean value for a given test & an attribute name
    /// </summary>
    /// <param name="test"></param>
    /// <param name="attributeName"></param>
    /// <returns></returns>
    private static bool GetAttributeBooleanValue(Test test, string attributeName)
    {
        bool retVal;
        // bool.TryParse accepts only "true" or "false", ignoring case. Any other text, including
        // the empty result for a missing attribute, gives false; "Yes", for example, gives false.
        if (bool.TryParse(GetAttributeStringValue(test, attributeName), out retVal)) { return retVal; }
        return false;
    }

    #endregion External Helper Functions

    #endregion Public Methods

    #region XML Import

    /// <summary>
    /// Imports data from the XmlReader
    /// </summary>
    /// <param name="reader"></param>
    /// <param name="NodeName"></param>
    /// <returns></returns>
    public bool Import(MlReader reader, string NodeName)
    {
        // Names are compared exactly, so case matters. The method returns true when it consumed
        // the node and false for any name it does not handle.
        if (NodeName.Equals("TestID"))
        {
            // ReaderPostProcessing later resolves Test from this ID.
            TestID = reader.ReadIntNodeValue(NodeName);
            return true;
        }

        if (NodeName.Equals("FunctionName"))
        {
            FunctionName = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
            return true;
        }

        if (NodeName.Equals("SubfunctionID"))
        {
            SubfunctionID = TestSubfunctionNamingClass.Parse(reader.ReadTextNodeValue(NodeName) ?? string.Empty);
            return true;
        }

        if (NodeName.Equals("Prefix"))
        {
            Prefix = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
            return true;
        }

        if (NodeName.Equals("Shapes"))
        {
            // The reader's parameters are swapped so the nested shape readers receive the
            // converter. They are restored afterwards because ReaderPostProcessing expects
            // ProjectData at index 0.
            var readerParameters = reader.Parameters;
            reader.Parameters = new object[] { Converter };
            reader.ReadObjectData(Shapes, NodeName);
            reader.Parameters = readerParameters;
            return true;
        }

        if (NodeName.Equals("DisplayName"))
        {
            _displayName = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
            return true;
        }

        return false;
    }
    #endregion XML Import

    #region Write Methods
    /// <summary>
    /// Writes the subfunction to the XmlWriter
    /// </summary>
    /// <param name="writer"></param>
    public void WriteDASHXml(XmlWriter writer)
    {
        // Only shapes flagged WriteOutput are emitted, in collection order, inside a single
        // node_list element.
        writer.WriteStartElement("node_list");

        foreach (DASH_Shape shape in Shapes)
        {
            if (shape.WriteOutput) { shape.WriteDASHNode(writer); }
        }

        writer.WriteEndElement();
    }

    public void WriteDASHXml(StringBuilder Xml)
    {
        // Same filter as the XmlWriter overload, with shapes indented one level. The closing tag
        // starts on a new line with CRLF.
        Xml.Append("<node_list>");

        foreach (DASH_Shape shape in Shapes)
        {
            if (shape.WriteOutput) { shape.WriteDASHNode(Xml, 1); }
        }
        Xml.Append("\r\n</node_list>");
    }
    #endregion Write Methods

    /// <summary>
    /// Step, Test and Converter are shared references, while each shape is cloned. FaultCode,
    /// Parent and OriginalFunctionName keep their defaults.
    /// </summary>
    public DASH_Subfunction Clone()
    {
        var retVal = new DASH_Subfunction()
        {
            Step = this.Step,
            StepID = this.StepID,
            Test = this.Test,
            TestID = this.TestID,
            Converter = this.Converter,
            FunctionName = this.FunctionName,
            SubfunctionID = this.SubfunctionID,
            Prefix = this.Prefix,
            DisplayName = this.DisplayName,
        };

        foreach (var shape in this.Shapes) { retVal.Shapes.Add(shape.Clone()); }

        return retVal;
    }

    #region IXmlReaderPostProcessing

    /// <summary>
    /// Called upon completion of loading the XML data to perform any needed actions on the
    /// imported data.
    /// </summary>
    /// <param name="reader"></param>
    public void ReaderPostProcessing(MlReader reader)
    {
        // get the ProjectData object from the parameters of the reader
        ProjectData? project = reader.Parameters == null || reader.Parameters.Length == 0 ? null :
            reader.Parameters[0] as ProjectData;

        // Without ProjectData at parameter index 0, Step and Test keep their current values.
        if (project == null) { return; }

        DiagnosticStrategy? startStrategy = project.FirstStrategy;

        if (startStrategy == null) { return; }

        // Primary procedures are searched before secondary ones, and the first procedure whose
        // steps contain StepID wins. Step is overwritten on each pass, so it ends null if nothing
        // matches.
        foreach (DiagnosticProcedure? prim in startStrategy.PrimaryProcedures)
        {
            Step = prim.DiagnosticSteps.FindByID(StepID);
            if (Step != null) { break; }
        }

        // Only tried when no primary procedure held the step.
        if (Step == null)
        {
            foreach (DiagnosticProcedure t in startStrategy.SecondaryProcedures)
            {
                Step = t.DiagnosticSteps.FindByID(StepID);
                if (Step != null) { break; }
            }
        }

        // find the test
        Test = project.Tests.FindTestByID(TestID);
    }

    #endregion IXmlReaderPostProcessing

    #region IDSISerializer

    /// <summary>
    /// File Version
    /// </summary>
    private static readonly short FILEVER = 100;

    /// <summary>
    /// The fields must be read in the same order Write emits them: version, StepID, TestID,
    /// FunctionName, SubfunctionID byte, Prefix, DisplayName, FaultCode, shape count, then a type
    /// byte and an object for each shape.
    /// </summary>
    public void Read(ProjectReader reader)
    {
        // Read runs on an instance made without the step constructor, so the parent link is set
        // here before shapes are added.
        Shapes.ParentSubfunction = this;

        // The version is read only to advance the stream; its value is not checked.
        reader.ReadInt16(); // file version

        StepID = reader.ReadInt32();
        TestID = reader.ReadInt32();
        FunctionName = reader.ReadString();
        SubfunctionID = (TestSubfunctionNaming)reader.ReadByte();
        Prefix = reader.ReadString();
        DisplayName = reader.ReadString();
        FaultCode = reader.ReadString();

        int shapeCount = reader.ReadInt32();
        for (int index = 0; index < shapeCount; index++)
        {
            // The type byte picks the concrete class to read. Shapes are appended to the existing
            // collection without clearing it first.
            DASHShapeType shapeType = (DASHShapeType)reader.ReadByte();

            DASH_Shape? shape = null;
            switch (shapeType)
            {
                case DASHShapeType.AddFaultFilters:
                    shape = reader.ReadObject<AddFaultFiltersNode>();
                    break;

                case DASHShapeType.AddFaultCodes:
                    shape = reader.ReadObject<AddFaultCodesNode>();
                    break;

                case DASHShapeType.AddMaintenanceLink:
                    shape = reader.ReadObject<AddMaintenanceLinkNode>();
                    break;

                case DASHShapeType.AlertShape:
                    shape = reader.ReadObject<AlertNode>();
                    break;

                case DASHShapeType.ClearFaultFilters:
                    shape = reader.ReadObject<ClearFaultFiltersNode>();
                    break;

                case DASHShapeType.ClearFaultsShape:
                    shape = reader.ReadObject<ClearFaultCodesNode>();
                    break;

                case DASHShapeType.Comment:
                    shape = reader.ReadObject<CommentNode>();
                    break;

                case DASHShapeType.CommitActionsShape:
                    shape = reader.ReadObject<CommitActionsNode>();
                    break;

                case DASHShapeType.DataEntryShape:
                    shape = reader.ReadObject<DataEntryNode>();
                    break;

                case DASHShapeType.DataDecisionShape:
                    shape = reader.ReadObject<DataDecisionNode>();
                    break;

                case DASHShapeType.DecisionSwitchShape:
                    shape = reader.ReadObject<DecisionSwitchNode>();
                    break;

                case DASHShapeType.FITRestartShape:
                    shape = reader.ReadObject<FITRestartNode>();
                    break;

                case DASHShapeType.IBITDecisionShape:
                    shape = reader.ReadObject<IBITDecisionNode>();
                    break;

                case DASHShapeType.InformationalStatementShape:
                    shape = reader.ReadObject<InfoStatementNode>();
                    break;

                case DASHShapeType.MaintenanceModeShape:
                    shape = reader.ReadObject<MaintenanceModeNode>();
                    break;

                case DASHShapeType.ModifyFaultDetailsShape:
                    shape = reader.ReadObject<ModifyFaultDetailsNode>();
                    break;

                case DASHShapeType.RemoveAmbiguityShape:
                    shape = reader.ReadObject<RemoveAmbiguityNode>();
                    break;

                case DASHShapeType.RestrictFaultsShape:
                    shape = reader.ReadObject<RestrictFaultsNode>();
                    break;

                case DASHShapeType.ReturnShape:
                    shape = reader.ReadObject<ReturnNode>();
                    break;

                case DASHShapeType.RuntimeDataRequestShape:
                    shape = reader.ReadObject<RuntimeDataRequestNode>();
                    break;

                case DASHShapeType.ScriptDecisionShape:
                    shape = reader.ReadObject<ScriptDecisionNode>();
                    break;

                case DASHShapeType.SetAmbiguityShape:
                    shape = reader.ReadObject<SetAmbiguityNode>();
                    break;

                case DASHShapeType.SetVariablesShape:
                    shape = reader.ReadObject<SetVariablesNode>();
                    break;

                case DASHShapeType.StartShape:
                    shape = reader.ReadObject<StartNode>();
                    break;

                case DASHShapeType.SubFunctionShape:
                    shape = reader.ReadObject<SubfunctionNode>();
                    break;

                case DASHShapeType.UserDecisionShape:
                    shape = reader.ReadObject<UserDecisionNode>();
                    break;

                case DASHShapeType.TestInstruction:
                    shape = reader.ReadObject<TestInstructionNode>();
                    break;

                case DASHShapeType.WaitFor:
                    shape = reader.ReadObject<WaitForNode>();
                    break;

                case DASHShapeType.Wait:
                    shape = reader.ReadObject<WaitNode>();
                    break;

                case DASHShapeType.WordN:
                    shape = reader.ReadObject<WordNNode>();
                    break;

                case DASHShapeType.InputVariables:
                    shape = reader.ReadObject<InputVariablesNode>();
                    break;

                // NotSpecified and ErrorSequenceStart read no object data, and neither do unlisted
                // type values; no shape is added for them.
                case DASHShapeType.NotSpecified:
                    break;

                case DASHShapeType.ErrorSequenceStart:
                    break;
            }

            if (shape != null) { Shapes.Add(shape); }
        }
    }


    public int Write(ProjectWriter writer)
    {
        writer.Write(FILEVER);
        // Counts only the bytes reported by WriteString and WriteObject. The fixed-size fields are
        // accounted for in the return statement.
        int size = 0;

        writer.Write(StepID);
        writer.Write(TestID);

        size += writer.WriteString(FunctionName);
        writer.Write((byte)SubfunctionID);
        size += writer.WriteString(Prefix);
        size += writer.WriteString(DisplayName);
        size += writer.WriteString(FaultCode);

        int shapeCount = Shapes.Count;
        writer.Write(shapeCount);

        for (int index = 0; index < shapeCount; index++)
        {
            DASH_Shape shape = Shapes[index];
            if (shape != null)
            {
                // The type byte goes first so Read can choose the concrete class before reading
                // the object.
                writer.Write((byte)shape.ShapeType);
                size += writer.WriteObject(Shapes[index]);
            }
        }

        // Adds a constant 19 plus one per shape counted. For example, 3 shapes and 120 reported
        // bytes return 142.
        return size + 19 + shapeCount;
    }

    #endregion IDSISerializer

    /// <summary>
    /// Makes the current name the baseline, so HasNameChange reads false right afterwards. It also
    /// asks each shape to reset its own baseline.
    /// </summary>
    public void SetOriginalValues()
    {
        this.OriginalFunctionName = this.FunctionName;
        foreach (var shape in this.Shapes) { shape.SetOriginalValues(); }
    }
}
