using EVRALIX.Enums;

namespace EVRALIX.Draw.Shapes
{
	/// <summary>
	/// Orientation of a hexagon: Flat (the default) has flat top and bottom edges, Pointy has a vertex at top and bottom.
	/// </summary>
	public enum HexOrientation
	{
		[StringValue("Flat")]
		Flat,

		[StringValue("Pointy")]
		Pointy
	}
}
