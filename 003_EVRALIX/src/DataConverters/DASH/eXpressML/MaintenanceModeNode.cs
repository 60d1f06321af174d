/*
 * Models a maintenance mode shape that has an LRU identity string and a MaintenanceState starting
 * as OFF. ScanAttributes fills it from XML attributes after the base class has seen each one, and
 * the WriteCustomAttributes overloads emit lru_identity and state. SetOriginalValues copies both
 * values so HasLimitedChange can report edits, and the binary format stores the current identity
 * and state.
 */
using EVRALIX.Serialization;
using EVRALIX.Xml;
using System.Text;
using System.Xml;

namespace EVRALIX.DataConverters.DASH.eXpressML
{
    public class MaintenanceModeNode : DASH_Shape
    {
        #region Constructors

        public MaintenanceModeNode() { }

        public override void ScanAttributes(string name, string value)
        {
            // The base class sees every attribute first; the names LRU and state are then matched
            // case-sensitively, and any other name is left to the base.
            base.ScanAttributes(name, value);

            if (name.Equals("LRU")) { LRU_Identity = value; }
            else if (name.Equals("state")) { State = MaintenanceStateClass.Parse(value); }
        }

        private MaintenanceModeNode(MaintenanceModeNode node)
            : base(node)
        {
            LRU_Identity = node.LRU_Identity;
            State = node.State;
        }

        #endregion

        #region Properties

        public override string TypeName => "maintenance_mode";

        public override string HeaderText
        {
            get
            {
                return "Maintenance Mode {" + NodeID + "}";
            }
        }

        public override string DescriptionText
        {
            get
            {
                StringBuilder Text = new StringBuilder();
                Text.AppendFormat("LRU: {0}\r\n", LRU_Identity);
                // The state is shown with the same text used in XML, and the description ends with
                // a line break.
                Text.AppendFormat("State: {0}\r\n", MaintenanceStateClass.ToXmlString(State));
                return Text.ToString();
            }
        }

        public string LRU_Identity { get; set; } = string.Empty;
        public MaintenanceState State { get; set; } = MaintenanceState.OFF;

        public override DASHShapeType ShapeType => DASHShapeType.MaintenanceModeShape;

        public bool FormatChecked { get; set; }


        public override bool HasLimitedChange
        {
            get
            {
                // A change in the base fields, the state or the identity, measured against the
                // last snapshot, counts as a change.
                if (base.HasLimitedChange) return true;
                if (State != OriginalState) return true;
                if (LRU_Identity != OriginalLRU_Identity) return true;
                return false;
            }
        }
        #endregion
        #region Fields

        private string OriginalLRU_Identity = string.Empty;
        private MaintenanceState OriginalState;

        #endregion

        #region Static

        private static readonly short FILEVER = 100;
        #endregion

        public override void SetOriginalValues()
        {
            base.SetOriginalValues();
            OriginalLRU_Identity = LRU_Identity;
            OriginalState = State;
        }

        public override DASH_Shape Clone()
        {
            return new MaintenanceModeNode(this);
        }

        protected override void WriteCustomAttributes(XmlWriter writer)
        {
            writer.WriteAttributeString("lru_identity", LRU_Identity);
            writer.WriteAttributeString("state", MaintenanceStateClass.ToXmlString(State));
        }

        protected override void WriteCustomAttributes(System.Text.StringBuilder Xml)
        {
            // The identity is escaped because it sits in a single-quoted attribute; the state text
            // comes from MaintenanceStateClass.
            Xml.AppendFormat(" lru_identity='{0}' state='{1}'", System.Security.SecurityElement.Escape(LRU_Identity), MaintenanceStateClass.ToXmlString(State));
        }

        #region Serialization

        protected override void ReadChildFields(ProjectReader reader)
        {
            // Skips the version short; only the current identity and state are stored, in this
            // order.
            _ = reader.ReadInt16();
            LRU_Identity = reader.ReadString();
            State = (MaintenanceState)reader.ReadByte();
        }

        protected override int WriteChildFields(ProjectWriter writer)
        {
            writer.Write(FILEVER);
            int n = writer.WriteString(LRU_Identity);
            writer.Write((byte)State);
            // 3 is the version short (2) plus the state byte (1); n is the length of the identity
            // string.
            return n + 3;
        }

        #endregion
    }
}
