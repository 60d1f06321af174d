/*
 * Defines two elements of a DASH flow model. SetVariablesNode is a shape holding an ordered list
 * of key/value assignments. It keeps a cloned snapshot of that list so it can tell when the list
 * has been edited. It loads from ML input through Import, emits an assignment_list in XML through
 * either an XmlWriter or a hand-built string, and stores both lists in the binary project format.
 * SoftKey pairs a one-based key number with a label and writes it as a button element with a
 * zero-based index.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;

using EVRALIX.Xml;


using EVRALIX.Serialization;

namespace EVRALIX.DataConverters.DASH.eXpressML
{
    public class SetVariablesNode : DASH_Shape
    {
        /// <summary>
        /// Clears the snapshot and refills it with clones, so later edits to the live Variable
        /// objects do not also change the baseline that HasLimitedChange compares against.
        /// </summary>
        public override void SetOriginalValues()
        {
            base.SetOriginalValues();

            OriginalAssignmentList.Clear();
            foreach (Variable var in AssignmentList)
                OriginalAssignmentList.Add(var.Clone());
        }

        #region Public Properties
        public override string TypeName
        {
            get { return "set_variables"; }
        }
        public override string HeaderText
        {
            // The doubled braces produce literal braces; for NodeID 7 this gives "Set Variables
            // {7}".
            get { return String.Format("Set Variables {{{0}}}", NodeID); }
        }
        public override string DescriptionText
        {
            get
            {
                // One line per assignment after the prefix; x=5 and y=a gives
                // "Set:\r\nx=5\r\ny=a".
                StringBuilder description = new StringBuilder("Set:");
                foreach (Variable var in AssignmentList)
                    description.AppendFormat("\r\n{0}={1}", var.Key, var.Value);
                return description.ToString();
            }
        }

        public List<Variable> AssignmentList { get; private set; } = new List<Variable>();

        public override DASHShapeType ShapeType => DASHShapeType.SetVariablesShape;

        public override bool HasLimitedChange
        {
            get
            {
                if (base.HasLimitedChange)
                    return true;

                // The comparison is positional, so the same assignments in a different order still
                // count as a change.
                if (AssignmentList.Count != OriginalAssignmentList.Count)
                    return true;

                int index = AssignmentList.Count;
                while (--index >= 0)
                    if (!AssignmentList[index].Equals(OriginalAssignmentList[index]))
                        return true;

                return false;
            }
        }

        readonly List<Variable> OriginalAssignmentList = new List<Variable>();
        #endregion

        #region Constructor

        public SetVariablesNode() { }

        /// <summary>
        /// Links the node into a chain in two steps. The caller's node is pointed at this node's
        /// freshly generated Name. Then the ref argument is replaced by this node's new Next path
        /// node, so the caller's next link hangs off this node.
        /// </summary>
        public SetVariablesNode(int nodeID, string variableName, string value, ref PathNode callingNode)
            : base(nodeID, string.Empty)
        {
            Name = Guid.NewGuid();

            var settings = new Variable(variableName, value);
            AssignmentList.Add(settings);

            //Add an Assignment Node
            callingNode.NextNodeID = Name;
            callingNode = this.AddPathNode(PathType.Next);
        }

        public override bool Import(MlReader reader, string NodeName)
        {
            if (NodeName.Equals("VariableSetting"))
            {
                // The attribute is read first; MoveToContent then moves the reader from the
                // attribute back to its element so the text value can be read.
                string varName = reader.ReadAttributeTextValue("variable");

                //Move to the Node's Value
                reader.Reader.MoveToContent();
                // A missing text value is stored as an empty string rather than null.
                string val = reader.ReadTextNodeValue(NodeName) ?? string.Empty;

                var settings = new Variable(varName, val);
                AssignmentList.Add(settings);

                // A clone goes into the snapshot, so an imported node starts out reporting no
                // change.
                OriginalAssignmentList.Add(settings.Clone());
            }
            else
                return false;
            return true;
        }

        /// <summary>
        /// Both lists are deep-cloned separately, so the copy shares no Variable instances with the
        /// source node.
        /// </summary>
        public SetVariablesNode(SetVariablesNode setVariables) : base(setVariables)
        {
            foreach (Variable var in setVariables.AssignmentList)
                this.AssignmentList.Add(var.Clone());

            foreach (Variable var in setVariables.OriginalAssignmentList)
                this.OriginalAssignmentList.Add(var.Clone());
        }

        public override DASH_Shape Clone()
        {
            return new SetVariablesNode(this);
        }
        #endregion Constructor

        #region IDASHNode
        protected override void WriteDASHNodeBody(XmlWriter writer)
        {
            writer.WriteStartElement("assignment_list");

            foreach (Variable var in AssignmentList)
            {
                writer.WriteStartElement("assign");
                // Attributes are written as value then key, the same order the string-based writer
                // uses.
                writer.WriteAttributeString("value", var.Value);
                writer.WriteAttributeString("key", var.Key);
                writer.WriteEndElement();
            }

            writer.WriteEndElement();
        }

        protected override void WriteDASHNodeBody(StringBuilder Xml, int level)
        {
            // The list tag is indented by level spaces and each assign one space deeper; for level
            // 2 that is 2 and 3 spaces after the line break.
            string indent1 = "\r\n" + new string(' ', level);
            string indent2 = "\r\n" + new string(' ', level + 1);

            Xml.AppendFormat("{0}<assignment_list>", indent1);

            foreach (Variable var in AssignmentList)
            {
                // Values are escaped because they sit inside single-quoted attributes.
                Xml.AppendFormat("{0}<assign value='{1}' key='{2}'/>", indent2, System.Security.SecurityElement.Escape(var.Value), System.Security.SecurityElement.Escape(var.Key));
            }
            Xml.AppendFormat("{0}</assignment_list>", indent1);
        }
        #endregion

        #region IDSISerializer
        static readonly short FILEVER = 100;

        protected override void ReadChildFields(ProjectReader reader)
        {
            // Reads two count-prefixed lists, live assignments then the snapshot, in the exact
            // order WriteChildFields writes them.
            short ChildVersion = reader.ReadInt16();

            int ListLength = reader.ReadInt32();
            for (int index = 0; index < ListLength; index++)
            {
                var setting = reader.ReadObject<Variable>();
                // Null objects are skipped, so a list can end up shorter than the count that was
                // read.
                if (setting != null)
                    AssignmentList.Add(setting);
            }

            //Getting the number of settings, and the settings...
            ListLength = reader.ReadInt32();
            for (int index = 0; index < ListLength; index++)
            {
                var setting = reader.ReadObject<Variable>();
                if (setting != null)
                    OriginalAssignmentList.Add(setting);
            }
        }

        protected override int WriteChildFields(ProjectWriter writer)
        {
            int BYTESWRITTEN = 0;
            writer.Write(FILEVER);

            //Writing the number of settings and the settings.
            int ListLength = AssignmentList.Count;
            writer.Write(ListLength);
            foreach (Variable var in AssignmentList)
                BYTESWRITTEN += writer.WriteObject(var);

            //Writing the number of Original Values...
            ListLength = OriginalAssignmentList.Count;
            writer.Write(ListLength);
            foreach (Variable var in OriginalAssignmentList)
                BYTESWRITTEN += writer.WriteObject(var);

            // If two assignments take 20 bytes each and the snapshot is empty, the result is 40 +
            // 10 = 50.
            return BYTESWRITTEN + 10; //2 more for the file version, then 4 more for each int = 10
        }
        #endregion
    }

    public class SoftKey : IXmlReader, IXmlReaderScanAttributes, IDSISerializer
    {
        #region Public Properties
        /// <summary>
        /// Key is one-based as read from key_number; the writers subtract one to get the button
        /// index.
        /// </summary>
        public int Key { get; set; } = -1;
        public string Label { get; set; } = string.Empty;
        #endregion

        #region Constructor
        public SoftKey() { }

        public SoftKey(int key, string label)
        {
            Key = key;
            Label = label;
        }
        #endregion

        #region IXmlReader
        public void WriteXml(XmlWriter writer)
        {
            writer.WriteStartElement("button");
            // Key 3 is written as index='2'.
            int index = Key - 1;
            writer.WriteAttributeString("index", index.ToString());
            writer.WriteAttributeString("text", Label);
            writer.WriteEndElement();
        }

        public void WriteXml(StringBuilder Xml, int depth)
        {
            Xml.Append("\r\n");
            Xml.Append(new string(' ', depth * 2));
            int index = Key - 1;
            // The label is escaped because it sits inside a single-quoted attribute.
            Xml.Append(String.Format("<button index='{0}' text='{1}'/>", index, System.Security.SecurityElement.Escape(Label)));
        }

        public SoftKey Clone()
        {
            return new SoftKey(Key, Label);
        }

        public bool Import(MlReader reader, string NodeName)
        {
            // Returns false because a soft key has no child elements to import; its data comes
            // only from attributes.
            return false;
        }
        #endregion

        #region IXmlReaderScanAttributes
        public void ScanAttributes(string name, string value)
        {
            if (name.Equals("key_number"))
            {
                // A key_number that does not parse as an integer leaves Key unchanged.
                if (int.TryParse(value, out int index))
                    Key = index;
            }
            else if (name.Equals("button_label"))
                Label = value;
        }
        #endregion

        #region IDSISerializer
        static readonly short FILEVER = 100;

        public void Read(ProjectReader reader)
        {
            // The fields are read in the same order Write puts them out: version, key, then label.
            short ChildVersion = reader.ReadInt16();

            Key = reader.ReadInt32();
            Label = reader.ReadString();
        }

        public int Write(ProjectWriter writer)
        {
            writer.Write(FILEVER);

            writer.Write(Key);
            return writer.WriteString(Label) + 6; //2 more for the file version, then 4 for the key.
        }
        #endregion
    }
}
