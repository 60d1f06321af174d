/*
 * Carries a collection of design attributes tied to a parent item or object. It moves that data
 * through the project binary stream, an embedded variant with the same layout, and XML import and
 * export. Stream reads and Import assign the backing fields directly. The public property setters
 * instead mark the object as needing an update and raise UpdateStateChanged when that flag first
 * changes. ID prefers the parent object over the parent item, and Name is derived from ID.
 */
using System;
using EVRALIX.Project.IDs;
using EVRALIX.Project.Types;
using EVRALIX.Serialization;
using EVRALIX.Xml;

namespace EVRALIX.Project.Design
{
    public class DesignAttributes : IDSISerializer, IID, IXmlReader, IDSIEmbeddedSerializer, IAttr
    {
        private static readonly short FILEVER = 101;
        private static readonly short EmbeddedFILEVER = 101;

        public string instance_ID = string.Empty;
        public int parent_Item_ID;
        public int parent_Object_ID;

        public AttributeCollection Attributes { get; private set; } = new();

        public DesignAttributes()
        {
            instance_ID = string.Empty;
            // A new instance starts attached to item 1000 with no parent object, so ID reports
            // 1000 until either is changed.
            parent_Item_ID = 1000;
            parent_Object_ID = 0;
            Attributes = [];
            updateRequired = false;
        }

        public void Read(ProjectReader reader)
        {
            short fileVersion = reader.ReadInt16();
            parent_Item_ID = reader.ReadInt32();
            parent_Object_ID = reader.ReadInt32();
            reader.ReadClassData(Attributes);
            // Version 100 streams end before the instance ID, so it is read only from 101 onward
            // and otherwise keeps its current value.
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
            int length = writer.WriteObject(Attributes);
            length += writer.WriteString(instance_ID);

            // The 8 covers the two 32-bit parent IDs and the 2 the version short; the attribute
            // and string lengths come from the writer calls.
            return 8 + length + 2;
        }

        /// <summary>
        /// Reads the same field order as Read, and tests the embedded version number against 101 in
        /// the same way.
        /// </summary>
        public void ReadEmbeddedFormat(ProjectReader reader)
        {
            short fileVersion = reader.ReadInt16();
            parent_Item_ID = reader.ReadInt32();
            parent_Object_ID = reader.ReadInt32();
            reader.ReadClassData(Attributes);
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
            int length = writer.WriteObject(Attributes);
            length += writer.WriteString(instance_ID);

            return 8 + length + 2;
        }

        bool IXmlReader.Import(MlReader reader, string NodeName)
        {
            if (NodeName.Equals("Instance_ID"))
            {
                instance_ID = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
            }
            else if (NodeName.Equals("Parent_Item_ID"))
            {
                // Item and object IDs arrive as text and are turned into integers through the main
                // loader. With no loader the item ID falls back to 0, unlike the constructor's
                // 1000.
                parent_Item_ID = ProjectLoader.MainLoader?.GetItemID(reader.ReadTextNodeValue(NodeName) ?? string.Empty) ?? 0;
            }
            else if (NodeName.Equals("Parent_Object_ID"))
            {
                parent_Object_ID = ProjectLoader.MainLoader?.SortedObjectIDs.FindorAddID(reader.ReadTextNodeValue(NodeName) ?? string.Empty) ?? 0;
            }
            else if (NodeName.Equals("Design_Attribute"))
            {
                // Each Design_Attribute element adds one entry, and a null result is skipped. Any
                // node name not handled here returns false.
                Attr? attribute = reader.ReadClassData<Attr>(NodeName);
                if (attribute != null)
                {
                    Attributes.Add(attribute);
                }
            }
            else
            {
                return false;
            }

            return true;
        }

        public void WriteXml(System.Xml.XmlWriter writer)
        {
            writer.WriteStartElement("Design_Attributes");
            writer.WriteElementString("Instance_ID", instance_ID);
            // Element names match those Import recognises, so this output can be read back through
            // Import.
            writer.WriteElementString("Parent_Item_ID", Parent_Item_ID.ToString());
            writer.WriteElementString("Parent_Object_ID", Parent_Object_ID.ToString());

            int count = Attributes.Count;
            for (int i = 0; i < count; i++)
            {
                Attributes[i].WriteXml(writer, "Design_Attribute");
            }

            writer.WriteEndElement();
        }

        //IID Members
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

        public int ID
        {
            // The object ID wins when non-zero: object 0 with item 1000 gives 1000, and object 7
            // gives 7. The setter discards the value.
            get => Parent_Object_ID != 0 ? Parent_Object_ID : Parent_Item_ID;
            set { }
        }

        public string Name
        {
            get => $"Attributes: {ID}";
            set { }
        }

        private bool updateRequired = false;
        /// <summary>
        /// The event fires only when the flag actually changes, so repeated edits raise it once.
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

        public void ResetUpdateRequired()
        {
            // Clears the backing field directly, so no UpdateStateChanged event is raised for the
            // reset.
            updateRequired = false;
        }
    }
}
