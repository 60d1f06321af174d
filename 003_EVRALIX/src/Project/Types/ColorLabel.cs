/*
 * Describes a colour label attached to a hierarchy element, either an item through Parent_Item_ID
 * or an object through Parent_Object_ID, along with its colour, text, pipe flag and label type. It
 * is saved in a versioned binary record, where version 101 appends Instance_ID, and it is read and
 * written as XML one element per field. StatusVisibility raises StatusVisibilityChanged only when
 * the stored value actually changes. HierID resolves which of the two parent IDs identifies the
 * label.
 */
using SkiaSharp;
using EVRALIX.Serialization;
using System;
using System.Xml;
using EVRALIX.Xml;
using EVRALIX.Draw;

namespace EVRALIX.Project.Types
{
    public class ColorLabel : IDSISerializer, IXmlReader
    {
        public event EventHandler? StatusVisibilityChanged;
        private ColorLabelStatusVisibility colorLabelStatusVisibility;

        public string Instance_ID { get; set; }
        public int Parent_Item_ID { get; set; }
        public int Parent_Object_ID { get; set; }
        public SKColor Color { get; set; }
        public string? Label { get; set; }
        public bool IsPipe { get; set; }
        public ColorLabelType LabelType { get; set; }

        public ColorLabelStatusVisibility StatusVisibility
        {
            get { return colorLabelStatusVisibility; }
            set
            {
                // Assigning the current value returns early, so the event fires only on a real
                // change, and it fires after the field has been updated.
                if (colorLabelStatusVisibility == value)
                    return;

                colorLabelStatusVisibility = value;
                StatusVisibilityChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public int HierID
        {
            get
            {
                // A non-zero item ID wins; otherwise the object ID is returned. For example, item
                // 5 with object 9 gives 5, while item 0 with object 9 gives 9.
                if (Parent_Item_ID != 0)
                    return (Parent_Item_ID);

                return (Parent_Object_ID);
            }
        }

        public ColorLabel()
        {
            Instance_ID = string.Empty;
            // A new label starts with item ID 1000 and object ID 0, so its HierID is 1000 until a
            // parent is assigned.
            Parent_Item_ID = 1000;
            Parent_Object_ID = 0;
            Color = SKColors.White;
            Label = string.Empty;
            IsPipe = false;
            LabelType = ColorLabelType.Standard;
            // The constructor writes the backing field directly, so constructing a label never
            // raises StatusVisibilityChanged.
            colorLabelStatusVisibility = ColorLabelStatusVisibility.Always;
        }

        public ColorLabel(SKColor color,
            string? label,
            ColorLabelType labelType)
        {
            Instance_ID = string.Empty;
            Parent_Item_ID = 1000;
            Parent_Object_ID = 0;
            Color = color;
            Label = label;
            IsPipe = false;
            LabelType = labelType;
            colorLabelStatusVisibility = ColorLabelStatusVisibility.Always;
        }

        private static readonly short FILEVER = 101;
        public void Read(ProjectReader reader)
        {
            var ver = reader.ReadInt16();
            Parent_Item_ID = reader.ReadInt32();
            Parent_Object_ID = reader.ReadInt32();
            Color = reader.ReadColor();
            Label = reader.ReadString();
            IsPipe = reader.ReadBoolean();
            // Version 100 records end after IsPipe, which leaves Instance_ID at its existing
            // value; version 101 and later also carry Instance_ID.
            if (ver >= 101)
            {
                Instance_ID = reader.ReadString();
            }
        }

        public int Write(ProjectWriter writer)
        {
            // LabelType and StatusVisibility are not part of this binary record, so after Read
            // they keep whatever values the constructor set.
            writer.Write(FILEVER);
            writer.Write(Parent_Item_ID);
            writer.Write(Parent_Object_ID);
            writer.WriteSKColor(Color);
            var Bytes = writer.WriteString(Label);
            writer.Write(IsPipe);
            Bytes += writer.WriteString(Instance_ID);
            // The 11 is 2 bytes for the version, 8 for the two int IDs and 1 for IsPipe, added to
            // the sizes WriteString returns for the two strings.
            return 11 + Bytes;
        }

        bool IXmlReader.Import(MlReader reader, string NodeName)
        {
            if (NodeName.Equals("Instance_ID"))
            {
                Instance_ID = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
            }
            else if (NodeName.Equals("Parent_Item_ID"))
            {
                // The XML text is resolved through the main loader's GetItemID rather than parsed
                // as a number. With no loader the ID becomes 0, which makes HierID fall back to
                // Parent_Object_ID.
                Parent_Item_ID = ProjectLoader.MainLoader?.GetItemID(reader.ReadTextNodeValue(NodeName) ?? string.Empty) ?? 0;
            }
            else if (NodeName.Equals("Parent_Object_ID"))
            {
                // Object IDs are resolved through the loader's SortedObjectIDs.FindorAddID; with
                // no loader the ID becomes 0.
                Parent_Object_ID = ProjectLoader.MainLoader?.SortedObjectIDs.FindorAddID(reader.ReadTextNodeValue(NodeName) ?? string.Empty, null) ?? 0;
            }
            else if (NodeName.Equals("Color"))
            {
                Color = ParseData.ReadSKCOLORREFNodeValue(reader, NodeName);
            }
            else if (NodeName.Equals("Label"))
            {
                Label = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
            }
            else if (NodeName.Equals("IsPipe"))
            {
                IsPipe = reader.ReadBooleanNodeValue(NodeName);
            }
            else
            {
                return false;
            }
            return true;
        }

        public void WriteXml(XmlWriter writer, string localName)
        {
            writer.WriteStartElement(localName);
            writer.WriteElementString("Instance_ID", Instance_ID);
            writer.WriteElementString("Parent_Item_ID", Parent_Item_ID.ToString());
            writer.WriteElementString("Parent_Object_ID", Parent_Object_ID.ToString());
            // The colour is written with ToXmlString and read back by
            // ParseData.ReadSKCOLORREFNodeValue, so those two text forms have to stay compatible.
            writer.WriteElementString("Color", Color.ToXmlString());
            writer.WriteElementString("Label", Label);
            writer.WriteElementString("IsPipe", IsPipe.ToString());
            writer.WriteEndElement();
        }
    }
}
