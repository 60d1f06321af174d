/*
 * Tests for the DASH conversion and the DASH node types. Conversion tests build a strategy whose
 * primary procedure holds one detection step. They run DASHConverter2.ParseDesignTODASHShapes
 * before WriteXml and inspect the node lists under LocalSubfunctions. Other tests save single
 * shapes through ProjectWriter and ProjectReader, or read them through MlReader, and check that
 * names, paths and path types survive. The rest check change tracking, where SetOriginalValues is
 * followed by an edit, plus subfunction lookup by name and the outcome switch built for a step
 * with several failing outcomes.
 */
using System.Text;
using System.Xml;
using System.Xml.Linq;
using EVRALIX.DataConverters.DASH;
using EVRALIX.DataConverters.DASH.eXpressML;
using EVRALIX.Project;
using EVRALIX.Project.Diagnostics;
using EVRALIX.Project.Tests;
using EVRALIX.Project.Tests.Implement;
using EVRALIX.Project.Tests.Implement.Details;
using EVRALIX.Project.Types;
using EVRALIX.Serialization;
using EVRALIX.Workbench;
using EVRALIX.Xml;
using Xunit;

namespace DesignViewer.Tests.DataConverters;

public class DASHConverter2Tests
{
    /// <summary>A design with one primary procedure whose detection step runs the test.</summary>
    private static ProjectData DesignWithDetectionTest(Test test)
    {
        // The step gets ID 1 and runs the given test.
        DiagnosticStep step = DiagnosticStep.CreateTestStep(1, "Check pressure", test);
        // The step is marked as a detection test to match its place in DetectionSteps below.
        step.IsDetectionTest = true;
        var procedure = new DiagnosticProcedure();
        procedure.DetectionSteps.Add(step);
        var strategy = new DiagnosticStrategy();
        strategy.PrimaryProcedures.Add(procedure);
        var design = new ProjectData();
        design.DiagnosticStrategies.Add(strategy);
        return design;
    }

    /// <summary>Converts the design for the diagnostic "Hydraulic Check" and returns the written XML.</summary>
    private static XElement ConvertToXml(ProjectData design)
    {
        // The diagnostic name becomes the root element's Name attribute, as the first conversion
        // test asserts.
        var diagnostic = new WorkbenchDiagnostic { Name = "Hydraulic Check" };
        diagnostic.Design = design;
        var converter = new DASHConverter2(diagnostic, design);
        // The shapes must be parsed before WriteXml, which writes what this call built.
        converter.ParseDesignTODASHShapes();
        var xml = new StringBuilder();
        using (XmlWriter writer = XmlWriter.Create(xml))
            converter.WriteXml(writer);
        // The written text is parsed back so the tests can query the root element with LINQ to
        // XML.
        return XDocument.Parse(xml.ToString()).Root!;
    }
    [Fact]
    public void DesignIsConvertedToLinkedNodeLists()
    {
        var test = new Test(true) { ID = 5, Name = "Pressure test" };
        ProjectData design = DesignWithDetectionTest(test);

        XElement root = ConvertToXml(design);
        Assert.Equal("Hydraulic Check", (string?)root.Attribute("Name"));
        // One list is expected for the procedure and one for the subfunction its detection step
        // calls.
        List<XElement> lists = root.Element("LocalSubfunctions")!.Elements("node_list").ToList();
        // The procedure's sequence calls the subfunction made for its detection test.
        Assert.Equal(2, lists.Count);
        // The function name is the test name with its space turned into an underscore, so
        // "Pressure test" becomes "Pressure_test".
        Assert.Contains(lists[0].Elements("node"), n => (string?)n.Attribute("type") == "SubFunctionShape"
            && (string?)n.Attribute("function") == "Pressure_test");
        foreach (XElement list in lists)
        {
            // Every path leads to a node of the same subfunction.
            var names = list.Elements("node").Select(n => (string?)n.Attribute("name")).ToHashSet();
            // The text of each path element is a node name, and it must be found among the nodes
            // of the same list.
            foreach (XElement path in list.Descendants("path"))
                Assert.Contains(path.Value, names);
        }
    }

    [Fact]
    public void SavedShapeKeepsItsPathsWhenLoaded()
    {
        var calling = new PathNode(PathType.Next);
        // The path is passed by ref into the constructor, and its target is set only afterwards.
        // The loaded path still carries that target, so the shape saw the later change.
        var shape = new CommitActionsNode(3, ref calling);
        Guid target = Guid.NewGuid();
        // A fresh Guid makes the compared target unique to this run.
        calling.NextNodeID = target;

        var stream = new MemoryStream();
        using (var writer = new ProjectWriter(stream, Encoding.UTF8))
        {
            writer.WriteObject(shape);
            // The writer is flushed and the stream rewound, so the reader starts at the first
            // written byte while the writer is still open.
            writer.Flush();
            stream.Position = 0;
            var loaded = new ProjectReader(stream, Encoding.UTF8).ReadObject<CommitActionsNode>();

            Assert.Equal(shape.Name, loaded.Name);
            // NodeID comes from the constructor argument 3.
            Assert.Equal(3, loaded.NodeID);
            PathNode path = Assert.Single(loaded.NextNodes);
            Assert.Equal(PathType.Next, path.PathType);
            Assert.Equal(target, path.NextNodeID);
        }
    }

    [Fact]
    public void SavedSubfunctionNodeKeepsItsPathType()
    {
        // The binary path type is set so the test can check that a value other than the
        // constructor's survives the save.
        var shape = new SubfunctionNode("Pressure_test", 3) { PathType = DASHPathType.binary };

        var stream = new MemoryStream();
        using (var writer = new ProjectWriter(stream, Encoding.UTF8))
        {
            writer.WriteObject(shape);
            writer.Flush();
            stream.Position = 0;
            var loaded = new ProjectReader(stream, Encoding.UTF8).ReadObject<SubfunctionNode>();

            Assert.Equal(DASHPathType.binary, loaded.PathType);
        }
    }

    [Fact]
    public void MaintenanceLinkNodeKeepsItsNotesAndPathsInsideTheNode()
    {
        var shape = new AddMaintenanceLinkNode { Name = Guid.NewGuid(), Notes = "Replace seal" };
        // AddPathNode returns the new path, whose target is set in the same statement.
        shape.AddPathNode(PathType.Next).NextNodeID = Guid.NewGuid();

        var xml = new StringBuilder();
        using (XmlWriter writer = XmlWriter.Create(xml))
        {
            // The node is written inside a wrapper element so the output has a single root to
            // parse.
            writer.WriteStartElement("node_list");
            shape.WriteDASHNode(writer);
            writer.WriteEndElement();
        }

        XElement node = Assert.Single(XDocument.Parse(xml.ToString()).Root!.Elements("node"));
        // Notes are written as a child element of the node, and the one path also sits inside the
        // node.
        Assert.Equal("Replace seal", (string?)node.Element("Notes"));
        Assert.Single(node.Elements("path"));
    }

    [Fact]
    public void ImportedDecisionSwitchKeepsEachBranchValue()
    {
        Guid target = Guid.NewGuid();
        // The EQ branch carries its key, mask and compared value; the text of the DEFAULT branch
        // is the target node's Guid.
        string xml = "<DASH_DecisionSwitch>"
            + "<DecisionPath type='EQ' key='Status' bit_mask='FF'>0x12</DecisionPath>"
            + $"<DecisionPath type='DEFAULT'>{target}</DecisionPath>"
            + "</DASH_DecisionSwitch>";

        using var reader = new MlReader(XmlReader.Create(new StringReader(xml)));
        DecisionSwitchNode node = reader.ReadClassData<DecisionSwitchNode>("DASH_DecisionSwitch");

        Assert.Equal(2, node.NextNodes.Count);
        var branch = Assert.IsType<DecisionPath>(node.NextNodes[0]);
        // The four branch fields are compared at once as a tuple.
        Assert.Equal(("Status", "FF", DecisionOperator.EQ, "0x12"), (branch.Key, branch.Mask, branch.Operator, branch.Value));
        // The DEFAULT branch's text becomes that path's NextNodeID.
        Assert.Equal(target, node.NextNodes[1].NextNodeID);
    }

    [Fact]
    public void EditedPassConditionsStillShowTheChangeAfterAReload()
    {
        var conditions = TestConditionCollection.ParseConditionsAttribute("<condition type='EQ' field_path='Number' value='5'/>");
        // SetOriginalValues records the parsed value "5" as the baseline before it is edited to
        // "6".
        conditions.SetOriginalValues();
        conditions.Single().Value = "6";

        var xml = new StringBuilder();
        using (XmlWriter writer = XmlWriter.Create(xml))
            conditions.WriteXml(writer, "pass_condition");
        // The written element is read back as a detail type by its element name; the third
        // argument is passed as null here.
        var loaded = MlReader.LoadDetailType<TestConditionCollection>("pass_condition", xml.ToString(), null!);

        Assert.Equal("6", loaded.Single().Value);
        // The reloaded collection still reports HasChanged, so the edit made after
        // SetOriginalValues survives a write and read.
        Assert.True(loaded.HasChanged);
    }

    [Fact]
    public void RenamedShapeReportsAChange()
    {
        var shape = new CommitActionsNode { Name = Guid.NewGuid() };
        // The first Guid becomes the baseline, and any later rename counts as a change.
        shape.SetOriginalValues();

        shape.Name = Guid.NewGuid();

        Assert.True(shape.HasChanged);
        // Both change checks are asserted; IsChanged is called with false.
        Assert.True(shape.IsChanged(false));
    }

    [Fact]
    public void AddingASubfunctionByAKnownNameFindsTheOneHeld()
    {
        var list = new DASH_SubfunctionSortedCollection();
        var held = new DASH_Subfunction { FunctionName = "Pressure_test" };
        // The first FindOrAdd stores this instance under its function name.
        list.FindOrAdd(held);

        Assert.Same(held, list.FindOrAdd(new DASH_Subfunction { FunctionName = "Pressure_test" }));
        // The list's items are groups themselves: exactly one group holding exactly the first
        // instance, so the duplicate was not stored.
        Assert.Same(held, Assert.Single(Assert.Single(list)));
    }

    [Fact]
    public void AfterTestActionDoesNotLeadBackToItself()
    {
        var test = new Test(true) { ID = 5, Name = "Pressure test" };
        ProjectData design = DesignWithDetectionTest(test);
        var details = new CustomDetails();
        details.DASHShapes.Add(new CommitActionsNode());
        design.TestActions.Add(new TestAction { ID = 1, Details = details });
        // The action is triggered after the test. ActionID "A1" is set alongside the numeric IDs
        // of the action and the trigger.
        test.Procedure!.Implementation.TriggeredActions.Add(new TriggeredAction { ID = 1, ActionID = "A1", Triggered = TriggeredType.AfterTest });

        XElement root = ConvertToXml(design);
        List<XElement> nodes = root.Element("LocalSubfunctions")!.Descendants("node").ToList();
        Assert.Contains(nodes, n => (string?)n.Attribute("type") == "CommitActionsShape");
        // No node may have a path whose text equals its own name, so no node points back at
        // itself.
        Assert.DoesNotContain(nodes, n => n.Elements("path").Any(p => p.Value == (string?)n.Attribute("name")));
    }

    [Fact]
    public void CustomActionShapesAreCopiedIntoTheConversionAsTheirOwnTypes()
    {
        var test = new Test(true) { ID = 5, Name = "Pressure test" };
        ProjectData design = DesignWithDetectionTest(test);
        var details = new CustomDetails();
        details.DASHShapes.Add(new ScriptDecisionNode { Function = "CheckValve" });
        details.DASHShapes.Add(new WaitForNode());
        // The action holds three different shapes, and each must come out with its own type
        // attribute.
        details.DASHShapes.Add(new SetAmbiguityNode());
        design.TestActions.Add(new TestAction { ID = 1, Details = details });
        test.Procedure!.Implementation.TriggeredActions.Add(new TriggeredAction { ID = 1, ActionID = "A1", Triggered = TriggeredType.AfterTest });

        XElement root = ConvertToXml(design);
        IEnumerable<string?> types = root.Element("LocalSubfunctions")!.Descendants("node").Select(n => (string?)n.Attribute("type"));
        Assert.Contains("ScriptDecisionShape", types);
        Assert.Contains("WaitForShape", types);
        Assert.Contains("SetAmbiguityShape", types);
    }

    [Fact]
    public void MultiOutcomeStepFailsToTheSwitchWhoseBranchesLeadToEachOutcomesStep()
    {
        var test = new Test(true) { ID = 5, Name = "Pressure test" };
        test.Procedure!.Outcomes.Add(new TestOutcome { ID = 1, Name = "Pass", IsPass = true });
        test.Procedure.Outcomes.Add(new TestOutcome { ID = 2, Name = "Low" });
        test.Procedure.Outcomes.Add(new TestOutcome { ID = 3, Name = "High" });
        DiagnosticStep step = DiagnosticStep.CreateTestStep(1, "Check pressure", test);
        // The fail steps are keyed by PriorStepOutcomeID, which matches the outcome names "Low"
        // and "High".
        step.NextFailSteps.Add(new DiagnosticStep { ID = 2, Name = "Check pump", PriorStepOutcomeID = "Low" });
        step.NextFailSteps.Add(new DiagnosticStep { ID = 3, Name = "Check relief valve", PriorStepOutcomeID = "High" });
        ProjectData design = DesignWithDetectionTest(test);
        var converter = new DASHConverter2(new WorkbenchDiagnostic { Name = "Hydraulic Check", Design = design }, design);

        // The subfunction for this one step is built directly, without a full conversion.
        DASH_Subfunction sub = DASH_Subfunction.GetIndependentStepSubfunction(step, converter);

        var outcomeSwitch = Assert.Single(sub.Shapes.OfType<DecisionSwitchNode>());
        // The first SubfunctionNode is taken as the one that runs the test, and its Fail path must
        // lead to the switch.
        SubfunctionNode testNode = sub.Shapes.OfType<SubfunctionNode>().First();
        Assert.Equal(outcomeSwitch.Name, testNode.NextNodes.Single(p => p.PathType == PathType.Fail).NextNodeID);
        var targets = outcomeSwitch.NextNodes.Cast<DecisionPath>()
            .Select(p => (p.Value, sub.Shapes.OfType<SubfunctionNode>().SingleOrDefault(n => n.Name == p.NextNodeID)?.Function));
        // Each branch value is an outcome name, and its target calls the matching step by its
        // underscored name, such as "Check pump" becoming "Check_pump".
        Assert.Equal([("Low", "Check_pump"), ("High", "Check_relief_valve")], targets);
    }

    [Fact]
    public void ChangingASuspectUpdateSettingMarksTheConverterChanged()
    {
        var converter = new DASHConverter2();

        // Changing only one suspect update setting on a fresh converter must set UpdateRequired.
        converter.SuspectUpdateSettings.FaultCodeAttribute = "Fault code";

        Assert.True(converter.UpdateRequired);
    }
}
