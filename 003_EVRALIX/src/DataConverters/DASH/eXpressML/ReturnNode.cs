using EVRALIX.Serialization;
using EVRALIX.Xml;
using System;
using System.Text;
using System.Xml;

namespace EVRALIX.DataConverters.DASH.eXpressML
{
    /// <summary>
    /// Terminal node that ends a path with a ReturnValue; it writes only a reference element and no
    /// body.
    /// </summary>
    public class ReturnNode : DASH_Shape
    {
        private static readonly short FILEVER = 100;
        /// <summary>
        /// Value captured by SetOriginalValues and compared by HasLimitedChange.
        /// </summary>
        private ReturnValue OriginalValue;

        /// <summary>
        /// Save the original values of the node. When changes are made,
        /// use this operation to define the revision.
        /// </summary>
        public override void SetOriginalValues()
        {
            base.SetOriginalValues();
            // ReturnValue is stored in a single byte in the project file, so this is a plain value
            // copy.
            OriginalValue = Value;
        }

        /// <summary>
        /// Gets this <see cref="DASH_Shape"/>'s ShapeType XML name.
        /// </summary>
        public override String TypeName { get { return "return"; } }
        /// <summary>
        /// Gets this <see cref="DASH_Shape"/>'s Header text.
        /// </summary>
        public override String HeaderText { get { return String.Format("Return {0}", ReturnValueClass.ToXmlString(Value)); } }
        /// <summary>
        /// Gets this <see cref="DASH_Shape"/>'s description(body) text.
        /// </summary>
        public override String DescriptionText { get { return String.Empty; } }
        /// <summary>
        /// Gets the enumerated type of this <see cref="DASH_Shape"/>.
        /// </summary>
        public override DASHShapeType ShapeType { get { return DASHShapeType.ReturnShape; } }
        /// <summary>
        /// Returns true if this <see cref="DASH_Shape">shape</see> has been changed from its loaded state.
        /// </summary>
        public override bool HasLimitedChange { get { return base.HasLimitedChange || (Value != OriginalValue); } }

        /// <summary>
        /// Gets or sets the ReturnValue <see cref="ReturnValue">value</see> for this node.
        /// </summary>
        public ReturnValue Value { get; set; }
        /// <summary>
        /// Creates an instance of a<see cref="ReturnNode">node</see>.
        /// </summary>
        public ReturnNode()
        {
            Value = ReturnValue.NotSpecified;
            OriginalValue = ReturnValue.NotSpecified;
        }
        /// <summary>
        /// Creates an instance of the <see cref="ReturnNode"/> for a <see cref="DASH_Subfunction">Subfunction</see>.
        /// </summary>
        /// <param name="value">Return <see cref="ReturnValue">value</see> for this node.</param>
        public ReturnNode(ReturnValue value)
        {
            // Only this constructor assigns a fresh Guid name; the parameterless one leaves Name
            // at the base default.
            Name = Guid.NewGuid();//Terminal nodes only have a Guid
            Value = value;
            // The original is NotSpecified, so a node built with any other value reports a change
            // until a snapshot is taken.
            OriginalValue = ReturnValue.NotSpecified;
        }

        /// <summary>
        /// Creates a copy of the <see cref="ReturnNode"/> node.
        /// </summary>
        /// <param name="node"><see cref="ReturnNode"/> node to be copied.</param>
        private ReturnNode(ReturnNode node) : base(node)
        {
            Value = node.Value;
            OriginalValue = node.OriginalValue;
        }
        /// <summary>
        /// Create a copy of this <see cref="ReturnNode">node</see>.
        /// </summary>
        /// <returns>Returns a new instance of this <see cref="ReturnNode">node</see>.</returns>
        public override DASH_Shape Clone()
        {
            return new ReturnNode(this);
        }

        /// <summary>
        /// Write the <i>node</i> information out as an XML string.<br/>
        /// This method writes a simple node reference.
        /// </summary>
        /// <param name="writer">XML writer.</param>
        public override void WriteDASHNode(XmlWriter writer)
        {
            writer.WriteStartElement("node");
            writer.WriteAttributeString("type", DASHShapeTypeClass.ToXmlString(ShapeType));
            writer.WriteAttributeString("name", this.Name.ToString());
            // The enum member name is written here, while HeaderText uses
            // ReturnValueClass.ToXmlString; the two texts may differ.
            writer.WriteAttributeString("value", this.Value.ToString());
            writer.WriteEndElement();
        }
        /// <summary>
        /// Writes the shape as an XML string.
        /// </summary>
        /// <param name="Xml"><see cref="StringBuilder"/> to be written to.</param>
        /// <param name="level">Indent level to use during writing.</param>
        public override void WriteDASHNode(StringBuilder Xml, int level)
        {
            Xml.Append("\r\n");
            // With a level of zero or less the element starts the line with no indentation.
            if (level > 0) Xml.Append(new String(' ', level));
            // The type is a literal here, unlike the XmlWriter overload, which takes it from
            // ShapeType.
            Xml.Append($"<node type='return' name='{Name}' value='{Value}' />");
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
            // Each value takes one byte; any byte value is cast to the enum, even one with no
            // defined member.
            Value = (ReturnValue)reader.ReadByte();
            OriginalValue = (ReturnValue)reader.ReadByte();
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
            writer.Write((Byte)Value);
            writer.Write((Byte)OriginalValue);
            // 2 bytes for the version plus one byte for each of the two values.
            return 4; //2(FILEVER)+2Bytes
        }
    }

}
