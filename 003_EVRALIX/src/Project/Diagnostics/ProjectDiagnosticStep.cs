/*
 * Represents one step of a diagnostic tree and moves it between three stored forms: a full binary
 * record (Read/Write), DiagML XML nodes (Import, then ReaderPostProcessing), and a compact
 * embedded binary record (ReadEmbeddedFormat/WriteEmbeddedFormat, framed by
 * WriteEmbeddedDiagnosticStep). Each step holds one StepExecution, which is a test, a maintenance
 * procedure (fault group), a diagnostic procedure or an end, and several methods branch on its
 * ExecutionType. The static factories build a step with a matching execution and store the given
 * ID both as ID and as DiagMLID text. Test operations are re-sorted by substep number after a
 * binary read and after XML post-processing. GetDetectionStep and the embedded writer both follow
 * PriorStep links up the tree to relate a step to the step that led to it.
 */
using EVRALIX.Xml;
using EVRALIX.Project.IDs;
using EVRALIX.Project.Maintenance;
using EVRALIX.Project.Scripting;
using EVRALIX.Project.Tests;
using EVRALIX.Project.Types;
using EVRALIX.Project.Views;
using EVRALIX.Serialization;
using EVRALIX.Utility;
using SkiaSharp;
using System;
using System.Diagnostics.Contracts;
using System.IO;

namespace EVRALIX.Project.Diagnostics
{
    /// <summary>
    /// This is the result steps and extended steps from the EVRALIX.Xml.Diag Steps
    /// </summary>
    public class DiagnosticStep : AbstractStep, IDSISerializer, IXmlReader, IXmlReaderPostProcessing, IID, IDSIEmbeddedSerializer
    {
        #region Class Methods / Properties
        /// <summary>
        /// Type byte that leads an embedded record: 1 for a test step, 2 for a fault-group step.
        /// WriteEmbeddedDiagnosticStep writes the same values and picks 2 only for
        /// maintenance-procedure executions.
        /// </summary>
        private enum EmbeddedStepType
        {
            Test = 1,
            FaultGroup = 2,
        }

        /// <summary>
        /// Version short that Write puts first; Read consumes it before the ID.
        /// </summary>
        private static readonly short FILEVER = 100;
        // Embedded Format
        private static readonly short AbstractEmbeddedFILEVER = 100;
        /// <summary>
        /// Sub-record versions, each written at the start of its type-specific block in the
        /// embedded format; the embedded readers read these shorts and move past them.
        /// </summary>
        private static readonly short TestStepEmbeddedFILEVER = 100;
        private static readonly short DiagnosticProcedureStepEmbeddedFILEVER = 100;
        private static readonly short FaultGroupStepEmbeddedFILEVER = 100;
        #endregion

        #region Constructors
        /// <summary>
        /// Leaves every property at its initializer, so a fresh step has an EndExecution, empty
        /// strings and new collections, and a null FaultGroup.
        /// </summary>
        public DiagnosticStep() { }

        /// <summary>
        /// Builds a test step whose integer ID is also stored as DiagMLID text (id 12 gives "12"),
        /// with the test's name as the description. The TestExecution copies the test's ID and
        /// keeps the Test object, which GetAttributeValue later reads. The test must not be null,
        /// because its Name and ID are read.
        /// </summary>
        public static DiagnosticStep CreateTestStep(int id, string name, Test test)
        {
            DiagnosticStep testStepNew = new DiagnosticStep
            {
                ID = id,
                DiagMLID = id.ToString(),
                Name = name,
                Description = test.Name
            };
            TestExecution testExecution = new TestExecution
            {
                ID = test.ID,
                Test = test
            };
            testStepNew.Execution = testExecution;
            return testStepNew;
        }

        /// <summary>
        /// Behaves like the other overload, except that the caller supplies the description instead
        /// of the test's name.
        /// </summary>
        public static DiagnosticStep CreateTestStep(int id, string name, string description, Test test)
        {
            DiagnosticStep testStepNew = new DiagnosticStep
            {
                ID = id,
                DiagMLID = id.ToString(),
                Name = name,
                Description = description
            };
            TestExecution testExecution = new TestExecution
            {
                ID = test.ID,
                Test = test
            };
            testStepNew.Execution = testExecution;
            return testStepNew;
        }

        /// <summary>
        /// Builds a maintenance-procedure step around a new FaultGroup that resets all tests and
        /// only retests, with the restart button text. The execution copies the FaultGroup's ID as
        /// it stands right after construction. The group is also stored in FaultGroup, which
        /// GetAttributeValue uses for maintenance steps.
        /// </summary>
        public static DiagnosticStep CreateFaultGroupStep(int id, string name, string description, SuspectedFailures suspects)
        {
            FaultGroup faultGroup = new FaultGroup
            {
                Name = name,
                Description = description,
                RetestBehavior = RetestBehavior.ResetAllTests,
                ButtonText = WinFormStrings.RestartText,
                FaultGroupBehavior = FaultGroupBehavior.RetestOnly
            };
            // Only each suspect's SuspectID is copied: failure modes go into RootFailureMode_IDs
            // and functions go into RootFunction_IDs.
            foreach (RootFailure faultMode in suspects.SuspectedFailureModes)
            {
                faultGroup.RootFailureMode_IDs.Add(faultMode.SuspectID);
            }
            foreach (RootFailure rootFunction in suspects.SuspectedFunctions)
            {
                faultGroup.RootFunction_IDs.Add(rootFunction.SuspectID);
            }
            MaintenanceProcedureExecution execution = new MaintenanceProcedureExecution { ID = faultGroup.ID };

            DiagnosticStep step = new DiagnosticStep
            {
                ID = id,
                DiagMLID = id.ToString(),
                Name = name,
                Description = description,
                Execution = execution,
                FaultGroup = faultGroup
            };
            return step;
        }

        /// <summary>
        /// Builds a diagnostic-procedure step that is flagged as a detection test and described by
        /// the procedure's name.
        /// </summary>
        public static DiagnosticStep CreatedDiagnosticProcedureStep(int id, string name, DiagnosticProcedure procedure)
        {
            DiagnosticProcedureExecution execution = new DiagnosticProcedureExecution
            { 
                ID = procedure.ID,
                Procedure = procedure,
            };
            // Each detection step of the procedure, in DetectionSteps order, becomes a TestFailed
            // next step. The embedded writer later lists these as fail step IDs.
            foreach (AbstractStep step in procedure.DetectionSteps)
            {
                NextTestStep nextStep = new NextTestStep
                {
                    DiagnosticStep_ID = step.ID,
                    StepType = NextStepType.TestFailed
                };
                execution.NextSteps.Add(nextStep);
            }
            // IsDetectionTest is set here, so GetDetectionStep returns such a step directly.
            DiagnosticStep testStepNew = new DiagnosticStep
            {
                ID = id,
                DiagMLID = id.ToString(),
                Name = name,
                Description = procedure.Name,
                Execution = execution,
                IsDetectionTest = true,
            };
            return testStepNew;
        }
        #endregion

        #region Public Properties
        /// <summary>
        /// Text form of the ID as given in DiagML. The factories fill it from the integer ID, and
        /// Import fills it from the DiagnosticStep_ID node.
        /// </summary>
        public string DiagMLID { get; set; } = string.Empty;
        public override string Name { get; set; } = string.Empty;
        public override string Description { get; set; } = string.Empty;
        /// <summary>
        /// Defaults to EndExecution, so the type switches have an execution to branch on when
        /// nothing else has been set.
        /// </summary>
        public override StepExecution Execution { get; set; } = new EndExecution();
        public override ItemStatusData ItemStatusData { get; set; } = new ItemStatusData();
        public override ScriptActionCollection ScriptReferences { get; set; } = new ScriptActionCollection();
        public override string PriorStepOutcomeID { get; set; } = string.Empty;
        /// <summary>
        /// EquivalentSteps defined by the diag_ml next steps
        /// </summary>
        public EquivalentSteps EquivalentSteps { get; set; } = new EquivalentSteps();

        /// <summary>
        /// Script to be executed
        /// </summary>
        public override ScriptedObjectObjectScriptCollection Scripts { get; set; } = new ScriptedObjectObjectScriptCollection();

        public override EVRALIX.Project.Scripting.DescriptionTypeAction DescriptionTypeReference { get; set; }

        public override FaultGroup? FaultGroup { get; set; }

        #region TreePanel specific members
        public override SKPointI TopLeft { get; set; }
        public override SKPointI BottomRight { get; set; }
        public override bool IsBackPainted { get; set; }
        #endregion
        /// <summary>
        /// This step is a detection test for the diagnostic procedure
        /// </summary>
        public override bool IsDetectionTest { get; set; }
        /// <summary>
        /// Original ID - The DiagML  ID in the Diag.ML file
        /// </summary>
        public override int ID { get; set; }

        /// <summary>
        /// TRUE = Once the working table has been created, set to true when included
        /// FALSE = Excluded from working table
        /// </summary>
        public bool InTree { get; set; }

        /// <summary>
        /// True when the diag_steps flag omit ="true" and needs to be omitted from the final diagnosis
        /// </summary>
        public bool IsOmitted { get; set; }
        #endregion

        #region Public Methods
        /// <summary>
        /// Reads the full binary record in the order Write produces it: version, ID, name,
        /// description, an execution flag with a type byte and object, ItemStatusData, prior step
        /// ID, detection flag and probability.
        /// </summary>
        public void Read(ProjectReader reader)
        {
            short version = reader.ReadInt16();
            ID = reader.ReadInt32();
            Name = reader.ReadString();
            Description = reader.ReadString();
            // Add exec and data
            if (reader.ReadBoolean() == true)
            {
                // An End type byte, or one no case matches, leaves Execution unchanged; Write
                // stores no object for End. A null object read back is replaced by an empty
                // execution of the same type.
                switch ((ExecutionType)reader.ReadByte())
                {
                    case ExecutionType.Test:
                        Execution = reader.ReadObject<TestExecution>() ?? new TestExecution();
                        break;
                    case ExecutionType.MaintenanceProcedure:
                        Execution = reader.ReadObject<MaintenanceProcedureExecution>() ?? new MaintenanceProcedureExecution();
                        break;
                    case ExecutionType.DiagnosticProcedure:
                        Execution = reader.ReadObject<DiagnosticProcedureExecution>() ?? new DiagnosticProcedureExecution();
                        break;
                }
            }
            else
            {
                // A false flag is written only when Execution was null, and the step becomes an
                // end step.
                Execution = new EndExecution();
            }

            // ItemStatusData is filled in place rather than replaced.
            reader.ReadClassData(this.ItemStatusData);
            PriorStep_ID = reader.ReadInt32();
            IsDetectionTest = reader.ReadBoolean();
            StepProbability = reader.ReadDouble();
            // The probability comes from the file, so it is marked as already calculated.
            ProbabilityCalculated = true;

            // Restores the substep order of test operations after loading, as ReaderPostProcessing
            // does for XML.
            SortOperations();
        }

        /// <summary>
        /// Orders a test execution's operations by Substep_Num using StringUtil.PartialCompare.
        /// Other execution types and empty lists are left untouched.
        /// </summary>
        public void SortOperations()
        {
            if (Execution is TestExecution tstExec && tstExec.Operations.Count > 0)
            {
                // List sorting with a comparison does not promise to keep the order of operations
                // that compare equal.
                tstExec.Operations.Sort((StepOperation o1, StepOperation o2) => { return (StringUtil.PartialCompare(o1.Substep_Num, o2.Substep_Num)); });
            }
        }

        /// <summary>
        /// Writes the full binary record and returns its size in bytes. size collects the variable
        /// parts (strings, the type byte, the execution object and ItemStatusData). The return adds
        /// the fixed parts: 2 for the version, 4 for the ID, 1 for the execution flag, 4 for the
        /// prior step ID, 1 for the detection flag and 8 for the probability.
        /// </summary>
        public int Write(ProjectWriter writer)
        {
            writer.Write(FILEVER);

            writer.Write(ID);
            int size = writer.WriteString(this.Name);
            size += writer.WriteString(this.Description);

            // Add the type of execution and the execution data
            if (Execution != null)
            {
                writer.Write(true);
                writer.Write((byte)Execution.ExecutionType);
                // Counts the type byte, which is written only when an execution exists.
                size++;
                switch (Execution.ExecutionType)
                {
                    // An end step writes its type byte but no object, which matches Read having no
                    // End case.
                    case ExecutionType.End:
                        break;
                    case ExecutionType.Test:
                        size += writer.WriteObject(((TestExecution)Execution));
                        break;
                    case ExecutionType.DiagnosticProcedure:
                        size += writer.WriteObject(((DiagnosticProcedureExecution)Execution));
                        break;
                    case ExecutionType.MaintenanceProcedure:
                        size += writer.WriteObject(((MaintenanceProcedureExecution)Execution));
                        break;
                }
            }
            else
            {
                // With no execution, neither the type byte nor an object follows the flag.
                writer.Write(false);
            }

            size += writer.WriteObject(this.ItemStatusData);
            writer.Write(this.PriorStep_ID);
            writer.Write(this.IsDetectionTest);
            writer.Write(this.StepProbability);

            return 2 + 4 + 1 + 4 + 1 + 8 + size;
        }
        #endregion

        /// <summary>
        /// Compare by ID
        /// </summary>
        /// <param name="A"></param>
        /// <param name="B"></param>
        /// <returns></returns>
        public static int CompareByID(DiagnosticStep A, DiagnosticStep B)
        {
            // Orders steps by integer ID; the method fits as a Comparison delegate for sorting.
            return A.ID.CompareTo(B.ID);
        }

        /// <summary>
        /// Display Name and desc
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            string ret = Name;
            if (Description.Length > 0)
            {
                ret += " : " + Description;
            }
            return ret;
        }

        /// <summary>
        /// Handles one child XML node per call and returns true when the node name is one it knows.
        /// Any other name returns false without reading anything.
        /// </summary>
        bool IXmlReader.Import(EVRALIX.Xml.MlReader reader, string NodeName)
        {
            if (NodeName.Equals("DiagnosticStep_ID"))
            {
                // The DiagML text is kept as read. The integer ID is whatever
                // SortedStepIDs.FindorAddID returns for that text.
                DiagMLID = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
                ID = IDs.DiagProcIDs.ProcIDs.SortedStepIDs.FindorAddID(DiagMLID, null);
            }
            else if (NodeName.Equals("Name"))
            {
                Name = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
            }
            else if (NodeName.Equals("Description"))
            {
                // Description keeps its white space when read, unlike Name.
                Description = reader.ReadTextNodeValueWithWhiteSpace(NodeName) ?? string.Empty;
            }
            else if (NodeName.Equals("TestExecution"))
            {
                // Each execution node replaces any Execution set earlier, so the last such node in
                // the XML determines the type.
                Execution = reader.ReadClassData<TestExecution>(NodeName);
            }
            else if (NodeName.Equals("MaintenanceProcedureExecution"))
            {
                Execution = reader.ReadClassData<MaintenanceProcedureExecution>(NodeName);
            }
            else if (NodeName.Equals("DiagnosticProcedureExecution"))
            {
                Execution = reader.ReadClassData<DiagnosticProcedureExecution>(NodeName);
            }
            else if (NodeName.Equals("ItemStatusData"))
            {
                ItemStatusData = reader.ReadClassData<ItemStatusData>(NodeName);
            }
            else
            {
                return false;
            }
            return true;
        }

        #region IXmlReaderPostProcessing Members
        /// <summary>
        /// Runs once the XML node has been read and sorts the test operations, so they end up in
        /// substep order whatever order the XML listed them in.
        /// </summary>
        public void ReaderPostProcessing(MlReader reader)
        {
            SortOperations();
        }
        #endregion

        #region AbstractStep
        /// <summary>
        /// Steps carry no default view; both overloads return null.
        /// </summary>
        public override PanelLayout? FindDefaultView(PanelType panelType)
        {
            return null;
        }

        public override PanelLayout? FindDefaultView(ViewDetails details)
        {
            return null;
        }

        /// <summary>
        /// Search down the next completed pass step sequence to find the detection test
        /// </summary>
        /// <returns></returns>
        public DiagnosticStep GetDetectionStep()
        {
            // Returns this step when it is a detection test. Otherwise it walks PriorStep links
            // upward until it reaches a DiagnosticStep with IsDetectionTest set. A PriorStep that
            // is not a DiagnosticStep ends the walk as if it were missing.
            if (IsDetectionTest == true)
            {
                return this;
            }
            else
            {
                // Start at the current step working back up the steps to find a detection step
                DiagnosticStep step = this;

                // There are cases where we have the last step is a pass to the root, and nodt a detection step
                // And we wind up back at the root, so we keep record of the prevStep, so when found, we do not return it
                DiagnosticStep priorStep = this;
                // When no detection step is reached, bestStep holds the farthest ancestor whose
                // NextPassStep is not this step, or stays null. The result can therefore be null.
                // For the chain A -> B -> this, with B.NextPassStep == this and A.NextPassStep ==
                // B, the result is A.
                DiagnosticStep? bestStep = null;
                {
                    do
                    {
                        // Stop if there is no prior step
                        DiagnosticStep? prior = step.PriorStep as DiagnosticStep;
                        // priorStep is never reassigned, so each ancestor's pass link is compared
                        // with the starting step. Each ancestor that qualifies overwrites
                        // bestStep, which leaves the one farthest up the chain.
                        if (prior != null && prior.NextPassStep != priorStep)
                        {
                            // Track the highest prob prior step that is not the prior Prior step
                            bestStep = prior;
                        }
                        step = prior;
                    } while (step != null && step.IsDetectionTest == false);
                }
                // step is null when the chain ran out; otherwise it is the first detection step
                // found going upward.
                if (step == null)
                {
                    return bestStep;
                }
                else
                {
                    return step;
                }
            }
        }

        /// <summary>
        /// Using variable name, searches the attribute for a named variable to see if it is defined
        /// </summary>
        /// <param name="attributeName">Name of variable to search for</param>
        /// <returns>Value if found, string empty if not</returns>
        public string GetAttributeValue(string attributeName)
        {
            // Looks up the named attribute on the object behind the execution: the Test for a test
            // step, FaultGroup for a maintenance step, and the procedure's Test for a
            // diagnostic-procedure step.
            EVRALIX.Project.Types.Attr? foundAttr = null;
            EVRALIX.Project.Tests.Test? test;
            switch (Execution.ExecutionType)
            {
                case ExecutionType.Test:
                    test = ((TestExecution)Execution).Test;
                    if (test != null)
                    {
                        foundAttr = test.Attributes.FindAttibuteByName(attributeName);
                    }
                    break;
                case ExecutionType.MaintenanceProcedure:
                    if (FaultGroup != null)
                        foundAttr = FaultGroup.Attributes.FindAttibuteByName(attributeName);
                    break;
                case ExecutionType.DiagnosticProcedure:
                    DiagnosticProcedureExecution? exec = Execution as DiagnosticProcedureExecution;
                    if (exec != null && exec.Procedure != null && exec.Procedure.Test != null)
                    {
                        test = exec.Procedure.Test;
                        if (test != null)
                        {
                            foundAttr = test.Attributes.FindAttibuteByName(attributeName);
                        }
                    }
                    break;
                case ExecutionType.End:
                    break;
            }
            // End steps, a missing object or an unknown name all give an empty string.
            if (foundAttr != null)
                return foundAttr.ToString();
            return string.Empty;
        }

        /// <summary>
        /// Base disposal runs first, then the owned parts. The execution and every script are
        /// disposed, while the FaultGroup reference is only cleared.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            if (disposing)
            {
                if (Execution != null)
                    Execution.Dispose();
                FaultGroup = null;
                if (Scripts != null)
                {
                    foreach (ObjectScript script in Scripts)
                    {
                        script.Dispose();
                    }
                }
            }
        }
        #endregion
        #region Embedded Serialization format
        /// <summary>
        /// Reads an embedded record in this order: type byte, version, ID, name, description, prior
        /// outcome ID, prior outcome description, ItemStatusData, and then a block chosen by the
        /// type byte. A type byte other than 1 or 2 reads no block and leaves Execution unchanged.
        /// </summary>
        public void ReadEmbeddedFormat(ProjectReader reader)
        {
            EmbeddedStepType stepType = (EmbeddedStepType)reader.ReadByte();
            short version = reader.ReadInt16();
            ID = reader.ReadInt32();
            Name = reader.ReadString();
            Description = reader.ReadString();
            PriorStepOutcomeID = reader.ReadString();
            // The prior outcome description is written for other readers and not kept here.
            reader.ReadString();
            reader.ReadEmbeddedClassData(this.ItemStatusData);

            // Diagnostic-procedure steps are written with type 1 and a block laid out like a test
            // block, so this switch reads them as test steps.
            switch (stepType)
            {
                case EmbeddedStepType.Test:
                    ReadTestStepEmbeddedFormat(reader);
                    break;
                case EmbeddedStepType.FaultGroup:
                    ReadFaultGroupStepEmbeddedFormat(reader);
                    break;
            }
        }

        /// <summary>
        /// Rebuilds a TestExecution from the test block; ID and TestID both take the same stored
        /// test ID.
        /// </summary>
        private void ReadTestStepEmbeddedFormat(ProjectReader reader)
        {
            TestExecution testExecution = new TestExecution();
            Execution = testExecution;

            // TestStep
            short subVersion = reader.ReadInt16();
            testExecution.ID = testExecution.TestID = reader.ReadInt32();
            // The Test object is looked up only when the reader's PrimeContext is ProjectData.
            // Otherwise Test stays unset, but the ID is still kept.
            ProjectData? projectData = reader.PrimeContext as ProjectData;
            if (projectData != null)
            {
                testExecution.Test = projectData.Tests.FindTestByID(testExecution.ID);
            }
            // Pass step
            testExecution.PassStep = new NextTestStep
            {
                DiagnosticStep_ID = reader.ReadInt32(),
                StepType = NextStepType.TestPassed
            };
            // Fail steps
            int failstepCt = reader.ReadInt32();
            // The pass step above is created even for the 0 the writer stores when there is none,
            // so PassStep is set after every read. A zero or negative count reads no IDs;
            // otherwise each ID becomes a TestFailed step in stored order.
            if (failstepCt > 0)
            {
                for (int i = 0; i < failstepCt; i++)
                {
                    NextTestStep failStep = new NextTestStep
                    {
                        DiagnosticStep_ID = reader.ReadInt32(),
                        StepType = NextStepType.TestFailed
                    };
                    testExecution.FailSteps.Add(failStep);
                }
            }

            IsDetectionTest = reader.ReadBoolean();
        }

        /// <summary>
        /// The fault-group block holds only a version, which is skipped, and the execution ID. No
        /// FaultGroup object is rebuilt.
        /// </summary>
        private void ReadFaultGroupStepEmbeddedFormat(ProjectReader reader)
        {
            MaintenanceProcedureExecution execution = new MaintenanceProcedureExecution();
            Execution = execution;

            // Maintenance Procedure
            reader.ReadInt16();
            execution.ID = reader.ReadInt32();
        }

        /// <summary>
        /// Writes the common part of an embedded record and then the block for the execution type,
        /// and returns the byte count. size gathers the strings, ItemStatusData and the block, and
        /// the final 2 + 4 adds the version and ID. WriteEmbeddedDiagnosticStep writes the type
        /// byte, flag and length before calling this method.
        /// </summary>
        public int WriteEmbeddedFormat(ProjectWriter writer)
        {
            writer.Write(AbstractEmbeddedFILEVER);
            // writer.Context is used only to look up a diagnostic procedure's test. When the
            // context is not ProjectData, that test is not found.
            ProjectData? projectData = writer.Context as ProjectData;
            int size = 0;
            writer.Write(ID);
            size += writer.WriteString(Name);
            size += writer.WriteString(Description);

            // Add the outcome for the prior test
            size += writer.WriteString(PriorStepOutcomeID);

            // Exactly one outcome-description string follows PriorStepOutcomeID, and it is empty
            // when no outcome matches, so the reader's fixed slot is always present.
            bool priorWritten = false;
            if (PriorStep != null)
            {
                DiagnosticStep? priorStep = PriorStep.GetDiagnosticStep();
                EVRALIX.Project.Tests.Test? test = null;
                // The prior step's execution decides which test supplies the outcomes: a test
                // step's own Test, or, for a diagnostic procedure, the test found by its TestID.
                // Other types write the empty description.
                switch (priorStep.Execution.ExecutionType)
                {
                    case ExecutionType.Test:
                        test = ((TestExecution)priorStep.Execution).Test;
                        break;
                    case ExecutionType.DiagnosticProcedure:
                        DiagnosticProcedureExecution exec = (DiagnosticProcedureExecution)priorStep.Execution;
                        test = projectData?.Tests.FindTestByID(exec.TestID);
                        break;
                    default:
                        break;
                }
                if (test != null)
                {
                    // When this step is the prior step's pass branch, the description of the first
                    // passing outcome is written.
                    if (priorStep.NextPassStep as DiagnosticStep == this)
                    {
                        // Write pass outcome
                        if (test.Procedure != null)
                        {
                            foreach (EVRALIX.Project.Types.TestOutcome outcome in test.Procedure.Outcomes)
                            {
                                if (outcome.IsPass)
                                {
                                    size += writer.WriteString(outcome.Description);
                                    priorWritten = true;
                                    break;
                                }
                            }
                        }
                    }
                    else
                    {
                        // IF PriorStepOutcome is not already defined, then we lookup the best next failure outcome.
                        // If there are more than one than we default to the first non-pass outcomes
                        if (test.Procedure != null)
                        {
                            foreach (EVRALIX.Project.Types.TestOutcome outcome in test.Procedure.Outcomes)
                            {
                                if (!outcome.IsPass)
                                {
                                    // Otherwise the first non-pass outcome is used when
                                    // PriorStepOutcomeID is blank; when it is not blank, the first
                                    // non-pass outcome whose Name equals it is used. With outcomes
                                    // Pass, F1 and F2 and PriorStepOutcomeID "F2", F2's
                                    // description is written; with a blank ID, F1's is written.
                                    if (string.IsNullOrWhiteSpace(PriorStepOutcomeID) || PriorStepOutcomeID == outcome.Name)
                                    {
                                        size += writer.WriteString(outcome.Description);
                                        priorWritten = true;
                                        break;
                                    }
                                }
                            }
                        }
                    }

                }
            }
            if (priorWritten == false)
            {
                // Write empty data
                size += writer.WriteString(string.Empty);
            }

            size += writer.WriteEmbeddedObject(this.ItemStatusData);

            // End steps, and any other type, add no block after ItemStatusData.
            switch (Execution.ExecutionType)
            {
                case ExecutionType.Test:
                    size += WriteTestStepEmbeddedFormat(writer, (TestExecution)Execution);
                    break;
                case ExecutionType.DiagnosticProcedure:
                    size += WriteDiagnosticProcedureStepEmbeddedFormat(writer, (DiagnosticProcedureExecution)Execution);
                    break;
                case ExecutionType.MaintenanceProcedure:
                    size += WriteFaultGroupStepEmbeddedFormat(writer, (MaintenanceProcedureExecution)Execution);
                    break;
                default:
                    break;
            }
            return size + 2 + 4;
        }

        /// <summary>
        /// The test block holds the version, test ID, pass step ID or 0, the fail count with the
        /// fail IDs, and the detection flag. With two fail steps, the returned size is 2 + 4 + 4 +
        /// 4 + 8 + 1 = 23 bytes.
        /// </summary>
        private int WriteTestStepEmbeddedFormat(ProjectWriter writer, TestExecution testExecution)
        {
            writer.Write(TestStepEmbeddedFILEVER);
            writer.Write(testExecution.TestID);
            if (testExecution.PassStep != null)
            {
                writer.Write(testExecution.PassStep.DiagnosticStep_ID);
            }
            else
            {
                // No Pass step defined, so we write out an invalid ID
                writer.Write(0);
            }
            int count = testExecution.FailSteps.Count;
            writer.Write(count);
            for (int i = 0; i < count; i++)
            {
                writer.Write(testExecution.FailSteps[i].DiagnosticStep_ID);
            }
            writer.Write(IsDetectionTest);
            return 2 + 4 + 4 + 4 + 4*count + 1;
        }

        /// <summary>
        /// Writes a diagnostic procedure in the test block layout. The first TestPassed next step
        /// fills the pass slot, and only TestFailed steps are counted and listed; next steps of any
        /// other type are left out.
        /// </summary>
        private int WriteDiagnosticProcedureStepEmbeddedFormat(ProjectWriter writer, DiagnosticProcedureExecution procedureExecution)
        {
            writer.Write(DiagnosticProcedureStepEmbeddedFILEVER);
            writer.Write(procedureExecution.TestID);
            int count = procedureExecution.NextSteps.Count;
            int nonPassStepsCt = 0;
            int passStepID = 0;
            // The first passed next step gives the ID for the slot the test reader treats as the
            // single pass step; 0 is written when there is none.
            for (int i = 0; i < count; i++)
            {
                NextTestStep nextStep = procedureExecution.NextSteps[i];
                if (nextStep.StepType == NextStepType.TestPassed)
                {
                    // A passed step whose ID is 0 leaves the slot open for a later passed step.
                    // For next steps Passed 7, Failed 3, Passed 9 and Failed 5, the output is pass
                    // ID 7, count 2, then 3 and 5, and the method returns 23.
                    if (passStepID == 0)
                        passStepID = nextStep.DiagnosticStep_ID;
                }
                else if (nextStep.StepType == NextStepType.TestFailed)
                {
                    nonPassStepsCt++;
                }
            }
            writer.Write(passStepID);

            // The count covers only the failed steps, whose IDs the loop below writes.
            writer.Write(nonPassStepsCt);
            for (int i = 0; i < count; i++)
            {
                NextTestStep nextStep = procedureExecution.NextSteps[i];
                if (nextStep.StepType == NextStepType.TestFailed)
                {
                    writer.Write(nextStep.DiagnosticStep_ID);
                }
            }
            writer.Write(IsDetectionTest);
            // The count term uses the failed steps written above.
            return 2 + 4 + 4 + 4 + 4*nonPassStepsCt + 1;
        }

        /// <summary>
        /// The fault-group block holds only the version and the execution ID, which is 6 bytes.
        /// </summary>
        private static int WriteFaultGroupStepEmbeddedFormat(ProjectWriter writer, MaintenanceProcedureExecution mexec)
        {
            writer.Write(FaultGroupStepEmbeddedFILEVER);
            writer.Write(mexec.ID);
            return 2 + 4;
        }
        #endregion
    }
    
    /// <summary>
    /// Extension that writes a DiagnosticStep, or its absence, in a length-prefixed embedded form.
    /// </summary>
    public static class ProjectWriterExtensions
    {
        /// <summary>
        /// Writes the type byte (1, or 2 for a maintenance procedure) and a presence flag. For a
        /// step, a 4-byte length and its embedded record follow. A null step writes only type 1 and
        /// false, which is 2 bytes.
        /// </summary>
        public static int WriteEmbeddedDiagnosticStep(this ProjectWriter writer, DiagnosticStep? diagnosticStep)
        {
            byte type = 1;
            if (diagnosticStep == null)
            {
                writer.Write(type);
                writer.Write(false);
                return 1 + 1; // type and HasDiagnosticStep flag
            }
            if (diagnosticStep.Execution.ExecutionType == ExecutionType.MaintenanceProcedure)
                type = 2;
            writer.Write(type);
            writer.Write(true); // HasDiagnosticStep flag
            // The length is unknown until the record is written, so a 0 placeholder is written and
            // its position kept. BaseStream must support Position and Seek.
            long sizePos = writer.BaseStream.Position;
            writer.Write(0); // To be filled in later
            diagnosticStep.WriteEmbeddedFormat(writer);

            // Fill in the size to skip the DiagnosticStep when reading in the Primitive version
            long pos = writer.BaseStream.Position;
            // The length counts the bytes written after the 4-byte placeholder, measured from the
            // stream rather than taken from WriteEmbeddedFormat's return. Convert.ToInt32 throws
            // OverflowException beyond int range. If the position moves 34 bytes past sizePos,
            // size is 30 and the method returns 1 + 1 + 4 + 30 = 36.
            int size = Convert.ToInt32(writer.BaseStream.Position - sizePos) - 4;
            writer.BaseStream.Seek(sizePos, SeekOrigin.Begin);
            writer.Write(size);
            // Seeking back to the end makes later writes follow the record instead of overwriting
            // it.
            writer.BaseStream.Seek(pos, SeekOrigin.Begin);
            return 1 + 1 + 4 + size; // count - size data - DiagnosticStep(size + 4)
        }
    }
}
