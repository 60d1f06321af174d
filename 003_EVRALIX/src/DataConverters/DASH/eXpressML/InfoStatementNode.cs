/*
 * Models an informational statement shape: a prompt ID, Append, Go, Back and Debug flags, an image
 * position and a list of soft keys. ScanAttributes and Import fill it from eXpressML attributes
 * and SoftKey child nodes. The XmlWriter and StringBuilder overloads of WriteCustomAttributes and
 * WriteDASHNodeBody emit the same settings as XML attributes and a buttons element.
 * SetOriginalValues copies the editable values into the Original* fields, and ReadChildFields and
 * WriteChildFields store the current values followed by that copy in the binary project format.
 */
using System;
using System.Collections.Generic;
using EVRALIX.Serialization;
using EVRALIX.Xml;
using System.Xml;

namespace EVRALIX.DataConverters.DASH.eXpressML
{
    public class InfoStatementNode : DASH_Shape
    {
        #region Constructors

        public InfoStatementNode() { }
        #endregion

        #region Properties

        public override string TypeName => "informational_statement";

        public override DASHShapeType ShapeType => DASHShapeType.InformationalStatementShape;

        public override string HeaderText
        {
            get
            {
                // Debug picks a different header label; both forms end with the node ID in braces.
                if (Debug)
                    return "Degug Statement {" + NodeID + "}";
                else
                    return "Informational Statement {" + NodeID + "}";
            }
        }

        public override string DescriptionText
        {
            get
            {
                // Writes one CRLF-separated line per setting, with booleans upper-cased (True
                // becomes TRUE), then one line per soft key; a key with Key 3 and label Help adds
                // the line "F3 Key:Help".
                System.Text.StringBuilder Text = new System.Text.StringBuilder();
                Text.AppendFormat("Prompt Lookup ID: {0}\r\n", PromptID);
                Text.AppendFormat("Append: {0}\r\n", Append.ToString().ToUpper());
                Text.AppendFormat("Show Back Button: {0}\r\n", BackButton.ToString().ToUpper());
                Text.AppendFormat("Show Go Button: {0}", GoButton.ToString().ToUpper());
                foreach (SoftKey key in SoftKeys)
                {
                    Text.AppendFormat("\r\nF{0} Key:{1}", key.Key, key.Label);
                }
                return Text.ToString();
            }
        }

        /// <summary>
        /// The setter is private, so the list created here is only filled and never replaced; the
        /// copy constructor, Import and ReadChildFields all add to this instance.
        /// </summary>
        public List<SoftKey> SoftKeys { get; private set; } = new List<SoftKey>();
        public string PromptID { get; set; } = string.Empty;
        public bool Append { get; set; }
        public bool GoButton { get; set; }
        public bool BackButton { get; set; }
        public bool Debug { get; set; }
        public ImagePosition ImagePosition { get; set; }
        public Statement ParsedStatement { get; set; }

        #endregion

        #region Fields

        /// <summary>
        /// Values as they were at the last SetOriginalValues call or as read from a project file,
        /// kept apart from the properties so that current and original values can both be saved.
        /// </summary>
        private string OriginalPromptID = string.Empty;
        private readonly List<SoftKey> OriginalSoftKeys = new List<SoftKey>();
        private bool OriginalAppend;
        private bool OriginalGoButton;
        private bool OriginalBackButton;
        private bool OriginalDebug;
        private ImagePosition OriginalImagePosition;

        #endregion

        #region Static

        /// <summary>
        /// Version number that WriteChildFields writes first; ReadChildFields reads it and discards
        /// it.
        /// </summary>
        private static readonly short FILEVER = 100;

        #endregion

        public override void SetOriginalValues()
        {
            base.SetOriginalValues();
            OriginalPromptID = PromptID;
            OriginalAppend = Append;
            OriginalGoButton = GoButton;
            OriginalBackButton = BackButton;
            OriginalDebug = Debug;
            OriginalImagePosition = ImagePosition;
            // Clearing first keeps repeated calls from stacking keys, and each key is cloned so
            // the snapshot does not hold the same SoftKey objects as SoftKeys.
            OriginalSoftKeys.Clear();
            foreach (SoftKey key in SoftKeys)
            {
                OriginalSoftKeys.Add(key.Clone());
            }
        }

        #region Constructors

        /// <summary>
        /// Copy constructor used by Clone; soft keys in both lists are cloned, so the copy shares
        /// no SoftKey objects with the source.
        /// </summary>
        private InfoStatementNode(InfoStatementNode node)
            : base(node)
        {
            // Copy Data
            PromptID = node.PromptID;
            Append = node.Append;
            GoButton = node.GoButton;
            BackButton = node.BackButton;
            Debug = node.Debug;
            ImagePosition = node.ImagePosition;
            foreach (var softKey in node.SoftKeys)
            {
                this.SoftKeys.Add(softKey.Clone());
            }

            //Copy Original Data
            OriginalPromptID = node.PromptID;
            OriginalAppend = node.Append;
            OriginalGoButton = node.GoButton;
            OriginalBackButton = node.BackButton;
            OriginalDebug = node.Debug;
            OriginalImagePosition = node.OriginalImagePosition;
            foreach (var softKey in node.OriginalSoftKeys)
            {
                OriginalSoftKeys.Add(softKey.Clone());
            }

        }

        #endregion

        public override DASH_Shape Clone()
        {
            return new InfoStatementNode(this);
        }

        public override void ScanAttributes(string name, string value)
        {
            // Names must match exactly, in case too; unknown names are ignored and the base
            // ScanAttributes is not called. debug is true only for YES in any letter case, while
            // the other flags go through ParseBool.
            if (name.Equals("prompt_id")) { PromptID = value; }
            else if (name.Equals("append")) { Append = ParseBool(value); }
            else if (name.Equals("go_button")) { GoButton = ParseBool(value); }
            else if (name.Equals("back_button")) { BackButton = ParseBool(value); }
            else if (name.Equals("debug")) { Debug = value.ToUpper().Equals("YES"); }
            else if (name.Equals("image_pos")) { ImagePosition = ImagePositionClass.Parse(value); }
        }
        /// <summary>
        /// Accepts whatever bool.TryParse accepts (true or false in any case, with surrounding
        /// spaces); any other text, including null, gives false instead of throwing.
        /// </summary>
        private static bool ParseBool(string value)
        {
            if (bool.TryParse(value, out bool result))
                return result;
            else
                return false;
        }
        /// <summary>
        /// Only child nodes named SoftKey are consumed, each read as a SoftKey and appended; for
        /// any other name it returns false to report the node as not handled.
        /// </summary>
        public override bool Import(MlReader reader, string NodeName)
        {
            if (NodeName.Equals("SoftKey"))
            {
                SoftKeys.Add(reader.ReadClassData<SoftKey>(NodeName));
                return true;
            }
            return false;
        }

        protected override void WriteCustomAttributes(XmlWriter writer)
        {
            // PromptID is written under the attribute name statement_key, and Append uses plain
            // bool.ToString, so it comes out as True or False rather than upper-cased as in the
            // body.
            writer.WriteAttributeString("statement_key", this.PromptID);
            writer.WriteAttributeString("append", Append.ToString());
            writer.WriteAttributeString("image_position", ImagePositionClass.ToXmlString(ImagePosition));
        }

        protected override void WriteDASHNodeBody(XmlWriter writer)
        {
            writer.WriteStartElement("buttons");
            writer.WriteAttributeString("go_visible", GoButton.ToString().ToUpper());
            writer.WriteAttributeString("back_visible", BackButton.ToString().ToUpper());
            writer.WriteAttributeString("debug", (Debug ? "YES" : "NO"));
            foreach (SoftKey key in SoftKeys)
            {
                writer.WriteStartElement("button");
                // Key numbers soft keys from 1, but the index is written zero-based: Key 1 (F1)
                // becomes index 0.
                int index = key.Key - 1;
                writer.WriteAttributeString("index", index.ToString());
                writer.WriteAttributeString("text", key.Label);
                writer.WriteEndElement();//End button
            }

            writer.WriteEndElement(); //End buttons
        }
        protected override void WriteCustomAttributes(System.Text.StringBuilder Xml)
        {
            // The placeholders are out of argument order: {2} is the escaped PromptID, {0} is
            // Append and {1} is the image position, so the attributes appear as statement_key,
            // append, image_position.
            Xml.AppendFormat(" statement_key='{2}' append='{0}' image_position='{1}'", Append, ImagePositionClass.ToXmlString(ImagePosition), System.Security.SecurityElement.Escape(PromptID));
        }

        protected override void WriteDASHNodeBody(System.Text.StringBuilder Xml, int level)
        {
            // Indentation uses level space characters, not tabs; each button line sits one space
            // deeper than the buttons element.
            string Tabs = "\r\n" + new string(' ', level);
            string Tabs1 = "\r\n" + new string(' ', level + 1);

            // Here {3} is GoButton, {1} is BackButton and {2} is the debug text, so the attributes
            // come out as go_visible, back_visible, debug.
            Xml.AppendFormat("{0}<buttons go_visible='{3}' back_visible='{1}' debug='{2}'>"
                , Tabs
                , BackButton.ToString().ToUpper()
                , (Debug ? "YES" : "NO")
                , GoButton.ToString().ToUpper()
                );

            foreach (SoftKey key in SoftKeys)
            {
                // Uses the same zero-based index as the XmlWriter overload; labels are escaped
                // because they sit inside a quoted attribute.
                Xml.AppendFormat("{0}<button index='{1}' text='{2}'/>"
                , Tabs1
                , key.Key - 1
                , System.Security.SecurityElement.Escape(key.Label)
                );
            }

            Xml.AppendFormat("{0}</buttons>"
                , Tabs
                );
        }

        #region Serialization

        protected override void ReadChildFields(ProjectReader reader)
        {
            // Skips the version short that WriteChildFields writes first; every read below must
            // follow the write order exactly.
            _ = reader.ReadInt16();
            PromptID = reader.ReadString();
            Append = reader.ReadBoolean();
            GoButton = reader.ReadBoolean();
            BackButton = reader.ReadBoolean();
            Debug = reader.ReadBoolean();
            ImagePosition = (ImagePosition)reader.ReadByte();
            int count = reader.ReadInt32();
            for (int i = 0; i < count; ++i)
            {
                // Null entries are skipped, so the list can end up shorter than the stored count.
                var data = reader.ReadObject<SoftKey>();
                if (data != null) SoftKeys.Add(data);
            }

            // The original snapshot follows the current values in the stream, field by field in
            // the same order.
            OriginalPromptID = reader.ReadString();
            OriginalAppend = reader.ReadBoolean();
            OriginalGoButton = reader.ReadBoolean();
            OriginalBackButton = reader.ReadBoolean();
            OriginalDebug = reader.ReadBoolean();
            OriginalImagePosition = (ImagePosition)reader.ReadByte();
            count = reader.ReadInt32();
            for (int i = 0; i < count; ++i)
            {
                var data = reader.ReadObject<SoftKey>();
                if (data != null) OriginalSoftKeys.Add(data);
            }
        }

        protected override int WriteChildFields(ProjectWriter writer)
        {
            writer.Write(FILEVER);
            // n adds up the lengths returned by WriteString and WriteObject; the fixed-width
            // fields are added on return.
            int n = writer.WriteString(PromptID);
            writer.Write(Append);
            writer.Write(GoButton);
            writer.Write(BackButton);
            writer.Write(Debug);
            writer.Write((byte)ImagePosition);
            int count = SoftKeys.Count;
            writer.Write(count);
            foreach (SoftKey data in SoftKeys)
            {
                n += writer.WriteObject(data);
            }
            n += writer.WriteString(OriginalPromptID);
            writer.Write(OriginalAppend);
            writer.Write(OriginalGoButton);
            writer.Write(OriginalBackButton);
            writer.Write(OriginalDebug);
            writer.Write((byte)OriginalImagePosition);
            count = OriginalSoftKeys.Count;
            writer.Write(count);
            foreach (SoftKey data in OriginalSoftKeys)
            {
                n += writer.WriteObject(data);
            }
            // 20 covers the fixed-width writes, counting 2 for the version short, 1 for each bool
            // and byte and 4 for each count: 2 + 2 × (4 + 1 + 4) = 20.
            return n + 20;
        }

        #endregion

    }
}
