using EVRALIX.Project.Diagnostics;
using EVRALIX.Serialization;
using EVRALIX.Xml;
using System;
using System.Collections.Generic;

namespace EVRALIX.Project.Scripting
{
    /// <summary>
    /// Groups scripts into four collections by target kind. A change in any of them sets this
    /// object's UpdateRequired.
    /// </summary>
    public class Script : IDSISerializer, IXmlReader, IDisposable
    {
        /// <summary>
        /// Written first by Write. Read reads this value and discards it.
        /// </summary>
        private static short FILEVER = 100;

        protected bool updateRequired;
        /// <summary>
        /// Signified that the collection has changed state.
        /// </summary>
        public event EventHandler UpdateStateChanged;
        /// <summary>
        /// Signified that the collection has changed state.
        /// </summary>
        private void OnUpdateStateChanged(EventArgs e)
        {
            if (UpdateStateChanged != null)
                UpdateStateChanged(this, e);
        }

        /// <summary>
        /// Gets or sets the updateRequired flag.
        /// If the updateRequired flag is false, setting the flag to true will trigger
        /// the function that determines if the test is valid or not.
        /// </summary>
        public bool UpdateRequired
        {
            get => updateRequired;
            set
            {
                if (updateRequired != value)
                {
                    updateRequired = value;

                    OnUpdateStateChanged(EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Resets the updateRequired flag.
        /// </summary>
        public void ResetUpdateRequired()
        {
            // Clears the flag without raising UpdateStateChanged. Of the four collections, only
            // StepScripts is reset here.
            updateRequired = false;
            StepScripts.ResetUpdateRequired();
        }

        /// <summary>
        /// The setters are private, so the collections subscribed in the constructor are the same
        /// ones unsubscribed in Dispose.
        /// </summary>
        public ObjectScriptCollection StepScripts {get; private set;}               = new();

        public ObjectScriptCollection TestScripts { get; private set; }             = new();

        public ObjectScriptCollection ObjectScripts { get; private set; }           = new();

        public ObjectScriptCollection EquivalentStepScripts { get; private set; }   = new();

        public Script()
        {
            // One handler serves all four collections.
            StepScripts.UpdateStateChanged += new EventHandler(StepScripts_UpdateStateChanged);
            TestScripts.UpdateStateChanged += new EventHandler(StepScripts_UpdateStateChanged);
            ObjectScripts.UpdateStateChanged += new EventHandler(StepScripts_UpdateStateChanged);
            EquivalentStepScripts.UpdateStateChanged += new EventHandler(StepScripts_UpdateStateChanged);
        }

        private void StepScripts_UpdateStateChanged(object sender, EventArgs e)
        {
            UpdateRequired = true;
        }

        #region IDisposable Members

        public void Dispose()
        {
            Dispose(true);

            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Only unsubscribes; the collections themselves are not disposed. A new delegate matches
        /// the stored one because delegates compare by target and method.
        /// </summary>
        protected void Dispose(bool disposing)
        {
            if (disposing)
            {
                StepScripts.UpdateStateChanged -= new EventHandler(StepScripts_UpdateStateChanged);
                TestScripts.UpdateStateChanged -= new EventHandler(StepScripts_UpdateStateChanged);
                ObjectScripts.UpdateStateChanged -= new EventHandler(StepScripts_UpdateStateChanged);
                EquivalentStepScripts.UpdateStateChanged -= new EventHandler(StepScripts_UpdateStateChanged);
            }
        }

        #endregion

        #region IDSISerializer Members

        public void Read(ProjectReader reader)
        {
            _ = reader.ReadInt16(); // file version

            // Must follow the same order as Write: version, StepScripts, TestScripts,
            // ObjectScripts, then EquivalentStepScripts.
            StepScripts.Read(reader);
            TestScripts.Read(reader);
            ObjectScripts.Read(reader);
            EquivalentStepScripts.Read(reader);
        }

        public int Write(ProjectWriter writer)
        {
            writer.Write(FILEVER);
            int wroteCount = StepScripts.Write(writer);
            wroteCount += TestScripts.Write(writer);
            wroteCount += ObjectScripts.Write(writer);
            wroteCount += EquivalentStepScripts.Write(writer);

            // Adds the four collection sizes plus 2. Four empty collections give 4 × 6 + 2 = 26.
            return wroteCount + 2; // 2 bytes for file version
        }

        #endregion

        #region IXmlReader Members

        /// <summary>
        /// Returns false for every node, so nothing is imported from XML here.
        /// </summary>
        public bool Import(MlReader reader, string NodeName)
        {
            /*
            * NodeName will always be "Script" since this is used in
            * the context of "ReadClassData<Script>" and it reads the
            * node name of <Script> which is "Script".
            */

            return false;
        }
#endregion

        /// <summary>
        /// Sets object references after the design has been fully loaded.
        /// 
        /// NOTE: need to wait till after CTA, Feedback, and other things have been loaded
        /// perhaps fire this off after ctadependency has finished loading.
        /// </summary>
        /// <param name="design"></param>
        public void PopulateScripts(ProjectData design)
        {
            // do this backwards because we may be removing scripts in the loop
            int i = StepScripts.Count;
            // The step pass walks StepScripts, the test pass TestScripts, the object pass ObjectScripts
            // and the fault-group pass EquivalentStepScripts. StepScripts.RemoveAt goes through Remove, so each
            // removal raises CollectionChanged and sets UpdateRequired.
            while (--i >= 0)
            {
                ObjectScript script = StepScripts[i];
                // skip bad scripts
                // NOTE: Empty scripts are ok, it just makes no effect, no reason to protect against that
                if (script.ScriptAction == null || script.ScriptObjectIDs.Count == 0)
                {
                    StepScripts.RemoveAt(i);
                    continue;
                }

                // Procedure scripts use ParentObjectID as the strategy ID. Unmatched IDs are
                // removed walking backwards so none is skipped.
                if (script.ObjectType == ScriptObjectType.DiagnosticProcedure)
                {
                    DiagnosticStrategy strat = design.DiagnosticStrategies.Find(strat => strat.ID == script.ParentObjectID);
                    if (strat == null)
                    {
                        // remove this script (collection) from list
                        StepScripts.RemoveAt(i);
                        continue;
                    }

                    int j = script.ScriptObjectIDs.Count;
                    while (--j >= 0)
                    {
                        int procID = script.ScriptObjectIDs[j];
                        DiagnosticProcedure proc = strat.DiagnosticProcedures.Find(proc => proc.ID == procID);

                        if (proc == null)
                        {
                            // remove this ID from list
                            script.ScriptObjectIDs.RemoveAt(j);
                            continue;
                        }

                        // add this script to the procedure's reference
                        proc.Scripts.Add(script);

                        // add this procedure to the script's reference
                        script.ScriptObjects.Add(proc);
                    }
                    if (script.ScriptObjectIDs.Count == 0)
                    {
                        // remove this script (collection) from list
                        StepScripts.RemoveAt(i);
                    }
                }
                else if (script.ObjectType != ScriptObjectType.IndependentProcedure)
                {
                    DiagnosticStrategy strat = design.DiagnosticStrategies.Find(strat => strat.ID == script.ParentParentID);
                    if (strat == null)
                    {
                        // remove this script (collection) from list
                        StepScripts.RemoveAt(i);
                        continue;
                    }
                    DiagnosticProcedure proc = strat.DiagnosticProcedures.Find(proc => proc.ID == script.ParentObjectID);
                    if (proc == null)
                    {
                        // remove this script (collection) from list
                        StepScripts.RemoveAt(i);
                        continue;
                    }

                    foreach (int stepId in script.ScriptObjectIDs)
                    {
                        // A step ID with no match links the script to the procedure instead, and
                        // the script is kept.
                        AbstractStep step = proc.DiagnosticSteps.Find.Invoke(stepId);
                        if (step == null)
                        {
                            proc.Scripts.Add(script);
                            continue;
                        }

                        // add this step to the script's reference
                        script.ScriptObjects.Add(step);

                        // add this script to the step's reference
                        step.Scripts.Add(script);
                    }
                }
            }

            {
                // TestScripts entries are tried against tests and ObjectScripts entries against
                // design objects. IDs that match nothing are skipped, and the script is
                // kept.
                i = TestScripts.Count;
                while ((--i) >= 0)
                {
                    ObjectScript script = TestScripts[i];
                    // skip bad scripts
                    // NOTE: Empty scripts are ok, it just makes no effect, no reason to protect against that
                    if (script.ScriptAction == null || script.ScriptObjectIDs.Count == 0)
                    {
                        TestScripts.RemoveAt(i);
                        continue;
                    }

                    foreach (int testId in script.ScriptObjectIDs)
                    {
                        Tests.Test test = design.Tests.FindTestByID(testId);
                        if (test == null)
                            continue;

                        // add this test to the script's reference
                        script.ScriptObjects.Add(test);

                        // add this script to the test's reference
                        test.Scripts.Add(script);
                    }
                }

                i = ObjectScripts.Count;
                while ((--i) >= 0)
                {
                    ObjectScript script = ObjectScripts[i];
                    // skip bad scripts
                    // NOTE: Empty scripts are ok, it just makes no effect, no reason to protect against that
                    if (script.ScriptAction == null || script.ScriptObjectIDs.Count == 0)
                    {
                        ObjectScripts.RemoveAt(i);
                        continue;
                    }

                    foreach (int objId in script.ScriptObjectIDs)
                    {
                        // Each ID is tried as an Item first, then as an ItemObject. An ID matching
                        // neither is ignored.
                        Design.Item item = design.Items.Find(objId);
                        if (item != null)
                        {
                            // add this item to the script's reference
                            script.ScriptObjects.Add(item);

                            // add this script to the item's reference
                            item.Scripts.Add(script);
                        }
                        else
                        {
                            Design.ItemObject itemObject = design.Objects.Find(objId);
                            if (itemObject != null)
                            {
                                script.ScriptObjects.Add(itemObject);
                                itemObject.Scripts.Add(script);
                            }
                        }
                    }
                }


                i = EquivalentStepScripts.Count;
                while ((--i) >= 0)
                {
                    ObjectScript script = EquivalentStepScripts[i];
                    // skip bad scripts
                    // NOTE: Empty scripts are ok, it just makes no effect, no reason to protect against that
                    if (script.ScriptAction == null || script.ScriptObjectIDs.Count == 0)
                    {
                        EquivalentStepScripts.RemoveAt(i);
                        continue;
                    }

                    // find the diagnostic strategy that the parent diagnostic procedure exists in
                    DiagnosticStrategy strat = design.DiagnosticStrategies.Find(strat => strat.ID == script.ParentParentID);
                    // A missing strategy or procedure leaves the script in place without links,
                    // whereas the step pass removes it.
                    if (strat == null)
                    {
                        continue;
                    }

                    // find the diagnostic procedure that the fault groups belong to
                    DiagnosticProcedure proc = strat.DiagnosticProcedures.Find(proc => proc.ID == script.ParentObjectID);
                    if (proc == null)
                    {
                        continue;
                    }

                    foreach (int stepId in script.ScriptObjectIDs)
                    {
                        Maintenance.FaultGroup faultGroup = proc.FaultGroups.Find(stepId);
                        if (faultGroup == null)
                            continue;

                        // add this fault group to the script's reference
                        script.ScriptObjects.Add(faultGroup);

                        // add this script to the fault group's reference
                        faultGroup.Scripts.Add(script);
                    }
                }

                // set description references in all diagnostic steps
                // so we can set commonly used fault group descriptions faster
                List<ObjectScript> scriptList = new List<ObjectScript>();
                // This pass has no exception handling, so errors from FindScriptsOfType reach the
                // caller. Fault groups do not fill steps left without a reference.
                foreach (DiagnosticStrategy strat in design.DiagnosticStrategies)
                {
                    foreach (DiagnosticProcedure proc in strat.DiagnosticProcedures)
                    {
                        foreach (AbstractStep step in proc.DiagnosticSteps)
                        {
                            scriptList.Clear();
                            if (step.Execution.ExecutionType == ExecutionType.MaintenanceProcedure)
                                step.FindScriptsOfType(proc, scriptList, design, ScriptActionType.FaultGroupDescriptionType);
                            else if (step.Execution.ExecutionType == ExecutionType.Test)
                            {
                                step.FindScriptsOfType(proc, scriptList, design, ScriptActionType.TestDescriptionType);
                            }
                            if (scriptList.Count > 0)
                                step.DescriptionTypeReference = scriptList[0].ScriptAction as DescriptionTypeAction;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Removes a script. If no objects exist for the script, remove the script from its collection also
        /// </summary>
        /// <param name="script">the script containing the object</param>
        /// <param name="scriptedObject">ScriptedObject to be removed from the script - included so we can deduce the proper collection should be updated</param>
        /// <param name="allObjects">if true, remove the script references from all objects</param>
        public void Remove(ObjectScript script, IScriptedObject scriptedObject, bool allObjects)
        {
            // clear reference to scripted object from script
            if (allObjects)
            {
                foreach (IScriptedObject scriptableObject in script.ScriptObjects)
                {
                    scriptableObject.Scripts.Remove(script);
                }
                script.ScriptObjects.Clear();
                script.ScriptObjectIDs.Clear();
            }
            else
            {
                scriptedObject.Scripts.Remove(script);
                script.RemoveScriptedObject(scriptedObject);
            }

            // The target collection is chosen from the type of scriptedObject, even when
            // allObjects is true. If no type matches, the script stays in its collection.
            if (script.ScriptObjects.Count == 0)
            {
                // clear reference to scripted object from script collection
                if (scriptedObject is ITroubleshootingProcedure || scriptedObject is AbstractStep)
                {
                    // Goes through ObjectScriptCollection.Remove, which raises CollectionChanged
                    // and sets UpdateRequired.
                    StepScripts.Remove(script);
                }
                else if (scriptedObject is Tests.Test)
                {
                    TestScripts.Remove(script);
                }
                else if (scriptedObject is Design.IItemObject)
                {
                    ObjectScripts.Remove(script);
                }
                else if (scriptedObject is Maintenance.FaultGroup)
                {
                    EquivalentStepScripts.Remove(script);
                }
            }
        }
    }
#pragma warning restore 1591
}
