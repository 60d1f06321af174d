/*
 * Builds and holds the ordered list of DASH shapes that make up one subfunction's flow, and wires
 * each shape's path nodes to the shape that follows it. Import turns a named XML element into a
 * concrete shape read by MlReader. The two AddShapesToCollection overloads call GetShapesByType to
 * sort a test's triggered actions into before-test, by-test, after-pass, per-fail-outcome and
 * after-test groups. SetupGroup then appends each group and sets every path's NextNodeID, and
 * return nodes with pre-chosen Guids are appended last. A PathNode passed by ref carries the one
 * open path still waiting for its next shape from call to call.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using EVRALIX.DataConverters.DASH;
using EVRALIX.Project;
using EVRALIX.Project.Diagnostics;
using EVRALIX.Project.Tests;
using EVRALIX.Project.Tests.Implement;
using EVRALIX.Project.Tests.Implement.Details;
using EVRALIX.Project.Types;
using EVRALIX.Xml;

namespace EVRALIX.DataConverters.DASH.eXpressML
{
    public class DASH_ShapeCollection : IEnumerable<DASH_Shape>, IXmlReader
    {
        /// <summary>
        /// List order is shape order: the indexer, enumeration, ResequenceNodeIDs and all the label
        /// and name searches walk it from the front.
        /// </summary>
        private readonly List<DASH_Shape> _list = [];

        /// <summary>
        /// Get or set the type of path we are using between nodes
        /// </summary>
        public PathType PathType { get; set; }

        /// <summary>
        /// Get or set the decision type when a shape is added
        /// </summary>
        public int Decision { get; set; }

        /// <summary>
        /// Return true if we have any shapes
        /// </summary>
        public bool HasShapes => _list.Count > 0;

        /// <summary>
        /// The count of shapes
        /// </summary>
        public int Count => _list.Count;

        /// <summary>
        /// Get a shape by index
        /// </summary>
        public DASH_Shape this[int index]
        {
            get
            {
                // An out-of-range index yields null rather than throwing, which is why callers
                // write forms such as byTest[0]?.Name ?? n.
                if (index < 0 || index >= _list.Count)
                    return null;
                return _list[index];
            }
        }

        /// <summary>
        /// Get or set the parent subfunction assigned to this collection
        /// </summary>
        public DASH_Subfunction ParentSubfunction { get; set; }

        /// <summary>
        /// Constructor
        /// </summary>
        public DASH_ShapeCollection()
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="startPrefix">The background file to be installed for the test</param>
        /// <param name="backgroundDelay">The background delay possibly required when installing the background</param>
        /// <param name="parent">The parent subfunction assigned to this collection</param>
        /// <param name="nextNodePath">Returns the path node requiring the next node name set</param>
        public DASH_ShapeCollection(string? startPrefix, int backgroundDelay, DASH_Subfunction parent, out PathNode nextNodePath)
        {
            // The start shape goes straight into _list instead of through Add, so Add's
            // position-based NodeID is not applied to it.
            ParentSubfunction = parent;
            // GetNewStartShape hands back through nextNodePath the start shape's outgoing path;
            // the caller must point it at the next shape's Name.
            StartNode start = StartNode.GetNewStartShape(startPrefix, backgroundDelay, out nextNodePath);
            // Paths target shapes by Name, so the start shape needs its own Guid before anything
            // can link to it.
            start.Name = Guid.NewGuid();
            _list.Add(start);
        }

        /// <summary>
        /// Add a shape to this collection
        /// </summary>
        /// <param name="shape"></param>
        public void Add(DASH_Shape shape)
        {
            // NodeID becomes the one-based position after appending; adding to a collection of two
            // shapes gives NodeID 3. This holds only while Insert and Remove have not shifted
            // positions.
            _list.Add(shape);
            shape.NodeID = _list.Count;
        }

        /// <summary>
        /// Find a shape based up its label
        /// </summary>
        /// <param name="label"></param>
        /// <returns></returns>
        public DASH_Shape? FindByShapeLabel(string? label)
        {
            // A null or blank label returns null without scanning, so a shape whose GoToLabel is
            // blank can never be found here.
            if (string.IsNullOrWhiteSpace(label))
                return null;

            foreach (DASH_Shape node in _list)
            {
                // This is an ordinal, case-sensitive match, and the first shape in list order wins
                // when labels repeat.
                if (node.GoToLabel == label)
                    return node;
            }
            return null;
        }

        /// <summary>
        /// Insert a shape at a specified index in the collection
        /// </summary>
        /// <param name="index"></param>
        /// <param name="shape"></param>
        public void Insert(int index, DASH_Shape shape) => _list.Insert(index, shape);

        /// <summary>
        /// Get the collection enumerator
        /// </summary>
        public IEnumerator<DASH_Shape> GetEnumerator() => _list.GetEnumerator();

        /// <summary>
        /// Get the collection enumerator
        /// </summary>
        IEnumerator IEnumerable.GetEnumerator() => _list.GetEnumerator();

        /// <summary>
        /// Import DASH nodes
        /// </summary>
        /// <param name="reader"></param>
        /// <param name="NodeName"></param>
        public bool Import(MlReader reader, string NodeName)
        {
            // Maps an XML element name to the shape class that reads it. Returning false tells the
            // caller the element is not a shape.
            DASH_Shape node;

            // Names match exactly and case-sensitively; any other spelling drops through to the
            // final else.
            if (NodeName.Equals("DASH_Comment"))
                node = reader.ReadClassData<CommentNode>(NodeName);
            else if (NodeName.Equals("DASH_Subfunction"))
                node = reader.ReadClassData<SubfunctionNode>(NodeName);
            else if (NodeName.Equals("DASH_InfoStatement"))
                node = reader.ReadClassData<InfoStatementNode>(NodeName);
            else if (NodeName.Equals("DASH_Alert"))
                node = reader.ReadClassData<AlertNode>(NodeName);
            else if (NodeName.Equals("DASH_SetVariables"))
                node = reader.ReadClassData<SetVariablesNode>(NodeName);
            else if (NodeName.Equals("DASH_InputVariables"))
                node = reader.ReadClassData<InputVariablesNode>(NodeName);
            else if (NodeName.Equals("DASH_UserDecision"))
                node = reader.ReadClassData<UserDecisionNode>(NodeName);
            else if (NodeName.Equals("DASH_DataDecision"))
                node = reader.ReadClassData<DataDecisionNode>(NodeName);
            else if (NodeName.Equals("DASH_RestrictFaults"))
                node = reader.ReadClassData<RestrictFaultsNode>(NodeName);
            else if (NodeName.Equals("DASH_ScriptDecision"))
                node = reader.ReadClassData<ScriptDecisionNode>(NodeName);
            else if (NodeName.Equals("DASH_DecisionSwitch"))
                node = reader.ReadClassData<DecisionSwitchNode>(NodeName);
            else if (NodeName.Equals("DASH_Uncertainty"))
                node = reader.ReadClassData<UncertaintyNode>(NodeName);
            else if (NodeName.Equals("DASH_RuntimeDataRequest"))
                node = reader.ReadClassData<RuntimeDataRequestNode>(NodeName);
            else if (NodeName.Equals("DASH_MaintenanceMode"))
                node = reader.ReadClassData<MaintenanceModeNode>(NodeName);
            else if (NodeName.Equals("DASH_IBITDecision"))
                node = reader.ReadClassData<IBITDecisionNode>(NodeName);
            else if (NodeName.Equals("DASH_AddFaultCodes"))
                node = reader.ReadClassData<AddFaultCodesNode>(NodeName);
            else if (NodeName.Equals("DASH_ClearFaultCodes"))
                node = reader.ReadClassData<ClearFaultCodesNode>(NodeName);
            else if (NodeName.Equals("DASH_AddFaultFilters"))
                node = reader.ReadClassData<AddFaultFiltersNode>(NodeName);
            else if (NodeName.Equals("DASH_ClearFaultFilters"))
                node = reader.ReadClassData<ClearFaultFiltersNode>(NodeName);
            else if (NodeName.Equals("DASH_ModifyFaultDetails"))
                node = reader.ReadClassData<ModifyFaultDetailsNode>(NodeName);
            else if (NodeName.Equals("DASH_AddMaintenanceLink"))
                node = reader.ReadClassData<AddMaintenanceLinkNode>(NodeName);
            else if (NodeName.Equals("DASH_Wait"))
                node = reader.ReadClassData<WaitNode>(NodeName);
            else if (NodeName.Equals("DASH_CommitActions"))
                node = reader.ReadClassData<CommitActionsNode>(NodeName);
            else if (NodeName.Equals("DASH_FITRestart"))
                node = reader.ReadClassData<FITRestartNode>(NodeName);
            else if (NodeName.Equals("DASH_TestInstruction"))
                node = reader.ReadClassData<TestInstructionNode>(NodeName);
            else if (NodeName.Equals("DASH_WaitFor"))
                node = reader.ReadClassData<WaitForNode>(NodeName);
            else if (NodeName.Equals("DASH_WordN"))
                node = reader.ReadClassData<WordNNode>(NodeName);
            else if (NodeName.Equals("DASH_DataEntry"))
                node = reader.ReadClassData<DataEntryNode>(NodeName);
            else
                return false;
            // A recognised element still returns true when ReadClassData gives null, though no
            // shape is added then.
            if (node != null)
                _list.Add(node);
            return true;

        }

        /// <summary>
        /// Returns without writing anything unless the test has a procedure with an implementation.
        /// </summary>
        public static void WriteDASHNodesForTest(XmlWriter writer, ProjectData design, Test test, string prefix, int backgroundDelay, int nodeID)
        {
            if ((test == null) || (test.Procedure == null) || (test.Procedure.Implementation == null))
                return;

            // The local collection gets a start node, and the loop looks up each triggered
            // action's custom details in design.TestActions.
            DASH_ShapeCollection shapes = [];
            shapes.Add(new StartNode(prefix, backgroundDelay));

            foreach (TriggeredAction ta in test.Procedure.Implementation.TriggeredActions)
            {
                CustomDetails details = design.TestActions.Find(ta.ID)?.Details as CustomDetails;
            }

            // Writes a node_list start element followed by one empty node element.
            writer.WriteStartElement("node_list");

            writer.WriteStartElement("node");
            writer.WriteEndElement();
        }

        /// <summary>
        /// Chains every shape of another collection onto this one, in its order, through
        /// AddSequencialDASHShape, threading nodeID and the open path by ref.
        /// </summary>
        public void AddSequencialDASHShapes(DASH_ShapeCollection shapes, ref int nodeID, ref PathNode nextNodePath)
        {
            // An exception from any shape ends the loop without being reported, and the shapes
            // added before it stay in the list.
            try
            {
                foreach (DASH_Shape shape in shapes)
                    AddSequencialDASHShape(shape, ref nodeID, ref nextNodePath);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Add a sequencial shape to this collection, linking to a ?prior path node?
        /// </summary>
        /// <param name="shape">The shape to add.</param>
        /// <param name="nodeID">A reference to a value that will be assigned to the shape id.  This value will then be incremented.</param>
        /// <param name="nextNodePath">The path node that requires the next node ID.  This path node will contain the OUTPUT nextNodePath</param>
        public void AddSequencialDASHShape(DASH_Shape shape, ref int nodeID, ref PathNode nextNodePath)
        {
            // Closes the previous open path onto this shape. For example, the start shape's Next
            // path receives the first added shape's Guid.
            if (nextNodePath != null)
                nextNodePath.NextNodeID = shape.Name;

            // Return nodes keep their own NodeID and use no number. With nodeID at 5, an ordinary
            // shape gets 5 and the caller's counter becomes 6.
            if (shape is not ReturnNode)
                shape.NodeID = nodeID++;

            // The new Next path becomes the open path handed back to the caller, and the following
            // call links it.
            nextNodePath = shape.AddPathNode(DASH.PathType.Next);
            _list.Add(shape);
        }

        /// <summary>
        /// Remove a shape from this collection based off its instance
        /// </summary>
        /// <param name="shape"></param>
        /// <returns></returns>
        public bool Remove(DASH_Shape shape) => _list.Remove(shape);

        /// <summary>
        /// Renumbers after inserts or removals so the ids follow list order again. For [Start, A,
        /// Return, B], the ids become 1, 2, (unchanged), 3.
        /// </summary>
        public void ResequenceNodeIDs()
        {
            int id = 1;                 // always start at one
            foreach (DASH_Shape shape in _list)
            {
                // we don't resequnce return nodes
                if (shape is ReturnNode)
                    continue;

                shape.NodeID = id++;
            }
        }
        /// <summary>
        /// Add the return node
        /// </summary>
        /// <param name="returnValue"></param>
        /// <returns>The name assigned to the return node</returns>
        public Guid AddReturnNode(ReturnValue returnValue)
        {
            // Only the return value is set; the caller uses the returned Name as a path's
            // NextNodeID.
            ReturnNode node = new ReturnNode(returnValue);
            _list.Add(node);
            return node.Name;
        }

        /// <summary>
        /// Get the shapes organized by their trigger point (import)
        /// </summary>
        public void AddShapesToCollection(Test test, TriggeredActionCollection triggeredActions, TestActionCollection testActions, ref PathNode priorShapePathCall)
        {
            // Handles the test-level flow with no diagnostic step. The fail outcomes come from the
            // test's own outcomes and are built here, before grouping.
            List<NextOutcome> afterFailOutcomes = [];
            if (test?.Procedure?.Outcomes != null)
            {
                foreach (TestOutcome outcome in test.Procedure.Outcomes)
                {
                    // Pass outcomes are skipped because the pass branch is the single "TestPassed"
                    // outcome that GetShapesByType creates.
                    if (!outcome.IsPass)
                        afterFailOutcomes.Add(new NextOutcome(outcome.ID, outcome.Name, null));
                }
            }

            // With a null step, GetShapesByType keeps this fail list as it is and only adds shapes
            // to the outcomes whose OutcomeID matches a triggered action.
            GetShapesByType(null, triggeredActions, testActions, out DASH_ShapeCollection beforeTest, out DASH_ShapeCollection byTest, out NextOutcome afterPassOutcome, ref afterFailOutcomes, out DASH_ShapeCollection afterTest);

            // n1 and n2 are reserved now so that any path can target them. They become the Names
            // of the YES and NO return nodes appended at the end.
            Guid n1 = Guid.NewGuid();
            Guid n2 = Guid.NewGuid();
            Guid nextSectionStart;

            // The before-test group flows into the first by-test shape, or straight to the n1
            // return when there are no by-test shapes.
            nextSectionStart = byTest.Count > 0 ? byTest[0]?.Name ?? n1 : n1;

            // The before-test group's first shape is linked from the caller's open path, and its
            // own open path ends at nextSectionStart.
            SetupGroup(false, null, null, beforeTest, n1, nextSectionStart, null, ref priorShapePathCall);
            nextSectionStart = afterTest.Count > 0 ? afterTest[0]?.Name ?? n1 : n1;
            // For the by-test group, Pass NextStep paths lead to the first after-pass shape and
            // Fail paths to the first shape of their outcome. Those outcomes are marked processed.
            SetupGroup(true, afterPassOutcome, afterFailOutcomes, byTest, n1, nextSectionStart, null, ref priorShapePathCall);
            // SetupGroup has already pointed the by-test group's open path at nextSectionStart, so
            // it is dropped here and the after-test group starts unlinked.
            priorShapePathCall = null;
            // After-test shapes send their Return paths and their final open path to n1.
            SetupGroup(false, null, null, afterTest, n1, n1, null, ref priorShapePathCall);
            // Whatever path is still open after the after-test group goes to the n1 return node,
            // and the after-pass group starts a fresh chain, reached from the by-test pass path.
            if (priorShapePathCall != null)
                priorShapePathCall.NextNodeID = n1;
            priorShapePathCall = null;

            nextSectionStart = afterTest.Count > 0 ? afterTest[0]?.Name ?? n1 : n1;
            // The after-pass chain starts unlinked; the by-test Pass paths already point at its
            // first shape. It ends at the first after-test shape, or at n1.
            SetupGroup(false, null, null, afterPassOutcome?.Shapes, n1, nextSectionStart, afterPassOutcome?.SubfunctionCall, ref priorShapePathCall);

            // Each fail outcome gets its own chain whose Return paths go to the NO return node n2.
            foreach (NextOutcome failType in afterFailOutcomes)
            {
                priorShapePathCall = null;
                // The outcome's shapes end at nextSectionStart, the first after-test shape or n1.
                SetupGroup(false, null, null, failType.Shapes, n2, nextSectionStart, failType.SubfunctionCall, ref priorShapePathCall);
                if (priorShapePathCall != null)
                    priorShapePathCall.NextNodeID = nextSectionStart;

                priorShapePathCall = null;
                // The same after-test shape instances are appended again for each fail outcome,
                // this time with Return paths aimed at n2. Because they are shared instances, each
                // pass overwrites the path targets set by the pass before.
                SetupGroup(false, null, null, afterTest, n2, n2, null, ref priorShapePathCall);
                if (priorShapePathCall != null)
                    priorShapePathCall.NextNodeID = nextSectionStart;

            }

            // Return nodes go last, under the Guids reserved above, so every path aimed at n1 or
            // n2 resolves to them.
            ReturnNode n1Return = new ReturnNode(ReturnValue.YES) { Name = n1 };
            _list.Add(n1Return);

            ReturnNode n2Return = new ReturnNode(ReturnValue.NO) { Name = n2 };
            _list.Add(n2Return);
        }

        /// <summary>
        /// Get the shapes organized by its next step type
        /// </summary>
        /// <param name="step"></param>
        /// <param name="converter"></param>
        /// <param name="triggeredActions"></param>
        public void AddShapesToCollection(AbstractStep step, DASHConverter2 converter, TriggeredActionCollection triggeredActions, TestActionCollection testActions, string faultCode, ref PathNode priorShapePathCall)
        {
            // Called with this collection and the open path before any grouping, so whatever it
            // leaves in priorShapePathCall is where the before-test group attaches.
            converter.DASH_Suspects.AddUpdateAmbiguityNodes(this, step, faultCode, ref priorShapePathCall);

            List<NextOutcome> afterFailOutcomes = [];
            // With a step given, the pass and fail outcomes come from the step's execution and not
            // from the test's outcome list.
            GetShapesByType(step, triggeredActions, testActions, out DASH_ShapeCollection beforeTest, out DASH_ShapeCollection byTest, out NextOutcome afterPassOutcome, ref afterFailOutcomes, out DASH_ShapeCollection afterTest);

            AbstractStep afterTestPassStep = step.NextPassStep;
            Guid n = Guid.NewGuid();
            Guid nextSectionStart;
            PathNode lastPassNode;

            // Unless the step is a detection test, the pass step and the after-pass shapes go to
            // converter.LocalSubfunctions.FindOrAdd. lastPassNode is only scratch for that call.
            if (afterTestPassStep != null && !step.IsDetectionTest)
            {
                lastPassNode = null;
                converter.LocalSubfunctions.FindOrAdd(afterTestPassStep, faultCode, ParentSubfunction, afterPassOutcome?.Shapes, ref lastPassNode);
            }

            foreach (NextOutcome failType in afterFailOutcomes)
            {
                // The first fail step whose PriorStepOutcomeID is blank or equals this outcome's
                // name is used; it is null when none matches.
                AbstractStep missingStep = step.NextFailSteps.Find(fs => string.IsNullOrWhiteSpace(fs.PriorStepOutcomeID) || fs.PriorStepOutcomeID == failType.OutcomeName);
                lastPassNode = null;

                // Each fail outcome's shapes are handed to FindOrAdd together with the step chosen
                // for that outcome.
                converter.LocalSubfunctions.FindOrAdd(missingStep, faultCode, ParentSubfunction, failType.Shapes, ref lastPassNode);
            }

            // Same section chaining as the test-level overload, but with a single return node n
            // for every exit.
            nextSectionStart = byTest.Count > 0 ? byTest[0]?.Name ?? n : n;
            SetupGroup(false, null, null, beforeTest, n, nextSectionStart, null, ref priorShapePathCall);
            nextSectionStart = afterTest.Count > 0 ? afterTest[0]?.Name ?? n : n;
            // The by-test pass here leaves priorShapePathCall holding its open path, which the
            // after-pass group below then links to its first shape.
            SetupGroup(true, afterPassOutcome, afterFailOutcomes, byTest, n, nextSectionStart, null, ref priorShapePathCall);

            nextSectionStart = afterTest.Count > 0 ? afterTest[0]?.Name ?? n : n;
            // A null afterPassOutcome gives SetupGroup a null group, which returns at once and
            // leaves the open path as it is.
            SetupGroup(false, null, null, afterPassOutcome?.Shapes, n, nextSectionStart, afterPassOutcome?.SubfunctionCall, ref priorShapePathCall);
            foreach (NextOutcome failType in afterFailOutcomes)
            {
                priorShapePathCall = null;
                // Each fail chain starts unlinked, because its entry is the by-test Fail path
                // already aimed at its first shape.
                SetupGroup(false, null, null, failType.Shapes, n, nextSectionStart, failType.SubfunctionCall, ref priorShapePathCall);
                if (priorShapePathCall != null)
                    priorShapePathCall.NextNodeID = nextSectionStart;

            }

            // The after-test group is linked only once here, after all fail outcomes, and its open
            // path goes to the return node n.
            priorShapePathCall = null;
            SetupGroup(false, null, null, afterTest, n, n, null, ref priorShapePathCall);
            if (priorShapePathCall != null)
                priorShapePathCall.NextNodeID = n;


            // ReturnValue.NONE marks the single exit of a step-level flow, unlike the YES and NO
            // exits of the test-level one.
            ReturnNode nReturn = new ReturnNode(ReturnValue.NONE) { Name = n };
            _list.Add(nReturn);
        }

        /// <summary>
        /// Appends localShapes in order and links them. Each appended shape takes the current open
        /// path, and Next or NextAction paths become the new open path. Return, NextStep and Action
        /// paths are resolved at once.
        /// </summary>
        private void SetupGroup(bool isByTest, NextOutcome nextPassStep, List<NextOutcome> afterFailOutcomes, DASH_ShapeCollection localShapes, Guid returnNodeName, Guid nextSectionStart, SubfunctionCall subfunctionCall, ref PathNode callingNode)
        {
            // A null group changes nothing, not even callingNode, so the open path passes on to
            // the next group.
            if (localShapes == null)
                return;

            foreach (var s in localShapes)
            {
                _list.Add(s);

                // Linking clears the open path, so at most one path is pointed at each shape.
                if (callingNode != null)
                {
                    callingNode.NextNodeID = s.Name;
                    callingNode = null;
                }

                // When one shape has several Next or NextAction paths, only the last stays open
                // and the earlier ones are not linked here.
                foreach (var pathNode in s.NextNodes)
                {
                    if (pathNode.PathType == DASH.PathType.Next)
                        callingNode = pathNode;
                    else if (pathNode.NextActionType == NextActionType.NextAction)
                        callingNode = pathNode;
                    else switch (pathNode.NextActionType)
                        {
                            case NextActionType.Return:
                                // Return paths go to the group's return node, which the caller
                                // appends to the list afterwards.
                                pathNode.NextNodeID = returnNodeName;
                                break;

                            case NextActionType.NextStep:
                                // A NextStep path on Pass goes to the first shape of the pass
                                // outcome; it falls back to nextSectionStart when that outcome is
                                // missing or has no shapes.
                                if (pathNode.PathType == DASH.PathType.Pass)
                                {
                                    if (nextPassStep != null)
                                    {
                                        pathNode.NextNodeID = nextPassStep.Shapes.Count > 0 ? nextPassStep.Shapes[0]?.Name ?? nextSectionStart : nextSectionStart;
                                        // Only the by-test group marks outcomes processed and
                                        // records a SubfunctionCall that pairs the outcome's step
                                        // with the path that reaches it.
                                        if (isByTest)
                                        {
                                            nextPassStep.IsProcessed = true;
                                            nextPassStep.SubfunctionCall = nextPassStep.Step != null ? new SubfunctionCall(nextPassStep.Step, pathNode) : null;
                                        }
                                    }
                                    else
                                        pathNode.NextNodeID = nextSectionStart;

                                }
                                else if (pathNode.PathType == DASH.PathType.Fail)
                                {
                                    if (afterFailOutcomes != null)
                                    {
                                        // The Fail path is matched by OutcomeID, which
                                        // GetShapesByType set from the triggered action or from
                                        // the first unclaimed outcome.
                                        NextOutcome failType = afterFailOutcomes.Find(o => o.OutcomeID == pathNode.OutcomeID);
                                        if (failType != null)
                                        {
                                            pathNode.NextNodeID = failType.Shapes.Count > 0 ? failType.Shapes[0]?.Name ?? nextSectionStart : nextSectionStart;
                                            if (isByTest)
                                            {
                                                failType.IsProcessed = true;
                                                failType.SubfunctionCall = failType.Step != null ? new SubfunctionCall(failType.Step, pathNode) : null;
                                            }

                                        }
                                        else
                                            pathNode.NextNodeID = nextSectionStart;
                                    }
                                    else
                                        pathNode.NextNodeID = nextSectionStart;
                                }
                                break;

                            // Action paths jump to the shape whose GoToLabel equals the path's
                            // ImportID, for example "A71" for the second shape of action "A7".
                            case NextActionType.Action:
                                // Only shapes already in _list are searched, so a label on a later
                                // shape of the same group is not found and the path stays unset.
                                DASH_Shape shape = _list.Find(s => s.GoToLabel == pathNode.ImportID);
                                if (shape != null)
                                    pathNode.NextNodeID = shape.Name;
                                break;
                        }
                }
            }

            // The last open path goes to the next section. callingNode is not cleared, so the
            // caller still holds it afterwards.
            if (callingNode != null)
                callingNode.NextNodeID = nextSectionStart;
        }

        /// <summary>
        /// Splits the triggered actions into the groups used by the AddShapesToCollection
        /// overloads, copying each action's template shapes into the group its trigger names.
        /// </summary>
        private void GetShapesByType(AbstractStep step, TriggeredActionCollection triggeredActions, TestActionCollection testActions,
            out DASH_ShapeCollection beforeTest, out DASH_ShapeCollection byTest, out NextOutcome afterPassOutcome, ref List<NextOutcome> afterFailOutcomes,
            out DASH_ShapeCollection afterTest)
        {
            beforeTest = [];
            byTest = [];

            if (step != null)
            {
                // Outcome id 0 with the name "TestPassed" stands for the pass branch, and it
                // exists only when the step has a next pass step.
                afterPassOutcome = step.NextPassStep != null ? new NextOutcome(0, "TestPassed", step.NextPassStep) : null;
                afterFailOutcomes = [];

                Test test;

                // Fail outcomes come from the execution's next steps. Any other execution type
                // leaves the fail list empty.
                switch (step.Execution.ExecutionType)
                {
                    case ExecutionType.Test:
                        {
                            TestExecution exec = step.Execution as TestExecution;
                            test = exec?.Test;

                            // A null execution, or one of a different class, enumerates nothing
                            // here.
                            foreach (NextTestStep nextTestStep in exec?.FailSteps ?? Enumerable.Empty<NextTestStep>())
                            {
                                AbstractStep failStep = step.NextFailSteps.Find(s => s.ID == nextTestStep.DiagnosticStep_ID);
                                TestOutcome foundOutcome = test?.Procedure?.Outcomes.Find(nextTestStep.Outcome_ID);

                                // An outcome id not found among the test's outcomes still gets a
                                // NextOutcome, with an empty name.
                                string name = foundOutcome != null ? foundOutcome.Name : string.Empty;
                                afterFailOutcomes.Add(new NextOutcome(nextTestStep.Outcome_ID, name, failStep));
                            }

                            break;
                        }

                    case ExecutionType.DiagnosticProcedure:
                        {
                            DiagnosticProcedureExecution exec = step.Execution as DiagnosticProcedureExecution;
                            test = exec?.Procedure?.Test;

                            foreach (NextTestStep nextTestStep in exec?.NextSteps ?? Enumerable.Empty<NextTestStep>())
                            {
                                // A diagnostic procedure's next steps include pass steps, and only
                                // the non-pass ones become fail outcomes.
                                if (!nextTestStep.IsPassTest())
                                {
                                    AbstractStep failStep = step.NextFailSteps.Find(s => s.ID == nextTestStep.DiagnosticStep_ID);
                                    TestOutcome foundOutcome = test?.Procedure?.Outcomes.Find(nextTestStep.Outcome_ID);

                                    string name = foundOutcome != null ? foundOutcome.Name : string.Empty;
                                    afterFailOutcomes.Add(new NextOutcome(nextTestStep.Outcome_ID, name, failStep));
                                }
                            }
                            break;
                        }

                    default:
                        break;
                }
            }
            else
            {
                // Without a step, a pass outcome is always created and has no step. The caller's
                // fail list is kept and is created only when it is null.
                afterPassOutcome = new NextOutcome(0, "TestPassed", null);
                afterFailOutcomes ??= new List<NextOutcome>();
            }

            afterTest = [];
            // The target collection carries over between iterations; a fail action whose outcome
            // is not found goes to a throwaway collection and is dropped.
            DASH_ShapeCollection targetCollection = new DASH_ShapeCollection();
            // Each triggered action contributes shapes to exactly one group, picked by its trigger
            // type.
            foreach (TriggeredAction triggeredAction in triggeredActions)
            {
                switch (triggeredAction.Triggered)
                {
                    case TriggeredType.BeforeTest:
                        targetCollection = beforeTest;
                        break;
                    case TriggeredType.ByTest:
                        targetCollection = byTest;
                        break;
                    case TriggeredType.AfterTest:
                        targetCollection = afterTest;
                        break;
                    case TriggeredType.AfterPass:
                        // With no pass outcome, after-pass shapes go to a new collection that
                        // nothing reads.
                        targetCollection = afterPassOutcome?.Shapes ?? new DASH_ShapeCollection();
                        break;
                    case TriggeredType.AfterFail:
                        NextOutcome failOutcome = afterFailOutcomes.Find(no => no.OutcomeID == triggeredAction.OutcomeID);
                        // Fail actions join the outcome whose OutcomeID matches the action's
                        // OutcomeID.
                        targetCollection = failOutcome?.Shapes ?? new DASH_ShapeCollection();
                        break;
                }

                // An action that is not found, or whose details are not CustomDetails, adds no
                // shapes, but targetCollection still keeps the group chosen above.
                TestAction testAction = testActions.Find(triggeredAction.ID);
                if (testAction != null)
                {
                    if (testAction.Details is CustomDetails)
                    {
                        CustomDetails deatils = testAction.Details as CustomDetails;
                        if (deatils != null)
                        {
                            // GetNextID on ParentSubfunction supplies each copy's id, so with no
                            // parent subfunction nothing is copied.
                            if (ParentSubfunction != null)
                            {
                                int count = deatils.DASHShapes.Count;
                                for (int i = 0; i < count; ++i)
                                {
                                    DASH_Shape templateShape = deatils.DASHShapes[i];
                                    if (templateShape != null)
                                    {
                                        // Each template is copied through GetNewShape rather than
                                        // shared, so paths added below change the copy and not the
                                        // action's template.
                                        DASH_Shape node = DASH_Shape.GetNewShape(templateShape, ParentSubfunction.GetNextID());
                                        if (node != null)
                                        {
                                            // The label is what Action paths match in SetupGroup.
                                            // For action "A7", the shapes are labelled "A7",
                                            // "A71", "A72", and so on.
                                            if (i == 0)
                                                node.GoToLabel = triggeredAction.ActionID;
                                            else
                                                node.GoToLabel = triggeredAction.ActionID + i.ToString();

                                            // Sequential shapes get one Next path, which
                                            // SetupGroup turns into the open path.
                                            if (node.IsSequencialShape)
                                                node.AddPathNode(DASH.PathType.Next, triggeredAction);
                                            else
                                                switch (node.ShapeType)
                                                {
                                                    // These shape types get no path node here.
                                                    case DASHShapeType.DecisionSwitchShape:
                                                    case DASHShapeType.FITRestartShape:
                                                    case DASHShapeType.TestInstruction:
                                                    case DASHShapeType.UncertaintyShape:
                                                        break;

                                                    // Decision shapes get a Fail path, then a Pass path.
                                                    // The Fail path is tied to an outcome so that
                                                    // SetupGroup can route it.
                                                    case DASHShapeType.IBITDecisionShape:
                                                    case DASHShapeType.DataDecisionShape:
                                                    case DASHShapeType.UserDecisionShape:
                                                    case DASHShapeType.ScriptDecisionShape:
                                                        PathNode failPath = node.AddPathNode(DASH.PathType.Fail, triggeredAction);
                                                        node.AddPathNode(DASH.PathType.Pass, triggeredAction);
                                                        // The action's own OutcomeID is tried first. For an
                                                        // action that is not after-fail, it may match no
                                                        // outcome.
                                                        NextOutcome failNextStep = afterFailOutcomes.Find(o => o.OutcomeID == triggeredAction.OutcomeID);

                                                        // The fallback claims the first outcome not yet
                                                        // processed and marks it, so no outcome is claimed
                                                        // twice by this route.
                                                        if (failNextStep == null)
                                                        {
                                                            foreach (var no in afterFailOutcomes)
                                                            {
                                                                if (!no.IsProcessed)
                                                                {
                                                                    failNextStep = no;
                                                                    no.IsProcessed = true;
                                                                    break;
                                                                }
                                                            }
                                                        }

                                                        // With no outcome left, the Fail path has no
                                                        // OutcomeID set here, and SetupGroup sends it to
                                                        // nextSectionStart.
                                                        if (failPath != null && failNextStep != null)
                                                        {
                                                            failPath.OutcomeID = failNextStep.OutcomeID;
                                                            failPath.ImportID = failNextStep.OutcomeName;
                                                        }
                                                        break;

                                                    // Subfunction shapes get a Next path or a Fail/Pass
                                                    // pair according to their own path type; any other
                                                    // path type gets none.
                                                    case DASHShapeType.SubFunctionShape:
                                                        SubfunctionNode sn = node as SubfunctionNode;
                                                        if (sn != null)
                                                        {
                                                            switch (sn.PathType)
                                                            {
                                                                case DASHPathType.next:
                                                                    node.AddPathNode(DASH.PathType.Next, triggeredAction);
                                                                    break;

                                                                case DASHPathType.binary:
                                                                    node.AddPathNode(DASH.PathType.Fail, triggeredAction);
                                                                    node.AddPathNode(DASH.PathType.Pass, triggeredAction);
                                                                    break;
                                                            }
                                                        }
                                                        break;
                                                }
                                            // Copies keep template order within the group, which
                                            // is the order SetupGroup appends and chains them.
                                            targetCollection.Add(node);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Linear search in list order by Guid; the first match is returned, or null when there is
        /// none.
        /// </summary>
        public DASH_Shape FindShapeByName(Guid name)
        {
            foreach (DASH_Shape n in _list)
            {
                if (n.Name.Equals(name))
                    return n;
            }
            return null;
        }

        /// <summary>
        /// Pairs the step an outcome leads to with the path node that reaches it; SetupGroup
        /// records it only for the by-test group.
        /// </summary>
        private class SubfunctionCall
        {
            public SubfunctionCall(AbstractStep nextStep, PathNode callingNode)
            {
                NextStep = nextStep;
                CallingNode = callingNode;
            }
            public AbstractStep NextStep { get; set; }
            public PathNode CallingNode { get; set; }
        }

        /// <summary>
        /// One pass or fail branch: its outcome id and name, the shapes triggered on it, the step
        /// that follows it, and whether a path has already claimed it.
        /// </summary>
        private class NextOutcome
        {
            public NextOutcome(int outcomeID, string outcomeName, AbstractStep step)
            {
                OutcomeID = outcomeID;
                OutcomeName = outcomeName;
                // Every outcome owns its own shape collection, and GetShapesByType adds that
                // branch's copied shapes to it.
                Shapes = [];
                Step = step;
            }

            public SubfunctionCall SubfunctionCall { get; set; }
            public int OutcomeID { get; set; }
            public string OutcomeName { get; set; }
            public DASH_ShapeCollection Shapes { get; private set; }
            public AbstractStep Step { get; set; }
            public bool IsProcessed { get; set; }
            private PathNode LastOutcomeNode { get; set; }
        }
    }
}
