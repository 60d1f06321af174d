/*
 * Definition of a named attribute template with a numeric ID, a literal identifier, a description,
 * an entity-type flag set and checklist entries. It reads and writes two versioned binary forms
 * whose optional parts depend on the stored version. It fills the same fields from XML nodes. A
 * null-tolerant name comparison orders templates for sorting.
 */
using EVRALIX.Project.IDs;
using EVRALIX.Serialization;
using EVRALIX.Xml;
using System;
using System.Collections.Generic;

namespace EVRALIX.Project.Types
    {
    public class ValueTemplate: IDSISerializer, IXmlReader, IDSIEmbeddedSerializer
        {
        #region Fields

        /// <summary>
        /// The full form is written at version 102 and the embedded form at 101; the readers below
        /// also accept older numbers.
        /// </summary>
        static private readonly Int16 FILEVER = 102;
        static private readonly Int16 EmbeddedFILEVER = 101;

        private EntityType entity = EntityType.Unknown;
        private Int32 tid = 0;

        #endregion Fields

        #region Properties 
        public int ID
            {
            get { return tid; }
            set { tid = value; }
            }

        public string LiteralID
            {
            get;
            set;
            } = string.Empty;

        public string Name
            {
            get;
            set;
            } = string.Empty;

        public string Description
            {
            get;
            set;
            } = string.Empty;

        public EntityType Entity
            {
            get { return entity; }
            set { entity = value; }
            }

        public List<ChecklistEntry> ChecklistEntries
            {
            get;
            private set;
            } = new List<ChecklistEntry>();

        #endregion Properties 

        #region Constructors
        public ValueTemplate() 
            {
            }

        /// <summary>
        /// Description stays empty and Entity stays Unknown.
        /// </summary>
        public ValueTemplate(int ID, string LiteralID, string Name)
            {
            this.ID = ID;
            this.LiteralID = LiteralID;
            this.Name = Name;
            }
        #endregion Constructors

        #region File Serializaton

        virtual public void Read(ProjectReader reader)
            {
            // The version read here decides which optional fields follow.
            Int16 fileVersion = reader.ReadInt16();     // File version
            ID = reader.ReadInt32();
            LiteralID = reader.ReadString();
            Name = reader.ReadString();
            // Version 100 data stops after Name, leaving Description, Entity and the checklist at
            // their current values. Version 101 adds Description and Entity, and 102 adds the
            // checklist.
            if (fileVersion >= 101)
                {
                Description = reader.ReadString();
                Entity = (EntityType)reader.ReadUInt16();
                }
            if (fileVersion >= 102)
                {
                reader.ReadList<ChecklistEntry>(ChecklistEntries);
                }
            }

        virtual public Int32 Write(ProjectWriter writer)
            {
            writer.Write(FILEVER);
            writer.Write(ID);
            Int32 length = writer.WriteString(LiteralID);
            length += writer.WriteString(Name);
            length += writer.WriteString(Description);
            writer.Write((UInt16)Entity);
            length += writer.WriteList<ChecklistEntry>(ChecklistEntries);

            // There are eight fixed bytes, two for the version, four for ID and two for Entity,
            // split as 4 + 4 around the string and list lengths.
            return 4 + length + 4;          // File Version + ID + Entity + lengths of strings and list
            }

        virtual public void ReadEmbeddedFormat(ProjectReader reader)
            {
            Int16 fileVersion = reader.ReadInt16();     // File version
            ID = reader.ReadInt32();
            LiteralID = reader.ReadString();
            Name = reader.ReadString();
            Description = reader.ReadString();
            Entity = (EntityType)reader.ReadUInt16();
            // Embedded data always carries Description and Entity, even at version 100; only the
            // checklist depends on the version, from 101 on.
            if (fileVersion >= 101)
                {
                reader.ReadEmbeddedList<ChecklistEntry>(ChecklistEntries);
                }
            }

        virtual public Int32 WriteEmbeddedFormat(ProjectWriter writer)
            {
            writer.Write(EmbeddedFILEVER);
            writer.Write(ID);
            Int32 length = writer.WriteString(LiteralID);
            length += writer.WriteString(Name);
            length += writer.WriteString(Description);
            writer.Write((UInt16)Entity);

            length += writer.WriteEmbeddedList<ChecklistEntry>(ChecklistEntries);

            // Same arithmetic as Write: version, ID and Entity make eight fixed bytes.
            return 4 + length + 4;          // File Version + ID + Entity + lengths of strings and list
            }

        #endregion File Serialization

        public override string ToString()
            {
            return Name;
            }
        #region Convert methods

        /// <summary>
        /// Explicit interface member, so it is reached only through an IXmlReader reference. ID is
        /// never set here, and unknown node names return false for the caller to handle.
        /// </summary>
        bool IXmlReader.Import(MlReader reader, string NodeName)
            {
            if (NodeName.Equals("Attribute_ID"))
                {
                LiteralID = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
                }
            else if (NodeName.Equals("Name"))
                {
                Name = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
                }
            else if (NodeName.Equals("Description"))
                {
                Description = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
                }
            else if (NodeName.Equals("EntityType"))
                {
                // Additive entities
                Entity = Entity | EntityTypeClass.ParseString(reader.ReadTextNodeValue(NodeName) ?? string.Empty);
                }
            else if (NodeName.Equals("ChecklistEntry"))
                {
                ChecklistEntry entry = reader.ReadClassData<ChecklistEntry>("ChecklistEntry");
                // Null results from the XML reader are dropped rather than added.
                if (entry != null)
                    {
                    ChecklistEntries.Add(entry);
                    }
                }
            else
                {
                return false;
                }
            return true;
            }
        #endregion Convert methods

        #region Compare
        /// <summary>
        /// Nulls sort after all non-null templates and two nulls compare equal; otherwise the names
        /// decide through PartialCompare.
        /// </summary>
        static public int CompareByName(ValueTemplate v1, ValueTemplate v2)
            {
            if (v1 == null)
                {
                if (v2 == null)
                    {
                    return 0;
                    }
                else
                    {
                    return 1;
                    }
                }
            else if (v2 == null)
                {
                return -1;
                }
            return Utility.StringUtil.PartialCompare(v1.Name, v2.Name);
            }
        #endregion Compare
        }
    }
