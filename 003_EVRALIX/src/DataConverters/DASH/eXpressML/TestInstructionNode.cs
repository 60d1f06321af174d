/*
 * Holds the text of a test instruction shape, taken from the node's XML value. The shape is marked
 * as producing no output file. It counts as changed when either the base reports a change or Text
 * differs from OriginalText.
 */
using EVRALIX.Serialization;
using EVRALIX.Xml;

namespace EVRALIX.DataConverters.DASH.eXpressML
{
	public class TestInstructionNode : DASH_Shape
	{
		public string Text { get; set; } = string.Empty;
		internal string OriginalText { get; set; } = string.Empty;

		public override string TypeName => "test_instruction";
		public override DASHShapeType ShapeType => DASHShapeType.TestInstruction;
		public override string HeaderText => string.Format("Test Instruction {{{0}}}", NodeID);
		public override string DescriptionText => string.Format("Test Instruction: {0}", Text);

		public override bool HasLimitedChange {
			get {
				//changes in the base count as changes
				if (base.HasLimitedChange) {
					return true;
				}

				//if our text has been updated
				if (Text != OriginalText) {
					return true;
				}

				//no changes
				return false;
			}
		}

		//'no output' so there's no model shape filename
		public override bool WriteOutput => false;

		public TestInstructionNode() : base() {}
		/// <summary>
		/// Copies both the current and the snapshot text so a clone reports the same change state
		/// as its source.
		/// </summary>
		public TestInstructionNode(TestInstructionNode node) : base(node) {
			Text = node.Text;
			OriginalText = node.OriginalText;
		}

		public override DASH_Shape Clone() { return new TestInstructionNode(this); }

		public override bool Import(MlReader reader, string NodeName)
		{
			// The node value is taken whole as Text, and the call always reports it handled.
			Text = reader.Reader.Value;
			return true;
		}
	}
}
