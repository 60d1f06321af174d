/*
 * A script action that records which description list it targets, how the description panel shows
 * it, a reference string and a list of document strings. Each property setter ignores an equal
 * value and otherwise sets UpdateRequired. The same state moves through two formats. Import and
 * WriteMembers handle XML elements, and the base class gets the first claim on each element. Read
 * and Write handle the binary project stream in a fixed order: base data, a version short, two
 * enum bytes, the reference, then a count-prefixed document list.
 */
using EVRALIX.Serialization;
using EVRALIX.Xml;
using System.Collections.Generic;
using System.Xml;

namespace EVRALIX.Project.Scripting
{
    public class DescriptionTypeAction : ScriptAction
    {
        public override ScriptActionType ScriptActionType
        {
            get { return scriptActionType; }
            internal set { scriptActionType = value; }
        }

        private ScriptActionType scriptActionType = ScriptActionType.Unknown;

        /// <summary>
        /// The ID is the action type's integer value, so it follows any later change to
        /// ScriptActionType.
        /// </summary>
        public override int ReferenceTypeID { get { return (int)scriptActionType; } }

        public DescriptionReferenceType DescriptionType
        {
            get { return descriptionType; }
            set
            {
                if (descriptionType == value)
                    return;
                descriptionType = value;
                UpdateRequired = true;
            }
        }
        public DescriptionPanelDisplayType DisplayType
        {
            get { return source; }
            set
            {
                if (source == value)
                    return;
                source = value;
                UpdateRequired = true;
            }
        }
        public string Reference
        {
            get { return reference; }
            set
            {
                if (reference == value)
                    return;
                reference = value;
                UpdateRequired = true;
            }
        }
        public List<string> Documents
        {
            get { return documents; }
            set
            {
                // Equality is by reference, so assigning another list with the same strings still
                // marks an update, while adding to the current list does not.
                if (documents == value)
                    return;
                documents = value;
                UpdateRequired = true;
            }
        }

        DescriptionReferenceType descriptionType;
        DescriptionPanelDisplayType source;
        string reference;
        List<string> documents;

        public DescriptionTypeAction()
        {
            this.scriptActionType = ScriptActionType.Unknown;
            this.descriptionType = DescriptionReferenceType.Tests;
            this.source = DescriptionPanelDisplayType.Default;
            this.reference = string.Empty;
            this.documents = new List<string>();
        }

        public DescriptionTypeAction(ScriptActionType scriptActionType)
        {
            this.scriptActionType = scriptActionType;
            // Any type other than TestDescriptionType, Unknown included, selects FaultGroups.
            if (scriptActionType == ScriptActionType.TestDescriptionType)
                this.descriptionType = DescriptionReferenceType.Tests;
            else
                this.descriptionType = DescriptionReferenceType.FaultGroups;
            this.source = DescriptionPanelDisplayType.Default;
            this.reference = string.Empty;
            this.documents = new List<string>();
        }

        public override bool Import(MlReader reader, string NodeName)
        {
            // A true base result means the element was already consumed, so it must not be parsed
            // a second time here.
            if (base.Import(reader, NodeName) == true)
                return true;

            if (NodeName.Equals("DescriptionType") == true)
            {
                this.descriptionType = DescriptionReferenceTypeClass.ParseXMLString(reader.ReadTextNodeValue(NodeName) ?? "");
            }
            else if (NodeName.Equals("Source") == true)
            {
                this.source = DescriptionPanelDisplayTypeClass.ParseXMLString(reader.ReadTextNodeValue(NodeName) ?? "");
            }
            else if (NodeName.Equals("Reference") == true)
            {
                this.reference = reader.ReadTextNodeValue(NodeName) ?? "";
            }
            else if (NodeName.Equals("Document") == true)
            {
                // Each Document element appends, so repeated elements build up the list, and
                // earlier entries in the instance are kept.
                documents.Add(reader.ReadTextNodeValue(NodeName) ?? "");
            }
            else
                return false;
            return true;
        }

        protected override void WriteMembers(XmlWriter writer)
        {
            base.WriteMembers(writer);

            writer.WriteElementString("DescriptionType", this.descriptionType.ToXmlString());
            writer.WriteElementString("Source", this.source.ToXmlString());
            writer.WriteElementString("Reference", this.reference);
            foreach (string item in this.documents)
            {
                writer.WriteElementString("Document", item);
            }
        }

        public override void Read(ProjectReader reader)
        {
            base.Read(reader);
            // Skips the version short that Write emits; its value is not checked.
            reader.ReadInt16();
            // The byte is cast directly, so a value with no named member is kept as is and later
            // converts to an empty XML string.
            this.descriptionType = (DescriptionReferenceType)reader.ReadByte();
            this.source = (DescriptionPanelDisplayType)reader.ReadByte();
            this.reference = reader.ReadString() ?? "";
            int c = reader.ReadInt32();
            // Pre-sizes the list to the stored count before the strings are appended.
            this.documents.Capacity = c;
            for (int i = 0; i < c; i++)
            {
                this.documents.Add(reader.ReadString() ?? "");
            }
        }

        static readonly short FILEVER = 100;
        public override int Write(ProjectWriter writer)
        {
            int size = base.Write(writer);
            writer.Write(FILEVER);
            writer.Write((byte)this.descriptionType);
            writer.Write((byte)this.source);
            size += writer.WriteString(this.reference);
            int count = this.documents.Count;
            writer.Write(count);
            for (int i = 0; i < count; i++)
            {
                size += writer.WriteString(this.documents[i]);
            }
            // The 8 covers the fixed fields: 2 bytes for the version, 1 byte for each enum and 4
            // bytes for the count. The size variable adds the byte counts returned by the base
            // Write and by each WriteString.
            return 8 + size;
        }
    }
}
