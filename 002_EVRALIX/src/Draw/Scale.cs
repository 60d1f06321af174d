using System.ComponentModel;

namespace EVRALIX.Draw
{
	/// <summary>
	/// Horizontal and vertical scale factors (e.g. of a view or a DPI), compared by value; shown and
	/// parsed as text through ScaleConverter. Empty is 0, 0.
	/// </summary>
	[TypeConverter(typeof(ScaleConverter))]
	public record struct Scale(float XScale, float YScale)
	{
		public static readonly Scale Empty = new Scale(0f, 0f);
	}
}
