/*
 * Keeps the diagnoses of one diagnostic view, merges their item statuses and suspected failures
 * into the group sets, and tracks one selected diagnosis whose current step it mirrors.
 * SetToPrimaryDiagnoses and SetToDiagnosticProcedure each start with ClearList, which unlinks the
 * old diagnoses and clears every status and suspect set, then pass each new diagnosis through
 * AddDiagnosis. Selection goes through SetSelectedDiagnosis, which moves the step-change
 * subscription to the new diagnosis, raises SelectedDiagnosisChanged and then copies that
 * diagnosis's step into CurrentStep, which raises CurrentStepChanged only when the step reference
 * changes.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using EVRALIX.Project.Events;
using EVRALIX.Project.Tests.Results;

namespace EVRALIX.Project.Diagnostics
{
    public class ProcedureDiagnosisCollection : IEnumerable<AbstractDiagnosis>
    {
        /// <summary>
        /// AddDiagnosis appends in call order, so diagnoses are enumerated in the order they were
        /// added.
        /// </summary>
        private readonly List<AbstractDiagnosis> _list = new List<AbstractDiagnosis>();
        
        public SuspectedFailures GroupSuspectedFailures { get; private set; } = new SuspectedFailures();
        
        public ItemStatuses GroupItemStatuses { get; private set; } = new ItemStatuses();

        public SuspectedFailures SelectedSuspectedFailures { get; private set; } = new SuspectedFailures();
        
        public ItemStatuses SelectedItemStatuses { get; private set; } = new ItemStatuses();

        private AbstractDiagnosis _selectedDiagnosis;

        public bool AutoSelectDiagnosis { get; set; } = true;

        private AbstractStep _currentStep;

        public event EventHandler CurrentStepChanged;

        protected virtual void OnCurrentStepChanged(EventArgs e)
        {
            CurrentStepChanged?.Invoke(this, e);
        }

        public event EventHandler SelectedDiagnosisChanged;

        protected virtual void OnSelectedDiagnosisChanged(EventArgs e)
        {
            SelectedDiagnosisChanged?.Invoke(this, e);
        }

        public event EventHandler TestResultsApplied;

        protected virtual void OnTestResultsApplied(EventArgs e)
        {
            TestResultsApplied?.Invoke(this, e);
        }


         
        public AbstractDiagnosis SelectedDiagnosis
        {
            get => _selectedDiagnosis; 
        }

        public AbstractStep CurrentStep
        { 
            get { return _currentStep; }
            set {

                // The reference comparison stops a repeated assignment of the same step, or null
                // over null, from raising CurrentStepChanged again.
                if (_currentStep == value) return; 

                _currentStep = value; 

                OnCurrentStepChanged(EventArgs.Empty); 
            }
        }

        public bool IsGroupedSuspects { get; set; } = true;
        public ProcedureDiagnosisCollection() 
        {
        }

        private void ClearList()
        {
            foreach(AbstractDiagnosis diagnosis in _list)
            {
                // Each old diagnosis is unlinked from this collection before the list is emptied,
                // so removed diagnoses no longer point back to it.
                diagnosis.ParentList = null;
            }

            _list.Clear();

            // When a diagnosis was selected, passing null drops the event subscription on it,
            // raises SelectedDiagnosisChanged and sets CurrentStep to null.
            SetSelectedDiagnosis(null);

            ClearSuspectsAndStatus();
        }

        private void ClearSuspectsAndStatus()
        {
            GroupItemStatuses.ClearLists();
            GroupSuspectedFailures.Clear();

            SelectedItemStatuses.ClearLists();
            SelectedSuspectedFailures.Clear();
        }

        public void SetToPrimaryDiagnoses(List<DiagnosticProcedureDiagnosis> primaryDiagnoses )
        {
            // Every call replaces the whole content; a null list leaves the collection empty with
            // no selection.
            ClearList();

            if (primaryDiagnoses == null)
            {
                return;
            }

            foreach(DiagnosticProcedureDiagnosis diagnosis in primaryDiagnoses)
            {
                AddDiagnosis(diagnosis);
            }
        }

        public void SetToDiagnosticProcedure(DiagnosticProcedureDiagnosis diagnosis)
        {
            ClearList();

            if (diagnosis.DiagnosticProcedure == null)
            {
                return;
            }

            // With independent procedures each independent diagnosis is added and none is
            // selected, because ClearList has just reset the selection; otherwise the single
            // diagnosis is added and becomes the selection.
            if (diagnosis.DiagnosticProcedure.IsIndependentProcedures)
            {
                foreach (IndependentProcedureDiagnosis independentDiagnosis in diagnosis.IndependentDiagnosis)
                {
                    AddDiagnosis(independentDiagnosis);
                }
            }
            else
            {
                AddDiagnosis(diagnosis);

                SetSelectedDiagnosis(diagnosis);
            }
        }

        private void AddDiagnosis(AbstractDiagnosis diagnosis)
        {
            diagnosis.ParentList = this;

            _list.Add(diagnosis);

            // Item statuses are merged only when present, while suspected failures are always
            // passed to the group set.
            if (diagnosis.ItemStatuses != null)
            {
                GroupItemStatuses.AddStatuses(diagnosis.ItemStatuses);
            }

            GroupSuspectedFailures.AddSuspectedFailures(diagnosis.SuspectedFailures);

           
        }

        /// <summary>
        /// Chooses the diagnosis to select from the diagnoses' current steps. The first diagnosis
        /// is taken, and while its step is not a ChildStep each next diagnosis replaces it. After
        /// that, diagnoses with no step or at a maintenance procedure are skipped, a
        /// non-maintenance step replaces a maintenance one, and otherwise only a Test or
        /// DiagnosticProcedure child step with a strictly higher step probability wins. Example:
        /// chances 0.3, 0.5 and 0.5 select the second diagnosis, since a tie keeps the earlier one.
        /// An empty list changes nothing.
        /// </summary>
        private void AutoSelectGroupProcedure(TestResults results)
        {
            if (_list.Count == 0)
            {
                return;
            }

            AbstractDiagnosis selectedDiagnosis = null;
            ChildStep childStep = null;
            double stepChance = 0.0;
            ProjectData design = null;
            foreach (AbstractDiagnosis testDiagnosis in _list)
            {
                // The design comes from the first diagnosis whose procedure has a parent strategy
                // with a design, and is then reused for every later probability.
                if (design == null)
                {
                    design = testDiagnosis.Procedure.ParentStrategy?.Design;
                }

                if (selectedDiagnosis == null || childStep == null)
                {
                    selectedDiagnosis = testDiagnosis;
                    childStep = testDiagnosis.CurrentStep as ChildStep;
                    childStep?.GetStepProbability(results, design, ref stepChance);
                    continue;
                }

                if (testDiagnosis.CurrentStep == null || testDiagnosis.CurrentStep.Execution.ExecutionType == ExecutionType.MaintenanceProcedure)
                {
                    continue;
                }

                if (childStep.Execution.ExecutionType == ExecutionType.MaintenanceProcedure && testDiagnosis.CurrentStep != null && testDiagnosis.CurrentStep.Execution.ExecutionType != ExecutionType.MaintenanceProcedure)
                {
                    selectedDiagnosis = testDiagnosis;
                    childStep = testDiagnosis.CurrentStep as ChildStep;
                    childStep?.GetStepProbability(results, design, ref stepChance);
                    continue;
                }
                
                if (!(testDiagnosis.CurrentStep is ChildStep testChildStep) || !(testChildStep.Execution.ExecutionType == ExecutionType.Test || testChildStep.Execution.ExecutionType == ExecutionType.DiagnosticProcedure))
                {
                    continue;
                }

                double testStepChance = 0.0;
                testChildStep.GetStepProbability(results, design, ref testStepChance);

                if (testStepChance <= stepChance)
                {
                    continue;
                }

                selectedDiagnosis = testDiagnosis;
                childStep = testDiagnosis.CurrentStep as ChildStep;
                stepChance = testStepChance;
            }

            SetSelectedDiagnosis(selectedDiagnosis);
        }

        internal void SetSelectedDiagnosis(AbstractDiagnosis diagnosis)
        {
            // The same-reference check keeps a reselection from raising SelectedDiagnosisChanged
            // or subscribing the handler twice.
            if (_selectedDiagnosis == diagnosis) return;

            if (_selectedDiagnosis != null)
            {
                _selectedDiagnosis.CurrentStepChanged -= SelectedDiagnosis_CurrentStepChanged;
            }
          
            _selectedDiagnosis = diagnosis;

            if (_selectedDiagnosis != null)
            {
                _selectedDiagnosis.CurrentStepChanged += SelectedDiagnosis_CurrentStepChanged;
            }

            // SelectedDiagnosisChanged is raised before CurrentStep is updated, so its handlers
            // still read the previous CurrentStep.
            OnSelectedDiagnosisChanged(EventArgs.Empty);

            CurrentStep = _selectedDiagnosis?.CurrentStep;
        }

        /// <summary>
        /// Keeps CurrentStep matched to whatever step the selected diagnosis moves to.
        /// </summary>
        private void SelectedDiagnosis_CurrentStepChanged(object sender, CurrentStepChangedArgs e)
        {
            CurrentStep = _selectedDiagnosis?.CurrentStep;
        }

        #region IEnumerable Members

        /// <summary>
        /// All three enumerators walk the backing list directly, so adding or clearing diagnoses
        /// during a loop makes List&lt;T&gt; throw InvalidOperationException.
        /// </summary>
        System.Collections.Generic.IEnumerator<AbstractDiagnosis> System.Collections.Generic.IEnumerable<AbstractDiagnosis>.GetEnumerator()
        {
            return _list.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return _list.GetEnumerator();
        }

        public System.Collections.Generic.IEnumerator<AbstractDiagnosis> GetEnumerator()
        {
            return _list.GetEnumerator();
        }

        #endregion IEnumerable Members

    }
}
