/*
 * Models a shape that changes a fault's details: a fault code, a ModifyAction, a category and a
 * detail text. ScanAttributes reads the first three from attributes, and Import takes the detail
 * from the reader's current value. The two WriteCustomAttributes overloads emit all four as
 * attributes. SetOriginalValues copies the four values, HasLimitedChange compares against that
 * copy, and the binary project format stores both the current and the original set.
 */
using EVRALIX.Xml;
using EVRALIX.Serialization;
using System.Xml;
using System.Text;

namespace EVRALIX.DataConverters.DASH.eXpressML
{
    public class ModifyFaultDetailsNode : DASH_Shape
    {
        #region Constructors

        public ModifyFaultDetailsNode() { }

        #endregion
        #region Properties

        public string FaultCode { get; set; } = string.Empty;
        public ModifyAction ActionType { get; set; }
        public string Category { get; set; } = string.Empty;
        public string Detail { get; set; } = string.Empty;
        public override string TypeName => "modify_fault_details";

        /// <summary>
        /// The tripled braces put literal braces around the ID: node 7 shows "Modify Fault Details
        /// {7}".
        /// </summary>
        public override string HeaderText => string.Format("Modify Fault Details {{{0}}}", NodeID);

        public override string DescriptionText
        {
            get
            {
                StringBuilder text = new StringBuilder();
                text.AppendFormat("Fault: {0}", FaultCode);
                text.AppendFormat("\r\nAction: {0}", ModifyActionClass.ToXmlString(ActionType));
                text.AppendFormat("\r\nCategory: {0}", Category);
                text.AppendFormat("\r\nDetail: {0}", Detail);
                return text.ToString();
            }
        }

        public override DASHShapeType ShapeType => DASHShapeType.ModifyFaultDetailsShape;

        public override bool HasLimitedChange
        {
            get
            {
                // True as soon as the base or any of the four values differs from the snapshot;
                // the string comparison is ordinal and case-sensitive.
                return base.HasLimitedChange ||
                    FaultCode != OriginalFaultCode ||
                    ActionType != OriginalActionType ||
                    Category != OriginalCategory ||
                    Detail != OriginalDetail;
            }
        }
        #endregion

        #region Fields

        /// <summary>
        /// Snapshot fields filled by SetOriginalValues, the copy constructor and ReadChildFields.
        /// </summary>
        private string OriginalFaultCode = string.Empty;
        private ModifyAction OriginalActionType;
        private string OriginalCategory = string.Empty;
        private string OriginalDetail = string.Empty;

        #endregion

        #region Static
        private static readonly short FILEVER = 100;
        #endregion

        public override void SetOriginalValues()
        {
            base.SetOriginalValues();
            OriginalFaultCode = FaultCode;
            OriginalActionType = ActionType;
            OriginalCategory = Category;
            OriginalDetail = Detail;
        }
        #region Constructors

        #endregion
        public override void ScanAttributes(string name, string value)
        {
            // Names are lower-cased first, so FAULT_CODE and fault_code both match. The action
            // comes from the alert_user attribute, and unknown names are ignored without calling
            // the base.
            switch (name.ToLower())
            {
                case "fault_code": FaultCode = value; break;
                case "alert_user":
                    ActionType = ModifyActionClass.Parse(value); break;
                case "category": Category = value; break;
            }
        }

        public override bool Import(MlReader reader, string NodeName)
        {
            // Takes the whole current value of the underlying reader as the detail, replacing any
            // earlier one, and always returns false.
            Detail = reader.Reader.Value;
            return false;
        }

        /// <summary>
        /// Copy constructor used by Clone; copies the current and original values field by field.
        /// </summary>
        private ModifyFaultDetailsNode(ModifyFaultDetailsNode node)
            : base(node)
        {
            FaultCode = node.FaultCode;
            ActionType = node.ActionType;
            Category = node.Category;
            Detail = node.Detail;
            OriginalFaultCode = node.OriginalFaultCode;
            OriginalActionType = node.OriginalActionType;
            OriginalCategory = node.OriginalCategory;
            OriginalDetail = node.OriginalDetail;
        }

        public override DASH_Shape Clone()
        {
            return new ModifyFaultDetailsNode(this);
        }

        protected override void WriteCustomAttributes(XmlWriter writer)
        {
            writer.WriteAttributeString("fault", FaultCode);
            writer.WriteAttributeString("action", ModifyActionClass.ToXmlString(ActionType));
            writer.WriteAttributeString("category", Category);
            writer.WriteAttributeString("detail", Detail);
        }

        protected override void WriteCustomAttributes(System.Text.StringBuilder Xml)
        {
            // Values go inside single quotes and are escaped, so text holding a quote or an
            // ampersand gives valid XML here, like the XmlWriter overload.
            Xml.Append($" fault='{System.Security.SecurityElement.Escape(FaultCode)}'");
            Xml.Append($" action='{ModifyActionClass.ToXmlString(ActionType)}'");
            Xml.Append($" category='{System.Security.SecurityElement.Escape(Category)}'");
            Xml.Append($" detail='{System.Security.SecurityElement.Escape(Detail)}'");
        }

        #region Serialization

        protected override void ReadChildFields(ProjectReader reader)
        {
            // Reads in the same order WriteChildFields writes: version, the four current values,
            // then the four originals.
            _ = reader.ReadInt16();
            FaultCode = reader.ReadString();
            ActionType = (ModifyAction)reader.ReadByte();
            Category = reader.ReadString();
            Detail = reader.ReadString();
            OriginalFaultCode = reader.ReadString();
            OriginalActionType = (ModifyAction)reader.ReadByte();
            OriginalCategory = reader.ReadString();
            OriginalDetail = reader.ReadString();
        }

        protected override int WriteChildFields(ProjectWriter writer)
        {
            writer.Write(FILEVER);
            int n = writer.WriteString(FaultCode);
            writer.Write((byte)ActionType);
            // Strings are written in field order, with the original action byte between the
            // original fault code and the original category.
            n += writer.WriteString(Category) + writer.WriteString(Detail) + writer.WriteString(OriginalFaultCode);
            writer.Write((byte)OriginalActionType);
            // 4 adds the version short (2) and the two action bytes (1 each) to the summed string
            // lengths.
            return n + writer.WriteString(OriginalCategory) + writer.WriteString(OriginalDetail) + 4;
        }
        #endregion
    }
}
