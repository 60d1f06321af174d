using EVRALIX.DataConverters.DASH;
using EVRALIX.Serialization;
using EVRALIX.Xml;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Text;
using System.Xml;

namespace EVRALIX.DataConverters.DASH.eXpressML
{
    /// <summary>
    /// A flow node that adds fault codes and can alert the user, tracking its original values to
    /// detect edits.
    /// </summary>
    public class AddFaultCodesNode : DASH_Shape
    {
        static readonly short FILEVER = 100;

        private bool OriginalAlertUser;

        public override void SetOriginalValues()
        {
            base.SetOriginalValues();
            OriginalAlertUser = AlertUser;
            // Copies the items rather than sharing the list, so later edits to FaultCodes show up
            // in HasLimitedChange.
            OriginalFaultCodes.Clear();
            OriginalFaultCodes.AddRange(FaultCodes);
        }


        #region DASH_Shape overrides

        public override string TypeName
        {
            get { return "add_fault_codes"; }
        }

        public override string HeaderText
        {
            get { return "Add Fault Codes {" + NodeID.ToString() + "}"; }
        }

        public override string DescriptionText
        {
            get
            {
                StringBuilder buffer = new StringBuilder();
                buffer.Append("Fault Codes: ");
                for (int i = 0, length = FaultCodes.Count; i < length; i++)
                {
                    if (i > 0) buffer.Append(", ");
                    buffer.Append(FaultCodes[i]);
                }
                buffer.AppendFormat("\r\nAlert User: {0}", AlertUser.ToString().ToUpper());
                return buffer.ToString();
            }
        }

        public override DASHShapeType ShapeType
        {
            get { return DASHShapeType.AddFaultCodes; }
        }
        #endregion    // DASH_Shape overrides

        #region Properties
        /// <summary>
        /// True if this node tells the user that an error occured
        /// </summary>
        public bool AlertUser { get; set; }
        #endregion

        #region HasLimitedChange
        public override bool HasLimitedChange
        {
            get
            {
                if (base.HasLimitedChange) return true;
                if (AlertUser != OriginalAlertUser) return true;
                if (FaultCodes.Count != OriginalFaultCodes.Count) return true;
                // The order of the codes matters, so the same codes reordered count as a change.
                for (int i = FaultCodes.Count; --i >= 0;)
                {
                    if (FaultCodes[i] != OriginalFaultCodes[i]) return true;
                }
                return false;
            }
        }
        #endregion

        #region FaultCodes Property
        private readonly List<string> OriginalFaultCodes = new List<string>();

        /// <summary>
        /// A List of fault code strings
        /// </summary>
        [SuppressMessage("Microsoft.Usage", "CA2227:CollectionPropertiesShouldBeReadOnly", MessageId = "FaultCodes", Justification = "This is an inner-class property")]
        public List<string> FaultCodes { get; private set; } = new List<string>();
        #endregion

        public AddFaultCodesNode() { }

        /// <summary>
        /// Initialize this instance of AddFaultCodes object
        /// </summary>
        /// <param name="faultCode">The fault code to add.</param>
        /// <param name="nodeID">The ID of the test element that this object created for</param>
        /// <param name="callingNode">The PathNode object that is to lead to this new instance. Will be set if constructor is successful.</param>
        public AddFaultCodesNode(string faultCode, int nodeID, ref PathNode callingNode)
            : base(nodeID, string.Empty)
        {
            // Gives the node a new Guid, links the previous path node to it, and hands back
            // through callingNode the new Next path for the caller to chain from.
            FaultCodes.Add(faultCode);
            this.Name = Guid.NewGuid();
            if (callingNode != null) callingNode.NextNodeID = this.Name;
            callingNode = AddPathNode(PathType.Next);
        }

        public override void ScanAttributes(string name, string value)
        {
            // Switch on lowercase string
            switch (name.ToLower())
            {
                case "alert_user":
                    // parse attributes.
                    bool bAlert;
                    if (bool.TryParse(value, out bAlert))
                        AlertUser = bAlert;
                    break;
            }
        }

        public override bool Import(MlReader reader, string NodeName)
        {
            string svalue = reader.Reader.Value;
            // Comma-separated text is appended to the existing codes and empty entries are
            // dropped. Whitespace around each code is kept.
            string[] codes = svalue.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            foreach (string code in codes)
            {
                FaultCodes.Add(code);
            }
            return false;
        }


        /// <summary>
        /// Copy Constructor.  This constructor takes another object and copies all properities of that instance.
        /// </summary>
        /// <param name="node"></param>
        AddFaultCodesNode(AddFaultCodesNode node)
            : base(node)    // Get base class properties.
        {
            this.AlertUser = node.AlertUser;
            foreach (string fc in node.FaultCodes)
                FaultCodes.Add(fc);
            // The original snapshot is copied as well, so a clone reports the same change state as
            // its source.
            this.OriginalAlertUser = node.OriginalAlertUser;
            foreach (string fc in node.OriginalFaultCodes)
                this.OriginalFaultCodes.Add(fc);
        }

        public override DASH_Shape Clone()
        {
            return new AddFaultCodesNode(this);
        }



        protected override void WriteCustomAttributes(XmlWriter writer)
        {
            writer.WriteAttributeString("alert_user", AlertUser.ToString().ToUpper());
        }

        protected override void WriteDASHNodeBody(XmlWriter writer)
        {
            writer.WriteStartElement("fault_code_list");
            foreach (var faultCode in FaultCodes)
            {
                writer.WriteElementString("fault_code", faultCode);
            }
            writer.WriteEndElement();
        }



        protected override void WriteCustomAttributes(StringBuilder Xml)
        {
            Xml.AppendFormat(" alert_user='{0}'", AlertUser.ToString().ToUpper());
        }

        protected override void WriteDASHNodeBody(StringBuilder Xml, int level)
        {
            string indent1 = "\r\n" + new string(' ', level);
            string indent2 = "\r\n" + new string(' ', level + 1);
            Xml.AppendFormat("{0}<fault_code_list>", indent1);
            foreach (var faultCode in FaultCodes)
            {
                Xml.AppendFormat("{0}<fault_code>{1}</fault_code>", indent2, faultCode);
            }
            Xml.AppendFormat("{0}</fault_code_list>", indent1);
        }

        /// <summary>
        /// The read order must mirror WriteChildFields: version, flag, count and codes, and then
        /// the original flag, count and codes.
        /// </summary>
        protected override void ReadChildFields(ProjectReader reader)
        {
            reader.ReadInt16();    // version
            AlertUser = reader.ReadBoolean();
            int n = reader.ReadInt32();
            for (int i = 0; i < n; ++i)
            {
                FaultCodes.Add(reader.ReadString());
            }
            OriginalAlertUser = reader.ReadBoolean();
            n = reader.ReadInt32();
            for (int i = 0; i < n; ++i)
            {
                OriginalFaultCodes.Add(reader.ReadString());
            }
        }

        protected override int WriteChildFields(ProjectWriter writer)
        {
            writer.Write(FILEVER);
            writer.Write(AlertUser);    // 1

            // Write the count first in a fixed size int32 so we know how long this part of the record is.
            int n = FaultCodes.Count;
            writer.Write(n);
            int cb = 0;
            foreach (var code in FaultCodes) cb += writer.WriteString(code);
            writer.Write(OriginalAlertUser);    // 1

            // Write the count first in a fixed size int32 so we know how long this part of the record is.
            n = OriginalFaultCodes.Count;
            writer.Write(n);
            foreach (var code in OriginalFaultCodes) cb += writer.WriteString(code);

            // For example, with no codes the total is 2 + 10 = 12 bytes, made of a 2-byte version,
            // two 1-byte bools and two 4-byte counts.
            return cb + 2    // version
                + 10;    // Alert flags (2 x 1) + Fault Code Counts (2 x Int32)
        }
    }

}    // namespace EVRALIX.DataConverters.DASH.eXpressML
