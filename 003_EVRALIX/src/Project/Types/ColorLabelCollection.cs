/*
 * Keeps colour labels in one list, with a lookup by parent IDs and a routine that adds a
 * placeholder label for a hierarchy element and colour that lack one. Binary storage is a version
 * short and a count, followed by each label via WriteObject. XML storage is a wrapper element with
 * one ColorLabel child per entry, which Import reads back. The new Add, Remove and Clear hide the
 * List members and pass straight through, so they only apply when called through this type.
 */
using SkiaSharp;
using EVRALIX.Serialization;
using System.Collections.Generic;
using System.Xml;
using EVRALIX.Xml;

namespace EVRALIX.Project.Types
{
    public class ColorLabelCollection : List<ColorLabel>, IDSISerializer, IXmlReader
    {
        public ColorLabelCollection() { }

        public new void Add(ColorLabel colorLabel)
        {
            base.Add(colorLabel);
        }

        public new bool Remove(ColorLabel colorLabel)
        {
            return base.Remove(colorLabel);
        }

        public new void Clear()
        {
            base.Clear();
        }
        private static readonly short FILEVER = 100;
        public void Read(ProjectReader reader)
        {
            var ver = reader.ReadInt16();
            var count = reader.ReadInt32();

            for (var i = 0; i < count; i++)
            {
                var label = reader.ReadObject<ColorLabel>();
                // Null reads are skipped, so the stored count is an upper bound on how many labels
                // are added.
                if (label != null)
                    Add(label);
            }
        }

        public int Write(ProjectWriter writer)
        {
            writer.Write(FILEVER);
            var count = Count;
            writer.Write(count);
            // Bytes starts at 6 for the version short and the int count.
            var Bytes = 6;
            for (var i = 0; i < count; i++)
            {
                 Bytes += writer.WriteObject(this[i]);
            }
            return Bytes;
        }

        public List<ColorLabel> FindColorLabelsForDesignID(int parent_Item_ID, int parent_Object_ID)
        {
            List<ColorLabel> colorLabels = new List<ColorLabel>();
            foreach (ColorLabel sc in this)
            {
                // Both IDs must match exactly. The result is a new list, empty when nothing
                // matches, so adding to or removing from it leaves the collection untouched.
                if (sc.Parent_Item_ID == parent_Item_ID && sc.Parent_Object_ID == parent_Object_ID)
                {
                    colorLabels.Add(sc);
                }
            }
            return colorLabels;
        }

        public bool Import(MlReader reader, string NodeName)
        {
            if (NodeName.Equals("ColorLabel"))
            {
                // Each ColorLabel element is read as a whole object and appended in document
                // order.
                Add(reader.ReadClassData<ColorLabel>(NodeName)!);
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
            foreach (ColorLabel colorLabel in this)
            {
                colorLabel.WriteXml(writer, "ColorLabel");
            }
            writer.WriteEndElement();
        }

        public void AddMissingColorLabel(int hierID,
                                        SKColor color,
                                        bool isPipe,
                                        bool parentIsObject,
                                        bool isWire = false)
        {
            ColorLabel colorLabel;
            bool colorLabelFound = false;
            int numLabels = Count;
            // A label counts as found when its HierID and colour equal the arguments; for wires
            // its IsPipe must match too, while for non-wires the pipe flag is ignored. For
            // example, a non-wire call for hierID 7 in red finds a red pipe label on 7 and adds
            // nothing.
            for (int i = 0; i < numLabels; i++)
            {
                colorLabel = this[i];
                if (colorLabel.HierID == hierID)
                {
                    if (isWire == false || colorLabel.IsPipe == isPipe)
                    {
                        if (colorLabel.Color.Equals(color))
                        {
                            colorLabelFound = true;
                            break;
                        }
                    }
                }
            }

            if (colorLabelFound == false)
            {
                colorLabel = new ColorLabel();
                // parentIsObject decides which ID slot receives hierID and zeroes the other. With
                // a non-zero hierID, the new label's HierID therefore equals hierID.
                if (parentIsObject == false)
                {
                    colorLabel.Parent_Item_ID = hierID;
                    colorLabel.Parent_Object_ID = 0;
                }
                else
                {
                    colorLabel.Parent_Item_ID = 0;
                    colorLabel.Parent_Object_ID = hierID;
                }
                colorLabel.Color = color;
                colorLabel.IsPipe = isPipe;
                colorLabel.Label = "<Unlabeled>";
                // Only wire calls set LabelType to Pipe or Wire; other calls keep the Standard
                // type from the constructor.
                if (isWire)
                {
                    if (isPipe)
                        colorLabel.LabelType = ColorLabelType.Pipe;
                    else
                        colorLabel.LabelType = ColorLabelType.Wire;
                }

                Add(colorLabel);
            }
        }
    }
}
