/*
 * Models an error sequence start shape whose header and description are the title and description
 * fixed at construction, which can't change afterwards. It takes no child elements on import, and
 * cloning copies the title, description and prefix.
 */
using EVRALIX.Serialization;
using EVRALIX.Xml;

namespace EVRALIX.DataConverters.DASH.eXpressML
{
    public class ErrorSequenceStartNode : DASH_Shape
    {
		public override string TypeName
		{
			get { return "error"; }
		}

		public override string HeaderText
		{
			get { return _sequenceTitle; }
		}

		public override string DescriptionText
		{
			get { return _sequenceDescription; }
		}

		public override DASHShapeType ShapeType
		{
			get	 { return DASHShapeType.ErrorSequenceStart; }
		}

		public string Prefix { get; set; } = string.Empty;

		public ErrorSequenceStartNode(string title, string description)
		{
			_sequenceTitle = title;
			_sequenceDescription = description;
		}

		private readonly string _sequenceTitle;
		private readonly string _sequenceDescription;

		public override bool Import(MlReader reader, string NodeName)
		{
			// Returning false reports every child element as not handled by this node.
			return false;
		}

        /// <summary>
        /// Prefix must be copied here, since the title and description constructor leaves it empty.
        /// </summary>
        public ErrorSequenceStartNode(ErrorSequenceStartNode node) : base(node)
		{
			Prefix = node.Prefix;
			_sequenceTitle = node._sequenceTitle;
			_sequenceDescription = node._sequenceDescription;
        }

        public override DASH_Shape Clone()
		{
            return new ErrorSequenceStartNode(this);
		}
	}
}
