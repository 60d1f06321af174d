using EVRALIX.Project.Diagnostics;
using EVRALIX.Project.Maintenance;
using EVRALIX.Serialization;
using EVRALIX.Project.Tests;
using EVRALIX.Xml;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace EVRALIX.Project.Scripting
{
#pragma warning disable 1591

    /// <summary>
    /// Holds scripts kept in ascending ID order. Add keeps that order and rejects duplicate IDs,
    /// but Insert and Import add the script where they are told, so after those calls the order
    /// depends on the caller.
    /// </summary>
    public class ObjectScriptCollection : IDSISerializer, IDisposable, IEnumerable<ObjectScript>, IXmlReader
    {
        public enum ScriptCollectionType
        {
            DiagnosticStep,
            Test,
            FaultGroup,
            Procedure,
        };

        /// <summary>
        /// Written first by Write. Read reads this value and discards it, so the layout is always
        /// read as Int16 version, Int32 count, then each script.
        /// </summary>
        private static short FILEVER = 100;
        protected readonly List<ObjectScript> objectScripts = new();     // all scripts, sorted by ID
        protected readonly IDScriptListCollection ScriptedObjects = new(); // all scripted objects, sorted by ID

        protected bool updateRequired;

        /// <summary>
        /// Signified that the collection has changed state.
        /// </summary>
        public event EventHandler UpdateStateChanged;

        /// <summary>
        /// Signified that the collection has changed state.
        /// </summary>
        protected void OnUpdateStateChanged(EventArgs e)
        {
            if (UpdateStateChanged != null)
                UpdateStateChanged(this, e);
        }

        public event EventHandler CollectionChanged;

        protected void OnCollectionChanged(EventArgs e)
        {
            if (CollectionChanged != null)
                CollectionChanged(this, e);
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
                // The event fires only when the value actually changes, so repeated sets to true
                // raise it once until the flag is cleared again.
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
            // Writes the field directly, so clearing the flag raises no UpdateStateChanged. Each
            // script's own flag is cleared as well.
            updateRequired = false;

            int i = objectScripts.Count;
            while (--i >= 0)
            {
                objectScripts[i].ResetUpdateRequired();
            }
        }

        /// <summary>
        /// Relies on the ID ordering, since the last entry holds the highest ID. For example, IDs
        /// 3, 7 and 12 give 13, and an empty collection gives 0.
        /// </summary>
        public int NextScriptID
        {
            get
            {
                if (objectScripts.Count == 0)
                    return 0;
                else
                    return objectScripts[objectScripts.Count - 1].ID + 1;
            }
        }

        /// <summary>
        /// Default constructor.
        /// </summary>
        public ObjectScriptCollection()
        {
        }

        /// <summary>
        /// Detaches every subscriber from both events, then disposes each script. The list itself
        /// keeps its entries.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);

            GC.SuppressFinalize(this);
        }

        public void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (UpdateStateChanged != null)
                {
                    // GetInvocationList returns a snapshot, so removing handlers while looping
                    // over it is allowed.
                    foreach (EventHandler del in UpdateStateChanged.GetInvocationList().Cast<EventHandler>())
                    {
                        this.UpdateStateChanged -= del;
                    }
                }

                if (CollectionChanged != null)
                {
                    foreach (EventHandler del in CollectionChanged.GetInvocationList().Cast<EventHandler>())
                    {
                        this.CollectionChanged -= del;
                    }
                }

                foreach (ObjectScript objectScript in objectScripts)
                {
                    objectScript.Dispose();
                }
            }
        }

        /// <summary>
        /// Indexer.
        /// </summary>
        public ObjectScript this[int index] => objectScripts[index];

        /// <summary>
        /// A change in any subscribed script marks the whole collection as needing an update. Scripts
        /// passed to Add, Insert and Import are subscribed here.
        /// </summary>
        private void Item_UpdateStateChanged(object sender, EventArgs e)
        {
            UpdateRequired = true;
        }

        /// <summary>
        /// Import from Mtstk XML file.
        /// </summary>
        public bool Import(MlReader reader, string NodeName)
        {
            // Returning false tells the reader this node was not handled. Scripts are appended in
            // XML order with no sorting and no duplicate check.
            if (NodeName.Equals("ObjectScript"))
            {
                ObjectScript objectScript = reader.ReadClassData<ObjectScript>(NodeName);
                objectScripts.Add(objectScript);
                if (objectScript != null)
                    objectScript.UpdateStateChanged += new EventHandler(Item_UpdateStateChanged);
            }
            else
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Exports to Mtstk XML file.
        /// </summary>
        public void WriteXml(System.Xml.XmlWriter writer)
        {
            // Uses the same ObjectScript element name that Import accepts, so exported files can
            // be read back.
            writer.WriteStartElement("ObjectScripts");

            // export step scripts
            foreach (ObjectScript objectScript in objectScripts)
            {
                objectScript.WriteXml(writer, "ObjectScript");
            }

            writer.WriteEndElement();
        }

        public int Capacity
        {
            get => objectScripts.Capacity;
            // List<T> throws ArgumentOutOfRangeException if this is set below Count.
            set => objectScripts.Capacity = value;
        }

        /// <summary>
        /// Gets the number of ObjectScripts in the collection.
        /// </summary>
        public int Count => objectScripts.Count;

        /// <summary>
        /// Adds an ObjectScript to a collection and triggers an event to update the UI.
        /// </summary>
        public void Add(ObjectScript objectScript)
        {
            Add(objectScript, true);
        }

        /// <summary>
        /// Inserts by ID with a lower-bound binary search. Adding 7 to IDs 2, 5, 9 narrows to index
        /// 2 and gives 2, 5, 7, 9.
        /// </summary>
        public void Add(ObjectScript objectScript, bool notify)
        {
            int objectScriptsCount = objectScripts.Count;

            int id = objectScript.ID;

            // An empty list needs no search.
            if (objectScriptsCount == 0)
            {
                objectScripts.Add(objectScript);
                ScriptedObjects.Add(objectScript);
            }
            else
            {
                int bottom = 0;
                int top = objectScriptsCount;
                while (bottom < top)
                {
                    // Takes half the span rather than (bottom + top) / 2, so the sum cannot
                    // overflow.
                    int middle = bottom + ((top - bottom) / 2);
                    if (objectScripts[middle].ID < id)
                    {
                        bottom = middle + 1;
                    }
                    else
                    {
                        top = middle;
                    }
                }
                // A duplicate ID returns early. The existing script stays, and no event fires and
                // no flag is set.
                if ((bottom < objectScriptsCount) && (objectScripts[bottom].ID == id))
                    return;

                objectScripts.Insert(bottom, objectScript);
                ScriptedObjects.Add(objectScript);
            }
            objectScript.UpdateStateChanged += new EventHandler(Item_UpdateStateChanged);

            OnCollectionChanged(EventArgs.Empty);

            // CollectionChanged is raised either way; notify only controls UpdateRequired.
            if (notify)
            {
                UpdateRequired = true;
            }
        }

        public bool Remove(ObjectScript objectScript)
        {
            // CollectionChanged and UpdateRequired are raised even when the script was not in the
            // list; wasRemoved reports which case happened. Unsubscribing with a new delegate
            // works because delegates compare by target and method.
            bool wasRemoved = objectScripts.Remove(objectScript);
            objectScript.UpdateStateChanged -= new EventHandler(Item_UpdateStateChanged);

            OnCollectionChanged(EventArgs.Empty);

            UpdateRequired = true;

            return wasRemoved;
        }

        public void RemoveAt(int index)
        {
            Remove(objectScripts[index]);
        }

        /// <summary>
        /// With allObjects true, the script is detached from every object, both lists are cleared,
        /// and the script always leaves the collection. Otherwise only the given object is
        /// detached, and the script stays while it still refers to others.
        /// </summary>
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

            // clear reference to scripted object from script collection
            if (script.ScriptObjects.Count == 0)
            {
                objectScripts.Remove(script);
            }

            OnCollectionChanged(EventArgs.Empty);

            UpdateRequired = true;
        }

        public int IndexOf(ObjectScript objectScript)
        {
            return objectScripts.IndexOf(objectScript);
        }

        /// <summary>
        /// Puts the script at the given index without checking ID order. Like Add, it subscribes
        /// to the script's updates.
        /// </summary>
        public void Insert(int index, ObjectScript objectScript)
        {
            objectScripts.Insert(index, objectScript);
            objectScript.UpdateStateChanged += new EventHandler(Item_UpdateStateChanged);

            OnCollectionChanged(EventArgs.Empty);

            UpdateRequired = true;
        }

        #region IDSISerializer Members

        /// <summary>
        /// Reads in data from a file.
        /// </summary>
        public void Read(ProjectReader reader)
        {
            _ = reader.ReadInt16(); // file version

            int objectScriptCount = reader.ReadInt32();
            for (int i = 0; i < objectScriptCount; ++i)
            {
                ObjectScript objectScript = reader.ReadObject<ObjectScript>();
                // Null entries are skipped, so the loaded count can be lower than the stored
                // count.
                if (objectScript == null)
                    continue;

                // Goes through Add, so entries are sorted, duplicate IDs are dropped, and each
                // loaded script sets UpdateRequired.
                Add(objectScript);
            }
        }

        /// <summary>
        /// Writes data to a file.
        /// </summary>
        public int Write(ProjectWriter writer)
        {
            writer.Write(FILEVER);
            int wroteCount = 0;

            int count = objectScripts.Count;


            writer.Write(count);
            for (int i = 0; i < count; ++i)
            {
                wroteCount += writer.WriteObject(objectScripts[i]);
            }

            // Returns the bytes of all scripts plus the 6-byte header. Three scripts of 40 bytes
            // each give 126.
            return wroteCount + 6; // 2 bytes for file version, 4 for objectScript count
        }

        #endregion

        #region IEnumerator<ObjectScript> Members

        /// <summary>
        /// Enumerates the live list. Changing the collection during enumeration makes List&lt;T&gt;
        /// throw InvalidOperationException.
        /// </summary>
        public IEnumerator<ObjectScript> GetEnumerator()
        {
            return objectScripts.GetEnumerator();
        }

        #endregion

        #region IEnumerator Members

        IEnumerator IEnumerable.GetEnumerator()
        {
            return objectScripts.GetEnumerator();
        }

        #endregion

        #region IEnumerator<ObjectScript> Members

        IEnumerator<ObjectScript> IEnumerable<ObjectScript>.GetEnumerator()
        {
            return objectScripts.GetEnumerator();
        }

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
            int i = objectScripts.Count;
            // Walks from the end so that RemoveAt(i) shifts only entries already visited. Removals
            // here change the list directly, so they raise no CollectionChanged, set no
            // UpdateRequired, and do not dispose the script.
            while (--i >= 0)
            {
                ObjectScript script = objectScripts[i];
                // skip bad scripts
                // NOTE: Empty scripts are ok, it just makes no effect, no reason to protect against that
                if (script.ScriptAction == null || script.ScriptObjectIDs.Count == 0)
                {
                    objectScripts.RemoveAt(i);
                    continue;
                }

                // Any ObjectType not handled below is left in the list without links.
                switch (script.ObjectType)
                {
                    case ScriptObjectType.DiagnosticProcedure:
                        // For procedure scripts, ParentObjectID names the strategy. For step and
                        // fault-group scripts, ParentParentID names the strategy and
                        // ParentObjectID names the procedure.
                        DiagnosticStrategy strat = design.DiagnosticStrategies.Find(strat => strat.ID == script.ParentObjectID);
                        if (strat == null)
                        {
                            // remove this script (collection) from list
                            objectScripts.RemoveAt(i);
                            break;
                        }

                        // Goes backwards so that RemoveAt(j) does not skip the next ID.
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
                            // If the procedure's Scripts.Add returns false, the script is dropped
                            // from the collection.
                            if (!proc.Scripts.Add(script))
                            {
                                objectScripts.RemoveAt(i);
                                break;
                            }

                            // add this procedure to the script's reference
                            script.ScriptObjects.Add(proc);
                        }
                        // If no ID matched a procedure, the script has no targets and is dropped.
                        if (script.ScriptObjectIDs.Count == 0)
                        {
                            // remove this script (collection) from list
                            objectScripts.RemoveAt(i);
                            break;
                        }
                        break;


                    case ScriptObjectType.DiagnosticStep:
                    case ScriptObjectType.EquivalentFaultGroup:
                        strat = design.DiagnosticStrategies.Find(strat => strat.ID == script.ParentParentID);
                        if (strat == null)
                        {
                            // remove this script (collection) from list
                            objectScripts.RemoveAt(i);
                            break;
                        }
                        DiagnosticProcedure proc2 = strat.DiagnosticProcedures.Find(proc2 => proc2.ID == script.ParentObjectID);
                        if (proc2 == null)
                        {
                            // remove this script (collection) from list
                            objectScripts.RemoveAt(i);
                            break;
                        }

                        // Step and fault-group scripts share the parent lookup. ObjectType decides
                        // whether the IDs name steps or fault groups.
                        if (script.ObjectType == ScriptObjectType.DiagnosticStep)
                        {
                            foreach (int stepId in script.ScriptObjectIDs)
                            {
                                AbstractStep step = proc2.DiagnosticSteps.Find(stepId);
                                // Here a single missing step drops the whole script, whereas
                                // procedure scripts lose only the missing ID.
                                if (step == null)
                                {
                                    // remove this script (collection) from list
                                    objectScripts.RemoveAt(i);
                                    break;
                                }
                                if (!step.Scripts.Add(script))
                                {
                                    objectScripts.RemoveAt(i);
                                    break;
                                }

                                script.ScriptObjects.Add(step);
                            }
                        }
                        else
                        {
                            foreach (int stepId in script.ScriptObjectIDs)
                            {
                                FaultGroup faultGroup = proc2.FaultGroups.Find(stepId);
                                if (faultGroup == null)
                                {
                                    // remove this script (collection) from list
                                    objectScripts.RemoveAt(i);
                                    break;
                                }

                                // add this script to the fault group reference
                                if (!faultGroup.Scripts.Add(script))
                                {
                                    objectScripts.RemoveAt(i);
                                    break;
                                }

                                // add this fault group to the script's reference
                                script.ScriptObjects.Add(faultGroup);
                            }
                        }
                        break;

                    case ScriptObjectType.Test:
                        foreach (int testId in script.ScriptObjectIDs)
                        {
                            // Tests are looked up across the whole design by ID, so no parent
                            // lookup is needed.
                            Test test = design.Tests.FindTestByID(testId);
                            if (test == null)
                            {
                                // remove this script (collection) from list
                                objectScripts.RemoveAt(i);
                                break;
                            }

                            // add this script to the test's reference
                            if (!test.Scripts.Add(script))
                            {
                                objectScripts.RemoveAt(i);
                                break;
                            }

                            // add this test to the script's reference
                            script.ScriptObjects.Add(test);
                        }
                        break;


                    case ScriptObjectType.Item:
                    case ScriptObjectType.Object:
                        foreach (int objId in script.ScriptObjectIDs)
                        {
                            // Each ID is tried as an Item first, then as an ItemObject. An ID
                            // matching neither stays in ScriptObjectIDs without a link, and the
                            // script is kept.
                            Design.Item item = design.Items.Find(objId);
                            if (item != null)
                            {
                                script.ScriptObjects.Add(item);
                                item.Scripts.Add(script);
                            }
                            else
                            {
                                Design.ItemObject itemObject = design.Objects.Find(objId);

                                if (itemObject != null)
                                {
                                    // add this script to the object's reference
                                    if (!itemObject.Scripts.Add(script))
                                    {
                                        objectScripts.RemoveAt(i);
                                        break;
                                    }

                                    // add this object to the script's reference
                                    script.ScriptObjects.Add(itemObject);
                                }
                            }
                        }
                        break;
                }
            }

            // set description references in all diagnostic steps
            // so we can set commonly used fault group descriptions faster
            List<ObjectScript> scriptList = new List<ObjectScript>();
            // Runs only after every script above has been linked.
            foreach (DiagnosticStrategy strat in design.DiagnosticStrategies)
            {
                foreach (DiagnosticProcedure proc in strat.DiagnosticProcedures)
                {
                    foreach (AbstractStep step in proc.DiagnosticSteps)
                    {
                        // One list is reused for every step and cleared before each search.
                        scriptList.Clear();
                        try
                        {
                            // Only maintenance-procedure and test steps are searched. Other steps
                            // keep their current DescriptionTypeReference.
                            if (step.Execution.ExecutionType == ExecutionType.MaintenanceProcedure)
                                step.FindScriptsOfType(proc, scriptList, design, ScriptActionType.FaultGroupDescriptionType);
                            else if (step.Execution.ExecutionType == ExecutionType.Test)
                            {
                                step.FindScriptsOfType(proc, scriptList, design, ScriptActionType.TestDescriptionType);
                            }
                        }
                        catch (Exception)
                        {
                            // when importing, scripts will not have finished loading at this time
                            // and we will get exceptions
                        }
                        // The first script found wins. If its action is not a
                        // DescriptionTypeAction, the reference becomes null. A search that threw
                        // partway can still leave entries here.
                        if (scriptList.Count > 0)
                            step.DescriptionTypeReference = scriptList[0].ScriptAction as DescriptionTypeAction;
                        scriptList.Clear();
                    }

                    // Set descriptions faster.
                    foreach (FaultGroup group in proc.FaultGroups)
                    {
                        scriptList.Clear();

                        // find the script with the action description
                        if (!(group.FindFirstActionOfType(ScriptActionType.FaultGroupDescriptionType) is DescriptionTypeAction action))
                            continue;

                        foreach (FaultGroupLocation faultLocation in group.Locations)
                        {
                            DiagnosticStep step = faultLocation.DiagnosticStep;
                            // A reference set by the step pass above takes precedence; the group's
                            // action only fills steps still null. For this reason the step pass
                            // must run first.
                            if (step.DescriptionTypeReference == null)
                            {
                                step.DescriptionTypeReference = action;
                            }
                        }
                    }
                }
            }
        }

        #endregion
    }
}
