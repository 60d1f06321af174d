using EVRALIX.Serialization;
using EVRALIX.Xml;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;

namespace EVRALIX.DataConverters.DASH.eXpressML
{
    /// <summary>
    /// This class represents the Restrict Faults node in a DASH test node path.
    /// </summary>
    internal class RestrictFaultsNode : DASH_Shape
    {
        /// <summary>
        /// File format version written first in each node's child fields; the reader consumes it
        /// but ignores its value.
        /// </summary>
        private static readonly short FILEVER = 100;
        /// <summary>
        /// Snapshot of FaultCodes taken by SetOriginalValues; compared element by element in
        /// HasLimitedChange and persisted in the project file.
        /// </summary>
        private readonly List<string> OriginalFaultCodes = new();

        /// <summary>
        /// Save the original values of the node. When changes are made,
        /// use this operation to define the revision.
        /// </summary>
        public override void SetOriginalValues()
        {
            // The base snapshot is taken first so the base change check and this node's check
            // describe the same moment.
            base.SetOriginalValues();
            // Cleared before refilling so repeated snapshots replace the old list instead of
            // appending to it.
            OriginalFaultCodes.Clear();
            OriginalFaultCodes.AddRange(FaultCodes);
        }

        /// <summary>
        /// Gets this <see cref="DASH_Shape"/>'s ShapeType XML name.
        /// </summary>
        public override String TypeName { get { return "restrict_faults"; } }
        /// <summary>
        /// Gets this <see cref="DASH_Shape"/>'s Header text.
        /// </summary>
        public override String HeaderText { get { return "Restrict Faults {" + NodeID.ToString() + "}"; } }
        /// <summary>
        /// Gets this <see cref="DASH_Shape"/>'s description(body) text.
        /// </summary>
        public override String DescriptionText
        {
            get {
                StringBuilder sb = new();
                sb.Append("Fault Codes:");
                foreach (string s in FaultCodes)
                {
                    sb.AppendFormat("\r\n{0}", s);
                }
                return sb.ToString();
            }
        }
        /// <summary>
        /// Gets the enumerated type of this <see cref="DASH_Shape"/>.
        /// </summary>
        public override DASHShapeType ShapeType { get { return DASHShapeType.RestrictFaultsShape; } }
        /// <summary>
        /// Returns true if this <see cref="DASH_Shape">shape</see> has been changed from its loaded state.
        /// </summary>
        public override bool HasLimitedChange
        {
            get
            {
                if (base.HasLimitedChange)
                    return true;

                // A count mismatch returns early, which also keeps the indexed loop below within
                // the bounds of both lists.
                if (FaultCodes.Count != OriginalFaultCodes.Count)
                    return true;
                // Order matters: the same codes in a different order count as a change.
                for (int i = FaultCodes.Count - 1; i >= 0; i--)
                    if (FaultCodes[i] != OriginalFaultCodes[i])
                        return true;
                return false;
            }
        }

        /// <summary>
        /// Gets if this <see cref="DASH_Shape"/> is a sequencial type shape.
        /// </summary>
        /// <remarks>Restrict Fault Nodes cannot be sequencial so this property will always
        /// return <b>false</b>.</remarks>
        public override Boolean IsSequencialShape { get { return false; } }

        /// <summary>
        /// Gets the list of fault codes for this shape.
        /// </summary>
        public List<String> FaultCodes { get; private set; } = [];

        /// <summary>
        /// Creates an instance of a <see cref="RestrictFaultsNode"/>.
        /// </summary>
        public RestrictFaultsNode()
        {
        }

        /// <summary>
        /// Creates an instance of the <see cref="RestrictFaultsNode"/> for a <see cref="DASH_Subfunction">Subfunction</see>.
        /// </summary>
        /// <param name="faultCodes">Fault codes to restrict for this node.</param>
        /// <param name="nodeID">Identifier for this node.</param>
        /// <param name="testInstruction">Description of this node.</param>
        public RestrictFaultsNode(List<String> faultCodes, Int32 nodeID, String testInstruction) : base(nodeID, testInstruction)
        {
            // The codes are copied into this node's own list, so later edits to the caller's list
            // do not reach this node.
            FaultCodes.AddRange(faultCodes);
            // The original list stays empty, so a new node with any fault codes reports a change
            // until SetOriginalValues is called.
            OriginalFaultCodes.Clear();
        }
        /// <summary>
        /// Import this node from a XML file reader..
        /// </summary>
        /// <param name="reader"><see cref="MlReader">XML file reader</see> from which to import from.</param>
        /// <param name="NodeName">Name of the node to import from file.</param>
        /// <returns>Returns <i>true</i> if the node was successfully imported from the file.</returns>
        public override Boolean Import(MlReader reader, string NodeName)
        {
            // The current reader value is taken as a comma separated list; empty entries such as
            // those from ",," or a trailing comma are dropped.
            String[] faults = reader.Reader.Value.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            foreach (String fault in faults)
            {
                // Codes are appended, so importing twice without clearing gives duplicates.
                FaultCodes.Add(fault);
            }
            // Always reports false, whatever was read.
            return false;
        }

        /// <summary>
        /// Creates a copy of the <see cref="RestrictFaultsNode"/> node.
        /// </summary>
        /// <param name="node"><see cref="RestrictFaultsNode"/> node to be copied.</param>
        private RestrictFaultsNode(RestrictFaultsNode node) : base(node)
        {
            // The lists are copied item by item, so the clone and the source never share a list
            // instance.
            foreach (string s in node.FaultCodes)
                FaultCodes.Add(s);
            foreach (string s in node.OriginalFaultCodes)
                OriginalFaultCodes.Add(s);
        }
        /// <summary>
        /// Create a copy of this <see cref="RestrictFaultsNode">Restrict Faults</see> node.
        /// </summary>
        /// <returns>Returns a new instance of this <see cref="RestrictFaultsNode">node</see>.</returns>
        public override DASH_Shape Clone()
        {
            return new RestrictFaultsNode(this);
        }
        /// <summary>
        /// Writes the fault_code_list as a child element body for each fault.
        /// </summary>
        /// <param name="writer">XML writer</param>
        protected override void WriteDASHNodeBody(XmlWriter writer)
        {
            writer.WriteStartElement("fault_code_list");

            foreach (String code in FaultCodes)
                writer.WriteElementString("fault_code", code);

            writer.WriteEndElement();
        }
        /// <summary>
        /// Writes the fault_code_list as a child element body for each fault.
        /// </summary>
        /// <param name="Xml"><see cref="StringBuilder"/> to be written to.</param>
        /// <param name="level">Indent level to use during writing</param>
        protected override void WriteDASHNodeBody(StringBuilder Xml, int level)
        {
            // Indent is one space per level; the child elements sit one space deeper than the list
            // tags.
            string tab0 = "\r\n" + new string(' ', level);
            string tab1 = "\r\n" + new string(' ', level + 1);

            Xml.AppendFormat("{0}<fault_code_list>", tab0);
            foreach (String code in FaultCodes)
                Xml.AppendFormat("{0}<fault_code>{1}</fault_code>", tab1, code);
            Xml.AppendFormat("{0}</fault_code_list>", tab0);
        }

        /// <summary>
        /// Read the node information from the <i>project</i> file.
        /// </summary>
        /// <remarks>This information has already been read from the <i>project</i> file:<br/>
        /// Shape Type,<i>as Byte</i><br/>
        /// Node ID or Name,<i>as Int16 or Guid</i>.</remarks>
        /// <param name="reader">BinaryReader to the project file.</param>
        protected override void ReadChildFields(ProjectReader reader)
        {
            // The reads must mirror WriteChildFields exactly: version, current list, then original
            // list.
            _ = reader.ReadInt16();//Always read file version
            // Each list is a 32-bit count followed by that many strings.
            Int32 count = reader.ReadInt32();
            for (int i = 0; i < count; i++)
                FaultCodes.Add(reader.ReadString());
            count = reader.ReadInt32();
            for (int i = 0; i < count; i++)
                OriginalFaultCodes.Add(reader.ReadString());
        }
        /// <summary>
        /// Write the information for this node to the <i>project</i> file.
        /// </summary>
        /// <remarks>This node must record:<br/>
        /// Shape Type,<i>as Byte</i><br/>
        /// Node ID or Name,<i>as Int16 or Guid</i>.</remarks>
        /// <param name="writer">Binary writer to the project file.</param>
        protected override int WriteChildFields(ProjectWriter writer)
        {
            int fields = 0;
            writer.Write(FILEVER);//Always write file version
            Int32 count = FaultCodes.Count;
            writer.Write(count);
            foreach (String s in FaultCodes)
                fields += writer.WriteString(s);
            count = OriginalFaultCodes.Count;
            writer.Write(count);
            foreach (String s in OriginalFaultCodes)
                fields += writer.WriteString(s);
            // Adds the fixed-size parts to the string byte counts: 2 for the version and 4 for
            // each of the two counts.
            return fields + 10;//2+4+4 bytes
        }
    }
}
