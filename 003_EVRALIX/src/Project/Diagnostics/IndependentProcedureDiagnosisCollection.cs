/*
 * Keeps independent procedure diagnoses in one list, sorted ascending by their procedure's
 * StartDiagnosticStep_ID. AddAsRequired, RemoveAsRequired and Contains(int) all find their slot
 * with the same lower-bound binary search. AddAsRequired returns a match if there is one;
 * otherwise it builds a new IndependentProcedure starting at the given step and inserts its
 * diagnosis at the search position. CalculateStatus and GetItemStatusesList read each diagnosis's
 * current step, suspected failures and ItemStatuses without changing the list.
 */
using EVRALIX.Project.Tests.Results;
using EVRALIX.Workbench.Session;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace EVRALIX.Project.Diagnostics
{
  public class IndependentProcedureDiagnosisCollection : IEnumerable<IndependentProcedureDiagnosis>
  {
    /// <summary>
    /// Returns null for a null step, or when the parent's procedure or design is missing; nothing
    /// is added in those cases.
    /// </summary>
    public IndependentProcedureDiagnosis AddAsRequired(AbstractStep step, DiagnosticProcedureDiagnosis parentDiagnosis, 
                                TestResults compiledResults, WorkbenchSession parentSession)
    {
      if (step == null)
        return null;
      // if the procedure already exists, then return that one. use a binary search since the diagnostic step collection 
      // is always sorted on ID
      int stepID = step.ID;
      // Lower-bound search: low ends at the first entry whose start ID is not below stepID. For
      // start IDs [3,7,9] and stepID 8, mid 1 (7<8) sets low=2, then mid 2 (9 is not below 8) sets
      // high=1, so low=2.
      int low = 0, high = _list.Count - 1, middle;
      while (low <= high)
      {
        // Writing the midpoint as low plus half the gap keeps low+high from overflowing int.
        middle = low + ((high - low) >> 1);
        if (_list[middle].IndependentProcedure.StartDiagnosticStep_ID < stepID)
          low = middle + 1;
        else
          high = middle - 1;
      }
      // low is a match only if it is in range and its ID equals stepID; otherwise it is the insert
      // point that keeps the order. In the example, 9 does not equal 8, so the new entry goes at
      // index 2, giving [3,7,8,9].
      if ((low < _list.Count) && ((_list[low].IndependentProcedure.StartDiagnosticStep_ID) == stepID))
        return _list[low];

      DiagnosticProcedure diagProcedure = parentDiagnosis.DiagnosticProcedure;
      if (diagProcedure == null)
        return null;

      // The design comes from the procedure's parent strategy and is passed to the new
      // IndependentProcedure together with the compiled results.
      EVRALIX.Project.ProjectData design = diagProcedure.ParentStrategy?.Design;
      if (design == null)
        return null;

      //Otherwise, we must create an independent procedure.  The independent procedure should have the selected step as its
      // start step.
      IndependentProcedure iproc = new IndependentProcedure(step, design, diagProcedure, compiledResults);

      IndependentProcedureDiagnosis dpd = new IndependentProcedureDiagnosis(parentDiagnosis, iproc, parentSession);
      // Inserting at the search position keeps the list sorted, which the searches depend on; low
      // equal to Count means the entry goes last.
      if (_list.Count == low)
        _list.Add(dpd); //End of the list, just add it
      else
        _list.Insert(low, dpd);

      return dpd;
    }

    public void RemoveAsRequired(AbstractStep step)
    {
      if (step == null)
        return;
      // if the procedure exists, then remove it. use a binary search since the diagnostic step collection 
      // is always sorted on ID
      int stepID = step.ID;
      // Same lower-bound search as AddAsRequired; an unknown ID leaves the list unchanged.
      int low = 0, high = _list.Count - 1, middle;
      while (low <= high)
      {
        middle = low + ((high - low) >> 1);
        if (_list[middle].IndependentProcedure.StartDiagnosticStep_ID < stepID)
          low = middle + 1;
        else
          high = middle - 1;
      }
      if (low < _list.Count && _list[low].IndependentProcedure.StartDiagnosticStep_ID == stepID)
        _list.RemoveAt(low);
    }

    public bool Contains(IndependentProcedureDiagnosis diagnosis)
    {
      if (diagnosis == null || diagnosis.IndependentProcedure == null)
        return false;

      return Contains(diagnosis.IndependentProcedure.StartDiagnosticStep_ID);
    }

    public bool Contains(DiagnosticStep step)
    {
      if (step == null)
        return false;

      return Contains(step.ID);
    }

    /// <summary>
    /// Returns false on an empty list, because high starts at -1 and the loop never runs.
    /// </summary>
    public bool Contains(int stepID)
    {
      int low = 0, high = _list.Count - 1, middle;
      while (low <= high)
      {
        middle = low + ((high - low) >> 1);
        if (_list[middle].IndependentProcedure.StartDiagnosticStep_ID < stepID)
          low = middle + 1;
        else
          high = middle - 1;
      }
      if (low < _list.Count && _list[low].IndependentProcedure.StartDiagnosticStep_ID == stepID)
        return true;

      return false;
    }

    /// <summary>
    /// Changed only by AddAsRequired, RemoveAsRequired and Clear, so the ID order survives.
    /// </summary>
    private readonly List<IndependentProcedureDiagnosis> _list = new List<IndependentProcedureDiagnosis>();

    public int Count => _list.Count;

    public IndependentProcedureDiagnosis this[int index] => _list[index];

    public IndependentProcedureDiagnosisCollection() { }

    public void Clear() => _list.Clear();

    /// <summary>
    /// With isGroupedStatus, every diagnosis that has a current step and suspected failures adds to
    /// the same itemStatuses. Otherwise only selectedDiagnosis is used, and a null selection fills
    /// nothing.
    /// </summary>
    public void CalculateStatus(ProjectData design, ItemStatuses itemStatuses, bool isGroupedStatus, IndependentProcedureDiagnosis selectedDiagnosis)
    {
      if (isGroupedStatus)
      {
        foreach (IndependentProcedureDiagnosis diagnosis in _list)
        {
          AbstractStep currentStep = diagnosis.CurrentStep;
          SuspectedFailures sfs = diagnosis.SuspectedFailures;

          if (currentStep != null && sfs != null)
            itemStatuses.FillLists(currentStep, sfs, design);
        }
      }

      else if (selectedDiagnosis != null)
      {
        AbstractStep currentStep = selectedDiagnosis.CurrentStep;
        SuspectedFailures sfs = selectedDiagnosis.SuspectedFailures;

        if (currentStep != null && sfs != null)
          itemStatuses.FillLists(currentStep, sfs, design);
      }
    }

    /// <summary>
    /// The ItemStatuses of each diagnosis that has them, in collection order.
    /// </summary>
    public List<ItemStatuses> GetItemStatusesList()
    {
      List<ItemStatuses> isl = new List<ItemStatuses>();
      foreach (IndependentProcedureDiagnosis diagnosis in _list)
      {
        if (diagnosis.ItemStatuses != null)
          isl.Add(diagnosis.ItemStatuses);
      }
      return isl;
    }

    public IEnumerator<IndependentProcedureDiagnosis> GetEnumerator() => _list.GetEnumerator();

    IEnumerator IEnumerable.GetEnumerator() => _list.GetEnumerator();

    IEnumerator<IndependentProcedureDiagnosis> IEnumerable<IndependentProcedureDiagnosis>.GetEnumerator() => _list.GetEnumerator();

    /// <summary>
    /// Sets InTree to the same value on every diagnosis in the list.
    /// </summary>
    public void SetInTree(bool value)
    {
      foreach (IndependentProcedureDiagnosis indiag in _list)
        indiag.InTree = value;
      return;
    }
  }
}
