/*
 * Represents one node of a checklist tree with label, value and description strings plus child
 * entries; it counts as a folder only while Children is non-empty. Both binary formats write a
 * version short and the three strings, then hand Children to WriteList or WriteEmbeddedList, so a
 * whole subtree is stored beneath its root entry. XML import fills the same fields one element at
 * a time, and each nested ChecklistEntry element becomes a child. CompareByLabel gives a sort
 * order that puts nulls last.
 */
using EVRALIX.Serialization;
using System.Collections.Generic;
using EVRALIX.Xml;
using EVRALIX.Utility;

namespace EVRALIX.Project.Types
{
    public class ChecklistEntry : IDSISerializer, IXmlReader, IDSIEmbeddedSerializer
    {
        public string Label { get; set; } = string.Empty;
        public string Value { get; set; } = string.Empty;
        public string Description { get; set; } = string.Empty;
        /// <summary>
        /// A non-null but empty Children list still means not a folder; only one or more children
        /// make IsFolder true.
        /// </summary>
        public bool IsFolder => Children != null && Children.Count > 0;
        public List<ChecklistEntry> Children { get; private set; } = new List<ChecklistEntry>();

        public ChecklistEntry()
        {
        }

        public ChecklistEntry(string label)
        {
            Label = label;
        }

        private static readonly short FILEVER = 100;
        public virtual void Read(ProjectReader reader)
        {
            var ver = reader.ReadInt16();
            Label = reader.ReadString();
            Value = reader.ReadString();
            Description = reader.ReadString();
            // Children is read last because Write stores it last, and the two sides must agree on
            // this order.
            reader.ReadList(Children);
        }

        public virtual int Write(ProjectWriter writer)
        {
            writer.Write(FILEVER);
            var bytes = writer.WriteString(Label);
            bytes += writer.WriteString(Value);
            bytes += writer.WriteString(Description);
            bytes += writer.WriteList(Children);

            // The 2 is the version short; the string and list sizes come from the writer's return
            // values.
            return 2 + bytes;
        }

        private static readonly short EmbeddedFILEVER = 100;
        public virtual void ReadEmbeddedFormat(ProjectReader reader)
        {
            var ver = reader.ReadInt16();
            Label = reader.ReadString();
            Value = reader.ReadString();
            Description = reader.ReadString();
            // This mirrors Read except that the children use the embedded list format, which must
            // pair with WriteEmbeddedList on the write side.
            reader.ReadEmbeddedList(Children);
        }

        public virtual int WriteEmbeddedFormat(ProjectWriter writer)
        {
            writer.Write(EmbeddedFILEVER);
            var bytes = writer.WriteString(Label);
            bytes += writer.WriteString(Value);
            bytes += writer.WriteString(Description);
            bytes += writer.WriteEmbeddedList(Children);

            return 2 + bytes;
        }

        public override string ToString() => Label;

        bool IXmlReader.Import(MlReader reader, string NodeName)
        {
            if (NodeName.Equals("Label"))
            {
                // A missing text node sets the field to an empty string and still reports the
                // element as handled.
                Label = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
            }
            else if (NodeName.Equals("Value"))
            {
                Value = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
            }
            else if (NodeName.Equals("Description"))
            {
                Description = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
            }
            else if (NodeName.Equals("ChecklistEntry"))
            {
                // A nested entry that reads back as null is skipped rather than added to Children.
                var checkListEntry = reader.ReadClassData<ChecklistEntry>("ChecklistEntry");
                if (checkListEntry != null)
                    Children.Add(checkListEntry);
            }
            else
            {
                // Any other element name yields false; only the four names above are consumed
                // here.
                return false;
            }
            return true;
        }

        public static int CompareByLabel(ChecklistEntry? e1, ChecklistEntry? e2)
        {
            // Nulls sort after real entries: (null, x) gives 1, (x, null) gives -1, and two nulls
            // compare equal. Two non-null entries are ordered by StringUtil.PartialCompare on
            // their labels.
            if (e1 == null)
            {
                if (e2 == null)
                    return 0;
                else return 1;
            }
            if (e2 == null)
                return -1;

            return StringUtil.PartialCompare(e1.Label, e2.Label);
        }
    }
}
