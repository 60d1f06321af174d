/*
 * Marks a step that commits actions and holds no data of its own beyond the base shape. The
 * linking constructor splices it after a calling path node, and File IO writes only a version
 * number.
 */
using System;
using EVRALIX.Serialization;

namespace EVRALIX.DataConverters.DASH.eXpressML
{
    public class CommitActionsNode : DASH_Shape
    {
        public override string TypeName
        {
            get { return "commit_actions"; }
        }

        public override string HeaderText
        {
            get { return "Commit Actions {" + NodeID.ToString() + "}"; }
        }

        public override string DescriptionText
        {
            get { return string.Empty; }
        }

        public override DASHShapeType ShapeType
        {
            get { return DASHShapeType.CommitActionsShape; }
        }

        public CommitActionsNode()
        { }

        /// <summary>
        /// Gives the node a new Guid name and points the caller's path at it. It then replaces the
        /// caller's reference with a new Next path from this node, so the caller continues the
        /// chain from here.
        /// </summary>
        public CommitActionsNode(int nodeID, ref PathNode callingNode) : base(nodeID, string.Empty)
        {
            Name = Guid.NewGuid();
            callingNode.NextNodeID = this.Name;
            callingNode = AddPathNode(PathType.Next);
        }

        private CommitActionsNode(CommitActionsNode node) : base(node)
        {
        }

        public override DASH_Shape Clone()
        {
            return new CommitActionsNode(this);
        }

        #region File IO
        private static readonly Int16 FILEVER = 100;
        protected override void ReadChildFields(ProjectReader reader)
        {
            reader.ReadInt16();
        }

        protected override int WriteChildFields(ProjectWriter writer)
        {
            writer.Write(FILEVER);
            // 2 is the size of the Int16 version, the only value written.
            return 2;
        }
        #endregion
    }
}
