/*
 * Stores a test's data interpretation: an ID and the diagnostic action to take, which defaults to
 * ReplaceSuspectSet. The binary form is a 16-bit version, the 32-bit ID, a presence flag, a type
 * byte and, for ReduceSuspectSet only, the nested object. Every other action is rebuilt from the
 * type byte alone. XML import fills the same two values from Interpretation_ID and
 * DiagnosticAction nodes.
 */
using EVRALIX.Project.Tests.DiagnosticActions;
using EVRALIX.Serialization;
using EVRALIX.Xml;

namespace EVRALIX.Project.Tests
{
    public class TestDataInterpretation : IDSISerializer, IXmlReader
    {
        #region Class Variables and Properties

        private static readonly short FILEVER = 100;

        public int ID { get; set; }
        public DiagnosticAction? DiagnosticAction { get; set; } = new ReplaceSuspectSet();

        #endregion

        #region XML Variable

        internal readonly string Error_DiagnosticAction = "Error - DiagnosticAction Read Error";

        #endregion

        #region ISerializable Methods

        public void Read(ProjectReader reader)
        {
            reader.ReadInt16(); //VER
            this.ID = reader.ReadInt32();
            if (reader.ReadBoolean())//exists
            {
                // Unknown type bytes fall back to ReplaceSuspectSet, and a null ReduceSuspectSet
                // read becomes a fresh instance, so the action is never null after Read.
                DiagnosticActionType actionType = (DiagnosticActionType)reader.ReadByte();
                this.DiagnosticAction = actionType switch
                {
                    DiagnosticActionType.ReduceSuspectSet => reader.ReadObject<ReduceSuspectSet>() ?? new ReduceSuspectSet(),
                    DiagnosticActionType.AdjustProbabilities => new AdjustProbabilites(),
                    DiagnosticActionType.DoNothing => new DoNothing(),
                    _ => new ReplaceSuspectSet()
                };
            }
            else
            {//ReplaceSuspectSet is the default
                // An action written as null, with flag false, is read back as ReplaceSuspectSet,
                // not null.
                this.DiagnosticAction = new ReplaceSuspectSet();
            }
        }

        public int Write(ProjectWriter writer)
        {
            writer.Write(FILEVER);
            writer.Write(ID);
            // Seven counts the 2-byte version, the 4-byte ID and a one-byte flag; the type byte
            // adds one, and ReduceSuspectSet also adds its returned object size.
            int size = 7;
            if (this.DiagnosticAction != null)
            {
                writer.Write(true);
                writer.Write((byte)this.DiagnosticAction.type);
                size++;
                if (this.DiagnosticAction.type == DiagnosticActionType.ReduceSuspectSet)
                    size += writer.WriteObject((ReduceSuspectSet)this.DiagnosticAction);
            }
            else
            {
                writer.Write(false);
            }
            return size;
        }
        #endregion

        public override string ToString()
        {
            return DiagnosticAction?.ToString() ?? "None";
        }

        #region IsXmlReader Methods

        bool IXmlReader.Import(MlReader reader, string NodeName)
        {
            if (NodeName.Equals("Interpretation_ID"))
            {
                // The node text is turned into an ID by the main loader; an absent text passes an
                // empty string, and an absent loader yields 0.
                this.ID = ProjectLoader.MainLoader?.GetInterpretationID(reader.ReadTextNodeValue(NodeName) ?? string.Empty) ?? 0;
            }
            else if (NodeName.Equals("DiagnosticAction"))
            {
                // Child nodes go to ImportDiagnosticAction, with Error_DiagnosticAction passed to
                // ReadData as the error message.
                reader.ReadData(ImportDiagnosticAction, NodeName, Error_DiagnosticAction);
            }
            else return false;
            // Returning false tells the caller the node was not handled here.
            return true;
        }

        /// <summary>
        /// Only ReduceSuspectSet reads data from XML; the other node names just create the matching
        /// action.
        /// </summary>
        private bool ImportDiagnosticAction(MlReader reader, string NodeName)
        {
            if (NodeName.Equals("ReduceSuspectSet"))
            {
                this.DiagnosticAction = reader.ReadClassData<ReduceSuspectSet>(NodeName);
            }
            else if (NodeName.Equals("ReplaceSuspectSet"))
            {
                this.DiagnosticAction = new ReplaceSuspectSet();
            }
            else if (NodeName.Equals("AdjustProbabilities"))
            {
                this.DiagnosticAction = new AdjustProbabilites();
            }
            else if (NodeName.Equals("DoNothing"))
            {
                this.DiagnosticAction = new DoNothing();
            }
            else
            {
                return false;
            }
            return true;
        }
        #endregion
    }
}
