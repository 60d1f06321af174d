/*
 * Works out which design items a DASH diagnostic step should mark as suspects or clear, and emits
 * the matching nodes into a shape list. CalculateSuspectedFailures first walks the steps reachable
 * from the given step to build the set lists. It then walks the prior step's other branches to
 * build the remove lists and subtracts the set entries from them. The Fill methods share the
 * Calculation lists as scratch space: they recurse through test, maintenance and diagnostic
 * procedure steps, adding each maintenance procedure's action items and a fault group.
 * AddUpdateAmbiguityNodes runs the calculation and appends fault code, ambiguity and commit nodes
 * after callingNode.
 */
using EVRALIX.Collections;
using EVRALIX.Project;
using EVRALIX.Project.Design;
using EVRALIX.Project.Diagnostics;
using EVRALIX.Project.Maintenance;
using EVRALIX.Project.Tests;
using EVRALIX.Project.Types;
using EVRALIX.Utility;
using System;
using System.Collections.Generic;

namespace EVRALIX.DataConverters.DASH.eXpressML
{
    public class DASH_Suspects
    {
        /// <summary>
        /// Scratch list the Fill methods add item IDs to; CalculateSuspectedFailures moves its
        /// content into the set or remove list after each walk.
        /// </summary>
        public SortedIntList CalculationSuspects { get; private set; }
        /// <summary>
        /// Items reached only from the prior step's other branches; every set suspect is removed
        /// from it.
        /// </summary>
        public SortedIntList RemoveAmbiguitySuspects { get; private set; }
        /// <summary>
        /// Items reachable from the current step.
        /// </summary>
        public SortedIntList SetAmbiguitySuspects { get; private set; }

        /// <summary>
        /// Scratch fault groups, moved into AddFaultGroups or RemoveFaultGroups in the same way as
        /// CalculationSuspects.
        /// </summary>
        public DASH_FaultGroupCollection CalculationFaultGroups { get; private set; }
        public DASH_FaultGroupCollection AddFaultGroups { get; private set; }
        public DASH_FaultGroupCollection RemoveFaultGroups { get; private set; }

        public DASHConverter2 Converter { get; private set; }
        public ProjectData Design { get; set; }

        public DASH_Suspects(DASHConverter2 converter, ProjectData design)
        {
            CalculationSuspects = [];
            RemoveAmbiguitySuspects = [];
            SetAmbiguitySuspects = [];

            CalculationFaultGroups = [];
            AddFaultGroups = [];
            RemoveFaultGroups = [];

            Converter = converter;
            Design = design;
        }

        public DASH_Suspects Clone()
        {
            // The clone gets its own lists, filled from this object's lists; Converter and Design
            // are shared.
            DASH_Suspects suspect = new DASH_Suspects(Converter, Design);

            suspect.CalculationSuspects.AddSortedList(CalculationSuspects);

            suspect.RemoveAmbiguitySuspects.AddSortedList(RemoveAmbiguitySuspects);

            suspect.SetAmbiguitySuspects.AddSortedList(SetAmbiguitySuspects);

            suspect.CalculationFaultGroups.AddRange(CalculationFaultGroups);

            suspect.AddFaultGroups.AddRange(AddFaultGroups);

            suspect.RemoveFaultGroups.AddRange(RemoveFaultGroups);

            return suspect;
        }

        /// <summary>
        /// cannot calculate ambiguity groups for detection test since the forward value is always the same
        /// </summary>
        /// <param name="step"></param>
        private bool CalculateSuspectedFailures(DiagnosticStep step)
        {
            // All six lists are reset before the detection-test check, so a detection test leaves
            // them empty and returns false.
            CalculationSuspects.Clear();

            SetAmbiguitySuspects.Clear();
            RemoveAmbiguitySuspects.Clear();

            CalculationFaultGroups.Clear();
            AddFaultGroups.Clear();
            RemoveFaultGroups.Clear();

            int maintenanceCount = 0;

            if (step.IsDetectionTest)
            {
                return false;
            }

            // First walk: everything reachable from this step becomes a set suspect, and its fault
            // groups become groups to add.
            FillSuspectedFailuresFromStep(step, ref maintenanceCount);

            SetAmbiguitySuspects.AddSortedList(CalculationSuspects);

            CalculationSuspects.Clear();

            AddFaultGroups.AddRange(CalculationFaultGroups);

            CalculationFaultGroups.Clear();

            // The second walk starts from the step before this one. Without a prior step, or when
            // the prior step is a detection test, only the set lists are filled.
            DiagnosticStep previousCacheStep = step.PriorStep?.GetDiagnosticStep();

            if (previousCacheStep == null || previousCacheStep.IsDetectionTest)
            {
                return false;
            }

            maintenanceCount = 0;

            //cycle through other fails in the case that they are in a different file
            foreach (AbstractStep fail in previousCacheStep.NextFailSteps)
            {
                // Skips the fail branch that leads to this step, so the walk covers only its
                // siblings.
                if (fail.GetDiagnosticStep() == step)
                {
                    continue;
                }

                FillSuspectedFailuresFromStep(fail, ref maintenanceCount);
            }

            // The pass branch counts as a sibling unless it is this step.
            if (previousCacheStep.NextPassStep != step)
            {
                FillSuspectedFailuresFromStep(previousCacheStep.NextPassStep, ref maintenanceCount);
            }

            RemoveFaultGroups.AddRange(CalculationFaultGroups);

            // Groups found in both walks are dropped from the remove list by ID.
            foreach (DASH_FaultGroup groups in AddFaultGroups)
            {
                RemoveFaultGroups.Remove(groups.ID);
            }

            // Example: if this step reaches items {4, 9} and the prior step's pass branch reaches
            // {2, 9}, the remove list ends as {2}. Item 9 stays suspected because this step still
            // reaches it.
            RemoveAmbiguitySuspects.AddSortedList(CalculationSuspects);

            foreach (int suspect in SetAmbiguitySuspects)
            {
                RemoveAmbiguitySuspects.Remove(suspect);
            }

            if (SetAmbiguitySuspects.Equals(RemoveAmbiguitySuspects))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Dispatches by execution type. A null step or execution, or any type other than the three
        /// listed, adds nothing.
        /// </summary>
        protected void FillSuspectedFailuresFromStep(AbstractStep step, ref int maintenanceCount)
        {
            if (step == null || step.Execution == null)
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
        /// Test Step
        /// </summary>
        /// <param name="step"></param>
        protected void FillSuspectedFailuresFromTestStep(AbstractStep step, ref int maintenanceCount)
        {
            // Follows the pass branch and then every fail branch, so all maintenance reachable
            // downstream is collected.
            FillSuspectedFailuresFromStep(step.NextPassStep, ref maintenanceCount);

            if (step.NextFailSteps.Count== 1)
            {
                FillSuspectedFailuresFromStep(step.NextFailSteps[0], ref maintenanceCount);
            }
            else if (step.NextFailSteps.Count > 1)
            {
                foreach (AbstractStep failStep in step.NextFailSteps)
                {
                    FillSuspectedFailuresFromStep(failStep, ref maintenanceCount);
                }
            }
        }

        /// <summary>
        /// Maintenance Dependency Step
        /// </summary>
        /// <param name="currentStep"></param>
        protected void FillSuspectedFailuresFromMaintenanceStep(AbstractStep currentStep, ref int maintenanceCount)
        {
            if (Converter == null || currentStep == null)
            {
                return;
            }

            // A step whose execution is not a maintenance procedure execution adds nothing.
            MaintenanceProcedureExecution execution = currentStep.Execution as MaintenanceProcedureExecution;

            if (execution == null)
            {
                return;
            }

            // The count goes up before the Design check, so the step is counted even when no
            // procedure can be looked up.
            maintenanceCount++;

            if (Design == null )
            {
                return;
            }

            MaintenanceProcedure maint = Design.FindMaintenanceProcedureByID(execution.ID);

            // An ID with no procedure in the design adds nothing.
            if (maint != null)
            {
                string faultCode = string.Empty;

                // The fault code stays empty when no fault code attribute name is configured. With
                // one configured, a missing or blank attribute falls back to the procedure name.
                if (!string.IsNullOrWhiteSpace(Converter.SuspectUpdateSettings.FaultCodeAttribute))
                {
                    Attr codeAttr = maint.Attributes.FindAttibuteByName(Converter.SuspectUpdateSettings.FaultCodeAttribute);

                    if (codeAttr != null)
                    {
                        faultCode = codeAttr.ToString();
                    }

                    if (string.IsNullOrWhiteSpace(faultCode))
                    {
                        faultCode = maint.Name;
                    }
                }

                DASH_FaultGroup faultGroup = new DASH_FaultGroup(maint.ID, faultCode);
                MaintenanceActionCollection collection = maint.Actions;

                if (collection != null)
                {

                    // Walks the actions from last to first, adding each action's design item to
                    // the scratch suspects and to this group.
                    for (int i = collection.Count; --i >= 0;)
                    {
                        MaintenanceAction maintAction = collection[i];

                        CalculationSuspects.Add(maintAction.DesignItem);
                        faultGroup.Suspects.Add(maintAction.DesignItem);

                    }
                }

                CalculationFaultGroups.Add(faultGroup);
            }
        }

        /// <summary>
        /// Subroutine Step
        /// </summary>
        /// <param name="currentStep"></param>
        protected void FillSuspectedFailuresFromProcedureStep(AbstractStep currentStep, ref int maintenanceCount)
        {
            // Handles a call into a diagnostic procedure. Only its detection steps are searched:
            // tests contribute their fail branches, nested procedures recurse, and maintenance
            // steps are read directly.
            DiagnosticProcedureExecution? currentExecution = currentStep.Execution as DiagnosticProcedureExecution;

            if (currentExecution is null)
            {
                return;
            }

            DiagnosticProcedure? procedure = currentExecution.Procedure;

            if (procedure is null)
            {
                return;
            }

            foreach (AbstractStep step in procedure.DetectionSteps )
            {
                ExecutionType execType = step.Execution.ExecutionType;

                switch (execType)
                {
                    case ExecutionType.Test:

                        // Only fail branches are followed here; a test's pass branch inside the
                        // procedure is not searched.
                        foreach (AbstractStep failStep in step.NextFailSteps)
                        {
                            FillSuspectedFailuresFromStep(failStep, ref maintenanceCount);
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
                }
            }

            // After the procedure, the walk continues on the pass step only if that step is a
            // DiagnosticStep.
            if (currentStep.NextPassStep is DiagnosticStep diagnosticStep)
            {
                FillSuspectedFailuresFromStep(diagnosticStep, ref maintenanceCount);
            }

            return;
        }

        /// <summary>
        /// Does nothing without Design, Converter or step, for detection tests, or when suspect
        /// updates are Manual. Otherwise it recomputes the lists for the step's diagnostic step and
        /// appends nodes.
        /// </summary>
        public void AddUpdateAmbiguityNodes(DASH_ShapeCollection localShapes, AbstractStep step, string faultCode, ref PathNode callingNode)
        {
            if (Design == null || Converter == null)
            {
                return;
            }

            _ = Design.Tests;

            if (step == null)
            {
                return;
            }

            // no detection tests
            if (step.IsDetectionTest)
            {
                return;
            }

            //Is the converter setting for suspect updates - none
            if (Converter.SuspectUpdateSettings.SuspectUpdates == SuspectUpdateType.Manual)
            {
                return;
            }

            DiagnosticStep diagnosticStep = step.GetDiagnosticStep();

            _ = CalculateSuspectedFailures(diagnosticStep);

            List<string> tmpList = [];

            // Set suspects take precedence: a remove ambiguity node is built only when there is
            // nothing to set.
            if (SetAmbiguitySuspects.Count > 0)
            {
                // Fault code nodes are emitted once per added group only when the prior step is a
                // detection test; each one uses its group's fault code, or the faultCode argument
                // when the group has none.
                if (step.PriorStep != null && step.PriorStep.IsDetectionTest)
                {
                    foreach (DASH_FaultGroup faultGroup in AddFaultGroups)
                    {
                        if (callingNode != null)
                        {
                            // Each node is numbered one past the current shape count and receives
                            // callingNode by ref, as do the later node constructors.
                            AddFaultCodesNode faultCodeNode = new AddFaultCodesNode(string.IsNullOrWhiteSpace(faultGroup.FaultCode) ? faultCode : faultGroup.FaultCode, localShapes.Count + 1, ref callingNode);

                            localShapes.Add(faultCodeNode);
                        }
                    }
                }

                // With FaultCodesOnly nothing further is added here, beyond any fault code nodes
                // already added.
                if (Converter.SuspectUpdateSettings.SuspectUpdates != SuspectUpdateType.FaultCodesOnly)
                {
                    foreach (int suspect in SetAmbiguitySuspects)
                    {
                        // Suspect IDs with no item in the design are skipped; the collected names
                        // are sorted with StringUtil.PartialCompare before the node is built.
                        Item item = Design.Items.Find(suspect);

                        if (item != null)
                        {
                            tmpList.Add(item.Name);
                        }
                    }

                    tmpList.Sort(StringUtil.PartialCompare);

                    if (callingNode != null)
                    {
                        SetAmbiguityNode ambigNode = new SetAmbiguityNode(tmpList, faultCode, localShapes.Count + 1, string.Empty, ref callingNode);

                        localShapes.Add(ambigNode);
                    }
                }
            }
            else if (RemoveAmbiguitySuspects.Count > 0)
            {
                foreach (int suspect in RemoveAmbiguitySuspects)
                {
                    Item item = Design.Items.Find(suspect);

                    if (item != null)
                    {
                        tmpList.Add(item.Name);
                    }
                }

                tmpList.Sort(StringUtil.PartialCompare);

                if (callingNode != null)
                {
                    RemoveAmbiguityNode ambigNode = new RemoveAmbiguityNode(tmpList, faultCode, localShapes.Count + 1, string.Empty, ref callingNode);

                    localShapes.Add(ambigNode);
                }
            }

            // A commit node is appended whenever callingNode is non-null, even when no suspect was
            // set or removed.
            if (callingNode != null)
            {
                CommitActionsNode actionNode = new CommitActionsNode(localShapes.Count + 1, ref callingNode);

                localShapes.Add(actionNode);
            }
        }
    }
}
