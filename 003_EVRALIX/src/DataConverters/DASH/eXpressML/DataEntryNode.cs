/*
 * Models a DASH data entry shape with four settings: append flag, field size, result variable and
 * title. DescriptionText lists them one per line, and the clone constructor copies all four after
 * the base constructor handles the shape fields.
 */
using EVRALIX.Serialization;
using EVRALIX.Xml;
using System.Text;

namespace EVRALIX.DataConverters.DASH.eXpressML
{
    public class DataEntryNode : DASH_Shape
    {
        public bool Append { get; set; }
        /// <summary>
        /// Starts at 1 for new nodes.
        /// </summary>
        public int FieldSize { get; set; } = 1;
        public string ResultVariable { get; set; } = string.Empty;
        public string Title { get; set; } = string.Empty;

        public override string TypeName => "data_entry";

        public override string HeaderText => "Data Entry {" + NodeID.ToString() + "}";

        public override string DescriptionText
        {
            get
            {
                // Example with defaults: "Append: False", "Field Size: 1", then empty Result
                // Variable and Title lines, joined by CRLF.
                StringBuilder conds = new StringBuilder();

                conds.AppendFormat("Append: {0}", Append);
                conds.AppendFormat("\r\nField Size: {0}", FieldSize);
                conds.AppendFormat("\r\nResult Variable: {0}", ResultVariable);
                conds.AppendFormat("\r\nTitle: {0}", Title);

                return conds.ToString();
            }
        }

        public override DASHShapeType ShapeType => DASHShapeType.DataEntryShape;

        #region IXmlReader Members

        public DataEntryNode()
        { }

        #endregion IXmlReader Members

        #region Clone

        /// <summary>
        /// Clone Constructor
        /// </summary>
        /// <param name="node">Original Object</param>
        private DataEntryNode(DataEntryNode node) : base(node)
        {
            Append = node.Append;

            FieldSize = node.FieldSize;

            ResultVariable = node.ResultVariable;

            Title = node.Title;

            return;
        }

        public override DASH_Shape Clone()
        {
            return new DataEntryNode(this);
        }

        #endregion Clone
    }
}
