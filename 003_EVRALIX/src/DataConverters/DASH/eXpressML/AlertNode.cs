/*
 * Models an alert step that shows a prompt chosen by lookup ID, with an alert type, an image
 * position and an optional back button. ScanAttributes fills these from markup attributes: the
 * enums are parsed through AlertTypeClass and ImagePositionClass, and the flag through
 * bool.TryParse. Two writers, one on XmlWriter and one on StringBuilder, emit the attributes and a
 * buttons element whose go button is written as visible in both. SetOriginalValues stores the
 * baselines that HasLimitedChange compares against. The File IO region persists the current values
 * and the baselines in one fixed order.
 */
using System;
using System.Text;
using System.Xml;
using EVRALIX.Serialization;
using EVRALIX.Xml;

namespace EVRALIX.DataConverters.DASH.eXpressML
{
    public class AlertNode : DASH_Shape
    {
        /// <summary>
        /// The prompt lookup ID.
        /// </summary>
        public string PromptID { get; set; } = string.Empty;
        public ImagePosition ImagePosition { get; set; }
        public AlertType AlertType { get; set; }
        public bool BackButton { get; set; }

        public override bool HasLimitedChange
        {
            get
            {
                // Any one differing field returns true. The enum and bool fields compare by value,
                // and PromptID compares ordinally.
                if (PromptID != OriginalPromptID) { return true; }
                if (base.HasLimitedChange) { return true; }
                if (ImagePosition != this.OriginalImagePosition) { return true; }
                if (AlertType != this.OriginalAlertType) { return true; }
                if (BackButton != this.OriginalBackbutton) { return true; }

                return false;
            }
        }

        public Statement ParsedStatement { get; set; }

        #region 04-29-2016
        /// <summary>
        /// OriginalPromptID is public while the other baselines are private, so outside code can
        /// read or overwrite this one baseline directly.
        /// </summary>
        public string OriginalPromptID = string.Empty;
        private ImagePosition OriginalImagePosition;
        private AlertType OriginalAlertType;
        private bool OriginalBackbutton;
        #endregion

        public override void SetOriginalValues()
        {
            base.SetOriginalValues();

            OriginalPromptID = PromptID;
            OriginalImagePosition = this.ImagePosition;
            OriginalAlertType = this.AlertType;
            OriginalBackbutton = BackButton;
        }

        public override string TypeName
        {
            get
            {
                return "alert_statement";
            }
        }
        public override string HeaderText
        {
            get
            {
                return "Alert Statement {" + NodeID.ToString() + "}";
            }
        }
        public override string DescriptionText
        {
            get
            {
                StringBuilder desc = new StringBuilder();
                
                desc.AppendFormat("Prompt Lookup ID: {0}\r\n", PromptID);
                // The enum values go through the same ToXmlString helpers used when writing
                // markup. The back-button flag is shown upper-cased, for example TRUE.
                desc.AppendFormat("Image Position: {0}\r\n", ImagePositionClass.ToXmlString(ImagePosition));
                desc.AppendFormat("Alert Type: {0}\r\n", AlertTypeClass.ToXmlString(AlertType));
                desc.AppendFormat("Show Back Button: {0}", BackButton.ToString().ToUpper());
                return desc.ToString();
            }
        }
        public override DASHShapeType ShapeType
        {
            get
            {
                return DASHShapeType.AlertShape;
            }
        }


        public AlertNode()
        {
        }

        public override void ScanAttributes(string name, string value)
        {
            base.ScanAttributes(name, value);
            string key = name;
            // Matching is case-sensitive here, so only the exact lower-case attribute names are
            // recognised.
            switch (key)
            {
                case "alert_type":
                    this.AlertType = AlertTypeClass.Parse(value);
                    break;
                case "prompt_id":
                    PromptID = value;
                    break;
                case "back_button":
                    {
                        bool b;
                        // An unparseable back_button value such as 'yes' leaves BackButton at its
                        // previous value instead of throwing.
                        if (bool.TryParse(value, out b)) { BackButton = b; }
                        break;
                    }
                case "image_pos":
                    this.ImagePosition = ImagePositionClass.Parse(value);
                    break;
            }
        }

        /// <summary>
        /// Only the four current values are copied; the baseline fields keep their initial values
        /// in the new node.
        /// </summary>
        public AlertNode(AlertNode alert) : base(alert)
        {
            PromptID = alert.PromptID;
            this.ImagePosition = alert.ImagePosition;
            this.AlertType = alert.AlertType;
            BackButton = alert.BackButton;
        }

        public override DASH_Shape Clone()
        {
            return new AlertNode(this);
        }

        protected override void WriteCustomAttributes(XmlWriter writer)
        {
            // AlertType is written with its enum ToString name, while the image position uses
            // ImagePositionClass.ToXmlString.
            writer.WriteAttributeString("statement_key", this.PromptID.ToString());
            writer.WriteAttributeString("alert_type", AlertType.ToString());
            writer.WriteAttributeString("image_position", ImagePositionClass.ToXmlString(ImagePosition));
        }

        protected override void WriteCustomAttributes(StringBuilder Xml)
        {
            // Base attributes are appended first. Only the prompt ID is escaped; the two enum
            // values are written as produced.
            base.WriteCustomAttributes(Xml);
            // This string writes attributes only; the element tag is left open for the body.
            Xml.AppendFormat(" statement_key='{0}' alert_type='{1}' image_position='{2}'",
                        System.Security.SecurityElement.Escape(PromptID), AlertType.ToString(), ImagePositionClass.ToXmlString(ImagePosition));    
        }

        protected override void WriteDASHNodeBody(XmlWriter writer)
        {
            writer.WriteStartElement("buttons");

            bool go = true;
            // bool.ToString gives 'True', which is upper-cased to 'TRUE' to match the
            // StringBuilder form below.
            writer.WriteAttributeString("go_visible", go.ToString().ToUpper());
            writer.WriteAttributeString("back_visible", this.BackButton.ToString().ToUpper());

            writer.WriteEndElement();
        }

        protected override void WriteDASHNodeBody(StringBuilder Xml, int level)
        {
            string tabs = "\r\n" + new string(' ', level);
            Xml.AppendFormat("{0}<buttons go_visible='TRUE' back_visible='{1}'/>", tabs, BackButton.ToString().ToUpper());
        }

        #region File IO
        private static readonly Int16 FILEVER = 100;
        protected override void ReadChildFields(ProjectReader reader)
        {
            // Discards the Int16 version. The reads below must mirror the write order: current
            // values first, then the baselines.
            reader.ReadInt16();

            // Enums are stored as single bytes, so each value round-trips only if it fits in a
            // byte.
            this.AlertType = (AlertType)reader.ReadByte();
            PromptID = reader.ReadString();
            BackButton = reader.ReadBoolean();
            this.ImagePosition = (ImagePosition)reader.ReadByte();

            OriginalAlertType = (AlertType)reader.ReadByte();
            OriginalPromptID = reader.ReadString();

            OriginalBackbutton = reader.ReadBoolean();
            OriginalImagePosition = (ImagePosition)reader.ReadByte();
        }

        protected override int WriteChildFields(ProjectWriter writer)
        {
            writer.Write(FILEVER);

            writer.Write((byte)this.AlertType);
            int cnt = writer.WriteString(PromptID);
            writer.Write(BackButton);
            writer.Write((byte)this.ImagePosition);

            writer.Write((byte)OriginalAlertType);
            cnt += writer.WriteString(OriginalPromptID);

            writer.Write(OriginalBackbutton);
            writer.Write((byte)OriginalImagePosition);

            // 8 counts the fixed-width values: 2 for the version and 1 each for the four enum
            // bytes and the two bools.
            return cnt + 8;
        }
        #endregion
    }
}
