using EVRALIX.Collections;
using EVRALIX.Project.Scripting;
using System;
using EVRALIX.Project.Tests;
using EVRALIX.Project.Tests.Results;

namespace EVRALIX.Project.Diagnostics
{
  /// <summary>
  /// Provides an object representing a stand alone diagnostic procedure that can be entered on demand.
  /// </summary>
  public class IndependentProcedure : ITroubleshootingProcedure
  {
    public SortedIntList RepairItems { get => ParentProcedure.RepairItems; }

    public Scope Scope { get => ParentProcedure.Scope; }

    public override DiagnosticStrategy ParentStrategy
    {
      get => ParentProcedure.ParentStrategy;
      set => ParentProcedure.ParentStrategy = value;
    }

    public DiagnosticProcedure ParentProcedure { get; private set; }

    public override ScriptedObjectObjectScriptCollection Scripts
    {
      get => ParentProcedure.Scripts;

      // Assignments are ignored; the getter always returns the parent's scripts.
      protected set
      {
        
      }
    }

    /// <summary>
    /// Falls back from the scope's rate to the design's full rate, then to the plain aggregate rate
    /// when the full rate is exactly zero, and to 0.0 when no design is reachable.
    /// </summary>
    public double AggregateFailRate_InScope => this.Scope?.AggregateFailRate_InScope ??
                                              ((ParentStrategy?.Design?.AggregateFailRate_Full == 0 ? ParentStrategy.Design.AggregateFailRate : ParentStrategy?.Design?.AggregateFailRate_Full) ?? 0.0);

    public override int TestID
    {
      get { return ParentProcedure.TestID; }
      internal set { ParentProcedure.TestID = value; }
    }

    public string ScopeName { get => ParentProcedure.ScopeName; }

    public IndependentProcedure(AbstractStep detectionStep, ProjectData design, DiagnosticProcedure parentProcedure,
                                TestResults results)
    {
      // Independent procedures are built on demand, so they start outside the procedure tree.
      InTree = false;

      ParentProcedure = parentProcedure;

      DiagnosticSteps = new DiagnosticStepCollection();

      // The procedure ID is the detection step's execution ID, while StartDiagnosticStep_ID is the
      // step's own ID; collections of these procedures are ordered by the latter.
      ID = detectionStep.Execution.ID;
      StartDiagnosticStep_ID = detectionStep.ID;

      // Name and Description stay unset when the detection step is not a test execution, and
      // ToString then trims a null Name.
      if (detectionStep.Execution is TestExecution te)
      {
        TestProcedure tp = design.FindTestProcedureByID(te.ID);
        if (tp != null)
        {
          Name = string.Format("Isolate From {0}", tp.Name);
          Description = string.Format("Independent Diagnostics from isolated failure of test {0}", tp.Name);
        }
        else
        {
          Name = detectionStep.Name;
          Description = detectionStep.Description;
        }
      }

      // The detection step becomes the root with no prior step and no pass branch; only its fail
      // branches are followed.
      ChildStep cd = new ChildStep(detectionStep.GetDiagnosticStep()) {PriorStep = null, NextPassStep = null};
      DiagnosticSteps.Add(cd);

      foreach (AbstractStep fs in detectionStep.NextFailSteps)
      {
        // Each fail branch skips ahead past steps whose results are already known, so the first
        // stored child may be a later step than fs.
        AbstractStep ans = GetNextStep(results, fs);
        if (ans != null)
        {
          ChildStep cs = new ChildStep(ans.GetDiagnosticStep());
          cd.NextFailSteps.Add(cs);
          cs.PriorStep = cd;
          DiagnosticSteps.Add(cs);
          // Children are expanded from fs, not from the skipped-to step ans, so when steps were
          // skipped the expansion uses fs's branches.
          if (fs.Execution.ExecutionType == ExecutionType.Test)
          {
            DiagnosticStep ds = fs.GetDiagnosticStep();
            AddStepChildren(ds, cs, results);
          }
        }
      }

      // FindStepByID binary-searches by ID, so the collection must be sorted after all steps are
      // added.
      DiagnosticSteps.Sort();
    }

    /// <summary>
    /// Adds children tests recursively depth first.
    /// </summary>
    /// <param name="priorDiagnosticStep"></param>
    /// <param name="priorChildStep"></param>
    /// <param name="results"></param>
    private void AddStepChildren(DiagnosticStep priorDiagnosticStep, ChildStep priorChildStep, TestResults results)
    {
      // add the pass step
      AbstractStep ansP = GetNextStep(results, priorDiagnosticStep.NextPassStep);
      // A missing or unresolvable pass step also skips the fail steps below, since the method
      // returns early.
      if (ansP == null)
        return;

      DiagnosticStep ds = ansP.GetDiagnosticStep();
      ChildStep cs = new ChildStep(ds) {PriorStep = priorChildStep};
      priorChildStep.NextPassStep = cs;
      DiagnosticSteps.Add(cs);
      if (ansP.Execution.ExecutionType == ExecutionType.Test)
      {
        AddStepChildren(ds, cs, results);
      }

      if (ansP.Execution.ExecutionType == ExecutionType.DiagnosticProcedure)
      {
        AddStepChildren(ds, cs, results);
      }

      // add the fail steps
      if (priorChildStep.Execution.ExecutionType == ExecutionType.Test)
      {
        foreach (AbstractStep ns in priorDiagnosticStep.NextFailSteps)
        {
          AbstractStep ans = GetNextStep(results, ns);
          if (ans != null)
          {
            DiagnosticStep nds = ans.GetDiagnosticStep();
            ChildStep ncs = new ChildStep(nds);
            priorChildStep.NextFailSteps.Add(ncs);
            ncs.PriorStep = priorChildStep;
            DiagnosticSteps.Add(ncs);
            if (ans.Execution.ExecutionType == ExecutionType.Test)
            {
              AddStepChildren(nds, ncs, results);
            }

            if (ans.Execution.ExecutionType == ExecutionType.DiagnosticProcedure)
            {
              AddStepChildren(nds, ncs, results);
            }
          }
        }
      }
    }

    /// <summary>
    /// Removes tests from the independednt procedure that have failed test results.
    /// </summary>
    /// <param name="results"></param>
    /// <param name="nextStep"></param>
    /// <returns></returns>
    private static AbstractStep GetNextStep(TestResults results, AbstractStep nextStep)
    {
      // If no next step then (of course) return null
      if (nextStep == null)
        return null;

      // If the next step is a test then find the test result
      if (nextStep.Execution.ExecutionType == ExecutionType.Test)
      {
        TestResult tr = results.FindTestResultByDiagnosticStep(nextStep);
        // If the test result isn't found or is unknown or has a guided result then opeation will follow this step
        if (tr == null || tr.Result == Result.Unknown || tr.ResultBy == ResultBy.Guided)
          return nextStep;
        // if the test result passed then proceed to find the next step to the pass
        if (tr.Result == Result.Pass)
        {
          // A passed test with no pass step falls through and is returned itself.
          if (nextStep.NextPassStep != null)
            return GetNextStep(results, nextStep.NextPassStep);
        }
        // if the test result failed then proceed to find the next step to the fail
        else if (tr.Result == Result.Fail)
        {
          if (nextStep.NextFailSteps.Count == 1)
          {
            return GetNextStep(results, nextStep.NextFailSteps[0]);
          }
          else if (nextStep.NextFailSteps.Count > 1)
          {
            // With several fail branches, the first one matching the recorded outcome wins; if
            // none matches, the failed test itself is returned.
            foreach (AbstractStep fs in nextStep.NextFailSteps)
            {
              if (fs.HasFailureOutcome(tr))
                return GetNextStep(results, fs);
            }
          }
        }
      }
      return nextStep;
    }

    /// <summary>
    /// Returns a step by searching the procedure for the specified diagnostic step ID.
    /// </summary>
    /// <param name="ID">The ID of the diagnostic step to search for.</param>
    /// <returns>The step with the specified ID else null if the ID is not found.</returns>
    public ChildStep FindStepByID(int ID)
    {
      // use a binary search since the diagnostic step collection is always sorted on ID
      int low = 0, high = DiagnosticSteps.Count, middle;
      while (low < high)
      {
        middle = low + ((high - low) >> 1);
        if (DiagnosticSteps[middle].ID < ID)
          low = middle + 1;
        else
          high = middle;
      }

      if (low < DiagnosticSteps.Count && DiagnosticSteps[low].ID == ID)
        return DiagnosticSteps[low] as ChildStep;

      return null;
    }

    /// <summary>
    /// Determines whether the specified ID references a repair item.
    /// </summary>
    /// <param name="ID">The ID to check.</param>
    /// <returns>True if the ID references a repair item.</returns>
    public bool IsRepairItem(int ID)
    {
      // use a binary search since RepairItems collection is always sorted
      int low = 0, high = RepairItems.Count - 1, middle;
      while (low <= high)
      {
        middle = low + ((high - low) >> 1);
        int dsMiddle = RepairItems[middle];
        if (dsMiddle == ID)
          return true;

        if (dsMiddle < ID)
          low = middle + 1;
        else
          high = middle - 1;
      }

      return false;
    }

    public override string ToString()
    {
      if (Name.Trim().Length > 0)
        return Name + string.Format(" ({0} Diagnostic Steps)", DiagnosticSteps.Count);

      return Description + string.Format(" ({0} Diagnostic Steps)", DiagnosticSteps.Count);
    }

    /// <summary>
    /// Determines if this procedure contains the specified test
    /// </summary>
    /// <param name="test">The test to search for.</param>
    /// <returns>True if the procedure contains the specified test else returns false.</returns>
    public bool Contains(Test test)
    {
      foreach (AbstractStep ds in DiagnosticSteps)
      {
        if (ds.Execution.ExecutionType == ExecutionType.Test && ds.Execution.ID == test.ID)
          return true;
      }

      return false;
    }

    /// <summary>
    /// Determines if this diagnostic procedure contains the specified ChildStep.
    /// </summary>
    /// <param name="step">The child step to search for.</param>
    /// <returns>True if the ChildStep is found in the diagnostic procedure else false.</returns>
    public bool Contains(ChildStep step)
    {
      return FindStepByID(step.ID) != null;
    }

    /// <summary>
    /// Sets the probability values for the independent procedure tests.
    /// </summary>
    public void SetTestProbabilitiesToDiagnostic(bool InSequence)
    {
      if (ParentStrategy?.Design == null)
        return;

      ParentStrategy.Design.Tests.ForEach(test => test.TestProbability = 0.0);

      Test test = null;
      foreach (AbstractStep step in DiagnosticSteps)
      {
        if (step.Execution == null || step.Execution.ExecutionType != ExecutionType.Test)
          continue;

        test = ((TestExecution)step.Execution).Test;

        if (test == null)
          continue;

        if (InSequence && !test.InSequence)
          continue;

        test.TestProbability += step.StepProbability;
      }
    }

    public class Failure
    {
      public int FailureID;
      public double IsolatedFailProb;

      public Failure(int FailureID, double IsolatedFailProb)
      {
        this.FailureID = FailureID;
        this.IsolatedFailProb = IsolatedFailProb;
      }
    }
    
    public override ProcedureLevel Level { get => ParentProcedure.Level; set => ParentProcedure.Level = value; }
  }
}
