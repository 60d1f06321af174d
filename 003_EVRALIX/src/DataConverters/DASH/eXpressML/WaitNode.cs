/*
 * Holds a wait step: a prompt lookup ID, append and progress-bar flags, an image position, and a
 * wait time stored both as integer milliseconds and as a raw float. Values arrive from XML
 * attributes through ScanAttributes and from child elements through Import. SetOriginalValues then
 * snapshots them so HasLimitedChange can report later edits. The two WriteCustomAttributes
 * overloads emit the same map attributes. ReadChildFields and WriteChildFields persist the current
 * values and then the snapshot values, in one fixed order.
 */
namespace EVRALIX.DataConverters.DASH.eXpressML
{
    using System;
    using System.Xml;
    using System.Text;
    using EVRALIX.Xml;
    using EVRALIX.Serialization;

    public class WaitNode : DASH_Shape
    {
        /// <summary>
        /// Written as a 16-bit value at the head of this node's lesson-file record, before every
        /// other field.
        /// </summary>
        private static readonly Int16 FILEVER = 100;

        /// <summary>
        /// These fields are the baseline taken by SetOriginalValues. The clone constructor copies
        /// them, the lesson file stores them, and HasLimitedChange compares the live values against
        /// them.
        /// </summary>
        private bool OriginalAppend;
        private bool OriginalProgressBar;
        private ImagePosition OriginalImagePosition;
        private int OriginalWaitTime;
        private float OriginalWaitTime_Raw;

        /// <summary>
        /// Call this after loading so the loaded values become the baseline. base.SetOriginalValues
        /// runs before this class's fields are captured.
        /// </summary>
        public override void SetOriginalValues()
        {
            base.SetOriginalValues();
            this.OriginalPromptID = this.PromptID;
            this.OriginalAppend = this.Append;
            this.OriginalProgressBar = this.ProgressBar;
            this.OriginalImagePosition = this.ImagePosition;
            this.OriginalWaitTime = this.WaitTime;
            this.OriginalWaitTime_Raw = this.WaitTime_Raw;
        }

        public bool Append { get; set; }
        public bool ProgressBar { get; set; }
        public ImagePosition ImagePosition { get; set; }
        public int WaitTime { get; set; }
        public float WaitTime_Raw { get; set; }

        public override string TypeName => "wait";
        /// <summary>
        /// The doubled braces print as literal braces, so NodeID 7 gives "Wait {7}".
        /// </summary>
        public override string HeaderText => string.Format("Wait {{{0}}}", this.NodeID);
        public override string DescriptionText
        {
            get
            {
                StringBuilder Description = new StringBuilder();
                Description.AppendFormat("Prompt Lookup ID: {0}", PromptID);
                Description.AppendFormat("\r\nImage Position: {0}", ImagePositionClass.ToDisplayValue(this.ImagePosition));
                // bool.ToString yields True or False, and upper-casing turns that into TRUE or
                // FALSE, the same form the map attributes use.
                Description.AppendFormat("\r\nAppend: {0}", Append.ToString().ToUpper());
                Description.AppendFormat("\r\nWait time(ms): {0}", WaitTime);
                Description.AppendFormat("\r\nProgress Bar: {0}", ProgressBar.ToString().ToUpper());
                return Description.ToString();
            }
        }
        public override DASHShapeType ShapeType => DASHShapeType.Wait;

        public string PromptID { get; set; } = string.Empty;
        private string OriginalPromptID = string.Empty;

        #region constructors
        public WaitNode() : base()
        {
        }

        /// <summary>
        /// ToLower makes the attribute names match case-insensitively, and unknown names are
        /// ignored. If bool.TryParse rejects a value such as "yes", the flag keeps its previous
        /// value.
        /// </summary>
        public override void ScanAttributes(String name, String value)
        {
            switch (name.ToLower())
            {
                case "prompt_id":
                    this.PromptID = value;
                    break;
                case "append":
                    if (bool.TryParse(value, out var append)) this.Append = append;
                    break;
                case "progress_bar":
                    if (bool.TryParse(value, out var progressBar)) this.ProgressBar = progressBar;
                    break;
                case "image_pos":
                    this.ImagePosition = ImagePositionClass.Parse(value);
                    break;
            }
        }

        /// <summary>
        /// Only the two exact, case-sensitive element names are consumed, and each returns true.
        /// Any other name returns false without reading anything or changing a field.
        /// </summary>
        public override bool Import(MlReader reader, string NodeName)
        {
            if (NodeName.Equals("WaitTime_ms"))
                this.WaitTime = reader.ReadIntNodeValue(NodeName);
            else if (NodeName.Equals("WaitTime_raw"))
                this.WaitTime_Raw = reader.ReadFloatNodeValue(NodeName);
            else
                return false;

            return true;
        }
        #endregion

        /// <summary>
        /// True if the inherited state changed or any of the six fields differs from its snapshot.
        /// The float is compared with !=, so even a tiny rounding difference counts as a change.
        /// </summary>
        public override bool HasLimitedChange
        {
            get
            {
                if (base.HasLimitedChange) return true;
                if (this.PromptID != this.OriginalPromptID) return true;
                if (this.OriginalAppend != this.Append) return true;
                if (this.ProgressBar != this.OriginalProgressBar) return true;
                if (this.ImagePosition != this.OriginalImagePosition) return true;
                if (this.WaitTime != this.OriginalWaitTime) return true;
                if (this.WaitTime_Raw != this.OriginalWaitTime_Raw) return true;
                return false;
            }
        }

        #region Node cloning methods
        /// <summary>
        /// Used by Clone. Because it copies the snapshot along with the current values, the copy
        /// gives the same HasLimitedChange result as its source.
        /// </summary>
        private WaitNode(WaitNode node)
            : base(node)
        {
            PromptID = node.PromptID;
            this.Append = node.Append;
            this.ProgressBar = node.ProgressBar;
            this.ImagePosition = node.ImagePosition;
            this.WaitTime = node.WaitTime;
            this.WaitTime_Raw = node.WaitTime_Raw;

            this.OriginalPromptID = node.OriginalPromptID;
            this.OriginalAppend = node.OriginalAppend;
            this.OriginalProgressBar = node.OriginalProgressBar;
            this.OriginalImagePosition = node.OriginalImagePosition;
            this.OriginalWaitTime = node.OriginalWaitTime;
            this.OriginalWaitTime_Raw = node.OriginalWaitTime_Raw;
        }


        public override DASH_Shape Clone()
        {
            return new WaitNode(this);
        }
        #endregion


        #region Methods for generating map file
        /// <summary>
        /// wait_time comes from the integer milliseconds. The prompt ID goes out as statement_key,
        /// and XmlWriter escapes attribute values itself.
        /// </summary>
        protected override void WriteCustomAttributes(XmlWriter writer)
        {
            writer.WriteAttributeString("wait_time", WaitTime.ToString());
            writer.WriteAttributeString("append", Append.ToString().ToUpper());
            writer.WriteAttributeString("image_position", ImagePositionClass.ToXmlString(this.ImagePosition));
            writer.WriteAttributeString("statement_key", this.PromptID);
        }

        /// <summary>
        /// This produces the same four attributes as the XmlWriter overload, each inside single
        /// quotes. PromptID is the only free text, so SecurityElement.Escape turns characters such
        /// as ' and &lt; into entities to keep the value inside its quotes.
        /// </summary>
        protected override void WriteCustomAttributes(StringBuilder Xml)
        {
            Xml.AppendFormat(" wait_time='{0}'", WaitTime.ToString());
            Xml.AppendFormat(" append='{0}'", Append.ToString().ToUpper());
            Xml.AppendFormat(" image_position='{0}'", ImagePositionClass.ToXmlString(this.ImagePosition));
            Xml.AppendFormat(" statement_key='{0}'", System.Security.SecurityElement.Escape(this.PromptID));
        }
        #endregion

        #region Methods for reading and writing the lesson file
        /// <summary>
        /// Reads must mirror WriteChildFields exactly: the version, the six current values, then
        /// the six snapshot values. The image position comes back as one byte cast to the enum.
        /// </summary>
        protected override void ReadChildFields(ProjectReader reader)
        {
            short version = reader.ReadInt16();
            this.PromptID = reader.ReadString();
            this.Append = reader.ReadBoolean();
            this.ProgressBar = reader.ReadBoolean();
            this.ImagePosition = (ImagePosition)reader.ReadByte();
            this.WaitTime = reader.ReadInt32();
            this.WaitTime_Raw = reader.ReadSingle();

            // Read the original values into the correct variables
            this.OriginalPromptID = reader.ReadString();
            this.OriginalAppend = reader.ReadBoolean();
            this.OriginalProgressBar = reader.ReadBoolean();
            this.OriginalImagePosition = (ImagePosition)reader.ReadByte();
            this.OriginalWaitTime = reader.ReadInt32();
            this.OriginalWaitTime_Raw = reader.ReadSingle();
        }

        protected override int WriteChildFields(ProjectWriter writer)
        {
            writer.Write(FILEVER);
            int size = writer.WriteString(this.PromptID);
            writer.Write(this.Append);
            writer.Write(this.ProgressBar);
            writer.Write((byte)this.ImagePosition);
            writer.Write(this.WaitTime);
            writer.Write(this.WaitTime_Raw);

            // Write the original values so that map generation can compare them
            size += writer.WriteString(this.OriginalPromptID);
            writer.Write(this.OriginalAppend);
            writer.Write(this.OriginalProgressBar);
            writer.Write((byte)this.OriginalImagePosition);
            writer.Write(this.OriginalWaitTime);
            writer.Write(this.OriginalWaitTime_Raw);
            // This sums the lengths returned by WriteString and adds 24 for the fixed-width
            // fields. The 24 is 2 for the version plus 11 for each set: two one-byte bools, one
            // byte, a 4-byte int and a 4-byte float.
            return size + 24;  // Return data length
        }
        #endregion

    }
}
