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
    /// This class represents the Remove Ambiguity node in a DASH test node path.
    /// </summary>
    public class SetAmbiguityNode : DASH_Shape
    {
        /// <summary>
        /// Version written first in the child fields and skipped on read.
        /// </summary>
        static readonly short FILEVER = 100;
        private String OriginalFaultCode = String.Empty;
        /// <summary>
        /// Readonly only fixes the field after construction; the constructors still replace this
        /// list instance.
        /// </summary>
        private readonly List<String> OriginalAmbiguityList = new List<String>();

        /// <summary>
        /// Save the original values of the node. When changes are made,
        /// use this operation to define the revision.
        /// </summary>
        public override void SetOriginalValues()
        {
            base.SetOriginalValues();
            this.OriginalFaultCode = this.FaultCode;
            // Cleared and refilled rather than replaced, so the readonly list instance is reused.
            this.OriginalAmbiguityList.Clear();
            this.OriginalAmbiguityList.AddRange(this.AmbiguityList);
        }

        /// <summary>
        /// Gets this <see cref="DASH_Shape"/>'s ShapeType XML name.
        /// </summary>
        public override String TypeName { get { return "set_ambiguity_group"; } }
        /// <summary>
        /// Gets this <see cref="DASH_Shape"/>'s Header text.
        /// </summary>
        public override String HeaderText { get { return string.Format("Set Ambiguities {{{0}}}", this.NodeID); } }
        /// <summary>
        /// Gets this <see cref="DASH_Shape"/>'s description(body) text.
        /// </summary>
        public override String DescriptionText
        {
            get
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendFormat("Fault Code: {0}", this.FaultCode);
                sb.AppendFormat("\r\nAmbiguities: ");
                int cnt = this.AmbiguityList.Count;
                for (int i = 0; i < cnt; i++)
                {
                    if (i > 0) sb.Append(",");
                    sb.Append(" " + this.AmbiguityList[i]);
                }
                return sb.ToString();
            }
        }
        /// <summary>
        /// Gets the enumerated type of this <see cref="DASH_Shape"/>.
        /// </summary>
        public override DASHShapeType ShapeType { get { return DASHShapeType.SetAmbiguityShape; } }
        /// <summary>
        /// Returns true if this <see cref="DASH_Shape">shape</see> has been changed from its loaded state.
        /// </summary>
        public override bool HasLimitedChange
        {
            get
            {
                // Equal counts are required before the indexed loop, which reads both lists at the
                // same index.
                if (base.HasLimitedChange || (this.FaultCode != this.OriginalFaultCode) || (this.AmbiguityList.Count != this.OriginalAmbiguityList.Count))
                    return true;

                int i = this.AmbiguityList.Count;
                // Compares from the last item back to the first; any difference in position or
                // value is a change.
                while (--i >= 0)
                    if (this.AmbiguityList[i] != this.OriginalAmbiguityList[i])
                        return true;

                return false;
            }
        }

        /// <summary>
        /// Gets the fault code being diagnosed.
        /// </summary>
        public String FaultCode { get; set; } = String.Empty;
        /// <summary>
        /// Gets the list of <i>ambiguous</i> failures remaining to detect.  This list replaces
        /// any existing list.
        /// </summary>
        public List<String> AmbiguityList { get; private set; } = new List<String>();

        /// <summary>
        /// Creates an instance of a <see cref="SetAmbiguityNode">Remove Ambiguity</see> node.
        /// </summary>
        public SetAmbiguityNode()
        {
            this.FaultCode = String.Empty;
            // Replaces the list set by the initializer, so a fresh empty list is used either way.
            this.AmbiguityList = new List<String>();
            this.OriginalFaultCode = String.Empty;
            this.OriginalAmbiguityList = new List<String>();
        }
        /// <summary>
        /// Creates an instance of the <see cref="SetAmbiguityNode"/> for a <see cref="DASH_Subfunction">Subfunction</see>.
        /// </summary>
        /// <param name="suspects">Ambiguous fault codes <em>remaining</em> in the groupt after
        /// applying this node.</param>
        /// <param name="faultCode">Fault code to restrict from testing.</param>
        /// <param name="nodeID">Identifier for this node.</param>
        /// <param name="testInstructions">Instructions to the test engineer when this test is executed on an ECU.</param>
        public SetAmbiguityNode(List<String> suspects, String faultCode, Int32 nodeID, String testInstructions, ref PathNode callingNode)
            : base(nodeID, testInstructions)
        {
            this.FaultCode = faultCode;
            // ToList copies the suspects, so the caller's list is not shared with this node.
            this.AmbiguityList = suspects.ToList();
            // The original values are left empty, so a newly built node counts as changed.
            this.OriginalFaultCode = String.Empty;
            this.OriginalAmbiguityList = new List<String>();
            this.Name = Guid.NewGuid();
            // Links the caller's current path to this node through its new Guid name before the
            // caller's path is replaced.
            callingNode.NextNodeID = this.Name;
            // The caller's path node is replaced by a Next path from this node, so the next shape
            // added connects here.
            callingNode = AddPathNode(PathType.Next);
        }
        /// <summary>
        /// Creates a copy of the <see cref="SetAmbiguityNode"/> node.
        /// </summary>
        /// <param name="node"><see cref="SetAmbiguityNode"/> node to be copied.</param>
        private SetAmbiguityNode(SetAmbiguityNode node) : base(node)
        {
            this.FaultCode = node.FaultCode;
            // Relies on the base copy constructor having run first and the list initializers
            // leaving empty lists.
            foreach (String s in node.AmbiguityList)
                this.AmbiguityList.Add(s);
            this.OriginalFaultCode = node.OriginalFaultCode;
            foreach (String s in node.OriginalAmbiguityList)
                this.OriginalAmbiguityList.Add(s);
        }
        /// <summary>
        /// Create a copy of this <see cref="SetAmbiguityNode">Remove Ambiguity</see> node.
        /// </summary>
        /// <returns>Returns a new instance of this <see cref="SetAmbiguityNode">node</see>.</returns>
        public override DASH_Shape Clone()
        {
            return new SetAmbiguityNode(this);
        }
        /// <summary>
        /// Writes the node specific attributes to the XML output file.
        /// </summary>
        /// <param name="writer">XML writer</param>
        protected override void WriteCustomAttributes(XmlWriter writer)
        {
            writer.WriteAttributeString("fault_code", this.FaultCode);
        }
        /// <summary>
        /// Writes the ambiguity_list as a child element body for each list item.
        /// </summary>
        /// <param name="writer">XML writer</param>
        protected override void WriteDASHNodeBody(XmlWriter writer)
        {
            writer.WriteStartElement("ambiguity_list");

            foreach (String ambiguity in this.AmbiguityList)
                writer.WriteElementString("ambiguity", ambiguity);

            writer.WriteEndElement();
        }
        /// <summary>
        /// Writes the node type specific attributes to the XML output file.
        /// </summary>
        /// <param name="Xml"><see cref="StringBuilder"/> to be written to.</param>
        protected override void WriteCustomAttributes(StringBuilder Xml)
        {
            Xml.AppendFormat(" fault_code='{0}'", System.Security.SecurityElement.Escape(this.FaultCode));
        }
        /// <summary>
        /// Writes the ambiguity_list as a child element body for each list item.
        /// </summary>
        /// <param name="Xml"><see cref="StringBuilder"/> to be written to.</param>
        /// <param name="level">Indent level to use during writing</param>
        protected override void WriteDASHNodeBody(StringBuilder Xml, int level)
        {
            string tab0 = "\r\n" + new string(' ', level);
            string tab1 = "\r\n" + new string(' ', level + 1);

            Xml.AppendFormat("{0}<ambiguity_list>", tab0);
            foreach (String ambiguity in this.AmbiguityList)
                Xml.AppendFormat("{0}<ambiguity>{1}</ambiguity>", tab1, ambiguity);
            Xml.AppendFormat("{0}</ambiguity_list>", tab0);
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
            _ = reader.ReadInt16();//Always read file version
            // The order is the fault code, its counted list, then the original code and its
            // counted list.
            this.FaultCode = reader.ReadString();
            Int32 count = reader.ReadInt32();
            for (int i = 0; i < count; i++)
                this.AmbiguityList.Add(reader.ReadString());
            this.OriginalFaultCode = reader.ReadString();
            count = reader.ReadInt32();
            for (int i = 0; i < count; i++)
                this.OriginalAmbiguityList.Add(reader.ReadString());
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
            writer.Write(FILEVER);//Always write file version
            int fields = writer.WriteString(this.FaultCode);
            Int32 count = this.AmbiguityList.Count;
            writer.Write(count);
            foreach (String s in this.AmbiguityList)
                fields += writer.WriteString(s);
            fields += writer.WriteString(this.OriginalFaultCode);
            count = this.OriginalAmbiguityList.Count;
            writer.Write(count);
            foreach (String s in this.OriginalAmbiguityList)
                fields += writer.WriteString(s);
            // 2 bytes for the version plus 4 for each of the two list counts, added to the string
            // byte counts.
            return fields + 10;//2(FILEVER)+4+4 bytes
        }
        /// <summary>
        /// Add a new <see cref="SetAmbiguityNode"/> node to the subfunction being built.
        /// </summary>
        /// <param name="subfunction">Subfunction which is being created.</param>
        /// <param name="suspects">Ambiguous fault codes <em>remaining</em> in the groupt after
        /// applying this node.</param>
        /// <param name="faultCode">Fault code to restrict from testing.</param>
        /// <param name="nextNodePath">Reference to the <see cref="PathNode">node path</see>
        /// variable to be written next.</param>
        public static void AddNewToSubfunction(DASH_Subfunction subfunction, List<String> suspects, String faultCode, ref PathNode nextNodePath)
        {
            // The ID is one above the current shape count, for example 6 when five shapes exist;
            // it is passed by ref so the collection can advance it.
            int nodeID = subfunction.Shapes.Count + 1;
            // The constructor updates nextNodePath, which the add call then uses for the
            // sequential link.
            SetAmbiguityNode node = new(suspects, faultCode, nodeID, testInstructions: string.Empty, ref nextNodePath);
            subfunction.Shapes.AddSequencialDASHShape(node, ref nodeID, ref nextNodePath);
        }
        /// <summary>
        /// Add a new <see cref="SetAmbiguityNode"/> node to the subfunction being built.
        /// </summary>
        /// <param name="subfunction">Subfunction which is being created.</param>
        /// <param name="suspects">Ambiguous fault codes <em>remaining</em> in the groupt after
        /// applying this node.</param>
        /// <param name="faultCode">Fault code to restrict from testing.</param>
        public static void AddNewToSubfunction(DASH_ShapeCollection shapes, Int32 nextID, List<String> suspects, String faultCode)
        {
            // A throwaway path node absorbs the constructor's linking, so this overload adds the
            // node without connecting it to any path.
            PathNode nextNodePath = new PathNode();
            SetAmbiguityNode node = new(suspects, faultCode, nextID, string.Empty, ref nextNodePath);
            shapes.Add(node);
        }
    }
}
