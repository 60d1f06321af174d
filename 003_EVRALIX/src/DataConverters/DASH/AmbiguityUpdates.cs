/*
 * Decides, for one diagnostic step, whether the DASH output gets a node that sets or a node that
 * removes the ambiguity group of suspected design items, and adds that node to a subfunction.
 * AddUpdateAmbiguityNodes is the entry point: it reads a fault code from the step's detection test
 * and then calls CalculateSuspectedFailures. That calculation walks the step tree through the
 * FillSuspectedFailuresFrom* methods, which recurse over test, maintenance procedure and
 * diagnostic procedure steps. These methods share state through the instance lists: each
 * maintenance procedure reached adds its actions' design items to CalculationSuspects, and the
 * calculation copies that list into the SET and REMOVE lists before clearing it.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using EVRALIX.Project;
using EVRALIX.Project.IDs;
using EVRALIX.Project.Types;
using EVRALIX.Project.Design;
using EVRALIX.Project.Maintenance;
using EVRALIX.Project.Tests;
using EVRALIX.Project.Diagnostics;
using EVRALIX.Collections;
using EVRALIX.DataConverters.DASH.eXpressML;

namespace EVRALIX.DataConverters.DASH
{
    public class AmbiguityUpdates
    {
        /// <summary>
        /// A utility class that encapsulates all of the dustractive ambiguity set update
        /// processing functionality.
        /// </summary>
        public AmbiguityUpdates(DASHConverter2 converter)
        {
            // The three suspect lists are created once here and reused by later calls; each
            // calculation clears them at its start rather than recreating them.
            CalculationSuspects = new SortedIntList();
            RemoveAmbiguitySuspects = new SortedIntList();
            SetAmbiguitySuspects = new SortedIntList();

            CalculationFaultGroups = new SortedIIDListBase<DASHFaultGroup>();
            AddFaultGroups = new SortedIIDListBase<DASHFaultGroup>();
            RemoveFaultGroups = new SortedIIDListBase<DASHFaultGroup>();

            Converter = converter;
            // Design is null whenever converter is null, and the methods that read Design or
            // Converter return early in that case.
            Design = converter?.Design;
        }

        #region Public Properties

       
        /// <summary>
        /// List of the design item IDs of the current suspects in use during the 
        /// calculation of SET and REMOVE destructive ambiguity group suspects.
        /// </summary>
        public SortedIntList CalculationSuspects { get; private set; }

        /// <summary>
        /// List of the design item IDs of the suspects that are calculated to be added to the SET ambiguity group.
        /// </summary>
        public SortedIntList SetAmbiguitySuspects { get; private set; }

        /// <summary>
        /// List of the design item IDs of the suspects that are calculated to be removed from the SET Ambiguity group.
        /// </summary>
        public SortedIntList RemoveAmbiguitySuspects { get; private set; }

        /// <summary>
        /// List of calculated maintenance fault code groups used when calculating the Ambiguity Grouop suspects.
        /// </summary>
        public SortedIIDListBase<DASHFaultGroup> CalculationFaultGroups { get; private set; }

        /// <summary>
        /// List of calculated maintenance fault code groups to be added to the SET Ambiguity group.
        /// </summary>
        public SortedIIDListBase<DASHFaultGroup> AddFaultGroups { get; private set; }

        /// <summary>
        /// List of calculated maintenance fault code groups to be removed from the SET Ambiguity group.
        /// </summary>
        public SortedIIDListBase<DASHFaultGroup> RemoveFaultGroups { get; private set; }

        /// <summary>
        /// Reference to the current converter being used.
        /// </summary>
        public DASHConverter2 Converter { get; private set; }

        /// <summary>
        /// Reference to the current ProjectData design file in use.
        /// </summary>
        public ProjectData Design { get; private set; }
        #endregion


        /// <summary>
        /// Private method used to calculate a list of possible fault suspects to ad and remove from the currently in use SET and REMOVE ambiguity groups.
        /// </summary>
        private bool CalculateSuspectedFailures(DiagnosticStep step)
        {
            // Clearing first makes every call start from empty lists, so a result never carries
            // suspects over from an earlier step.
            CalculationSuspects.Clear();
            SetAmbiguitySuspects.Clear();
            RemoveAmbiguitySuspects.Clear();

            int maintenanceCount = 0;
            // A detection test step yields no suspects, and the method returns false with all
            // three lists empty.
            if (step.IsDetectionTest)
            {
                return false;
            }

            // Suspects reachable from this step become the SET candidates; CalculationSuspects is
            // then cleared so that it can collect the sibling branches separately.
            FillSuspectedFailuresFromStep(step, ref maintenanceCount);
            SetAmbiguitySuspects.AddSortedList(CalculationSuspects);
            CalculationSuspects.Clear();

            // nextStep is the step that leads into this one. When it is missing or is a detection
            // test, the REMOVE list stays empty and only the SET candidates remain.
            DiagnosticStep nextStep = step.PriorStep?.GetDiagnosticStep();
            if ((nextStep == null) || (nextStep.IsDetectionTest))
            {
                return false;
            }
            int maintenanceCount1 = 0;

            // Collect suspects from the prior step's other fail branches and from its pass branch,
            // skipping the branch that is this step so its suspects are not gathered a second
            // time.
            foreach (AbstractStep abStep in nextStep.NextFailSteps)
            {
                if (abStep.GetDiagnosticStep() != step)
                {
                    FillSuspectedFailuresFromStep(abStep, ref maintenanceCount1);
                }
            }

            if (nextStep.NextPassStep != step)
            {
                FillSuspectedFailuresFromStep(nextStep.NextPassStep, ref maintenanceCount1);
            }

            // REMOVE first holds the SET candidates merged with the sibling suspects. If that
            // merge leaves it equal to the SET list, the siblings add nothing, and the method
            // returns true, which the caller treats as no update.
            RemoveAmbiguitySuspects.AddSortedList(SetAmbiguitySuspects);
            RemoveAmbiguitySuspects.AddSortedList(CalculationSuspects);
            if (SetAmbiguitySuspects.Equals(RemoveAmbiguitySuspects))
            {
                return true;
            }

            // Otherwise the SET candidates are taken out, so REMOVE keeps only suspects found in
            // sibling branches. Example: this step reaches items 1 and 2 and the siblings reach
            // item 3; REMOVE becomes 1,2,3, then just 3, and the result is false.
            foreach (int num in SetAmbiguitySuspects)
            {
                RemoveAmbiguitySuspects.Remove(num);
            }

            return false;            
        }

        /// <summary>
        /// Method used to aggregate suspects for a given step, until there is no method to execute on a step.
        /// Recursive Method
        /// </summary>
        protected void FillSuspectedFailuresFromStep(AbstractStep step, ref int maintenanceCount)
        {
            // A null step, or a step with no execution, ends the walk along that branch. End steps
            // and any other execution types add nothing.
            if ((step == null) || (step.Execution == null))
            {
                return;
            }
            switch (step.Execution.ExecutionType)
            {
                case ExecutionType.Test:
                    FillSuspectedFailuresFromTestStep(step, ref maintenanceCount);
                    return;

                case ExecutionType.MaintenanceProcedure:
                    FillSuspectedFailuresFromMaintenanceStep(step, ref maintenanceCount);
                    return;

                case ExecutionType.DiagnosticProcedure:
                    FillSuspectedFailuresFromProcedureStep(step, ref maintenanceCount);
                    return;
                default:
                    return;
            }
        }

        /// <summary>
        /// Method that looks for next pass and fail steps to process.
        /// Recursive Method
        /// </summary>
        protected void FillSuspectedFailuresFromTestStep(AbstractStep step, ref int maintenanceCount)
        {
            // The pass branch is walked first and then every fail branch, so all steps below a
            // test feed the same lists.
            this.FillSuspectedFailuresFromStep(step.NextPassStep, ref maintenanceCount);
            if (step.NextFailSteps.Count == 1)
            {
                this.FillSuspectedFailuresFromStep(step.NextFailSteps[0], ref maintenanceCount);
                return;
            }
            if (step.NextFailSteps.Count > 1)
            {
                foreach (DiagnosticStep currentStep in step.NextFailSteps.Cast<DiagnosticStep>())
                {
                    this.FillSuspectedFailuresFromStep(currentStep, ref maintenanceCount);
                }
            }
        }

        /// <summary>
        /// Method to fill list of suspects with items of a maintenance procedure step
        /// </summary>
        protected void FillSuspectedFailuresFromMaintenanceStep(AbstractStep currentStep, ref int maintenanceCount)
        {
            // Only a MaintenanceProcedureExecution is handled here; any other execution adds
            // nothing.
            MaintenanceProcedureExecution execution = currentStep.Execution as MaintenanceProcedureExecution;
            if (execution == null)
            {
                return;
            }

            // The counter is incremented before the design check, so a maintenance step is counted
            // even when its procedure cannot be looked up.
            maintenanceCount++;

            if (Design == null || Converter == null)
                return;

            MaintenanceProcedure ma = Design.FindMaintenanceProcedureByID(execution.ID);
            SuspectUpdateSettings setting = Converter.SuspectUpdateSettings;

            if (ma != null)
            {
                MaintenanceActionCollection actions = ma.Actions;

                DASHFaultGroup faultGroup = null;
                // Suppose the settings name a fault code attribute and the procedure has a
                // non-blank value for it. Then a fault group named by that value is recorded, and
                // it receives the same design items that go into CalculationSuspects.
                if (!String.IsNullOrWhiteSpace(setting.FaultCodeAttribute))
                {
                    Attr attr = ma.Attributes.FindAttibuteByName(setting.FaultCodeAttribute);
                    if (attr != null)
                    {
                        String attrValue = attr.ToString();
                        if (!String.IsNullOrWhiteSpace(attrValue))
                        {
                            faultGroup = new DASHFaultGroup() { Name = attrValue };
                            CalculationFaultGroups.Add(faultGroup);
                        }
                    }
                }

                if (actions != null)
                {
                    // Actions are visited from last to first. Each action's design item goes into
                    // the suspects and, when a fault group was created, into that group too.
                    for (int i = actions.Count; --i >= 0;)
                    {
                        MaintenanceAction action = actions[i];

                        CalculationSuspects.Add(action.DesignItem);
                        if (faultGroup != null)
                        {
                            faultGroup.Suspects.Add(action.DesignItem);
                        }
                    }
                }

            }

        }

        /// <summary>
        /// Method to fill the list of suspects with items of a diagnostic procedure.
        /// </summary>
        protected void FillSuspectedFailuresFromProcedureStep(AbstractStep currentStep, ref int maintenanceCount)
        {
            // A diagnostic procedure is expanded into its detection steps. Test steps contribute
            // only through their fail branches, nested procedures recurse, and maintenance steps
            // add their items directly.
            DiagnosticProcedureExecution execution = (DiagnosticProcedureExecution)currentStep.Execution;
            if (execution == null)
            {
                return;
            };

            DiagnosticProcedure detectionProcedure = execution.Procedure;
            if (detectionProcedure == null)
            {
                return;
            }

            foreach (AbstractStep step in detectionProcedure.DetectionSteps)
            {
                switch (step.Execution.ExecutionType)
                {
                    case ExecutionType.Test:
                        foreach (AbstractStep step2 in step.NextFailSteps)
                        {
                            FillSuspectedFailuresFromStep(step2, ref maintenanceCount);
                        }
                        break;

                    case ExecutionType.DiagnosticProcedure:
                        FillSuspectedFailuresFromProcedureStep(step, ref maintenanceCount);
                        break;

                    case ExecutionType.MaintenanceProcedure:
                        FillSuspectedFailuresFromMaintenanceStep(step, ref maintenanceCount);
                        break;

                    case ExecutionType.End:
                        break;

                    default:
                        break;
                }
            }
            // After the procedure's own steps, the walk continues from the procedure step's pass
            // branch, but only when that branch is a DiagnosticStep.
            DiagnosticStep nextStep = currentStep.NextPassStep as DiagnosticStep;
            if (nextStep != null)
            {
                FillSuspectedFailuresFromStep(nextStep, ref maintenanceCount);
            }
        }

        /// <summary>
        /// Method to add or remove ambiguity nodes from the diagnostics at the given diagnostic step, within the give known subfunction.
        /// </summary>
        public void AddUpdateAmbiguityNodes(DASH_Subfunction subfunction, DiagnosticStep step, ref PathNode nextPathNode)
        {
            // No node is added when there is no design or converter, no step, or a detection test
            // step.
            if( Design == null || Converter == null)
                return;

            TestCollection tests = Design.Tests;

            if (step == null)
            {
                return;
            }
            if (step.IsDetectionTest)
            {
                return;
            }


            // The fault code stays empty unless the detection step's test carries the attribute
            // named in the settings.
            String faultCode = string.Empty;

            Test test = null;
            // The test is found in one of two ways. For a test execution, it is the execution's
            // Test, or else a lookup by TestID. For a diagnostic procedure execution, it is the
            // procedure's Test, or else a lookup by its TestID, using -1 when there is no
            // procedure.
            TestExecution execution = ((step.GetDetectionStep() != null) ? step.GetDetectionStep().Execution : null) as TestExecution;
            if (execution != null)
            {
                test = execution.Test;
                if (test == null)
                {
                    test = tests.FindTestByID(execution.TestID);
                }
            }
            else
            {
                DiagnosticStep detStep = step.GetDetectionStep();
                DiagnosticProcedureExecution detExec = (detStep == null ? null : detStep.Execution) as DiagnosticProcedureExecution;
                if (detExec != null)
                {
                    test = (detExec.Procedure == null ? null : detExec.Procedure.Test);
                    if (test == null)
                    {
                        test = tests.FindTestByID((detExec.Procedure == null) ? -1 : detExec.Procedure.TestID);
                    }
                }
            }
            
            SuspectUpdateSettings dashSettings = Converter.SuspectUpdateSettings;
            if ((test != null) && (Converter != null) && !string.IsNullOrWhiteSpace(dashSettings.FaultCodeAttribute))
            {
                Attr attr = test.Attributes.FindAttibuteByName(dashSettings.FaultCodeAttribute);
                if ( attr != null)
                {
                    faultCode = attr.ToString();
                }
            }
            
            // A true result means the sibling branches hold no suspects beyond this step's own,
            // and no node is added.
            bool setAmbiguitUpdate = CalculateSuspectedFailures(step);
            List<String> updateSuspectsList = new List<String>();
            // A REMOVE node is written when both lists are non-empty and REMOVE is shorter than
            // SET. Otherwise a SET node is written when SET is non-empty, and failing that a
            // REMOVE node when only REMOVE has items. Example: SET 1,2,3 with REMOVE 4 gives a
            // REMOVE node for item 4; SET 1 with REMOVE 4,5 gives a SET node for item 1.
            if (!setAmbiguitUpdate)
            {
                if (SetAmbiguitySuspects.Count > 0)
                {
                    if (RemoveAmbiguitySuspects.Count > 0)
                    {
                        if (RemoveAmbiguitySuspects.Count < SetAmbiguitySuspects.Count)
                        {
                            // IDs are turned into item names, and IDs with no matching item are
                            // dropped. The names are sorted before the node is added.
                            foreach (int num in RemoveAmbiguitySuspects)
                            {
                                Item item = Design.Items.Find(num);
                                if (item != null)
                                {
                                    updateSuspectsList.Add(item.Name);
                                }
                            }
                            updateSuspectsList.Sort(EVRALIX.Utility.StringUtil.PartialCompare);
                            RemoveAmbiguityNode.AddNewToSubfunction(subfunction, updateSuspectsList, faultCode, ref nextPathNode);
                            return;
                        }
                    }
                    foreach (int num in SetAmbiguitySuspects)
                    {
                        Item item = Design.Items.Find(num);
                        if (item != null)
                        {
                            updateSuspectsList.Add(item.Name);
                        }
                    }
                    updateSuspectsList.Sort(EVRALIX.Utility.StringUtil.PartialCompare);
                    SetAmbiguityNode.AddNewToSubfunction(subfunction, updateSuspectsList, faultCode, ref nextPathNode);
                    return;
                }
                else if (RemoveAmbiguitySuspects.Count > 0)
                {
                    foreach (int num in RemoveAmbiguitySuspects)
                    {
                        Item item = Design.Items.Find(num);
                        if (item != null)
                        {
                            updateSuspectsList.Add(item.Name);
                        }
                    }
                    updateSuspectsList.Sort(EVRALIX.Utility.StringUtil.PartialCompare);
                    RemoveAmbiguityNode.AddNewToSubfunction(subfunction, updateSuspectsList, faultCode, ref nextPathNode);
                    return;
                }
            }
        }

        /// <summary>
        /// Fault group built from a maintenance procedure's fault code attribute value. Suspects
        /// holds the design item IDs of that procedure's actions, and ID comes from the IID
        /// interface and is not assigned in this class.
        /// </summary>
        public class DASHFaultGroup : IID
        {
            #region IID Implementation Code
            public int ID { get; set; }
            #endregion

            public String Name { get; set; } = string.Empty;
            public SortedIntList Suspects = new SortedIntList();
        }

    }
}
