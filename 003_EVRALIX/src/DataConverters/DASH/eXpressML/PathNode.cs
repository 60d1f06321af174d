using System;
using System.Text;
using System.Xml;
using EVRALIX.Project.Tests.Implement;
using EVRALIX.Serialization;
using EVRALIX.Xml;

namespace EVRALIX.DataConverters.DASH.eXpressML
{
    /// <summary>
    /// One outgoing path of a <see cref="DASH_Shape"/>: the path type (next, pass, fail, ...) and the
    /// Guid of the node it leads to. ImportID holds the target as imported (a name or step label)
    /// until it is resolved to a Guid.
    /// </summary>
    public class PathNode : IXmlReaderPreProcess, IXmlReaderScanAttributes, IDSISerializer
    {
        private static readonly short FILEVER = 100;

        /// <summary>
        /// The kind of path.
        /// </summary>
        public virtual PathType PathType { get; set; } = PathType.None;

        /// <summary>
        /// The name of the node this path leads to.
        /// </summary>
        public Guid NextNodeID { get; set; } = Guid.Empty;

        /// <summary>
        /// The target as imported, before it is resolved to <see cref="NextNodeID"/>.
        /// </summary>
        public string ImportID { get; set; } = string.Empty;

        /// <summary>
        /// Where the path goes in the test flow (next action, next step, return, ...).
        /// </summary>
        public NextActionType NextActionType { get; set; } = NextActionType.Unspecified;

        /// <summary>
        /// When the action that made this path is triggered.
        /// </summary>
        public TriggeredType Triggered { get; set; } = TriggeredType.Unspecified;

        /// <summary>
        /// The outcome a fail path leads to.
        /// </summary>
        public int OutcomeID { get; set; }

        protected Guid OriginalNextNodeID = Guid.Empty;

        /// <summary>
        /// True if the target differs from the one saved by <see cref="SetOriginalValues"/>.
        /// </summary>
        public virtual bool HasChanged => NextNodeID != OriginalNextNodeID;

        public PathNode() { }

        public PathNode(PathType pathType)
        {
            PathType = pathType;
        }

        public PathNode(PathType pathType, Guid nextNodeID) : this(pathType)
        {
            NextNodeID = nextNodeID;
        }

        /// <summary>
        /// A path whose target is a step of the test flow, resolved later by the step ID.
        /// </summary>
        public PathNode(PathType pathType, string stepID, NextActionType nextActionType, TriggeredType triggered) : this(pathType)
        {
            ImportID = stepID;
            NextActionType = nextActionType;
            Triggered = triggered;
        }

        protected PathNode(PathNode node)
        {
            PathType = node.PathType;
            NextNodeID = node.NextNodeID;
            OriginalNextNodeID = node.OriginalNextNodeID;
            ImportID = node.ImportID;
            NextActionType = node.NextActionType;
            Triggered = node.Triggered;
            OutcomeID = node.OutcomeID;
        }

        public virtual PathNode Clone()
        {
            return new PathNode(this);
        }

        public virtual void SetOriginalValues()
        {
            OriginalNextNodeID = NextNodeID;
        }

        #region Xml
        public virtual void WriteXml(XmlWriter writer)
        {
            writer.WriteStartElement("path");
            writer.WriteAttributeString("type", PathType.ToXmlString());
            writer.WriteValue(NextNodeID.ToString());
            writer.WriteEndElement();
        }

        public virtual void WriteXml(StringBuilder Xml, int depth)
        {
            Xml.Append("\r\n");
            if (depth > 0)
                Xml.Append(new string(' ', depth * 2));
            Xml.Append($"<path type='{PathType.ToXmlString()}'>{NextNodeID}</path>");
        }

        public virtual void InitializeReader(MlReader reader)
        {
            NextNodeID = Guid.Empty;
            ImportID = string.Empty;
        }

        public virtual void ScanAttributes(string name, string value)
        {
            if (name.Equals("type"))
            {
                PathType pathType = PathType;
                if (PathTypeClass.TryParse(value, ref pathType))
                    PathType = pathType;
            }
        }
        #endregion

        #region File I/O
        public void Read(ProjectReader reader)
        {
            reader.ReadInt16();
            PathType = (PathType)reader.ReadByte();
            NextNodeID = Guid.Parse(reader.ReadString());
            OriginalNextNodeID = Guid.Parse(reader.ReadString());
            ImportID = reader.ReadString();
            NextActionType = (NextActionType)reader.ReadByte();
            Triggered = (TriggeredType)reader.ReadByte();
            OutcomeID = reader.ReadInt32();
            ReadChildFields(reader);
        }

        public int Write(ProjectWriter writer)
        {
            writer.Write(FILEVER);
            writer.Write((byte)PathType);
            int n = writer.WriteString(NextNodeID.ToString())
                + writer.WriteString(OriginalNextNodeID.ToString())
                + writer.WriteString(ImportID);
            writer.Write((byte)NextActionType);
            writer.Write((byte)Triggered);
            writer.Write(OutcomeID);
            // 2 (version) + 3 bytes + 4 (outcome)
            return n + 9 + WriteChildFields(writer);
        }

        protected virtual void ReadChildFields(ProjectReader reader) { }

        protected virtual int WriteChildFields(ProjectWriter writer)
        {
            return 0;
        }
        #endregion
    }
}
