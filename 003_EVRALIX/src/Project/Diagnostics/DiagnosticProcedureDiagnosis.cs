/*
 * Tracks diagnosis within one diagnostic procedure: it walks test results through the procedure's
 * steps to find the step reached, then builds suspected failures and item statuses from that step.
 * When the procedure uses independent procedures, each failing initial detection step gets its own
 * child diagnosis in IndependentDiagnosis. One child is picked as SelectedDiagnosis, and its
 * current step is mirrored here. ApplyTestResults is the entry point for new results: it updates
 * the current step, raises AnyStepChanged when the step or the selection moved, and then refreshes
 * popup message visibility. CalculateSuspectedFailures and ApplyTestResults2 rebuild the suspects
 * from the current step, and IsDetected flags CalculationPending whenever it is set.
 */
using EVRALIX.Project.IDs;
using EVRALIX.Project.Tests;
using EVRALIX.Project.Tests.Results;
using EVRALIX.Project.Types;
using EVRALIX.Workbench;
using EVRALIX.Workbench.Session;
using System;
using System.Collections.Generic;
using System.Linq;
using EVRALIX.Collections;
using EVRALIX.Project.Maintenance;

namespace EVRALIX.Project.Diagnostics
{
    /// <summary>
    /// Diagnostic Procedure Diagnosis is the class that contains the  Diagnosis related to a Diagnostic Procedure.
    /// </summary>
    public class DiagnosticProcedureDiagnosis : AbstractDiagnosis
    {
        /// <summary>
        /// Raised after each assignment of a different value to SelectedDiagnosis, including null.
        /// Assigning the same reference raises nothing.
        /// </summary>
        public event EventHandler? SelectedDiagnosisChanged;
        protected virtual void OnSelectedDiagnosisChanged(EventArgs e)
        {
            this.SelectedDiagnosisChanged?.Invoke(this, e);
        }
        /// <summary>
        /// Raised only by ApplyTestResults, and only when that call changed the reached step or
        /// cleared or reset the independent selection.
        /// </summary>
        public event EventHandler? AnyStepChanged;
        protected virtual void OnAnyStepChanged(EventArgs e)
        {
            this.AnyStepChanged?.Invoke(this, e);
        }

        /// <summary>
        /// Base disposal runs first. Each handler is then removed one by one from a snapshot of the
        /// invocation list, so neither event keeps listener objects referenced after disposal.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            if (disposing)
            {
                if (SelectedDiagnosisChanged != null)
                {
                    foreach (EventHandler key in SelectedDiagnosisChanged.GetInvocationList().Cast<EventHandler>()) { this.SelectedDiagnosisChanged -= key; }
                }
                if (AnyStepChanged != null)
                {
                    foreach (EventHandler key in AnyStepChanged.GetInvocationList().Cast<EventHandler>()) { this.AnyStepChanged -= key; }
                }
            }
        }

        /// <summary>
        /// Set in the constructor by a type test on the procedure passed in, so it is null when
        /// that procedure is not a DiagnosticProcedure. Almost every method here returns early in
        /// that case.
        /// </summary>
        public DiagnosticProcedure? DiagnosticProcedure { get; private set; }
        /// <summary>
        /// Set by the same type test as DiagnosticProcedure and left null when the procedure is not
        /// a DynamicProcedure.
        /// </summary>
        public DynamicProcedure? DynamicProcedure { get; private set; }
        public List<AbstractStep> DynamicTroubleshootingSequence { get; set; } = new List<AbstractStep>();
        /// <summary>
        /// Child diagnoses used in independent mode. ApplyTestResults adds and removes entries as
        /// detection steps fail or stop failing.
        /// </summary>
        public IndependentProcedureDiagnosisCollection IndependentDiagnosis { get; private set; } = new IndependentProcedureDiagnosisCollection();
        private bool _isDetected = false;
        /// <summary>
        /// Shared counter passed by ref into every FillSuspectedFailuresFromStep call of one
        /// calculation. It is reset to zero before each fill, and a final value of exactly one
        /// marks the suspects as isolated.
        /// </summary>
        private int mcount;


        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="procedure">The diagnostic procedure containing the diagnosis</param>
        /// <param name="session">The workbench session in which the diagnosis takes place</param>
        public DiagnosticProcedureDiagnosis(ITroubleshootingProcedure procedure, WorkbenchSession session) : base(procedure, session)
        {
            // Storing both casts lets later code test which kind of procedure this is without
            // casting again.
            this.DiagnosticProcedure = procedure as DiagnosticProcedure;
            this.DynamicProcedure = procedure as DynamicProcedure;
            this.DynamicTroubleshootingSequence = new List<AbstractStep>();
            this.IndependentDiagnosis = new IndependentProcedureDiagnosisCollection();
            this.IsGroupedStatus = false;
            this.IsDetected = false;
            this.ProcedureEntryCodes = null;
        }

        /// <summary>
        /// Resolves to null when there is no diagnostic procedure or no parent strategy. Callers
        /// treat null as "nothing can be calculated" and skip their fill steps.
        /// </summary>
        private ProjectData? Design
        {
            get
            {
                if (this.DiagnosticProcedure == null)
                { return null; }
                if (this.DiagnosticProcedure.ParentStrategy == null)
                { return null; }
                return this.DiagnosticProcedure.ParentStrategy.Design;
            }
        }

        /// <summary>
        /// The independent child whose current step drives this diagnosis. It is meaningful only
        /// when the procedure uses independent procedures.
        /// </summary>
        public IndependentProcedureDiagnosis? SelectedDiagnosis
        {
            get
            {
                return this._selectedDiagnosis;
            }
            set
            {
                // Returning early on the same reference avoids refilling item statuses and
                // re-raising the event.
                if (this._selectedDiagnosis == value)
                { return; }
                this._selectedDiagnosis = value;

                // Item statuses are filled only when a child with a current step and a design are
                // both present. Otherwise, including when the selection is cleared, the session is
                // told to reset its view mode colours.
                if (this._selectedDiagnosis != null && this._selectedDiagnosis.CurrentStep != null && this.Design != null)
                {
                    // The child's item statuses are filled from the child's step, but with this
                    // parent's SuspectedFailures collection.
                    _selectedDiagnosis.ItemStatuses?.FillLists(this._selectedDiagnosis.CurrentStep, this.SuspectedFailures, this.Design);
                }
                else
                {
                    this.ParentSession.SetViewModeColors();

                }
                this.OnSelectedDiagnosisChanged(EventArgs.Empty);
            }
        }

        private IndependentProcedureDiagnosis? _selectedDiagnosis;

        public IndependentProcedureSelection ProcedureSelectionMethod { get; set; }
        public bool IsGroupedStatus { get; set; }

        public List<ItemStatuses>? GetItemStatusesList()
        {
            return this.IndependentDiagnosis.GetItemStatusesList();
        }
        public FaultCodes? entryCodes;
        public FaultCodes? ProcedureEntryCodes
        {
            get { return entryCodes; }
            set { this.entryCodes = value; }
        }

        /// <summary>
        /// Every assignment, even of an unchanged value, marks the suspects as needing
        /// recalculation.
        /// </summary>
        public bool IsDetected
        {
            get { return _isDetected; }
            set { _isDetected = value; this.CalculationPending = true; }
        }

        /// <summary>
        /// True only in Sequence detection mode, with a current step and at least one detection
        /// step. With a prior step, it is true when the current step is that prior's pass branch
        /// and the prior is the last detection step: for detection steps A and B where B passes to
        /// C, a current C is at no faults found. Without a prior step, it is true only for a
        /// maintenance procedure step.
        /// </summary>
        public bool AtNoFaultsFound
        {
            get
            {
                if (this.DiagnosticProcedure == null)
                { return false; }
                if (this.DiagnosticProcedure.DetectionApproach != DetectionApproach.Sequence)
                { return false; }

                if (CurrentStep == null || DiagnosticProcedure.DetectionSteps.Count == 0)
                { return false; }

                AbstractStep? prior = CurrentStep.PriorStep;
                if (prior != null)
                {
                    if (prior.NextPassStep != CurrentStep) { return false; }
                    return prior == DiagnosticProcedure.DetectionSteps[DiagnosticProcedure.DetectionSteps.Count - 1];
                }

                return CurrentStep.Execution.ExecutionType == ExecutionType.MaintenanceProcedure;
            }
        }

        /// <summary>
        /// There has been a change in test results.  In some cases reevaluate which step (item) has been reached.
        /// </summary>
        /// <param name="testResults"></param>
        public override void CalculateSuspectedFailures(TestResults? testResults)
        {
            // The counter, pending flag and suspects are reset before the null check, so a null
            // result set leaves empty suspects and raises no suspects-calculated event.
            mcount = 0;
            CalculationPending = false;
            this.SuspectedFailures.Clear();
            if (testResults == null)
            { return; }
            try
            {
                // In independent mode, each child recalculates its own suspects and all of them
                // are merged into this diagnosis.
                if (this.DiagnosticProcedure?.IsIndependentProcedures == true)
                {

                    foreach (IndependentProcedureDiagnosis ipd in this.IndependentDiagnosis)
                    {
                        ipd.CalculateSuspectedFailures(testResults);
                        this.SuspectedFailures.AddSuspectedFailures(ipd.SuspectedFailures);
                    }
                }
                else if (this.Design != null && this._currentStep != null)
                {
                    // A detection test step contributes no suspects, except when detection is
                    // omitted and IsDetected is already true.
                    if (!_currentStep.IsDetectionTest || (this.DiagnosticProcedure?.DetectionApproach == DetectionApproach.Omitted && this.IsDetected))
                    {
                        FillSuspectedFailuresFromStep(this._currentStep, testResults, this.Design, ref mcount);
                        this.SuspectedFailures.SetIsolated(this.mcount == 1);
                    }
                }
                // Connection lists are sorted by item after every calculation that gets this far,
                // whichever branch filled them.
                this.SuspectedFailures.UpstreamConnections.SortByItem();
                this.SuspectedFailures.DownstreamConnections.SortByItem();

            }
            catch
            {
            }
            // Any exception during the fill is swallowed, so listeners are still told the
            // calculation finished, even with partial suspects.
            this.OnSuspectsCalculated(EventArgs.Empty);
        }

        /// <summary>
        /// Returns the diagnosis the caller should treat as the main diagnosis from now on. The
        /// value passed in is threaded through each child's ApplyTestResults and may be replaced
        /// along the way.
        /// </summary>
        public DiagnosticProcedureDiagnosis? ApplyTestResults(TestResults results, DiagnosticProcedureDiagnosis? currentMainDiagnosis, bool automatedSelection)
        {

            bool drawingChanged = false;

            if (this.DiagnosticProcedure?.IsIndependentProcedures == true)
            {
                // The selection is remembered before children are added or removed, so it can be
                // restored to a child for the same independent procedure afterwards.
                var oldSelectedIndependent = this._selectedDiagnosis;
                foreach (var detectionSet in this.DiagnosticProcedure.DetectionSteps)
                {
                    if (detectionSet.Execution is TestExecution execution)
                    {
                        Test? test = execution.Test;
                        if (test != null)
                        {
                            TestResult? testResult = results.FindTestResultByTestID(test.ID);
                            // Only a failed result flagged as an initial detection creates or
                            // keeps a child for this detection step. Any other outcome, including
                            // no result, removes that child.
                            if (testResult != null && testResult.Result == Result.Fail && testResult.InitialDetection == true)
                            {
                                // The running main diagnosis becomes whatever the child's
                                // ApplyTestResults returns. If AddAsRequired returns null, it
                                // becomes null.
                                currentMainDiagnosis = this.IndependentDiagnosis.AddAsRequired(detectionSet, this, results, this.ParentSession)?.ApplyTestResults(results, currentMainDiagnosis, automatedSelection, ref drawingChanged);
                            }
                            else
                            {
                                this.IndependentDiagnosis.RemoveAsRequired(detectionSet);
                            }
                        }
                    }
                }

                // If the selected object changed while children were rebuilt, the child for the
                // same independent procedure as the old selection is selected again, so the user
                // stays on the same procedure.
                if (oldSelectedIndependent != null && this.SelectedDiagnosis != oldSelectedIndependent)
                {
                    foreach (IndependentProcedureDiagnosis independentDiagnosis in this.IndependentDiagnosis)
                    {
                        if (independentDiagnosis.IndependentProcedure == oldSelectedIndependent.IndependentProcedure)
                        {
                            if (this.SelectedDiagnosis == independentDiagnosis)
                            { break; }
                            this.SelectedDiagnosis = independentDiagnosis;
                            break;
                        }
                    }
                }
                // With no failing detections left, control returns to whoever called this
                // procedure: the parent of a calling independent diagnosis, or a calling procedure
                // diagnosis. Failing both, the main diagnosis is kept only if its procedure is
                // Primary level.
                if (this.IndependentDiagnosis.Count == 0)
                {

                    IndependentProcedureDiagnosis? pid = this.CallingProcedureDiagnosis as IndependentProcedureDiagnosis;
                    if (pid != null)
                    {
                        currentMainDiagnosis = pid.ParentDiagnosis;
                    }
                    else
                    {
                        DiagnosticProcedureDiagnosis? ppd = this.CallingProcedureDiagnosis as DiagnosticProcedureDiagnosis;
                        if (ppd != null)
                        { currentMainDiagnosis = ppd; }
                        else
                        {
                            if (currentMainDiagnosis != null && currentMainDiagnosis.Procedure.Level != ProcedureLevel.Primary)
                            { currentMainDiagnosis = null; }
                        }
                    }
                    this.SelectedDiagnosis = null;
                    SetCurrentStep(null, results);
                    drawingChanged = true;
                }
                else
                {

                    // Only the main diagnosis keeps a selected child. A non-main diagnosis drops
                    // its selection, and the main one picks a new child when it has none or its
                    // selection was removed from the collection.
                    if (currentMainDiagnosis != this)
                    {
                        if (this.SelectedDiagnosis != null)
                        {
                            this.SelectedDiagnosis = null;
                            drawingChanged = true;
                        }

                    }
                    else
                    {
                        if (this.SelectedDiagnosis == null)
                        {
                            SelectIndendentModeGroupProcedure(results);
                        }
                        else
                        {
                            if (!this.IndependentDiagnosis.Contains(this.SelectedDiagnosis))
                            { SelectIndendentModeGroupProcedure(results); }
                        }
                    }
                }

                // The selected child's current step becomes this diagnosis's current step, so the
                // rest of the session sees the independent child's position.
                if (this.SelectedDiagnosis != null)
                {                    
                    SetCurrentStep(this._selectedDiagnosis?.CurrentStep, results);
                }
                else
                {
                    SetCurrentStep(null, results);
                }

            }
            else
            {
                // Outside independent mode, the drawing is considered changed only when walking
                // the results moved the current step.
                AbstractStep? initialCurrentStep = this.CurrentStep;
                this.ApplyResultsAtThisLevel(results);
                if (initialCurrentStep != this.CurrentStep)
                { drawingChanged = true; }
            }

            if (drawingChanged)
            {
                OnAnyStepChanged(EventArgs.Empty);
            }

            // Popup message visibility is refreshed on every call, whether or not the step moved.
            this.ApplyMessages();

            return currentMainDiagnosis;
        }

        /// <summary>
        /// Shows the popup messages that belong to the current step and hides the rest. The license
        /// check returns early only on an explicit false; if any part of the chain is null, the
        /// comparison is not true and messages are still processed.
        /// </summary>
        private void ApplyMessages()
        {
            if (ParentSession?.Diagnostic?.LicenseManager?.Allow400Features == false)
            { return; }
            AbstractStep? cs = this.CurrentStep;
            // With no current step, every message is hidden.
            if (cs == null)
            {
                this.ParentSession?.Diagnostic?.HideMessages();
                return;
            }

            // Steps of a type not listed here leave message visibility as it was.
            switch (cs.Execution.ExecutionType)
            {
                case ExecutionType.Test:
                    Test? test = null;
                    if (this.CurrentStep != null)
                    {
                        TestExecution? te = this.CurrentStep.Execution as TestExecution;
                        if (te != null)
                        {
                            test = te.Test;
                        }
                    }
                    TestDetails? td = null;
                    if (ParentSession != null && ParentSession.Diagnostic != null)
                    {
                        td = test?.TestDetails;
                    }
                    if (ParentSession?.Diagnostic != null)
                    {
                        foreach (EVRALIX.Workbench.PopupMessages.Message message in ParentSession.Diagnostic.PopupMessages)
                        {
                            // When the step's test has no details, every message is hidden.
                            if (td != null && td.Messages.Contains(message.ID))
                            {
                                message.IsVisible = true;
                            }
                            else
                            {
                                message.IsVisible = false;
                            }
                        }
                    }
                    break;
                case ExecutionType.DiagnosticProcedure:
                    this.ParentSession?.Diagnostic?.HideMessages();
                    break;
                case ExecutionType.MaintenanceProcedure:
                    // Without a fault group, messages stay as they were for a maintenance step.
                    FaultGroup? fg = this.CurrentStep.FaultGroup;
                    if (fg == null)
                    { break; }

                    SortedIntList? messageIDs;
                    if (fg.UseRepairItemSettings && fg.RepairItemGroup != null)
                    { messageIDs = fg.Messages; }
                    else
                    { messageIDs = fg.Messages; }

                    // A missing message list or missing diagnostic leaves visibility unchanged.
                    if (messageIDs == null || this.ParentSession.Diagnostic == null)
                    { break; }

                    foreach (EVRALIX.Workbench.PopupMessages.Message message in ParentSession.Diagnostic.PopupMessages)
                    {
                        if (fg != null && messageIDs.Contains(message.ID))
                        {
                            message.IsVisible = true;
                        }
                        else
                        {
                            message.IsVisible = false;
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Applies the test results at this level, then fills the suspected failures and the item statuses
        /// from the step that has been reached.
        /// </summary>
        /// <param name="results">The test results to apply.</param>
        public void ApplyTestResults2(TestResults results)
        {
            // Unlike ApplyTestResults, this raises no step or selection events and leaves popup
            // messages alone. The item statuses object is created on first use and cleared on
            // every call.
            mcount = 0;

            if (this.ItemStatuses == null)
            {
                this.ItemStatuses = new ItemStatuses();
            }
            this.ItemStatuses.ClearLists();
            this.SuspectedFailures.Clear();
            this.ApplyResultsAtThisLevel(results);

            var d = this.Design;
            if (d != null && _currentStep != null)
            {
                this.FillSuspectedFailuresFromStep(this._currentStep, results, d, ref mcount);
                SuspectedFailures.SetIsolated(mcount == 1);
                SuspectedFailures.UpstreamConnections.SortByItem();
                SuspectedFailures.DownstreamConnections.SortByItem();
                // Item statuses are filled only after suspects are complete and sorted, because
                // the fill reads SuspectedFailures.
                ItemStatuses.FillLists(this._currentStep, this.SuspectedFailures, d);
            }

        }

        /// <summary>
        /// Finds the step reached by the results and makes it the current step. In Omitted
        /// detection mode, IsDetected is first set from whether the procedure's detection test has
        /// a failed result; an unknown detection test counts as not detected.
        /// </summary>
        private void ApplyResultsAtThisLevel(TestResults results)
        {

            ProjectData? data = this.Design;
            if (data == null || this.DiagnosticProcedure == null)
            { return; }

            if (this.DiagnosticProcedure.DetectionApproach == DetectionApproach.Omitted)
            {
                Test? detectionTest = data.Tests.FindTestByID(this.DiagnosticProcedure.DetectionTest_ID);
                if (detectionTest != null)
                {
                    TestResult? testResult = results.FindTestResultByTestID(detectionTest.ID);
                    if (testResult != null && testResult.Result == Result.Fail)
                    { this.IsDetected = true; }
                    else
                    { this.IsDetected = false; }
                }
                else
                {
                    this.IsDetected = false;
                }

            }

            DiagnosticStep? ds = null;
            // The walk starts at the configured start step, or at the first diagnostic step when
            // that ID is not found. In Omitted mode it starts only once the procedure is detected.
            if (this.DiagnosticProcedure.DetectionApproach != DetectionApproach.Omitted || this.IsDetected)
            {
                ds = this.DiagnosticProcedure.DiagnosticSteps.Find(this.DiagnosticProcedure.StartDiagnosticStep_ID) as DiagnosticStep;
                if (ds == null)
                {
                    if (this.DiagnosticProcedure.DiagnosticSteps.Count > 0)
                    {
                        ds = this.DiagnosticProcedure.DiagnosticSteps[0] as DiagnosticStep;
                    }
                }
            }
            // With no start step, every test in the design is marked as in sequence and the
            // current step is cleared.
            if (ds == null)
            {
                data.Tests.ForEach((Test test) => test.InSequence = true);
                this.SetCurrentStep(null, results);
                return;
            }


            // Follows pass and fail branches for as long as each step has a result. Example: S1
            // passes to test S2, which has no result; the loop moves to S2, finds no result there
            // and stops, so S2 becomes current.
            while (true)
            {

                if (ds == null)
                { break; }

                TestResult? testResult = results.FindTestResultByDiagnosticStep(ds);
                if (testResult == null)
                { break; }

                if (testResult.Result == Result.Pass)
                { ds = ds.NextPassStep as DiagnosticStep; }
                else if (testResult.Result == Result.Fail)
                {
                    // A single fail branch is followed without checking the failure outcome.
                    if (ds.NextFailSteps.Count == 1)
                    { ds = ds.NextFailSteps[0] as DiagnosticStep; }
                    else if (ds.NextFailSteps.Count > 1)
                    {
                        // Among several fail branches, the last branch that matches the failure
                        // outcome wins. If none match, the walk stops at this step.
                        bool matched = false;
                        foreach (AbstractStep step in ds.NextFailSteps)
                        {
                            if (step.HasFailureOutcome(testResult))
                            { ds = step.GetDiagnosticStep(); matched = true; }
                        }
                        // A failure that matches none of several branches leaves the walk on the
                        // failing step.
                        if (!matched)
                        { break; }
                    }
                    else
                    { break; }
                }
                else if (testResult.Result == Result.Unknown)
                {
                    /* Unknown result for the template or Unknown state will exit the iteration */
                    if (!((testResult.Test != null) && (testResult.Test.Procedure != null) && (testResult.Test.Procedure.TestType == TestType.TemplateBased)))
                    { break; }
                }
                else
                { break; }
                // A branch that leads to no diagnostic step ends the walk with no current step.
                if (ds == null)
                { break; }

                // The walk continues only onto test or diagnostic procedure steps, and only after
                // a definite result. Any other step type, such as a maintenance procedure, becomes
                // the final step.
                if (ds.Execution.ExecutionType == ExecutionType.Test)
                {
                    if (testResult.Result != Result.Unknown)
                        continue;
                }
                else if (ds.Execution.ExecutionType == ExecutionType.DiagnosticProcedure)
                {
                    if(testResult.Result != Result.Unknown)
                        continue;
                }

                break;
            }

            this.SetCurrentStep(ds, results);
        }

        /// <summary>
        /// Forwards item-status notifications only from the selected child, so statuses from
        /// unselected children never reach listeners.
        /// </summary>
        private void IndependentProcedure_ItemStatusCalculated(ItemStatuses sender, EventArgs e)
        {
            if (this.DiagnosticProcedure != null && this.DiagnosticProcedure.IsIndependentProcedures && this.SelectedDiagnosis != null && this.SelectedDiagnosis.ItemStatuses == sender)
            {
                this.OnItemStatusCalculated(sender, e);
            }
        }

        /// <summary>
        /// Adds the specified step and its equivalent steps to the applied steps.  For a test step, the following
        /// steps reachable with the current results are added as well.
        /// </summary>
        /// <param name="step">Step being added to applied steps.</param>
        /// <param name="guidedResults">Current Test Results.</param>
        protected override void AddToAppliedSteps(AbstractStep? step, TestResults guidedResults)
        {
            // Recursively collects this step, its equivalent steps and the steps reachable after
            // it. Steps that are not DiagnosticStep stop the recursion, and only test steps branch
            // further.
            DiagnosticStep? dstep;
            if (step != null)
            {
                dstep = step as DiagnosticStep;
                if (dstep == null)
                { return; }
            }
            else
            { return; }

            AppliedSteps.Add(step);
            AppliedEquivalentSteps.Add(step);
            if (dstep.EquivalentSteps != null)
            {
                foreach (AbstractStep equivalentStep in dstep.EquivalentSteps)
                { AppliedEquivalentSteps.Add(equivalentStep); }
            }

            if (step.Execution.ExecutionType != ExecutionType.Test)
            { return; }

            TestResult? result = guidedResults.FindTestResultByDiagnosticStep(step);

            // A missing or Unknown result counts as both pass and fail, so both branches are
            // collected when a test has not been decided.
            if (result == null || result.Result == Result.Pass || result.Result == Result.Unknown)
            {
                AddToAppliedSteps(dstep.NextPassStep, guidedResults);
            }

            if (result == null || result.Result == Result.Fail || result.Result == Result.Unknown)
            {
                if (step.NextFailSteps.Count == 1)
                {
                    this.AddToAppliedSteps(dstep.NextFailSteps[0], guidedResults);
                }
                else if (step.NextFailSteps.Count > 1)
                {
                    // With several fail branches, each branch that IncludeResultPath accepts for
                    // this result is collected, not just one.
                    foreach (AbstractStep failStep in step.NextFailSteps)
                    {
                        if (failStep.IncludeResultPath(result))
                        {
                            this.AddToAppliedSteps(failStep, guidedResults);
                        }
                    }
                }

            }
        }


        /// <summary>
        /// Mirrors the branching of AddToAppliedSteps, but fills suspects from each branch that is
        /// still possible. All branches add to the same mcount, so several reachable branches
        /// normally prevent an isolated result.
        /// </summary>
        protected override void FillSuspectedFailuresFromTestStep(AbstractStep step, TestResults results)
        {
            if (step == null || results == null)
            { return; }

            TestResult? result = results.FindTestResultByDiagnosticStep(step);

            var data = this.Design;
            if (data == null)
            { return; }

            if ((TestResult.IsPassOrUnknown(result)) && (step.NextPassStep != null))
            {
                this.FillSuspectedFailuresFromStep(step.NextPassStep, results, data, ref mcount);
            }

            if (TestResult.IsFailOrUnknown(result))
            {
                if (step.NextFailSteps.Count == 1)
                {
                    this.FillSuspectedFailuresFromStep(step.NextFailSteps[0], results, data, ref mcount);
                }
                else if (step.NextFailSteps.Count > 1)
                {
                    foreach (AbstractStep failureStep in step.NextFailSteps)
                    {
                        if (failureStep.IncludeResultPath(result))
                        {
                            this.FillSuspectedFailuresFromStep(failureStep, results, data, ref mcount);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Chooses which independent child drives this diagnosis and assigns it to
        /// SelectedDiagnosis. Zero children clear the selection and one child is always selected.
        /// With several, only children whose current step is a ChildStep are candidates:
        /// non-maintenance steps beat maintenance steps, and among non-maintenance steps the
        /// highest probability wins, with the first one kept on equal values.
        /// </summary>
        public IndependentProcedureDiagnosis? SelectIndendentModeGroupProcedure(TestResults results)
        {
            if (this.DiagnosticProcedure?.IsIndependentProcedures != true)
            { return null; }

            if (this.IndependentDiagnosis.Count == 0)
            {
                if (this.SelectedDiagnosis != null)
                { this.SelectedDiagnosis = null; }
                return null;
            }

            if (this.IndependentDiagnosis.Count == 1)
            {
                if (this.SelectedDiagnosis != IndependentDiagnosis[0])
                { this.SelectedDiagnosis = IndependentDiagnosis[0]; }

                return this.SelectedDiagnosis;
            }

            IndependentProcedureDiagnosis? selected = null;
            ChildStep? selectedStep = null;
            // Probability of the currently chosen step, filled through GetStepProbability whenever
            // a new candidate is taken.
            double probability = 0.0;

            var data = this.Design;
            if (data != null)
            {
                foreach (IndependentProcedureDiagnosis independentDiagnosis in this.IndependentDiagnosis)
                {
                    if (independentDiagnosis.CurrentStep is ChildStep step)
                    {
                        if (selected == null || selectedStep == null)
                        {
                            selected = independentDiagnosis;
                            selectedStep = step;
                            selectedStep.GetStepProbability(results, data, ref probability);
                        }
                        else
                        {
                            // A maintenance step never replaces the chosen step once one is held.
                            // Example: A (maintenance), then B (test, 0.3), then C (test, 0.5)
                            // yields A, then B, then C.
                            if (step.Execution.ExecutionType == ExecutionType.MaintenanceProcedure)
                            {
                                // Favor steps in the reduced set
                            }
                            else if (selectedStep.Execution.ExecutionType == ExecutionType.MaintenanceProcedure)
                            {
                                selected = independentDiagnosis;
                                selectedStep = step;
                                selectedStep.GetStepProbability(results, data, ref probability);

                            }
                            else
                            {
                                double childProb = 0.0;
                                step.GetStepProbability(results, data, ref childProb);
                                if (childProb > probability)
                                {
                                    selected = independentDiagnosis;
                                    selectedStep = step;
                                    probability = childProb;
                                }

                            }
                        }
                    }
                }
            }

            // If there is no design or no candidate has a ChildStep, the selection becomes null.
            this.SelectedDiagnosis = selected;
            return selected;
        }

        /// <summary>
        /// Returns null when the session, its diagnostic, the procedure or the matching workbench
        /// procedure is missing.
        /// </summary>
        public ProcedureEntryReference? GetEntryReference()
        {
            if (this.ParentSession == null || this.ParentSession.Diagnostic == null || this.DiagnosticProcedure == null)
            { return null; }
            WorkbenchProcedure? wp = this.ParentSession.Diagnostic.GetWorkenchProcedure(this.DiagnosticProcedure);
            if (wp != null)
            { return this.ParentSession.Diagnostic.GetEntryReference(wp); }
            return null;
        }
    }
}
