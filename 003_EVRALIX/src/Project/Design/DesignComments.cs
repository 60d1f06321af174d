/*
 * Stores descriptive text for a parent item or object: title, revision, status, contact and
 * description. It moves that text through the project binary stream, an embedded variant with the
 * same layout, and XML. Stream reads and XML import write the backing fields without marking
 * changes. The public setters set UpdateRequired, which raises UpdateStateChanged when the flag
 * flips. ID resolves to the parent object, or to the parent item when no object is set, and Name
 * is an alias for Description.
 */
using System;
using EVRALIX.Project.IDs;
using EVRALIX.Serialization;
using EVRALIX.Xml;

namespace EVRALIX.Project.Design
{
    public class DesignComments : IDSISerializer, IID, IXmlReader, IDSIEmbeddedSerializer
    {
        private static readonly short FILEVER = 101;
        private static readonly short EmbeddedFILEVER = 101;

        public string instance_ID = string.Empty;
        /// <summary>
        /// Defaults to item 1000 with no parent object, so a fresh instance reports ID 1000.
        /// </summary>
        public int parent_Item_ID = 1000;
        public int parent_Object_ID;
        public string title = string.Empty;
        public string revision = string.Empty;
        public string status = string.Empty;
        public string contact = string.Empty;
        public string description = string.Empty;

        public DesignComments()
        {
        }

        public void Read(ProjectReader reader)
        {
            // The version is kept only to decide whether the trailing instance ID is present.
            short fileVersion = reader.ReadInt16();
            parent_Item_ID = reader.ReadInt32();
            parent_Object_ID = reader.ReadInt32();
            title = reader.ReadString();
            revision = reader.ReadString();
            status = reader.ReadString();
            contact = reader.ReadString();
            description = reader.ReadString();

            // Version 100 data ends after the description, so instance_ID is read only from 101 on
            // and is otherwise left as it was.
            if (fileVersion >= 101)
            {
                instance_ID = reader.ReadString();
            }
        }

        public int Write(ProjectWriter writer)
        {
            writer.Write(FILEVER);
            writer.Write(Parent_Item_ID);
            writer.Write(Parent_Object_ID);
            // The field order must match Read: version, item ID, object ID, the five text fields,
            // then the instance ID, which Read takes only for version 101 and up.
            int length = writer.WriteString(Title);
            length += writer.WriteString(Revision);
            length += writer.WriteString(Status);
            length += writer.WriteString(Contact);
            length += writer.WriteString(Description);
            length += writer.WriteString(instance_ID);

            // The 8 bytes for the two ints and the 2 for the version short are added to the string
            // lengths the writer returns.
            return 8 + length + 2;
        }

        /// <summary>
        /// Uses the same field order as Read and must stay in step with WriteEmbeddedFormat.
        /// </summary>
        public void ReadEmbeddedFormat(ProjectReader reader)
        {
            short fileVersion = reader.ReadInt16();
            parent_Item_ID = reader.ReadInt32();
            parent_Object_ID = reader.ReadInt32();
            title = reader.ReadString();
            revision = reader.ReadString();
            status = reader.ReadString();
            contact = reader.ReadString();
            description = reader.ReadString();

            if (fileVersion >= 101)
            {
                instance_ID = reader.ReadString();
            }
        }

        public int WriteEmbeddedFormat(ProjectWriter writer)
        {
            writer.Write(EmbeddedFILEVER);
            writer.Write(Parent_Item_ID);
            writer.Write(Parent_Object_ID);
            int length = writer.WriteString(Title);
            length += writer.WriteString(Revision);
            length += writer.WriteString(Status);
            length += writer.WriteString(Contact);
            length += writer.WriteString(Description);
            length += writer.WriteString(instance_ID);

            return 8 + length + 2;
        }

        /// <summary>
        /// Shows the title, not the description that Name returns.
        /// </summary>
        public override string ToString()
        {
            return Title;
        }

        bool IXmlReader.Import(MlReader reader, string NodeName)
        {
            if (NodeName.Equals("Instance_ID"))
            {
                instance_ID = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
            }
            else if (NodeName.Equals("Parent_Item_ID"))
            {
                // Text IDs from XML are mapped to integers through the main loader. Without a
                // loader the item ID falls back to 1000 and the object ID to 0, matching the field
                // defaults.
                parent_Item_ID = ProjectLoader.MainLoader?.GetItemID(reader.ReadTextNodeValue(NodeName) ?? string.Empty) ?? 1000;
            }
            else if (NodeName.Equals("Parent_Object_ID"))
            {
                parent_Object_ID = ProjectLoader.MainLoader?.SortedObjectIDs.FindorAddID(reader.ReadTextNodeValue(NodeName) ?? string.Empty) ?? 0;
            }
            else if (NodeName.Equals("Title"))
            {
                title = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
            }
            else if (NodeName.Equals("Revision"))
            {
                revision = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
            }
            else if (NodeName.Equals("Status"))
            {
                status = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
            }
            else if (NodeName.Equals("Contact"))
            {
                contact = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
            }
            else if (NodeName.Equals("Description"))
            {
                // Only the description is read with its whitespace kept; the other text fields use
                // the plain reader.
                description = reader.ReadTextNodeValueWithWhiteSpace(NodeName) ?? string.Empty;
            }
            else
            {
                // Any other element name returns false; true means the value was assigned.
                return false;
            }

            return true;
        }

        /// <summary>
        /// The caller chooses the enclosing element name. The child names match those Import
        /// accepts, and every field is written even when empty.
        /// </summary>
        public void WriteXml(System.Xml.XmlWriter writer, string localName)
        {
            writer.WriteStartElement(localName);
            writer.WriteElementString("Instance_ID", instance_ID);
            writer.WriteElementString("Parent_Item_ID", Parent_Item_ID.ToString());
            writer.WriteElementString("Parent_Object_ID", Parent_Object_ID.ToString());
            writer.WriteElementString("Title", Title);
            writer.WriteElementString("Revision", Revision);
            writer.WriteElementString("Status", Status);
            writer.WriteElementString("Contact", Contact);
            writer.WriteElementString("Description", Description);
            writer.WriteEndElement();
        }

        public bool HasData
        {
            // True when any of the five text fields is non-empty. The instance and parent IDs do
            // not count, so an object with only IDs set reports no data.
            get => !string.IsNullOrEmpty(Title) ||
                    !string.IsNullOrEmpty(Revision) ||
                    !string.IsNullOrEmpty(Status) ||
                    !string.IsNullOrEmpty(Contact) ||
                    !string.IsNullOrEmpty(Description);
        }

        public event EventHandler? UpdateStateChanged;

        private void OnUpdateStateChanged(EventArgs e)
        {
            UpdateStateChanged?.Invoke(this, e);
        }

        public string Instance_ID
        {
            get => instance_ID;
            set
            {
                if (instance_ID != value)
                {
                    instance_ID = value;
                    UpdateRequired = true;
                }
            }
        }

        public int Parent_Item_ID
        {
            get => parent_Item_ID;
            set
            {
                if (parent_Item_ID != value)
                {
                    parent_Item_ID = value;
                    UpdateRequired = true;
                }
            }
        }

        public int Parent_Object_ID
        {
            get => parent_Object_ID;
            set
            {
                if (parent_Object_ID != value)
                {
                    parent_Object_ID = value;
                    UpdateRequired = true;
                }
            }
        }

        /// <summary>
        /// Each text setter compares before assigning, so setting the same value leaves
        /// UpdateRequired untouched.
        /// </summary>
        public string Title
        {
            get => title;
            set
            {
                if (title != value)
                {
                    title = value;
                    UpdateRequired = true;
                }
            }
        }

        public string Revision
        {
            get => revision;
            set
            {
                if (revision != value)
                {
                    revision = value;
                    UpdateRequired = true;
                }
            }
        }

        public string Status
        {
            get => status;
            set
            {
                if (status != value)
                {
                    status = value;
                    UpdateRequired = true;
                }
            }
        }

        public string Contact
        {
            get => contact;
            set
            {
                if (contact != value)
                {
                    contact = value;
                    UpdateRequired = true;
                }
            }
        }

        public string Description
        {
            get => description;
            set
            {
                if (description != value)
                {
                    description = value;
                    UpdateRequired = true;
                }
            }
        }

        public int ID
        {
            // The object ID wins when non-zero: object 0 with item 1000 gives 1000, and object 12
            // gives 12. Assignments are ignored.
            get => Parent_Object_ID != 0 ? Parent_Object_ID : Parent_Item_ID;
            set { }
        }

        /// <summary>
        /// Reading or setting Name goes through Description, so setting it marks the object for
        /// update like any Description change.
        /// </summary>
        public string Name
        {
            get => Description;
            set
            {
                Description = value;
            }
        }

        private bool updateRequired = false;

        /// <summary>
        /// Raises UpdateStateChanged only on a real change of the flag, so several property edits
        /// raise it once until the flag is cleared.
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
        /// Writes the backing field directly, so clearing the flag raises no event.
        /// </summary>
        public void ResetUpdateRequired()
        {
            updateRequired = false;
        }
    }
}
