using EVRALIX.Xml;
using EVRALIX.Serialization;
using System;
using System.Security;
using System.Text;
using System.Xml;

namespace EVRALIX.DataConverters.DASH.eXpressML
{
    /// <summary>
    /// This class represents the Script Decision node in a DASH test node path.
    /// </summary>
    public class ScriptDecisionNode : DASH_Shape
    {
        static readonly short FILEVER = 100;
        /// <summary>
        /// Snapshot of PathType; it is persisted as a byte alongside the original strings.
        /// </summary>
        private DASHPathType OriginalPathType;
        private String OriginalModulePath = String.Empty;
        private String OriginalFunction = String.Empty;
        private String OriginalParameters = String.Empty;

        /// <summary>
        /// Gets or sets the path followed after a pass.
        /// </summary>
        public DASHPathType PathType { get; set; }

        /// <summary>
        /// Save the original values of the node. When changes are made,
        /// use this operation to define the revision.
        /// </summary>
        public override void SetOriginalValues()
        {
            base.SetOriginalValues();
            // Every editable field is captured here; a field added later must also go into
            // HasLimitedChange, the copy constructor and both project file methods.
            this.OriginalPathType = this.PathType;
            this.OriginalModulePath = this.ModulePath;
            this.OriginalFunction = this.Function;
            this.OriginalParameters = this.Parameters;
        }

        /// <summary>
        /// Gets this <see cref="DASH_Shape"/>'s ShapeType XML name.
        /// </summary>
        public override String TypeName { get { return "script_decision"; } }
        /// <summary>
        /// Gets this <see cref="DASH_Shape"/>'s Header text.
        /// </summary>
        public override String HeaderText { get { return String.Format("Script Decision {{{0}}}", this.NodeID); } }
        /// <summary>
        /// Gets this <see cref="DASH_Shape"/>'s description(body) text.
        /// </summary>
        public override String DescriptionText
        {
            get
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendFormat("Script Path: {0}.{1}", this.ModulePath, this.Function);
                sb.AppendFormat("\r\nParameters: {0}", this.Parameters);
                return sb.ToString();
            }
        }
        /// <summary>
        /// Gets the enumerated type of this <see cref="DASH_Shape"/>.
        /// </summary>
        public override DASHShapeType ShapeType { get { return DASHShapeType.ScriptDecisionShape; } }
        /// <summary>
        /// Returns true if this <see cref="DASH_Shape">shape</see> has been changed from its loaded state.
        /// </summary>
        public override bool HasLimitedChange { get { return base.HasLimitedChange || (this.PathType != this.OriginalPathType) || (this.ModulePath != this.OriginalModulePath)
            || (this.Function != this.OriginalFunction) || (this.Parameters != this.OriginalParameters); } }

        /// <summary>
        /// Gets if this <see cref="DASH_Shape"/> is a sequencial type item.
        /// </summary>
        /// <remarks>Yes if and only if the <see cref="PathType"/> property is
        /// <see cref="DASHPathType.next"/>.</remarks>
        public override Boolean IsSequencialShape { get { return (this.PathType == DASHPathType.next); } }

        /// <summary>
        /// Gets the name of the <see cref="Module">Module</see> to execute when this node is reached.
        /// </summary>
        public String ModulePath { get; set; } = String.Empty;
        /// <summary>
        /// Gets the name of the <see cref="ModuleMethod">Function</see> to execute when this node is reached.
        /// </summary>
        public String Function { get; set; } = String.Empty;
        /// <summary>
        /// Gets the parameters, if any, to pass to the <see cref="Function"/> when executed.
        /// </summary>
        public String Parameters { get; set; } = String.Empty;

        /// <summary>
        /// Creates an instance of the <see cref="ScriptDecisionNode"/> for a <see cref="DASH_Subfunction">Subfunction</see>.
        /// </summary>
        public ScriptDecisionNode()
        {
        }
        /// <summary>
        /// Scan XML node - find attributes.
        /// </summary>
        /// <param name="name">XML name.</param>
        /// <param name="value">Value text.</param>
        public override void ScanAttributes(String name, String value)
        {
            switch (name.ToLower())
            {
                // The module, function and parameters may come from attributes or from child
                // elements through Import.
                case "path_type": this.PathType = DASHPathTypeClass.Parse(value); break;
                case "module_path": this.ModulePath = value ?? String.Empty; break;
                case "function": this.Function = value ?? String.Empty; break;
                case "parameters": this.Parameters = value ?? String.Empty; break;
            }
        }
        /// <summary>
        /// Import a new instance of the <see cref="ScriptDecisionNode"/>'s properties from 
        /// an existing XML file.
        /// </summary>
        /// <param name="reader">XML reader for an open file.</param>
        /// <param name="NodeName">Name of the current node to read values from.</param>
        /// <returns>Returns <i>true</i> if the node existed and was successfully read.</returns>
        public override Boolean Import(MlReader reader, string NodeName)
        {
            // Names are compared exactly and case-sensitively, unlike ScanAttributes, which
            // lower-cases them.
            if (NodeName.Equals("ModulePath"))
            {
                // A null text value becomes empty, keeping the never-null rule the change
                // comparison relies on.
                this.ModulePath = reader.ReadTextNodeValue(NodeName) ?? String.Empty;
            }
            else if (NodeName.Equals("Function"))
            {
                this.Function = reader.ReadTextNodeValue(NodeName) ?? String.Empty;
            }
            else if (NodeName.Equals("Parameters"))
            {
                this.Parameters = reader.ReadTextNodeValue(NodeName) ?? String.Empty;
            }
            else
                return false;
            return true;
        }

        /// <summary>
        /// Creates a copy of the <see cref="ScriptDecisionNode"/> node.
        /// </summary>
        /// <param name="node"><see cref="ScriptDecisionNode"/> node to be copied.</param>
        private ScriptDecisionNode(ScriptDecisionNode node) : base(node)
        {
            this.PathType = node.PathType;
            this.ModulePath = node.ModulePath;
            this.Function = node.Function;
            this.Parameters = node.Parameters;
            this.OriginalPathType = node.OriginalPathType;
            this.OriginalModulePath = node.OriginalModulePath;
            this.OriginalFunction = node.OriginalFunction;
            this.OriginalParameters = node.OriginalParameters;
        }
        /// <summary>
        /// Create a copy of this <see cref="ScriptDecisionNode">node</see>.
        /// </summary>
        /// <returns>Returns a new instance of this <see cref="ScriptDecisionNode">node</see>.</returns>
        public override DASH_Shape Clone()
        {
            return new ScriptDecisionNode(this);
        }
        /// <summary>
        /// Writes the node specific attributes to the XML output file.
        /// </summary>
        /// <param name="writer">XML writer</param>
        protected override void WriteCustomAttributes(XmlWriter writer)
        {
            writer.WriteAttributeString("module_path", this.ModulePath);
            writer.WriteAttributeString("function", this.Function);
            // The parameters attribute is left out when it is blank, so a read back gives the
            // empty default.
            if (!String.IsNullOrWhiteSpace(this.Parameters))
                writer.WriteAttributeString("parameters", this.Parameters);
        }
        /// <summary>
        /// Writes the node type specific attributes to the XML output file.
        /// </summary>
        /// <param name="Xml"><see cref="StringBuilder"/> to be written to.</param>
        protected override void WriteCustomAttributes(StringBuilder Xml)
        {
            Xml.AppendFormat(" module_path='{0}'", SecurityElement.Escape(this.ModulePath));
            Xml.AppendFormat(" function='{0}'", SecurityElement.Escape(this.Function));
            // Must follow the same omission rule as the XmlWriter overload so both outputs match.
            if (!String.IsNullOrWhiteSpace(this.Parameters))
                Xml.AppendFormat(" parameters='{0}'", SecurityElement.Escape(this.Parameters));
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
            // The order is the current path type and its three strings, then the same four
            // original values.
            this.PathType = (DASHPathType)reader.ReadByte();
            this.ModulePath = reader.ReadString();
            this.Function = reader.ReadString();
            this.Parameters = reader.ReadString();
            this.OriginalPathType = (DASHPathType)reader.ReadByte();
            this.OriginalModulePath = reader.ReadString();
            this.OriginalFunction = reader.ReadString();
            this.OriginalParameters = reader.ReadString();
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
            // The path type is written as one byte, so enum values above 255 would be truncated.
            writer.Write((Byte)this.PathType);
            int cnt = writer.WriteString(this.ModulePath)
                + writer.WriteString(this.Function)
                + writer.WriteString(this.Parameters);
            writer.Write((Byte)this.OriginalPathType);
            cnt += writer.WriteString(this.OriginalModulePath)
                + writer.WriteString(this.OriginalFunction)
                + writer.WriteString(this.OriginalParameters);
            // 12 is added on top of the string byte counts, though the fixed fields here are the
            // 2-byte version and two path type bytes.
            return cnt + 12; //2(FILEVER)bytes
        }
    }
}
