/*
 * Represents a flow node that attaches a maintenance link to a fault code, and also carries
 * free-text notes. ScanAttributes reads the code and link from markup attributes, and Import reads
 * the notes from a Notes child element. They leave again through a pair of writers, one for
 * XmlWriter and one for StringBuilder, which emit the same two attributes and a Notes body.
 * SetOriginalValues copies the current values into private baselines, and HasLimitedChange reports
 * true once any value differs from its baseline or the base shape reports a change.
 * ReadChildFields and WriteChildFields must keep one field order: version, the three current
 * strings, then the three baselines.
 */
using System;
using System.Security;
using System.Text;
using System.Xml;
using EVRALIX.Serialization;

namespace EVRALIX.DataConverters.DASH.eXpressML
{
    public class AddMaintenanceLinkNode : DASH_Shape
    {
        /// <summary>
        /// Snapshots the current values as the baseline that HasLimitedChange compares against.
        /// Calling the base first keeps the shared shape fields in step with these three.
        /// </summary>
        public override void SetOriginalValues()
        {
            base.SetOriginalValues();

            OriginalFaultCode = FaultCode;
            OriginalMaintenanceLink = MaintenanceLink;
            OriginalNotes = Notes;
        }

        public override string TypeName
        {
            get
            {
                return "add_maintenance_link";
            }
        }
        public override string HeaderText
        {
            get
            {
                return "Add Maintenance Link {" + NodeID.ToString() + "}";
            }
        }
        public override string DescriptionText
        {
            get
            {
                return string.Format("Maintenance Link: {0} for Fault Code: {1}", MaintenanceLink, FaultCode);
            }
        }
        public override DASHShapeType ShapeType
        {
            get
            {
                return DASHShapeType.AddMaintenanceLink;
            }
        }

        /// <summary>
        /// FaultCode, MaintenanceLink and Notes are each compared with their baselines.
        /// </summary>
        public override bool HasLimitedChange
        {
            get
            {
                // The base check runs first, so a change to shared shape fields returns at once.
                // The string comparisons below are ordinal and case-sensitive, so 'ab' against
                // 'AB' counts as changed.
                if (base.HasLimitedChange)
                    return true;

                if (this.FaultCode != this.OriginalFaultCode)
                    return true;

                if (this.MaintenanceLink != this.OriginalMaintenanceLink)
                    return true;

                if (this.OriginalNotes != this.Notes)
                    return true;

                return false;
            }
        }

        /// <summary>
        /// Baselines start empty, so until SetOriginalValues runs, any non-empty FaultCode,
        /// MaintenanceLink or Notes reads as a change.
        /// </summary>
        private string OriginalFaultCode = string.Empty;
        private string OriginalMaintenanceLink = string.Empty;
        private string OriginalNotes = string.Empty;
        
        public string FaultCode { get; set; } = string.Empty;
        public string MaintenanceLink { get; set; } = string.Empty;
        public string Notes { get; set; } = string.Empty;

        public AddMaintenanceLinkNode()
        {
        }

        public override void ScanAttributes(string name, string value)
        {
            base.ScanAttributes(name, value);

            // The name is lower-cased before matching, so 'FAULT_CODE' and 'fault_code' both set
            // FaultCode. Unrecognised names get only the base handling above.
            switch (name.ToLower())
            {
                case "fault_code":
                    FaultCode = value;
                    break;
                case "maint_link":
                    MaintenanceLink = value;
                    break;
            }
        }

        public override bool Import(EVRALIX.Xml.MlReader reader, string NodeName)
        {
            string name = NodeName;
            // Only an element named exactly Notes is consumed, and its text replaces Notes. A null
            // read is stored as empty. The method returns false for any other element name and
            // true after reading Notes.
            if (name.Equals("Notes"))
            {
                Notes = reader.ReadTextNodeValue(name) ?? string.Empty;
            }
            else { return false; }
            return true;
        }

        /// <summary>
        /// Copies the current values and the baselines, so a clone gives the same HasLimitedChange
        /// result as its source.
        /// </summary>
        public AddMaintenanceLinkNode(AddMaintenanceLinkNode node) : base(node)
        {
            FaultCode = node.FaultCode;
            MaintenanceLink = node.MaintenanceLink;
            Notes = node.Notes;
            OriginalFaultCode = node.OriginalFaultCode;
            OriginalMaintenanceLink = node.OriginalMaintenanceLink;
            OriginalNotes = node.OriginalNotes;
        }

        public override DASH_Shape Clone()
        {
            return new AddMaintenanceLinkNode(this);
        }
        protected override void WriteCustomAttributes(XmlWriter writer)
        {
            writer.WriteAttributeString("fault_code", FaultCode);
            writer.WriteAttributeString("maint_link", MaintenanceLink);
        }

        protected override void WriteCustomAttributes(StringBuilder Xml)
        {
            // SecurityElement.Escape turns an apostrophe into an entity, so an apostrophe in the
            // value does not end the single-quoted attribute.
            Xml.Append(string.Format(" fault_code='{0}'", SecurityElement.Escape(FaultCode)));
            Xml.Append(string.Format(" maint_link='{0}'", SecurityElement.Escape(MaintenanceLink)));
        }

        protected override void WriteDASHNodeBody(XmlWriter writer)
        {
            writer.WriteElementString("Notes", Notes);
        }

        protected override void WriteDASHNodeBody(StringBuilder Xml, int level)
        {
            // Indentation is a CRLF followed by one space per level; level 2 puts two spaces
            // before <Notes>.
            string tabs = "\r\n" + new string(' ', level);
            // Notes are escaped, so markup characters in the text are written as entities.
            Xml.Append(string.Format("{0}<Notes>{1}</Notes>", tabs, SecurityElement.Escape(Notes)));
        }
        #region File IO
        private static readonly Int16 FILEVER = 100;
        protected override void ReadChildFields(EVRALIX.Serialization.ProjectReader reader)
        {
            // Discards the Int16 version written by WriteChildFields. The reads after it must
            // follow the same order as the writes.
            reader.ReadInt16();

            FaultCode = reader.ReadString();
            MaintenanceLink = reader.ReadString();
            Notes = reader.ReadString();

            OriginalFaultCode = reader.ReadString();
            OriginalMaintenanceLink = reader.ReadString();
            OriginalNotes = reader.ReadString();
        }

        protected override int WriteChildFields(EVRALIX.Serialization.ProjectWriter writer)
        {
            writer.Write(AddMaintenanceLinkNode.FILEVER);

            // Returns the sum of the counts reported by WriteString, plus 2 for the Int16 version
            // written above.
            return writer.WriteString(FaultCode) + writer.WriteString(MaintenanceLink) +
                   writer.WriteString(Notes) + writer.WriteString(OriginalFaultCode) +
                   writer.WriteString(OriginalMaintenanceLink) + writer.WriteString(this.OriginalNotes) + 2;
        }
        #endregion
    }
}
