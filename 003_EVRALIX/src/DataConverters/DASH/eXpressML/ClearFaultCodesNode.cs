/*
 * Represents a step that clears a list of fault codes and can alert the user. The code list comes
 * from markup text through Import, which splits it on commas, and the alert_user flag comes
 * through ScanAttributes. Both writers emit the flag as an attribute and the codes as a
 * fault_code_list element with one fault_code child per code. SetOriginalValues copies the flag
 * and the list into baselines, and HasLimitedChange compares them position by position. The File
 * IO region stores each list as an Int32 count followed by its strings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using EVRALIX.Serialization;
using System.Xml;

namespace EVRALIX.DataConverters.DASH.eXpressML
{
    public class ClearFaultCodesNode : DASH_Shape
    {
        /// <summary>
        /// The baseline list is readonly and refilled in place, so its reference stays fixed while
        /// its contents change.
        /// </summary>
        private readonly List<string> OriginalFaultCodes = new();
        public List<string> FaultCodes
        {
            get;
            // The setter is private, so outside code edits the list through the getter but cannot
            // replace it.
            private set;
        } = new List<string> { };

        public bool AlertUser
        {
            get;
            set;
        }

        private bool OriginalAlertUser;

        public override void SetOriginalValues()
        {
            base.SetOriginalValues();

            OriginalAlertUser = AlertUser;
            OriginalFaultCodes.Clear();
            OriginalFaultCodes.AddRange(FaultCodes);
        }

        public override string TypeName
        {
            get { return "clear_fault_codes"; }
        }

        public override string HeaderText
        {
            get { return "Clear Fault Codes {" + NodeID.ToString() + "}"; }
        }

        public override string DescriptionText
        {
            get
            {
                StringBuilder desc = new StringBuilder();
                desc.Append("Fault Codes: ");
                int nCodes = FaultCodes.Count;
                for (int i = 0; i < nCodes; i++)
                {
                    // Codes are joined with ', ' and no trailing separator. Codes A and B give
                    // 'Fault Codes: A, B', followed by a new line with the alert flag.
                    if (i > 0) { desc.Append(", "); }
                    desc.Append(FaultCodes[i]);
                }
                desc.AppendFormat("\r\nAlert User: {0}", AlertUser.ToString().ToUpper());
                return desc.ToString();
            }
        }

        public override DASHShapeType ShapeType
        {
            get { return DASHShapeType.ClearFaultsShape; }
        }

        public override bool HasLimitedChange
        {
            get
            {
                if (base.HasLimitedChange)
                    return true;

                if (AlertUser != OriginalAlertUser)
                    return true;

                // Lengths are checked first, so the index loop below never reads past the end of
                // either list.
                if (FaultCodes.Count != OriginalFaultCodes.Count)
                    return true;

                // Walks from the last index down. Order matters, so [A, B] against [B, A] counts
                // as changed.
                int i = FaultCodes.Count;
                while (--i >= 0)
                {
                    if (FaultCodes[i] != OriginalFaultCodes[i])
                        return true;
                }

                return false;
            }
        }

        #region  Constructors
        public ClearFaultCodesNode()
        {
        }

        #endregion

        public override void ScanAttributes(string name, string value)
        {
            // Name matching ignores case. An unparseable value leaves AlertUser unchanged.
            if (name.ToLower() == "alert_user")
            {
                bool isShow;
                if (bool.TryParse(value, out isShow)) { AlertUser = isShow; }
            }
        }

        public override bool Import(EVRALIX.Xml.MlReader reader, string NodeName)
        {
            // Takes the current reader node's text and splits it on commas. For example, 'P1,,P2'
            // yields P1 and P2 because empty entries are dropped, while spaces around commas are
            // kept. Codes are appended to the existing list rather than replacing it, and the
            // method returns false after adding them.
            string values = reader.Reader.Value;
            string[] codes = values.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            foreach (string code in codes)
            { 
                FaultCodes.Add(code);
            }
            return false;
        }

        #region Public Methods

        /// <summary>
        /// Copies the flag and both lists element by element, so the clone owns separate lists.
        /// </summary>
        private ClearFaultCodesNode(ClearFaultCodesNode node) : base(node)
        { 
            AlertUser = node.AlertUser;
            foreach (string code in node.FaultCodes)
            {
                FaultCodes.Add(code);
            }

            OriginalAlertUser = node.OriginalAlertUser;
            foreach (string code in node.OriginalFaultCodes)
            {
                OriginalFaultCodes.Add(code);
            }
        }

        public override DASH_Shape Clone()
        {
            return new ClearFaultCodesNode(this);
        }
        #endregion
        #region XML Methods
        protected override void WriteCustomAttributes(XmlWriter writer)
        {
            writer.WriteAttributeString("alert_user", AlertUser.ToString().ToUpper());
        }

        protected override void WriteDASHNodeBody(XmlWriter writer)
        {
            writer.WriteStartElement("fault_code_list");

            foreach (string code in FaultCodes)
            {
                writer.WriteElementString("fault_code", code);
            }

            writer.WriteEndElement();
        }

        protected override void WriteCustomAttributes(StringBuilder Xml)
        {
            Xml.AppendFormat(" alert_user='{0}'", AlertUser.ToString().ToUpper());
        }

        protected override void WriteDASHNodeBody(StringBuilder Xml, int level)
        {
            string tabs = "\r\n" + new string(' ', level);
            // Child elements are indented one space deeper than the list element.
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

            // Reads must follow the write order: flag, count and codes, then the same three for
            // the baselines. Codes are appended, so the lists are expected to be empty beforehand.
            AlertUser = reader.ReadBoolean();
            int count = reader.ReadInt32();
            for (int i = 0; i < count; i++)
            {
                FaultCodes.Add(reader.ReadString());
            }

            OriginalAlertUser = reader.ReadBoolean();
            count = reader.ReadInt32();
            for (int i = 0; i < count; i++)
            {
                OriginalFaultCodes.Add(reader.ReadString());
            }
        }

        protected override int WriteChildFields(ProjectWriter writer)
        {
            writer.Write(FILEVER);

            writer.Write(AlertUser);
            int count = FaultCodes.Count;
            writer.Write(count);
            int cnt = 0;
            foreach (string code in FaultCodes) { cnt += writer.WriteString(code); }

            writer.Write(OriginalAlertUser);
            count = OriginalFaultCodes.Count;
            writer.Write(count);
            foreach (string code in OriginalFaultCodes) { cnt += writer.WriteString(code); }

            // 12 covers the fixed-width values: 2 for the version, 1 for each bool and 4 for each
            // Int32 count.
            return cnt + 12;
        }
        #endregion
    }
}
