/*
 * Models a DASH data decision shape. Its pass conditions and optional fault macro are read from
 * XML, kept alongside a snapshot taken by SetOriginalValues, stored in binary after a version
 * value, and written out as pass_condition elements. During XML reading, Import collects Condition
 * elements and the FaultMacro text with its macro_result attribute; ReaderPostProcessing then
 * turns a non-blank macro into one more EQ condition. The binary read and write methods must keep
 * the same field order: version, current conditions, macro and result, then the original
 * conditions, macro and result.
 */
using EVRALIX.Serialization;
using EVRALIX.Xml;
using System.IO;

namespace EVRALIX.DataConverters.DASH.eXpressML
{
    public class DataDecisionNode : DASH_Shape, IXmlReaderPostProcessing
    {
        /// <summary>
        /// Written first by WriteChildFields and read back by ReadChildFields without being
        /// checked.
        /// </summary>
        private static readonly short FILEVER = 100;
        /// <summary>
        /// Snapshot of Conditions, filled only by SetOriginalValues, the clone constructor and
        /// ReadChildFields.
        /// </summary>
        private readonly ConditionCollection OriginalConditions = new ConditionCollection();

        private string OriginalFaultMacro = string.Empty;
        private bool OriginalMacroResult = false;

        public ConditionCollection Conditions { get; private set; } = [];
        public string FaultMacro { get; set; } = string.Empty;
        /// <summary>
        /// Defaults to true, which Import keeps when macro_result is absent or not a valid boolean.
        /// </summary>
        public bool MacroResult { get; set; } = true;

        public override void SetOriginalValues()
        {
            base.SetOriginalValues();

            // Cleared first so a repeated snapshot replaces the old one instead of adding to it;
            // each condition is stored as its Clone() rather than the live object.
            OriginalConditions.Clear();
            foreach (Condition cond in Conditions)
            {
                OriginalConditions.Add(cond.Clone());
            }

            OriginalFaultMacro = FaultMacro;

            OriginalMacroResult = MacroResult;
        }

        public override string TypeName => "data_decision";

        public override string HeaderText => "Data Decision {" + NodeID.ToString() + "}";

        public override string DescriptionText
        {
            get
            {
                System.Text.StringBuilder conds = new System.Text.StringBuilder("Conditions:");

                foreach (Condition cond in Conditions)
                {
                    conds.AppendFormat("\r\n{0}", cond.ToString());
                }

                if (!string.IsNullOrWhiteSpace(FaultMacro))
                {
                    // Example: FaultMacro "M" with MacroResult true appends the line "M = TRUE";
                    // ToUpper turns bool's True or False into TRUE or FALSE.
                    conds.AppendFormat("\r\n{0} = {1}", FaultMacro, MacroResult.ToString().ToUpper());
                }

                return conds.ToString();
            }
        }

        public override DASHShapeType ShapeType => DASHShapeType.DataDecisionShape;

        public override bool IsSequencialShape => false;

        #region IXmlReader Members

        public DataDecisionNode()
        { }

        public override bool Import(MlReader reader, string NodeName)
        {
            if (NodeName.Equals("Condition"))
            {
                Condition cond = reader.ReadClassData<Condition>(NodeName);
                if (cond != null)
                {
                    Conditions.Add(cond);
                }
            }
            else if (NodeName.Equals("FaultMacro"))
            {
                // Scans the attributes for macro_result and ignores the others; a value that
                // bool.TryParse rejects leaves MacroResult as it was.
                if (reader.Reader.HasAttributes)
                {
                    int count = reader.Reader.AttributeCount;

                    for (int i = 0; i < count; i++)
                    {
                        reader.Reader.MoveToAttribute(i);

                        if (reader.Reader.Name.Equals("macro_result"))
                        {
                            if (bool.TryParse(reader.Reader.Value, out bool result))
                            {
                                MacroResult = result;
                            }
                        }
                    }

                    // Moves from the last visited attribute back to the owning element so its text
                    // value can be read.
                    _ = reader.Reader.MoveToContent();
                }

                // A null text value becomes an empty string, so ReaderPostProcessing adds no macro
                // condition.
                FaultMacro = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
            }
            else
            {
                return false;
            }

            return true;
        }

        public void ReaderPostProcessing(MlReader reader)
        {
            if (!string.IsNullOrWhiteSpace(FaultMacro))
            {
                // Example: macro "M" with result false adds the condition M EQ "FALSE" with an
                // empty fourth argument; a blank macro adds nothing.
                Conditions.Add(new Condition(ConditionOperator.EQ, FaultMacro, MacroResult.ToString().ToUpper(),string.Empty));
            }
        }

        #endregion IXmlReader Members

        #region Clone

        /// <summary>
        /// Clone Constructor
        /// </summary>
        /// <param name="node">Original Object</param>
        private DataDecisionNode(DataDecisionNode node) : base(node)
        {
            // Conditions in both lists are cloned, while the strings and booleans are assigned.
            foreach (Condition orgCond in node.Conditions)
            {
                Conditions.Add(orgCond.Clone());
            }

            FaultMacro = node.FaultMacro;

            MacroResult = node.MacroResult;

            foreach (Condition orgCond in node.OriginalConditions)
            {
                OriginalConditions.Add(orgCond.Clone());
            }

            OriginalFaultMacro = node.OriginalFaultMacro;

            OriginalMacroResult = node.OriginalMacroResult;

            return;
        }

        public override DASH_Shape Clone()
        {
            return new DataDecisionNode(this);
        }

        #endregion Clone

        #region Binary Serialization

        protected override void ReadChildFields(ProjectReader reader)
        {
            // This is needed for this version only because another class declares a different size
            _ = reader.ReadInt16();

            // A null condition read from the stream is skipped, so the list can end up with fewer
            // entries than count.
            int count = reader.ReadInt32();

            for (int i = 0; i < count; i++)
            {
                Condition cond = reader.ReadObject<Condition>();

                if (cond != null)
                {
                    Conditions.Add(cond);
                }
            }

            FaultMacro = reader.ReadString();

            MacroResult = reader.ReadBoolean();



            count = reader.ReadInt32();

            for (int i = 0; i < count; i++)
            {
                Condition cond = reader.ReadObject<Condition>();

                if (cond != null)
                {
                    OriginalConditions.Add(cond);
                }
            }

            OriginalFaultMacro = reader.ReadString();

            OriginalMacroResult = reader.ReadBoolean();

            return;
        }

        /// <summary>
        /// Returns the number of bytes written: the sizes reported by WriteObject and WriteString
        /// plus the fixed fields.
        /// </summary>
        protected override int WriteChildFields(ProjectWriter writer)
        {
            writer.Write(FILEVER);

            int count = Conditions.Count;

            writer.Write(count);

            int size = 0;

            for (int i = 0; i < count; i++)
            {
                size += writer.WriteObject(Conditions[i]);
            }

            size += writer.WriteString(FaultMacro);

            writer.Write(MacroResult);





            count = OriginalConditions.Count;

            writer.Write(count);

            for (int i = 0; i < count; i++)
            {
                size += writer.WriteObject(OriginalConditions[i]);
            }

            size += writer.WriteString(OriginalFaultMacro);

            writer.Write(OriginalMacroResult);

            // The 12 counts the bytes written directly: the 2-byte version, two 4-byte counts, and
            // the two 1-byte booleans; object sizes are returned by the helpers.
            return size + 12;
        }

        #endregion Binary Serialization

        protected override void WriteDASHNodeBody(System.Xml.XmlWriter writer)
        {
            // Only Conditions are written, so the fault macro appears in the output only through a
            // condition in the list, such as the one ReaderPostProcessing adds.
            Conditions.WriteDASHXml(writer, "pass_condition");
        }

        protected override void WriteDASHNodeBody(System.Text.StringBuilder Xml, int level)
        {
            // StringBuilder variant with the same element name, passing level through.
            Conditions.WriteDASHXml(Xml, level, "pass_condition");
        }
    }
}
