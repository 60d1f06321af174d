/*
 * Describes a diagnostic scope: a name, an in-scope aggregate failure rate and the functional
 * objects excluded from it. SetScope pushes the exclusion onto the objects by clearing their
 * InScope flag. The binary record holds a version, the name, the rate, the object count and then
 * an item flag and ID per object, and Read resolves those IDs against the project in the reader's
 * PrimeContext. XML import does the same for each ExcludedObject node, turning attribute strings
 * into IDs through ProjectLoader.MainLoader.
 */
using EVRALIX.Project.Design;

using System;
using System.Collections.Generic;

using EVRALIX.Serialization;
using EVRALIX.Xml;

namespace EVRALIX.Project.Diagnostics
{
    public class Scope: IDSISerializer, IXmlReader
    {
        public string Name { get; set; } = string.Empty;

        static readonly short FILEVER = 100;

        public List<FunctionalObject> ExcludedObjects { get; set; } = new List<FunctionalObject>();

        public double AggregateFailRate_InScope { get; set; }

        // -------------------------------------------------------------------
        // SetScope() - Mark all the objects excluded by this scope as
        // out of scope.
        // -------------------------------------------------------------------
        public void SetScope()
        {
            // Only clears InScope on each listed object; objects not in the list keep their
            // current InScope value.
            int i = ExcludedObjects.Count;
            while (--i >= 0)
            {
                ExcludedObjects[i].InScope = false;
            }
        }

        // -------------------------------------------------------------------
        // Read() - read in a scope and all its sub-items
        // -------------------------------------------------------------------
        public void Read(ProjectReader reader)
        {
            // The fields that follow are read in the same order Write emits them, so the two
            // methods must change together.
            reader.ReadInt16();     // Read the version, not used

            Name = reader.ReadString();

            AggregateFailRate_InScope = reader.ReadDouble();

            int numExcludedObjects = reader.ReadInt32();
            // Capacity comes from the stored count, but the list can end up shorter because IDs
            // the project cannot resolve are dropped below.
            ExcludedObjects = new List<FunctionalObject>(numExcludedObjects);

            // When PrimeContext is not a ProjectData, project is null and no excluded object is
            // kept.
            ProjectData project = reader.PrimeContext as ProjectData;

            for (int i = 0; i < numExcludedObjects; i++)
            {
                bool isItem = reader.ReadBoolean();
                int objID = reader.ReadInt32();
                FunctionalObject obj;
                // The flag written by Write picks the table to search: items when true, other
                // functional objects when false.
                if (isItem)
                {
                    obj = project?.Items.Find(objID);
                }
                else
                {
                    obj = project?.Objects.Find(objID);
                }

                if (obj != null)
                {
                    ExcludedObjects.Add(obj);
                }
            }
        }
        public int Write(ProjectWriter writer)
        {
            writer.Write(FILEVER);  // Version for this record

            int inc = writer.WriteString(Name);

            writer.Write(AggregateFailRate_InScope);

            int numExcludedObjects = ExcludedObjects.Count;
            writer.Write(numExcludedObjects);

            // Write whether each excluded object is an item, followed by its id
            for (int i = 0; i < numExcludedObjects; ++i)
            {
                // The flag is true for an Item, which tells Read which project table to look the
                // ID up in.
                bool isItem = (ExcludedObjects[i] is Item);
                writer.Write(isItem);

                writer.Write(ExcludedObjects[i].ID);
            }

            // The byte count is the version (2), the rate (8), the count (4), plus flag and ID per
            // object, added to the string's length. That sum varies with the object count, so the
            // per-object flag and ID bytes are added to the constant 17.
            return (17 + inc + numExcludedObjects * (sizeof(bool) + sizeof(int)));
        }

        public override string ToString()
        {
            return Name;
        }

        internal static readonly string Error_ExcludedObject = "Error - ExcludedObject Read Error";

        #region IXmlReader Members

        /// <summary>
        /// Returns false for an unhandled node name so the caller can deal with it; each
        /// ExcludedObject node appends at most one object.
        /// </summary>
        bool IXmlReader.Import(MlReader reader, string NodeName)
        {
            if (NodeName.Equals("Name"))
            {
                Name = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
            }
            else if (NodeName.Equals("AggregateFailRate_InScope"))
            {
                AggregateFailRate_InScope = reader.ReadDoubleNodeValue(NodeName);
            }
            else if (NodeName.Equals("ExcludedObject"))
            {
                ParseExcludedObject(reader, NodeName);
            }
            else
            {
                return false;
            }
            return true;
        }

        private void ParseExcludedObject(MlReader reader, String NodeName)
        {
            // Without a main loader both IDs fall back to 0.
            int itemID = ProjectLoader.MainLoader?.GetItemID(reader.GetAttribute("Item_ID")) ?? 0;
            int objectID = ProjectLoader.MainLoader?.SortedObjectIDs.FindorAddID(reader.GetAttribute("Object_ID"), null) ?? 0;

            FunctionalObject obj;
            ProjectData project = reader.LoadedObject as ProjectData;
            // A zero object ID means the node names an item, so the item table is searched with
            // the item ID; otherwise the object table is searched and the item ID is ignored.
            if (objectID == 0)
            {
                obj = project?.Items.Find(itemID);
            }
            else
            {
                obj = project?.Objects.Find(objectID);
            }

            if (obj != null)
            {
                ExcludedObjects.Add(obj);
            }

        }
        #endregion IXmlReader Members
    }
}
