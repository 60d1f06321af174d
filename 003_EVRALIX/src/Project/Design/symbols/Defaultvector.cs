/*
 * Defines a frame shape, with foreground fill and outline, whose two points run corner to corner
 * across the 10000-unit coordinate space.
 */
using SkiaSharp;

using EVRALIX.Project.Types;

#pragma warning disable 1591   // suppress warning for no documentation comments
namespace EVRALIX.Project.Design.symbols
{
	public class DefaultVector : SymbolShape
	{
		public DefaultVector()
			: base(ShapeType.Frame, FillType.Foreground, OutlineType.Foreground)
		{
			Coordinates.Add(new SKPoint(0, 0));
			Coordinates.Add(new SKPoint(10000, 10000));
		}
	}
}
#pragma warning restore 1591
