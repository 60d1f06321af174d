/*
 * Holds one diagnostic procedure (its steps, repair items, outcomes, statistics, scope and
 * parameters) and loads it either from the binary project stream through Read or from DiagML XML
 * through the IXmlReader callbacks. Both load paths end in ReadPostProcessing, which sorts the
 * steps and walks the pass chain of detection steps from the start step.
 * SetStepReferencesAndProbability then links each step's pass and fail successors recursively and
 * computes step probabilities bottom-up, and SetTestProbabilitiesToDiagnostic rolls those
 * probabilities into the design's tests. FillRootFailureEquivalents and FillTestEquivalents group
 * steps that share root failure, root function or test IDs, and both use each step's InTree flag
 * as a visited marker. During XML import, the DiagnosticProcedure_ID node must come before the
 * StartDiagnosticStep_ID and DiagnosticStep nodes, because it sets the shared step-ID table those
 * nodes need.
 */
using System;
using System.Collections.Generic;

using EVRALIX.Xml;
using EVRALIX.Serialization;
using EVRALIX.Collections;
using EVRALIX.Project;
using EVRALIX.Project.Exceptions;
using EVRALIX.Project.Forms;
using EVRALIX.Utility;
using EVRALIX.Project.Types;
using EVRALIX.Project.Tests;
using EVRALIX.Project.Tests.Results;
using EVRALIX.Project.Maintenance;
using EVRALIX.Workbench;
using EVRALIX.Project.Scripting;

namespace EVRALIX.Project.Diagnostics
{
    /// <summary>
    /// DiagnosticProcedure
    /// </summary>
    /// <seealso cref="T:EVRALIX.Project.Diagnostics.ITroubleshootingProcedure" />
    /// <seealso cref="T:EVRALIX.Serialization.IDSISerializer" />
    /// <seealso cref="T:EVRALIX.Xml.IXmlReader" />
    /// <seealso cref="T:EVRALIX.Xml.IXmlReaderPreProcess" />
    /// <seealso cref="T:EVRALIX.Xml.IXmlReaderPostProcessing" />
    public class DiagnosticProcedure : ITroubleshootingProcedure, IDSISerializer, IXmlReader, IXmlReaderPreProcess, IXmlReaderPostProcessing
    {
        /// <summary>
        /// Write puts this value first in every record, and Read compares the stored value against
        /// 101 to 105 to decide which later fields exist. A new field needs a higher value here and
        /// a matching version branch in Read.
        /// </summary>
        private static readonly short FILEVER = 105;
        /// <summary>
        /// DiagProcType
        /// </summary>
        public DiagProcType DiagProcType { get; set; } // from DiagnosticProcedureDescription.DiagProcType

        /// <summary>
        /// Each procedure belongs to a specific version of DiagML
        /// </summary>
        public DiagMLVersion Version { get; set; }

        /// <summary>
        /// Diagnostic Approach
        /// </summary>
        public DetectionApproach DetectionApproach { get; set; }

        /// <summary>
        /// Scope
        /// </summary>
        public Scope? Scope { get; set; }

        /// <summary>
        /// AggregateFailRate_InScope
        /// </summary>
        public double AggregateFailRate_InScope
        {
            // Falls back in order: the scope's own rate, then the design's AggregateFailRate when
            // the full rate is exactly 0.0, otherwise the full rate. Example: with no scope,
            // AggregateFailRate_Full = 0.0 and AggregateFailRate = 0.25, the result is 0.25.
            get
            {
                if (Scope != null)
                {
                    return (double)Scope.AggregateFailRate_InScope;
                }

                // With no parent strategy or design, the lifted comparison null == 0.0 is false,
                // so that case falls through to the last return and yields 0.0.
                if (ParentStrategy?.Design?.AggregateFailRate_Full == 0.0)
                {
                    return ParentStrategy?.Design?.AggregateFailRate ?? 0.0;
                }

                return ParentStrategy?.Design?.AggregateFailRate_Full ?? 0.0;
            }
        }

        /// <summary>
        /// Scope's Name
        /// </summary>
        public string ScopeName
        {
            get
            {
                if (Scope != null)
                {
                    return Scope.Name;
                }
                // Label used when no scope narrows the procedure, which matches the design-wide
                // fallback of AggregateFailRate_InScope.
                return "<Entire Design>";
            }
        }
        /// <summary>
        /// Used when the detection approach is detection test
        /// </summary>
        public int DetectionTest_ID { get; set; }

        /// <summary>
        /// Level
        /// </summary>
        public override ProcedureLevel Level { get; set; }
        /// <summary>
        /// Backing field for Test, so that the setter can keep TestID in step with the linked test.
        /// </summary>
        private Test? _test = null;

        /// <summary>
        /// Used when the mode is procedureTest, this links the procedure with the unit test that calls it
        /// </summary>
        public Test? Test
        {
            get { return _test; }
            // Assigning the same reference returns early and leaves TestID alone. A null test sets
            // TestID to -1, the same "no test" value that Initialize uses. Read at version 105
            // sets TestID directly without a Test, so after a binary load the two can differ.
            internal set
            {
                if (_test == value)
                {
                    return;
                }
                _test = value;
                if (_test != null)
                {
                    TestID = _test.ID;
                }
                else
                {
                    TestID = -1;
                }
            }
        }

        /// <summary>
        /// Stores the ID Link
        /// </summary>
        public override int TestID { get; internal set; }

        /// <summary>
        /// Indicates Whether the Procedure is Built yet or Not
        /// </summary>
        public bool IsBuilt { get; set; } // i.e. is a procedure latency flag

        /// <summary>
        /// IsIndependentProcedures
        /// </summary>
        public bool IsIndependentProcedures { get; private set; }

        /// <summary>
        /// Diagnostic Steps
        /// </summary>
        public DiagnosticStepCollection DetectionSteps { get; set; } = new DiagnosticStepCollection();

        /// <summary>
        /// Diagnostic Steps to be picked from when needed at time of diagnosis
        /// </summary>
        public DiagnosticStepCollection TestSortedDetection { get; set; } = new DiagnosticStepCollection();
        /// <summary>
        /// used to keep copy of diagnostic procedures for each separate initial failure so the user can make their selection
        /// </summary>
        public List<IndependentProcedure> IndependentDiagnosis { get; set; } = new List<IndependentProcedure>();

        /// <summary>
        /// Repair Items
        /// </summary>
        public SortedIntList RepairItems { get; set; } = new SortedIntList();

        /// <summary>
        /// Outcomes
        /// </summary>
        public List<ProcedureOutcome> Outcomes { get; set; } = new List<ProcedureOutcome>();

        /// <summary>
        /// Statistics
        /// </summary>
        public List<DiagnosticStatistic> Statistics { get; private set; } = new List<DiagnosticStatistic>();

        /// <summary>
        /// Parameters
        /// </summary>
        public virtual List<Parameter> Parameters { get; set; } = new List<Parameter>();

        /// <summary>
        /// holds all of the tests used in a diagnostic procedure
        /// </summary>
        public List<Test> UsedTests { get; set; } = new List<Test>();


        /// <summary>
        /// Hierarchical Structure of Fault Groups and their equivalences is saved in FaultGroups
        /// </summary>
        public FaultGroupCollection FaultGroups { get; internal set; } = new FaultGroupCollection();

        /// <summary>
        /// Equivalent Steps List
        /// </summary>
        public EquivalentStepsCollection EquivalentSteps { get; internal set; } = new EquivalentStepsCollection();

        /// <summary>
        /// Collects steps whose execution is another diagnostic procedure. It is filled by Read and
        /// Import in addition to DiagnosticSteps, and Initialize does not reset it.
        /// </summary>
        internal List<AbstractStep> ProcedureSteps = new List<AbstractStep>();
        /// <summary>
        /// DiagnosticProcedure
        /// </summary>
        public DiagnosticProcedure()
        {
            // Every field gets its default through Initialize, so the object starts with no steps,
            // no test link (TestID -1) and the Sequence detection approach.
            Initialize();
        }
        /// <summary>
        /// DiagnosticProcedure
        /// </summary>
        /// <param name="StepName">StepName.</param>
        /// <param name="StepDescription">StepDescription.</param>
        public DiagnosticProcedure(string StepName, string StepDescription)
        {
            // Initialize must run first, because it replaces DiagnosticSteps and
            // TestSortedDetection with fresh collections and resets StartDiagnosticStep_ID to 0.
            Initialize();
            // The single fault-group step takes the start step ID (0 at this point), so
            // ReadPostProcessing or a later lookup by the start ID finds it.
            var step = DiagnosticStep.CreateFaultGroupStep(StartDiagnosticStep_ID, StepName, StepDescription, new SuspectedFailures());
            DiagnosticSteps.Add(step);
            // The same step object goes into both collections, so the procedure has a start step
            // and one detection entry before any load runs.
            TestSortedDetection.Add(step);
        }
        /// <summary>
        /// Failure
        /// </summary>
        public class Failure
        {
            /// <summary>
            /// FailureID
            /// </summary>
            public int FailureID;
            /// <summary>
            /// IsolatedFailProb
            /// </summary>
            public double IsolatedFailProb;


            /// <summary>
            /// Failure
            /// </summary>
            public Failure(int FailureID, double IsolatedFailProb)
            {
                // Pairs a failure ID with its isolated failure probability. The class stores the
                // two values as public fields and does nothing else with them.
                this.FailureID = FailureID;
                this.IsolatedFailProb = IsolatedFailProb;
            }
        }

        /// <summary>
        /// Initializes this instance.
        /// </summary>
        public void Initialize()
        {
            // Resets every property to its default. Collections are replaced with new instances
            // instead of being cleared, so lists that other objects still reference are not
            // emptied.
            ID = 0;
            TestID = -1;
            DiagProcType = DiagProcType.FaultTree;
            Name = "";
            Description = "";
            Version = null;
            DetectionApproach = DetectionApproach.Sequence;
            IsIndependentProcedures = false;
            StartDiagnosticStep_ID = 0;
            DiagnosticSteps = new DiagnosticStepCollection();
            DetectionSteps = new DiagnosticStepCollection();
            // TestSortedDetection is rebuilt with the ExecutionSorted collection kind, unlike the
            // default-constructed collection that its property initializer creates.
            TestSortedDetection = new DiagnosticStepCollection(DiagnosticStepCollection.StepCollectionType.ExecutionSorted);
            RepairItems = new SortedIntList();
            Outcomes = new List<ProcedureOutcome>();
            Scope = null;
            Statistics = new List<DiagnosticStatistic>();
            IndependentDiagnosis = new List<IndependentProcedure>();
            FaultGroups = new Maintenance.FaultGroupCollection();
            EquivalentSteps = new EquivalentStepsCollection();
            Scripts = new ScriptedObjectObjectScriptCollection();
            DetectionTest_ID = 0;
            Level = ProcedureLevel.Primary;
            // Going through the Test setter also forces TestID to -1 when a test was linked. When
            // no test was linked, the setter returns early, but TestID was already set to -1
            // above.
            Test = null;
            Parameters = new List<Parameter>();
            IndepedentStartStep = null;
            UsedTests = new List<Test>();
            // New or reset procedures count as not built.
            IsBuilt = false;

        }

        /// <summary>
        /// Groups maintenance steps into fault groups in three passes. Pass one indexes them by
        /// root failure mode ID and root function ID, pass two clears their InTree flags, and pass
        /// three seeds a group from each unvisited step and adds its equivalents.
        /// </summary>
        internal void FillRootFailureEquivalents(WorkbenchDiagnostic diagnostic)
        {
            // The groups are cleared before the parent check, so a procedure without a parent
            // strategy ends up with no fault groups at all.
            FaultGroups.Clear(); // reset or whatever

            // Two lookups map a root failure mode ID or a root function ID to every step whose
            // maintenance execution lists it. A step that lists several IDs appears under each of
            // them.
            EquivalentIDsCollection RootFailureDictionary = new EquivalentIDsCollection();
            EquivalentIDsCollection RootFunctionDictionary = new EquivalentIDsCollection();
            if (ParentStrategy == null)
            {
                return;
            }

            // First pass: indexes only steps whose execution is a maintenance procedure, so the
            // equivalence candidates found later are all maintenance steps.
            foreach (AbstractStep Step in DiagnosticSteps)
            {
                DiagnosticStep ds = Step.GetDiagnosticStep();
                if (Step.Execution is MaintenanceProcedureExecution mpe)
                {
                    foreach (int rfm in mpe.RootFailureMode_IDs)
                    {
                        RootFailureDictionary.AddEquivalentStep(rfm, ds);
                    }

                    foreach (int rf in mpe.RootFunction_IDs)
                    {
                        RootFunctionDictionary.AddEquivalentStep(rf, ds);
                    }
                }
            }

            // Second pass: InTree is cleared only on maintenance steps, so the flags of test and
            // other steps are left as they were.
            foreach (AbstractStep Step in DiagnosticSteps)
            {
                DiagnosticStep ds = Step.GetDiagnosticStep();
                if (ds.Execution.ExecutionType == ExecutionType.MaintenanceProcedure)
                {
                    ds.InTree = false;
                }
            }

            // Third pass: each unvisited maintenance step starts a new fault group, then pulls in
            // equivalent steps that share its key. Example: steps A, B and C all list failure mode
            // 7. A starts the group and B joins if IsEquivalent holds. If C is not equivalent, it
            // stays unvisited and later starts its own group.
            foreach (AbstractStep Step in DiagnosticSteps)
            {
                DiagnosticStep ds = Step.GetDiagnosticStep();
                if (ds.InTree == false)
                {
                    ExecutionType et = ds.Execution.ExecutionType;
                    if (ds.Execution is MaintenanceProcedureExecution mpe)
                    {
                        FaultGroupLocation loc = new FaultGroupLocation(ParentStrategy, this, ds);
                        FaultGroup fg = FaultGroups.AddNewFaultGroup(loc, diagnostic);
                        ds.FaultGroup = fg;
                        ds.InTree = true;
                        List<DiagnosticStep>? la_ds = null;
                        // Get Step Equivalents
                        if (mpe.RootFailureMode_IDs.Count > 0)
                        {
                            la_ds = RootFailureDictionary.Find(mpe.RootFailureMode_IDs[0])?.EquivalentSteps;
                        }
                        else if (mpe.RootFunction_IDs.Count > 0)
                        {
                            la_ds = RootFunctionDictionary.Find(mpe.RootFunction_IDs[0])?.EquivalentSteps;
                        }

                        if (la_ds != null)
                        {
                            foreach (DiagnosticStep current_ds in la_ds)
                            {
                                if (current_ds.InTree == false) // haven't done this one, yet.
                                {
                                    if (current_ds != Step) // no need to do this step
                                    {
                                        // The cast holds because both dictionaries were filled
                                        // only from steps with maintenance executions.
                                        if (((MaintenanceProcedureExecution)current_ds.Execution).IsEquivalent(mpe))
                                        {
                                            fg.Locations.Add(new FaultGroupLocation(ParentStrategy, this, current_ds));
                                            current_ds.FaultGroup = fg;
                                            // Marking the step here keeps the outer loop from
                                            // starting a second group for it.
                                            current_ds.InTree = true; // don't do it again.
                                        }
                                    }
                                }
                            }
                        }
                    } // if MaintenanceProcedure
                } // if ds not InTree...
            } // foreach DiagnosticStep...
        }

        /// <summary>
        /// Groups steps that run the same test. Test steps are indexed by test ID, InTree is
        /// cleared on every step, and each unvisited test step starts an EquivalentSteps set that
        /// the other steps with that test ID join.
        /// </summary>
        internal void FillTestEquivalents(WorkbenchDiagnostic diagnostic)
        {
            EquivalentIDsCollection TestDictionary = new EquivalentIDsCollection();
            foreach (AbstractStep Step in DiagnosticSteps)
            {
                DiagnosticStep ds = Step.GetDiagnosticStep();
                if (Step.Execution.ExecutionType == ExecutionType.Test)
                {
                    TestDictionary.AddEquivalentStep(Step.Execution.TestID, ds);
                }
            }

            // This resets InTree on all steps, including the flags that FillRootFailureEquivalents
            // set.
            foreach (AbstractStep Step in DiagnosticSteps)
            {
                Step.GetDiagnosticStep().InTree = false;
            }

            foreach (AbstractStep Step in DiagnosticSteps)
            {
                DiagnosticStep ds = Step.GetDiagnosticStep();
                if (ds.InTree == false)
                {
                    ExecutionType et = Step.Execution.ExecutionType;
                    // The step is marked before its type is checked, so non-test steps are visited
                    // once and get no equivalence set.
                    ds.InTree = true;
                    if (et == ExecutionType.Test)
                    {
                        EquivalentSteps el = EquivalentSteps.AddNewEquivalentStep(Step, diagnostic);
                        ds.EquivalentSteps = el;

                        // Get Step Equivalents
                        EquivalentIDs? le = TestDictionary.Find(Step.Execution.TestID);
                        if (le != null)
                        {
                            foreach (DiagnosticStep s in le.EquivalentSteps)
                            {
                                // Skips the seed step itself, which AddNewEquivalentStep already
                                // placed in the set.
                                if (s != Step)
                                {
                                    el.Add(s);
                                    s.EquivalentSteps = el;
                                    s.InTree = true;
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Releases the procedure's steps and collections
        /// </summary>
        public override void Dispose(bool disposing)
        {
            // The base class is disposed first. After that, the independent procedures are
            // disposed and the list is emptied. Steps are disposed only through DiagnosticSteps,
            // because the other step collections hold the same objects.
            base.Dispose(disposing);

            if (disposing)
            {
                foreach (IndependentProcedure dp in IndependentDiagnosis)
                {
                    dp.Dispose();
                }
                IndependentDiagnosis.Clear();

                // DetectionSteps & TestSortedDetection refer back to the steps in DiagnosticSteps
                // so no need to delete them.  However, we need to remove the reference to all of
                // the steps from DiagnosticSteps to ensure that the objects are destroyed when
                // garbage collector runs
                foreach (AbstractStep ds in DiagnosticSteps)
                {
                    ds.Dispose();
                }
                DiagnosticSteps.Clear();
                DetectionSteps.Clear();
                TestSortedDetection.Clear();
                FaultGroups.Clear();
                EquivalentSteps.Clear();
                Scripts.Clear();
            }
        }

        /// <summary>
        /// Reads the procedure from the binary project stream
        /// </summary>
        /// <param name="reader"></param>
        public void Read(ProjectReader reader)
        {
            // The fields are read in the same order that Write writes them. Fields added in
            // versions 101 to 105 are read only when the stored version is high enough. Otherwise
            // they keep their current values, which are the Initialize defaults on a new object.
            short filever = reader.ReadInt16();
            // Load ID
            ID = reader.ReadInt32();
            DiagProcType = (DiagProcType)reader.ReadByte();
            // load the name and type
            Name = reader.ReadString();
            Description = reader.ReadString();
            Version = reader.ReadObject<DiagMLVersion>();

            StartDiagnosticStep_ID = reader.ReadInt32();
            // load the procedures
            int CountSteps = reader.ReadInt32();
            if (CountSteps > 0)
            {
                for (int j = 0; j < CountSteps; j++)
                {
                    // Null entries are dropped. Steps that run another diagnostic procedure are
                    // also recorded in ProcedureSteps.
                    DiagnosticStep step = reader.ReadObject<DiagnosticStep>();
                    if (step != null)
                    {
                        if ((step.Execution != null)
                            && (step.Execution.ExecutionType == ExecutionType.DiagnosticProcedure))
                        {
                            ProcedureSteps.Add(step);
                        }

                        DiagnosticSteps.Add(step);
                    }

                }
            }
            // read in repair items
            RepairItems = reader.ReadSortedIntList();
            Scope = reader.ReadObject<Scope>();
            reader.ReadList<DiagnosticStatistic>(Statistics);
            // IsIndependentProcedures is derived from the approach here, the same way Import does
            // it, so the two load paths agree.
            if (filever >= 101)
            {
                DetectionApproach = (DetectionApproach)reader.ReadByte();
                IsIndependentProcedures = DetectionApproach == DetectionApproach.Independent;
            }

            if (filever >= 102)
            {
                DetectionTest_ID = reader.ReadInt32();
            }

            if (filever >= 103)
            {
                Level = (ProcedureLevel)reader.ReadByte();
            }

            if (filever >= 104)
            {
                reader.ReadList<Parameter>(Parameters);
            }

            if (filever >= 105)
            {
                TestID = reader.ReadInt32();
            }

            // Binary loading has no XML post-processing callback, so the shared post step runs
            // here to build the detection collections.
            ReadPostProcessing();
        }

        /// <summary>
        /// Write
        /// </summary>
        /// <param name="writer"></param>
        /// <returns></returns>
        public int Write(ProjectWriter writer)
        {
            // The layout must match Read exactly. All versioned fields are always written, so
            // every record is written at the current FILEVER.
            writer.Write(FILEVER);
            // Export ID
            writer.Write(ID); // need ID otherwise we are writing ProceduresDescription file
            // Export the DiagnosticProcedure Type
            writer.Write((byte)DiagProcType);
            // Export the name and type
            int bytes = writer.WriteString(Name);
            bytes += writer.WriteString(Description);
            bytes += writer.WriteObject(Version);
            // specify the start procedure

            writer.Write(StartDiagnosticStep_ID);
            // save the diagnostic steps
            bytes += writer.WriteList<DiagnosticStep>(DiagnosticSteps.ToDiagnosticStepList());

            // export the repair items
            bytes += writer.WriteSortedIntList(RepairItems);
            // export the scope
            bytes += writer.WriteObject(Scope);

            bytes += writer.WriteList<DiagnosticStatistic>(Statistics);

            writer.Write((byte)DetectionApproach);
            writer.Write(DetectionTest_ID);
            writer.Write((byte)Level);

            bytes += writer.WriteList<Parameter>(Parameters);
            writer.Write(TestID);

            // Adds the sizes of the fixed-width fields to the counted bytes of the strings,
            // objects and lists. Those fields are the short version (2), ID (4), DiagProcType (1),
            // StartDiagnosticStep_ID (4), DetectionApproach (1), DetectionTest_ID (4), Level (1)
            // and TestID (4), for 21 bytes in all.
            return bytes + 2 + 4 + 1 + 4 + 1 + 4 + 1 + 4;
        }

        /// <summary>
        /// IsRepairItem
        /// </summary>
        /// <param name="ID"></param>
        /// <returns></returns>
        public bool IsRepairItem(int ID)
        {
            // Lower-bound binary search, which needs RepairItems sorted in ascending order.
            // Example with [3, 8, 12] and ID 10: mid 1 (8 < 10) gives low 2, then mid 2 (12 is not
            // < 10) gives high 2. The loop stops at index 2, and 12 does not equal 10, so the
            // result is false. An empty list skips the loop and returns false.
            int low = 0;
            int count = RepairItems.Count;
            int high;
            high = count;
            while (low < high)
            {
                // This midpoint form keeps low + high from overflowing int on very large counts.
                int mid = low + (high - low) / 2;
                if (RepairItems[mid] < ID)
                {
                    low = mid + 1;
                }
                else
                {
                    high = mid;
                }
            }
            if ((low < count) && (RepairItems[low] == ID))
            {
                return true;
            }

            return false;
        }
        /// <summary>
        /// Returns diagnosticProcedure name when the procedure is one diagnosticProcedure from the detection script
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // When the name is blank or whitespace, the description is used. Either way the step
            // count is appended, for example "Pump check (4 Diagnostic Steps)".
            if (Name.Trim().Length > 0)
            {
                return Name + string.Format(" ({0} Diagnostic Steps)", DiagnosticSteps.Count);
            }
            return Description + string.Format(" ({0} Diagnostic Steps)", DiagnosticSteps.Count);
        }

        #region Xml Import Methods

        /// <summary>
        /// Runs before the child nodes are read, so the node handlers below can already reach the
        /// parent strategy and its design.
        /// </summary>
        void IXmlReaderPreProcess.InitializeReader(MlReader reader)
        {
            if (reader.Parent is DiagnosticStrategy ds)
            {
                ParentStrategy = ds;
            }
        }

        bool IXmlReader.Import(MlReader reader, string NodeName)
        {
            // Once the load dialog's background worker reports a cancellation, every node is
            // reported as unhandled.
            if ((ProjectData.LoadDialog != null) && (ProjectData.LoadDialog.Worker?.CancellationPending == true))
            {
                return false;
            }

            // Maps the text ID to the procedure's integer ID through the strategy-level table. It
            // also makes this procedure's step-ID table the shared current table, which the
            // StartDiagnosticStep_ID and DiagnosticStep nodes need. Without it, those nodes throw
            // InvalidDiagMLStructureException.
            if (NodeName.Equals("DiagnosticProcedure_ID"))
            {
                if (IDs.DiagStratIDs.StratIDs != null)
                {
                    ID = IDs.DiagStratIDs.StratIDs.GetDiagProcID(reader.ReadTextNodeValue(NodeName) ?? string.Empty);
                    var procids = IDs.DiagStratIDs.StratIDs.GetDiagProcIDs(ID);
                    if (procids != null)
                    {
                        IDs.DiagProcIDs.ProcIDs = procids;
                    }
                }
            }
            else if (NodeName.Equals("Type"))
            {
                DiagProcType = DiagProcTypeClass.ParseString(reader.ReadTextNodeValue(NodeName) ?? string.Empty);
            }
            else if (NodeName.Equals("Name"))
            {
                Name = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
            }
            else if (NodeName.Equals("Description"))
            {
                Description = reader.ReadTextNodeValueWithWhiteSpace(NodeName) ?? string.Empty;
            }
            else if (NodeName.Equals("Version"))
            {
                Version = reader.ReadClassData<DiagMLVersion>(NodeName);
            }
            else if (NodeName.Equals("Detection_Approach"))
            {
                DetectionApproach = DetectionApproachClass.ParseString(reader.ReadTextNodeValue(NodeName) ?? string.Empty);
                // Kept in step with DetectionApproach, the same way Read does it.
                IsIndependentProcedures = DetectionApproach == DetectionApproach.Independent;
            }
            else if (NodeName.Equals("StartDiagnosticStep_ID"))
            {
                if (IDs.DiagProcIDs.ProcIDs != null)
                {
                    // The step's text ID becomes an integer through the procedure's sorted step-ID
                    // table set by the DiagnosticProcedure_ID node.
                    StartDiagnosticStep_ID = IDs.DiagProcIDs.ProcIDs.SortedStepIDs.FindorAddID(reader.ReadTextNodeValue(NodeName) ?? string.Empty, null);
                }
                else
                {
                    throw new InvalidDiagMLStructureException("DiagnosticProcedure");
                }
            }
            else if (NodeName.Equals("DiagnosticStep"))
            {
                if (IDs.DiagProcIDs.ProcIDs != null)
                {
                    var currentStep = reader.ReadClassData<DiagnosticStep>(NodeName);
                    if (currentStep.Execution is DiagnosticProcedureExecution)
                    {
                        ProcedureSteps.Add(currentStep);
                    }

                    // Steps named "End" are read, and may already be recorded in ProcedureSteps
                    // above, but they are never added to DiagnosticSteps.
                    if (!currentStep.Name.Equals("End"))
                    {
                        DiagnosticSteps.Add(currentStep);
                        //Keeps track of the amount of diagnosticSteps in the diagnosticStrategy
                        var design = ParentStrategy?.Design;
                        if (design != null)
                        {
                            // The status total is this procedure's steps plus the detection steps
                            // of every procedure in every strategy of the design. Example: 10
                            // steps here and two procedures with 3 and 2 detection steps report
                            // 15.
                            int count = DiagnosticSteps.Count;
                            foreach (var strat in design.DiagnosticStrategies)
                            {
                                foreach (var proc in strat.DiagnosticProcedures)
                                {
                                    count += proc.DetectionSteps.Count;
                                }
                            }
                            ProjectData.SetStatusCount?.Invoke(DatumType.DiagnosticSteps, count);
                        }
                    }
                }
                else
                {
                    throw new InvalidDiagMLStructureException("DiagnosticProcedure");
                }
            }
            else if (NodeName.Equals("Repair_Items"))
            {
                // ImportRepairItem handles each child of Repair_Items, and Error_RepairItem is
                // passed as the error message for that list.
                reader.ReadData(ImportRepairItem, NodeName, Error_RepairItem);
            }
            else if (NodeName.Equals("Outcome"))
            {
                Outcomes.Add(reader.ReadClassData<ProcedureOutcome>(NodeName));
            }
            else if (NodeName.Equals("Scope"))
            {
                Scope = reader.ReadClassData<Scope>(NodeName);
            }
            else if (NodeName.Equals("Diagnostic_Statistics"))
            {
                reader.ReadData(ImportStatistics, NodeName, Error_Statistics);
            }
            else if (NodeName.Equals("DetectionTest_ID"))
            {
                DetectionTest_ID = reader.ReadIntNodeValue(NodeName);
            }
            else if (NodeName.Equals("Level"))
            {
                Level = ProcedureLevelClass.ParseString(reader.ReadTextNodeValue(NodeName) ?? string.Empty);
            }
            else if (NodeName.Equals("Parameter"))//This is used for the one procedure diagnosis
            {
                Parameters.Add(reader.ReadClassData<Parameter>(NodeName));
            }
            else
            {
                return false;
            }

            return true;
        }

        private bool ImportStatistics(MlReader reader, string NodeName)
        {
            if (NodeName.Equals("Statistic"))
            {
                // Each Statistic child builds a DiagnosticStatistic from the reader's current
                // position.
                Statistics.Add(new DiagnosticStatistic(reader));
            }
            else
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// The error message used for repair item errors
        /// </summary>
        internal static readonly string Error_RepairItem = "Error - RepairItem Read Error";

        /// <summary>
        /// The error message used for statistic errors
        /// </summary>
        internal static readonly string Error_Statistics = "Error - DiagnosticStatistics Read Error";


        /// <summary>
        /// ImportRepairItem
        /// </summary>
        /// <param name="reader"></param>
        /// <param name="NodeName"></param>
        /// <returns></returns>
        public bool ImportRepairItem(MlReader reader, string NodeName)
        {
            if (NodeName.Equals("Repair_Item_ID"))
            {
                // Each text ID becomes an integer item ID through the main loader, or 0 when there
                // is no loader. The sorted list keeps the ascending order that IsRepairItem's
                // binary search relies on.
                RepairItems.Add(ProjectLoader.MainLoader?.GetItemID(reader.ReadTextNodeValue(NodeName) ?? string.Empty) ?? 0);
            }
            else
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// The XML path ends with the same post step as the binary Read.
        /// </summary>
        void IXmlReaderPostProcessing.ReaderPostProcessing(MlReader reader)
        {
            ReadPostProcessing();
        }


        /// <summary>
        /// IndepedentStartStep
        /// </summary>
        public DiagnosticStep? IndepedentStartStep { get; private set; } = null;

        /// <summary>
        /// Sorts the steps, then follows pass links from the start step while each step runs a test
        /// or a diagnostic procedure. Each of those steps is flagged as a detection test and added
        /// to DetectionSteps and TestSortedDetection. Example: test T1 passes to test T2, which
        /// passes to a maintenance step. T1 and T2 become detection steps, and the maintenance step
        /// ends the walk.
        /// </summary>
        internal void ReadPostProcessing()
        {
            // Sorting first makes the index-0 fallback below the first step in sorted order.
            DiagnosticSteps.Sort();

            // used for procedure diagnosis. When creating the step collection
            // it iterates through all of the steps postorder the steps are sorted to reflect this

            DiagnosticStep? step = DiagnosticSteps.Find(StartDiagnosticStep_ID) as DiagnosticStep;
            // If the start ID does not match any step, the walk begins at the first sorted step
            // instead. With no steps at all, nothing is collected.
            if ((step == null) && (DiagnosticSteps.Count > 0))
            {
                step = DiagnosticSteps[0] as DiagnosticStep;
            }

            // The walk ends at the first step that has no execution or that is neither a test nor
            // a diagnostic procedure step.
            while ((step != null) && (step.Execution != null)
                && ((step.Execution is TestExecution) || (step.Execution is DiagnosticProcedureExecution)))
            {

                step.IsDetectionTest = true;
                DetectionSteps.Add(step);
                // order the detection test base upon the tests
                TestSortedDetection.Add(step);


                // get the pass step if Test
                if (step.Execution is TestExecution tse)
                {
                    // A test with no pass link, or a pass link to an unknown step ID, ends the
                    // walk.
                    if (tse.PassStep != null)
                    {
                        AbstractStep? passstep = DiagnosticSteps.Find(tse.PassStep.DiagnosticStep_ID);
                        if (passstep != null)
                        {
                            step = passstep.GetDiagnosticStep();
                        }
                        else
                        {
                            step = null; // leave here in case code is moved.
                        }
                    }
                    else
                    {
                        step = null;
                    }
                }
                else
                {
                    DiagnosticProcedureExecution dpe = (DiagnosticProcedureExecution)step.Execution;
                    step = null;
                    foreach (NextTestStep Nxtstep in dpe.NextSteps)
                    {
                        // For a procedure step, the first next step that IsPassTest accepts
                        // continues the walk. If none qualifies, the walk ends.
                        if (Nxtstep.IsPassTest())
                        {
                            step = DiagnosticSteps.Find(Nxtstep.DiagnosticStep_ID) as DiagnosticStep;
                            break;
                        }
                    }
                }
            }
            // create the independent procedure step
            if (IsIndependentProcedures == true)
            {
                // Independent procedures get a synthetic start step with ID 0 that refers back to
                // this procedure.
                IndepedentStartStep = DiagnosticStep.CreatedDiagnosticProcedureStep(0, "Diagnostic Procedure 1", this);
            }
        }

        /// <summary>
        /// Post processing step. Used for setting all of the struture within the Diagnostic procedure.
        /// This is function is recurssive
        /// </summary>
        /// <param name="step"></param>
        internal void SetStepReferencesAndProbability(DiagnosticStep step, AbstractStep PriorStep)
        {
            // Recurses through fail steps and non-detection pass steps and computes probabilities
            // bottom-up. A test step's probability is its pass step's probability plus those of
            // all its fail steps, and a maintenance step adds its procedure's isolated
            // probability. Example: a pass child at 0.2 and fail children at 0.1 and 0.05 give
            // 0.35. The method does nothing when there is no parent strategy, design or first
            // strategy.
            if ((step == null) || (ParentStrategy == null))
            {
                return;
            }

            ProjectData? design = ParentStrategy.Design;
            if (design == null)
            {
                return;
            }
            DiagnosticStrategy firstStrat = design.FirstStrategy;
            if (firstStrat == null)
            {
                return;
            }

            TestProcedure? procedure = null;

            // This is overwritten on every visit, so a step reached from several parents keeps the
            // last parent that visits it.
            step.PriorStep = PriorStep;
            if (step.Execution is TestExecution testExec)
            {
                if (testExec.PassStep != null)
                {
                    step.NextPassStep = DiagnosticSteps.Find(testExec.PassStep.DiagnosticStep_ID);
                    // When no test matches, the ID is tried as a procedure ID in the first
                    // strategy. On a match, the step's execution is replaced by a procedure
                    // execution that carries the pass link and messages, and the method returns.
                    // Otherwise a placeholder test is created.
                    testExec.Test = design.Tests.FindTestByStepExecution(testExec);
                    if (testExec.Test == null)
                    {
                        DiagnosticProcedure? diagnosticProcedure = firstStrat.FindProcedureByID(testExec.TestID);
                        if (diagnosticProcedure != null)
                        {
                            DiagnosticProcedureExecution procExec = new DiagnosticProcedureExecution
                            {
                                ID = diagnosticProcedure.ID,
                            };
                            if (testExec.PassStep != null)
                            {
                                procExec.NextSteps.Add(testExec.PassStep);
                            }

                            procExec.Messages = testExec.Messages;
                            step.Execution = procExec;
                            ProcessDiagnosticProcedureExecution(step, procExec);
                            return;
                        }
                        else
                        {
                            testExec.Test = design?.CreatePlaceholderTest(testExec.ID, step.Description);
                        }
                    }

                    if (testExec.Test != null)
                    {
                        testExec.Test.IsUsed = true;
                        procedure = testExec.Test.Procedure;
                    }
                }
                // Fail successors are rebuilt from scratch on every visit, with capacity preset to
                // the number of fail links.
                step.NextFailSteps.Clear();
                step.NextFailSteps.Capacity = testExec.FailSteps.Count;
                DiagnosticStep? diags;
                foreach (NextTestStep nxts in testExec.FailSteps)
                {
                    if (nxts != null)
                    {
                        diags = null;
                        // A lookup exception is logged and only that fail link is skipped. The
                        // remaining links are still processed.
                        try
                        {
                            diags = DiagnosticSteps.Find(nxts.DiagnosticStep_ID) as DiagnosticStep;
                        }
                        catch (Exception ex)
                        {
                            ErrorLog.Report(ex, null);
                        }

                        if (diags != null)
                        {
                            step.NextFailSteps.Add(diags);
                            SetStepReferencesAndProbability(diags, step);
                            // The outcome label defaults to "<Unknown>" and is replaced by the
                            // test procedure's fail outcome name when a procedure is known.
                            diags.PriorStepOutcomeID = "<Unknown>";
                            if (procedure != null)
                            {
                                string outcomeName = procedure.Outcomes.GetFailOutcomeNameForOutcomeID(nxts.Outcome_ID);
                                diags.PriorStepOutcomeID = outcomeName;
                            }
                        }
                    }
                }

                // iterate through pass step (set if method call is not null)
                if (step.NextPassStep != null && !step.NextPassStep.IsDetectionTest)
                {
                    // Pass steps flagged as detection tests are not recursed into, but their
                    // current StepProbability is still used in the sum below.
                    SetStepReferencesAndProbability(step.NextPassStep as DiagnosticStep, step);
                }

                // The ProbabilityCalculated flag stops a step shared by several paths from being
                // summed again on later visits.
                if (step.ProbabilityCalculated == false)
                {
                    if (step.NextPassStep != null)
                    {
                        step.StepProbability = step.NextPassStep.StepProbability;
                    }
                    else
                    {
                        step.StepProbability = 0.0;
                    }
                    foreach (AbstractStep nfstep in step.NextFailSteps)
                    {
                        step.StepProbability += nfstep.StepProbability;
                    }
                    step.ProbabilityCalculated = true;
                }
            }

            else if (step.Execution is MaintenanceProcedureExecution mpExec)
            {
                if (step.ProbabilityCalculated == false)
                {
                    if (design != null)
                    {
                        MaintenanceProcedure? mprocedure = design.FindMaintenanceProcedureByID(mpExec.ID);
                        if (mprocedure != null)
                        {
                            // This adds to any value already stored. The flag is set only when the
                            // maintenance procedure is found, so a missing procedure leaves the
                            // step to be retried on a later visit.
                            step.StepProbability += mprocedure.Actions.IsolatedProbability;
                            step.ProbabilityCalculated = true;
                        }
                    }
                }
            }
            else if (step.Execution is DiagnosticProcedureExecution dpExec)
            {
                ProcessDiagnosticProcedureExecution(step, dpExec);
            }
        }

        /// <summary>
        /// ProcessDiagnosticProcedureExecution
        /// </summary>
        /// <param name="step"></param>
        /// <param name="dpexec"></param>
        private void ProcessDiagnosticProcedureExecution(AbstractStep? step, DiagnosticProcedureExecution dpexec)
        {
            if (step == null)
            {
                return;
            }

            // Fail successors are cleared before the parent check, so the step loses them even
            // when the method then returns early.
            step.NextFailSteps.Clear();
            if (ParentStrategy == null)
            {
                return;
            }

            foreach (NextTestStep nextStep in dpexec.NextSteps)
            {
                AbstractStep? diags = DiagnosticSteps.Find(nextStep.DiagnosticStep_ID);
                if (diags != null)
                {
                    // Only a TestPassed link becomes the pass step; every other link type
                    // counts as a fail step.
                    if (nextStep.StepType == NextStepType.TestPassed)
                    {
                        // A pass link is stored but not recursed into here, because the traversal
                        // of pass steps happens once after the loop.
                        step.NextPassStep = diags;
                    }
                    else
                    {
                        step.NextFailSteps.Add(diags);
                        SetStepReferencesAndProbability(diags as DiagnosticStep, step);
                    }

                    // Outcome names come from the secondary procedure whose ID the execution
                    // names. An outcome ID with no match leaves the step's previous label in
                    // place.
                    DiagnosticProcedure? dp = ParentStrategy.SecondaryProcedures.Find(dpexec.ID);
                    if (dp != null)
                    {
                        Outcome? outcome = dp.Outcomes.Find(o => o.ID == nextStep.Outcome_ID);
                        if (outcome != null)
                        {
                            diags.PriorStepOutcomeID = outcome.Name;
                        }
                    }
                }
            }


            // iterate through pass step
            if (step.NextPassStep != null && !step.NextPassStep.IsDetectionTest)
            {
                SetStepReferencesAndProbability(step.NextPassStep as DiagnosticStep, step);
            }

            // Same bottom-up rule as for test steps: the pass step's probability plus the sum of
            // the fail steps' probabilities.
            if (step.ProbabilityCalculated == false)
            {
                if (step.NextPassStep != null)
                {
                    step.StepProbability = step.NextPassStep.StepProbability;
                }
                else
                {
                    step.StepProbability = 0.0;
                }
                foreach (AbstractStep nfstep in step.NextFailSteps)
                {
                    step.StepProbability += nfstep.StepProbability;
                }
                step.ProbabilityCalculated = true;
            }
        }
        /// <summary>
        /// Code verifys whether Diagnostic Procedure has any steps that use a particular test or not
        /// </summary>
        /// <param name="test"></param>
        /// <returns></returns>
        public bool Contains(Test test)
        {
            // Matches by test ID among steps that execute a test, so it returns false for a
            // procedure with no steps.
            foreach (AbstractStep step in DiagnosticSteps)
            {
                if (step.Execution.ExecutionType == ExecutionType.Test)
                {
                    if (step.Execution.TestID == test.ID)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Code verifys whether Diagnostic Procedure has a particular DiagnosticStep
        /// </summary>
        /// <param name="step"></param>
        /// <returns></returns>
        public bool Contains(AbstractStep step)
        {
            // Steps are matched by ID alone, not by content.
            return DiagnosticSteps.Find(step.ID) != null;
        }


        /// <summary>
        /// SetTestProbabilitiesToDiagnostic
        /// </summary>
        /// <param name="InSequence"></param>
        public void SetTestProbabilitiesToDiagnostic(bool InSequence)
        {
            // Every test in the design is reset to 0 first. The probability of each step that runs
            // a test is then added to that test. Example: a test used by steps at 0.1 and 0.3 ends
            // at 0.4. Passing true counts only tests that SetTestSequence marked InSequence. The
            // step probabilities must already be computed.
            if (ParentStrategy?.Design == null)
            {
                return;
            }

            ParentStrategy.Design.Tests.ForEach(test => test.TestProbability = 0.0);
            Test? test = null;
            foreach (AbstractStep step in DiagnosticSteps)
            {
                if (step.Execution is TestExecution tse)
                {
                    test = tse.Test;
                    if (test != null)
                    {
                        if ((InSequence == false) || test.InSequence == true)
                        {
                            test.TestProbability += step.StepProbability;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Marks the step's test as InSequence, then recurses into fail test steps whose result
        /// path is included and into a non-detection pass test step when the result is missing or a
        /// pass or unknown. Only the starting step's result reaches the caller, because nested
        /// calls write into dummyResult. The method returns false when the step is not a test step
        /// or has no test.
        /// </summary>
        private static bool SetTestSequence(AbstractStep? step, TestResults? results, ref TestResult? result)
        {
            result = null;
            if (step == null || !(step.Execution is TestExecution tse))
            {
                return false;
            }
            Test? t = tse.Test;
            if (t == null)
            {
                return false;
            }

            t.InSequence = true;
            result = results?.FindTestResultByTestID(t.ID);
            TestResult? dummyResult = null;
            foreach (AbstractStep nfstep in step.NextFailSteps)
            {
                if ((nfstep.Execution is TestExecution) && nfstep.IncludeResultPath(result))
                {
                    SetTestSequence(nfstep, results, ref dummyResult);
                }
            }

            // Pass steps that are detection tests or not test steps are not followed.
            if ((step.NextPassStep != null) && !step.NextPassStep.IsDetectionTest && (step.NextPassStep.Execution is TestExecution))
            {
                if ((result == null) || result.Result.IsPassOrUnknown())
                {
                    SetTestSequence(step.NextPassStep, results, ref dummyResult);
                }
            }

            return true;
        }

        /// <summary>
        /// IsEquivalent
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public bool IsEquivalent(DiagnosticProcedure obj)
        {
            // Two procedures are equivalent when they have the same number of steps and every step
            // ID here is also found in the other procedure. Example: IDs {1, 2, 3} against {3, 2,
            // 1} are equivalent.
            if (DiagnosticSteps.Count != obj.DiagnosticSteps.Count)
            {
                return false;
            }

            // every step in this diagnostic procedure should be in the obj
            foreach (AbstractStep thisStep in DiagnosticSteps)
            {
                if (!obj.Contains(thisStep))
                {
                    return false;
                }
            }
            return true;
        }

        internal DiagnosticStep? FindDetectionTest(int testID)
        {
            // Searches only the detection steps that ReadPostProcessing gathered, so it returns
            // null until post-processing has run.
            return TestSortedDetection.Find(testID) as DiagnosticStep;
        }

        /// <summary>
        /// Sets the Procedure Tests to Used just
        /// as they are in the Diagnostic Procedure, regardless of what other diagnostic procedures use them
        /// </summary>
        public void SetProcedureTestsAsUsed()
        {
            // Only IsUsed is set. InSequence and IsDetectionTest are left unchanged, unlike in
            // InitializeSelectedProcedureTests.
            UsedTests.ForEach(test =>
            {
                test.IsUsed = true;
            });
        }

        /// <summary>
        /// Sets the Procedure Tests to Used and TestInSequence just
        /// as they are in the Diagnostic Procedure
        /// </summary>
        public void InitializeSelectedProcedureTests()
        {
            foreach (Test test in UsedTests)
            {
                // Each used test is marked used and in sequence, and its detection-test flag is
                // cleared.
                test.IsUsed = test.InSequence = true;
                test.IsDetectionTest = false;
            }

            return;
        }
        #endregion
    }
}
