/*
 * Provides extension methods on scripted objects for three jobs: attaching new scripts, finding
 * which script action of a given type applies to an object, and building attribute text for a
 * fault group display. The action lookup first checks the object's own scripts, then walks back
 * through prior diagnostic steps and applies each script's scope rule. The description builder
 * uses the object's diagnostic step to reach repair items, root functions and root failure modes
 * in the project design, and joins their named attribute values through one private helper.
 */
using System.Linq;
using System.Text;

using EVRALIX.Project.Design;
using EVRALIX.Project.Diagnostics;
using EVRALIX.Project.Types;

namespace EVRALIX.Project.Scripting
{
    /// <summary>
    /// Scripting extensions. 
    /// </summary>
    public static class IScriptedObjectExtensions
    {

        /// <summary>
        /// Only test-description and fault-group-description types create a script; any other type
        /// returns null and neither collection changes. The new script takes its ID from
        /// scripts.NextScriptID and is added both to the shared collection and to the object's own
        /// Scripts list.
        /// </summary>
        public static ObjectScript AddNewScriptOfType(this IScriptedObject scriptedObject, ObjectScriptCollection scripts, ScriptActionType type, DiagnosticProcedure parentProcedure)
        {
            ObjectScript newScript = null;

            switch (type)
            {
                case ScriptActionType.TestDescriptionType:
                    newScript = new ObjectScript(scripts.NextScriptID, scriptedObject, type, parentProcedure);
                    break;

                case ScriptActionType.FaultGroupDescriptionType:
                    newScript = new ObjectScript(scripts.NextScriptID, scriptedObject, type, parentProcedure);
                    break;
            }

            if (newScript != null)
            {
                scripts.Add(newScript);
                scriptedObject.Scripts.Add(newScript);
            }

            return newScript;
        }

        /// <summary>
        /// Find the fist object action of a given type.
        /// </summary>
        /// <param name="scriptedObject">The given scripted object.</param>
        public static ScriptAction FindFirstActionOfType(this IScriptedObject scriptedObject, ScriptActionType type)
        {
            ScriptAction foundAction;

            foreach (ObjectScript script in scriptedObject.Scripts)
            {
                // The object's own scripts apply unless their scope is OnlySucceeding, since that
                // scope covers only the steps after the one that owns the script.
                if (script.ScopeRule != ScriptScopeRule.OnlySucceeding && script.ScriptAction != null && script.ScriptAction.ScriptActionType == type)
                {
                    return script.ScriptAction;
                }
            }

            foundAction = null;

            if (scriptedObject is AbstractStep)
            {
                // searchingStep always holds the step just after the one being examined, so the
                // pass and fail checks below can tell which branch led back to it.
                AbstractStep searchingStep = scriptedObject as AbstractStep;

                // The walk stops at the first prior step that yields a match or at the start of
                // the chain. Within one step every script is still checked, so a later matching
                // script in that step replaces an earlier one.
                for (AbstractStep step = (scriptedObject as AbstractStep)?.PriorStep;
                     foundAction == null && step != null;
                     step = step.PriorStep)
                {

                    foreach (ObjectScript script in step.Scripts)
                    {
                        if ((script.ScriptAction == null) || (script.ScriptAction.ScriptActionType != type))
                        {
                            continue;
                        }

                        switch (script.ScopeRule)
                        {
                            // ThisNodeOnly and SpecifiedSteps scripts on a prior step never apply
                            // to a later step here.
                            case ScriptScopeRule.ThisNodeOnly:
                                break;

                            case ScriptScopeRule.SpecifiedSteps:
                                break;

                            case ScriptScopeRule.AllSucceeding:
                                foundAction = script.ScriptAction;
                                break;

                            case ScriptScopeRule.OnlySucceeding:
                                foundAction = script.ScriptAction;
                                break;

                            case ScriptScopeRule.PassingSteps:
                                // A PassingSteps script applies only if the chain reached its step
                                // through that step's pass branch, for example when the searching
                                // step is the prior step's NextPassStep.
                                if (searchingStep == step.NextPassStep)
                                {
                                    foundAction = script.ScriptAction;

                                }
                                break;

                            case ScriptScopeRule.FailingSteps:
                                // A FailingSteps script applies if the step we came from is any of
                                // the prior step's fail branches.
                                foreach (AbstractStep failingStep in step.NextFailSteps)
                                {
                                    if (searchingStep == failingStep)
                                    {
                                        foundAction = script.ScriptAction;
                                    }
                                }
                                break;
                        }
                    }

                    searchingStep = step;
                }
            }

            return foundAction;
        }


        /// <summary>
        /// Returns an empty string when either argument is null, when the info design is not a
        /// fault group design, when repair details are turned off, or when no diagnostic step can
        /// be found.
        /// </summary>
        public static string GetAttributeDescription(this IScriptedObject scriptedObject, ProjectData design, Info.InfoDesign infoDesign)
        {

            if (design == null ||infoDesign == null)
            {
                return string.Empty;
            }

            if (infoDesign is Info.FaultGroupInfoDesign faultgroupInfoDesign)
            {
                if (!faultgroupInfoDesign.DisplayRepairDetails)
                {
                    return string.Empty;
                }

                Diagnostics.AbstractStep diagnosticStep = null;

                // A fault group with locations is described through the diagnostic step of its
                // first location only.
                if (scriptedObject is Maintenance.FaultGroup faultgroup && faultgroup.HasLocations)
                {
                    diagnosticStep = faultgroup.Locations[0].DiagnosticStep;
                }
                else if (scriptedObject is Diagnostics.AbstractStep)
                {
                    diagnosticStep = scriptedObject as Diagnostics.AbstractStep;
                }

                if (!faultgroupInfoDesign.DisplayRepairDetails)
                {
                    return string.Empty;
                }

                if (diagnosticStep != null)
                {
                    var details = new StringBuilder();

                    if (faultgroupInfoDesign.DisplayItemDetails)
                    {
                        // Item details are added only when the named attribute template exists and
                        // belongs to items. The repair procedure is looked up by the step's
                        // execution ID, and each of its actions adds its item's attribute value.
                        ValueTemplate template = design.Attributes.FindtemplateByName(faultgroupInfoDesign.ItemAttribute);
                        if (template != null && template.Entity.IsItemAttribute())
                        {
                            Maintenance.MaintenanceProcedure repair = design.FindMaintenanceProcedureByID(diagnosticStep.Execution.ID);
                            if (repair != null)
                            {
                                // iterate our repair dataset.
                                foreach (Maintenance.MaintenanceAction repairAction in repair.Actions)
                                {
                                    // find item associated with our repair procedure.
                                    Design.Item repairItem = design.Items.Find(repairAction.DesignItem);

                                    // iterate item attributes
                                    if (repairItem != null)
                                    {
                                        AppendAttrDetails(details, repairItem.Attributes, faultgroupInfoDesign.ItemAttribute);
                                    }

                                }
                            }
                        }
                    }

                    if (faultgroupInfoDesign.DisplayRootFailureDetails)
                    {
                        ValueTemplate template = design.Attributes.FindtemplateByName(faultgroupInfoDesign.FailureAttribute);
                        if (template != null && template.Entity.IsFailureAttribute())
                        {
                            // Root failure details need the step's execution to be a maintenance
                            // procedure execution; any other execution type adds nothing.
                            var diagnosticExec = diagnosticStep.Execution as EVRALIX.Project.Diagnostics.MaintenanceProcedureExecution;

                            if (diagnosticExec != null)
                            {
                                // iterate root functions
                                foreach (int functionID in diagnosticExec.RootFunction_IDs)
                                {
                                    Design.Function function = design.Functions.Find(functionID);
                                    if (function != null)
                                    {
                                        AppendAttrDetails(details, function.Attributes, faultgroupInfoDesign.FailureAttribute);
                                    }
                                }

                                // iterate root failuremodes
                                foreach (int failuremodeID in diagnosticExec.RootFailureMode_IDs)
                                {
                                    Design.FailureMode failuremode = design.FailureModes.Find(failuremodeID);
                                    if (failuremode != null)
                                    {
                                        AppendAttrDetails(details, failuremode.Attributes, faultgroupInfoDesign.FailureAttribute);
                                    }
                                }

                            }
                        }
                    }
                    // Values come out in this order: repair items, then root functions, then root
                    // failure modes, one per line.
                    return details.ToString();
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Get named attribute details
        /// </summary>
        private static void AppendAttrDetails(StringBuilder details, AttributeCollection attributes, string attrName)
        {
            Attr attr = attributes.FindAttibuteByName(attrName);
            if (attr != null)
            {
                string details1 = attr.Value?.ToString();
                if (string.IsNullOrWhiteSpace(details1))
                {
                    return;
                }

                // The line break goes only between entries, so the values "A" then "B" give
                // "A\r\nB" with no leading or trailing break.
                if (details.Length > 0)
                {
                    details.Append("\r\n");
                }

                details.Append(details1);
            }
        }
    }
}
