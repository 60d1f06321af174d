/*
 * Holds the state of one troubleshooting session over a design: the unit and people involved,
 * every set of collected test results, the diagnoses built from the design's first strategy, and
 * which diagnosis, step and test are in focus. Setting Diagnostic fills Design, and Design
 * rebuilds the diagnosis lists. Applying results then moves the main diagnosis, recomputes
 * suspects and item statuses, and recolours the design for the current view mode, raising events
 * at each stage. For dynamic designs the session sends reasoner commands through
 * SendTroubleshootingCommand and SetTestResultMessage, and its public Update methods take reasoner
 * state given as strings or XML. Sessions are saved either as XML through SaveXML and LoadXML or
 * as gzip-compressed binary through Save and Load, and an action log records what the user did.
 */
using Avalonia.Controls;
using SkiaSharp;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using System.IO;

using EVRALIX.Draw;
using EVRALIX.Project;
using EVRALIX.Project.Design;
using EVRALIX.Project.Diagnostics;
using EVRALIX.Project.Events;
using EVRALIX.Project.Maintenance;
using EVRALIX.Project.Tests;
using EVRALIX.Project.Tests.Results;
using EVRALIX.Project.Types;
using EVRALIX.Project.Views;
using EVRALIX.Reasoner;
using EVRALIX.Reports;
using EVRALIX.Serialization;
using EVRALIX.Settings;
using EVRALIX.Utility;
using EVRALIX.Views;
using EVRALIX.Workbench.ActionLog;
using EVRALIX.Workbench.Configuration;
using EVRALIX.Workbench.Customer;
using EVRALIX.Xml;

namespace EVRALIX.Workbench.Session
{
    // This object maintains a list of important information related to a session
    // that is being performed for a specific diagnostic session.  It is used to
    // save and restore session data for a new or previous diagnostic session.
    // Use this class to hold references outside of the controls, this allows
    // multiple instances of view controls to be created without losing the data
    // bindings between the view and data.

    /// <summary>
    /// Represents a workbench session containing all diagnostic information, test results, and user interactions.
    /// This class serves as the central data model for Workbench diagnostic procedures and maintains
    /// the state of ongoing diagnostic sessions including test execution, fault isolation, and result tracking.
    /// </summary>
    public class WorkbenchSession : IXmlReader, IXmlReaderPreProcess, IXmlReaderPostProcessing, EVRALIX.Serialization.IDSISerializer, System.IDisposable
    {
        #region Events

        /// <summary>
        /// Occurs when the current test rights configuration changes in the workbench configuration.
        /// This event is triggered when user rights or security permissions are modified,
        /// allowing the UI to update button states and menu availability accordingly.
        /// </summary>
        public event EventHandler? CurrentAppliedRightsChanged;

        /// <summary>
        /// Raises the CurrentAppliedRightsChanged event to notify subscribers that the current test rights
        /// configuration has changed in the workbench session.
        /// </summary>
        /// <param name="sender">The source of the event, typically the workbench configuration object.</param>
        /// <param name="e">Event arguments containing additional event data.</param>
        protected virtual void OnCurrentAppliedRightsChanged(object sender, EventArgs e)
        {
            // Forwards the sender it was given, so when the configuration triggers this, handlers
            // see the configuration rather than the session as the source.
            CurrentAppliedRightsChanged?.Invoke(sender, e);
        }

        /// <summary>
        /// Occurs when the guided diagnostic session enters or exits "guided results validation" mode.
        /// Triggered when a guided troubleshooting session is started and requires synchronization
        /// between test sequence, results, and session state.
        /// </summary>
        public event EventHandler? GuidedSessionStateChanged;

        /// <summary>
        /// Notifies subscribers that the guided session state has changed.
        /// This occurs when a guided troubleshooting session enters or exits guided results validation mode,
        /// requiring synchronization between test sequence, test results, and session state.
        /// </summary>
        /// <param name="e">Event data containing the details of the guided session state change.</param>
        protected virtual void OnGuidedSessionStateChange(EventArgs e)
        {
            GuidedSessionStateChanged?.Invoke(this, e);
        }

        /// <summary>
        /// Occurs when the current step being viewed in the diagnostic workbench changes.
        /// Raised when the active diagnostic step is modified, allowing subscribed components
        /// to update their display or respond to step navigation changes.
        /// </summary>
        public event EventHandler? CurrentStepChanged;

        /// <summary>
        /// Raises the CurrentStepChanged event to notify subscribers that the current step has changed.
        /// </summary>
        /// <param name="e">Event data for the current step changed event.</param>
        protected virtual void OnCurrentStepChanged(EventArgs e)
        {
            CurrentStepChanged?.Invoke(this, e);
        }

        /// <summary>
        /// Occurs when the view mode is changed.
        /// </summary>
        public event ViewModeChangedHandler? ViewModeChanged;

        /// <summary>
        /// Raises the ViewModeChanged event to notify subscribers that the design view mode has changed.
        /// </summary>
        /// <param name="e">Event arguments containing the new view mode information.</param>
        private void OnViewModeChanged(ViewModeChangedArgs e)
        {
            ViewModeChanged?.Invoke(this, e);
        }

        /// <summary>
        /// Occurs when the unit ID changes.
        /// </summary>
        public event EventHandler? UnitIDChanged;

        /// <summary>
        /// Occurs when the test results change.
        /// </summary>
        public event EventHandler? TestResultsChanged;

        /// <summary>
        /// Transmits the event TestResultsChanged to whatever object is listening.
        /// </summary>
        /// <param name="e">The EVRALIX.Project.Event for the event parameter.</param>
        public void OnTestResultsChanged(EventArgs e)
        {
            // Public, unlike most raisers here, so other classes can report changed results.
            // Within the session it is raised at the end of both ApplyTestResults overloads and of
            // the dynamic restart paths.
            TestResultsChanged?.Invoke(this, e);
        }

        /// <summary>
        /// Occurs when the items statuses change.
        /// </summary>
        public event EventHandler? ItemStatusesChanged;

        /// <summary>
        /// Transmits the event ItemStatusesChanged to whatever object is listening.
        /// </summary>
        /// <param name="e">The EVRALIX.Project.Event for the event parameter.</param>
        private void OnItemStatusesChanged(EventArgs e)
        {
            ItemStatusesChanged?.Invoke(this, e);
        }

        /// <summary>
        /// Occurs when the current main diagnosis is changed.
        /// </summary>
        public event EventHandler? CurrentMainDiagnosisChanged;

        /// <summary>
        /// Transmits the event CurrentMainDiagnosisChanged to whatever object is listening.
        /// </summary>
        /// <param name="e">The EVRALIX.Project.Event for the event parameter.</param>
        private void OnCurrentMainDiagnosisChanged(EventArgs e)
        {
            CurrentMainDiagnosisChanged?.Invoke(this, e);
        }

        /// <summary>
        /// Occurs when the design view changes.
        /// </summary>
        public event DesignViewChangedHandler? DesignViewChanged;

        /// <summary>
        /// Transmits the event DesignViewChanged to whatever object is listening.
        /// </summary>
        /// <param name="e">The EVRALIX.Project.Event for the event parameter.</param>
        private void OnDesignViewChanged(EventArgs e)
        {
            DesignViewChanged?.Invoke(this, e);
        }

        /// <summary>
        /// Occurs when the Diagnostic mode is changed.
        /// </summary>
        public event DiagnosticModeChangedHandler? DiagnosticModeChanged;

        /// <summary>
        /// Called when diagnostic mode changes.
        /// </summary>
        /// <param name="e">Event arguments containing the new diagnostic mode.</param>
        private void OnDiagnosticModeChanged(DiagnosticModeChangedArgs e)
        {
            DiagnosticModeChanged?.Invoke(this, e);
        }

        /// <summary>
        /// Occurs when a new set of suspects is calculated.
        /// </summary>
        public event EventHandler? SuspectsCalculated;

        /// <summary>
        /// Transmits the event SuspectsCalculated to whatever object is listening.
        /// </summary>
        /// <param name="e">The EVRALIX.Project.Event for the event parameter.</param>
        private void OnSuspectsCalculated(EventArgs e)
        {
            SuspectsCalculated?.Invoke(this, e);
        }

        /// <summary>
        /// Occurs when suspected connections are updated.
        /// </summary>
        public event EventHandler? SuspectedConnectionsUpdated;

        /// <summary>
        /// Transmits the event SuspectedConnectionsUpdated to whatever object is listening.
        /// </summary>
        /// <param name="e">the EVRALIX.Project.Event for the event parameter.</param>
        private void OnSuspectedConnectionsUpdated(EventArgs e)
        {
            SuspectedConnectionsUpdated?.Invoke(this, e);
        }

        /// <summary>
        /// Occurs when the selected diagnosis is changed.
        /// </summary>
        public event EventHandler? SelectedDiagnosisChanged;

        /// <summary>
        /// Transmits the event SelectedDiagnosisChanged to whatever object is listening.
        /// </summary>
        /// <param name="e">The EVRALIX.Project EventArgs.</param>
        private void OnSelectedDiagnosisChanged(EventArgs e)
        {
            SelectedDiagnosisChanged?.Invoke(this, e);
        }

        /// <summary>
        /// Occurs when a set test result message is sent.
        /// </summary>
        public event SetTestResultMessageEventHandler? SetTestResultMessage;

        /// <summary>
        /// Transmits the EVRALIX.Project EventArgs for SetTestResultMessage to whatever object is listening.
        /// </summary>
        /// <param name="e">The EVRALIX.Project EventArgs.</param>
        public void OnSetTestResult(SetTestResultMessageEventArgs e)
        {
            // Also public. Inside the session it carries every reasoner result message: a status
            // text such as Pass_HM, Fail_ODF, Skip or Unknown, followed by the test ID and the
            // failure outcome ID.
            SetTestResultMessage?.Invoke(this, e);
        }

        /// <summary>
        /// Occurs when a troubleshooting command message is sent.
        /// </summary>
        public event SendTroubleshootingCommandMessageEventHandler? SendTroubleshootingCommand;

        /// <summary>
        /// Transmits the event SendTroubleshootingCommand to whatever object is listening.
        /// </summary>
        /// <param name="e">The EVRALIX.Project EventArgs.</param>
        private void OnSendTroubleshootingCommand(SendTroubleshootingCommandArgs e)
        {
            // Each MessageCommand is only raised as an event. What it does depends entirely on the
            // subscribers, and this call gives nothing back to the session.
            SendTroubleshootingCommand?.Invoke(this, e);
        }

        /// <summary>
        /// Occurs when the can undo status changes.
        /// </summary>
        public event EventHandler? CanUndoChanged;

        /// <summary>
        /// Transmits the event CanUndoChanged to whatever object is listening.
        /// </summary>
        /// <param name="e">The EVRALIX.Project.EventArgs for the event parameter.</param>
        private void OnCanUndoChanged(EventArgs e)
        {
            // Raised from the CanUndoDynamic setter on every assignment, even when the value does
            // not change.
            CanUndoChanged?.Invoke(this, e);
        }
        #endregion

        #region Properties

        /// <summary>
        /// Description of Tags can be found in Workbench_Diagnostic.cs
        /// </summary>
        public int DiagnosticStrategy { get; set; }

        /// <summary>
        /// Description of Tags can be found in Workbench_Diagnostic.cs
        /// </summary>
        public int DiagnosticProcedure { get; set; }

        /// <summary>
        /// Gets the collection of diagnostic test results.
        /// </summary>
        public TestResultsCollection CollectedTestResults
        {
            // Returns the current field. ApplyTestResults(TestResultsCollection) can swap in a
            // different collection and dispose the old one, so callers should read this property
            // again rather than keep the object.
            get
            {
                return collectedTestResults;
            }
        }

        /// <summary>
        /// Gets or sets the date and time that the session was started.
        /// </summary>
        public DateTime SessionStarted { get; set; }

        /// <summary>
        /// Gets the user's first name plus last name.
        /// </summary>
        public string UserName
        {
            get
            {
                // Uses the last-name-first form of the technician's name. Every action log entry
                // built here takes this value, so entries carry an empty user name when Technician
                // is null.
                if (Technician != null)
                {
                    return Technician.NameDetails.FullNameLastFirst;
                }
                else
                {
                    return string.Empty;
                }
            }
        }

        /// <summary>
        /// The default configuration is assigned to the field directly, without going through the
        /// setter. Its CurrentAppliedRightsChanged is therefore not forwarded until a configuration
        /// is set through the property.
        /// </summary>
        private WorkbenchConfiguration _configuration = WorkbenchConfiguration.GetDefaultConfiguration(false);

        /// <summary>
        /// Gets or sets the configuration used to test the equipment.
        /// </summary>
        public WorkbenchConfiguration Configuration
        {
            get
            {
                return _configuration;
            }
            set
            {
                // Assigning the same configuration again returns here, which keeps a single
                // forwarding subscription on it.
                if (_configuration == value)
                {
                    return;
                }
                if (_configuration != null)
                {
                    // Detaching from the outgoing configuration stops its rights changes from
                    // reaching this session's subscribers. A new EventHandler over the same method
                    // compares equal to the one added earlier, so this removal matches it.
                    _configuration.CurrentAppliedRightsChanged -= new EventHandler(Configuration_CurrentAppliedRightsChanged);
                }
                _configuration = value;
                if (_configuration != null)
                {
                    _configuration.CurrentAppliedRightsChanged += new EventHandler(Configuration_CurrentAppliedRightsChanged);
                }
            }
        }

        private void Configuration_CurrentAppliedRightsChanged(object sender, System.EventArgs e)
        {
            OnCurrentAppliedRightsChanged(sender, e);
        }
        /// <summary>
        /// Used by ApplyTestResults in automatic mode when there are several primary diagnoses. It
        /// chooses which primary diagnosis becomes the main one by comparing the step each has
        /// reached in its own procedure. It returns without change when there is no design, only
        /// one primary diagnosis, or the current main diagnosis is secondary, so this choice never
        /// moves the session away from a secondary procedure in progress.
        /// </summary>
        private void SelectSeperateGroupProcedure()
        {
            if (_design == null)
            {
                return;
            }
            if (!IsMultipleDiagnosis)
            {
                return;
            }
            if (CurrentMainDiagnosis != null && CurrentMainDiagnosis.Procedure.Level == ProcedureLevel.Secondary)
            {
                return;
            }
            // The first candidate found becomes the best outright. After that, a non-maintenance
            // candidate replaces a best that sits on a maintenance step; otherwise only a Test or
            // DiagnosticProcedure step with a strictly higher probability wins, so ties keep the
            // earlier diagnosis. Example: P1 still at its first step is skipped, P2 at a
            // maintenance step becomes best, then P3 at a test step replaces P2 because P2 is
            // maintenance, and P3 becomes the main diagnosis.
            DiagnosticProcedureDiagnosis? bestDiagnosis = null;
            DiagnosticStep? bestStep = null;
            double bestProbability = 0;
            TestResults results = CollectedTestResults.CompiledResults;
            foreach (DiagnosticProcedureDiagnosis p in PrimaryDiagnoses)
            {
                if (p.CurrentStep is not null)
                {
                    // A diagnosis still at its procedure's first step has not started, so it is
                    // passed over, unless its procedure omits the detection approach. With no
                    // procedure the step is compared against null, so it is never treated as the
                    // first step.
                    bool checkFirstStep = p.DiagnosticProcedure is null || p.DiagnosticProcedure.DetectionApproach != DetectionApproach.Omitted;
                    if (checkFirstStep && p.CurrentStep == p.DiagnosticProcedure?.FirstStep)
                    {
                        continue;
                    }
                    if (bestDiagnosis is not null && bestStep is not null)
                    {
                        // Once a best exists, candidates sitting on a maintenance step are
                        // ignored, so a maintenance step can only become best by being the first
                        // candidate.
                        if (p.CurrentStep.Execution.ExecutionType != ExecutionType.MaintenanceProcedure)
                        {
                            // In this branch the candidate is already known not to be a
                            // maintenance step, so the test switches whenever the current best is
                            // a maintenance step. The probability is then recomputed for the new
                            // best.
                            if (bestStep.Execution.ExecutionType == ExecutionType.MaintenanceProcedure || p.CurrentStep.Execution.ExecutionType == ExecutionType.MaintenanceProcedure)
                            {
                                bestDiagnosis = p;
                                // The cast gives null for a step that is not a DiagnosticStep.
                                // bestStep then stays null, and the next candidate is taken
                                // outright through the else branch.
                                bestStep = p.CurrentStep as DiagnosticStep;
                                bestStep?.GetStepProbability(results, _design, ref bestProbability);
                            }
                            else if (p.CurrentStep is DiagnosticStep cStep)
                            {
                                // Only Test and DiagnosticProcedure steps compete on probability;
                                // other kinds of step never displace the best.
                                if (cStep.Execution.ExecutionType != ExecutionType.Test && cStep.Execution.ExecutionType != ExecutionType.DiagnosticProcedure)
                                {
                                    continue;
                                }
                                // testProb starts at zero, GetStepProbability updates it through
                                // the ref argument, and it is then compared with the best so far.
                                double testProb = 0;
                                cStep.GetStepProbability(results, _design, ref testProb);
                                if (testProb > bestProbability)
                                {
                                    bestDiagnosis = p;
                                    bestStep = p.CurrentStep as DiagnosticStep;
                                    bestProbability = testProb;
                                }
                            }
                        }
                    }
                    else
                    {
                        bestDiagnosis = p;
                        bestStep = p.CurrentStep as DiagnosticStep;
                        bestStep?.GetStepProbability(results, _design, ref bestProbability);
                    }
                }
            }
            // When the winner sits on a maintenance step, the main diagnosis is left as it is, so
            // an isolated fault stays in view.
            if (bestDiagnosis is not null && bestDiagnosis.CurrentStep is not null && bestDiagnosis.CurrentStep.Execution.ExecutionType == ExecutionType.MaintenanceProcedure)
            {
                return;//Do not change to a diagnostic step is currently maintenance procedure
            }
            // If no primary diagnosis qualified, bestDiagnosis is null and this clears the main
            // diagnosis. The assignment is also ignored while exclusiveSelect is set.
            CurrentMainDiagnosis = bestDiagnosis;
        }
        /// <summary>
        /// Walks the step graph from checkStep, first along the pass branch and then along each
        /// fail branch, to find out whether testID is reached with a failing result. The first step
        /// on a branch whose test ID matches and that has a pass or fail result decides that
        /// branch. Example: at a step for test 7 with a Pass result the walk returns false and does
        /// not look further down that branch; with a Fail result it returns true.
        /// </summary>
        public static bool TestInSequence(AbstractStep checkStep, TestResults results, int testID)
        {
            if (checkStep == null)
            {
                return false;
            }
            // A detection step without a recorded Fail ends the walk with false, so nothing after
            // it is considered.
            if (checkStep.IsDetectionTest)
            {
                TestResult? detectResult = results.FindTestResultByDiagnosticStep(checkStep);
                if (detectResult is null || detectResult.Result != Result.Fail)
                {
                    return false;
                }
            }
            // A maintenance step ends a branch: it is never in sequence, and nothing beyond it is
            // searched.
            if (checkStep.Execution.ExecutionType == ExecutionType.MaintenanceProcedure)
            {
                return false;
            }
            bool isInSequence = false;
            // A matching step that has no result yet, or a result other than Pass or Fail, falls
            // through, and the search goes on past it.
            if (checkStep.Execution.TestID == testID)
            {
                TestResult? result = results.FindTestResultByTestID(testID);
                if (result is not null)
                {
                    if (result.Result == Result.Fail)
                    {
                        return true;
                    }
                    else if (result.Result == Result.Pass)
                    {
                        return false;
                    }
                }
            }
            if (checkStep.NextPassStep is not null)
            {
                isInSequence = TestInSequence(checkStep.NextPassStep, results, testID);
            }
            // The fail branches are tried in order only when the pass branch did not find the
            // test, and the loop stops at the first branch that does.
            if (isInSequence == false && checkStep.NextFailSteps.Count > 0)
            {
                foreach (AbstractStep nextStep in checkStep.NextFailSteps)
                {
                    isInSequence = TestInSequence(nextStep, results, testID);
                    if (isInSequence == true)
                    {
                        break;
                    }
                }
            }
            return isInSequence;
        }
        /// <summary>
        /// Unlike TestInSequence, this looks only at the given step. It is true only when that step
        /// runs testID and the compiled result for it is Fail. It is false for maintenance steps,
        /// for other tests, for missing results and for every other outcome.
        /// </summary>
        public static bool PriorStepHasFailure(AbstractStep checkStep, TestResults results, int testID)
        {
            if (checkStep == null)
            {
                return false;
            }

            if (checkStep.Execution.ExecutionType == ExecutionType.MaintenanceProcedure)
            {
                return false;
            }
            if (checkStep.Execution.TestID == testID)
            {
                TestResult? result = results.FindTestResultByTestID(testID);
                if (result is not null)
                {
                    if (result.Result == Result.Fail)
                    {
                        return true;
                    }
                    else if (result.Result == Result.Pass)
                    {
                        return false;
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// Gets the name of the scope for the procedure in scope or design wide, if not specified
        /// </summary>
        public string ScopeName
        {
            get
            {
                // The dynamic procedure's scope takes precedence over the main diagnosis, and the
                // entire design is named only when neither applies. The angle-bracket texts are
                // returned when a scope has no name.
                var inScopeProcedure = CurrentMainDiagnosis;
                if (Design?.IsDynamicProcedure ?? false)
                {
                    return Design.DynamicProcedure?.ScopeName ?? "<Unspecified Dynamic Procedure>";
                }
                else if (inScopeProcedure is not null)
                {
                    return inScopeProcedure.DiagnosticProcedure?.ScopeName ?? "<Unspecified Diagnostic Procedure>";
                }
                return "<Entire Design>";
            }
        }
        /// <summary>
        /// Gets or sets the model data for the equipment being tested.
        /// </summary>
        public string Model
        {
            get
            {
                return UUT.Model;
            }
            set
            {
                // Writes to UUT only when the value differs; ModelVersion and UnitID follow the
                // same pattern.
                if (UUT.Model == value)
                {
                    return;
                }
                UUT.Model = value;
            }
        }

        /// <summary>
        /// Gets or sets the model data for the equipment being tested.
        /// </summary>
        public string ModelVersion
        {
            get
            {
                return UUT.Version;
            }
            set
            {
                if (UUT.Version == value)
                {
                    return;
                }
                UUT.Version = value;
            }
        }

        public string UnitID
        {
            get
            {
                return UUT.UnitID;
            }
            set
            {
                // The unit ID is stored on the UUT object itself, so replacing UUT, as
                // ImportSessionAndLinkToProcedure does, also replaces the unit ID.
                if (UUT.UnitID == value)
                {
                    return;
                }
                UUT.UnitID = value;
            }
        }

        /// <summary>
        /// The step shown in the views. It normally follows the selected diagnosis's current step
        /// through SelectedDiagnosis_CurrentStepChanged, but the dynamic update methods also set it
        /// to steps they build or look up.
        /// </summary>
        private AbstractStep? _currentStep;
        /// <summary>
        /// Gets or sets current step of the test being executed.
        /// DO NOT USE SET CurrentStep FOR MASTER STEP SELECTION, USE Diagnosticstep.IsSelected = true/false for that.
        /// The set does occur through the setting of IsSelected but is transition only.
        /// </summary>
        public AbstractStep? CurrentStep
        {
            get
            {
                return _currentStep;
            }
            set
            {
                // Assigning the same step again does nothing, so there is no recolouring and no
                // event. A newly built step object always passes this check.
                if (_currentStep == value)
                {
                    return;
                }

                _currentStep = value;
                if (_currentStep != null)
                {
                    // A step selects its own views on the design; clearing the step turns the
                    // whole design grey instead.
                    Design?.SetCurrentStepViews(_currentStep);
                }
                else
                {
                    Design?.SetDesignColorsToGray();
                }

                // Raised after the design calls above, so handlers work against the updated design
                // state.
                OnCurrentStepChanged(EventArgs.Empty);
            }
        }

        private Test? selectedTest = null;

        /// <summary>
        /// Gets or sets the selected test for this session.
        /// </summary>
        public Test? SelectedTest
        {
            get
            {
                return this.selectedTest;
            }
            // There is no equality check. Every assignment recolours when the view is TestView; in
            // other modes the value is only stored, for later repaints and status painting to
            // read.
            set
            {
                this.selectedTest = value;
                if (viewMode == DesignViewMode.TestView && Design != null)
                {
                    if (this.selectedTest != null)
                    {
                        Design.SetTestColors(this.selectedTest);
                    }
                    else
                    {
                        Design.SetDesignColorsToGray();
                    }
                    OnDesignViewChanged(EventArgs.Empty);
                }
            }
        }

        private DesignViewMode viewMode = DesignViewMode.DesignView;

        /// <summary>
        /// Gets or sets the View Mode of the design.
        /// </summary>
        /// <seealso cref="EVRALIX.Project.Design.DesignViewMode" />
        public DesignViewMode ViewMode
        {
            get
            {
                return this.viewMode;
            }
            set
            {
                if (this.viewMode == value)
                {
                    return;
                }
                // The outgoing mode is saved in lastViewMode before the change, so it holds the
                // mode that was in force just before the latest change.
                lastViewMode = viewMode;

                this.viewMode = value;
                // Subscribers hear of the new mode before SetViewModeColors repaints and raises
                // DesignViewChanged.
                OnViewModeChanged(new ViewModeChangedArgs(value));
                SetViewModeColors();
            }
        }

        private DesignViewMode lastViewMode = DesignViewMode.DesignView;
        /// <summary>
        /// Gets or sets the last View Mode of the design.
        /// </summary>
        /// <seealso cref="EVRALIX.Project.Design.DesignViewMode" />
        public DesignViewMode LastViewMode
        {
            get
            {
                return lastViewMode;
            }
            set
            {
                lastViewMode = value;
            }
        }

        /// <summary>
        /// Null only when there is no results collection; otherwise it is the collection's current
        /// guided results, which may themselves be null.
        /// </summary>
        internal TestResults? GuidedResults
        {
            get
            {
                if (CollectedTestResults is null)
                {
                    return null;
                }
                return CollectedTestResults.CurrentGuidedResults;
            }
        }

        #region DesignWorkSpace

        /// <summary>
        /// While this is true, the public CurrentMainDiagnosis and SelectedDiagnosis setters ignore
        /// assignments, including those made from SetCurrentMainDiagnosis and from the diagnosis
        /// event handlers. Only ExclusiveSelectMainDiagnosis turns it on, around direct calls to
        /// the private setters.
        /// </summary>
        private bool exclusiveSelect = false;

        private DiagnosticProcedureDiagnosis? _currentMainDiagnosis = null;
        /// <summary>
        /// Gets or sets the currently selected main diagnosis.
        /// </summary>
        public DiagnosticProcedureDiagnosis? CurrentMainDiagnosis
        {
            get
            {
                return _currentMainDiagnosis;
            }
            set
            {
                if (exclusiveSelect) // Ignore set value if exclusive select in force
                {
                    return;
                }
                SetCurrentMainDiagnosis(value);
            }
        }

        /// <summary>
        /// Changes the main diagnosis and derives the selected diagnosis from it. The old diagnosis
        /// is detached and the stored strategy and procedure IDs are reset to -1 first, so they
        /// stay -1 when the new value is null or the design is dynamic. Setting the diagnosis
        /// already held returns at once, so nothing is recomputed.
        /// </summary>
        private void SetCurrentMainDiagnosis(DiagnosticProcedureDiagnosis? diagnosis)
        {
            if (_currentMainDiagnosis == diagnosis)
            {
                return;
            }

            if (_currentMainDiagnosis != null)
            {
                DiagnosticStrategy = -1;
                DiagnosticProcedure = -1;
                _currentMainDiagnosis.SelectedDiagnosisChanged -= new EventHandler(CurrentMainDiagnosis_SelectedDiagnosisChanged);
            }
            _currentMainDiagnosis = diagnosis;
            // Clears the design's scope before the new procedure's scope is applied below; for a
            // null or dynamic main diagnosis it stays cleared.
            Design?.ClearScope();

            // In a dynamic design the main diagnosis is also the selected one, and none of the
            // procedure set-up below runs.
            if (Design != null && Design.IsDynamicProcedure)
            {
                SelectedDiagnosis = _currentMainDiagnosis;
            }
            else if (_currentMainDiagnosis != null && _currentMainDiagnosis.DiagnosticProcedure != null)
            {
                // Each detection step's test takes that step's IsDetectionTest value, so a test
                // shared between procedures carries the flag of the procedure most recently made
                // main.
                _currentMainDiagnosis.DiagnosticProcedure.SetProcedureTestsAsUsed();
                foreach (AbstractStep? step in _currentMainDiagnosis.DiagnosticProcedure.DetectionSteps)
                {
                    if (step != null && step.Execution.ExecutionType == ExecutionType.Test)
                    {
                        if (step.Execution is TestExecution te && te.Test != null)
                        {
                            te.Test.IsDetectionTest = step.IsDetectionTest;
                        }
                    }
                }

                // A procedure with no parent strategy records -1 as its strategy ID. WriteXml
                // saves these two IDs, and ImportSessionAndLinkToProcedure looks them up in the
                // design.
                DiagnosticStrategy = _currentMainDiagnosis.Procedure.ParentStrategy?.ID ?? -1;
                DiagnosticProcedure = _currentMainDiagnosis.Procedure.ID;
                // Subscribed only for non-dynamic diagnoses that have a procedure, so later
                // selection changes inside that diagnosis reach SelectedDiagnosis.
                _currentMainDiagnosis.SelectedDiagnosisChanged += new EventHandler(CurrentMainDiagnosis_SelectedDiagnosisChanged);

                _currentMainDiagnosis.DiagnosticProcedure.Scope?.SetScope();
                if (_currentMainDiagnosis.DiagnosticProcedure.IsIndependentProcedures)
                {
                    // With independent procedures, the selected diagnosis is one of the
                    // independent diagnoses. In automatic mode it is chosen from the compiled
                    // results; otherwise it is whatever the main diagnosis already has selected.
                    if (ProcedureSelectionMethod == IndependentProcedureSelection.Automatic)
                    {
                        SelectedDiagnosis = _currentMainDiagnosis.SelectIndendentModeGroupProcedure(CollectedTestResults.CompiledResults);
                    }
                    else
                    {
                        SelectedDiagnosis = _currentMainDiagnosis.SelectedDiagnosis;
                    }
                }
                else
                {
                    SelectedDiagnosis = _currentMainDiagnosis;
                }
            }
            else
            {
                // A null main diagnosis, or one without a procedure, leaves nothing selected,
                // which also clears CurrentStep.
                SelectedDiagnosis = null;
            }

            // Raised last, after SelectedDiagnosis and CurrentStep have settled.
            OnCurrentMainDiagnosisChanged(EventArgs.Empty);
        }

        /// <summary>
        /// Handles the SelectedDiagnosisChanged event for the current main diagnosis.
        /// Updates the session's selected diagnosis to match the current main diagnosis's selection.
        /// </summary>
        /// <param name="sender">The source of the event, typically the current main diagnosis.</param>
        /// <param name="e">Event arguments containing additional event data.</param>
        private void CurrentMainDiagnosis_SelectedDiagnosisChanged(object? sender, EventArgs e)
        {
            // Keeps SelectedDiagnosis in step with the main diagnosis's own selection. The
            // assignment is ignored while exclusiveSelect is set.
            if (CurrentMainDiagnosis != null)
            {
                SelectedDiagnosis = CurrentMainDiagnosis.SelectedDiagnosis;
            }
            else
            {
                SelectedDiagnosis = null;
            }
        }

        private AbstractDiagnosis? _selectedDiagnosis = null;
        /// <summary>
        /// Gets or sets the selected diagnosis
        /// </summary>
        public AbstractDiagnosis? SelectedDiagnosis
        {
            get
            {
                return _selectedDiagnosis;
            }
            set
            {
                if (exclusiveSelect) // Ignore set value if exclusive select in force
                {
                    return;
                }
                SetSelectedDiagnosis(value);
            }
        }

        /// <summary>
        /// Moves the step-change subscription from the old diagnosis to the new one and copies its
        /// current step into CurrentStep. There is no equality check, so selecting the same
        /// diagnosis again still raises SelectedDiagnosisChanged and recolours the design.
        /// </summary>
        private void SetSelectedDiagnosis(AbstractDiagnosis? diagnosis)
        {
            if (_selectedDiagnosis != null)
            {
                _selectedDiagnosis.CurrentStepChanged -= new CurrentStepChangedHandler(SelectedDiagnosis_CurrentStepChanged);
            }
            _selectedDiagnosis = diagnosis;
            if (_selectedDiagnosis != null)
            {
                _selectedDiagnosis.CurrentStepChanged += new CurrentStepChangedHandler(SelectedDiagnosis_CurrentStepChanged);
                CurrentStep = _selectedDiagnosis.CurrentStep;
            }
            else
            {
                CurrentStep = null;
            }

            OnSelectedDiagnosisChanged(EventArgs.Empty);
            SetViewModeColors();
        }

        /// <summary>
        /// Sets a specific Main Diagnosis exclusively without setting IndependentDiagnosis.
        /// </summary>
        /// <param name="diagnosis"></param>
        public void ExclusiveSelectMainDiagnosis(DiagnosticProcedureDiagnosis diagnosis)
        {
            // Sets the main diagnosis while the selection logic inside SetCurrentMainDiagnosis is
            // suppressed, then chooses the selected diagnosis itself. It differs from the normal
            // setter in the manual independent case: here nothing is selected, instead of the main
            // diagnosis's existing selection. In a dynamic design the main diagnosis itself is
            // selected.
            exclusiveSelect = true; // Activate exclusive select
            this.SetCurrentMainDiagnosis(diagnosis); // Set main diagnosis
            AbstractDiagnosis? selectedDiagnosis; // Fetch independant procedure (or null)
            if (_currentMainDiagnosis is not null)
            {
                if (Design is not null && !Design.IsDynamicProcedure && (_currentMainDiagnosis.DiagnosticProcedure?.IsIndependentProcedures ?? false))
                {
                    selectedDiagnosis = ProcedureSelectionMethod == IndependentProcedureSelection.Automatic
                        ? _currentMainDiagnosis.SelectIndendentModeGroupProcedure(CollectedTestResults.CompiledResults)
                        : null;
                }
                else
                {
                    selectedDiagnosis = _currentMainDiagnosis;
                }
            }
            else
            {
                selectedDiagnosis = null;
            }
            // Called directly because the public setter would ignore the value while
            // exclusiveSelect is still true.
            this.SetSelectedDiagnosis(selectedDiagnosis); // Set the independent procedure
            exclusiveSelect = false; // Deactivate exclusive select
        }

        /// <summary>
        /// Gets the first diagnosis for the session.
        /// </summary>
        public DiagnosticProcedureDiagnosis? FirstDiagnosis
        {
            get
            {
                // Finds the primary diagnosis whose procedure is, by reference, the design's first
                // procedure. It is null when that procedure has no primary diagnosis in the list.
                if (Design != null)
                {
                    DiagnosticProcedure? startPro = Design.FirstProcedure;
                    if (startPro == null)
                    {
                        return null;
                    }

                    foreach (DiagnosticProcedureDiagnosis p in this.PrimaryDiagnoses)
                    {
                        if (p.DiagnosticProcedure == startPro)
                        {
                            return p;
                        }
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// Handles the CurrentStepChanged event for the selected diagnosis.
        /// Updates the session's current step to match the selected diagnosis's current step.
        /// </summary>
        /// <param name="sender">The source of the event, typically the selected diagnosis.</param>
        /// <param name="e">Event arguments containing information about the step change.</param>
        private void SelectedDiagnosis_CurrentStepChanged(object? sender, CurrentStepChangedArgs e)
        {
            // Runs whenever the selected diagnosis reports a step change and copies its step into
            // CurrentStep, which recolours the design.
            CurrentStep = _selectedDiagnosis?.CurrentStep;
        }

        /// <summary>
        /// Gets or sets the way to find diagnoses.  If ByCompiledStep the diagnoses will be
        /// selected by the compiled results test results.  If Manual the user must select diagnoses
        /// manually by clicking on the diagnoses to select them.
        /// </summary>
        public IndependentProcedureSelection ProcedureSelectionMethod { get; set; }

        #endregion

    

        /// <summary>
        /// Get or sets the diagnostic used by this session.
        /// </summary>
        public WorkbenchDiagnostic? Diagnostic
        {
            get
            {
                return _diagnostic;
            }
            // Changing the diagnostic resets the customer and technician to new empty objects and
            // rebuilds the state that comes from the design. Callers that supply their own
            // customer or technician must assign them after this setter, as the five-argument
            // constructor does.
            set
            {
                if (_diagnostic == value)
                {
                    return;
                }
                _diagnostic = value;
                Customer = new CustomerInfo();
                if (_diagnostic != null)
                {
                    WorkbenchGuid = _diagnostic.Guid;
                    DiagnosticName = _diagnostic.Name;
                    // Setting Design rebuilds the diagnosis lists from the new design. It must
                    // come before LoadDynamicReasonerModel, which reads _design.
                    Design = _diagnostic.Design;
                }
                else
                {
                    DiagnosticName = string.Empty;
                    WorkbenchGuid = Guid.Empty;
                    Design = null;
                }
                Technician = new Technician();

                LoadDynamicReasonerModel();
            }
        }

        /// <summary>
        /// For a dynamic design only: replaces the primary diagnoses with a single diagnosis over
        /// the dynamic procedure and makes FirstDiagnosis the main diagnosis, bypassing the
        /// exclusiveSelect gate. The fully isolated and fully diagnosed flags start false for the
        /// new model.
        /// </summary>
        private void LoadDynamicReasonerModel()
        {
            if (_diagnostic == null || _design == null)
            {
                return;
            }

            if (!(_design.IsDynamicProcedure && _design.DynamicProcedure is not null))
            {
                return;
            }

            PrimaryDiagnoses.Clear();
            PrimaryDiagnoses.Add(new DiagnosticProcedureDiagnosis(_design.DynamicProcedure, this));
            SetCurrentMainDiagnosis(FirstDiagnosis);
            _isFullyIsolated = false;
            _isFullyDiagnosed = false;
            
        }

        private WorkbenchDiagnostic? _diagnostic = null;

        /// <summary>
        /// Gets or sets the design data for the design being diagnosed.
        /// </summary>
        public ProjectData? Design
        {
            get
            {
                return _design;
            }
            // Rebuilds everything that depends on the design: the results' design link, the three
            // diagnosis lists from the first strategy, the diagnosis group, the UUT model and
            // version, and the object labels.
            set
            {
                if (_design == value)
                {
                    return;
                }
                _design = value;
                // The results collection is pointed at the new design only when there is one; a
                // null design leaves the old link in place.
                if (collectedTestResults is not null && _design is not null)
                {
                    collectedTestResults.Design = _design;
                }
                // Subscribed on every change of design, to whichever UUT object is held at that
                // moment.
                UUT.UnitIDChanged += new EventHandler(UUT_UnitIDChanged);
                // All three lists are cleared before they are rebuilt, so diagnoses built for an
                // earlier design do not survive a change of design.
                PrimaryDiagnoses.Clear();
                SecondaryDiagnoses.Clear();
                Diagnoses.Clear();

                if (_design != null)
                {
                    DiagnosticStrategy? startStrat = _design.FirstStrategy;
                    if (startStrat != null)
                    {
                        foreach (DiagnosticProcedure p in startStrat.DiagnosticProcedures)
                        {
                            // Each procedure of the first strategy gets one diagnosis in
                            // Diagnoses, and the same diagnosis in either PrimaryDiagnoses or
                            // SecondaryDiagnoses according to its level.
                            var pd = new DiagnosticProcedureDiagnosis(p, this);
                            Diagnoses.Add(pd);
                            if (p.Level == ProcedureLevel.Primary)
                            {
                                PrimaryDiagnoses.Add(pd);
                            }
                            else
                            {
                                SecondaryDiagnoses.Add(pd);
                            }
                            // Only a strategy that is not multiple-procedure uses its start
                            // procedure ID here; that procedure becomes the main diagnosis and the
                            // whole group. Every procedure runs one of the two group setters in
                            // turn, so the call made for the last procedure in the list is the
                            // last to run.
                            if (!startStrat.IsMultipleProcedures && p.ID == startStrat.StartDiagnosticProcedure_ID)
                            {
                                CurrentMainDiagnosis = pd;
                                GroupDiagnoses.SetToDiagnosticProcedure(pd);
                            }
                            else
                            {
                                GroupDiagnoses.SetToPrimaryDiagnoses(PrimaryDiagnoses);
                            }
                        }
                    }
                    UUT.Model = _design.Model;
                    UUT.Version = _design.ModelVersion;
                }
                else
                {
                    // Without a design the UUT gets placeholder texts for model and unit, and the
                    // version keeps its previous value.
                    UUT.Model = "<Unknown Model>";
                    UUT.UnitID = "<Unknown Unit>";
                }
                // The labels are read again, so ObjectLabels, IOFlagLabels and NetLabels follow
                // the new design, or become empty when there is none.
                SetObjectLabels();
                if (_design != null)
                {
                    // Label changes on the design repaint the session's view.
                    _design.ColorLabels.StatusChanged += new EventHandler(ColorLabels_StatusChanged);
                }
            }
        }

        private void ColorLabels_StatusChanged(object? sender, EventArgs e)
        {
            SetViewModeColors();
        }

        private ProjectData? _design = null;

        /// <summary>
        /// Handles the UnitIDChanged event for the UUT (Unit Under Test).
        /// Forwards the event to subscribers when the unit ID changes.
        /// </summary>
        /// <param name="sender">The source of the event, typically the UUT object.</param>
        /// <param name="e">Event arguments containing information about the unit ID change.</param>
        private void UUT_UnitIDChanged(object? sender, EventArgs e)
        {
            // Passes the UUT's own sender through to the session's subscribers.
            UnitIDChanged?.Invoke(sender, e);
        }

        /// <summary>
        /// Gets or sets the ItemStatuses
        /// </summary>
        public ItemStatuses ItemStatuses
        {
            get
            {
                return _itemStatuses;
            }
            // The held ItemStatuses is readonly and is never replaced. The setter passes the new
            // value to UpdateValues on it, attaches the calculation handler again so there is one
            // subscription, and raises ItemStatusesChanged. Assigning the held instance itself
            // returns early without an event.
            set
            {
                if (_itemStatuses == value)
                {
                    return;
                }
                if (_itemStatuses != null)
                {
                    _itemStatuses.ItemStatusCalculated -= new ItemStatusCalculatedHandler(ItemStatuses_ItemStatusCalculated);
                }
                _itemStatuses?.UpdateValues(value);
                if (_itemStatuses != null)
                {
                    _itemStatuses.ItemStatusCalculated += new ItemStatusCalculatedHandler(ItemStatuses_ItemStatusCalculated);
                }

                OnItemStatusesChanged(EventArgs.Empty);
            }
        }
        /// <summary>
        /// Handles the ItemStatusCalculated event from the ItemStatuses object.
        /// Forwards the event to session subscribers using OnItemStatusesChanged.
        /// </summary>
        /// <param name="sender">The ItemStatuses object that raised the event.</param>
        /// <param name="e">Event arguments for the item status calculation.</param>
        private void ItemStatuses_ItemStatusCalculated(ItemStatuses sender, EventArgs e)
        {
            // Every recalculation inside the held statuses is reported to session subscribers as a
            // change of statuses.
            OnItemStatusesChanged(EventArgs.Empty);
        }

        /// <summary>
        /// Created once with the session. CalculateStatus fills it, UpdateItemStatusDataFromXml
        /// adjusts it, and Dispose disposes it.
        /// </summary>
        private readonly ItemStatuses _itemStatuses = new ItemStatuses();

        private DiagnosticMode diagnosticMode;
        /// <summary>
        /// Gets or sets the diagnostic mode: Monitor or Troubleshooting.
        /// </summary>
        public DiagnosticMode DiagnosticMode
        {
            get
            {
                return diagnosticMode;
            }
            set
            {
                // The event is raised only when the mode really changes. SetStatusColors reads the
                // mode to choose the Monitor colouring.
                if (diagnosticMode != value)
                {
                    diagnosticMode = value;
                    OnDiagnosticModeChanged(new DiagnosticModeChangedArgs(value));
                }
            }
        }

        /// <summary>
        /// Gets whether multiple primary diagnoses exist for this design.
        /// </summary>
        public bool IsMultipleDiagnosis
        {
            get
            {
                // Means two or more primary diagnoses; a design with several secondary procedures
                // but only one primary does not count.
                return this.PrimaryDiagnoses.Count > 1;
            }
        }

        /// <summary>
        /// Gets the aggregate failure rate for the design in the scope of the current main diagnosis, if there is one.
        /// </summary>
        public double AggregateFailrate_InScope
        {
            get
            {
                // Zero when there is no design and for dynamic designs. A main diagnosis without a
                // procedure also gives zero, and the design-wide rate applies only when no main
                // diagnosis is set.
                if (Design == null)
                {
                    return 0;
                }

                if (Design.IsDynamicProcedure)
                {
                    return 0;
                }
                else if (CurrentMainDiagnosis != null)
                {
                    return CurrentMainDiagnosis.DiagnosticProcedure?.AggregateFailRate_InScope ?? 0;
                }
                return Design.AggregateFailRate;
            }
        }
        #endregion

        #region Session Header

        /// <summary>
        /// Gets or sets the unique ID of the design being tested.
        /// </summary>
        public Guid WorkbenchGuid { get; set; } = Guid.Empty;

        /// <summary>
        /// Gets or sets the name of the diagnostic session.
        /// </summary>
        public string DiagnosticName { get; set; } = string.Empty;

        /// <summary>
        /// Gets or sets the information on the customer.
        /// </summary>
        public CustomerInfo Customer { get; set; } = new CustomerInfo();

        /// <summary>
        /// Gets or sets the information on the system under test.
        /// </summary>
        public SystemInfo UUT { get; set; } = new SystemInfo();

        /// <summary>
        /// Gets or sets the user information.
        /// </summary>
        public Technician Technician { get; set; } = new Technician();

        /// <summary>
        /// The single results collection of the session. ApplyTestResults(TestResultsCollection)
        /// can swap it for another collection and dispose this one.
        /// </summary>
        private TestResultsCollection collectedTestResults = new TestResultsCollection();
        #endregion

        #region File Info

        /// <summary>
        /// Gets or sets the default text encoding for the file.
        /// </summary>
        public string TextEncoding { get; set; } = "utf-8";

        /// <summary>
        /// Gets or sets the root path where the session was saved.
        /// </summary>
        public string RootPath { get; set; } = string.Empty;

        /// <summary>
        /// Gets or sets the filename of the session.
        /// </summary>
        public string Filename { get; set; } = string.Empty;
        #endregion

        /// <summary>
        /// Gets a value indicating whether this session is for the workbench.
        /// </summary>
        public bool IsSessionForWorkbench { get; private set; } = true;

        /// <summary>
        /// Gets or sets the log of actions performed during the session.
        /// </summary>
        public SessionActionCollection ActionLog { get; set; } = new SessionActionCollection();

        #region Variables

        /// <summary>
        /// List of all diagnoses.
        /// </summary>
        public List<DiagnosticProcedureDiagnosis> Diagnoses { get; private set; } = new List<DiagnosticProcedureDiagnosis>();

        /// <summary>
        /// List of the primary diagnoses.
        /// </summary>
        public List<DiagnosticProcedureDiagnosis> PrimaryDiagnoses { get; private set; } = new List<DiagnosticProcedureDiagnosis>();

        /// <summary>
        /// List of the secondary diagnoses.
        /// </summary>
        public List<DiagnosticProcedureDiagnosis> SecondaryDiagnoses { get; private set; } = new List<DiagnosticProcedureDiagnosis>();

        /// <summary>
        /// Group of diagnoses for grouped status.
        /// </summary>
        public ProcedureDiagnosisCollection GroupDiagnoses { get; private set; } = new ProcedureDiagnosisCollection();

        /// <summary>
        /// The union of suspects across the active diagnoses. CalculateSuspectedFailures clears and
        /// refills this same object.
        /// </summary>
        protected SuspectedFailures allSuspectedFailures = new SuspectedFailures();

        #endregion

        /// <summary>
        /// Get or sets a view collection that contains all suspects affected by a multi-pin connection
        /// and their supporting info.
        /// </summary>
        public SuspectViewCollection SuspectViews { get; private set; } = new SuspectViewCollection();

        /// <summary>
        /// Get or sets whether updates should be suspended.
        /// </summary>
        public bool SuspendUpdates { get; set; } = true;
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="WorkbenchSession" /> class.
        /// </summary>
        public WorkbenchSession()
        {
            // Initialize runs first, so the label collections exist before anything else touches
            // the session.
            Initialize();
            SessionStarted = System.DateTime.Now;
            IsSessionForWorkbench = true;
        }

        /// <summary>
        /// Constructor for the class Session.
        /// </summary>
        /// <param name="isSessionForWorkbench">
        /// <b>True</b> if the session is for the Workbench and to populate all parameters for Workbench use;
        /// otherwise, <b>false</b>.
        /// </param>
        public WorkbenchSession(bool isSessionForWorkbench)
        {
            Initialize();
            SessionStarted = System.DateTime.Now;
            IsSessionForWorkbench = isSessionForWorkbench;
        }

        /// <summary>
        /// Between them, the two label set-ups assign all five label collections, which the
        /// MemberNotNull attribute declares to the compiler.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.MemberNotNull(nameof(StatusLabels), nameof(TestLabels), nameof(ObjectLabels), nameof(NetLabels), nameof(IOFlagLabels))]
        private void Initialize()
        {
            SetupColorLabels();
            SetObjectLabels();
        }

        /// <summary>
        /// Gets the latest imported test results.
        /// </summary>
        /// <returns>TestResults containing the latest imported test results;
        /// otherwise, <b>null</b> if none is available.</returns>
        public TestResults? GetLastImportedResults()
        {
            // Among imported result sets that hold at least one result, picks the one with the
            // latest PostedOn; the >= test lets a later set in the collection win a tie. Example:
            // two imports both posted at 10:00 give the second one. A set with no results is never
            // chosen, and when none qualifies the method returns null.
            TestResults? latestTestResults = null;
            foreach (TestResults collectedResult in CollectedTestResults)
            {
                if (collectedResult.ResultBy == ResultBy.Import && collectedResult.Results.Count > 0)
                {
                    if (latestTestResults is null || collectedResult.PostedOn >= latestTestResults.PostedOn)
                    {
                        latestTestResults = collectedResult;
                    }
                }
            }
            return latestTestResults;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="WorkbenchSession" /> class.
        /// </summary>
        /// <param name="diagnostic">Diagnostic data for the session.</param>
        /// <param name="procedure">The procedure being used by this session.</param>
        /// <param name="isWorkbenchSession"><b>True</b> if representing a workbench session; otherwise, <b>false</b>.</param>
        public WorkbenchSession(WorkbenchDiagnostic diagnostic, DiagnosticProcedure? procedure, bool isWorkbenchSession)
        {
            Initialize();
            // Setting Diagnostic builds the design's diagnoses and a new empty customer and
            // technician before the procedure argument is handled.
            Diagnostic = diagnostic;
            IsSessionForWorkbench = isWorkbenchSession;
            if (procedure != null)
            {
                var diagnosis = new DiagnosticProcedureDiagnosis(procedure, this);
                Diagnoses.Add(diagnosis);
                if (procedure.Level == ProcedureLevel.Primary)
                {
                    // The lists are searched by procedure because the Diagnostic setter may
                    // already have built a diagnosis for this procedure from the design. If so,
                    // that earlier one stays in the list, while the new one still goes into
                    // Diagnoses and is made main.
                    bool gotOne = false;
                    foreach (DiagnosticProcedureDiagnosis p in PrimaryDiagnoses)
                    {
                        if (p.Procedure == procedure)
                        {
                            gotOne = true;
                            break;
                        }
                    }
                    if (!gotOne)
                    {
                        PrimaryDiagnoses.Add(diagnosis);
                    }
                }
                else
                {
                    bool gotOne = false;
                    foreach (DiagnosticProcedureDiagnosis p in SecondaryDiagnoses)
                    {
                        if (p.Procedure == procedure)
                        {
                            gotOne = true;
                            break;
                        }
                    }
                    if (!gotOne)
                    {
                        SecondaryDiagnoses.Add(diagnosis);
                    }
                }
                // Made main through the public setter and grouped on its own, replacing any group
                // the design set up.
                CurrentMainDiagnosis = diagnosis;
                GroupDiagnoses.SetToDiagnosticProcedure(diagnosis);
            }
            try
            {
                // Any failure to read the current user is swallowed, which leaves the empty
                // Technician created by the Diagnostic setter.
                Technician = Technician.GetTechnicianFromCurrentUser();
            }
            catch { }
            SessionStarted = DateTime.Now;
        }

        /// <summary>
        /// New session constructor for normal initialization
        /// </summary>
        /// <param name="diagnostic">Diagnostic data for the session.</param>
        /// <param name="procedure">The procedure being used by this session.</param>
        /// <param name="systemInfo">The system information</param>
        /// <param name="technician">The technician performing the diagnosis</param>
        /// <param name="customer">The customer information</param>
        public WorkbenchSession(WorkbenchDiagnostic diagnostic, DiagnosticProcedure procedure, SystemInfo systemInfo, Technician technician, CustomerInfo customer)
        {
            Initialize();
            // Diagnostic is set before the customer, UUT and technician because its setter
            // replaces the customer and technician with empty objects.
            Diagnostic = diagnostic;
            WorkbenchGuid = diagnostic.Guid;
            DiagnosticName = diagnostic.Name;
            Customer = customer;
            UUT = systemInfo;
            Technician = technician;
            // Only the strategy and procedure IDs are taken from the procedure here; the diagnoses
            // come from the design through the Diagnostic setter.
            DiagnosticStrategy = procedure.ParentStrategy?.ID ?? -1;
            DiagnosticProcedure = procedure.ID;
            SessionStarted = System.DateTime.Now;
        }

        #endregion

        #region IDisposable

        /// <summary>
        /// Dispose() calls Dispose(true)
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            System.GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Releases the event subscriptions held by the session.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            // Does work only on the managed path. It detaches the session from the UUT, the
            // configuration and the design labels, disposes the item statuses, and removes
            // subscribers from the session events listed below.
            if (disposing)
            {
                if (UUT != null)
                {
                    UUT.UnitIDChanged -= new EventHandler(UUT_UnitIDChanged);
                }
                if (_configuration != null)
                {
                    _configuration.CurrentAppliedRightsChanged -= new EventHandler(Configuration_CurrentAppliedRightsChanged);
                }

                if (_currentMainDiagnosis != null)
                {
                    // Only the field is cleared. The setter is not used, so no diagnosis events or
                    // recolouring run during disposal.
                    this._currentMainDiagnosis = null;
                }
                ItemStatuses.Dispose();

                //Disconnect event handlers
                if (CurrentAppliedRightsChanged != null)
                {
                    // GetInvocationList returns a separate array of Delegate, so the loop can
                    // remove handlers as it goes; Cast restores the handler type that -= needs.
                    foreach (EventHandler e in CurrentAppliedRightsChanged.GetInvocationList().Cast<EventHandler>())
                    {
                        CurrentAppliedRightsChanged -= e;
                    }
                }
                if (GuidedSessionStateChanged != null)
                {
                    foreach (EventHandler e in GuidedSessionStateChanged.GetInvocationList().Cast<EventHandler>())
                    {
                        GuidedSessionStateChanged -= e;
                    }
                }
                if (CurrentStepChanged != null)
                {
                    foreach (EventHandler e in CurrentStepChanged.GetInvocationList().Cast<EventHandler>())
                    {
                        CurrentStepChanged -= e;
                    }
                }
                if (ViewModeChanged != null)
                {
                    foreach (ViewModeChangedHandler e in ViewModeChanged.GetInvocationList().Cast<ViewModeChangedHandler>())
                    {
                        ViewModeChanged -= e;
                    }
                }
                if (UnitIDChanged != null)
                {
                    foreach (EventHandler e in UnitIDChanged.GetInvocationList().Cast<EventHandler>())
                    {
                        UnitIDChanged -= e;
                    }
                }
                if (ItemStatusesChanged != null)
                {
                    foreach (EventHandler e in ItemStatusesChanged.GetInvocationList().Cast<EventHandler>())
                    {
                        ItemStatusesChanged -= e;
                    }
                }
                if (CurrentMainDiagnosisChanged != null)
                {
                    foreach (EventHandler e in CurrentMainDiagnosisChanged.GetInvocationList().Cast<EventHandler>())
                    {
                        CurrentMainDiagnosisChanged -= e;
                    }
                }
                if (DesignViewChanged != null)
                {
                    foreach (DesignViewChangedHandler e in DesignViewChanged.GetInvocationList().Cast<DesignViewChangedHandler>())
                    {
                        DesignViewChanged -= e;
                    }
                }
                if (DiagnosticModeChanged != null)
                {
                    foreach (DiagnosticModeChangedHandler e in DiagnosticModeChanged.GetInvocationList().Cast<DiagnosticModeChangedHandler>())
                    {
                        DiagnosticModeChanged -= e;
                    }
                }
                if (SetTestResultMessage != null)
                {
                    foreach (SetTestResultMessageEventHandler e in SetTestResultMessage.GetInvocationList().Cast<SetTestResultMessageEventHandler>())
                    {
                        SetTestResultMessage -= e;
                    }
                }
                if (SendTroubleshootingCommand != null)
                {
                    foreach (SendTroubleshootingCommandMessageEventHandler e in SendTroubleshootingCommand.GetInvocationList().Cast<SendTroubleshootingCommandMessageEventHandler>())
                    {
                        SendTroubleshootingCommand -= e;
                    }
                }
                if (SuspectedConnectionsUpdated != null)
                {
                    foreach (EventHandler e in SuspectedConnectionsUpdated.GetInvocationList().Cast<EventHandler>())
                    {
                        SuspectedConnectionsUpdated -= e;
                    }
                }

                // Detaches the repaint handler from the design held at the time of disposal.
                if (Design != null)
                {
                    Design.ColorLabels.StatusChanged -= new EventHandler(ColorLabels_StatusChanged);
                }
            }
        }

        #endregion

        #region File I/O

        /// <summary>
        /// Save the diagnostic Session to specified path.
        /// </summary>
        /// <param name="Filename">Name of the file to be written.</param>
        /// <param name="OverwritePrompt"><b>True</b> if confirmation of an overwrite is desired; otherwise, <b>false</b>
        /// to just perform the overwrite.</param>
        /// <param name="SaveBackup"><b>True</b> if a backup file is to be saved; otherwise, <b>false</b>.</param>
        /// <param name="design"></param>
        /// <param name="owner"></param>
        public void SaveXML(string Filename, bool OverwritePrompt, bool SaveBackup, ProjectData? design, Window? owner)
        {
            // Stores the target path on the session first, so the path is kept even if the save
            // below fails or is declined.
            this.Filename = Filename;
            SaveXML(OverwritePrompt, SaveBackup, design, owner);
        }

        /// <summary>
        /// Save the diagnostic Session to specified path.
        /// </summary>
        /// <param name="URI">URI of the file to be written</param>
        /// <param name="OverwritePrompt"><b>True</b> if confirmation of an overwrite is desired; otherwise, <b>false</b>
        /// to just perform the overwrite.</param>
        /// <param name="SaveBackup"><b>True</b> if a backup file is to be saved; otherwise, <b>false</b>.</param>
        /// <param name="design"></param>
        /// <param name="owner"></param>
        public void SaveXML(Uri URI, bool OverwritePrompt, bool SaveBackup, ProjectData? design, Window? owner)
        {
            Filename = URI.LocalPath;
            SaveXML(OverwritePrompt, SaveBackup, design, owner);
        }

        /// <summary>
        /// Saves the Session .pds file to the disk
        /// </summary>
        /// <param name="OverwritePrompt"></param>
        /// <param name="SaveBackup"></param>
        public void SaveXML(bool OverwritePrompt, bool SaveBackup, ProjectData? design, Window? owner)
        {
            // Errors anywhere in this save are caught and reported through
            // ErrorMessages.ErrorMessage instead of being thrown to the caller.
            try
            {
                if (System.IO.File.Exists(Filename))
                {
                    // With a prompt, the save goes ahead only when ShowDialog gives a non-null
                    // result and the user chose Yes; any other answer returns without writing.
                    if (OverwritePrompt)
                    {
                        var Prompt = new OverwritePromptYesNo("Workbench Session Overwrite Confirmation", System.IO.Path.GetFileName(Filename));
                        var result = Prompt.ShowDialog(owner);
                        if (result != null && Prompt.Results == OverwritePromptYesNo.Overwrite.Yes)
                        {
                            if (System.IO.File.Exists(Filename))
                            {
                                // When a backup is requested, any earlier backup is deleted and
                                // the current file is renamed with BAK appended, so run.pds
                                // becomes run.pdsBAK. Without a backup the file stays where it is
                                // and XmlWriter.Create overwrites it.
                                if (SaveBackup)
                                {
                                    // Save the current session as a backup
                                    string BackupName = Filename + "BAK";
                                    if (System.IO.File.Exists(BackupName))
                                    {
                                        System.IO.File.Delete(BackupName);
                                    }
                                    System.IO.File.Move(Filename, BackupName);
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
                        // Without a prompt, the old file is deleted outright and no backup is
                        // made, whatever SaveBackup says.
                        System.IO.File.Delete(Filename);
                    }
                }
                // The XML uses the platform's default encoding, not the session's TextEncoding,
                // which only the binary Save uses.
                XmlWriterSettings settings = new XmlWriterSettings
                {
                    Encoding = System.Text.Encoding.Default
                };
                using XmlWriter writer = XmlWriter.Create(Filename, settings);

                writer.WriteStartDocument();
                // WriteXml produces the single WorkbenchSession element that LoadXML checks for as
                // the file's type.
                WriteXml(writer, design);
                writer.WriteEndDocument();
                writer.Close();
            }
            catch (Exception ex)
            {
                ErrorMessages.ErrorMessage(ex, "Error - Workbench Session Save Error");
            }
        }

        /// <summary>
        /// Load Diagnostic Session from specified filename.
        /// </summary>
        /// <param name="diagnostic"></param> 
        /// <param name="URI"></param>
        /// <returns></returns>
        public static WorkbenchSession? LoadXML(WorkbenchDiagnostic diagnostic, Uri URI)
        {
            return LoadXML(diagnostic, URI, false);
        }

        /// <summary>
        /// Load Diagnostic Session from specified filename.
        /// </summary>
        /// <param name="diagnostic"></param>
        /// <param name="URI"></param>
        /// <param name="TopLevelOnly"></param>
        /// <returns></returns>
        public static WorkbenchSession? LoadXML(WorkbenchDiagnostic diagnostic, Uri URI, bool TopLevelOnly)
        {
            // Returns null without any message for a URI that is not a file or a file that does
            // not exist; otherwise the file's folder becomes RootPath.
            if (URI != null && URI.IsFile && System.IO.File.Exists(URI.LocalPath))
            {
                string rootPath = System.IO.Path.GetDirectoryName(URI.LocalPath) ?? string.Empty;
                return LoadXML(diagnostic, URI.LocalPath, TopLevelOnly, rootPath, true);
            }
            return null;
        }

        /// <summary>
        /// Load Diagnostic Session from specified filename.
        /// </summary>
        /// <param name="diagnostic"></param>
        /// <param name="Filename"></param>
        /// <returns></returns>
        public static WorkbenchSession? LoadXML(WorkbenchDiagnostic diagnostic, string Filename)
        {
            // A missing file still goes to the full loader, which reports it and returns an unread
            // session rather than null.
            string rootPath = string.Empty;
            if (System.IO.File.Exists(Filename))
            {
                rootPath = System.IO.Path.GetDirectoryName(Filename) ?? string.Empty;
            }
            return LoadXML(diagnostic, Filename, false, rootPath, true);
        }

        /// <summary>
        /// Load Diagnostic Session from specified filename.
        /// </summary>
        /// <param name="diagnostic">Design object.</param>
        /// <param name="filename">XML Input filename.</param>
        /// <param name="onlyGuid">Only get the Guid to the sesson.</param>
        /// <param name="rootPath">The root path.</param>
        /// <param name="adjustRecentFiles">Adjust recent session files.</param>
        /// <returns>DesignDiagnosticSession if successful; otherwise, <b>null</b>.</returns>
        public static WorkbenchSession? LoadXML(WorkbenchDiagnostic diagnostic, string filename, bool onlyGuid,
            string rootPath, bool adjustRecentFiles)
        {
            // The session is built before any reading, and the Diagnostic setter gives it the
            // design that TestResults nodes need. The variable is never reassigned, so this method
            // never returns null: when reading fails or the file is missing, it returns the
            // session partly or wholly unread.
            WorkbenchSession? Session = new WorkbenchSession(diagnostic, null, true);
            if (onlyGuid)
            {
                // In only-Guid mode the Guid must come from the file, so it starts empty.
                Session.WorkbenchGuid = Guid.Empty;
            }
            try
            {
                if (System.IO.File.Exists(filename))
                {
                    // Fragment conformance accepts content without a single document-level
                    // wrapper; comments are skipped and whitespace is kept.
                    XmlReaderSettings settings = new XmlReaderSettings
                    {
                        ConformanceLevel = System.Xml.ConformanceLevel.Fragment,
                        IgnoreWhitespace = false,
                        IgnoreComments = true
                    };

                    MlReader? Reader = new(XmlReader.Create(filename, settings));
                    if (Reader != null)
                    {
                        // A file whose type is not WorkbenchSession is left unread; IsType
                        // receives the error caption to use in that case.
                        if (IsWorkbenchSession(Reader))
                        {
                            // The parameter order is fixed. InitializeReader reads the filename,
                            // the only-Guid flag and the root path at positions 0, 1 and 2, and
                            // throws if fewer are present.
                            Reader.Parameters = new object[] { filename, onlyGuid, rootPath };
                            Reader.ReadObjectData(Session, "WorkbenchSession");
                            Reader.Parameters = null;
                        }
                        Reader.Dispose();
                    }
                }
                else
                {
                    ErrorMessages.ErrorMessage(
                        "Unable to locate file " + filename, "Error - File Open Error");
                }
            }
            catch (Exception ex)
            {
                ErrorMessages.ErrorMessage(ex, "Error - Workbench Session Load Error");
            }
            // The recent-file list is updated with the name InitializeReader stored, whether or
            // not reading succeeded.
            if (adjustRecentFiles && Session is not null)
            {
                AdjustRecentFileList(Session.Filename);
            }
            return Session;
        }

        /// <summary>
        /// Number of SessionFile slots kept under RecentFiles, numbered 1 to 4.
        /// </summary>
        private const int RecentFileCount = 4;

        /// <summary>
        /// Adjust the list of recent files when loading a session.
        /// </summary>
        /// <param name="filename">The session filename</param>
        private static void AdjustRecentFileList(string filename)
        {
            int FileIndex = RecentFileCount;
            // FileIndex is the 1-based slot already holding this file, or the last slot if none of
            // the four slots holds it, so the others all move down.
            for (int i = 1; i <= RecentFileCount; i++)
            {
                if (AppSettings.ReadWorkbenchKey("RecentFiles",
                    string.Format("SessionFile{0}", i),
                    string.Empty) == filename)
                {
                    FileIndex = i;
                    break;
                }
            }
            // Shifts every slot above FileIndex down by one, working upward from the bottom so
            // nothing is overwritten before it is copied. Example: slots A, B, C, D and a new file
            // E give FileIndex 4; slot 4 gets C, slot 3 gets B, slot 2 gets A, E goes into slot 1,
            // and D is dropped. Reopening C, which is in slot 3, gives C, A, B, D.
            for (int i = RecentFileCount; i > 0; i--)
            {
                if (FileIndex > i)
                {
                    AppSettings.WriteWorkbenchKey("RecentFiles",
                        string.Format("SessionFile{0}", i + 1),
                        AppSettings.ReadWorkbenchKey("RecentFiles",
                            string.Format("SessionFile{0}", i),
                            string.Empty));
                    continue;
                }
            }
            // A file already in slot 1 needs no write, and the loop above moved nothing for it.
            if (FileIndex != 1)
            {
                AppSettings.WriteWorkbenchKey("RecentFiles",
                    "SessionFile1",
                    filename);
            }
        }

        /// <summary>
        /// Checks to see if the file being imported is a diagnostic session
        /// </summary>
        /// <param name="reader">MLReader to be tested.</param>
        /// <returns>
        /// <b>True</b> if the file being imported is a diagnostic session; otherwise, <b>false</b>.
        /// </returns>
        private static bool IsWorkbenchDiagnostic(MlReader reader)
        {
            // Checks the reader against the WorkbenchDiagnostic type name with its own error
            // caption; the session loaders use IsWorkbenchSession instead.
            return reader.IsType(
                "WorkbenchDiagnostic",
                "Error - Invalid Workbench Diagnostic File");
        }

        /// <summary>
        /// Checks to see if the file being imported is a diagnostic session
        /// </summary>
        /// <param name="reader">MLReader to be tested.</param>
        /// <returns>
        /// <b>True</b> if the file being imported is a diagnostic session; otherwise, <b>false</b>.
        /// </returns>
        private static bool IsWorkbenchSession(MlReader reader)
        {
            // The type name must match the element that WriteXml opens.
            return reader.IsType(
                "WorkbenchSession",
                "Error - Invalid Workbench Session File");
        }

        /// <summary>
        /// Initialize the reader for the Design class.
        /// </summary>
        /// <param name="reader">MLReader used to initialize the design.</param>
        public void InitializeReader(MlReader reader)
        {
            // Reads the load settings that LoadXML placed in the reader's parameters, then the
            // Guid attribute of the session element. Without at least three parameters it throws,
            // so it only works with a reader prepared the way LoadXML prepares it.
            if (reader.Parameters is null || reader.Parameters.Length < 3)
            {
                throw new ArgumentException("Reader parameters not set for WorkbenchSession. Expected parameters: Filename (string), LoadOnlyGuid (bool), RootPath (string)");
            }
            this.Filename = reader.Parameters[0]?.ToString() ?? string.Empty;
            // Only a boxed true turns on only-Guid mode; null, false or any value that is not a
            // bool leaves it off.
            this.loadOnlyGuid = reader.Parameters[1]?.Equals(true) ?? false;
            this.RootPath = reader.Parameters[2]?.ToString() ?? string.Empty;

            // new Guid throws on a null or malformed value. The catch then leaves WorkbenchGuid at
            // whatever it held before reading; in LoadXML that is empty in only-Guid mode, and
            // otherwise the diagnostic's Guid set by the Diagnostic setter.
            try
            {
                string? val = reader.GetAttribute("Guid");
                WorkbenchGuid = new Guid(val);
            }
            catch
            {
                //Guid remains empty
            }
        }

        /// <summary>
        /// When set, Import declines every child node, so only the Guid attribute is taken from the
        /// file.
        /// </summary>
        bool loadOnlyGuid = false;

        /// <summary>
        /// Imports data from the XML file.
        /// </summary>
        /// <param name="reader">M rows and d columns of data being imported.</param>
        /// <param name="NodeName">Current XML tag being parsed.</param>
        /// <returns><b>True</b> if able to import the node data; otherwise, <b>false</b>.</returns>
        public bool Import(MlReader reader, string NodeName)
        {
            if (loadOnlyGuid)
            {
                return false;
            }
            // Each recognised element name is read into the matching session field, using the
            // names WriteXml writes. Both Technician and ContactNameDetails are read into the
            // technician.
            if (NodeName.Equals("DiagnosticName"))
            {
                DiagnosticName = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
            }
            else if (NodeName.Equals("DiagnosticStrategy"))
            {
                DiagnosticStrategy = reader.ReadIntNodeValue(NodeName);
            }
            else if (NodeName.Equals("DiagnosticProcedure"))
            {
                DiagnosticProcedure = reader.ReadIntNodeValue(NodeName);
            }
            else if (NodeName.Equals("SessionStartDateTime"))
            {
                SessionStarted = reader.ReadDateNodeValue(NodeName);
            }
            else if (NodeName.Equals("SystemInfo"))
            {
                reader.ReadObjectData(UUT, NodeName);
            }
            else if (NodeName.Equals("Technician") || NodeName.Equals("ContactNameDetails"))
            {
                reader.ReadObjectData(Technician, NodeName);
            }
            else if (NodeName.Equals("TestResults"))
            {
                // TestResults can only be resolved against a design. Without one the import
                // throws, and LoadXML's catch reports the error and reading stops.
                if (Design == null)
                {
                    throw new ArgumentException("Design must be set prior to importing TestResults.");
                }

                // Each TestResults element becomes a new set tied to the current design. It is
                // added without compiling; ReaderPostProcessing compiles once at the end.
                TestResults Results = new TestResults
                {
                    Design = Design
                };
                reader.ReadObjectData(Results, NodeName);
                // A set with a reference ID takes its reference from the diagnostic's
                // configuration; -1 means the set has none.
                if (Results.ReferenceID != -1 && Diagnostic != null)
                {
                    Results.Reference = Diagnostic.TestResultsConfiguration.TestResultsReferences.FindReferenceByID(Results.ReferenceID);
                }
                // With a reference, results are matched to tests by the reference's ID match type
                // and attribute, and results whose test cannot be found in the design are dropped.
                if (Results.Reference != null)
                {
                    Results.MatchType = Results.Reference.IDMatchType.ToMatchType();
                    Results.MatchName = Results.Reference.AttributeName;
                    int count = Results.Count;
                    // Walks backward so RemoveAt does not shift the indexes still to be visited;
                    // with three results it visits 2, then 1, then 0.
                    while (--count >= 0)
                    {
                        TestResult result = Results[count];
                        if (result.Test is null)
                        {
                            result.Test = Results.FindMatchingTestByResult(Design, result.Test_ID);
                        }
                        if (result.Test == null)
                        {
                            Results.RemoveAt(count);
                        }
                    }
                }
                CollectedTestResults.AddTestResults(Results, false);
            }
            else
            {
                // Unrecognised nodes, including the SuspectedFailures element that WriteXml
                // writes, return false and are not taken in.
                return false;
            }
            return true;
        }

        /// <summary>
        /// Compiles the collected results once the XML file has been read.
        /// </summary>
        /// <param name="reader">MLReader used to read the session.</param>
        public void ReaderPostProcessing(MlReader reader)
        {
            // Import adds each set with AddTestResults(..., false), so the collection is compiled
            // here, once, after the last node.
            CollectedTestResults.CompileCurrentResults();
        }

        /// <summary>
        /// Write this class to the XML file.
        /// </summary>
        /// <param name="writer">XmlWriter to which this data is written.</param>
        /// <param name="design">Design for the session.</param>
        public void WriteXml(XmlWriter writer, ProjectData? design)
        {
            // The elements are written in the order Import recognises them, except
            // SuspectedFailures, which Import does not read back.
            writer.WriteStartElement("WorkbenchSession");
            // The Guid is written as an attribute, so InitializeReader reads it back, not Import.
            writer.WriteAttributeString("Guid", WorkbenchGuid.ToString());
            writer.WriteElementString("DiagnosticName", DiagnosticName);

            writer.WriteElementString("DiagnosticStrategy", DiagnosticStrategy.ToString());
            writer.WriteElementString("DiagnosticProcedure", DiagnosticProcedure.ToString());
            // The U format writes the universal full date and time; ReadDateNodeValue reads this
            // text back on load.
            writer.WriteElementString("SessionStartDateTime", string.Format("{0:U}", SessionStarted));
            UUT.WriteXml(writer);
            Technician.WriteXml(writer, "Technician");
            // Every result set writes itself with the same publishing options.
            ResultsPubOptions pubOptions = new ResultsPubOptions(true, true, true);
            foreach (TestResults results in CollectedTestResults)
            {
                results.WriteXmlFromSession(writer, pubOptions);
            }

			// Uses the design argument, not the session's Design, to look up suspects; with a null
			// design the element is written empty.
			WriteSuspectedFailures(writer, design);

            writer.WriteEndElement();
        }

        /// <summary>
        /// Groups the session's combined suspects by their root items. It writes one Item element
        /// for each top-level root, holding the paths of its lowest failures and the item's
        /// probability, cost and time.
        /// </summary>
        private void WriteSuspectedFailures(XmlWriter writer, ProjectData? design)
        {
            writer.WriteStartElement("SuspectedFailures");
            SuspectedFailures? allSuspectedFailures = AllSuspectedFailures;
            if (allSuspectedFailures != null)
            {
                RootFailureCollection suspectedFailureModes = allSuspectedFailures.SuspectedFailureModes;
                int nCount = suspectedFailureModes.Count;
                // A nameless root SuspectItem used only as a container; AddOrInsertItemList merges
                // each suspect's root chain into its Children.
                EVRALIX.Project.Design.Suspects.SuspectItem list = new EVRALIX.Project.Design.Suspects.SuspectItem(null, 0, new SuspectedConnectionCollection(), new SuspectedConnectionCollection());
                for (int i = 0; i < nCount; ++i)
                {
                    EVRALIX.Project.Design.Suspects.SuspectItem? itemList;
                    FailureMode? failMode = design?.FailureModes.Find(suspectedFailureModes[i].SuspectID);
                    // Failure modes are looked up in the design by SuspectID. Those that cannot be
                    // found, or that have no parent item, are skipped.
                    if (failMode?.ParentItemObject != null)
                    {
                        
                        itemList = EVRALIX.Project.Design.Suspects.SuspectItem.GetRootList(failMode, allSuspectedFailures.RepairItems, allSuspectedFailures);
                    }
                    else
                    {
                        continue;
                    }
                    if (itemList != null)
                    {
                        EVRALIX.Project.Design.Suspects.SuspectItem.AddOrInsertItemList(list.Children, itemList);
                    }
                }
                // Suspected functions go through the same root-chain merge as failure modes.
                var suspectedFunctions = allSuspectedFailures.SuspectedFunctions;
                nCount = suspectedFunctions.Count;
                for (int i = 0; i < nCount; ++i)
                {
                    EVRALIX.Project.Design.Function? function = design?.Functions.Find(suspectedFunctions[i].SuspectID);
                    if (function?.ParentItemObject != null)
                    {
                        EVRALIX.Project.Design.Suspects.SuspectItem? itemList = EVRALIX.Project.Design.Suspects.SuspectItem.GetRootList(function, allSuspectedFailures.RepairItems, allSuspectedFailures);
                        if (itemList != null)
                        {
                            EVRALIX.Project.Design.Suspects.SuspectItem.AddOrInsertItemList(list.Children, itemList);
                        }
                    }
                }
                // Only SuspectItem children become Item elements; children of any other type are
                // skipped.
                foreach (object item in list.Children)
                {
                    if (item is EVRALIX.Project.Design.Suspects.SuspectItem topItem)
                    {
                        writer.WriteStartElement("Item");
                        writer.WriteAttributeString("Name", topItem.IItemObject?.Name ?? "");
                        // The top item's own name goes in the Item's Name attribute, so the
                        // failure paths start from its children with an empty context.
                        WriteLowestFailure(writer, topItem.Children, "");
                        WriteItemData(writer, "Probability", topItem.FailProb.ToString());
                        WriteItemData(writer, "Cost", topItem.Cost.ToString());
                        WriteItemData(writer, "Time", topItem.Time.ToString());
                        writer.WriteEndElement();
                    }
                }
            }
            writer.WriteEndElement();
        }
        /// <summary>
        /// Produces the same output as the instance method, for a SuspectedFailures object passed
        /// in rather than the session's combined suspects.
        /// </summary>
        private static void WriteSuspectedFailures(XmlWriter writer, SuspectedFailures failures, ProjectData? design)
        {
            writer.WriteStartElement("SuspectedFailures");
            if (failures != null)
            {
                RootFailureCollection suspectedFailureModes = failures.SuspectedFailureModes;
                int nCount = suspectedFailureModes.Count;
                EVRALIX.Project.Design.Suspects.SuspectItem list = new EVRALIX.Project.Design.Suspects.SuspectItem(null, 0, new SuspectedConnectionCollection(), new SuspectedConnectionCollection());
                for (int i = 0; i < nCount; ++i)
                {
                    EVRALIX.Project.Design.Suspects.SuspectItem? itemList;
                    FailureMode? failMode = design?.FailureModes.Find(suspectedFailureModes[i].SuspectID);
                    if (failMode?.ParentItemObject != null)
                    {
                        itemList = EVRALIX.Project.Design.Suspects.SuspectItem.GetRootList(failMode, failures.RepairItems, failures);
                    }
                    else
                    {
                        continue;
                    }
                    if (itemList != null)
                    {
                        EVRALIX.Project.Design.Suspects.SuspectItem.AddOrInsertItemList(list.Children, itemList);
                    }
                }
                var suspectedFunctions = failures.SuspectedFunctions;
                nCount = suspectedFunctions.Count;
                for (int i = 0; i < nCount; ++i)
                {
                    EVRALIX.Project.Design.Function? function = design?.Functions.Find(suspectedFunctions[i].SuspectID);
                    if (function?.ParentItemObject != null)
                    {
                        EVRALIX.Project.Design.Suspects.SuspectItem? itemList = EVRALIX.Project.Design.Suspects.SuspectItem.GetRootList(function, failures.RepairItems, failures);
                        if (itemList != null)
                        {
                            EVRALIX.Project.Design.Suspects.SuspectItem.AddOrInsertItemList(list.Children, itemList);
                        }
                    }
                }
                foreach (object item in list.Children)
                {
                    if (item is EVRALIX.Project.Design.Suspects.SuspectItem topItem)
                    {
                        writer.WriteStartElement("Item");
                        writer.WriteAttributeString("Name", topItem.IItemObject?.Name ?? "");
                        WriteLowestFailure(writer, topItem.Children, "");
                        WriteItemData(writer, "Probability", topItem.FailProb.ToString());
                        WriteItemData(writer, "Cost", topItem.Cost.ToString());
                        WriteItemData(writer, "Time", topItem.Time.ToString());
                        writer.WriteEndElement();
                    }
                }
            }
            writer.WriteEndElement();
        }

        /// <summary>
        /// Writes a data element for a suspect item.
        /// </summary>
        /// <param name="writer">-- The configuration.</param>
        /// <param name="typeString">-- The data type.</param>
        /// <param name="value">-- The value.</param>
        private static void WriteItemData(XmlWriter writer, string typeString, string value)
        {
            // Each value is written as element text under ItemData, with its kind in the DataType
            // attribute.
            writer.WriteStartElement("ItemData");
            writer.WriteAttributeString("DataType", typeString);
            writer.WriteString(value);
            writer.WriteEndElement();
        }

        /// <summary>
        /// Writes the lowest failures.
        /// </summary>
        /// <param name="writer">Xml writer to write to.</param>
        /// <param name="list">List to evaluate.</param>
        /// <param name="context">The context for the failures.</param>
        private static void WriteLowestFailure(XmlWriter writer, List<object>? list, string context)
        {
            // Recurses through SuspectItem and ItemList levels, building a context path joined
            // with ::, and writes a Failure element for each Function or FailureMode it reaches.
            // Example: a child ItemList named Board that holds a FailureMode named Short writes
            // Board::Short with Type FMode.
            if (list is null || list.Count == 0)
            {
                return;
            }

            foreach (object? listItem in list)
            {
                // A level without an item object is named Unknown Item in the path rather than
                // being dropped.
                if (listItem is EVRALIX.Project.Design.Suspects.SuspectItem suspect)
                {
                    var suspectName = suspect.IItemObject != null ? suspect.IItemObject.Name : "Unknown Item";
                    var newContext = context.Length > 0 ? context + "::" + suspectName : suspectName;
                    WriteLowestFailure(writer, suspect.Children, newContext);
                }
                else if (listItem is EVRALIX.Project.Design.Suspects.ItemList itemList)
                {
                    var itemName = itemList.IItemObject != null ? itemList.IItemObject.Name : "Unknown Item";
                    var newContext = context.Length > 0 ? context + "::" + itemName : itemName;
                    WriteLowestFailure(writer, itemList.Children, newContext);
                }
                else if (listItem is EVRALIX.Project.Design.Function func)
                {
                    // Functions and failure modes are leaves; the Type attribute tells them apart
                    // as Func or FMode.
                    writer.WriteStartElement("Failure");
                    writer.WriteAttributeString("Type", "Func");
                    var funcName = context.Length > 0 ? context + "::" + func.Name : func.Name;
                    writer.WriteString(funcName);
                    writer.WriteEndElement();
                }
                else if (listItem is EVRALIX.Project.Design.FailureMode mode)
                {
                    writer.WriteStartElement("Failure");
                    writer.WriteAttributeString("Type", "FMode");
                    var modeName = context.Length > 0 ? context + "::" + mode.Name : mode.Name;
                    writer.WriteString(modeName);
                    writer.WriteEndElement();
                }
            }
        }

        #endregion

        #region Session Import API

        /// <summary>
        /// Checks to see if the diagnostic matches the file's diagnostic.
        /// </summary>
        /// <param name="diagnostic">Diagnostic session.</param>
        /// <param name="filename">Filename for the diagnostic session.</param>
        /// <returns><b>True</b> if the session matches the diagnostic; otherwise, <b>false</b>.</returns>
        public static bool IsSameGuid(WorkbenchDiagnostic diagnostic, string filename)
        {
            // Loads in only-Guid mode, so only the Guid attribute is read. The recent-file list is
            // still updated.
            WorkbenchSession? session = LoadXML(diagnostic, filename, true,
                System.IO.Path.GetDirectoryName(filename) ?? string.Empty, true);
            if (session != null)
            {
                // A session whose read failed keeps the empty Guid that LoadXML sets in only-Guid
                // mode.
                return diagnostic.Guid.Equals(session.WorkbenchGuid);
            }
            return false;
        }

        /// <summary>
        /// Import a new session and link it to the diagnostic procedure being tested.
        /// </summary>
        /// <param name="importedData">Session to be imported.</param>
        /// <param name="design">Designs being imported.</param>
        public void ImportSessionAndLinkToProcedure(WorkbenchSession importedData, ProjectData design)
        {
            // The header fields are copied from the imported session. UUT is taken as the same
            // object, so the UnitID assignment that follows finds the value already equal.
            Customer = importedData.Customer;
            Filename = importedData.Filename;
            UUT = importedData.UUT;
            UnitID = importedData.UnitID;
            SessionStarted = importedData.SessionStarted;

            // The strategy and procedure are looked up by this session's own stored IDs, not the
            // imported session's. If either is missing from the design, only the header is taken
            // and the results are left as they were.
            DiagnosticStrategy? strat = design.DiagnosticStrategies.Find((strat) => strat.ID == this.DiagnosticStrategy);
            if (strat == null)
            {
                return;
            }
            DiagnosticProcedure? proc = strat.DiagnosticProcedures.Find((proc) => proc.ID == this.DiagnosticProcedure);
            if (proc == null)
            {
                return;
            }

            // Existing results are cleared and replaced by the imported session's result sets,
            // which are then compiled once before being applied.
            CollectedTestResults.ClearAllResults();
            foreach (TestResults results in importedData.CollectedTestResults)
            {
                CollectedTestResults.AddTestResults(results, false);
            }
            CollectedTestResults.CompileCurrentResults();
            // Does nothing while SuspendUpdates is true, so the imported results are compiled but
            // not applied to the diagnoses until it is cleared.
            ApplyTestResults();
        }

        #endregion

        #region Color Labels

        /// <summary>
        /// Gets the list of status color labels.
        /// </summary>
        public ColorLabelCollection StatusLabels { get; private set; }
        /// <summary>
        /// Gets the list of test color labels.
        /// </summary>
        public ColorLabelCollection TestLabels { get; private set; }
        /// <summary>
        /// Gets the list of object color labels.
        /// </summary>
        public ColorLabelCollection ObjectLabels { get; private set; }
        /// <summary>
        /// Gets the list of IO flag color labels.
        /// </summary>
        public ColorLabelCollection IOFlagLabels { get; private set; }
        /// <summary>
        /// Gets the list of net color labels.
        /// </summary>
        public ColorLabelCollection NetLabels { get; private set; }

        /// <summary>
        /// Sets up all of the color labels for the session.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.MemberNotNull(nameof(StatusLabels), nameof(TestLabels))]
        public void SetupColorLabels()
        {
            // New collections are built on every call, so references taken earlier to StatusLabels
            // or TestLabels do not see these.
            StatusLabels = new ColorLabelCollection
            {
                new ColorLabel(DefaultColors.Isolated, "Isolated Failure", ColorLabelType.Standard),
                new ColorLabel(DefaultColors.IsolatedWithin, "Failure Isolated Within", ColorLabelType.Standard),
                new ColorLabel(DefaultColors.PrimarySuspect, "Primary Suspect", ColorLabelType.Standard),
                new ColorLabel(DefaultColors.SecondarySuspect, "Secondary Suspect", ColorLabelType.Standard),
                new ColorLabel(DefaultColors.Good, "Proven Good (Fully)", ColorLabelType.Standard),
                new ColorLabel(DefaultColors.PartiallyGood, "Proven Good (Partially)", ColorLabelType.Standard),
                new ColorLabel(DefaultColors.Session, "Unknown", ColorLabelType.Standard),
                new ColorLabel(DefaultColors.Location, "Test Location", ColorLabelType.Standard)
            };
            TestLabels = new ColorLabelCollection()
            {
                new ColorLabel(DefaultColors.Good, "Test Coverage", ColorLabelType.Standard),
                new ColorLabel(DefaultColors.Interference, "Test Interference", ColorLabelType.Standard),
                new ColorLabel(DefaultColors.Location, "Test Location", ColorLabelType.Standard),
                new ColorLabel(DefaultColors.Stimuli, "Test Stimuli", ColorLabelType.Standard),
                new ColorLabel(DefaultColors.RelatedNet, "Related Net", ColorLabelType.Standard)
            }; // End of with
        }
        /// <summary>
        /// Sets the list of object, net, and iO flag color labels.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.MemberNotNull(nameof(ObjectLabels), nameof(NetLabels), nameof(IOFlagLabels))]
        public void SetObjectLabels()
        {
            // With no design the three collections are empty but never null; with a design they
            // are whatever the design's ColorLabels exposes.
            if (_design == null)
            {
                ObjectLabels = new ColorLabelCollection();
                IOFlagLabels = new ColorLabelCollection();
                NetLabels = new ColorLabelCollection();
                return;
            }

            ObjectLabels = _design.ColorLabels.Object_Labels;
            IOFlagLabels = _design.ColorLabels.IO_Labels;
            NetLabels = _design.ColorLabels.Net_Labels;
        }
        #endregion

        #region Load, Save


        /// <summary>
        /// Performs the read operations for the class.
        /// </summary>
        /// <param name="reader">Project reader used by this object.</param>
        public void Read(ProjectReader reader)
        {
            // The leading version word is read and ignored. The reads after it follow the exact
            // order of Write, so any change to one must be made to the other.
            reader.ReadInt16();
            DiagnosticName = reader.ReadString();
            DiagnosticStrategy = reader.ReadInt32();
            DiagnosticProcedure = reader.ReadInt32();

            // The start time is stored as a Windows file time: ToFileTime and FromFileTime convert
            // from and back to local time.
            SessionStarted = DateTime.FromFileTime(reader.ReadInt64());

            reader.ReadClassData(UUT);
            reader.ReadClassData(Technician);
            reader.ReadClassData(CollectedTestResults);
        }

        /// <summary>
        /// Performs the write operations for the class.
        /// </summary>
        /// <param name="writer">Project writer used by this object.</param>
        /// <returns>Total size of the objects written.</returns>
        public int Write(ProjectWriter writer)
        {
            writer.Write(FILEVER);
            int length = writer.WriteString(DiagnosticName);
            writer.Write(DiagnosticStrategy);
            writer.Write(DiagnosticProcedure);
            writer.Write(SessionStarted.ToFileTime());
            length += writer.WriteObject(UUT);
            length += writer.WriteObject(Technician);
            length += writer.WriteObject(CollectedTestResults);
            // The 18 equals the sizes of a short, two ints and a long (2+4+4+8), the four writes
            // whose lengths are not otherwise added.
            return length + 18;
        }
        /// <summary>
        /// Version word that Write puts first; Read skips it without checking it.
        /// </summary>
        private static readonly short FILEVER = 100;
        #endregion

        #region Load, Save using ProjectData serialization

        /// <summary>
        /// Loads a session file from the specified URI.
        /// </summary>
        /// <param name="uri">URI of the file to load.</param>
        /// <returns>WorkbenchSession object if successful; otherwise null.</returns>
        public static WorkbenchSession? Load(Uri uri)
        {
            return Load(uri.LocalPath);
        }

        /// <summary>
        /// Loads a session file from the specified filename.
        /// </summary>
        /// <param name="filename">The filename to be read.</param>
        /// <returns>WorkbenchSession object if successful; otherwise null.</returns>
        public static WorkbenchSession? Load(string filename)
        {
            // Returns null when the file is missing or any step of reading fails; both cases are
            // reported through ErrorMessages.
            WorkbenchSession? session = null;

            try
            {
                if (File.Exists(filename))
                {
                    // Read the compressed file
                    using (var fs = File.Open(filename, FileMode.Open))
                    {
                        using (var bs = new BufferedStream(fs))
                        {
                            // The file is a gzip stream holding a ProjectReader layout: a version
                            // word, the name of the encoding, then the session object.
                            using (var decompressionStream = new System.IO.Compression.GZipStream(bs, System.IO.Compression.CompressionMode.Decompress, true))
                            {
                                {
                                    var reader = new ProjectReader(decompressionStream);
                                    reader.ReadInt16();
                                    // Encoding.GetEncoding throws for an unknown name, and the
                                    // outer catch reports it. The encoding read here applies to
                                    // the strings read after it.
                                    Encoding? encoding = Encoding.GetEncoding(reader.ReadString());
                                    if (encoding is null) encoding = Encoding.UTF8;
                                    reader.TextEncoding = encoding;
                                    session = reader.ReadObject<WorkbenchSession>(true);
                                    if (session is not null)
                                    {
                                        // Filename is set from the path that was opened, because
                                        // the binary layout written by Write does not include it.
                                        session.Filename = filename;
                                    }
                                    decompressionStream.Close();
                                }
                            }
                        }
                    }
                }
                else
                {
                    ErrorMessages.ErrorMessage(
                        "Unable to locate file " + filename, "Error - File Open Error");
                }
            }
            catch (Exception ex)
            {
                ErrorMessages.ErrorMessage(ex, "Error - Workbench Session Load Error");
            }
            return session;
        }

        /// <summary>
        /// Saves the file to the specified URI.
        /// </summary>
        /// <param name="filename">The session filename.</param>
        /// <param name="overwritePrompt"><b>True</b> to prompt for confirmation of the overwrite; otherwise, <b>false</b> to just overwrite.</param>
        /// <param name="saveBackup"><b>True</b> to save a backup copy; otherwise, <b>false</b> to not save a backup copy.</param>
        /// <param name="owner">Owner window.</param>
        public void Save(string filename, bool overwritePrompt, bool saveBackup, Window? owner)
        {
            Filename = filename;
            Save(overwritePrompt, saveBackup, owner);
        }

        /// <summary>
        /// Saves the file to the specified URI.
        /// </summary>
        /// <param name="uri">The session filename.</param>
        /// <param name="overwritePrompt"><b>True</b> to prompt for confirmation of the overwrite; otherwise, <b>false</b> to just overwrite.</param>
        /// <param name="saveBackup"><b>True</b> to save a backup copy; otherwise, <b>false</b> to not save a backup copy.</param>
        /// <param name="owner">Owner window.</param>
        public void Save(Uri uri, bool overwritePrompt, bool saveBackup, Window? owner)
        {
            Filename = uri.LocalPath;
            Save(overwritePrompt, saveBackup, owner);
        }

        /// <summary>
        /// Saves the file to the specified URI.
        /// </summary>
        /// <param name="overwritePrompt"><b>True</b> to prompt for confirmation of the overwrite; otherwise, <b>false</b> to just overwrite.</param>
        /// <param name="saveBackup"><b>True</b> to save a backup copy; otherwise, <b>false</b> to not save a backup copy.</param>
        /// <param name="owner">Owner window.</param>
        public void Save(bool overwritePrompt, bool saveBackup, Window? owner)
        {
            // An invalid path is reported and nothing is written. Unlike SaveXML, the rest of this
            // save is not wrapped in a try, so file errors reach the caller.
            if (!FileUtil.IsValidWindowsPath(Filename))
            {
                ErrorMessages.ErrorMessage(
                    "Invalid file path " + Filename, "Error - Invalid File Path");
                return;
            }

            // The prompt block handles an existing file as SaveXML does, and the block after it
            // deals with any file still there. Trace: prompt, Yes, backup wanted: the file is
            // moved to BAK and the second block finds nothing. Prompt, Yes, no backup: the file
            // remains and the second block deletes it. No prompt: the file is deleted here.
            if (System.IO.File.Exists(Filename))
            {
                if (overwritePrompt)
                {
                    var Prompt = new OverwritePromptYesNo("Workbench Session Overwrite Confirmation", System.IO.Path.GetFileName(Filename));
                    var result = Prompt.ShowDialog(owner);
                    if (result != null && Prompt.Results == OverwritePromptYesNo.Overwrite.Yes)
                    {
                        if (System.IO.File.Exists(Filename))
                        {
                            if (saveBackup)
                            {
                                // Save the current session as a backup
                                string BackupName = Filename + "BAK";
                                if (System.IO.File.Exists(BackupName))
                                {
                                    System.IO.File.Delete(BackupName);
                                }
                                System.IO.File.Move(Filename, BackupName);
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
                    System.IO.File.Delete(Filename);
                }
            }

            if (System.IO.File.Exists(Filename))
            {
                if (saveBackup)
                {
                    // Save the current session as a backup
                    var BackupName = Filename + "BAK";
                    if (System.IO.File.Exists(BackupName))
                    {
                        System.IO.File.Delete(BackupName);
                    }
                    System.IO.File.Move(Filename, BackupName);
                }
                else
                {
                    System.IO.File.Delete(Filename);
                }
            }

            // The first pass writes the uncompressed binary straight to Filename.
            using (var fs = File.Create(Filename))
            {
                using (var bs = new BufferedStream(fs))
                {
                    // The writer starts in UTF-8. The database version and the web name of the
                    // chosen encoding go first, and only then does TextEncoding switch the writer
                    // to that encoding, matching what Load reads back.
                    var writer = new ProjectWriter(bs, Encoding.UTF8);
                    Encoding? encoding = Encoding.GetEncoding(this.TextEncoding);
                    if (encoding is null) encoding = Encoding.UTF8;
                    writer.Write(ProjectData.DatabaseVersion);
                    writer.WriteString(encoding.WebName);
                    writer.TextEncoding = encoding;
                    // The session body follows; Load reads it back with
                    // ReadObject<WorkbenchSession>.
                    writer.WriteObject(this);
                    bs.Close();
                }
            }

            // Compress the original file
            var tempFilename = Filename + "TMP";
            // The plain file is renamed with TMP appended and then compressed back into the
            // original name, so Filename ends up holding gzip data. File.Move throws if a file
            // with the TMP name already exists.
            File.Move(Filename, tempFilename);

            using (var fileToCompress = File.Open(tempFilename, FileMode.Open))
            {
                using (var fs = File.Create(Filename))
                {
                    using (var compressionStream = new System.IO.Compression.GZipStream(fs, System.IO.Compression.CompressionMode.Compress))
                    {

                        fileToCompress.CopyTo(compressionStream);
                    }
                }
            }

            // Delete the extra file
            try
            {
                // A failure to delete the TMP file is ignored; the saved session is already
                // complete at this point.
                File.Delete(tempFilename);
            }
            catch { }
        }
        #endregion

        #region Methods

        /// <summary>
        /// Performs a full restart, clearing data and reinitializing the the session.
        /// </summary>
        public void Restart()
        {
            // A full restart clears the unit ID and comment, sets a new start time and logs the
            // restart before the results are discarded.
            if (UUT != null)
            {
                UUT.UnitID = string.Empty;
                UUT.Comment = string.Empty;
            }
            SessionStarted = System.DateTime.Now;
            ActionLog.RestartSession(UserName);

            // Every collected result set is cleared, not only the guided results as in the dynamic
            // branch of RestartTroubleshooting.
            CollectedTestResults.ClearAllResults();
            ClearRetest();
            if (Design != null && Design.IsDynamicProcedure == true)
            {
                // For a dynamic design the reasoner is told to restart first and is then queried
                // for each kind of state in turn. The session's own sequence and isolation flags
                // are reset between the restart command and the queries.
                OnSendTroubleshootingCommand(new SendTroubleshootingCommandArgs(MessageCommand.Diagnostics_FullRestart));
                ClearDynamicSequence();
                _isFullyIsolated = false;
                _isFullyDiagnosed = false;
                OnSendTroubleshootingCommand(new SendTroubleshootingCommandArgs(MessageCommand.Diagnostics_CanUndoTest));
                OnSendTroubleshootingCommand(new SendTroubleshootingCommandArgs(MessageCommand.GetAllTestStatuses));
                OnSendTroubleshootingCommand(new SendTroubleshootingCommandArgs(MessageCommand.GetTestSequence));
                OnSendTroubleshootingCommand(new SendTroubleshootingCommandArgs(MessageCommand.GetCurrentSuspectIDs));
                OnSendTroubleshootingCommand(new SendTroubleshootingCommandArgs(MessageCommand.GetSuspectedConnections_Upstream));
                OnSendTroubleshootingCommand(new SendTroubleshootingCommandArgs(MessageCommand.Diagnostics_IsFullyIsolated));
                OnSendTroubleshootingCommand(new SendTroubleshootingCommandArgs(MessageCommand.GetItemStatuses));
                OnSendTroubleshootingCommand(new SendTroubleshootingCommandArgs(MessageCommand.GetCurrentTestID));
                CollectedTestResults.CompileCurrentResults();
                OnTestResultsChanged(System.EventArgs.Empty);
            }
            else
            {
                // Non-dynamic designs recompute their diagnoses from the now empty results. This
                // ApplyTestResults overload is not gated by SuspendUpdates, and it raises
                // TestResultsChanged unless it returns early for lack of diagnoses.
                CollectedTestResults.CompileCurrentResults();
                ApplyTestResults(CollectedTestResults);
            }

        }

        /// <summary>
        /// Restarts troubleshooting, clearing data and reinitializing the session.
        /// </summary>
        public void RestartTroubleshooting()
        {
            AddSessionActionForRestartTroubleshootingNow();
            if (Design != null && Design.IsDynamicProcedure == true)
            {
                // Only the current guided results are cleared in a dynamic design; the other
                // result sets are kept.
                GuidedResults?.Clear();
                ClearDynamicSequence();
                _isFullyIsolated = false;
                _isFullyDiagnosed = false;
                // Diagnostics_Start takes the place of Restart's full-restart command, and repair
                // items and failure probabilities are requested as well.
                OnSendTroubleshootingCommand(new SendTroubleshootingCommandArgs(MessageCommand.Diagnostics_Start));
                OnSendTroubleshootingCommand(new SendTroubleshootingCommandArgs(MessageCommand.Diagnostics_CanUndoTest));
                OnSendTroubleshootingCommand(new SendTroubleshootingCommandArgs(MessageCommand.GetAllTestStatuses));
                OnSendTroubleshootingCommand(new SendTroubleshootingCommandArgs(MessageCommand.GetTestSequence));
                OnSendTroubleshootingCommand(new SendTroubleshootingCommandArgs(MessageCommand.GetRepairItems));
                OnSendTroubleshootingCommand(new SendTroubleshootingCommandArgs(MessageCommand.GetCurrentSuspectFailureProbs));
                OnSendTroubleshootingCommand(new SendTroubleshootingCommandArgs(MessageCommand.GetCurrentSuspectIDs));
                OnSendTroubleshootingCommand(new SendTroubleshootingCommandArgs(MessageCommand.GetSuspectedConnections_Upstream));
                OnSendTroubleshootingCommand(new SendTroubleshootingCommandArgs(MessageCommand.Diagnostics_IsFullyIsolated));
                OnSendTroubleshootingCommand(new SendTroubleshootingCommandArgs(MessageCommand.GetItemStatuses));
                OnSendTroubleshootingCommand(new SendTroubleshootingCommandArgs(MessageCommand.GetCurrentTestID));
                ClearRetest();
                CollectedTestResults.CompileCurrentResults();
                OnTestResultsChanged(System.EventArgs.Empty);
            }
            else
            {
                CollectedTestResults.ClearAllResults();
                ClearRetest();
                ApplyTestResults(CollectedTestResults);
            }
        }

        /// <summary>
        /// Unlinks every dynamic step from its predecessor and empties the sequence list, which
        /// belongs to the main diagnosis or is the session's fallback list.
        /// </summary>
        private void ClearDynamicSequence()
        {
            if (_design is null || _design.DynamicProcedure is null)
            {
                return;
            }
            foreach (var step in _design.DynamicProcedure.DiagnosticSteps)
            {
                step.PriorStep = null;
            }
            DynamicTroubleshootingSequence.Clear();
        }

        /// <summary>
        /// Clears any retest flags.
        /// </summary>
        public void ClearRetest()
        {
            // Clears the repair-test check on each diagnosis's procedure and on every step of that
            // procedure.
            foreach (DiagnosticProcedureDiagnosis pd in this.Diagnoses)
            {
                ITroubleshootingProcedure? proc = pd.Procedure;
                if (proc != null)
                {
                    proc.RepairTestCheck = null;
                    foreach (AbstractStep step in proc.DiagnosticSteps)
                    {
                        step.RepairTestCheck = null;
                    }
                }
            }
        }

        /// <summary>
        /// Clones the current session.
        /// </summary>
        /// <returns>New cloned WorkbenchSession object.</returns>
        public WorkbenchSession Clone()
        {
            // The Diagnostic assignment in the initializer runs the setter, which gives the clone
            // its design, diagnoses and a new empty customer and technician; the copies below then
            // replace those.
            var clone = new WorkbenchSession(IsSessionForWorkbench)
            {
                WorkbenchGuid = WorkbenchGuid,
                DiagnosticName = DiagnosticName,
                Diagnostic = Diagnostic,
            };
            if (Customer != null)
            {
                clone.Customer = Customer.Clone();
            }
            clone.UUT = UUT.Clone();
            if (Technician != null)
            {
                clone.Technician = Technician.Clone();
            }
            clone.DiagnosticStrategy = DiagnosticStrategy;
            clone.DiagnosticProcedure = DiagnosticProcedure;
            // Each result set is cloned before being added, and the clone then compiles its own
            // results.
            foreach (TestResults results in CollectedTestResults)
            {
                clone.CollectedTestResults.AddTestResults(results.Clone(), false);
            }
            clone.CollectedTestResults.CompileCurrentResults();
            clone.SessionStarted = this.SessionStarted;
            clone.RootPath = RootPath;
            clone.Filename = Filename;
            clone.TextEncoding = TextEncoding;

            // Selection, view mode, suspects and the action log are not carried over; the clone
            // keeps whatever selection the Diagnostic setter gave it.
            return clone;
        }

        /// <summary>
        /// Starts a diagnostic session.
        /// </summary>
        /// <param name="sessionProcedure">Diagnostic procedure being used.</param>
        /// <param name="unitID">Unit ID of the equipment being diagnosed.</param>
        /// <param name="restart"><b>True</b> if the session should be restarted; otherwise, <b>false</b>.</param>
        /// <returns>New ResultsCollection object for the session if successful; otherwise, <b>Null</b>.</returns>  
        public TestResults? StartSession(DiagnosticProcedure? sessionProcedure, string unitID, bool restart = true)
        {
            // Sets the unit, makes the diagnosis for sessionProcedure main where needed, switches
            // to the diagnostic view, and returns the guided result set that new results should go
            // into.
            UnitID = unitID;
            // With one diagnosis and none main, or with a main diagnosis for another procedure,
            // the diagnosis for sessionProcedure becomes main; if none matches, the main diagnosis
            // is cleared. With several primaries and none main, nothing is selected here.
            if (!IsMultipleDiagnosis && CurrentMainDiagnosis is null)
            {
                DiagnosticProcedureDiagnosis? proc = null;
                foreach (DiagnosticProcedureDiagnosis? diag in this.Diagnoses)
                {
                    if (diag.DiagnosticProcedure != null && diag.DiagnosticProcedure == sessionProcedure)
                    {
                        proc = diag;
                        break;
                    }
                }
                CurrentMainDiagnosis = proc;
            }
            else if (CurrentMainDiagnosis != null && CurrentMainDiagnosis.DiagnosticProcedure != sessionProcedure)
            {
                DiagnosticProcedureDiagnosis? proc = null;
                foreach (DiagnosticProcedureDiagnosis? diag in this.Diagnoses)
                {
                    if (diag.DiagnosticProcedure != null && diag.DiagnosticProcedure == sessionProcedure)
                    {
                        proc = diag;
                        break;
                    }
                }
                CurrentMainDiagnosis = proc;
            }

            // If the mode was different, switching to DiagnosticView raises ViewModeChanged and
            // repaints with status colours.
            ViewMode = DesignViewMode.DiagnosticView;
            TestResults? sessionResults = null;
            // Only the first applied guided set is examined. When restarting, or when that set is
            // empty, it is reused; otherwise it is marked not applied and a new set is created
            // below. Example: an applied guided set holding five results, with restart false, is
            // retired and new session results are added.
            foreach (TestResults results in CollectedTestResults)
            {
                if (results.IsApplied && results.ResultBy == ResultBy.Guided)
                {
                    if (restart || results.Results.Count == 0)
                    {
                        sessionResults = results;
                    }
                    else
                    {
                        results.IsApplied = false;
                    }
                    break;
                }
            }
            // Without a design no new set can be made, so in that case the method returns null
            // after compiling.
            if (sessionResults is null && Design != null)
            {
                sessionResults = TestResults.CreateSessionResults(Model, ModelVersion, unitID, Design);
                CollectedTestResults.AddTestResults(sessionResults, false);
            }
            else
            {
                CollectedTestResults.CompileCurrentResults();
            }

            // Raised even when the step did not change, so views refresh for the new session.
            OnCurrentStepChanged(EventArgs.Empty);
            return sessionResults;
        }

        /// <summary>
        /// Get or sets if automatic selection of procedure and test should be disabled.
        /// </summary>
        public bool DisableAutoSelect
        { get; set; }

        /// <summary>
        /// Applies test results held in the collection to the session.
        /// </summary>
        public void ApplyTestResults()
        {
            // SuspendUpdates starts true, so this overload does nothing until a caller clears it.
            if (SuspendUpdates)
            {
                return;
            }
            // A dynamic design asks the reasoner for its state instead of computing it locally,
            // with the same queries that follow a restart.
            if (Design?.IsDynamicProcedure ?? false)
            {
                OnSendTroubleshootingCommand(new SendTroubleshootingCommandArgs(MessageCommand.Diagnostics_CanUndoTest));
                OnSendTroubleshootingCommand(new SendTroubleshootingCommandArgs(MessageCommand.GetAllTestStatuses));
                OnSendTroubleshootingCommand(new SendTroubleshootingCommandArgs(MessageCommand.GetTestSequence));
                OnSendTroubleshootingCommand(new SendTroubleshootingCommandArgs(MessageCommand.GetRepairItems));
                OnSendTroubleshootingCommand(new SendTroubleshootingCommandArgs(MessageCommand.GetCurrentSuspectFailureProbs));
                OnSendTroubleshootingCommand(new SendTroubleshootingCommandArgs(MessageCommand.GetCurrentSuspectIDs));
                OnSendTroubleshootingCommand(new SendTroubleshootingCommandArgs(MessageCommand.GetSuspectedConnections_Upstream));
                OnSendTroubleshootingCommand(new SendTroubleshootingCommandArgs(MessageCommand.Diagnostics_IsFullyIsolated));
                OnSendTroubleshootingCommand(new SendTroubleshootingCommandArgs(MessageCommand.GetItemStatuses));
                OnSendTroubleshootingCommand(new SendTroubleshootingCommandArgs(MessageCommand.GetCurrentTestID));
                CollectedTestResults.CompileCurrentResults();
                OnTestResultsChanged(System.EventArgs.Empty);
            }
            else
            {
                // The session's own collection is passed, so the overload keeps it and disposes
                // nothing.
                ApplyTestResults(CollectedTestResults);
            }

        }

        /// <summary>
        /// Applies the test results to the diagnostic session.
        /// </summary>
        /// <param name="collectedResults">Diagnostic data and results used to calculate the status for the session.</param>
        public void ApplyTestResults(TestResultsCollection collectedResults)
        {
            // Puts the session's design on its collection, then adopts collectedResults as the
            // session's collection and disposes the previous one when they differ. The caller
            // therefore hands over ownership and must not use the old collection afterwards.
            if (Design != null && CollectedTestResults != null)
            {
                if (CollectedTestResults.Design != Design)
                {
                    this.CollectedTestResults.Design = Design;
                }
            }
            if (collectedTestResults != collectedResults)
            {
                collectedTestResults.Dispose();
                collectedTestResults = collectedResults;
            }
            // Automatic selection needs DisableAutoSelect to be off and the selection method to be
            // automatic.
            bool automatic = !DisableAutoSelect && ProcedureSelectionMethod == IndependentProcedureSelection.Automatic;
            // The main diagnosis, or the first primary diagnosis when there is none, applies the
            // compiled results and returns the diagnosis that should be main next. The answer goes
            // through the public setter, so it is ignored while exclusiveSelect is set.
            if (_currentMainDiagnosis != null)
            {
                if (CollectedTestResults != null && CurrentMainDiagnosis != null)
                {
                    CurrentMainDiagnosis = _currentMainDiagnosis.ApplyTestResults(CollectedTestResults.CompiledResults,
                        CurrentMainDiagnosis, automatic);
                }
                else
                {
                    CurrentMainDiagnosis = null;
                }
            }
            else
            {
                if (PrimaryDiagnoses.Count > 0)
                {
                    if (CollectedTestResults != null)
                    {
                        CurrentMainDiagnosis = PrimaryDiagnoses[0].ApplyTestResults(CollectedTestResults.CompiledResults,
                            PrimaryDiagnoses[0], automatic);
                    }
                    else
                    {
                        CurrentMainDiagnosis = null;
                    }
                }
                else
                {
                    // With no main diagnosis and no primary diagnoses there is nothing to apply,
                    // and no TestResultsChanged event is raised.
                    return;
                }
            }
            // Also returns without the event if applying the results left no main diagnosis.
            if (_currentMainDiagnosis == null)
            {
                return;
            }
            // The order matters: the current step is taken first, then suspects are recomputed,
            // and statuses last, because CalculateStatus fills its lists from the suspects just
            // calculated.
            CurrentStep = _currentMainDiagnosis.CurrentStep;
            CalculateSuspectedFailures();
            CalculateStatus();
            // A called procedure that has run out of steps hands control back to the procedure
            // that called it. A caller that is not a DiagnosticProcedureDiagnosis makes the cast
            // null and clears the main diagnosis.
            if ((this._currentMainDiagnosis.CurrentStep == null) && (this._currentMainDiagnosis.CallingProcedureDiagnosis != null))
            {
                CurrentMainDiagnosis = this._currentMainDiagnosis.CallingProcedureDiagnosis as DiagnosticProcedureDiagnosis;
            }
            // DisableAutoSelect suppresses automatic choice for one application only and is reset
            // here.
            if (!DisableAutoSelect)
            {
                if (_currentMainDiagnosis != null)
                {
                    if (_currentMainDiagnosis.DiagnosticProcedure?.IsIndependentProcedures ?? false)
                    {
                        // In automatic mode the main diagnosis picks its independent group
                        // procedure from the compiled results.
                        if (collectedTestResults != null && ProcedureSelectionMethod == IndependentProcedureSelection.Automatic)
                        {
                            _currentMainDiagnosis.SelectIndendentModeGroupProcedure(collectedTestResults.CompiledResults);
                        }
                    }
                    else
                    {
                        // With several primaries, a primary main diagnosis or none, and automatic
                        // mode, SelectSeperateGroupProcedure may move the main diagnosis to
                        // another primary under the rules it applies.
                        if (IsMultipleDiagnosis && (CurrentMainDiagnosis == null || CurrentMainDiagnosis.Procedure.Level == ProcedureLevel.Primary) && ProcedureSelectionMethod == IndependentProcedureSelection.Automatic)
                        {
                            SelectSeperateGroupProcedure();
                        }
                    }
                }
                else
                {
                    if (IsMultipleDiagnosis && (CurrentMainDiagnosis == null || CurrentMainDiagnosis.Procedure.Level == ProcedureLevel.Primary) && ProcedureSelectionMethod == IndependentProcedureSelection.Automatic)
                    {
                        SelectSeperateGroupProcedure();
                    }
                }
            }
            else
            {
                DisableAutoSelect = false;
            }
            OnTestResultsChanged(System.EventArgs.Empty);
        }

        /// <summary>
        /// Gets whether the present step is isolated and ready to fix.
        /// </summary>
        public bool IsFullyIsolated
        {
            get
            {
                // Dynamic designs rely on IsFullyDiagnosed or on the reasoner's answer stored in
                // _isFullyIsolated.
                if (_design != null && _design.IsDynamicProcedure)
                {
                    if (IsFullyDiagnosed)
                    {
                        return true;
                    }
                    else
                    {
                        return _isFullyIsolated;
                    }
                }
                // In grouped status, isolation needs every diagnosis in the group that still has a
                // step to have reached a maintenance step. Diagnoses without a step are ignored,
                // so a group with no steps at all counts as isolated.
                if (this.IsGroupedStatus && CurrentMainDiagnosis is not null)
                {
                    if (CurrentMainDiagnosis.DiagnosticProcedure?.IsIndependentProcedures ?? false)
                    {
                        foreach (IndependentProcedureDiagnosis indDiag in CurrentMainDiagnosis.IndependentDiagnosis)
                        {
                            if (indDiag.CurrentStep is not null)
                            {
                                if (indDiag.CurrentStep.Execution.ExecutionType != ExecutionType.MaintenanceProcedure)
                                {
                                    return false;
                                }
                            }
                        }
                        return true;
                    }
                    else if (IsMultipleDiagnosis && CurrentMainDiagnosis.Procedure.Level == ProcedureLevel.Primary)
                    {
                        foreach (DiagnosticProcedureDiagnosis diag in PrimaryDiagnoses)
                        {
                            if (diag.CurrentStep is not null)
                            {
                                if (diag.CurrentStep.Execution.ExecutionType != ExecutionType.MaintenanceProcedure)
                                {
                                    return false;
                                }
                            }
                        }
                        return true;
                    }
                    else
                    {
                        if (CurrentStep != null && CurrentStep.Execution.ExecutionType == ExecutionType.MaintenanceProcedure)
                        {
                            return true;
                        }
                        return false;
                    }
                }
                else
                {
                    // Otherwise isolation simply means that the current step is a maintenance
                    // step.
                    if (CurrentStep != null && CurrentStep.Execution.ExecutionType == ExecutionType.MaintenanceProcedure)
                    {
                        return true;
                    }
                    return false;
                }
            }
        }

        /// <summary>
        /// Set from reasoner text and by the restart and model-loading paths; it is read only for
        /// dynamic designs.
        /// </summary>
        bool _isFullyIsolated = false;
        bool _isFullyDiagnosed = false;
        /// <summary>
        /// Gets or sets whether the present step has reached top reasoner state and faults are known.
        /// </summary>
        public bool IsFullyDiagnosed
        {
            get
            {
                return _isFullyDiagnosed;
            }
            set
            {
                // Every assignment runs the fully isolated update again, even when the value is
                // unchanged.
                _isFullyDiagnosed = value;
                UpdateDynamicDiagnosticsForFullyIsolated();
            }
        }

        bool _canUndoDynamic = false;
        /// <summary>
        /// Gets or sets whether the undo command can be applied to the dynamic troubleshooting procedure.
        /// </summary>
        public bool CanUndoDynamic
        {
            get
            {
                return _canUndoDynamic;
            }
            set
            {
                _canUndoDynamic = value;
                OnCanUndoChanged(EventArgs.Empty);
            }
        }

        /// <summary>
        /// Gets or sets whether the Reasoner View Model has suspected connections to view.
        /// </summary>
        public bool HasSuspectedConnections { get { return _hasSuspectedConnections; } set { _hasSuspectedConnections = value; } }
        /// <summary>
        /// The property and this public field share one value; UpdateHasConnectionData writes the
        /// field directly and raises no event.
        /// </summary>
        public bool _hasSuspectedConnections = false;

        /// <summary>
        /// Calculates all of the object statuses based on the results collected so far.
        /// </summary>
        public void CalculateStatus()
        {
            // Rebuilds the session's item statuses from the diagnoses' current steps and suspects,
            // using the same grouping choices as the suspects, and then repaints.
            if (_itemStatuses == null)
            {
                return;
            }
            // The lists are cleared before the design check, so without a design the statuses end
            // up empty.
            _itemStatuses.StatusCalculated = false;
            _itemStatuses.ClearLists();

            if (Design == null)
            {
                return;
            } // End of If Not Valid

            // Loop Through  Design Objects and update their status.

            if (CurrentMainDiagnosis is not null)
            {
                if (CurrentMainDiagnosis.DiagnosticProcedure?.IsIndependentProcedures ?? false)
                {
                    if (this.IsGroupedStatus == true)
                    {
                        // Grouped independent procedures fill a separate ItemStatuses for each
                        // independent diagnosis and merge them; a diagnosis lacking a step or
                        // suspects adds nothing.
                        List<ItemStatuses> statuses = new List<ItemStatuses>();
                        foreach (IndependentProcedureDiagnosis p in CurrentMainDiagnosis.IndependentDiagnosis)
                        {
                            AbstractStep? step = p.CurrentStep;
                            SuspectedFailures? susFail = p.SuspectedFailures;
                            if (step != null && susFail != null)
                            {
                                var stepStatus = new ItemStatuses();
                                stepStatus.FillLists(step, susFail, Design);
                                statuses.Add(stepStatus);
                            }
                        }
                        _itemStatuses.AddStatuses(statuses);
                    }
                    else
                    {
                        // When not grouped, only the selected independent diagnosis is shown; any
                        // other kind of selection leaves the lists empty.
                        if (SelectedDiagnosis is IndependentProcedureDiagnosis indDiag)
                        {
                            AbstractStep? step = indDiag.CurrentStep;
                            if (step != null)
                            {
                                SuspectedFailures? susFail = indDiag.SuspectedFailures;
                                _itemStatuses.FillLists(step, susFail, Design);
                            }
                        }
                    }
                }
                else
                {
                    // Several primary diagnoses in grouped mode are merged in the same way as
                    // independent ones; otherwise the main diagnosis alone fills the lists.
                    if (CurrentMainDiagnosis.DiagnosticProcedure?.Level == ProcedureLevel.Primary &&
                        IsMultipleDiagnosis && IsGroupedStatus)
                    {
                        List<ItemStatuses> statuses = new List<ItemStatuses>();
                        foreach (DiagnosticProcedureDiagnosis p in PrimaryDiagnoses)
                        {
                            AbstractStep? pStep = p.CurrentStep;
                            SuspectedFailures? susFail = p.SuspectedFailures;
                            if (pStep != null && susFail != null)
                            {
                                var pStat = new ItemStatuses();
                                pStat.FillLists(pStep, susFail, Design);
                                statuses.Add(pStat);
                            }
                        }
                        _itemStatuses.AddStatuses(statuses);
                    }
                    else
                    {
                        AbstractStep? step = CurrentMainDiagnosis.CurrentStep;
                        if (step != null)
                        {
                            SuspectedFailures? susFail = CurrentMainDiagnosis.SuspectedFailures;
                            _itemStatuses.FillLists(step, susFail, Design);
                        }
                    }
                }
            }
            else
            {
                // With no main diagnosis, only grouped status over several primaries is built;
                // every other case leaves the lists empty.
                if (IsMultipleDiagnosis && IsGroupedStatus)
                {
                    List<ItemStatuses> statuses = new List<ItemStatuses>();
                    foreach (DiagnosticProcedureDiagnosis p in PrimaryDiagnoses)
                    {
                        AbstractStep? pStep = p.CurrentStep;
                        SuspectedFailures? susFail = p.SuspectedFailures;
                        if (pStep != null && susFail != null)
                        {
                            var pStat = new ItemStatuses();
                            pStat.FillLists(pStep, susFail, Design);
                            statuses.Add(pStat);
                        }
                    }
                    _itemStatuses.AddStatuses(statuses);
                }
            }
            // Repaints for the current view mode.
            SetViewModeColors();
        }

        /// <summary>
        /// Finds the test result for a specified test.
        /// </summary>
        /// <param name="test">Test being located.</param>
        /// <returns>Test result if found; otherwise, an empty result.</returns>  
        public TestResult GetTestResult(Test test)
        {
            // Searches every result set for the test and keeps the result with the latest
            // EndDateTime; the strict < test keeps the first one found on a tie.
            TestResult? result = null;
            foreach (TestResults results in CollectedTestResults)
            {
                TestResult? checkResult = results.FindTestResultByTestID(test.ID);
                if (checkResult != null)
                {
                    if (result == null || result.EndDateTime < checkResult.EndDateTime)
                    {
                        result = checkResult;
                    }
                }
            }
            if (result == null)
            {
                // With no result anywhere, an Unknown result with empty dates is built and
                // returned, but it is not added to any set.
                result = new TestResult(test, ResultBy.Unknown,
                    Result.Unknown, DateTimeEx.Empty,
                    DateTimeEx.Empty, string.Empty, string.Empty, OutcomeType.Unknown);
            }
            return result;
        }

        /// <summary>
        /// Sets the test in sequence flags.
        /// </summary>
        public void SetTestInSequence()
        {
            // Recomputes the InSequence flag on every test of the design, marking the tests that
            // lie on the active diagnoses' paths.
            if (Design == null)
            {
                return;
            }
            TestCollection tests = Design.Tests;
            // In a dynamic design every test is in sequence.
            if (Design.IsDynamicProcedure)
            {
                tests.ForEach((test) => test.InSequence = true);
            }
            else
            {
                // All flags are cleared first, so only the tests reached below stay marked.
                tests.ForEach((test) => test.InSequence = false);
                if (CurrentMainDiagnosis != null)
                {
                    // When the design's first procedure is not an independent one, only the main
                    // diagnosis's path is marked.
                    if (Design.FirstProcedure != null && !Design.FirstProcedure.IsIndependentProcedures)
                    {
                        SetDiagnosisInSequence(CurrentMainDiagnosis);
                    }
                    else
                    {
                        // For independent procedures, each independent diagnosis marks its own
                        // path; when there are none, the tests of the procedure's detection steps
                        // are marked instead.
                        if (CurrentMainDiagnosis.IndependentDiagnosis.Count > 0)
                        {
                            foreach (IndependentProcedureDiagnosis indDiag in CurrentMainDiagnosis.IndependentDiagnosis)
                            {
                                SetDiagnosisInSequence(indDiag);
                            }
                        }
                        else if (CurrentMainDiagnosis.DiagnosticProcedure?.IndependentDiagnosis.Count == 0)
                        {
                            foreach (AbstractStep? step in CurrentMainDiagnosis.DiagnosticProcedure.DetectionSteps)
                            {
                                if (step.Execution is TestExecution te)
                                {
                                    Test? test = te.Test;
                                    if (test != null)
                                    {
                                        test.InSequence = true;
                                    }
                                }
                            }
                        }
                        else
                        {
                            foreach (IndependentProcedureDiagnosis indDiag in CurrentMainDiagnosis.IndependentDiagnosis)
                            {
                                SetDiagnosisInSequence(indDiag);
                            }
                        }
                    }
                }
                else if (SelectedDiagnosis != null)
                {
                    // With no main diagnosis, a primary selection marks every primary diagnosis's
                    // path when the design has multiple procedures, and otherwise only the
                    // selected diagnosis's path.
                    if (SelectedDiagnosis.Procedure.Level == ProcedureLevel.Primary)
                    {
                        if (CurrentMainDiagnosis != null)
                        {
                            if (CurrentMainDiagnosis.DiagnosticProcedure?.IsIndependentProcedures ?? false)
                            {
                                if (CurrentMainDiagnosis.IndependentDiagnosis.Count > 0)
                                {
                                    foreach (IndependentProcedureDiagnosis indDiag in CurrentMainDiagnosis.IndependentDiagnosis)
                                    {
                                        SetDiagnosisInSequence(indDiag);
                                    }
                                }
                                else if (CurrentMainDiagnosis.DiagnosticProcedure.IndependentDiagnosis.Count == 0)
                                {
                                    foreach (AbstractStep? step in CurrentMainDiagnosis.DiagnosticProcedure.DetectionSteps)
                                    {
                                        if (step.Execution is TestExecution te)
                                        {
                                            Test? test = te.Test;
                                            if (test != null)
                                            {
                                                test.InSequence = true;
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    foreach (IndependentProcedureDiagnosis indDiag in CurrentMainDiagnosis.IndependentDiagnosis)
                                    {
                                        SetDiagnosisInSequence(indDiag);
                                    }
                                }
                            }
                        }
                        else if (Design.IsMultipleProcedures)
                        {
                            foreach (DiagnosticProcedureDiagnosis pDiag in PrimaryDiagnoses)
                            {
                                SetDiagnosisInSequence(pDiag);
                            }
                        }
                        else
                        {
                            SetDiagnosisInSequence(SelectedDiagnosis);
                        }
                    }
                    else
                    {
                        if (CurrentMainDiagnosis != null)
                        {
                            if (CurrentMainDiagnosis.DiagnosticProcedure?.IndependentDiagnosis.Count == 0)
                            {
                                foreach (AbstractStep? step in CurrentMainDiagnosis.DiagnosticProcedure.DetectionSteps)
                                {
                                    if (step.Execution is TestExecution te)
                                    {
                                        Test? test = te.Test;
                                        if (test != null)
                                        {
                                            test.InSequence = true;
                                        }
                                    }
                                }
                            }
                            else
                            {
                                foreach (IndependentProcedureDiagnosis indDiag in CurrentMainDiagnosis.IndependentDiagnosis)
                                {
                                    SetDiagnosisInSequence(indDiag);
                                }
                            }
                        }
                        else
                        {
                            if (CurrentMainDiagnosis != null)
                            {
                                foreach (IndependentProcedureDiagnosis indDiag in CurrentMainDiagnosis.IndependentDiagnosis)
                                {
                                    SetDiagnosisInSequence(indDiag);
                                }
                            }
                        }
                    }
                }
                else if (Design.IsMultipleProcedures)
                {
                    // With nothing selected at all, a design with multiple procedures marks every
                    // primary diagnosis's path.
                    foreach (DiagnosticProcedureDiagnosis pDiag in PrimaryDiagnoses)
                    {
                        SetDiagnosisInSequence(pDiag);
                    }
                }
                else if (CurrentMainDiagnosis != null)
                {
                    if (CurrentMainDiagnosis.DiagnosticProcedure?.DetectionSteps.Count > 0)
                    {
                        foreach (AbstractStep? step in CurrentMainDiagnosis.DiagnosticProcedure.DetectionSteps)
                        {
                            if (step.Execution is TestExecution te)
                            {
                                Test? test = te.Test;
                                if (test != null)
                                {
                                    test.InSequence = true;
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Sets the test in sequence flag for a specific diagnosis.
        /// </summary>
        /// <param name="diagnosis">Diagnosis being checked.</param>
        private void SetDiagnosisInSequence(AbstractDiagnosis diagnosis)
        {
            // Marks the tests on a diagnosis's path: the detection test of a procedure not yet
            // detected whose detection approach is omitted, every test behind the current step
            // through PriorStep, and every test step reachable ahead of it.
            if (Design == null)
            {
                return;
            }
            if (diagnosis is DiagnosticProcedureDiagnosis pDiag)
            {
                if (pDiag.DiagnosticProcedure?.DetectionApproach == DetectionApproach.Omitted)
                {
                    if (!pDiag.IsDetected)
                    {
                        Test? detectionTest = Design.Tests.FindTestByID(pDiag.DiagnosticProcedure.DetectionTest_ID);
                        if (detectionTest != null)
                        {
                            detectionTest.InSequence = true;
                        }
                    }
                }
            }

            // Follows PriorStep back from the current step to the start, marking each step's test.
            for (AbstractStep? step = diagnosis.CurrentStep; step != null; step = step.PriorStep)
            {
                if (step.Execution is TestExecution te)
                {
                    Test? test = te.Test;
                    if (test != null)
                    {
                        test.InSequence = true;
                    }
                }
            }
            if (diagnosis.CurrentStep != null)
            {
                SetStepInSequence(diagnosis.CurrentStep);
            }
        }

        /// <summary>
        /// Marks the step's test and recurses into its pass and fail successors, but only through
        /// steps whose execution type is Test. A step that is not a TestExecution ends the walk at
        /// once.
        /// </summary>
        private static void SetStepInSequence(AbstractStep? step)
        {
            if (step == null)
            {
                return;
            }
            if (step.Execution is TestExecution te)
            {
                Test? test = te.Test;
                if (test != null)
                {
                    test.InSequence = true;
                }
                if (step.NextPassStep != null && step.NextPassStep.Execution.ExecutionType == ExecutionType.Test)
                {
                    SetStepInSequence(step.NextPassStep);
                }

                foreach (AbstractStep? failStep in step.NextFailSteps)
                {
                    if (failStep != null && failStep.Execution.ExecutionType == ExecutionType.Test)
                    {
                        SetStepInSequence(failStep);
                    }
                }
            }
        }

        /// <summary>
        /// Gets the EVRALIX.Project.Diagnostics.SuspectedFailures object for all procedures.
        /// </summary>
        public SuspectedFailures AllSuspectedFailures
        {
            get
            {
                return allSuspectedFailures;
            }
        }

        /// <summary>
        /// Gets the EVRALIX.Project.Diagnostics.SuspectedFailures object for the current procedure.
        /// </summary>
        public SuspectedFailures CurrentSuspectedFailures
        {
            get
            {
                // Picks the suspect set that matches what the views show. Grouped independent or
                // several-primary modes give the session's combined set, and ungrouped ones give
                // the selected diagnosis's set. Dynamic designs and single procedures give the
                // main diagnosis's set.
                if (CurrentMainDiagnosis != null)
                {
                    if (Design != null && !Design.IsDynamicProcedure)
                    {
                        if (CurrentMainDiagnosis.DiagnosticProcedure?.IsIndependentProcedures ?? false)
                        {
                            if (IsGroupedStatus == true)
                            {
                                return allSuspectedFailures;
                            }
                            else
                            {
                                if (SelectedDiagnosis != null)
                                {
                                    return SelectedDiagnosis.SuspectedFailures;
                                }
                                else
                                {
                                    // Where no set applies, a new empty object is returned on
                                    // every get, so changes made through the property in that case
                                    // are not kept. UpdateFromNoFaultsFound and the XML update
                                    // methods act on whatever this returns.
                                    return new SuspectedFailures();
                                }
                            }
                        }
                        else if (IsMultipleDiagnosis)
                        {
                            if (IsGroupedStatus == true)
                            {
                                return allSuspectedFailures;
                            }
                            else
                            {
                                if (SelectedDiagnosis != null)
                                {
                                    return SelectedDiagnosis.SuspectedFailures;
                                }
                                else
                                {
                                    return new SuspectedFailures();
                                }
                            }
                        }
                    }
                    return CurrentMainDiagnosis.SuspectedFailures;
                }
                else
                {
                    return new SuspectedFailures();
                }
            }
        }

        /// <summary>
        /// Grouped status merges the statuses and suspects of all independent or primary diagnoses,
        /// while ungrouped status shows only the selected diagnosis. Changing it repaints at once.
        /// </summary>
        private bool _isGroupedStatus = true; // Default to grouping intersections
        public bool IsGroupedStatus
        {
            get
            {
                return this._isGroupedStatus;
            }
            set
            {
                if (_isGroupedStatus == value)
                {
                    return;
                }
                _isGroupedStatus = value;
                SetViewModeColors();
            }
        }

        /// <summary>
        /// Gets a list of ItemStatuses from all procedures.
        /// </summary>
        public List<ItemStatuses> ItemStatusesList
        {
            get
            {
                // Collects the statuses of the diagnoses in Diagnoses, skipping any that have
                // none; a new list is built on each get.
                List<ItemStatuses> statusList = new List<ItemStatuses>();

                foreach (AbstractDiagnosis diagnosis in Diagnoses)
                {
                    if (diagnosis.ItemStatuses != null)
                    {
                        statusList.Add(diagnosis.ItemStatuses);
                    }
                }

                return statusList;
            }
        }

        /// <summary>
        /// Calculates the current suspected failures and stores them in the SuspectedFailures object.
        /// </summary>
        public void CalculateSuspectedFailures()
        {
            // The combined set is cleared, each diagnosis recalculates its own suspects from the
            // compiled results, and the combined set is then refilled using the same independent,
            // several-primary or single-procedure choice made elsewhere.
            allSuspectedFailures.Clear();
            TestResults compiledResults = CollectedTestResults.CompiledResults;
            foreach (DiagnosticProcedureDiagnosis diagnosis in Diagnoses)
            {
                diagnosis.CalculateSuspectedFailures(compiledResults);
            }
            if (CurrentMainDiagnosis is not null)
            {
                if (CurrentMainDiagnosis.DiagnosticProcedure?.IsIndependentProcedures ?? false)
                {
                    foreach (IndependentProcedureDiagnosis indDiag in CurrentMainDiagnosis.IndependentDiagnosis)
                    {
                        allSuspectedFailures.AddSuspectedFailures(indDiag.SuspectedFailures);
                    }
                }
                else if (IsMultipleDiagnosis)
                {
                    foreach (DiagnosticProcedureDiagnosis pDiag in PrimaryDiagnoses)
                    {
                        allSuspectedFailures.AddSuspectedFailures(pDiag.SuspectedFailures);
                    }
                }
                else
                {
                    allSuspectedFailures.AddSuspectedFailures(CurrentMainDiagnosis.SuspectedFailures);
                }
            }
            else
            {
                if (IsMultipleDiagnosis)
                {
                    foreach (DiagnosticProcedureDiagnosis pDiag in PrimaryDiagnoses)
                    {
                        allSuspectedFailures.AddSuspectedFailures(pDiag.SuspectedFailures);
                    }
                }
            }

            // Suspect views are rebuilt from the new combined set only when there is a diagnostic
            // to supply the views.
            if (Diagnostic is not null)
            {
                this.SuspectViews.BuildSuspectViewList(allSuspectedFailures, Diagnostic.AllViews);
            }

            // Raised after the combined set and the suspect views are complete.
            OnSuspectsCalculated(EventArgs.Empty);
        }

        /// <summary>
        /// Sets all of the colors for the design as a whole.
        /// </summary>
        public void SetViewModeColors()
        {
            if (Design == null)
            {
                return;
            }
            ProjectData design = Design;
            // DesignView restores the design's own colours. DiagnosticView greys the design and
            // lays status colours over it. TestView shows the selected test, or grey when there is
            // none.
            switch (viewMode)
            {
                case DesignViewMode.DesignView:
                    design.ResetDesignColors();
                    break;

                case DesignViewMode.DiagnosticView:
                    design.SetDesignColorsToGray();
                    SetStatusColors();
                    break;

                case DesignViewMode.TestView:
                    if (this.selectedTest != null)
                    {
                        design.SetTestColors(this.selectedTest);
                    }
                    else
                    {
                        design.SetDesignColorsToGray();
                    }
                    break;
            }

            // Raised after every repaint, whichever mode applied, and also for a mode with no case
            // here.
            OnDesignViewChanged(EventArgs.Empty);
        }

        /// <summary>
        /// Sets the color label data for the status of the design.
        /// </summary>
        private void SetStatusColors()
        {
            // Chooses which item statuses and suspects to paint from the kind of procedure and the
            // grouping, paints them, and finally passes the chosen statuses to ItemStatuses.
            if (_design == null)
            {
                return;
            }

            // Retrieve Item Statuses and Suspected Failures
            var current = CurrentMainDiagnosis;
            ItemStatuses? itemStatuses = null;
            SuspectedFailures? suspectedFailures = null;

            if (current is not null)
            {
                if (_design.IsDynamicProcedure)
                {
                    // Dynamic designs use the session's own statuses, filled by
                    // UpdateItemStatusDataFromXml, together with the main diagnosis's suspects.
                    itemStatuses = this.ItemStatuses;
                    suspectedFailures = current.SuspectedFailures;
                }
                else if (current.DiagnosticProcedure?.IsIndependentProcedures ?? false)
                {
                    // Grouped independent procedures merge the independent diagnoses' statuses
                    // into a new object and use the combined suspects.
                    if (IsGroupedStatus == true)
                    {
                        itemStatuses = new ItemStatuses();
                        List<ItemStatuses> statuses = new List<ItemStatuses>();
                        foreach (IndependentProcedureDiagnosis p in current.IndependentDiagnosis)
                        {
                            if (p.ItemStatuses != null)
                            {
                                statuses.Add(p.ItemStatuses);
                            }
                        }
                        itemStatuses.AddStatuses(statuses);
                        suspectedFailures = AllSuspectedFailures;
                    }
                    else
                    {
                        if (current.SelectedDiagnosis is IndependentProcedureDiagnosis indDiag)
                        {
                            itemStatuses = indDiag.ItemStatuses;
                            suspectedFailures = indDiag.SuspectedFailures;
                        }
                    }
                }
                else if (IsMultipleDiagnosis)
                {
                    // Grouped several-primary mode leaves itemStatuses null here, so painting
                    // falls to the branch below that uses the session's ItemStatuses built by
                    // CalculateStatus.
                    if (IsGroupedStatus == true)
                    {
                        suspectedFailures = AllSuspectedFailures;
                    }
                    else if (SelectedDiagnosis != null)
                    {
                        itemStatuses = SelectedDiagnosis.ItemStatuses;
                        suspectedFailures = SelectedDiagnosis.SuspectedFailures;
                    }
                }
                else
                {
                    itemStatuses = current.ItemStatuses;
                    suspectedFailures = current.SuspectedFailures;
                }
            }
            else if (IsMultipleDiagnosis && IsGroupedStatus == true)
            {
                suspectedFailures = AllSuspectedFailures;
            }

            // Set Design Colors
            if (itemStatuses is not null)
            {
                // A missing suspect set is replaced with an empty one, so painting always has a
                // set to read.
                if (suspectedFailures == null)
                {
                    suspectedFailures = new SuspectedFailures();
                }
                // Monitor mode paints suspects with its own colours; troubleshooting mode passes
                // the chosen sets to the design.
                if (DiagnosticMode == DiagnosticMode.Monitor)
                {
                    SetMonitorItemStatusColors(current, itemStatuses);
                }
                else
                {
                    // In grouped mode the session's statuses and combined suspects are painted,
                    // not the per-diagnosis sets chosen above.
                    if (!_design.IsDynamicProcedure &&
                        ((current?.DiagnosticProcedure?.IsIndependentProcedures ?? false) ||
                        IsMultipleDiagnosis))
                    {
                        if (IsGroupedStatus == true)
                        {
                            _design.SetStatusColors(ItemStatuses, AllSuspectedFailures, SelectedTest, IsFullyIsolated, false);
                        }
                        else
                        {
                            _design.SetStatusColors(itemStatuses, suspectedFailures, SelectedTest, IsFullyIsolated, false);
                        }
                    }
                    else
                    {
                        _design.SetStatusColors(itemStatuses, suspectedFailures, SelectedTest, IsFullyIsolated, false);
                    }
                }
            }
            else
            {
                // No statuses were chosen: grouped modes still paint from the session's statuses
                // and the combined set, and every other case clears the status colours.
                if (CurrentMainDiagnosis is not null)
                {
                    if ((CurrentMainDiagnosis.DiagnosticProcedure?.IsIndependentProcedures ?? false) && IsGroupedStatus == true)
                    {
                        if (ItemStatuses == null)
                        {
                            ItemStatuses = new ItemStatuses();
                        }
                        _design.SetStatusColors(ItemStatuses, AllSuspectedFailures, SelectedTest, IsFullyIsolated, false);
                    }
                    else if (IsMultipleDiagnosis && IsGroupedStatus)
                    {
                        _design.SetStatusColors(ItemStatuses, AllSuspectedFailures, SelectedTest, IsFullyIsolated, false);
                    }
                    else
                    {
                        _design.ClearStatus();
                    }
                }
                else
                {
                    if (IsMultipleDiagnosis && IsGroupedStatus)
                    {
                        _design.SetStatusColors(ItemStatuses, AllSuspectedFailures, SelectedTest, IsFullyIsolated, false);
                    }
                    else
                    {
                        _design.ClearStatus();
                    }
                }
            }
            if (itemStatuses is null)
            {
                itemStatuses = new ItemStatuses();
            }
            // The chosen statuses, or an empty set, go to the ItemStatuses setter. It passes them
            // to UpdateValues and raises ItemStatusesChanged unless they are the held object
            // itself, as in the dynamic case.
            ItemStatuses = itemStatuses;
        }

        /// <summary>
        /// Monitor-mode painting. The design is first coloured as in troubleshooting mode, then the
        /// diagnosis's own suspects are coloured as isolated when fully isolated, and as primary
        /// suspects otherwise.
        /// </summary>
        private void SetMonitorItemStatusColors(DiagnosticProcedureDiagnosis? diagnosis, ItemStatuses statuses)
        {
            if (Design == null)
            {
                return;
            }
            ProjectData design = Design;
            if (diagnosis == null || statuses == null)
            {
                return;
            }
            // One colour and one status apply to every suspect here, chosen by IsFullyIsolated.
            SKColor statusColor = IsFullyIsolated ? DefaultColors.Isolated : DefaultColors.PrimarySuspect;
            ObjectStatus objStatus = IsFullyIsolated ? ObjectStatus.Isolated : ObjectStatus.PrimarySuspect;
            // The last argument to SetStatusColors is true on the per-diagnosis paths here and
            // false on the dynamic path.
            if (design.IsDynamicProcedure)
            {
                design.SetStatusColors(statuses, diagnosis.SuspectedFailures, SelectedTest, IsFullyIsolated, false);
            }
            else if (diagnosis.DiagnosticProcedure?.IsIndependentProcedures ?? false)
            {
                if (IsGroupedStatus == true)
                {
                    SetMultiItemStatusColors(ItemStatusesList, AllSuspectedFailures);
                }
                else
                {
                    design.SetStatusColors(statuses, diagnosis.SuspectedFailures, SelectedTest, IsFullyIsolated, true);
                }
            }
            else if (IsMultipleDiagnosis)
            {
                if (IsGroupedStatus == true)
                {
                    SetMultiItemStatusColors(ItemStatusesList, AllSuspectedFailures);
                }
                else
                {
                    design.SetStatusColors(statuses, diagnosis.SuspectedFailures, SelectedTest, IsFullyIsolated, true);
                }
            }
            else
            {
                design.SetStatusColors(statuses, diagnosis.SuspectedFailures, SelectedTest, IsFullyIsolated, true);
            }
            // Errors while colouring suspects are reported through ErrorMessages instead of being
            // thrown; colouring already done stays.
            try
            {
                // The diagnosis's own suspects, not the session's aggregate.
                SuspectedFailures suspectedFailures = diagnosis.SuspectedFailures;
                _ = suspectedFailures.RepairItems;
                // Each suspected failure mode or function that has a parent item is turned into
                // its root chain and painted; those not found in the design are skipped.
                foreach (RootFailure rFail in suspectedFailures.SuspectedFailureModes)
                {
                    FailureMode? fMode = design.FailureModes.Find(rFail.SuspectID);
                    if (fMode?.ParentItemObject is null)
                    {
                        continue;
                    }
                    var list = EVRALIX.Project.Design.Suspects.SuspectItem.GetRootList(fMode, suspectedFailures.RepairItems, suspectedFailures);
                    if (list != null)
                    {
                        ProjectData.SetStatusColor(list, statusColor, objStatus);
                    }
                }
                foreach (RootFailure rFail in suspectedFailures.SuspectedFunctions)
                {
                    EVRALIX.Project.Design.Function? funct = design.Functions.Find(rFail.SuspectID);
                    if (funct?.ParentItemObject is null)
                    {
                        continue;
                    }
                    var list = EVRALIX.Project.Design.Suspects.SuspectItem.GetRootList(funct, suspectedFailures.RepairItems, suspectedFailures);
                    if (list != null)
                    {
                        ProjectData.SetStatusColor(list, statusColor, objStatus);
                    }
                }
            }
            catch (Exception ex)
            {
                ErrorMessages.ErrorMessage(ex, "Error setting status colors.");
            }
        }
        /// <summary>
        /// Sets the item status colors for multiple primary diagnoses.
        /// </summary>
        /// <param name="statusList">List of statuses being checked.</param>
        /// <param name="suspectedFailures">All suspected failures being checked.</param>
        public void SetMultiItemStatusColors(List<ItemStatuses> statusList, SuspectedFailures suspectedFailures)
        {
            // Clears the status colours, paints each status set in turn with the same combined
            // suspects, and then raises DesignViewChanged; with an empty list the design is only
            // cleared.
            if (Design == null)
            {
                return;
            }
            ProjectData design = Design;
            design.ClearStatus();
            foreach (ItemStatuses status in statusList)
            {
                design.SetStatusColors(status, suspectedFailures, SelectedTest, IsFullyIsolated, false);
            }
            OnDesignViewChanged(new EventArgs());
        }

        #region Multi-Primary

        /// <summary>
        /// Finds the secondary diagnosis for a specified diagnostic procedure ID.
        /// </summary>
        /// <param name="procedureID">Diagnostic procedure ID to find.</param>
        /// <returns>EVRALIX.Project.Diagnostics.DiagnosticProcedureDiagnosis if found; otherwise, <b>null</b>.</returns> 
        public DiagnosticProcedureDiagnosis? FindSecondaryDiagnosis(int procedureID)
        {
            // Returns the first secondary diagnosis whose procedure ID matches, or null.
            foreach (DiagnosticProcedureDiagnosis diagnosis in SecondaryDiagnoses)
            {
                if (diagnosis.Procedure.ID == procedureID)
                {
                    return diagnosis;
                }
            }
            return null;
        }

        #endregion

        #endregion

        #region Session Action Log

        /// <summary>
        /// Adds the specified step as a backup step from the last step that was executed.
        /// </summary>
        /// <param name="priorStep">Prior step brefore the backup.</param>
        public void AddBackupAction(AbstractStep? priorStep)
        {
            // A null step logs nothing; otherwise the action factory decides, and a null action is
            // not logged.
            if (priorStep == null)
            {
                return;
            }
            var SessionAction = EVRALIX.Workbench.ActionLog.SessionAction.GetBackupAction(priorStep, UserName);
            if (SessionAction is not null)
            {
                ActionLog.Add(SessionAction);
            }
        }

        /// <summary>
        /// Adds the test result for the selected test to the action log.
        /// </summary>
        /// <param name="result">Test result being added.</param>
        public void AddTestResultAction(TestResult? result)
        {
            if (result == null)
            {
                return;
            }
            var SessionAction = EVRALIX.Workbench.ActionLog.SessionAction.GetTestResultAction(result, UserName);
            if (SessionAction is not null)
            {
                ActionLog.Add(SessionAction);
            }
        }

        /// <summary>
        /// Sets an imported result for a dynamic troubleshooting procedure
        /// </summary>
        /// <param name="result">Result for the test to be set.</param>
        /// <param name="testID">Test id that is to be set.</param>
        /// <param name="failureOutcomeID">The failure outcome for a failed test.</param>
        /// <param name="firstResults">
        /// <b>True</b> if the test is the first result being imported; otherwise, <b>false</b>
        /// for additional results in the collection.</param>
        /// <seealso cref="SendManualDynamicResult(Result, int, string)" />
        /// <seealso cref="SendGuidedTroubleshootingDynamicResult(Result, int, string)" />"
        public void SendImportedDynamicResult(Result result, int testID, string failureOutcomeID, bool firstResults)
        {
            // Imported results go to the reasoner as status messages. The first results use the
            // _HM form and later ones the _ODF form; Skip and Unknown are sent as they are, and
            // other results send nothing.
            if (Design == null || !Design.IsDynamicProcedure)
            {
                return;
            }
            //Sending Process
            if (result == Result.Pass)
            {
                OnSetTestResult(new SetTestResultMessageEventArgs(firstResults ? "Pass_HM" : "Pass_ODF", testID, failureOutcomeID));
            }
            else if (result == Result.Fail)
            {
                OnSetTestResult(new SetTestResultMessageEventArgs(firstResults ? "Fail_HM" : "Fail_ODF", testID, failureOutcomeID));
            }
            else if (result == Result.Skip)
            {
                OnSetTestResult(new SetTestResultMessageEventArgs("Skip", testID, failureOutcomeID));
            }
            else if (result == Result.Unknown)
            {
                OnSetTestResult(new SetTestResultMessageEventArgs("Unknown", testID, failureOutcomeID));
            }
        }

        /// <summary>
        /// Sends a manually entered result for a dynamic troubleshooting procedure.
        /// </summary>
        /// <param name="result">The result.</param>
        /// <param name="testID">The test id.</param>
        /// <param name="failureOutcomeID">The failure outcome for a failed test.</param>
        public void SendManualDynamicResult(Result result, int testID, string failureOutcomeID)
        {
            // A manual pass is sent as Pass_HM and a manual fail as Fail_HM, whatever the compiled
            // result count.
            if (Design == null || !Design.IsDynamicProcedure)
            {
                return;
            }

            //Sending Process
            if (result == Result.Pass)
            {
                if (CollectedTestResults.CompiledResults.Count == 0)
                {
                    OnSetTestResult(new SetTestResultMessageEventArgs("Pass_HM", testID, failureOutcomeID));
                }
                else
                {
                    OnSetTestResult(new SetTestResultMessageEventArgs("Pass_HM", testID, failureOutcomeID));
                }
            }
            else if (result == Result.Fail)
            {
                if (CollectedTestResults.CompiledResults.Count == 0)
                {
                    OnSetTestResult(new SetTestResultMessageEventArgs("Fail_HM", testID, failureOutcomeID));
                }
                else
                {
                    OnSetTestResult(new SetTestResultMessageEventArgs("Fail_HM", testID, failureOutcomeID));
                }
            }
            else if (result == Result.Skip)
            {
                OnSetTestResult(new SetTestResultMessageEventArgs("Skip", testID, failureOutcomeID));
            }
            else if (result == Result.Unknown)
            {
                OnSetTestResult(new SetTestResultMessageEventArgs("Unknown", testID, failureOutcomeID));
            }
        }

        /// <summary>
        /// Sends the guided troubleshooting result for a dynamic troubleshooting procedure.
        /// </summary>
        /// <param name="result">The result.</param>
        /// <param name="testID">The test id.</param>
        /// <param name="failureOutcomeID">The failure outcome for a failed test.</param>
        /// <remarks>
        /// Processes the guided dynamic result by sending a <c>Diagnostics_CurrentTest_Pass</c> or
        /// <c>Diagnostics_CurrentTest_Fail</c> command.</remarks>
        /// <seealso cref="SendManualDynamicResult(Result, int, string)" />
        /// <seealso cref="SendImportedDynamicResult(Result, int, string, bool)" />"
        public void SendGuidedTroubleshootingDynamicResult(Result result, int testID, string failureOutcomeID)
        {
            // Records a guided pass or fail by appending the step for testID to the
            // troubleshooting sequence, then tells the reasoner to pass or fail its current test;
            // the reasoner command itself carries no test ID.
            if (Design == null || !Design.IsDynamicProcedure)
            {
                return;
            }

            //Sending Process
            if (result == Result.Pass)
            {
                // The step is found by test ID among the dynamic procedure's steps. An unknown ID
                // still sends the command but leaves the sequence as it was.
                AbstractStep? stepChosen = Design.DynamicProcedure?.DiagnosticSteps.FindByID(testID);
                if (stepChosen is not null)
                {
                    if (this.DynamicTroubleshootingSequence.Count > 0)
                    {
                        var lastStep = this.DynamicTroubleshootingSequence[this.DynamicTroubleshootingSequence.Count - 1];
                        // The same step twice in a row is not appended again. Example: with
                        // sequence T3, T7, a pass on T9 links T9 back to T7 and gives T3, T7, T9;
                        // a second pass on T9 changes nothing.
                        if (stepChosen != lastStep)
                        {
                            stepChosen.PriorStep = lastStep;
                            DynamicTroubleshootingSequence.Add(stepChosen);
                        }
                    }
                    else
                    {
                        DynamicTroubleshootingSequence.Add(stepChosen);
                    }
                }
                OnSendTroubleshootingCommand(new SendTroubleshootingCommandArgs(EVRALIX.Reasoner.MessageCommand.Diagnostics_CurrentTest_Pass));
            }
            else if (result == Result.Fail)
            {
                AbstractStep? stepChosen = Design.DynamicProcedure?.DiagnosticSteps.FindByID(testID);
                if (stepChosen is not null)
                {
                    if (this.DynamicTroubleshootingSequence.Count > 0)
                    {
                        var lastStep = this.DynamicTroubleshootingSequence[this.DynamicTroubleshootingSequence.Count - 1];
                        if (stepChosen != lastStep)
                        {
                            stepChosen.PriorStep = this.DynamicTroubleshootingSequence[this.DynamicTroubleshootingSequence.Count - 1];
                            DynamicTroubleshootingSequence.Add(stepChosen);
                        }
                    }
                    else
                    {
                        DynamicTroubleshootingSequence.Add(stepChosen);
                    }
                }

                OnSendTroubleshootingCommand(new SendTroubleshootingCommandArgs(EVRALIX.Reasoner.MessageCommand.Diagnostics_CurrentTest_Fail));
            }
            else if (result == Result.Skip)
            {
                // Skip goes to the reasoner as a current-test command and leaves the sequence
                // unchanged; Unknown goes as a result message for the given test.
                OnSendTroubleshootingCommand(new SendTroubleshootingCommandArgs(EVRALIX.Reasoner.MessageCommand.Diagnostics_CurrentTest_Skip));
            }
            else if (result == Result.Unknown)
            {
                OnSetTestResult(new SetTestResultMessageEventArgs("Unknown", testID, failureOutcomeID));
            }
        }

        /// <summary>
        /// Returns the main diagnosis's sequence. With no main diagnosis a fallback list owned by
        /// the session is returned, so steps added then stay there and not in any diagnosis.
        /// </summary>
        public List<AbstractStep> DynamicTroubleshootingSequence
        {
            get
            {
                if (CurrentMainDiagnosis is null)
                {
                    return _dynamicDummySequence;
                }
                return CurrentMainDiagnosis.DynamicTroubleshootingSequence;
            }
        }

        private readonly List<AbstractStep> _dynamicDummySequence = new List<AbstractStep>();

        /// <summary>
        /// Adds the fault group repair action.
        /// </summary>
        /// <param name="step">Step whose fault group is being repaired.</param>
        /// <param name="faultGroup"> Fault group being repaired.</param>
        /// <param name="resetString">User comment being entered about the crash reset code from red box.</param>
        /// <returns>SessionAction for the fault group repair,
        /// or <b>null</b> if the action cannot be performed.</returns>
        public SessionAction? AddFaultGroupRepair(AbstractStep? step, FaultGroup? faultGroup, string resetString)
        {
            // Returns the logged action, or null when the design, step or fault group is missing
            // or the factory built no action.
            if (Design == null || step == null || faultGroup == null)
            {
                return null;
            }
            var action = EVRALIX.Workbench.ActionLog.SessionAction.GetFaultGroupRepair(step.GetDiagnosticStep(), faultGroup, UserName, Design, resetString);
            if (action is not null)
            {
                ActionLog.Add(action);
            }
            return action;
        }

        /// <summary>
        /// Adds the import action to the action log.
        /// </summary>
        /// <param name="results">Results being added.</param>
        /// <param name="resultsType">Type of results being imported.</param>
        /// <param name="filename">Filename being imported.</param>
        /// <param name="importTime">Time when imported (may include imported timestamp).</param>
        public void AddImportAction(TestResults results, TestResultsType resultsType, string filename, DateTime importTime)
        {
            // For dynamic designs, every imported result is first sent to the reasoner; the import
            // is then logged with the given time.
            SendDynamicCommandsForResults(results);
            var action = EVRALIX.Workbench.ActionLog.SessionAction.GetImportAction(resultsType, filename, importTime, UserName);
            if (action is not null)
            {
                ActionLog.Add(action);
            }
        }
        /// <summary>
        /// Adds the import action now to the action log.
        /// </summary>
        /// <param name="results">Results being added.</param>
        /// <param name="resultsType">Type of results being imported.</param>
        /// <param name="filename">Filename being imported.</param>
        public void AddImportActionNow(TestResults results, TestResultsType resultsType, string filename)
        {
            SendDynamicCommandsForResults(results);
            var action = EVRALIX.Workbench.ActionLog.SessionAction.GetImportAction(resultsType, filename, DateTime.Now, UserName);
            if (action is not null)
            {
                ActionLog.Add(action);
            }
        }

        /// <summary>
        /// Maps each result to a reasoner status text by result and outcome type. Sequence and
        /// Unknown send plain Pass or Fail, ODR sends the _OD form, ODF the _ODF form and HM the
        /// _HM form. Unknown and Skip results are sent as they are, and results of any other kind
        /// send nothing.
        /// </summary>
        private void SendDynamicCommandsForResults(TestResults? results)
        {
            if (results is null || Design is null || !Design.IsDynamicProcedure)
            {
                return;
            }
            foreach (var result in results)
            {
                if (result.Result == Result.Pass)
                {
                    switch (result.OutcomeType)
                    {
                        case OutcomeType.Sequence:
                            OnSetTestResult(new SetTestResultMessageEventArgs("Pass", result.Test_Int_ID, result.FailOutcomeID));
                            break;

                        case OutcomeType.ODR:
                            OnSetTestResult(new SetTestResultMessageEventArgs("Pass_OD", result.Test_Int_ID, result.FailOutcomeID));
                            break;

                        case OutcomeType.ODF:
                            OnSetTestResult(new SetTestResultMessageEventArgs("Pass_ODF", result.Test_Int_ID, result.FailOutcomeID));
                            break;

                        case OutcomeType.HM:
                            OnSetTestResult(new SetTestResultMessageEventArgs("Pass_HM", result.Test_Int_ID, result.FailOutcomeID));
                            break;

                        case OutcomeType.Unknown:
                        default:
                            OnSetTestResult(new SetTestResultMessageEventArgs("Pass", result.Test_Int_ID, result.FailOutcomeID));
                            break;
                    }
                }
                else if (result.Result == Result.Fail)
                {
                    switch (result.OutcomeType)
                    {
                        case OutcomeType.Sequence:
                            OnSetTestResult(new SetTestResultMessageEventArgs("Fail", result.Test_Int_ID, result.FailOutcomeID));
                            break;

                        case OutcomeType.ODR:
                            OnSetTestResult(new SetTestResultMessageEventArgs("Fail_OD", result.Test_Int_ID, result.FailOutcomeID));
                            break;

                        case OutcomeType.ODF:
                            OnSetTestResult(new SetTestResultMessageEventArgs("Fail_ODF", result.Test_Int_ID, result.FailOutcomeID));
                            break;

                        case OutcomeType.HM:
                            OnSetTestResult(new SetTestResultMessageEventArgs("Fail_HM", result.Test_Int_ID, result.FailOutcomeID));
                            break;

                        case OutcomeType.Unknown:
                        default:
                            OnSetTestResult(new SetTestResultMessageEventArgs("Fail", result.Test_Int_ID, result.FailOutcomeID));
                            break;
                    }
                }
                else if (result.Result == Result.Unknown)
                {
                    OnSetTestResult(new SetTestResultMessageEventArgs("Unknown", result.Test_Int_ID, result.FailOutcomeID));
                }
                else if (result.Result == Result.Skip)
                {
                    OnSetTestResult(new SetTestResultMessageEventArgs("Skip", result.Test_Int_ID, result.FailOutcomeID));
                }
            }
        }

        /// <summary>
        /// Adds the repair action to the collected results.
        /// </summary>
        /// <param name="repairTest">Repair test being added.</param>
        /// <param name="repairItems">Repair items for the repair.</param>
        public void AddRepairAction(Test? repairTest, RootFailureCollection? repairItems)
        {
            if (repairTest == null || Design == null || repairItems == null)
            {
                return;
            }
            var SessionAction = EVRALIX.Workbench.ActionLog.SessionAction.GetRepairAction(repairTest, UserName, Design, repairItems);
            if (SessionAction is not null)
            {
                ActionLog.Add(SessionAction);
            }
        }

        /// <summary>
        /// Adds a session action for setting the model.
        /// </summary>
        /// <param name="model">Model being set.</param>
        public void AddSessionActionForSetModel(string model)
        {
            var SessionAction = EVRALIX.Workbench.ActionLog.SessionAction.GetSessionActionForSetModel(model, UserName);
            if (SessionAction is not null)
            {
                ActionLog.Add(SessionAction);
            }
        }

        /// <summary>
        /// Adds a session action for setting the unit ID.
        /// </summary>
        /// <param name="unitID">UUT id being set.</param>
        public void AddSessionActionForSetUnitID(string unitID)
        {
            var SessionAction = EVRALIX.Workbench.ActionLog.SessionAction.GetSessionActionForSetUnitID(unitID, UserName);
            if (SessionAction is not null)
            {
                ActionLog.Add(SessionAction);
            }
        }

        /// <summary>
        /// Adds the session action for begin troubleshooting now.
        /// </summary>
        internal void AddSessionActionForBeginTroubleshootingNow()
        {
            var SessionAction = EVRALIX.Workbench.ActionLog.SessionAction.GetSessionActionForBeginTroubleshooting(DateTime.Now, UserName);
            if (SessionAction is not null)
            {
                ActionLog.Add(SessionAction);
            }
        }

        /// <summary>
        /// Adds the session action for restarting troubleshooting now.
        /// </summary>
        internal void AddSessionActionForRestartTroubleshootingNow()
        {
            var SessionAction = EVRALIX.Workbench.ActionLog.SessionAction.GetSessionActionForRestartTroubleshooting(DateTime.Now, UserName);
            if (SessionAction is not null)
            {
                ActionLog.Add(SessionAction);
            }
        }

        /// <summary>
        /// Lets code that changes several things at once mark the display as stale;
        /// UpdateDisplayAsRequired then raises a single CurrentStepChanged.
        /// </summary>
        public bool DisplayNeedsUpdate { get; set; }

        public void UpdateDisplayAsRequired()
        {
            if (DisplayNeedsUpdate)
            {
                // The flag is cleared before the event is raised, so a handler that sets it again
                // is honoured on the next call.
                DisplayNeedsUpdate = false;
                OnCurrentStepChanged(EventArgs.Empty);
            }
        }

        /// <summary>
        /// Takes the reasoner's current test ID as text and makes the matching dynamic step
        /// current, naming it by its position. Blank or non-numeric text is ignored, and a number
        /// that matches no test goes to SetDynamicNoFaultFoundFaultGroup.
        /// </summary>
        public void UpdateCurrentTestFromStringID(string value)
        {
            if (_design is null || !_design.IsDynamicProcedure || _design.DynamicProcedure is null)
            {
                return;
            }

            if (!string.IsNullOrWhiteSpace(value) && int.TryParse(value, out int id))
            {
                Test? current = _design.Tests.FindTestByID(id);
                if (current is not null)
                {
                    AbstractStep? currentStep = _design.DynamicProcedure.DiagnosticSteps.FindByID(current.ID);
                    if (currentStep is not null)
                    {
                        // The step already current returns before renaming, so its name and links
                        // stay as they were.
                        if (currentStep == CurrentStep) // Do not change the current test being set if already the same
                        {
                            return;
                        }

                        // Set the usable name based on the number of steps taken.
                        int count = this.DynamicTroubleshootingSequence.Count + 1;
                        // Named one past the sequence length: with two steps taken, the new one
                        // becomes Test 3.
                        string name = string.Format("Test {0}", count);
                        currentStep.Name = name;

                        // Linked after the last step taken, or unlinked when no step has been
                        // taken yet.
                        if (this.DynamicTroubleshootingSequence.Count > 0)
                        {
                            currentStep.PriorStep = this.DynamicTroubleshootingSequence[this.DynamicTroubleshootingSequence.Count - 1];
                        }
                        else
                        {
                            currentStep.PriorStep = null; // Fix to prevent crash when getting repair list
                        }
                    }
                    // A test with no dynamic step sets CurrentStep to null, which greys the
                    // design.
                    CurrentStep = currentStep;
                }
                else
                {
                    SetDynamicNoFaultFoundFaultGroup();
                }
            }
        }

        public void SetDynamicNoFaultFoundFaultGroup()
        {
            // Builds a No Fault Found fault-group step over the current suspects and links it
            // after the last step taken; it is not made the current step here.
            DiagnosticStep noFaultGroup = DiagnosticStep.CreateFaultGroupStep(0, "No Fault Found", "No Fault Found", this.CurrentSuspectedFailures);
            if (this.DynamicTroubleshootingSequence.Count > 0)
            {
                noFaultGroup.PriorStep = this.DynamicTroubleshootingSequence[this.DynamicTroubleshootingSequence.Count - 1];
            }
        }

        public void UpdateFromNoFaultsFound()
        {
            // Each use of CurrentSuspectedFailures evaluates the property again; in the cases
            // where it builds a new empty object, these clears act on separate throwaway objects.
            CurrentSuspectedFailures.SuspectedFunctions.Clear();
            CurrentSuspectedFailures.SuspectedFailureModes.Clear();
            CurrentSuspectedFailures.RepairItems.Clear();
            CurrentSuspectedFailures.MaintenanceCount = 0;
            OnSuspectsCalculated(EventArgs.Empty);
        }

        /// <summary>
        /// Clears the downstream connections and raises SuspectedConnectionsUpdated; the upstream
        /// method below does the same for upstream connections.
        /// </summary>
        public void UpdateFromNoFaultsDownstreamConnections()
        {
            CurrentSuspectedFailures.DownstreamConnections.Clear();
            OnSuspectedConnectionsUpdated(EventArgs.Empty);
        }

        public void UpdateFromNoFaultsUpstreamConnections()
        {
            CurrentSuspectedFailures.UpstreamConnections.Clear();
            OnSuspectedConnectionsUpdated(EventArgs.Empty);
        }

        /// <summary>
        /// Replaces the current suspects with those in the reasoner's Suspects XML. Repair items
        /// are rebuilt: taken from the XML when it has any, and otherwise derived from the
        /// suspects' parent items, keeping earlier isolated probabilities for items that were
        /// already repair items.
        /// </summary>
        public void UpdateSuspectsFromXmlString(string xmlSuspects)
        {
            if (_design == null)
            {
                return;
            }

            CurrentSuspectedFailures.SuspectedFailureModes.Clear();
            CurrentSuspectedFailures.SuspectedFunctions.Clear();
            // Earlier repair items are kept by SuspectID so their probabilities can be reused;
            // SortedList.Add throws on a duplicate ID.
            SortedList<int, RepairItem> oldRepairItems = new();
            foreach (RootFailure rFail in CurrentSuspectedFailures.RepairItems)
            {
                if (rFail is RepairItem rItem)
                {
                    oldRepairItems.Add(rItem.SuspectID, rItem);
                }
            }
            CurrentSuspectedFailures.RepairItems.Clear();
            // With no compiled results the suspects stay empty and SuspectsCalculated is raised.
            // XML that fails to parse returns with the suspects cleared and no event.
            CollectedTestResults.CompileCurrentResults();
            if (CollectedTestResults.CompiledResults.Count == 0)
            {
                OnSuspectsCalculated(EventArgs.Empty);
                return;
            }
            SuspectedFailures? suspects = MlReader.LoadDetailType<SuspectedFailures>("Suspects", xmlSuspects, null);
            if (suspects is null)
            {
                return;
            }
            if (suspects.RepairItems.Count == 0)
            {
                if (suspects.SuspectedFailureModes.Count > 0 || suspects.SuspectedFunctions.Count > 0)
                {
                    // Keyed by item ID, so each repair item appears once and they are added in
                    // ascending ID order.
                    SortedList<int, RepairItemProb> newRepairItems = new();
                    foreach(RootFailure rFail in suspects.SuspectedFailureModes)
                    {
                        FailureMode? failure = _design.FailureModes.Find(rFail.SuspectID);
                        if (failure is not null)
                        {
                            IItemObject? item = failure.ParentItemObject;
                            if (item != null)
                            {
                                // The design's repair item for the suspect's parent comes first.
                                // Failing that, the parent and its ancestors are searched for an
                                // item already chosen for an earlier suspect, and failing that the
                                // parent itself is used. Example: a failure under board B inside
                                // unit U, where U was already chosen, goes to U; with no such
                                // ancestor it goes to B.
                                IItemObject? repItem = _design.GetRepairItem(item);
                                if (repItem is null)
                                {
                                    while(repItem == null && item != null)
                                    {
                                        if (newRepairItems.ContainsKey(item.ID))
                                        {
                                            repItem = item;
                                            break;
                                        }
                                        item = item.ParentItemObject;
                                    }
                                }
                                if (repItem is null)
                                {
                                    repItem = failure.ParentItemObject;
                                }

                                if (repItem is not null && !newRepairItems.ContainsKey(repItem.ID))
                                {
                                    newRepairItems.Add(repItem.ID, new RepairItemProb(repItem, 0));
                                }
                            }
                        }
                    }
                    // Functions follow the same rules as failure modes, so the order of the
                    // suspects decides which ancestor items are available to later ones.
                    foreach (RootFailure rFail in suspects.SuspectedFunctions)
                    {
                        EVRALIX.Project.Design.Function? func = _design.Functions.Find(rFail.SuspectID);
                        if (func is not null)
                        {
                            IItemObject? item = func.ParentItemObject;

                            if (item != null)
                            {
                                IItemObject? repItem = _design.GetRepairItem(item);
                                if (item != null && repItem is null)
                                {
                                    while(repItem == null && item != null)
                                    {
                                        if (newRepairItems.ContainsKey(item.ID))
                                        {
                                            repItem = item;
                                            break;
                                        }
                                        item = item.ParentItemObject;
                                    }
                                }
                                if (repItem is null)
                                {
                                    repItem = func.ParentItemObject;
                                }

                                if (repItem is not null && !newRepairItems.ContainsKey(repItem.ID))
                                {
                                    newRepairItems.Add(repItem.ID, new RepairItemProb(repItem, 0));
                                }
                            }
                        }
                    }
                    foreach (var item in newRepairItems)
                    {
                        double prob;
                        // An item that was already a repair item keeps its IsolatedFailProb; a new
                        // one starts at zero.
                        if (oldRepairItems.TryGetValue(item.Value.RepairItem.ID, out RepairItem? oldItem))
                        {
                            prob = oldItem.IsolatedFailProb;
                        }
                        else
                        {
                            prob = item.Value.Prob;
                        }
                        // The current IsFullyIsolated value is stored with every derived repair
                        // item.
                        suspects.RepairItems.Add(item.Value.RepairItem.ID, IsFullyIsolated, prob);
                    }
                }
            }
            // Merged into the current set that was cleared at the start.
            CurrentSuspectedFailures.AddSuspectedFailures(suspects);
        }

        /// <summary>
        /// Helper class for sorting repair item priority for XML repair items import;
        /// </summary>
        private class RepairItemProb
        {
            /// <summary>
            /// Pairs a repair item with its starting probability while the derived list is built.
            /// </summary>
            public RepairItemProb(IItemObject item, double prob)
            {
                Prob = prob;
                RepairItem = item;
            }
            public double Prob { get; set; }
            public IItemObject RepairItem { get; set; }
        }

        /// <summary>
        /// Replaces only the repair items, using the RepairItems XML; if the XML does not parse,
        /// the repair items stay empty.
        /// </summary>
        public void UpdateRepairItems(string xmlSuspects)
        {
            CurrentSuspectedFailures.RepairItems.Clear();
            SuspectedFailures? suspects = MlReader.LoadDetailType<SuspectedFailures>("RepairItems", xmlSuspects, null);
            if (suspects != null)
            {
                CurrentSuspectedFailures.AddSuspectedFailures(suspects);
            }
        }

        /// <summary>
        /// Replaces failure modes and functions with the reasoner's probabilities, and the parser
        /// receives the design and the current repair items. Without compiled results the lists
        /// stay empty and SuspectsCalculated is raised; without a design they stay empty and no
        /// event is raised.
        /// </summary>
        public void UpdateCurrentFailureProbability(string xmlSuspects)
        {
            CurrentSuspectedFailures.SuspectedFailureModes.Clear();
            CurrentSuspectedFailures.SuspectedFunctions.Clear();
            CollectedTestResults.CompileCurrentResults();
            if (CollectedTestResults.CompiledResults.Count == 0)
            {
                OnSuspectsCalculated(EventArgs.Empty);
                return;
            }
            if (_design == null)
            {
                return;
            }
            SuspectedFailures? suspects = MlReader.LoadDetailType<SuspectedFailures>("SuspectFailureProbs", xmlSuspects, [_design, CurrentSuspectedFailures.RepairItems]);
            if (suspects != null)
            {
                CurrentSuspectedFailures.AddSuspectedFailures(suspects);
            }
        }

        /// <summary>
        /// Parses the XML before compiling, then adds the connections only when compiled results
        /// exist; SuspectedConnectionsUpdated is raised in both cases.
        /// </summary>
        public void UpdateSuspectedConnectionsFromXmlString(string xmlSuspects)
        {
            SuspectedConnections? suspects = MlReader.LoadDetailType<SuspectedConnections>("SuspectedConnections", xmlSuspects, null);
            CollectedTestResults.CompileCurrentResults();
            if (CollectedTestResults.CompiledResults.Count == 0)
            {
                OnSuspectedConnectionsUpdated(EventArgs.Empty);
                return;
            }
            if (suspects != null)
            {
                CurrentSuspectedFailures.AddSuspectedConnections(suspects);
            }
            OnSuspectedConnectionsUpdated(EventArgs.Empty);
        }

        /// <summary>
        /// Rebuilds the dynamic troubleshooting sequence from the reasoner's Tests XML, then sets
        /// the pass and fail links between consecutive steps from the compiled results.
        /// </summary>
        public void UpdateTestSequence(string XmlTestResults)
        {
            if (_design is null || !_design.IsDynamicProcedure || _design.DynamicProcedure is null)
            {
                return;
            }

            // Before the XML is applied, every dynamic step is reset to the plain name Test, with
            // no predecessor and no detection flag.
            DynamicTroubleshootingSequence.Clear();
            foreach (var step in _design.DynamicProcedure.DiagnosticSteps)
            {
                step.Name = "Test";
                step.PriorStep = null;
                step.IsDetectionTest = false;
            }

            TestSequence? steps = MlReader.LoadDetailType<TestSequence>("Tests", XmlTestResults, null);
            if (steps is not null)
            {
                // The numbering counts only steps found in the design, so unknown test IDs leave
                // no gap. A step repeated back to back takes a new number but is not appended a
                // second time.
                int count = 1; // Count actual tests
                for (int i = 0; i < steps.Count; i++)
                {
                    TestSeqResult? res = steps[i];
                    if (res != null)


                    {
                        AbstractStep? tested = _design.DynamicProcedure.DiagnosticSteps.FindByID(res.TestID);
                        if (tested is not null)
                        {
                            tested.Name = string.Format("Test {0}", count);
                            count++;
                            if (tested is not null)
                            {
                                if (this.DynamicTroubleshootingSequence.Count > 0)
                                {
                                    var lastStep = DynamicTroubleshootingSequence[DynamicTroubleshootingSequence.Count - 1];
                                    if (tested != lastStep)
                                    {
                                        tested.PriorStep = lastStep;
                                        DynamicTroubleshootingSequence.Add(tested);
                                    }
                                }
                                else
                                {
                                    DynamicTroubleshootingSequence.Add(tested);
                                }
                            }
                        }
                    }
                }
            }
            // Links each step to the next one by its compiled result, looked up by the step's
            // Execution.ID. A pass makes the next step its pass successor; a fail adds the next
            // step as a fail successor when there is one. Steps up to and including the first fail
            // with a successor are marked as detection tests, and steps with no result, or an
            // aborted, unknown or skipped one, get no link. Example: T1 pass, T2 fail, T3 pass
            // makes T1 and T2 detection tests, T1 passes to T2, T2 fails to T3, and T3 gets no
            // pass successor.
            bool hasDetect = false;
            TestResults results = CollectedTestResults.CompiledResults;
            int dtCount = DynamicTroubleshootingSequence.Count;
            for (int i = 0; i < dtCount; i++)
            {
                AbstractStep step = DynamicTroubleshootingSequence[i];
                TestResult? res = results.FindTestResultByTestID(step.Execution.ID);
                AbstractStep? next = i < dtCount - 1 ? DynamicTroubleshootingSequence[i + 1] : null;
                switch (res?.Result)
                {
                    case Result.Aborted:
                    case Result.Unknown:
                    case Result.Skip:
                        break;

                    case Result.Pass:
                        step.NextPassStep = next;
                        if (!hasDetect)
                        {
                            step.IsDetectionTest = true;
                        }
                        break;

                    case Result.Fail:
                        if (next is not null)
                        {
                            step.NextFailSteps.Add(next);
                            if (!hasDetect)
                            {
                                hasDetect = true;
                                step.IsDetectionTest = true;
                            }

                        }
                        break;

                    default:
                        break;
                }
            }
            // A current step outside the sequence is linked after the sequence's last step, so its
            // history runs through the whole sequence.
            if (CurrentStep is not null && DynamicTroubleshootingSequence.Count > 0 && !DynamicTroubleshootingSequence.Contains(CurrentStep))
            {
                CurrentStep.PriorStep = DynamicTroubleshootingSequence[DynamicTroubleshootingSequence.Count - 1];
            }
        }

        /// <summary>
        /// One Test entry of the reasoner's sequence XML, holding its test ID and status.
        /// </summary>
        private class TestSeqResult : IXmlReader, IXmlReaderPreProcess
        {
            /// <summary>
            /// Starts as test -1, not performed, until the element supplies values.
            /// </summary>
            public TestSeqResult()
            {
                TestID = -1;
                Status = TestStatus.NotPerformed;
            }
            /// <summary>
            /// Gets or sets the test identifier.
            /// </summary>
            public int TestID { get; set; }

            /// <summary>
            /// Gets or sets the test status.
            /// </summary>
            public TestStatus Status { get; set; }

            /// <summary>
            /// Gets or sets the outcome type.
            /// </summary>
            public OutcomeType OutcomeType { get; set; }
            /// <summary>
            /// Status text maps to a status and an outcome type. Pass or Passed and Fail or Failed
            /// give the Sequence outcome, Skip or Skipped gives Unknown, and the _HM, _OD and _ODF
            /// forms give HM, ODR and ODF. Unrecognised text leaves both unchanged.
            /// </summary>
            public bool Import(MlReader reader, string NodeName)
            {
                if (NodeName == "ID")
                {
                    TestID = reader.ReadIntNodeValue(NodeName);
                    return true;
                }
                else if (NodeName == "Status")
                {
                    string? val = reader.ReadTextNodeValue(NodeName);
                    if (val == "Pass" || val == "Passed")
                    {
                        Status = TestStatus.Passed;
                        OutcomeType = OutcomeType.Sequence;
                    }
                    else if (val == "Fail" || val == "Failed")
                    {
                        Status = TestStatus.Failed;
                        OutcomeType = OutcomeType.Sequence;
                    }
                    else if (val == "Skip" || val == "Skipped")
                    {
                        Status = TestStatus.Skipped;
                        OutcomeType = OutcomeType.Unknown;
                    }

                    else if (val == "Pass_HM")
                    {
                        Status = TestStatus.Passed;
                        OutcomeType = OutcomeType.HM;
                    }
                    else if (val == "Pass_OD")
                    {
                        Status = TestStatus.Passed;
                        OutcomeType = OutcomeType.ODR;
                    }
                    else if (val == "Pass_ODF")
                    {
                        Status = TestStatus.Passed;
                        OutcomeType = OutcomeType.ODF;
                    }
                    else if (val == "Fail_HM")
                    {
                        Status = TestStatus.Failed;
                        OutcomeType = OutcomeType.HM;
                    }
                    else if (val == "Fail_OD")
                    {
                        Status = TestStatus.Failed;
                        OutcomeType = OutcomeType.ODR;
                    }
                    else if (val == "Fail_ODF")
                    {
                        Status = TestStatus.Failed;
                        OutcomeType = OutcomeType.ODF;
                    }
                }
                else
                {
                    return false;
                }
                return true;
            }

            /// <summary>
            /// Reads ID and Status from attributes; OutcomeType is not set from them.
            /// </summary>
            public void InitializeReader(MlReader reader)
            {
                TestID = reader.ReadAttributeIntValue("ID");
                Status = TestStatusClass.ParseString(reader.ReadAttributeTextValue("Status"));
            }
        }
        private class TestSequence : IXmlReader, IEnumerable<TestSeqResult>
        {
            public int Count
            {
                get
                {
                    return Sequence.Count;
                }
            }
            /// <summary>
            /// Indexes out of range give null instead of throwing, and UpdateTestSequence checks
            /// for it.
            /// </summary>
            public TestSeqResult? this[int index]
            {
                get
                {
                    if (index < 0)
                    {
                        return null;
                    }
                    if (index >= Sequence.Count)
                    {
                        return null;
                    }
                    return Sequence[index];
                }
            }
            readonly List<TestSeqResult> Sequence = new List<TestSeqResult>();
            public TestSequence() { }
            public IEnumerator<TestSeqResult> GetEnumerator()
            {
                return Sequence.GetEnumerator();
            }
            /// <summary>
            /// Each Test child becomes one entry, in document order.
            /// </summary>
            public bool Import(MlReader reader, string NodeName)
            {
                if (NodeName == "Test")
                {
                    Sequence.Add(reader.ReadClassData<TestSeqResult>(NodeName));
                }
                else
                {
                    return false;
                }
                return true;
            }
            System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
            {
                return Sequence.GetEnumerator();
            }
        }
        /// <summary>
        /// Same shape as TestSeqResult but holding a Result; it starts as Unknown with the Sequence
        /// outcome.
        /// </summary>
        private class ReasonerResult : IXmlReader, IXmlReaderPreProcess
        {
            public ReasonerResult()
            {
                TestID = -1;
                Status = Result.Unknown;
                OutcomeType = OutcomeType.Sequence;
            }
            public int TestID { get; set; }

            public Result Status { get; set; }

            public OutcomeType OutcomeType { get; set; }

            public bool Import(MlReader reader, string NodeName)
            {
                if (NodeName == "ID")
                {
                    TestID = reader.ReadIntNodeValue(NodeName);
                    return true;
                }
                else if (NodeName == "Status")
                {
                    // Accepts only the short forms Pass, Fail and Skip plus the suffixed forms;
                    // Passed, Failed and Skipped are not recognised here.
                    string? val = reader.ReadTextNodeValue(NodeName);
                    if (val == "Pass")
                    {
                        Status = Result.Pass;
                        OutcomeType = OutcomeType.Sequence;
                    }
                    else if (val == "Fail")
                    {
                        Status = Result.Fail;
                        OutcomeType = OutcomeType.Sequence;
                    }
                    else if (val == "Skip")
                    {
                        Status = Result.Skip;
                        OutcomeType = OutcomeType.Unknown;
                    }

                    else if (val == "Pass_HM")
                    {
                        Status = Result.Pass;
                        OutcomeType = OutcomeType.HM;
                    }
                    else if (val == "Pass_OD")
                    {
                        Status = Result.Pass;
                        OutcomeType = OutcomeType.ODR;
                    }
                    else if (val == "Pass_ODF")
                    {
                        Status = Result.Pass;
                        OutcomeType = OutcomeType.ODF;
                    }
                    else if (val == "Fail_HM")
                    {
                        Status = Result.Fail;
                        OutcomeType = OutcomeType.HM;
                    }
                    else if (val == "Fail_OD")
                    {
                        Status = Result.Fail;
                        OutcomeType = OutcomeType.ODR;
                    }
                    else if (val == "Fail_ODF")
                    {
                        Status = Result.Fail;
                        OutcomeType = OutcomeType.ODF;
                    }
                }
                else
                {
                    return false;
                }
                return true;
            }
            /// <summary>
            /// The attribute form uses the same mapping as Import.
            /// </summary>
            public void InitializeReader(MlReader reader)
            {
                TestID = reader.ReadAttributeIntValue("ID");
                string? stat = reader.ReadAttributeTextValue("Status");
                if (stat == "Pass")
                {
                    Status = Result.Pass;
                    OutcomeType = OutcomeType.Sequence;
                }
                else if (stat == "Fail")
                {
                    Status = Result.Fail;
                    OutcomeType = OutcomeType.Sequence;
                }
                else if (stat == "Skip")
                {
                    Status = Result.Skip;
                    OutcomeType = OutcomeType.Unknown;
                }

                else if (stat == "Pass_HM")
                {
                    Status = Result.Pass;
                    OutcomeType = OutcomeType.HM;
                }
                else if (stat == "Pass_OD")
                {
                    Status = Result.Pass;
                    OutcomeType = OutcomeType.ODR;
                }
                else if (stat == "Pass_ODF")
                {
                    Status = Result.Pass;
                    OutcomeType = OutcomeType.ODF;
                }
                else if (stat == "Fail_HM")
                {
                    Status = Result.Fail;
                    OutcomeType = OutcomeType.HM;
                }
                else if (stat == "Fail_OD")
                {
                    Status = Result.Fail;
                    OutcomeType = OutcomeType.ODR;
                }
                else if (stat == "Fail_ODF")
                {
                    Status = Result.Fail;
                    OutcomeType = OutcomeType.ODF;
                }
            }
        }
        /// <summary>
        /// The reasoner's test entries from the Tests XML, in document order.
        /// </summary>
        private class ReasonerResults : IXmlReader, IEnumerable<ReasonerResult>
        {
            readonly List<ReasonerResult> Sequence = new List<ReasonerResult>();
            public ReasonerResults() { }
            public IEnumerator<ReasonerResult> GetEnumerator()
            {
                return Sequence.GetEnumerator();
            }
            public bool Import(MlReader reader, string NodeName)
            {
                if (NodeName == "Test")
                {
                    Sequence.Add(reader.ReadClassData<ReasonerResult>(NodeName));
                }
                else
                {
                    return false;
                }
                return true;
            }
            System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
            {
                return Sequence.GetEnumerator();
            }
        }

        /// <summary>
        /// Brings the compiled results into line with the reasoner's report of test statuses. Each
        /// compiled result starts unvalidated; reported statuses validate, correct or add results;
        /// and compiled results the reasoner did not confirm are removed.
        /// </summary>
        public void UpdateTestStatuses(string XmlTestResults)
        {
            if (_design == null)
            {
                return;
            }
            ReasonerResults? testResults = MlReader.LoadDetailType<ReasonerResults>("Tests", XmlTestResults, null);
            if (testResults == null)
            {
                return;
            }
            // Compare Reasoner data to compiled results
            bool resultsChanged = false;
            TestResults comResults;
            comResults = CollectedTestResults.CompiledResults;
            foreach (TestResult ctr in comResults)
            {
                ctr.Validated = false;
            }
            comResults = CollectedTestResults.CompiledResults;
            foreach (ReasonerResult res in testResults)
            {
                TestResult? narrowed = comResults.FindTestResultByTestID(res.TestID);
                // Only Pass, Fail and Skip are acted on. Any other reported status leaves its
                // result unvalidated, so it is removed below.
                switch (res.Status)
                {
                    case Result.Pass:
                    case Result.Fail:
                    case Result.Skip:
                        EVRALIX.Project.Tests.Results.ResultBy resultBy = EVRALIX.Project.Tests.Results.ResultBy.Unknown;
                        // The outcome type decides which source is recorded: Sequence means
                        // guided, the HM, ODR and ODF outcomes mean manual entry, and anything
                        // else is unknown.
                        switch (res.OutcomeType)
                        {
                            case OutcomeType.Sequence:
                                resultBy = EVRALIX.Project.Tests.Results.ResultBy.Guided;
                                break;

                            case OutcomeType.ODR:
                            case OutcomeType.ODF:
                            case OutcomeType.HM:
                                resultBy = EVRALIX.Project.Tests.Results.ResultBy.ManualEntry;
                                break;

                            case OutcomeType.Unknown:
                            default:
                                break;
                        }
                        // A status for a test with no compiled result is added to the current
                        // guided results when the design knows the test. This alone does not count
                        // as a change, so nothing is recompiled for it.
                        if (narrowed is null)
                        {
                            Test? tested = _design.Tests.FindTestByID(res.TestID);
                            if (tested is not null)
                            {
                                var newResult = new TestResult(tested, resultBy, res.Status, DateTime.Now, DateTime.Now, string.Empty, string.Empty, res.OutcomeType);
                                CollectedTestResults.CurrentGuidedResults?.AddTestResult(newResult);
                            }
                        }
                        else if (narrowed.Result == res.Status)
                        {
                            // A matching status only validates the result.
                            narrowed.Validated = true;
                        }
                        else
                        {
                            narrowed.Validated = true;
                            // A differing status on a result that is not guided replaces all
                            // results for that test with one result in the guided set, carrying
                            // the reasoner's status but the old times, value and outcome type. A
                            // guided result is updated in place instead, recorded as Import with
                            // the reasoner's outcome type.
                            if (narrowed.ResultBy != EVRALIX.Project.Tests.Results.ResultBy.Guided && narrowed.Test is not null)
                            {
                                CollectedTestResults.ClearResultsForTestID(res.TestID);
                                var newResult = new TestResult(narrowed.Test, resultBy, res.Status, narrowed.StartDateTime, narrowed.EndDateTime, narrowed.ResultValue, narrowed.FailOutcomeID ?? string.Empty, narrowed.OutcomeType);
                                CollectedTestResults.CurrentGuidedResults?.AddTestResult(newResult);
                            }
                            else
                            {
                                CollectedTestResults.CurrentGuidedResults?.SetTestResult(narrowed.Test, res.Status,
                           EVRALIX.Project.Tests.Results.ResultBy.Import,
                           narrowed.StartDateTime, narrowed.EndDateTime, narrowed.ResultValue, narrowed.FailOutcomeID ?? string.Empty,
                           res.OutcomeType);
                            }
                        }
                        break;
                }
            }
            // Every compiled result the report did not validate has all its results cleared; only
            // when that happens are the results recompiled and SelectedDiagnosisChanged raised.
            foreach (TestResult ctr in CollectedTestResults.CompiledResults)
            {
                if (!ctr.Validated && (ctr.Test != null))
                {
                    resultsChanged = true; // Message value changed
                    CollectedTestResults.ClearResultsForTest(ctr.Test);
                }
            }
            if (resultsChanged == true)
            {
                CollectedTestResults.CompileCurrentResults();
                OnSelectedDiagnosisChanged(EventArgs.Empty);
            }
        }

        /// <summary>
        /// Accepts true or false in any letter case. Any other text keeps the stored flag, but the
        /// fully isolated update still runs.
        /// </summary>
        public void UpdateIsFullyIsolatedFromString(string value)
        {
            if (!string.IsNullOrWhiteSpace(value))
            {
                string chkValue = value.ToLower();
                if (chkValue.Equals("true"))
                {
                    _isFullyIsolated = true;
                }
                else if (chkValue.Equals("false"))
                {
                    _isFullyIsolated = false;
                }
            }
            UpdateDynamicDiagnosticsForFullyIsolated();
        }

        /// <summary>
        /// Parses the same way as the isolation flag, but sets the CanUndoDynamic property, so
        /// CanUndoChanged is raised for each recognised value.
        /// </summary>
        public void UpdateCanUndoDynamic(string value)
        {
            if (!string.IsNullOrWhiteSpace(value))
            {
                string chkValue = value.ToLower();
                if (chkValue.Equals("true"))
                {
                    this.CanUndoDynamic = true;
                }
                else if (chkValue.Equals("false"))
                {
                    this.CanUndoDynamic = false;
                }
            }
        }

        /// <summary>
        /// Parses the same way, but writes straight to the field and raises no event.
        /// </summary>
        public void UpdateHasConnectionData(string value)
        {
            if (!string.IsNullOrWhiteSpace(value))
            {
                string chkValue = value.ToLower();
                if (chkValue.Equals("true"))
                {
                    _hasSuspectedConnections = true;
                }
                else if (chkValue.Equals("false"))
                {
                    _hasSuspectedConnections = false;
                }
            }
        }

        /// <summary>
        /// Dynamic designs only. When isolation is reached, a new Fault Group step over the current
        /// suspects is linked after the last step and made current; suspects and colours are
        /// refreshed in either case.
        /// </summary>
        public void UpdateDynamicDiagnosticsForFullyIsolated()
        {
            // Checks the design through Diagnostic rather than Design, so a session without a
            // diagnostic does nothing here.
            if (Diagnostic is null || Diagnostic.Design is null || !Diagnostic.Design.IsDynamicProcedure)
            {
                return;
            }
            if (IsFullyIsolated) // Enter repair mode
            {
                // A new step object is built on each call, so CurrentStep always accepts it and
                // raises CurrentStepChanged.
                DiagnosticStep faultGroupStep = DiagnosticStep.CreateFaultGroupStep(0, "Fault Group", "Suspects Fully Isolated", this.CurrentSuspectedFailures);
                if (this.DynamicTroubleshootingSequence.Count > 0)
                {
                    faultGroupStep.PriorStep = this.DynamicTroubleshootingSequence[this.DynamicTroubleshootingSequence.Count - 1];
                }
                CurrentStep = faultGroupStep; // Do not move this to see if next step is same
            } // No else needed when ready to troubleshoot again
            OnSuspectsCalculated(EventArgs.Empty);
            SetViewModeColors();
        }

        /// <summary>
        /// Replaces the session's item statuses with the reasoner's ItemStatusData XML and
        /// repaints; XML that does not parse leaves the lists cleared.
        /// </summary>
        public void UpdateItemStatusDataFromXml(string value)
        {
            _itemStatuses.ClearLists();
            ItemStatusData? data = MlReader.LoadDetailType<ItemStatusData>("ItemStatusData", value, null);
            if (data != null)
            {
                _itemStatuses.AdjustLists(data);
            }
            SetViewModeColors();
        }

        #endregion
    }
}
