/*
 * Represents one diagnostic test in a project design. It holds ID references to its procedure,
 * group and locations, along with coverage lists, attributes, state settings and an optional
 * appearance. Name, Description and Prompt pass through to the attached TestProcedure and read as
 * empty when there is none. The object is loaded from three sources: the binary project format
 * (Read/Write), an embedded format that carries procedure text inline and is only written for a
 * WorkbenchDiagnostic context, and XML child nodes fed one at a time to Import. GetProcedureText
 * renders a readable RTF summary from the design, and static helpers keep ID-sorted test lists and
 * order tests by name.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.RegularExpressions;

using EVRALIX.Common;
using EVRALIX.Enums;
using EVRALIX.Serialization;
using EVRALIX.Workbench;
using EVRALIX.Project.Design;
using EVRALIX.Project.Types;
using EVRALIX.Project.Info;
using EVRALIX.Project.IDs;
using EVRALIX.Project.Scripting;
using EVRALIX.Utility;
using EVRALIX.Xml;
using EVRALIX.Rtf;

namespace EVRALIX.Project.Tests
{
    public class Test : IDSISerializer, IID, IXmlReader, IComparable<Test>, IInfoObject, IAttr, IScriptedObject, IDSIEmbeddedSerializer
    {
        public Test() { }

        /// <summary>
        /// Marks the test as in sequence; with procedureInit false, Procedure stays null, so Name,
        /// Description and Prompt read as empty and their setters do nothing until a procedure is
        /// assigned.
        /// </summary>
        public Test(bool procedureInit)
        {
            InSequence = true;
            if (procedureInit)
                Procedure = new TestProcedure();
        }

        /// <summary>
        /// Delegates to Procedure: reading gives an empty string and writing is silently dropped
        /// while Procedure is null. Description and Prompt below follow the same rule.
        /// </summary>
        public virtual string Name
        {
            [DebuggerStepThrough()]
            get
            {
                if (Procedure == null)
                    return string.Empty;
                else
                    return Procedure.Name;
            }

            [DebuggerStepThrough()]
            set
            {
                if (Procedure != null)
                    Procedure.Name = value;
            }
        }

        public virtual string Description
        {
            [DebuggerStepThrough()]
            get
            {
                if (Procedure == null)
                    return string.Empty;
                else
                    return Procedure.Description;
            }

            [DebuggerStepThrough()]
            set
            {
                if (Procedure != null)
                    Procedure.Description = value;
            }
        }

        public virtual string Prompt
        {
            [DebuggerStepThrough()]
            get
            {
                if (Procedure == null)
                    return string.Empty;
                else
                    return Procedure.Prompt;
            }

            [DebuggerStepThrough()]
            set
            {
                if (Procedure != null)
                    Procedure.Prompt = value;
            }
        }

        public virtual int ID { get; set; }

        /// <summary>
        /// Only this number is restored by the binary Read; Procedure itself is not rebuilt there,
        /// so the pass-through properties stay empty after a binary load.
        /// </summary>
        public virtual int TestProcedure_ID { get; set; }

        public virtual string Instance_ID { get; set; } = string.Empty;

        public virtual string TestProgram { get; set; } = string.Empty;

        /// <summary>
        /// The private setter keeps this list instance fixed; Read and Import fill it rather than
        /// replacing it, and GetProcedureText uses it only when Appearance is null.
        /// </summary>
        public List<Location> Locations { get; private set; } = new List<Location>();

        public List<Coverage> Coverages { get; private set; } = new List<Coverage>();

        public int TestGroup_ID { get; set; } = 0;

        /// <summary>
        /// When set, its Locations take precedence over the test's own Locations in
        /// GetProcedureText.
        /// </summary>
        public TestAppearance Appearance { get; set; } = null;

        public TestProcedure? Procedure { get; set; }

        public bool IsMultiOutcomeTest
        {
            get
            {
                // False whenever no procedure is attached.
                return Procedure != null && Procedure.IsMultiOutcomeTest;
            }
        }

        public virtual ProjectData ParentDesign { get; set; } = null;

        /// <summary>
        /// Read by ToString and WriteEmbeddedFormat for the name and description; it is not part of
        /// the binary Read/Write layout.
        /// </summary>
        private TestDetails? _testDetails = null;

        public TestDetails? TestDetails
        {
            set
            {
                _testDetails = value;
            }
            get
            {
                return _testDetails;
            }
        }

        public StateSettings StateSettings { get; private set; } = new StateSettings();

        public AttributeCollection Attributes { get; private set; } = new AttributeCollection();

        public ScriptedObjectObjectScriptCollection Scripts { get; private set; } = new ScriptedObjectObjectScriptCollection();

        public bool IsUsed { get; set; } = false;

        public bool IsDetectionTest { get; set; } = false;

        /// <summary>
        /// Returns RTF text with Tahoma and Wingdings in the font table, or an empty string when
        /// design or Procedure is null. A non-empty procedure description takes priority: each of
        /// its lines becomes a justified paragraph, and no coverage or location text is added. Only
        /// when the description is empty does the test type choose what is rendered.
        /// </summary>
        public string GetProcedureText(ProjectData design)
        {
            if (design == null)
                return string.Empty;

            if (Procedure == null)
                return string.Empty;

            RtfDocument doc = new RtfDocument(RtfCodePage.Ansi);
            doc.FontTable.Add(new RtfFont("Tahoma"));
            doc.FontTable.Add(new RtfFont("Wingdings"));
            StringBuilder LocationString = new StringBuilder();

            RtfParagraphFormatting rtfParagraphFormatting = new RtfParagraphFormatting(10.25f, RtfTextAlign.Justified);
            RtfParagraphFormatting rtfParagraphFormattingList = new RtfParagraphFormatting(10.25f, RtfTextAlign.Left);

            if (Procedure.Description.Length > 0)
            {
                // Splits on CRLF into at most 1000 non-empty pieces, with the last piece keeping
                // any remainder. Text that uses bare LF comes back as one piece containing '\n',
                // so it is split again on LF; for example, "a\nb" yields the two paragraphs "a"
                // and "b".
                string[] lines = Procedure.Description.Split(new string[] { "\r\n" }, 1000, StringSplitOptions.RemoveEmptyEntries);
                if (lines.Length == 1 && lines[0].Contains('\n'))
                {
                    lines = lines[0].Split(new char[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
                }
                foreach (string line in lines)
                {
                    RtfFormattedParagraph paragraph = new RtfFormattedParagraph(rtfParagraphFormatting);
                    RtfFormattedText rtfLocationsText = new RtfFormattedText(line, RtfCharacterFormatting.Plain);
                    paragraph.Contents.Add(rtfLocationsText);
                    doc.Contents.Add(paragraph);
                }
            }
            else
            {
                // build a string for each with the part of the title it needs then the ToText() from rtfWriter.
                List<Location> locations;

                // Group and Hierarchical tests are rendered with the procedure's ComplexTextType;
                // every other type is used as it stands.
                TestType specified_type = Procedure.TestType == TestType.Group || Procedure.TestType == TestType.Hierarchical ? Procedure.ComplexTextType : Procedure.TestType;

                if (Appearance != null)
                    locations = Appearance.Locations;
                else
                    locations = Locations;

                // Types without a case add nothing here, so the returned document can have no
                // paragraphs.
                switch (specified_type)
                {
                    // Signature layout: a "Check:" heading, one bullet per covered function or
                    // failure mode, then a line such as "At Location: A, B."
                    case TestType.Signature:
                        {
                            RtfFormattedParagraph paragraph = new RtfFormattedParagraph(rtfParagraphFormattingList);
                            paragraph.Contents.Add(new RtfFormattedText("Check:"));
                            doc.Contents.Add(paragraph);
                            AddRtfCoverage(doc, design);
                            LocationString.Append("At Location: ");
                            AddRtfLocation(LocationString, doc, design, locations);
                        }
                        break;

                    // These types show only the location line, for example "Test at: A, B.", with
                    // no coverage list.
                    case TestType.Operational:
                    case TestType.UserInitiated:
                    case TestType.Probe:
                        LocationString.Append("Test at: ");
                        AddRtfLocation(LocationString, doc, design, locations);
                        break;

                    // Inspection layout: an "Inspect:" heading followed by the coverage bullets,
                    // with no location line.
                    case TestType.Inspection:
                        {
                            RtfFormattedParagraph paragraph = new RtfFormattedParagraph(rtfParagraphFormattingList);
                            paragraph.Contents.Add(new RtfFormattedText("Inspect:"));
                            doc.Contents.Add(paragraph);
                            AddRtfCoverage(doc, design);
                        }
                        break;
                }
            }

            RtfWriter rtfWriter = new RtfWriter();
            return rtfWriter.ToText(doc);
        }

        /// <summary>
        /// Appends the location names, comma-separated and ending in a period, to whatever prefix
        /// the caller already put in builder, then adds the result as one left-aligned paragraph.
        /// Each location ID is looked up in the design collection that matches its LocationType.
        /// With the prefix "Test at: " and locations named A and B, the paragraph reads "Test at:
        /// A, B."; with an empty list it reads "Test at: ."
        /// </summary>
        private static void AddRtfLocation(StringBuilder builder, RtfDocument document, ProjectData design, List<Location> locations)
        {
            int count = 0;
            String locationName = string.Empty;

            foreach (Location loc in locations)
            {
                switch (loc.LocationType)
                {
                    case LocationType.IoObject:
                        IoObject? iof = design.IoObjects.Find(loc.ID);
                        if (iof != null)
                            locationName = iof.Name;
                        break;

                    case LocationType.Item:
                        Item? item = design.Items.Find(loc.ID);
                        if (item != null)
                            locationName = item.Name;
                        break;

                    case LocationType.ItemObject:
                        IItemObject? io = design.FindItemOrObjectByID(loc.ID);
                        if (io != null)
                            locationName = io.Name;
                        break;

                    case LocationType.Net:
                        EVRALIX.Project.Design.Net? net = design.Nets.Find(loc.ID);
                        if (net != null)
                            locationName = net.Name;
                        break;

                    default:
                        break;
                }

                // A separator goes before every name except the first.
                if (count > 0)
                    builder.Append(", ");

                builder.Append(locationName);
                count++;
            }
            builder.Append('.');
            RtfFormattedParagraph paragraph = new RtfFormattedParagraph(new RtfParagraphFormatting(10.25f, RtfTextAlign.Left));
            paragraph.Contents.Add(new RtfFormattedText(builder.ToString(), RtfCharacterFormatting.Plain));
            document.Contents.Add(paragraph);
        }

        /// <summary>
        /// Adds one indented bullet paragraph for each function and each failure mode referenced by
        /// every coverage whose type is not Fail. Within a coverage, functions come before failure
        /// modes. IDs not found in the design are skipped, so they produce no paragraph.
        /// </summary>
        private void AddRtfCoverage(RtfDocument document, ProjectData design)
        {
            RtfFormattedParagraph paragraph;
            RtfParagraphFormatting rtfParagraphFormattingList = new RtfParagraphFormatting(10.25f, RtfTextAlign.Left);

            foreach (Coverage coverage in Coverages)
            {
                if (coverage.CoverageType != CoverageType.Fail)
                {
                    int iCount = 0;
                    foreach (int fcnID in coverage.TestFunction_IDs)
                    {
                        Function? pFunction = design.Functions.Find(fcnID);
                        if (!pFunction.IsNull())
                        {
                            paragraph = new RtfFormattedParagraph(rtfParagraphFormattingList);

                            // Three text forms depend on the parent: the bare name when there is
                            // no parent, "F on Item P" for an Item parent, and "F on Object O of
                            // Item P" for an ItemObject, using "<Unknown>" when the object has no
                            // parent item.
                            if (pFunction!.ParentItemObject == null)
                            {
                                paragraph.Contents.Add(new RtfFormattedText("    "));
                                paragraph.Contents.Add(new RtfFormattedText("▪"));
                                paragraph.Contents.Add(new RtfFormattedText($" {pFunction.Name}"));
                            }
                            else if (pFunction.ParentItemObject is Item)
                            {
                                paragraph.Contents.Add(new RtfFormattedText("    "));
                                paragraph.Contents.Add(new RtfFormattedText("▪"));
                                paragraph.Contents.Add(new RtfFormattedText($" {pFunction.Name} on Item {pFunction.ParentItemObject!.Name}"));
                            }
                            else
                            {
                                ItemObject? item_obj = pFunction.ParentItemObject as ItemObject;
                                if (item_obj != null)
                                {
                                    paragraph.Contents.Add(new RtfFormattedText("    "));
                                    paragraph.Contents.Add(new RtfFormattedText("▪"));
                                    paragraph.Contents.Add(new RtfFormattedText($" {pFunction.Name} on Object {item_obj.Name} of Item {item_obj.ParentItem?.Name ?? "<Unknown>"}"));
                                }
                            }
                            document.Contents.Add(paragraph);
                            iCount++;
                        }
                    }

                    foreach (int fcnID in coverage.TestFailureMode_IDs)
                    {
                        FailureMode? pFailureMode = design.FailureModes.Find(fcnID);
                        if (!pFailureMode.IsNull())
                        {
                            paragraph = new RtfFormattedParagraph(rtfParagraphFormattingList); ;

                            // Failure modes use the same three parent forms as functions, with the
                            // indent and bullet written as a single run.
                            if (pFailureMode!.ParentItemObject == null)
                            {
                                paragraph.Contents.Add(new RtfFormattedText("    ▪"));
                                paragraph.Contents.Add(new RtfFormattedText($" {pFailureMode.Name}"));
                            }
                            else if (pFailureMode.ParentItemObject is Item)
                            {
                                paragraph.Contents.Add(new RtfFormattedText("    ▪"));
                                paragraph.Contents.Add(new RtfFormattedText($" {pFailureMode.Name} on Item {pFailureMode.ParentItemObject!.Name}"));
                            }
                            else
                            {
                                ItemObject? item_obj = pFailureMode.ParentItemObject as ItemObject;
                                if (item_obj != null)
                                {
                                    paragraph.Contents.Add(new RtfFormattedText("    ▪"));
                                    paragraph.Contents.Add(new RtfFormattedText($" {pFailureMode.Name} on Object {item_obj.Name} of Item {item_obj.ParentItem?.Name ?? "<Unknown>"}"));
                                }
                            }
                            document.Contents.Add(paragraph);
                            iCount++;
                        }
                    }
                }
            }
        }

        public double TestProbability { get; set; } = 0.0;

        /// <summary>
        /// Not stored by Write or read by Read; the bool constructor and every binary Read set it
        /// to true.
        /// </summary>
        public bool InSequence
        {
            [DebuggerStepThrough()]
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            get
            {
                return inSequence;
            }

            [DebuggerStepThrough()]
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            set
            {
                inSequence = value;
            }
        }

        public List<Test> SameNameTests { get; private set; } = new List<Test>();

        /// <summary>
        /// Version written by Write. Read accepts older streams and skips the fields each one
        /// lacks: 101 added TestProgram, 102 StateSettings and 103 Instance_ID.
        /// </summary>
        private static readonly Int16 FILEVER = 103;

        private static readonly Int16 EmbeddedFILEVER = 103;

        /// <summary>
        /// Written ahead of the parameter list by WriteTestParameters; ReadEmbeddedFormat reads it
        /// only to move past it.
        /// </summary>
        private static readonly Int16 TestParametersEmbeddedFILEVER = 100;

        private bool inSequence = true;

        /// <summary>
        /// The field order must mirror Write exactly. In a stream older than 103, the fields the
        /// version gates below skip are not read and keep whatever values the object already holds.
        /// </summary>
        public void Read(ProjectReader reader)
        {
            Int16 ver = reader.ReadInt16();
            ID = reader.ReadInt32();
            TestProcedure_ID = reader.ReadInt32();
            reader.ReadList(Locations);
            reader.ReadList(Coverages);
            reader.ReadClassData(Attributes);
            TestGroup_ID = reader.ReadInt32();

            Appearance = reader.ReadObject<TestAppearance>();

            TestProbability = reader.ReadDouble();

            if (ver >= 101)
            {
                TestProgram = reader.ReadString()!;
            }

            if (ver >= 102)
            {
                reader.ReadClassData(StateSettings);
            }
            if (ver >= 103)
            {
                Instance_ID = reader.ReadString()!;
            }

            // InSequence has no stored value, so every binary load resets it to true.
            InSequence = true;
        }

        /// <summary>
        /// Always writes the newest layout, which Read handles under its version-103 branch. The
        /// returned total adds the lengths the writer reports for lists, objects and strings to a
        /// constant; the primitive writes add nothing to the sum.
        /// </summary>
        public int Write(ProjectWriter writer)
        {
            writer.Write(FILEVER);
            writer.Write(ID);
            writer.Write(TestProcedure_ID);
            int length = writer.WriteList(Locations);
            length += writer.WriteList(Coverages);
            length += writer.WriteObject(Attributes);
            writer.Write(TestGroup_ID);
            length += writer.WriteObject(Appearance);
            writer.Write(TestProbability);
            length += writer.WriteString(TestProgram);
            length += writer.WriteObject(StateSettings);
            length += writer.WriteString(Instance_ID);
            return 23 + length;
        }

        /// <summary>
        /// Reads the layout WriteEmbeddedFormat produces and replaces Procedure with a new
        /// TestProcedure built from the inline strings. Object-initializer assignments run in
        /// source order, so the reads line up with the writer's order: external ID, name,
        /// description, execution environment and locator. The name and description written from
        /// TestDetails end up in the procedure here.
        /// </summary>
        public void ReadEmbeddedFormat(ProjectReader reader)
        {
            short ver = reader.ReadInt16();
            ID = reader.ReadInt32();

            Procedure = new TestProcedure()
            {
                ID = TestProcedure_ID,
                String_Ext_ID = reader.ReadString()!,
                Context = string.Empty,
                Name = (Name = reader.ReadString()!),
                Description = reader.ReadString()!,
                ExecutionEnvironment = reader.ReadString()!,
                Locator = reader.ReadString()!,
            };
            reader.ReadEmbeddedClassData(Attributes);
            // Parameters come framed like an embedded object with their own version, as
            // WriteTestParameters writes them.
            if (reader.ReadBoolean())
            {
                // Version of the parameter block, read only to advance the stream.
                reader.ReadInt16();
                reader.ReadEmbeddedList(Procedure.Parameters); // reads in the dummy data to compare to for embedded format.
            }
            reader.ReadEmbeddedClassData(Procedure.Outcomes);
            TestGroup_ID = reader.ReadInt32();
            // The same version gates as the binary Read apply to the trailing fields.
            if (ver >= 101)
            {
                TestProgram = reader.ReadString()!;
            }
            if (ver >= 102)
            {
                reader.ReadClassData(StateSettings);
            }
            if(ver >= 103)
            {
                Instance_ID = reader.ReadString()!;
            }
        }

        /// <summary>
        /// Throws InvalidOperationException unless the writer's Context is a WorkbenchDiagnostic.
        /// Name and description are taken from TestDetails rather than Procedure, and when
        /// Procedure or TestDetails is null the null values are passed to WriteString as they are.
        /// </summary>
        public int WriteEmbeddedFormat(ProjectWriter writer)
        {
            writer.Write(EmbeddedFILEVER);
            if (writer.Context is not WorkbenchDiagnostic)
                throw new InvalidOperationException("Embedded format can only be written in the context of a WorkbenchDiagnostic.");
            writer.Write(ID);
            int length = writer.WriteString(Procedure?.String_Ext_ID);
            length += writer.WriteString(TestDetails?.Name);
            length += writer.WriteString(TestDetails?.Description);
            length += writer.WriteString(Procedure?.ExecutionEnvironment);
            length += writer.WriteString(Procedure?.Locator);
            length += writer.WriteEmbeddedObject(Attributes);
            // The parameters are written through this callback so they are framed like an embedded
            // object, which matches the block ReadEmbeddedFormat reads.
            ProjectWriter.WriteData writeData = WriteTestParameters;
            length += writer.WriteEmbeddedDataAsObject(writeData);
            length += writer.WriteEmbeddedObject(Procedure?.Outcomes);
            writer.Write(TestGroup_ID);
            length += writer.WriteString(TestProgram);
            length += writer.WriteObject(StateSettings);
            length += writer.WriteString(Instance_ID);
            return 23 + length;
        }

        /// <summary>
        /// Writes the parameter version, then the procedure's parameters, or an empty list when no
        /// procedure is attached. The result is 2 for the Int16 version plus the list length.
        /// </summary>
        private int WriteTestParameters(ProjectWriter writer)
        {
            writer.Write(TestParametersEmbeddedFILEVER);
            int length = writer.WriteEmbeddedList(Procedure?.Parameters ?? new List<EVRALIX.Project.Types.Parameter>());
            return 2 + length;
        }

        #region ICompact Members

        /// <summary>
        /// Returns the first coverage of the given type, or null if none matches; PassCoverage and
        /// FailCoverage are shortcuts built on this lookup.
        /// </summary>
        public Coverage FindCoverageByType(CoverageType type)
        {
            for (int i = 0; i < Coverages.Count; i++)
            {
                if (Coverages[i].CoverageType == type)
                    return Coverages[i];
            }
            return null;
        }

        public Coverage PassCoverage
        {
            get
            {
                return this.FindCoverageByType(CoverageType.Pass);
            }
        }

        public Coverage FailCoverage
        {
            get
            {
                return this.FindCoverageByType(CoverageType.Fail);
            }
        }

        #endregion

        #region Object Overrides

        /// <summary>
        /// Uses the first available label: a non-default TestDetails name, then the procedure name
        /// (even if it is empty), then a list built from location kinds and raw IDs such as "Test
        /// at Locations: Item 12;Net 40", and finally "Test: " followed by the ID. A location type
        /// not in the switch contributes only its number.
        /// </summary>
        public override string ToString()
        {
            if (TestDetails != null && !TestDetails.DefaultName)
                return TestDetails.Name;
            else
            if (!Procedure.IsNull())
                return Procedure!.Name;
            if (Locations.Count > 0)
            {
                StringBuilder builder = new StringBuilder();

                for (int i = 0; i < Locations.Count; i++)
                {
                    if (builder.Length > 0)
                        builder.Append(';');

                    switch (Locations[i].LocationType)
                    {
                        case LocationType.IoObject:
                            builder.Append("IO Flag ");
                            break;

                        case LocationType.Item:
                            builder.Append("Item ");
                            break;

                        case LocationType.ItemObject:
                            builder.Append("Object ");
                            break;

                        case LocationType.Net:
                            builder.Append("Net ");
                            break;
                    }

                    builder.Append(Locations[i].ID);
                }

                return "Test at Locations: " + builder?.ToString();
            }

            return "Test: " + ID.ToString();
        }

        #endregion

        /// <summary>
        /// Inserts test into a list kept in ascending ID order, unless a test with the same ID is
        /// already present. It uses a lower-bound binary search, so the list must already be sorted
        /// by ID for the result to stay sorted.
        /// </summary>
        public static void AddToTestListAsRequired(List<Test> Tests, Test test)
        {
            // This method was munted from EVRALIX.Compression.SortedIntList.Add_ID();
            // This class uses the same method as SortedIntList to speed things up.
            int testID = test.ID;

            int index = 0, lowerBound = 0;

            int upperBound = Tests.Count;

            int count = upperBound;

            while (index < count)
            {
                // Subtraction binds tighter than the shift, so this is the midpoint of the range
                // from index up to count. Example with IDs 2, 5, 9 and a new ID 7: midpoint 1
                // holds 5, which is below 7, so index becomes 2; midpoint 2 holds 9, so count
                // becomes 2; the loop ends at index 2 and 7 is inserted before 9.
                lowerBound = index + (count - index >> 1);

                if (Tests[lowerBound].ID < testID)
                    index = lowerBound + 1;
                else
                    count = lowerBound;
            }

            // Check Index is in bounds and if present return - no need to add if present.
            if (index < upperBound && Tests[index].ID == testID)
                return;

            // check index again is in bounds and if not at upper bound of list add to end of arrray. Otherwise add to correct place in arrray.
            if (index >= upperBound)
                Tests.Add(test);
            else
                Tests.Insert(index, test);
        }

        #region IXmlReader Members

        /// <summary>
        /// Handles one child node of a test element and returns false for names it does not
        /// recognise, leaving them to the caller. Text IDs are turned into integer IDs through the
        /// main loader's tables, and become 0 when there is no main loader. Location, Coverage and
        /// Test_Attribute nodes append, so repeated nodes accumulate, while StateSettings is filled
        /// in place.
        /// </summary>
        bool IXmlReader.Import(MlReader reader, string NodeName)
        {
            if (NodeName.Equals("Test_ID"))
            {
                ID = ProjectLoader.MainLoader?.SortedTestIDs.FindorAddID(reader.ReadTextNodeValue(NodeName) ?? string.Empty) ?? 0;
            }
            else if (NodeName.Equals("TestProcedure_ID"))
            {
                TestProcedure_ID = ProjectLoader.MainLoader?.SortedTestProcedureIDs.FindorAddID(reader.ReadTextNodeValue(NodeName) ?? string.Empty) ?? 0;
            }
            else if (NodeName.Equals("TestProgram"))
            {
                TestProgram = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
            }
            else if (NodeName.Equals("Location"))
            {
                Locations.Add(reader.ReadClassData<Location>(NodeName));
            }
            else if (NodeName.Equals("Coverage"))
            {
                Coverages.Add(reader.ReadClassData<Coverage>(NodeName));
            }
            else if (NodeName.Equals("Test_Attribute"))
            {
                Attributes.Add(reader.ReadClassData<Project.Types.Attr>(NodeName));
            }
            else if (NodeName.Equals("TestGroup_ID"))
            {
                TestGroup_ID = ProjectLoader.MainLoader?.GetTestGroupID(reader.ReadTextNodeValue(NodeName) ?? string.Empty) ?? 0; // to be replaced with the Sorted ID's at the end.
            }
            else if (NodeName.Equals("Appearance"))
            {
                this.Appearance = reader.ReadClassData<TestAppearance>(NodeName);
            }
            else if (NodeName.Equals("StateSettings"))
            {
                reader.ReadObjectData(this.StateSettings, NodeName);
            }
            else if (NodeName.Equals("Instance_ID"))
            {
                Instance_ID = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
            }
            else
                return false;
            return true;
        }
        #endregion

        #region IComparable<Test> Members

        /// <summary>
        /// Compares the ID (for compacting the position of the Test)
        /// </summary>
        /// <param name="other"></param>
        /// <returns></returns>
        public int CompareTo(Test? other)
        {
            int left = ID;
            return left.CompareTo(other is not null ? other.ID : 0);
        }

        #endregion

        /// <summary>
        /// Compares the name of the test.
        /// </summary>
        /// <param name="t1"></param>
        /// <param name="t2"></param>
        /// <returns></returns>
        public static int CompareByName(Test? t1, Test? t2)
        {
            // Null tests sort after non-null ones, and blank or whitespace names sort after
            // non-blank ones; two nulls, or two blank names, compare equal. Only when both names
            // have text does the part-by-part comparison decide the order.
            if (t1 == null)
            {
                if (t2 == null)
                    return 0;
                else
                    return 1;
            }
            if (t2 == null)
                return -1;

            string t1name = t1.Name!;
            string t2name = t2.Name!;

            if (string.IsNullOrWhiteSpace(t1name))
            {
                if (string.IsNullOrWhiteSpace(t2name))
                    return 0;
                else
                    return 1; // means t2 name is bigger
            }

            if (string.IsNullOrWhiteSpace(t2name))
            {
                return -1; // means that t1's name is bigger.
            }

            // compare on a part by part basis
            return StringUtil.PartialCompare(t1name, t2name);
        }
    }
}
