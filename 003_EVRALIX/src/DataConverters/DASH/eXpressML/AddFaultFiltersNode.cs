using EVRALIX.DataConverters.DASH;
using EVRALIX.Serialization;
using EVRALIX.Xml;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Text;
using System.Xml;

namespace EVRALIX.DataConverters.DASH.eXpressML
{
    /// <summary>
    /// A flow node listing fault codes to filter, with change tracking against a snapshot taken by
    /// SetOriginalValues.
    /// </summary>
    public class AddFaultFiltersNode : DASH_Shape
    {
        static readonly short FILEVER = 100;

        public override void SetOriginalValues()
        {
            base.SetOriginalValues();
            OriginalFaultCodes.Clear();
            // Copies the items rather than sharing the list, so later edits count as changes.
            OriginalFaultCodes.AddRange(FaultCodes);
        }

        #region DASH_Shape overrides

        public override string TypeName
        {
            get { return "add_fault_filters"; }
        }

        public override string HeaderText
        {
            get { return "Add Fault Filters {" + NodeID.ToString() + "}"; }
        }

        public override string DescriptionText
        {
            get
            {
                StringBuilder buffer = new StringBuilder();
                buffer.Append("Fault Codes:");
                foreach (var faultCode in FaultCodes)
                {
                    buffer.AppendFormat("\r\n{0}", faultCode);
                }
                return buffer.ToString();
            }
        }

        public override DASHShapeType ShapeType
        {
            get { return DASHShapeType.AddFaultFilters; }
        }
        #endregion    // DASH_Shape overrides

        #region HasLimitedChange
        public override bool HasLimitedChange
        {
            get
            {
                if (base.HasLimitedChange) return true;
                if (FaultCodes.Count != OriginalFaultCodes.Count) return true;
                // Compares in order, so reordering the codes counts as a change.
                for (int i = FaultCodes.Count; --i >= 0;)
                {
                    if (FaultCodes[i] != OriginalFaultCodes[i]) return true;
                }
                return false;
            }
        }
        #endregion

        #region FaultCodes Property
        private List<string> OriginalFaultCodes = new List<string>();

        /// <summary>
        /// A List of fault code strings
        /// </summary>
        [SuppressMessage("Microsoft.Usage", "CA2227:CollectionPropertiesShouldBeReadOnly", MessageId = "FaultCodes", Justification = "This is an inner-class property")]
        public List<string> FaultCodes { get; private set; } = new List<string>();
        #endregion

        public AddFaultFiltersNode() { }

        /// <summary>
        /// Initialize this instance of AddFaultFilters object
        /// </summary>
        /// <param name="faultCodes">The fault codes to filter.</param>
        /// <param name="nodeID">The ID of the test element that this object created for</param>
        /// <param name="testInstruction">The test instruction for this node.</param>
        public AddFaultFiltersNode(List<string> faultCodes, int nodeID, string testInstruction)
            : base(nodeID, testInstruction)
        {
            FaultCodes.AddRange(faultCodes);
            // Leaves the snapshot empty, so a new node with any codes reports a change until
            // SetOriginalValues runs.
            OriginalFaultCodes.Clear();
        }

        public override bool Import(MlReader reader, string NodeName)
        {
            string svalue = reader.Reader.Value;
            // Appends comma-separated codes and skips empty entries, with whitespace kept.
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
        AddFaultFiltersNode(AddFaultFiltersNode node)
            : base(node)    // Get base class properties.
        {
            foreach (string fc in node.FaultCodes)
                FaultCodes.Add(fc);
            // Copies the snapshot as well, so the clone keeps the same change state.
            foreach (string fc in node.OriginalFaultCodes)
                OriginalFaultCodes.Add(fc);
        }

        public override DASH_Shape Clone()
        {
            return new AddFaultFiltersNode(this);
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
        /// Fields are read in exactly the order WriteChildFields writes them, and the version is
        /// skipped.
        /// </summary>
        protected override void ReadChildFields(ProjectReader reader)
        {
            reader.ReadInt16();    // version
            int n = reader.ReadInt32();
            for (int i = 0; i < n; ++i)
            {
                FaultCodes.Add(reader.ReadString());
            }
            n = reader.ReadInt32();
            for (int i = 0; i < n; ++i)
            {
                OriginalFaultCodes.Add(reader.ReadString());
            }
        }

        protected override int WriteChildFields(ProjectWriter writer)
        {
            writer.Write(FILEVER);
            // Write the count first in a fixed size int32 so we know how long this part of the record is.
            int n = FaultCodes.Count;
            writer.Write(n);
            int cb = 0;
            foreach (var code in FaultCodes) cb += writer.WriteString(code);

            // Write the count first in a fixed size int32 so we know how long this part of the record is.
            n = OriginalFaultCodes.Count;
            writer.Write(n);
            foreach (var code in OriginalFaultCodes) cb += writer.WriteString(code);
            // For example, with no codes the total is 2 + 8 = 10 bytes: the version plus two Int32
            // counts.
            return cb + 2    // version
                + 8;    // Fault Code Count (Int32)+ Original Fault Code Count (Int32)
        }
    }

}    // namespace EVRALIX.DataConverters.DASH.eXpressML
