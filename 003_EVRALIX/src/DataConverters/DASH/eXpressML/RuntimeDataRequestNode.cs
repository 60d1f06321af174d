using EVRALIX.Xml;
using EVRALIX.Serialization;
using System;
using System.Text;
using System.Xml;

namespace EVRALIX.DataConverters.DASH.eXpressML
{
    /// <summary>
    /// This class represents the Runtime Data Request node in a DASH test node path.
    /// </summary>
    public class RuntimeDataRequestNode : DASH_Shape
    {
        static readonly short FILEVER = 100;
        /// <summary>
        /// Empty defaults match the property defaults, so a new node reports no change for these
        /// fields.
        /// </summary>
        private String OriginalLRU = String.Empty;
        private String OriginalRTD_ID = String.Empty;

        /// <summary>
        /// Save the original values of the node. When changes are made,
        /// use this operation to define the revision.
        /// </summary>
        public override void SetOriginalValues()
        {
            base.SetOriginalValues();
            // Strings are immutable, so keeping the references is enough for a snapshot.
            this.OriginalLRU = this.LRU;
            this.OriginalRTD_ID = this.RTD_ID;
        }

        /// <summary>
        /// Gets this <see cref="DASH_Shape"/>'s ShapeType XML name.
        /// </summary>
        public override String TypeName { get { return "rtd_request"; } }
        /// <summary>
        /// Gets this <see cref="DASH_Shape"/>'s Header text.
        /// </summary>
        public override String HeaderText { get { return String.Format("RTD Request {{{0}}}", this.NodeID); } }
        /// <summary>
        /// Gets this <see cref="DASH_Shape"/>'s description(body) text.
        /// </summary>
        public override String DescriptionText
        {
            get
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendFormat("LRU: {0}", this.LRU);
                sb.AppendFormat("\r\nRTD ID: {0}", this.RTD_ID);
                return sb.ToString();
            }
        }
        /// <summary>
        /// Gets the enumerated type of this <see cref="DASH_Shape"/>.
        /// </summary>
        public override DASHShapeType ShapeType { get { return DASHShapeType.RuntimeDataRequestShape; } }
        /// <summary>
        /// Returns true if this <see cref="DASH_Shape">shape</see> has been changed from its loaded state.
        /// </summary>
        public override bool HasLimitedChange { get { return base.HasLimitedChange || (this.LRU != this.OriginalLRU) || (this.RTD_ID != this.OriginalRTD_ID); } }

        /// <summary>
        /// Gets the LRU identity for the runtime request.
        /// </summary>
        public String LRU { get; set; } = String.Empty;
        /// <summary>
        /// Gets the RTD ID for the runtime datta request.
        /// </summary>
        public String RTD_ID { get; set; } = String.Empty;
        /// <summary>
        /// Creates an instance of the <see cref="RuntimeDataRequestNode"/> for a <see cref="DASH_Subfunction">Subfunction</see>.
        /// </summary>
        public RuntimeDataRequestNode()
        {
        }

        /// <summary>
        /// Scan XML node - find attributes.
        /// </summary>
        /// <param name="name">XML name.</param>
        /// <param name="value">Value text.</param>
        public override void ScanAttributes(String name, String value)
        {
            // Attribute names are matched in lower case; any name other than these is ignored.
            switch (name.ToLower())
            {
                // The writers emit "lru_identity"; "lru" is also accepted.
                case "lru":
                case "lru_identity": this.LRU = value; break;
                case "rtd_id": this.RTD_ID = value; break;
            }
        }

        /// <summary>
        /// Creates a copy of the <see cref="RuntimeDataRequestNode"/> node.
        /// </summary>
        /// <param name="node"><see cref="RuntimeDataRequestNode"/> node to be copied.</param>
        private RuntimeDataRequestNode(RuntimeDataRequestNode node) : base(node)
        {
            this.LRU = node.LRU;
            this.RTD_ID = node.RTD_ID;
            this.OriginalLRU = node.OriginalLRU;
            this.OriginalRTD_ID = node.OriginalRTD_ID;
        }
        /// <summary>
        /// Create a copy of this <see cref="RuntimeDataRequestNode">Runtime Request</see> node.
        /// </summary>
        /// <returns>Returns a new instance of this <see cref="RuntimeDataRequestNode">node</see>.</returns>
        public override DASH_Shape Clone()
        {
            return new RuntimeDataRequestNode(this);
        }
        /// <summary>
        /// Writes the node specific attributes to the XML output file.
        /// </summary>
        /// <param name="writer">XML writer</param>
        protected override void WriteCustomAttributes(XmlWriter writer)
        {
            writer.WriteAttributeString("lru_identity", this.LRU);
            writer.WriteAttributeString("rtd_id", this.RTD_ID);
        }
        /// <summary>
        /// Writes the node type specific attributes to the XML output file.
        /// </summary>
        /// <param name="Xml"><see cref="StringBuilder"/> to be written to.</param>
        protected override void WriteCustomAttributes(StringBuilder Xml)
        {
            Xml.AppendFormat(" lru_identity='{0}'", System.Security.SecurityElement.Escape(this.LRU));
            Xml.AppendFormat(" rtd_id='{0}'", System.Security.SecurityElement.Escape(this.RTD_ID));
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
            // Field order must match WriteChildFields: the two current values, then the two
            // originals.
            this.LRU = reader.ReadString();
            this.RTD_ID = reader.ReadString();
            this.OriginalLRU = reader.ReadString();
            this.OriginalRTD_ID = reader.ReadString();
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
            // Returns the total bytes written: the string counts plus 2 for the version.
            return writer.WriteString(this.LRU)
                + writer.WriteString(this.RTD_ID)
                + writer.WriteString(this.OriginalLRU)
                + writer.WriteString(this.OriginalRTD_ID)
                + 2;//2(FILEVER) bytes
        }
    }
}
