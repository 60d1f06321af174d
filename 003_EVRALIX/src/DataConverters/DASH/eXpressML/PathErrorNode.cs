/*
 * Records a path out of a node taken when the node ends in an error, adding the error reason to
 * what PathNode keeps. The reason is tracked against an original copy for change detection,
 * written as an "error" attribute in both XML forms, and stored after the base fields in the
 * binary form with its own version short.
 */
using System;
using System.Text;
using System.Xml;
using EVRALIX.Serialization;

namespace EVRALIX.DataConverters.DASH.eXpressML
{
    /// <summary>
    /// A path taken when the node ends with an error, for the given <see cref="PathErrorReason"/>.
    /// </summary>
    public class PathErrorNode : PathNode
    {
        /// <summary>
        /// Version short written first by WriteChildFields; ReadChildFields reads it and discards
        /// it.
        /// </summary>
        private static readonly short FILEVER = 100;

        /// <summary>
        /// The error that leads down this path.
        /// </summary>
        public PathErrorReason ErrorReason { get; set; } = PathErrorReason.NONE;
        /// <summary>
        /// Snapshot taken by SetOriginalValues and compared in HasChanged.
        /// </summary>
        private PathErrorReason OriginalErrorReason = PathErrorReason.NONE;

        /// <summary>
        /// A change to the base target or to the error reason counts as a change.
        /// </summary>
        public override bool HasChanged => base.HasChanged || ErrorReason != OriginalErrorReason;

        public PathErrorNode() { }

        public PathErrorNode(PathType pathType, PathErrorReason errorReason) : base(pathType)
        {
            ErrorReason = errorReason;
        }

        /// <summary>
        /// Copies the original reason as well, so a clone reports the same HasChanged as its
        /// source.
        /// </summary>
        private PathErrorNode(PathErrorNode node) : base(node)
        {
            ErrorReason = node.ErrorReason;
            OriginalErrorReason = node.OriginalErrorReason;
        }

        public override PathNode Clone()
        {
            return new PathErrorNode(this);
        }

        public override void SetOriginalValues()
        {
            base.SetOriginalValues();
            OriginalErrorReason = ErrorReason;
        }

        public override void WriteXml(XmlWriter writer)
        {
            writer.WriteStartElement("path");
            writer.WriteAttributeString("type", PathType.ToXmlString());
            writer.WriteAttributeString("error", ErrorReason.ToXmlString());
            writer.WriteValue(NextNodeID.ToString());
            writer.WriteEndElement();
        }

        public override void WriteXml(StringBuilder Xml, int depth)
        {
            Xml.Append("\r\n");
            // Each path starts on a new line indented two spaces per depth level, so depth 3 gives
            // six spaces.
            if (depth > 0)
                Xml.Append(new string(' ', depth * 2));
            Xml.Append($"<path type='{PathType.ToXmlString()}' error='{ErrorReason.ToXmlString()}'>{NextNodeID}</path>");
        }

        public override void ScanAttributes(string name, string value)
        {
            // The base reads the "type" attribute; only "error" is handled here.
            base.ScanAttributes(name, value);
            if (name.Equals("error"))
            {
                PathErrorReason reason = ErrorReason;
                // If the text does not parse, ErrorReason keeps its current value.
                if (PathErrorReasonClass.TryParse(value, ref reason))
                    ErrorReason = reason;
            }
        }

        protected override void ReadChildFields(ProjectReader reader)
        {
            // Fields are read in the order WriteChildFields writes them; the version short is read
            // but not checked.
            reader.ReadInt16();
            ErrorReason = (PathErrorReason)reader.ReadByte();
            OriginalErrorReason = (PathErrorReason)reader.ReadByte();
        }

        protected override int WriteChildFields(ProjectWriter writer)
        {
            writer.Write(FILEVER);
            writer.Write((byte)ErrorReason);
            writer.Write((byte)OriginalErrorReason);
            // Byte count of these fields, 2 for the version short plus one byte per reason, which
            // PathNode.Write adds to its own total.
            return 4;
        }
    }
}
