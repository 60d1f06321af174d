/*
 * Represents a step that clears fault filters for a list of fault codes. Codes enter through the
 * list constructor or through Import, which splits reader text on commas. They leave through
 * either writer as a fault_code_list element with one fault_code child each. SetOriginalValues
 * copies the list to a baseline that HasLimitedChange compares in order. The File IO region stores
 * the current and baseline lists as counted runs of strings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using EVRALIX.Serialization;

namespace EVRALIX.DataConverters.DASH.eXpressML
{
    public class ClearFaultFiltersNode : DASH_Shape
    {
        public List<string> FaultCodes
        {
            get;
            private set;
        } = new List<string> { };

        /// <summary>
        /// Baseline for HasLimitedChange, refilled by SetOriginalValues.
        /// </summary>
        private List<string> OriginalFaultCodes = new List<string>();

        public override void SetOriginalValues()
        {
            base.SetOriginalValues();

            OriginalFaultCodes.Clear();
            OriginalFaultCodes.AddRange(FaultCodes);
        }

        public override string TypeName
        {
            get { return "clear_fault_filters"; }
        }

        public override string HeaderText
        {
            get { return "Clear Fault Filters {" + NodeID.ToString() + "}"; }
        }

        public override string DescriptionText
        {
            get
            {
                StringBuilder desc = new StringBuilder();
                desc.Append("Fault Codes:");
                foreach (string code in FaultCodes)
                {
                    // Each code goes on its own line after the label: codes A and B give 'Fault
                    // Codes:', then A and B on separate lines.
                    desc.AppendFormat("\r\n{0}", code);
                }
                return desc.ToString();
            }
        }

        public override DASHShapeType ShapeType
        {
            get { return DASHShapeType.ClearFaultFilters; }
        }

        public override bool HasLimitedChange
        {
            get
            {
                if (base.HasLimitedChange)
                    return true;

                // Counts are compared before the index walk so it stays in range. The same codes
                // in a different order still count as changed.
                if (FaultCodes.Count != OriginalFaultCodes.Count)
                    return true;

                int i = FaultCodes.Count;
                while (--i >= 0)
                {
                    if (this.FaultCodes[i] != OriginalFaultCodes[i])
                        return true;
                }

                return false;
            }
        }

        #region  Constructors
        public ClearFaultFiltersNode()
        {
        }

        /// <summary>
        /// The given codes are appended and the baseline is left empty. A node built this way with
        /// any codes therefore reports a change until SetOriginalValues is called.
        /// </summary>
        public ClearFaultFiltersNode(List<string> faultCodes, int nodeID, string testInstruction)
            : base(nodeID, testInstruction)
        { 
            FaultCodes.AddRange(faultCodes);
            OriginalFaultCodes.Clear();
        }
        #endregion

        public override bool Import(EVRALIX.Xml.MlReader reader, string NodeName)
        {
            // Empty pieces between commas are dropped and the rest are appended. The method
            // returns false after adding them.
            string[] codes = reader.Reader.Value.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            foreach (string code in codes) { FaultCodes.Add(code); }
            return false;
        }

        #region Public Methods
        /// <summary>
        /// Copies both lists element by element, so the clone owns separate lists.
        /// </summary>
        private ClearFaultFiltersNode(ClearFaultFiltersNode node) : base(node)
        {
            foreach (string code in node.FaultCodes)
            {
                FaultCodes.Add(code);
            }

            foreach (string code in node.OriginalFaultCodes)
            {
                OriginalFaultCodes.Add(code);
            }
        }

        public override DASH_Shape Clone()
        {
            return new ClearFaultFiltersNode(this);
        }
        #endregion
        #region XML Methods
        protected override void WriteDASHNodeBody(XmlWriter writer)
        {
            writer.WriteStartElement("fault_code_list");

            foreach (string code in FaultCodes)
            {
                writer.WriteElementString("fault_code", code);
            }

            writer.WriteEndElement();
        }

        protected override void WriteDASHNodeBody(StringBuilder Xml, int level)
        {
            string tabs = "\r\n" + new string(' ', level);
            string tabs2 = "\r\n" + new string(' ', level + 1);
            Xml.AppendFormat("{0}<fault_code_list>", tabs);

            foreach (string code in FaultCodes)
            {
                Xml.AppendFormat("{0}<fault_code>{1}</fault_code>", tabs2, code);
            }
            Xml.AppendFormat("{0}</fault_code_list>", tabs);
        }
        #endregion
        #region File IO
        private static readonly short FILEVER = 100;
        protected override void ReadChildFields(ProjectReader reader)
        {
            reader.ReadInt16();

            // Reads mirror WriteChildFields: count and codes for the current list, then the same
            // for the baseline. Entries are appended to whatever the lists already hold.
            int count = reader.ReadInt32();
            for (int i = 0; i < count; i++)
            {
                FaultCodes.Add(reader.ReadString());
            }

            count = reader.ReadInt32();
            for (int i = 0; i < count; i++)
            {
                OriginalFaultCodes.Add(reader.ReadString());
            }
        }

        protected override int WriteChildFields(ProjectWriter writer)
        {
            writer.Write(FILEVER);

            int count = FaultCodes.Count;
            writer.Write(count);
            int cnt = 0;
            foreach (string code in FaultCodes) { cnt += writer.WriteString(code); }

            count = OriginalFaultCodes.Count;
            writer.Write(count);
            foreach (string code in OriginalFaultCodes) { cnt += writer.WriteString(code); }

            // 10 is 2 for the version plus 4 for each of the two Int32 counts.
            return cnt + 10;
        }
        #endregion
    }
}
