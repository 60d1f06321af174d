/*
 * Represents one node of a diagnostic procedure graph, linked to one predecessor, one pass
 * successor and any number of fail successors; subclasses supply the stored data.
 * IncludeResultPath and HasFailureOutcome decide whether a recorded result leads into this step by
 * comparing its fail outcome with PriorStepOutcomeID. FindScriptsOfType gathers scripts of one
 * action type from the step, its execution target, its predecessors and the enclosing procedure.
 * GetStepProbability recurses along the branches the results allow and sums the isolated failure
 * probabilities of the maintenance actions it reaches.
 */
namespace EVRALIX.Project.Diagnostics
{
    using EVRALIX.Project.IDs;
    using EVRALIX.Project.Maintenance;
    using EVRALIX.Project.Scripting;
    using EVRALIX.Project.Tests;
    using EVRALIX.Project.Tests.Results;
    using EVRALIX.Project.Types;
    using EVRALIX.Project.Views;
    using SkiaSharp;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using static System.Collections.Specialized.BitVector32;

    /// <summary>
    /// The navigation links PriorStep, NextPassStep and NextFailSteps are plain settable
    /// properties, unlike the abstract data members. Every walk in this file and in
    /// AbstractDiagnosis follows these links.
    /// </summary>
    public abstract class AbstractStep : IScriptedObject, IDisposable, IID
    {
        public abstract int ID { get; set; }

        /// <summary>
        /// Gets or sets the name of this step
        /// </summary>
        public abstract string Name { get; set; }

        /// <summary>
        /// Gets or sets the description of this step
        /// </summary>
        public abstract string Description { get; set; }

        /// <summary>
        /// Gets or sets the execution for this step
        /// </summary>
        public abstract StepExecution Execution { get; set; }

        /// <summary>
        /// Gets or sets the ItemStatusData for this step
        /// </summary>
        public abstract ItemStatusData ItemStatusData { get; set; }

        /// <summary>
        /// Gets or sets a value indicating if this step is a detection test
        /// </summary>
        public abstract bool IsDetectionTest { get; set; }

        /// <summary>
        /// Gets or sets a reference to ScriptActionTypes for this step
        /// </summary>
        /// <remarks>Only works for step types ScriptActionType.Notifyevents or ScriptActionType.Guidelines</remarks>
        public abstract ScriptActionCollection ScriptReferences { get; set; }

        /// <summary>
        /// Gets or sets a reference to the DescriptionTypeAction to use when writing the description to the step
        /// </summary>
        public abstract DescriptionTypeAction DescriptionTypeReference { get; set; }

        /// <summary>
        /// Gets or sets the faultGroup for this step
        /// </summary>
        public abstract FaultGroup FaultGroup { get; set; }

        public int PriorStep_ID { get; set; }

        public AbstractStep PriorStep { get; set; }

        /// <summary>
        /// Gets or sets the next pass step
        /// </summary>
        public AbstractStep NextPassStep { get; set; }

        /// <summary>
        /// Names the fail outcome of the prior test that leads into this step. It is compared with
        /// a result's FailOutcomeID and an outcome's Name, which is how sibling fail steps are told
        /// apart.
        /// </summary>
        public abstract string PriorStepOutcomeID { get; set; }

        /// <summary>
        /// Deprectated property
        /// </summary>
        public bool SetByPriorProcedure { get; set; }

        public abstract SKPointI TopLeft { get; set; }

        public abstract SKPointI BottomRight { get; set; }

        public abstract bool IsBackPainted { get; set; }

        public abstract ScriptedObjectObjectScriptCollection Scripts { get; set; }

        /// <summary>
        /// Gets the default PanelLayout for this step
        /// </summary>
        public PanelLayoutCollection DefaultViews { get; private set; } = new PanelLayoutCollection();

        public double StepProbability { get; set; }

        internal bool ProbabilityCalculated { get; set; }

        /// <summary>
        /// Gets a list of the steps that are next in the failure path
        /// </summary>
        public List<AbstractStep> NextFailSteps { get; set; } = new List<AbstractStep>();

        /// <summary>
        /// Gets or sets the time the next test was started
        /// </summary>
        public DateTime RepairTestStart { get; set; }

        /// <summary>
        /// Gets or sets the test to check on repair
        /// </summary>
        public Test RepairTestCheck { get; set; }

        public abstract PanelLayout FindDefaultView(PanelType panelType);

        public abstract PanelLayout FindDefaultView(ViewDetails details);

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
            if (disposing)
            {
                DefaultViews?.Dispose();
            }
        }

        /// <summary>
        /// A missing result keeps the path open. A pass closes it, and an aborted or unknown result
        /// keeps it. A failure keeps it only when its outcome ID is blank or matches
        /// PriorStepOutcomeID. Example: a Fail with outcome "Leak" is included for a step whose
        /// PriorStepOutcomeID is "Leak" and excluded for one with "Short".
        /// </summary>
        public bool IncludeResultPath(TestResult result)
        {
            if (result == null)
            {
                return true;
            }
            switch (result.Result)
            {
                case Result.Pass:
                    return false;

                case Result.Aborted:
                case Result.Unknown:
                    return true;
                case Result.Fail:
                default:
                    if (string.IsNullOrWhiteSpace(result.FailOutcomeID))
                    {
                        return true;
                    }
                    if (result.FailOutcomeID == PriorStepOutcomeID)
                    {
                        return true;
                    }
                    return false;
            }
        }

        /// <summary>
        /// Stricter than IncludeResultPath: a missing or non-Fail result gives false. A Fail whose
        /// outcome ID is blank still matches every step.
        /// </summary>
        public bool HasFailureOutcome(TestResult result)
        {
            if (result == null)
            {
                return false;
            }

            if (result.Result != Result.Fail)
            {
                return false;
            }

            //
            // Handle old projects as best we can
            if (string.IsNullOrWhiteSpace(result.FailOutcomeID))
            {
                return true;
            }

            if (result.FailOutcomeID != PriorStepOutcomeID)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Matches the outcome's Name against PriorStepOutcomeID; a null outcome never matches.
        /// </summary>
        public bool HasFailureOutcome(TestOutcome outcome)
        {
            if (outcome == null)
            {
                return false;
            }

            if (PriorStepOutcomeID != outcome.Name)
            {
                return false;
            }
            return true;
        }

        public void FindScriptsOfType(DiagnosticProcedure procedure, List<ObjectScript> scripts, 
            ProjectData design, ScriptActionType type)
        {
            // For a single-value action type, each stage below returns as soon as the list holds
            // anything, so earlier sources take precedence; for other types, every source appends
            // in order. Scripts already in the list when the method is called also end a
            // single-type search early.
            bool singleType = type.IsSingleType();

            // Steps can override Test Scripts...
            Scripts.FindScriptsOfType(scripts, type);
            if (singleType && scripts.Count > 0)
            {
                return;
            }

            switch (Execution.ExecutionType)
            {
                case ExecutionType.Test:
                    // The test is resolved from the design through this step's execution; if no
                    // test is found, nothing is added.
                    Test test = design.Tests.FindTestByStepExecution(Execution);
                    test?.Scripts.FindScriptsOfType(scripts, type);
                    break;
                case ExecutionType.DiagnosticProcedure:
                    DiagnosticProcedure proc = null;
                    // The inner break leaves only the inner loop, so scanning continues through
                    // later strategies and the last procedure with a matching ID is used.
                    foreach (DiagnosticStrategy strategy in design.DiagnosticStrategies)
                    {
                        foreach (DiagnosticProcedure diagnosticProcedure in strategy.DiagnosticProcedures)
                        {
                            if (diagnosticProcedure.ID == Execution.ID)
                            {
                                proc = diagnosticProcedure;
                                break;
                            }
                        }
                    }
                    if (proc != null)
                    {
                        proc.Scripts.FindScriptsOfType(scripts, type);
                    }
                    break;
                case ExecutionType.MaintenanceProcedure:
                    // Maintenance steps take scripts from the step's fault group, if it has one.
                    FaultGroup?.Scripts.FindScriptsOfType(scripts, type);
                    break;
                case ExecutionType.End:
                default:
                    break;
            }
            if (singleType && scripts.Count > 0)
            {
                return;
            }

            // Predecessors are searched next and the procedure passed in last, so the procedure
            // has the lowest precedence.
            if(PriorStep != null)
            {
                FindPriorScriptsOfType(PriorStep, scripts, type);
            }
            if (singleType && scripts.Count > 0)
            {
                return;
            }

            procedure.Scripts.FindScriptsOfType(scripts, type);
        }

        /// <summary>
        /// Walks back through PriorStep starting at the given step itself, so callers pass the
        /// predecessor to leave the current step out; step must not be null. A matching script is
        /// added unless one of equivalent type is already listed, so for multi-value types the
        /// nearest step's version of each script wins.
        /// </summary>
        public static void FindPriorScriptsOfType(AbstractStep step, List<ObjectScript> scripts, ScriptActionType type )
        {
            do
            {
                bool singleType = type.IsSingleType();
                foreach (ObjectScript objScript in step.Scripts)
                {
                    if (objScript.ScriptAction != null &&
                        objScript.ScriptAction.ScriptActionType == type)
                    {
                        bool alreadyPresent = false;
                        foreach  (ObjectScript checkScript in scripts)
                        {
                            if (checkScript.ScriptAction != null &&
                                checkScript.ScriptAction.ScriptActionType == type &&
                                checkScript.IsEquivalentType(objScript))
                            {
                                alreadyPresent = true;
                                break;
                            }
                        }
                        if (!alreadyPresent)
                        {
                            scripts.Add(objScript);
                        }
                        // For single types, the inner scan stops at the first match once the list
                        // holds anything, and the method then returns. For other types, the walk
                        // continues to the start of the chain.
                        if (scripts.Count > 0 &&
                            singleType)
                        {
                            break;
                        }
                    }
                }
                if (singleType &&
                    scripts.Count > 0 )
                {
                    return;
                }
                if (step.PriorStep == null)
                {
                    return;
                }
                step = step.PriorStep;
            } while (step != null);
        }

        /// <summary>
        /// Adds to probability rather than assigning it. The result is the caller's starting value
        /// plus the sum over every maintenance step reachable along the branches the results
        /// permit.
        /// </summary>
        public void GetStepProbability(TestResults results, ProjectData design, ref double probability)
        {
            switch (Execution.ExecutionType)
            {
                case ExecutionType.Test:
                    {
                        TestResult tResult = results.FindTestResultByDiagnosticStep(this);
                        // A missing result explores both sides: the pass step here and every fail
                        // step below.
                        if (tResult == null ||
                            tResult.Result.IsPassOrUnknown())
                        {
                            if (NextPassStep != null)
                            {
                                NextPassStep.GetStepProbability(results, design, ref probability);
                            }
                        }
                        if (((tResult == null) || tResult.Result.IsFailOrUnknown()) && NextFailSteps.Count > 0)
                        {
                            // An actual failure follows a single branch. That is the only fail
                            // step, or, when there are several, the first whose PriorStepOutcomeID
                            // matches the failure outcome, where a blank outcome matches the
                            // first. Example: with fail steps for "Leak" and "Short", a Fail on
                            // "Short" follows only the second.
                            if (tResult != null &&
                                tResult.Result == Result.Fail)
                            {
                                if (NextFailSteps.Count == 1)
                                {
                                    NextFailSteps[0].GetStepProbability(results, design, ref probability);
                                }
                                else if (NextFailSteps.Count > 1)
                                {
                                    foreach (AbstractStep step in NextFailSteps)
                                    {
                                        if (step.HasFailureOutcome(tResult))
                                        {
                                            step.GetStepProbability(results, design, ref probability);
                                            break;
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // Any other result that reaches this point follows every fail
                                // step.
                                foreach (AbstractStep step in NextFailSteps)
                                {
                                    step.GetStepProbability(results, design, ref probability);
                                }
                            }
                        }
                        break;
                    }
                case ExecutionType.DiagnosticProcedure:
                    {
                        //DiagnosticProcedure doesnt't have a dignosis bound to it when in the projectData, so take it from the strategy
                        DiagnosticProcedure nextProcedure = design?.FirstStrategy?.FindProcedureByID(Execution.ID);

                        bool nextProcedurePasses = false;

                        if (nextProcedure != null)
                        {
                            foreach (AbstractStep detectStep in nextProcedure.DetectionSteps)
                            {
                                TestResult detectResult = results.FindTestResultByDiagnosticStep(detectStep);
                                if (detectResult != null &&
                                    detectResult.Result == Result.Fail)
                                {
                                    nextProcedurePasses = true;
                                }
                            }
                        }

                        TestResult execResult = results.FindTestResultByDiagnosticStepExecution(Execution);
                        if (execResult != null &&
                            execResult.Result == Result.Pass)
                        {
                            nextProcedurePasses = true;
                        }

                        // The pass step is followed when no detection step failed or when the
                        // execution passed. Only with a detection failure and no execution Pass
                        // are the failed detection steps explored instead.
                        if (!nextProcedurePasses ||
                            (execResult != null &&
                            execResult.Result == Result.Pass)
                                )
                        {
                            if (NextPassStep != null)
                            {
                                NextPassStep.GetStepProbability(results, design, ref probability);
                            }
                        }
                        else
                        {
                            if (nextProcedure != null)
                            {
                                if (!nextProcedurePasses)
                                {
                                    foreach (AbstractStep detectStep in nextProcedure.DetectionSteps)
                                    {
                                        detectStep.GetStepProbability(results, design, ref probability);
                                    }
                                }
                                else
                                {
                                    foreach (AbstractStep detectStep in nextProcedure.DetectionSteps)
                                    {
                                        TestResult detectResult = results.FindTestResultByDiagnosticStep(detectStep);
                                        if (detectResult != null &&
                                            detectResult.Result == Result.Fail)
                                        {
                                            detectStep.GetStepProbability(results, design, ref probability);
                                        }
                                    }
                                }
                            }
                        }
                        break;
                    }
                case ExecutionType.MaintenanceProcedure:
                    // Maintenance steps end the recursion by adding each action's isolated failure
                    // probability; for example, actions of 0.2 and 0.3 add 0.5. An unknown
                    // procedure adds nothing.
                    MaintenanceProcedure currentProcedure = design?.FindMaintenanceProcedureByID(Execution.ID);
                    if (currentProcedure == null)
                    {
                        return;
                    }
                    foreach (MaintenanceAction action in currentProcedure.Actions)
                    {
                        probability += action.IsolatedFailProb;
                    }
                    break;
                default:
                    // End steps and other execution types add nothing.
                    return;
            }
        }

        public DiagnosticStep GetDiagnosticStep()
        {
            // Maps a ChildStep to the DiagnosticStep that owns it. Any other step type fails the
            // cast with an InvalidCastException.
            DiagnosticStep retval = this as DiagnosticStep;
            if (retval != null)
            {
                return retval;
            }

            return ((ChildStep)this).Parent;
        }
    }
}
