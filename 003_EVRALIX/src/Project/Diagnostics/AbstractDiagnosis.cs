/*
 * Tracks the current step in one troubleshooting procedure and turns the path taken plus recorded
 * test results into suspected failures and item statuses. SetCurrentStep may pull the requested
 * step back one place when the same test already occurs earlier on the path. It then calls the
 * subclass's CalculateSuspectedFailures, updates the session's selected test, refills item
 * statuses and raises CurrentStepChanged. The Fill methods walk the step graph recursively,
 * entering nested procedures through the session's secondary diagnoses and counting the
 * maintenance steps they reach. IsEquivalent compares two diagnoses through applied-step lists
 * that ApplySession builds lazily through the subclass.
 */
namespace EVRALIX.Project.Diagnostics
{
    using EVRALIX.Project.Events;
    using EVRALIX.Project.Maintenance;
    using EVRALIX.Project.Scripting;
    using EVRALIX.Project.Tests.Results;
    using EVRALIX.Workbench.Session;
    using System;
    using System.Linq;

    /// <summary>
    /// Subclasses decide how test steps contribute suspects and how applied steps are collected.
    /// The base owns ItemStatuses, and on Dispose it releases that object and every event
    /// subscriber.
    /// </summary>
    public abstract class AbstractDiagnosis : IDisposable
    {
        /// <summary>
        /// In this class only the constructor and SetCurrentStep assign it. It can differ from the
        /// step passed to SetCurrentStep when the dual-test correction moves back one step.
        /// </summary>
        protected AbstractStep _currentStep;
        /// <summary>
        /// Counts maintenance steps for the current calculation.
        /// CalculateIndependentSuspectedFailures zeroes it, and the Fill methods increment it
        /// through their ref parameter; a final value of 1 means the suspects are isolated.
        /// </summary>
        private int mcount;

        public event CurrentStepChangedHandler CurrentStepChanged;
        protected virtual void OnCurrentStepChanged(CurrentStepChangedArgs e)
        {
            CurrentStepChanged?.Invoke(this, e);
        }

        public event ItemStatusCalculatedHandler ItemStatusCalculated;
        /// <summary>
        /// Forwards the event with the ItemStatuses instance as sender rather than this diagnosis,
        /// so handlers see the status object that finished calculating.
        /// </summary>
        protected virtual void OnItemStatusCalculated(ItemStatuses sender, EventArgs e)
        {
            ItemStatusCalculated?.Invoke(sender, e);
        }

        public event EventHandler SuspectsCalculated;
        protected virtual void OnSuspectsCalculated(EventArgs e)
        {
            if (SuspectsCalculated != null)
            {
                SuspectsCalculated(this, e);
            }
        }

        /// <summary>
        /// Gets the troubleshooting procedure that this diagnostic represents
        /// </summary>
        public ITroubleshootingProcedure Procedure { get; private set; }

        /// <summary>
        /// Gets the current step in this diagnosis
        /// </summary>
        public AbstractStep CurrentStep
        {
            get { return _currentStep; }
        }

        /// <summary>
        /// Sets the current step to be another step
        /// </summary>
        /// <param name="nextStep">The step to use to set the current step</param>
        public void SetCurrentStep(AbstractStep nextStep,
            TestResults results)
        {
            // Re-selecting the step that is already current skips the dual-test correction and all
            // recalculation, but listeners are still notified.
            if (_currentStep == nextStep)
            {
                OnCurrentStepChanged(new CurrentStepChangedArgs(nextStep));
                return;
            }
            // This is the copy the dual-test correction may move back. nextStep itself stays
            // unchanged and is what the CurrentStepChanged event reports at the end.
            AbstractStep tempNextStep = nextStep;

            //
            // Correct to the last test if this step is a dual test
            //
            if (nextStep != null &&
                nextStep.Execution.ExecutionType == ExecutionType.Test)
            {
                Tests.Test currentTest = (nextStep.Execution as TestExecution)?.Test;

                bool hasDual = false;
                AbstractStep checkStep = tempNextStep;
                AbstractDiagnosis diag = this;
                // Searches for an earlier use of the same test, first along this procedure's prior
                // steps from the requested step, then from each calling step up the chain of
                // calling diagnoses. On the first hit the loop stops after moving tempNextStep
                // back exactly one step from the requested step, whichever level the hit came
                // from. Example: for the path A(test T1) → B(T2) → C(T1), requesting C finds T1 at
                // A, so B becomes current. With no hit, the walk ends at a diagnosis with no
                // CallingStep and the requested step is kept.
                do
                {
                    hasDual = HasDual(checkStep, currentTest);
                    if(hasDual)
                    {
                        tempNextStep = tempNextStep?.PriorStep;
                        checkStep = tempNextStep;
                    }
                    else
                    {
                        checkStep = diag?.CallingStep;
                        diag = diag?.CallingProcedureDiagnosis;
                    }

                } while (!hasDual && checkStep != null);
            }

            _currentStep = tempNextStep;
            // Suspects are recalculated against the corrected step. After that the pending flag is
            // cleared and the item statuses are marked stale so that FillLists below rebuilds
            // them.
            CalculateSuspectedFailures(results);
            this.CalculationPending = false;
            if (ItemStatuses != null)
            {
                ItemStatuses.StatusCalculated = false;
            }

            // The session's selected test follows the corrected current step. It is that step's
            // test for a test step and null otherwise, including when there is no current step.
            if (_currentStep != null)
            {
                if (_currentStep.Execution.ExecutionType == ExecutionType.Test)
                {
                    TestExecution tExecution = _currentStep.Execution as TestExecution;
                    this.ParentSession.SelectedTest = tExecution?.Test;
                }
                else
                {
                    this.ParentSession.SelectedTest = null;
                }
            }
            else
            {
                this.ParentSession.SelectedTest = null;
            }

            //
            // update display of item statuses...
            ProjectData design = this.Procedure.ParentStrategy?.Design;
            // The item status lists are refilled only when there is a step and the procedure's
            // strategy has a design. Otherwise they keep their previous contents, apart from the
            // StatusCalculated reset above.
            if (tempNextStep != null &&
                design != null)
            {
                ItemStatuses?.FillLists(
                    tempNextStep,
                    this.SuspectedFailures,
                    design);
            }
            // Listeners receive the requested step, not the corrected _currentStep, so a handler
            // that needs the step actually made current must read CurrentStep.
            OnCurrentStepChanged(new CurrentStepChangedArgs(nextStep));
        }

        /// <summary>
        /// Gets the SuspectedFailures that could be responsible for the current step
        /// </summary>
        public SuspectedFailures SuspectedFailures { get; private set; }

        /// <summary>
        /// Gets of sets the ItemStatuses that indicate the likelihood of each item
        /// in the Core Design being responsible for the failures detected
        /// </summary>
        public ItemStatuses ItemStatuses { get; protected set; }

        /// <summary>
        /// Gets the parent EVRALIX session
        /// </summary>
        public WorkbenchSession ParentSession { get; private set; }

        /// <summary>
        /// Gets or sets the CalculationPending
        /// </summary>
        public bool CalculationPending { get; set; }

        /// <summary>
        /// Holds the DiagnosticProcedure that called the current ones
        /// </summary>
        public virtual AbstractDiagnosis CallingProcedureDiagnosis { get; set; }

        /// <summary>
        /// gets or sets the CallingStep
        /// </summary>
        public virtual AbstractStep CallingStep { get; set; }

        /// <summary>
        /// Checks if a step has a previous dual step that used the same test
        /// </summary>
        private static bool HasDual(AbstractStep step,
            Tests.Test currentTest)
        {
            bool result = false;
            // The scan starts from the prior step, so a step never counts as its own dual. It runs
            // back to the start of the PriorStep chain and compares Test references.
            AbstractStep checkStep = step?.PriorStep;
            while (checkStep != null)
            {
                // Non-test steps are skipped but do not stop the walk.
                if (checkStep.Execution.ExecutionType == ExecutionType.Test)
                {
                    if (((TestExecution)checkStep.Execution).Test == currentTest)
                    {
                        result = true;
                        break;
                    }
                }
                checkStep = checkStep.PriorStep;
            }
            return result;
        }

        /// <summary>
        /// Gets a list of DiagnosticSteps that have been applied
        /// </summary>
        public DiagnosticStepCollection AppliedSteps { get; protected set; } = new DiagnosticStepCollection();

        /// <summary>
        /// Gets a list of equivalent DiagnosticSteps that have been applied
        /// </summary>
        public DiagnosticStepCollection AppliedEquivalentSteps { get; protected set; } = new DiagnosticStepCollection();

        /// <summary>
        /// Initializes a new instance of the AbstractDiagnosis class.
        /// </summary>
        public AbstractDiagnosis(ITroubleshootingProcedure procedure,
            WorkbenchSession session)
        {
            Procedure = procedure;

            ParentSession = session;

            _currentStep = null;

            // Each diagnosis gets its own suspect and status objects. Dispose(bool) removes the
            // ItemStatuses subscription again.
            SuspectedFailures = new SuspectedFailures();
            ItemStatuses = new ItemStatuses();
            ItemStatuses.ItemStatusCalculated += ItemStatuses_ItemStatusCalculated;

            CalculationPending = false;
            AppliedSteps = new DiagnosticStepCollection();
            AppliedEquivalentSteps = new DiagnosticStepCollection();

            CallingProcedureDiagnosis = null;
            CallingStep = null;
        }

        private void ItemStatuses_ItemStatusCalculated(ItemStatuses sender, EventArgs e)
        {
            OnItemStatusCalculated(sender, e);
        }

        public abstract void CalculateSuspectedFailures(TestResults results);

        /// <summary>
        /// Performs application-defined tasks associated with freeing,
        /// releasing, or resetting unmanaged resources.
        /// </summary>
        /// <remarks>from IDispose</remarks>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Allows an IDispose to attempt to free resources and perform other
        /// cleanup operations before the Idispose is reclaimed by garbage collection
        /// </summary>
        /// <remarks>from IDispose</remarks>
        protected virtual void Dispose(bool disposing)
        {
            // Only the managed path does any work. The ItemStatuses handler is detached before
            // disposal and the property is set to null, which the null checks in SetCurrentStep
            // tolerate.
            if (disposing)
            {
                if (ItemStatuses != null)
                {
                    ItemStatuses.ItemStatusCalculated -= ItemStatuses_ItemStatusCalculated;
                    ItemStatuses.Dispose();
                    ItemStatuses = null;
                }

                if (CurrentStepChanged != null)
                {
                    // Each invocation list is copied before handlers are removed one by one.
                    // Subscribers that never unsubscribed then stop holding references to this
                    // diagnosis and stop receiving its events.
                    foreach (CurrentStepChangedHandler dely in CurrentStepChanged.GetInvocationList().Cast<CurrentStepChangedHandler>())
                    {
                        CurrentStepChanged -= dely;
                    }
                }

                if (ItemStatusCalculated != null)
                {
                    foreach (ItemStatusCalculatedHandler dely in ItemStatusCalculated.GetInvocationList().Cast<ItemStatusCalculatedHandler>())
                    {
                        ItemStatusCalculated -= dely;
                    }
                }

                if (SuspectsCalculated != null)
                {
                    foreach (EventHandler dely in SuspectsCalculated.GetInvocationList().Cast<EventHandler>())
                    {
                        SuspectsCalculated -= dely;
                    }
                }
            }
        }

        /// <summary>
        /// Calculates a list of SuspectedFailures from the test results and design.
        /// </summary>
        /// <param name="testResults">The TestResults used to Calculate the SuspectedFailures</param>
        /// <param name="design">The ProjectData used to Calculate the SuspectedFailures</param>
        public void CalculateIndependentSuspectedFailures(TestResults testResults, ProjectData design)
        {
            // The counter, the pending flag and the suspect list are reset before the null check,
            // so a null testResults leaves an empty suspect set rather than stale entries.
            this.mcount = 0;
            this.CalculationPending = false;
            SuspectedFailures.Clear();

            if (testResults == null)
            {
                return;
            }

            // A current step that is not a detection test anchors the walk. With no current step,
            // or a detection-test current step, the walk starts at the procedure's first
            // diagnostic step, and an empty procedure adds nothing.
            if (_currentStep != null &&
                _currentStep.IsDetectionTest == false)
            {
                FillSuspectedFailuresFromStep(_currentStep, testResults, design, ref mcount);
            }
            else if (Procedure.DiagnosticSteps.Count > 0)
            {
                FillSuspectedFailuresFromStep(Procedure.DiagnosticSteps[0], testResults, design, ref mcount);
            }
            // Isolated means exactly one maintenance step was reached: reaching 0 (nothing found)
            // or 2 (two candidate repairs) both give false.
            SuspectedFailures.SetIsolated(mcount == 1);
        }

        protected void FillSuspectedFailuresFromStep(AbstractStep step, TestResults results, 
            ProjectData design, ref int maintenanceCount)
        {
            // End steps and any other execution type fall through the switch and add nothing.
            if (step == null || step.Execution == null)
            {
                return;
            }

            switch (step.Execution.ExecutionType)
            {
                case ExecutionType.Test:
                    FillSuspectedFailuresFromTestStep(step, results);
                    break;
                case ExecutionType.MaintenanceProcedure:
                    FillSuspectedFailuresFromMaintenanceStep(design, step, ref maintenanceCount);
                    break;
                case ExecutionType.DiagnosticProcedure:
                    // A nested procedure entered from an ordinary step may use its own pass result
                    // and pass continuation.
                    FillSuspectedFailuresFromProcedureStep(step, results, design, ref maintenanceCount, true);
                    break;
            }
        }

        protected void FillSuspectedFailuresFromMaintenanceStep(ProjectData design,
            AbstractStep currentStep, ref int maintenanceCount)
        {
            // The caller must supply a maintenance step. The count rises only when a design is
            // given, so without a design the step neither counts toward isolation nor adds
            // suspects.
            MaintenanceProcedureExecution Mexec = (MaintenanceProcedureExecution)currentStep.Execution;
            if (Mexec == null || design == null)
            {
                return;
            }
            maintenanceCount++;

            // Adds the execution's root functions, root failure modes and suspected downstream and
            // upstream connections as suspects, walking each list from its end.
            for (int i = Mexec.RootFunction_IDs.Count - 1; i >= 0; i--)
            {
                SuspectedFailures.AddFailureToSuspectedFunctions(Mexec.RootFunction_IDs[i]);
            }

            for (int i = Mexec.RootFailureMode_IDs.Count - 1; i >= 0; i--)
            {
                SuspectedFailures.AddFailureToSuspectedFailureModes(Mexec.RootFailureMode_IDs[i]);
            }

            for (int i = Mexec.SuspectedConnections.DownstreamInputs.Count - 1; i >= 0; i--)
            {
                SuspectedFailures.AddDownstreamConnection(Mexec.SuspectedConnections.DownstreamInputs[i]);
            }

            for (int i = Mexec.SuspectedConnections.UpstreamInputs.Count - 1; i >= 0; i--)
            {
                SuspectedFailures.AddUpstreamConnection(Mexec.SuspectedConnections.UpstreamInputs[i]);
            }

            // Add action items
            MaintenanceProcedure mProc = design.FindMaintenanceProcedureByID(Mexec.ID);
            // Repair items come from the design's maintenance procedure with the execution's ID,
            // each weighted by its action's isolated failure probability. If that procedure or its
            // action list is missing, this part is skipped.
            if (mProc != null)
            {
                MaintenanceActionCollection actions = mProc.Actions;
                if (actions != null)
                {
                    for (int i = actions.Count - 1; i >= 0; i--)
                    {
                        MaintenanceAction action = actions[i];
                        SuspectedFailures.AddItemProbToRepairItems(action.DesignItem, false,
                            action.IsolatedFailProb);
                    }
                }
            }
        }

        protected void FillSuspectedFailuresFromProcedureStep(AbstractStep currentStep, TestResults results,
            ProjectData design, ref int maintenanceCount, bool doPass)
        {
            if(currentStep == null)
            {
                return;
            }

            DiagnosticProcedureExecution dExec = (DiagnosticProcedureExecution)currentStep.Execution;
            if (dExec == null || results == null)
            {
                return;
            }

            DiagnosticProcedureDiagnosis procDiagnosis = null;
            ITroubleshootingProcedure nextProcedure = dExec.Procedure;
            // The nested diagnosis is found among the session's secondary diagnoses by procedure
            // reference. An independent-procedure diagnosis is replaced by its parent diagnosis.
            // With no match, or a diagnosis of another type, nothing is added.
            AbstractDiagnosis diagnosis = ParentSession.SecondaryDiagnoses.Find(d => d.Procedure == nextProcedure);
            if (diagnosis is DiagnosticProcedureDiagnosis)
            {
                procDiagnosis = diagnosis as DiagnosticProcedureDiagnosis;
            } else if ( diagnosis is IndependentProcedureDiagnosis)
            {
                procDiagnosis = (diagnosis as IndependentProcedureDiagnosis).ParentDiagnosis;
            } else
            {
                return;
            }

            // Detection procedure processing
            if (procDiagnosis?.DiagnosticProcedure?.IsIndependentProcedures == true)
            {
                // The flag becomes true when any detection step of the nested procedure has a Fail
                // result. When doPass is set, a Pass result for the procedure execution itself
                // also sets it. The flag chooses which of the two branches below builds the
                // suspects.
                bool nextProcedurePasses = false;
                foreach (AbstractStep detectStep in procDiagnosis.DiagnosticProcedure.DetectionSteps)
                {
                    TestResult result = results.FindTestResultByDiagnosticStep(detectStep);
                    if (result != null &&
                        result.Result == Result.Fail)
                    {
                        nextProcedurePasses = true;
                    }
                }

                TestResult detExecResult = results.FindTestResultByDiagnosticStepExecution(dExec);
                if (doPass && detExecResult != null &&
                    detExecResult.Result == Result.Pass)
                {
                    nextProcedurePasses = true;
                }

                // With no detection failure and no usable Pass result, every detection step is
                // explored. Test steps are followed through all their fail branches, nested
                // procedures are entered with doPass false, and maintenance steps are added
                // directly.
                if (!nextProcedurePasses)
                {
                    foreach (AbstractStep detectStep in procDiagnosis.DiagnosticProcedure.DetectionSteps)
                    {
                        switch (detectStep.Execution.ExecutionType)
                        {
                            case ExecutionType.Test:
                                foreach (AbstractStep step in detectStep.NextFailSteps)
                                {
                                    FillSuspectedFailuresFromStep(step, results, design, ref maintenanceCount);
                                }

                                break;
                            case ExecutionType.DiagnosticProcedure:
                                FillSuspectedFailuresFromProcedureStep(detectStep, results, design, ref maintenanceCount, false);
                                break;
                            case ExecutionType.MaintenanceProcedure:
                                FillSuspectedFailuresFromMaintenanceStep(design, detectStep, ref maintenanceCount);
                                break;
                            default: break;
                        }
                    }

                    //
                    // For procedures that started at a failed end-step overall
                    //
                    if (doPass)
                    {
                        // When doPass is set, the path also continues past the procedure, normally
                        // to its own NextPassStep. If that is missing and the nested diagnosis has
                        // a calling diagnosis and calling step, the step named by the TestPassed
                        // entry is looked up in the calling procedure. Whenever that compound
                        // condition is false, including when NextPassStep is already set, a
                        // ChildStep uses its parent's NextPassStep instead.
                        NextTestStep passStep = dExec.NextSteps.Find(ns => ns.StepType ==
                            NextStepType.TestPassed);
                        AbstractStep nextStep = currentStep.NextPassStep;
                        if (nextStep == null &&
                            procDiagnosis.CallingProcedureDiagnosis != null &&
                            procDiagnosis.CallingStep != null &&
                            passStep != null)
                        {
                            nextStep = procDiagnosis.CallingProcedureDiagnosis.Procedure.DiagnosticSteps.FindByID(passStep.DiagnosticStep_ID);
                        }
                        else
                        {
                            if (currentStep is ChildStep childStep)
                            {
                                nextStep = childStep.Parent.NextPassStep;
                            }
                        }

                        if (nextStep != null)
                        {
                            FillSuspectedFailuresFromStep(nextStep, results, design, ref maintenanceCount);
                        }
                    }
                }
                else
                {
                    // A Pass result for the execution leads on to NextPassStep only when doPass is
                    // set and the nested diagnosis has a calling diagnosis. Without that Pass
                    // result, only the detection steps that actually failed are followed.
                    if(detExecResult != null &&
                        detExecResult.Result == Result.Pass)
                    {
                        if (doPass)
                        {
                            NextTestStep passStep = dExec.NextSteps.Find(ns => ns.StepType ==
                                NextStepType.TestPassed);
                            if (procDiagnosis?.CallingProcedureDiagnosis != null)
                            {
                                AbstractStep nextStep = currentStep.NextPassStep;
                                if (nextStep != null)
                                    FillSuspectedFailuresFromStep(nextStep, results, design, ref maintenanceCount);
                            }
                        }
                    }
                    else
                    {
                        foreach (AbstractStep detectStep in procDiagnosis.DiagnosticProcedure.DetectionSteps)
                        {
                            TestResult result = results.FindTestResultByDiagnosticStep(detectStep);
                            if (result != null &&
                                result.Result == Result.Fail)
                            {
                                FillSuspectedFailuresFromStep(detectStep, results, design, ref maintenanceCount);
                            }
                        }
                    }
                }
            }
            else
            {
                // Ordinary nested procedures are entered at their start step. A missing start ID
                // looks up ID 0, and no matching step adds nothing.
                AbstractStep start = procDiagnosis?.DiagnosticProcedure?.DiagnosticSteps.Find(
                    procDiagnosis?.DiagnosticProcedure?.StartDiagnosticStep_ID ?? 0);
                if (start != null)
                {
                    FillSuspectedFailuresFromStep(start, results, design, ref maintenanceCount);
                }
            }
        }

        /// <summary>
        /// Determines if this diagnosis captures a sequence of test steps that
        /// is the same as another diagnsosis. These diagnoses are for diffent
        /// procedures so they have the same outcome, but they were
        /// produced using different paths.
        /// </summary>
        /// <param name="secondDiagnosis">The diagnosis to check for equivalency</param>
        /// <returns>A value idicating if the provided session is equivalent to this instance</returns>
        public bool IsEquivalent(AbstractDiagnosis secondDiagnosis,
            TestResults guidedResults)
        {
            //
            // This has to be done to cover for the user of the GudedResults being calculated correctly
            //
            if (!SessionIsApplied)
            {
                // Both diagnoses build their applied-step lists on first use. Once
                // SessionIsApplied is true, the stored lists are reused even if a different
                // guidedResults is passed.
                ApplySession(guidedResults);
            }

            if (!secondDiagnosis.SessionIsApplied)
            {
                secondDiagnosis.ApplySession(guidedResults);
            }

            // Equivalence needs equal counts and every applied step of this diagnosis to appear
            // among the other's equivalent steps. The check runs one way only, so
            // a.IsEquivalent(b) and b.IsEquivalent(a) can differ.
            if (AppliedSteps.Count != secondDiagnosis.AppliedSteps.Count)
            {
                return false;
            }

            for (int i = AppliedSteps.Count - 1; i >= 0; i--)
            {
                if (!secondDiagnosis.AppliedEquivalentSteps.Contains(AppliedSteps[i]))
                {
                    return false;
                }
            }
            return true;
        }

        internal void ApplySession(TestResults guidedResults)
        {
            // Both lists are cleared first so that a repeated application rebuilds them instead of
            // appending. The subclass fills them starting from _currentStep, which may be null.
            AppliedSteps.Clear();
            AppliedEquivalentSteps.Clear();

            AddToAppliedSteps(_currentStep, guidedResults);

            SessionIsApplied = true;
        }

        protected abstract void AddToAppliedSteps(AbstractStep step, TestResults guidedResults);

        /// <summary>
        /// Gets a value indicating whether the session has been applied
        /// </summary>
        public bool SessionIsApplied { get; protected set; }

        /// <summary>
        /// Gets a value indicating whether or not this diagnosis is
        /// Fully isolated based on the currentStep
        /// </summary>
        public bool IsFullIsolated
        {
            get
            {
                // Returns true only for a current step that is neither a test nor a nested
                // diagnostic procedure, for example a maintenance or end step.
                if (CurrentStep == null)
                {
                    return false;
                }
                if (CurrentStep.Execution.ExecutionType == ExecutionType.Test)
                {
                    return false;
                }
                if (CurrentStep.Execution.ExecutionType == ExecutionType.DiagnosticProcedure)
                {
                    return false;
                }
                return true;
            }
        }

        public ProcedureDiagnosisCollection ParentList { get; internal set; }

        public virtual void Select()
        {
            // A diagnosis outside any collection ignores selection.
            if (ParentList != null)
            {
                ParentList.SetSelectedDiagnosis(this);
            }
        }

        /// <summary>
        /// Indicates if this diagnosis is in the diagnosis tree anywhere
        /// </summary>
        public bool InTree { get; set; }

        protected abstract void FillSuspectedFailuresFromTestStep(AbstractStep step,
            TestResults results);

        /// <summary>
        /// Reset the value of setByPriorProcedure to indicate if the last step in a procedure
        /// has ever been run before, and use that information to set the setByPriorProcedure
        /// values of previous steps
        /// </summary>
        public void SetPriorForProcedure()
        {
            // Clear all values
            Procedure.DiagnosticSteps.ForEach(p => p.SetByPriorProcedure = false);

            // Flags are cleared only on this procedure's steps. The walk then goes back from the
            // calling step through its PriorStep chain in the calling procedure, marking each
            // DiagnosticStep, or a ChildStep's parent, together with that step's equivalent steps.
            // It does not climb into the calling diagnosis's own caller.
            AbstractStep checkStep = this.CallingStep;
            DiagnosticStep prior = null;
            while (checkStep != null)
            {
                prior = null;
                if (checkStep is DiagnosticStep)
                {
                    prior = checkStep as DiagnosticStep;
                }
                else if (checkStep is ChildStep)
                {
                    prior = (checkStep as ChildStep)?.Parent;
                }

                if (prior != null)
                {
                    if (prior.EquivalentSteps != null)
                    {
                        foreach (AbstractStep eqStep in prior.EquivalentSteps)
                        {
                            if (eqStep != prior)
                            {
                                eqStep.SetByPriorProcedure = true;
                            }
                        }
                    }
                    prior.SetByPriorProcedure = true;
                }
                checkStep = checkStep.PriorStep;
            }
        }
    }
}
