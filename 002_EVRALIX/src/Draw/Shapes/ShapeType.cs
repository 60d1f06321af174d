using EVRALIX.Enums;

namespace EVRALIX.Draw.Shapes
{
	/// <summary>
	/// Kind of a drawn shape; the StringValue is the name stored in XML (read by ShapeTypeClass.ParseString).
	/// </summary>
	public enum ShapeType
	{
		[StringValue("Rectangle")]
		Rectangle,

		[StringValue("RoundedRectangle")]
		RoundedRectangle,

		[StringValue("Ellipse")]
		Ellipse,

		[StringValue("Triangle")]
		Triangle,

		[StringValue("Hexagon")]
		Hexagon,

		[StringValue("Octagon")]
		Octagon,

		[StringValue("Pointing1")]
		Pointing1
	}
}
