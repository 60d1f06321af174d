/*
 * Models a shape that lists ambiguous suspects for a fault code. The static AddNewToSubfunction
 * helpers build one and insert it into a shape collection. The public constructor links the
 * calling path node to the new node and hands back the new node's Next path, so a chain of nodes
 * can continue. The fault code and the list are emitted as an attribute and an ambiguity_list
 * element, copied by SetOriginalValues for HasLimitedChange, and saved in the binary format along
 * with that copy.
 */
using System;
using System.Collections.Generic;
using EVRALIX.Serialization;
using System.Xml;
using System.Text;
using System.Linq;

namespace EVRALIX.DataConverters.DASH.eXpressML
{
    public class RemoveAmbiguityNode : DASH_Shape
    {
        #region Constructors

        public RemoveAmbiguityNode()
        {
            this.FaultCode = string.Empty;
            this.AmbiguityList = new List<string>();

            this.OriginalFaultCode = string.Empty;
            this.OriginalAmbiguityList = new List<string>();
        }

        /// <summary>
        /// Gives the node a new Guid name and points callingNode's NextNodeID at it. It then
        /// replaces the caller's callingNode with this node's new Next path, so the next node can
        /// be linked through the same ref variable. ToList copies suspects, so later changes to the
        /// caller's list do not reach AmbiguityList.
        /// </summary>
        public RemoveAmbiguityNode(List<string> suspects, string faultCode, int nodeID, string testInstructions, ref PathNode callingNode)
            : base(nodeID, testInstructions)
        {
            FaultCode = faultCode;
            AmbiguityList = suspects.ToList();
            this.OriginalFaultCode = string.Empty;
            this.OriginalAmbiguityList = new List<string>();
            Name = Guid.NewGuid();
            callingNode.NextNodeID = this.Name;
            callingNode = this.AddPathNode(PathType.Next);
        }
        /// <summary>
        /// Copy constructor used by Clone; both lists are filled item by item into the instances
        /// that the field and property initializers create.
        /// </summary>
        private RemoveAmbiguityNode(RemoveAmbiguityNode node) : base(node)
        {
            this.FaultCode = node.FaultCode;
            foreach (string ambiguity in node.AmbiguityList)
            {
                this.AmbiguityList.Add(ambiguity);
            }
            // The original fault code and the original list both come from the source's snapshot.
            this.OriginalFaultCode = node.OriginalFaultCode;
            foreach (string ambiguity in node.OriginalAmbiguityList)
            {
                this.OriginalAmbiguityList.Add(ambiguity);
            }
        }
        #endregion

        #region Properties
        public string FaultCode { get; set; } = string.Empty;
        public List<string> AmbiguityList { get; private set; } = new List<string>();
        public override string TypeName => "remove_ambiguities";

        /// <summary>
        /// The tripled braces put literal braces around the ID, as in "Remove Ambiguities {3}".
        /// </summary>
        public override string HeaderText => string.Format("Remove Ambiguities {{{0}}}", this.NodeID);

        public override string DescriptionText
        {
            get
            {
                StringBuilder Text = new StringBuilder();
                Text.AppendFormat("Fault Code: {0}", this.FaultCode);
                Text.AppendFormat("\r\nAmbiguities: ");
                // Each entry gets a leading space and commas go between entries; because the label
                // already ends in a space, ["X", "Y"] gives "Ambiguities:  X, Y" with two spaces
                // after the colon.
                for (int i = 0, count = AmbiguityList.Count; i < count; ++i)
                {
                    if (i > 0) Text.Append(',');
                    Text.Append(" " + AmbiguityList[i]);
                }
                return Text.ToString();
            }
        }

        public override DASHShapeType ShapeType => DASHShapeType.RemoveAmbiguityShape;

        public override bool HasLimitedChange
        {
            get
            {
                if (base.HasLimitedChange) return true;
                if (FaultCode != OriginalFaultCode) return true;
                // The count check runs first so the index loop stays inside OriginalAmbiguityList;
                // the same items in a different order count as a change.
                if (AmbiguityList.Count != OriginalAmbiguityList.Count) return true;
                for (int i = AmbiguityList.Count - 1; i >= 0; i--)
                {
                    if (AmbiguityList[i] != OriginalAmbiguityList[i]) return true;
                }

                return false;
            }
        }
        #endregion

        #region Fields

        private string OriginalFaultCode = string.Empty;
        private readonly List<string> OriginalAmbiguityList = new List<string>();

        #endregion

        #region Static

        private static readonly short FILEVER = 100;
        #endregion

        public override void SetOriginalValues()
        {
            base.SetOriginalValues();
            OriginalFaultCode = FaultCode;
            // Clear followed by AddRange makes the snapshot an exact copy of the current list on
            // every call.
            OriginalAmbiguityList.Clear();
            OriginalAmbiguityList.AddRange(AmbiguityList);
        }

        public override DASH_Shape Clone()
        {
            return new RemoveAmbiguityNode(this);
        }

        protected override void WriteCustomAttributes(XmlWriter writer)
        {
            writer.WriteAttributeString("fault_code", this.FaultCode);
        }

        protected override void WriteDASHNodeBody(XmlWriter writer)
        {
            writer.WriteStartElement("ambiguity_list");

            foreach (var ambiguity in this.AmbiguityList)
            {
                // WriteElementString escapes the text of each ambiguity element.
                writer.WriteElementString("ambiguity", ambiguity);
            }

            writer.WriteEndElement();
        }
        protected override void WriteCustomAttributes(System.Text.StringBuilder Xml)
        {
            Xml.AppendFormat(" fault_code='{0}'", System.Security.SecurityElement.Escape(FaultCode));
        }

        protected override void WriteDASHNodeBody(System.Text.StringBuilder Xml, int level)
        {
            // Indentation is level spaces; each ambiguity element sits one space deeper than the
            // list element.
            string Tabs = "\r\n" + new string(' ', level);
            string Tabs1 = "\r\n" + new string(' ', level + 1);

            Xml.AppendFormat("{0}<ambiguity_list>", Tabs);

            foreach (var ambiguity in this.AmbiguityList)
            {
                Xml.AppendFormat("{0}<ambiguity>{1}</ambiguity>", Tabs1, ambiguity);
            }

            Xml.AppendFormat("{0}</ambiguity_list>", Tabs);
        }

        #region Serialization

        protected override void ReadChildFields(ProjectReader reader)
        {
            // Layout: version short, fault code, then a count and strings, then the original fault
            // code with its own count and strings.
            _ = reader.ReadInt16();
            FaultCode = reader.ReadString();
            int count = reader.ReadInt32();
            for (int i = 0; i < count; ++i)
            {
                AmbiguityList.Add(reader.ReadString());
            }
            OriginalFaultCode = reader.ReadString();
            count = reader.ReadInt32();
            for (int i = 0; i < count; ++i)
            {
                OriginalAmbiguityList.Add(reader.ReadString());
            }
        }

        protected override int WriteChildFields(ProjectWriter writer)
        {
            writer.Write(FILEVER);
            int n = writer.WriteString(FaultCode);
            int count = AmbiguityList.Count;
            writer.Write(count);
            foreach (string data in AmbiguityList)
            {
                n += writer.WriteString(data);
            }
            n += writer.WriteString(OriginalFaultCode);
            count = OriginalAmbiguityList.Count;
            writer.Write(count);
            foreach (string data in OriginalAmbiguityList)
            {
                n += writer.WriteString(data);
            }
            // 10 is the version short (2) plus the two four-byte counts; n sums the length of
            // every string written.
            return n + 10;
        }

        #endregion

        /// <summary>
        /// Uses Shapes.Count + 1 as the new node ID, so four shapes give ID 5. The constructor
        /// links nextNodePath to the node and replaces it with the node's Next path before the node
        /// is added.
        /// </summary>
        public static void AddNewToSubfunction(DASH_Subfunction subfunction, List<string> suspects, string faultCode, ref PathNode nextNodePath)
        {
            int next = subfunction.Shapes.Count + 1;
            var node = new RemoveAmbiguityNode(suspects, faultCode, next, string.Empty, ref nextNodePath);
            subfunction.Shapes.AddSequencialDASHShape(node, ref next, ref nextNodePath);
        }
        /// <summary>
        /// The caller supplies the ID. The local nextPath variable only receives the constructor's
        /// link and is dropped on return, so no existing path is linked to the new node here.
        /// </summary>
        public static void AddNewToSubfunction(DASH_ShapeCollection shapes, int nextID, List<string> suspects, string faultCode)
        {
            var nextPath = new PathNode();
            var node = new RemoveAmbiguityNode(suspects, faultCode, nextID, string.Empty, ref nextPath);
            shapes.Add(node);
        }
    }
}
