/*
 * Holds a free-text comment placed on a diagram. WriteOutput returns false, and HasLimitedChange
 * compares Text with the value captured at import or copy.
 */
using System.Xml;

namespace EVRALIX.DataConverters.DASH.eXpressML
{
    public class CommentNode : DASH_Shape
    {
        public string Text { get; set; } = string.Empty;
        internal string OriginalText { get; set; } = string.Empty;

        public override string TypeName { get { return "comment"; } }
        public override DASHShapeType ShapeType { get { return DASHShapeType.Comment;} }
        /// <summary>
        /// Doubled braces are literal, so NodeID 7 gives 'Comment {7}'.
        /// </summary>
        public override string HeaderText { get { return string.Format("Comment {{{0}}}", NodeID); } }
        public override string DescriptionText { get { return string.Format("Comment: {0}", Text); } }
        public override bool WriteOutput { get { return false; } }

        public CommentNode() 
        { }

        public CommentNode(CommentNode comment) : base(comment)
        { 
            Text = comment.Text; 
            OriginalText = comment.OriginalText;
        }

        public override DASH_Shape Clone()
        {
            return new CommentNode(this);
        }

        public override bool HasLimitedChange
        {
            get
            {
                if (base.HasLimitedChange)
                    return true;

                if (this.Text != this.OriginalText)
                    return true;

                return false;
            }
        }

        public override bool Import(EVRALIX.Xml.MlReader reader, string NodeName)
        {
            // Text and its baseline are set together, so a freshly imported comment reports no
            // change of its own.
            Text = OriginalText = reader.Reader.Value;
            return true;
        }
    }
}
