/*
 * Represents one script record: an action, a scope rule, the parent strategy or procedure IDs, and
 * the IDs of the scripted objects. Only the IDs are persisted. ScriptObjects holds live links,
 * which the constructor fills and which stay empty after Read or Import until linking. Edits to
 * the action raise its UpdateStateChanged, which marks this script changed, and
 * ResetUpdateRequired clears both flags together. Binary Read/Write and XML Import/WriteXml carry
 * the same fields, and Read ends by clearing the change flag so a freshly loaded script reports no
 * pending change.
 */
using System;
using System.Collections.Generic;
using System.Xml;

using EVRALIX.Project.Diagnostics;
using EVRALIX.Serialization;
using EVRALIX.Xml;

namespace EVRALIX.Project.Scripting
{
    /// <summary>
    /// One script: an action attached to one or more scripted objects (steps, fault groups, tests,
    /// items, procedures). The objects are stored by ID and linked again by PopulateScripts.
    /// </summary>
    public class ObjectScript : UpdatableObject, IDSISerializer, IXmlReader, IDisposable
    {
        /// <summary>
        /// Emitted at the start of Write; Read discards it.
        /// </summary>
        static readonly short FILEVER = 100;

        /// <summary>
        /// Clears the action's flag too, so neither reports a change after a save.
        /// </summary>
        public override void ResetUpdateRequired()
        {
            base.ResetUpdateRequired();
            ScriptAction?.ResetUpdateRequired();
        }

        public int ID { get; set; }
        public ScriptObjectType ObjectType { get; set; }

        /// <summary>
        /// The strategy for procedure scripts; the procedure for step and fault-group scripts.
        /// </summary>
        public int ParentObjectID { get; set; } = -1;

        /// <summary>
        /// The strategy for step and fault-group scripts.
        /// </summary>
        public int ParentParentID { get; set; } = -1;

        /// <summary>
        /// Used for new scripts and for XML that has no ScopeRule node.
        /// </summary>
        public ScriptScopeRule ScopeRule { get; set; } = ScriptScopeRule.AllSucceeding;

        ScriptAction scriptAction;
        public ScriptAction ScriptAction
        {
            get => scriptAction;
            set
            {
                // The old action is unhooked before replacement so its later edits no longer mark
                // this script. Reassigning the same action unhooks and rehooks it, leaving one
                // handler. Every assignment sets UpdateRequired, even to null or to the same
                // value.
                if (scriptAction != null) scriptAction.UpdateStateChanged -= ScriptAction_UpdateStateChanged;
                scriptAction = value;
                if (scriptAction != null) scriptAction.UpdateStateChanged += ScriptAction_UpdateStateChanged;
                UpdateRequired = true;
            }
        }

        /// <summary>
        /// IDs of the scripted objects, as stored; ScriptObjects holds the linked objects.
        /// </summary>
        public List<int> ScriptObjectIDs { get; } = new List<int>();
        /// <summary>
        /// Not stored by Read, Write, Import or WriteXml; only the IDs above persist.
        /// </summary>
        public List<IScriptedObject> ScriptObjects { get; } = new List<IScriptedObject>();

        public ObjectScript()
        {
        }

        /// <summary>
        /// scriptedObject must not be null because its ID is read below. Parent IDs depend on the
        /// type: a procedure script gets its strategy ID in ParentObjectID and keeps ParentParentID
        /// at -1. A step under procedure 12 in strategy 4 gets 12 and 4, and with no
        /// parentProcedure both stay -1.
        /// </summary>
        public ObjectScript(int id, IScriptedObject scriptedObject, ScriptActionType type, DiagnosticProcedure parentProcedure)
        {
            ID = id;
            ObjectType = ScriptObjectTypeClass.ParseObjectToEnumValue(scriptedObject);
            if (ObjectType == ScriptObjectType.DiagnosticProcedure)
            {
                ParentObjectID = parentProcedure?.ParentStrategy?.ID ?? -1;
            }
            else if (parentProcedure != null)
            {
                ParentObjectID = parentProcedure.ID;
                ParentParentID = parentProcedure.ParentStrategy?.ID ?? -1;
            }
            ScriptObjects.Add(scriptedObject);
            ScriptObjectIDs.Add(scriptedObject.ID);
            // Assigned through the property so the change handler is attached.
            ScriptAction = ScriptAction.NewAction(type);
        }

        void ScriptAction_UpdateStateChanged(object sender, EventArgs e)
        {
            UpdateRequired = true;
        }

        /// <summary>
        /// Same action type under the same scope rule.
        /// </summary>
        public bool IsEquivalentType(ObjectScript other)
        {
            // Returns false when either script has no action.
            return other != null && ScriptAction != null && other.ScriptAction != null
                && ScriptAction.ScriptActionType == other.ScriptAction.ScriptActionType
                && ScopeRule == other.ScopeRule;
        }

        public void RemoveScriptedObject(IScriptedObject scriptedObject)
        {
            // List.Remove drops only the first match, and the object and its ID are removed
            // together so the two lists stay in step. UpdateRequired is set even if the object was
            // absent.
            ScriptObjects.Remove(scriptedObject);
            ScriptObjectIDs.Remove(scriptedObject.ID);
            UpdateRequired = true;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The body runs only when disposing is true; ScriptObjectIDs is kept while the live links
        /// are cleared.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                ClearUpdateStateChanged();
                if (scriptAction != null)
                {
                    scriptAction.UpdateStateChanged -= ScriptAction_UpdateStateChanged;
                    scriptAction.Dispose();
                }
                ScriptObjects.Clear();
            }
        }

        #region file storage
        public void Read(ProjectReader reader)
        {
            // The fields that follow must match Write's order exactly; both enums are stored as
            // single bytes.
            reader.ReadInt16(); // file version
            ID = reader.ReadInt32();
            ObjectType = (ScriptObjectType)reader.ReadByte();
            ParentObjectID = reader.ReadInt32();
            ParentParentID = reader.ReadInt32();
            ScopeRule = (ScriptScopeRule)reader.ReadByte();
            // IDs are appended, so Read expects a fresh instance with an empty list.
            int count = reader.ReadInt32();
            for (int i = 0; i < count; i++)
                ScriptObjectIDs.Add(reader.ReadInt32());

            // The action type byte, then the action, as ScriptActionCollection stores them.
            ScriptAction action = null;
            // Write emits this flag so a missing action round-trips as null.
            if (reader.ReadBoolean())
            {
                switch ((ScriptActionType)reader.ReadByte())
                {
                    // Both description types are read as DescriptionTypeAction, so the type byte
                    // is reapplied to record which kind this is. An unlisted type leaves the
                    // action null.
                    case ScriptActionType.TestDescriptionType:
                        action = reader.ReadObject<DescriptionTypeAction>();
                        if (action is DescriptionTypeAction testAction)
                            testAction.ScriptActionType = ScriptActionType.TestDescriptionType;
                        break;
                    case ScriptActionType.FaultGroupDescriptionType:
                        action = reader.ReadObject<DescriptionTypeAction>();
                        if (action is DescriptionTypeAction groupAction)
                            groupAction.ScriptActionType = ScriptActionType.FaultGroupDescriptionType;
                        break;
                    case ScriptActionType.Panel:
                        action = reader.ReadObject<ScriptPanelReference>();
                        break;
                }
            }
            // The property setter hooks the handler and sets UpdateRequired. The base reset then
            // clears this script's flag only, not the action's.
            ScriptAction = action;
            base.ResetUpdateRequired();
        }

        public int Write(ProjectWriter writer)
        {
            writer.Write(FILEVER);
            writer.Write(ID);
            writer.Write((byte)ObjectType);
            writer.Write(ParentObjectID);
            writer.Write(ParentParentID);
            writer.Write((byte)ScopeRule);
            writer.Write(ScriptObjectIDs.Count);
            foreach (int id in ScriptObjectIDs)
                writer.Write(id);
            // 2 version + 4 ID + 1 type + 4 + 4 parents + 1 rule + 4 count + 1 flag
            int size = 21 + 4 * ScriptObjectIDs.Count;
            // The 21 fixed bytes include this flag. Example: 3 IDs and no action give 21 + 4 × 3 =
            // 33.
            writer.Write(ScriptAction != null);
            if (ScriptAction != null)
            {
                writer.Write((byte)ScriptAction.ScriptActionType);
                // Adds the type byte plus the size WriteObject reports for the action.
                size += 1 + writer.WriteObject(ScriptAction);
            }
            return size;
        }
        #endregion

        #region XML
        /// <summary>
        /// ScriptObject_ID may repeat; each occurrence is appended in document order.
        /// </summary>
        public bool Import(MlReader reader, string NodeName)
        {
            if (NodeName.Equals("ID"))
                ID = reader.ReadIntNodeValue(NodeName);
            else if (NodeName.Equals("ObjectType"))
                ObjectType = ScriptObjectTypeClass.ParseXMLString(reader.ReadTextNodeValue(NodeName) ?? string.Empty);
            else if (NodeName.Equals("ParentObjectID"))
                ParentObjectID = reader.ReadIntNodeValue(NodeName);
            else if (NodeName.Equals("ParentParentID"))
                ParentParentID = reader.ReadIntNodeValue(NodeName);
            else if (NodeName.Equals("ScopeRule"))
                ScopeRule = ScriptScopeRuleClass.ParseXMLString(reader.ReadTextNodeValue(NodeName) ?? string.Empty);
            else if (NodeName.Equals("ScriptObject_ID"))
                ScriptObjectIDs.Add(reader.ReadIntNodeValue(NodeName));
            else if (NodeName.Equals("ScriptAction"))
                ScriptAction = ScriptAction.ReadXml(reader, NodeName);
            else
                return false;
            return true;
        }

        /// <summary>
        /// The caller supplies the wrapper element name.
        /// </summary>
        public void WriteXml(XmlWriter writer, string NodeName)
        {
            writer.WriteStartElement(NodeName);
            writer.WriteElementString("ID", ID.ToString());
            writer.WriteElementString("ObjectType", ObjectType.ToXmlString());
            writer.WriteElementString("ParentObjectID", ParentObjectID.ToString());
            writer.WriteElementString("ParentParentID", ParentParentID.ToString());
            writer.WriteElementString("ScopeRule", ScopeRule.ToXmlString());
            foreach (int id in ScriptObjectIDs)
                writer.WriteElementString("ScriptObject_ID", id.ToString());
            // A null action writes nothing, and Import then leaves ScriptAction null.
            ScriptAction?.WriteXml(writer);
            writer.WriteEndElement();
        }
        #endregion
    }
}
