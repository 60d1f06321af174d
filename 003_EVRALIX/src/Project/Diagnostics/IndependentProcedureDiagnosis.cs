using EVRALIX.Project.Tests.Results;
using EVRALIX.Workbench.Session;
using System.Linq;

namespace EVRALIX.Project.Diagnostics
{
  /// <summary>
  /// A special diagnosis that is a subset of a normal diagnosis.  This object does not have an embedded failure cause calculator.
  /// It uses a parent diagnosis's calculator since failure causes are always relative to the "all failures" calculator.
  /// </summary>
  public class IndependentProcedureDiagnosis : AbstractDiagnosis
  {
    public IndependentProcedure IndependentProcedure { get; private set; }
    public DiagnosticProcedureDiagnosis ParentDiagnosis { get; private set; }


    /// <summary>
    /// Counts suspected failures found during a fill; exactly one marks the result as isolated.
    /// </summary>
    private int mcount;

    public IndependentProcedureDiagnosis(DiagnosticProcedureDiagnosis parentDiagnosis, IndependentProcedure procedure, WorkbenchSession session) : base(procedure, session)
    {
      IndependentProcedure = procedure;
      ParentDiagnosis = parentDiagnosis;

      CurrentEntryPoint = true;
    }

    internal bool CurrentEntryPoint { get; set; }

    public override AbstractDiagnosis CallingProcedureDiagnosis
    {
      get => ParentDiagnosis?.CallingProcedureDiagnosis;
      set
      {
        if (ParentDiagnosis != null)
          ParentDiagnosis.CallingProcedureDiagnosis = value;
      }
    }

    public override AbstractStep CallingStep
    {
      get => ParentDiagnosis?.CallingStep;
      set
      {
        if (ParentDiagnosis != null)
          ParentDiagnosis.CallingStep = value;
      }
    }

    /// <summary>
    /// This is the design loaded in the diagnosticHandler
    /// </summary>
    private ProjectData Design => ParentDiagnosis?.DiagnosticProcedure?.ParentStrategy?.Design;

    /// <summary>
    /// Calculates the suspected failures based on the playback results given.
    /// </summary>
    /// <param name="testResults">The test results.</param>
    public override void CalculateSuspectedFailures(TestResults testResults)
    {
      mcount = 0;

      CalculationPending = false;

      SuspectedFailures.Clear();

      if (testResults == null || Design == null)
        return;
      // A detection-test current step is not used as the origin; the fill then starts from the
      // first diagnostic step.
      if ((_currentStep != null) && !_currentStep.IsDetectionTest)
        FillSuspectedFailuresFromStep(_currentStep, testResults, Design, ref mcount);
      else if (Procedure.DiagnosticSteps.Count > 0)
        FillSuspectedFailuresFromStep(Procedure.DiagnosticSteps[0], testResults, Design, ref mcount);

      SuspectedFailures.SetIsolated(mcount == 1);
    }

    /// <summary>
    /// Applies the test results to this independend diagnostic object.
    /// </summary>
    /// <param name="results">The test results instance</param>
    /// <param name="currentMainDiagnosis">The diagnosis this object is associated with.  If the diagnosis 
    /// used when applying test results is not the current diagnosis, then any secondaries will change their
    /// current step to be consistent with the current diagnosis and become the current diagnosis.</param>
    /// <returns>The new current diagnosis</returns>
    public DiagnosticProcedureDiagnosis ApplyTestResults(TestResults results, DiagnosticProcedureDiagnosis currentMainDiagnosis,
                          bool automatedSelection, ref bool currentStepChanged)
    {
      SessionIsApplied = false;

      // Get the start step for the average procedure and the corresponding diagnostic step
      // this time.  the original was done at the start procedure step.  Subsequently, the 
      // start step should be the procedure step from which this replay procedure was created.
      AbstractStep currentStep = IndependentProcedure.FindStepByID(Procedure.StartDiagnosticStep_ID);
      // Always restarts from the start step and replays all results, rather than continuing from
      // the current step.
      currentStep = GetNextStep(currentStep, results, automatedSelection, ref currentMainDiagnosis);

      // The flag is only ever set here, never cleared, so callers can accumulate changes across
      // several diagnoses.
      currentStepChanged = currentStepChanged || !ReferenceEquals(CurrentStep, currentStep);

      SetCurrentStep(currentStep, results);

      return currentMainDiagnosis;
    }

    /// <summary>
    /// Gets the next step given the current diagnosis as parameter.
    /// </summary>
    /// <param name="candidateNextTest"></param>
    /// <param name="results"></param>
    /// <param name="automatedSelection"></param>
    /// <param name="currentMainDiagnosis"></param>
    /// <returns></returns>
    public AbstractStep GetNextStep(AbstractStep candidateNextTest, TestResults results, bool automatedSelection,
                                                               ref DiagnosticProcedureDiagnosis currentMainDiagnosis)
    {
      while (candidateNextTest != null)
      {
        ExecutionType execType = candidateNextTest.Execution.ExecutionType;
        bool Exit = false;
        switch (execType)
        {
          case ExecutionType.Test:
            // Look up the result corresponding to the current step.  If found, then
            // use the next step, otherwise clear the diagnostics.
            TestResult tr = results.FindTestResultByDiagnosticStep(candidateNextTest);
            if (tr == null)
            {
              Exit = true;
            }
            else
            {
              switch (tr.Result)
              {
                case Result.Pass:
                  if (!ReferenceEquals(currentMainDiagnosis, ParentDiagnosis))
                    currentMainDiagnosis = ParentDiagnosis;
                  // The cast yields null for non-ChildStep successors, which ends the loop.
                  candidateNextTest = candidateNextTest.NextPassStep as ChildStep;
                  break;
                case Result.Fail:
                  if (!ReferenceEquals(currentMainDiagnosis, ParentDiagnosis))
                    currentMainDiagnosis = ParentDiagnosis;
                  if (candidateNextTest.NextFailSteps.Count == 1)
                    candidateNextTest = candidateNextTest.NextFailSteps[0] as ChildStep;
                  else if (candidateNextTest.NextFailSteps.Count > 1)
                  {
                    // If no fail branch matches the outcome, the candidate is unchanged and the
                    // walk stops on this step.
                    Exit = true;
                    foreach (AbstractStep ns in candidateNextTest.NextFailSteps)
                    {
                      if (ns.HasFailureOutcome(tr))
                      {
                        candidateNextTest = ns as ChildStep;
                        Exit = false;
                        break;
                      }
                    }
                  }
                  break;
                case Result.Unknown:
                default:
                  Exit = true;
                  break;
              }
            }
            break;
          case ExecutionType.DiagnosticProcedure:
            {
              StepExecution se = candidateNextTest.Execution;
              if (!(se is DiagnosticProcedureExecution dpexec))
              {
                Exit = true;
              }
              else
              {
                tr = results.FindTestResultByDiagnosticStepExecution(dpexec);
                if (tr == null)
                {
                  Exit = true;
                }
                else
                {
                  switch (tr.Result)
                  {
                    case Result.Pass:
                      {
                        if (!ReferenceEquals(currentMainDiagnosis, ParentDiagnosis))
                          currentMainDiagnosis = ParentDiagnosis;

                        if (candidateNextTest.NextPassStep != null)
                          candidateNextTest = candidateNextTest.NextPassStep as ChildStep;
                        else if (candidateNextTest is ChildStep)
                          candidateNextTest = ((ChildStep)candidateNextTest).Parent.NextPassStep;
                        else
                        {
                          NextTestStep nts = dpexec.NextSteps.Find(ns => ns.StepType == NextStepType.TestPassed);
                          candidateNextTest = nts != null ? Procedure.DiagnosticSteps.FindByID(nts.DiagnosticStep_ID) : null;
                        }

                        if (candidateNextTest == null)
                          Exit = true;
                        break;
                      }
                    case Result.Fail:
                      {
                        // A failed sub-procedure passes control to its matching secondary
                        // diagnosis, which may become the new main diagnosis; the walk stops on
                        // this step.
                        DiagnosticProcedureDiagnosis dpd = currentMainDiagnosis?.ParentSession
                                                        .SecondaryDiagnoses.Find(sd => ReferenceEquals(sd.Procedure, dpexec.Procedure));
                        if (dpd != null)
                        {
                          dpd.CallingProcedureDiagnosis = currentMainDiagnosis;
                          dpd.CallingStep = candidateNextTest;

                          currentMainDiagnosis = dpd.ApplyTestResults(results, currentMainDiagnosis, automatedSelection);
                        }
                        Exit = true;
                        break;
                      }
                    case Result.Unknown:
                    default:
                      Exit = true;
                      break;
                  }
                }
              }
              break;
            }
          case ExecutionType.End:
          default:
            Exit = true;
            break;
        }
        if (Exit)
          break;

      }

      return candidateNextTest;
    }

    /// <summary>
    /// Apply the testing results to this diagnostic.
    /// </summary>
    /// <param name="results">The results to apply the testing procedure results to.</param>
    public DiagnosticProcedureDiagnosis ApplyTestResults2(TestResults results, DiagnosticProcedureDiagnosis currentMainDiagnosis,
                                                          bool automatedSelection)
    {
      // Rebuilds item statuses and suspected failures from scratch; returns null without a design,
      // leaving both empty.
      mcount = 0;

      ItemStatuses?.ClearLists();

      SuspectedFailures.Clear();

      if (Design == null)
        return null;

      // Get the start step for the average procedure and the corresponding diagnostic step
      // this time.  the original was done at the start procedure step.  Subsequently, the 
      // start step should be the procedure step from which this replay procedure was created.
      AbstractStep currentStep = Procedure.DiagnosticSteps.FindByID(Procedure.StartDiagnosticStep_ID);
      currentStep = GetNextStep(currentStep, results, automatedSelection, ref currentMainDiagnosis);
      SetCurrentStep(currentStep, results);

      FillSuspectedFailuresFromStep(_currentStep, results, Design, ref mcount);

      SuspectedFailures.SetIsolated(mcount == 1);

      // Sort the upstream and downstream lists by the suspected failure index
      SuspectedFailures.UpstreamConnections.SortByItem();
      SuspectedFailures.DownstreamConnections.SortByItem();

      ItemStatuses?.FillLists(_currentStep, SuspectedFailures, Design);

      return currentMainDiagnosis;

    }

    protected override void FillSuspectedFailuresFromTestStep(AbstractStep step, TestResults results)
    {
      if (step == null || results == null || Design == null)
        return;

      TestResult tr = results.FindTestResultByDiagnosticStep(step);
      ProjectData design = Design;

      // call the next step recursively until it is null
      if (!step.IsDetectionTest && TestResult.IsPassOrUnknown(tr))
      {

        FillSuspectedFailuresFromStep(step.NextPassStep, results, design, ref mcount);
      }

      if (TestResult.IsFailOrUnknown(tr) && !(TestResult.IsUnknown(tr) && step.IsDetectionTest))
      {
        if (step.NextFailSteps.Count == 1)
        {
          FillSuspectedFailuresFromStep(step.NextFailSteps[0], results, design, ref mcount);
        }
        else if (step.NextFailSteps.Count > 1)
        {
          foreach (AbstractStep ns in step.NextFailSteps)
          {
            if (ns.IncludeResultPath(tr))
              FillSuspectedFailuresFromStep(ns, results, design, ref mcount);
          }
        }
      }
    }

    public override void Select()
    {
      ParentDiagnosis.SelectedDiagnosis = this;
    }

    protected override void AddToAppliedSteps(AbstractStep step, TestResults guidedResults)
    {
      // Applied steps record the parent step of each ChildStep, not the child itself.
      if (!(step is ChildStep ds))
        return;

      AppliedSteps.Add(ds.Parent);
      AppliedEquivalentSteps.Add(ds.Parent);
      if (ds.Parent.EquivalentSteps != null)
      {
        foreach (AbstractStep equivstep in ds.Parent.EquivalentSteps)
          AppliedEquivalentSteps.Add(equivstep);
      }

      if (step.Execution.ExecutionType == ExecutionType.Test)
      {
        TestResult tr = guidedResults.FindTestResultByDiagnosticStep(step);
        // A missing or unknown result walks both the pass and fail branches.
        if (tr == null || tr.Result == Result.Pass || tr.Result == Result.Unknown)
          AddToAppliedSteps(step.NextPassStep, guidedResults);

        if (tr == null || (tr.Result == Result.Fail || tr.Result == Result.Unknown))
        {
          if (step.NextFailSteps.Count == 1)
            AddToAppliedSteps(step.NextFailSteps[0], guidedResults);
          else if (step.NextFailSteps.Count > 1)
          {
            foreach (AbstractStep fs in step.NextFailSteps)
            {
              if (fs.IncludeResultPath(tr))
                AddToAppliedSteps(fs, guidedResults);
            }
          }
        }
      }
    }
  }
}
