/*
 * Holds an array name, an index and a variable name read from XML attributes, together with a
 * snapshot of those three values. SetOriginalValues records the baseline and HasLimitedChange
 * compares the live values against it. Clone copies both the live values and the snapshot. The
 * WriteCustomAttributes overloads emit the map attributes. The lesson-file reader and writer
 * handle the current values and then the snapshot values, in one shared order.
 */
namespace EVRALIX.DataConverters.DASH.eXpressML
{
    using System;
    using System.Xml;
    using System.Text;
    using EVRALIX.Xml;
    using EVRALIX.Serialization;

    public class WordNNode : DASH_Shape
    {
        private static readonly Int16 FILEVER = 100;

        public string Array { get; set; } = string.Empty;
        public int Index { get; set; }
        public string Variable { get; set; } = string.Empty;
        /// <summary>
        /// This is the baseline taken by SetOriginalValues and compared by HasLimitedChange. It is
        /// also copied by the clone constructor and saved in the lesson file.
        /// </summary>
        public string OriginalArray = string.Empty;
        public int OriginalIndex;
        public string OriginalVariable = string.Empty;
        
        public override void SetOriginalValues()
        {
            base.SetOriginalValues();
            this.OriginalArray = this.Array;
            this.OriginalIndex = this.Index;
            this.OriginalVariable = this.Variable;
        }

        public override string TypeName => "word_n";
        public override string HeaderText => "Word N {" + this.NodeID.ToString() + "}";
        public override string DescriptionText
        {
            get
            {
                StringBuilder Description = new StringBuilder();
                Description.AppendFormat("Array: {0}", this.Array);
                Description.AppendFormat("\r\nIndex: {0}", this.Index);
                Description.AppendFormat("\r\nVariable: {0}", this.Variable);
                return Description.ToString();
            }
        }
        public override DASHShapeType ShapeType => DASHShapeType.WordN;

        #region constructors
        public WordNNode() : base()
        {
        }

        /// <summary>
        /// Keys match case-insensitively. The incoming array_name attribute fills Array, while the
        /// map output names it array. If int.TryParse rejects an index such as "2a", Index keeps
        /// its previous value.
        /// </summary>
        public override void ScanAttributes(String name, String value)
        {
            switch (name.ToLower())
            {
                case "array_name":
                    this.Array = value;
                    break;
                case "index":
                    if (int.TryParse(value, out var index)) this.Index = index;
                    break;
                case "variable":
                    this.Variable = value;
                    break;
            }
        }
        #endregion


        /// <summary>
        /// True if the inherited state changed or Array, Index or Variable differs from its
        /// snapshot. The strings are compared by value, not by reference.
        /// </summary>
        public override bool HasLimitedChange
        {
            get
            {
                if (base.HasLimitedChange) return true;
                if (this.Array != this.OriginalArray) return true;
                if (this.Index != this.OriginalIndex) return true;
                if (this.Variable != this.OriginalVariable) return true;
                return false;
            }
        }

        #region Node cloning methods
        /// <summary>
        /// Copies the snapshot fields as well as the live values, so a clone reports the same
        /// change status as its source.
        /// </summary>
        private WordNNode(WordNNode node)
            : base(node)
        {
            this.Array = node.Array;
            this.Index = node.Index;
            this.Variable = node.Variable;

            this.OriginalArray = node.OriginalArray;
            this.OriginalIndex = node.OriginalIndex;
            this.OriginalVariable = node.OriginalVariable;
        }

        public override DASH_Shape Clone()
        {
            return new WordNNode(this);
        }
        #endregion


        #region Methods for generating map file
        /// <summary>
        /// Array and Variable are passed through as given, because XmlWriter escapes attribute
        /// values itself.
        /// </summary>
        protected override void WriteCustomAttributes(XmlWriter writer)
        {
            writer.WriteAttributeString("array", Array);
            writer.WriteAttributeString("index", Index.ToString());
            writer.WriteAttributeString("variable", Variable);
        }

        /// <summary>
        /// Values are escaped and go inside single quotes, matching the attributes the XmlWriter
        /// overload writes.
        /// </summary>
        protected override void WriteCustomAttributes(StringBuilder Xml)
        {
            Xml.AppendFormat(" array='{0}'", System.Security.SecurityElement.Escape(Array));
            Xml.AppendFormat(" index='{0}'", Index.ToString());
            Xml.AppendFormat(" variable='{0}'", System.Security.SecurityElement.Escape(Variable));
        }
        #endregion

        #region Methods for reading and writing the lesson file
        /// <summary>
        /// The read order must match WriteChildFields: the version, Array, Index, Variable, then
        /// the three snapshot values in the same sequence.
        /// </summary>
        protected override void ReadChildFields(ProjectReader reader)
        {
            short version = reader.ReadInt16();
            Array = reader.ReadString();
            Index = reader.ReadInt32();
            Variable = reader.ReadString();

            // Read the original values into the correct variables
            OriginalArray = reader.ReadString();
            OriginalIndex = reader.ReadInt32();
            OriginalVariable = reader.ReadString();
        }

        protected override int WriteChildFields(ProjectWriter writer)
        {
            writer.Write(FILEVER);
            int size = writer.WriteString(Array);
            writer.Write(Index);
            size += writer.WriteString(Variable);

            // Write the original values so that map generation can compare them
            size += writer.WriteString(OriginalArray);
            writer.Write(OriginalIndex);
            size += writer.WriteString(OriginalVariable);
            // This adds the four lengths returned by WriteString to 10 bytes of fixed-width
            // fields: a 2-byte version plus the current and snapshot indexes at 4 bytes each.
            return size +10;  // Return data length
        }
        #endregion

    }
}
