using EVRALIX.Enums;

namespace EVRALIX.Draw.Shapes
{
	/// <summary>
	/// How a shape is filled; the StringValue is the stored XML text (read by FillTypeClass.ParseString).
	/// </summary>
	public enum FillType
	{
		[StringValue("Solid")]
		Solid,

		[StringValue("HorzontalGradient")]
		HorzontalGradient,

		[StringValue("VerticalGradient")]
		VerticalGradient,

		[StringValue("ForwardDiagonalGradient")]
		ForwardDiagonalGradient,

		[StringValue("BackwardDiagonalGradient")]
		BackwardDiagonalGradient,

		[StringValue("TextureGradient")]
		TextureGradient
	}
}
