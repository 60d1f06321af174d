/*
 * Represents an uncertainty shape that adds no data of its own; it only supplies its type name,
 * header text and shape type, and clones through the base.
 */
namespace EVRALIX.DataConverters.DASH.eXpressML
{
	public class UncertaintyNode : DASH_Shape
	{
		public override string TypeName => "uncertainty";
		public override string HeaderText => string.Format("Uncertainty {{{0}}}", NodeID);
		public override string DescriptionText => string.Empty;
		public override DASHShapeType ShapeType => DASHShapeType.UncertaintyShape;

		//DASH style
		public UncertaintyNode() : base() { }
		public UncertaintyNode(UncertaintyNode node) : base(node) { }

		public override DASH_Shape Clone() { return new UncertaintyNode(this); }
	}
}
