/*
 * One action that fires on a trigger, identified by an action ID string and a numeric ID, with an
 * outcome ID, an operation ID and three optional next-action branches. XML import resolves the
 * numeric action ID and the outcome ID through the current ProjectLoader.MainLoader. Read and
 * Write keep a fixed binary order of version, ID, ActionID, Triggered as a byte, OutcomeID,
 * OperationID and the three NextAction objects.
 */
using EVRALIX.Project.Tests.Implement.Details;
using EVRALIX.Serialization;
using EVRALIX.Xml;

namespace EVRALIX.Project.Tests.Implement
{
    public class TriggeredAction : IXmlReader, IDSISerializer
    {
        /// <summary>
        /// -1 means no numeric ID has been assigned. It stays -1 after import when no main loader
        /// is set.
        /// </summary>
        public int ID { get; set; } = -1;
        public string ActionID { get; set; } = string.Empty;

        public TriggeredType Triggered { get; set; } = TriggeredType.Unspecified;


        /// <summary>
        /// Holds the loader's internal outcome number, not the external ID text found in the XML.
        /// </summary>
        public int OutcomeID { get; set; } = 0;
        public string OperationID { get; set; } = string.Empty;

        public NextAction? On_Next { get; set; }
        public NextAction? On_YesPass { get; set; }
        public NextAction? On_NoFail { get; set; }
        public TriggeredAction()
        {
            ID = -1;
        }
        #region IMLReader Members

        public bool Import(MlReader reader, string NodeName)
        {
            if (NodeName.Equals("Action_ID"))
            {
                ActionID = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
                // Looks up the action ID text in the loader's sorted ID table, adding it if
                // missing, and stores the numeric ID. The collections sort and binary-search on
                // this value.
                ID = ProjectLoader.MainLoader?.SortedActionIDs.FindorAddID(ActionID, this) ?? -1;
            }
            else if (NodeName.Equals("Triggered"))
            {
                Triggered = TriggeredTypeClass.Parse(reader.ReadTextNodeValue(NodeName) ?? string.Empty);
            }
            else if (NodeName.Equals("Outcome_ID"))
            {
                var ExternalID = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
                // Maps the external outcome ID text to the loader's numeric ID. It falls back to 0
                // when no loader is set.
                OutcomeID = ProjectLoader.MainLoader?.GetTestOutcomeID(ExternalID) ?? 0;
            }
            else if (NodeName.Equals("Operation_ID"))
            {
                OperationID = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
            }
            else if (NodeName.Equals("On_Next"))
            {
                On_Next = reader.ReadClassData<NextAction>(NodeName);
            }
            else if (NodeName.Equals("On_YesPass"))
            {
                On_YesPass = reader.ReadClassData<NextAction>(NodeName);
            }
            else if (NodeName.Equals("On_NoFail"))
            {
                On_NoFail = reader.ReadClassData<NextAction>(NodeName);
            }
            else
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Writes the elements that Import reads, under Triggered_Action.
        /// </summary>
        public void WriteXml(System.Xml.XmlWriter writer)
        {
            writer.WriteStartElement("Triggered_Action");
            writer.WriteElementString("Action_ID", ActionID);
            // Writes the same XML string that TriggeredTypeClass.Parse matches on import.
            writer.WriteElementString("Triggered", Triggered.ToXmlString());
            writer.WriteElementString("Outcome_ID", OutcomeID.ToString());
            writer.WriteElementString("Operation_ID", OperationID);
            // Branches that are null are omitted entirely.
            On_Next?.WriteXml(writer, "On_Next");
            On_YesPass?.WriteXml(writer, "On_YesPass");
            On_NoFail?.WriteXml(writer, "On_NoFail");
            writer.WriteEndElement();
        }

        #endregion

        #region IDSIReader Members

        public void Read(ProjectReader reader)
        {
            short fileVer = reader.ReadInt16();
            ID = reader.ReadInt32();
            ActionID = reader.ReadString();
            // Triggered is stored as one byte, so its enum values must fit in 0–255.
            Triggered = (TriggeredType)reader.ReadByte();
            OutcomeID = reader.ReadInt32();
            OperationID = reader.ReadString();
            On_Next = reader.ReadObject<NextAction>();
            On_YesPass = reader.ReadObject<NextAction>();
            On_NoFail = reader.ReadObject<NextAction>();
        }

        #endregion

        #region IDSIWriter Members

        public int Write(ProjectWriter writer)
        {
            writer.Write(FILEVER);
            writer.Write(ID);
            int size = writer.WriteString(ActionID);
            writer.Write((byte)Triggered);
            writer.Write(OutcomeID);
            size += writer.WriteString(OperationID);
            size += writer.WriteObject(On_Next);
            size += writer.WriteObject(On_YesPass);
            size += writer.WriteObject(On_NoFail);

            // The fixed bytes are 2 for the version, 4 for ID, 1 for Triggered and 4 for
            // OutcomeID, so 11 in all. They are added to the string and object sizes.
            return size + 5 + 2 + 2 + 2;
        }
        private static readonly short FILEVER = 100;
        #endregion
    }
}
