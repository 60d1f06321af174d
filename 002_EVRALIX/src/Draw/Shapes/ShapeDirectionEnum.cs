using EVRALIX.Enums;

namespace EVRALIX.Draw.Shapes
{
	/// <summary>
	/// Side a directed shape (triangle, pointer) points to; the StringValue is the stored XML text.
	/// </summary>
	public enum ShapeDirection
	{
		[StringValue("Left")]
		Left,

		[StringValue("Right")]
		Right,

		[StringValue("Up")]
		Up,

		[StringValue("Down")]
		Down
	}
}
