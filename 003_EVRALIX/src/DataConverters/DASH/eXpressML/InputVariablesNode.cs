/*
 * Holds a list of input variable codes for a DASH shape whose WriteOutput is false. Import fills
 * the list from a comma-separated text value, SetOriginalValues copies it into OriginalVariables,
 * and HasLimitedChange compares the two lists. Both lists are saved and restored in the binary
 * project format.
 */
using System.Collections.Generic;
using EVRALIX.Serialization;
using EVRALIX.Xml;
using System.Text;

namespace EVRALIX.DataConverters.DASH.eXpressML
{
    public class InputVariablesNode : DASH_Shape
    {
        #region Constructors

        public InputVariablesNode() { }
        /// <summary>
        /// Copy constructor used by Clone; strings are immutable, so copying the references gives
        /// two independent lists.
        /// </summary>
        private InputVariablesNode(InputVariablesNode node)
            : base(node)
        {
            Variables.AddRange(node.Variables);
            OriginalVariables.AddRange(node.OriginalVariables);
        }

        #endregion

        #region Properties

        public override string TypeName => "input_variables";

        public override string HeaderText => "Input Variables";

        public override string DescriptionText
        {
            get
            {
                StringBuilder Text = new StringBuilder();
                Text.Append("Variables Codes:");
                Text.Append(CommaDelimetedVariables);
                return Text.ToString();
            }
        }

        /// <summary>
        /// Puts a space before each variable and commas between them: [A, B] gives " A, B", and an
        /// empty list gives an empty string.
        /// </summary>
        public string CommaDelimetedVariables
        {
            get
            {
                StringBuilder Output = new StringBuilder();
                foreach (var variable in Variables)
                {
                    if (Output.Length > 0) Output.Append(',');
                    Output.AppendFormat(" {0}", variable);
                }
                return Output.ToString();
            }
        }
        public List<string> Variables { get; set; } = new List<string>();

        public override DASHShapeType ShapeType => DASHShapeType.InputVariables;

        public override bool HasLimitedChange
        {
            get
            {
                if (base.HasLimitedChange) return true;
                // The count check runs first so the indexed loop never reads past the end of
                // OriginalVariables; order matters, so the same codes in a different order count
                // as a change.
                if (Variables.Count != OriginalVariables.Count) return true;
                for (int i = Variables.Count - 1; i >= 0; i--)
                {
                    if (Variables[i] != OriginalVariables[i]) return true;
                }
                return false;
            }
        }

        public override bool WriteOutput => false;

        #endregion

        #region Fields

        private readonly List<string> OriginalVariables = new List<string>();

        #endregion

        #region Static

        private static readonly short FILEVER = 100;
        #endregion

        public override void SetOriginalValues()
        {
            base.SetOriginalValues();
            OriginalVariables.Clear();
            OriginalVariables.AddRange(Variables);
        }

        public override bool Import(MlReader reader, string NodeName)
        {
            // Splits on commas and drops empty pieces without trimming: "A,,B" yields A and B,
            // while "A, B" yields A and " B". Items are added after any already present, and every
            // call returns true.
            string[] variables = reader.Reader.Value.Split(new char[] { ',' }, System.StringSplitOptions.RemoveEmptyEntries);
            foreach (var variable in variables)
            {
                Variables.Add(variable);
            }
            return true;
        }

        public override DASH_Shape Clone()
        {
            return new InputVariablesNode(this);
        }

        #region Serialization

        protected override void ReadChildFields(ProjectReader reader)
        {
            // Reads the layout WriteChildFields writes: the version, then a count and strings for
            // the current list, then the same for the original list.
            _ = reader.ReadInt16();
            int count = reader.ReadInt32();
            for (int i = 0; i < count; ++i)
            {
                Variables.Add(reader.ReadString());
            }
            count = reader.ReadInt32();
            for (int i = 0; i < count; ++i)
            {
                OriginalVariables.Add(reader.ReadString());
            }
        }

        protected override int WriteChildFields(ProjectWriter writer)
        {
            writer.Write(FILEVER);
            int count = Variables.Count;
            writer.Write(count);
            int n = 0;
            foreach (string data in Variables)
            {
                n += writer.WriteString(data);
            }
            count = OriginalVariables.Count;
            writer.Write(count);

            foreach (string data in OriginalVariables)
            {
                n += writer.WriteString(data);
            }
            // 10 is the version short (2) plus the two four-byte counts (8); n holds only the
            // string lengths.
            return n + 10;
        }

        #endregion
    }
}
