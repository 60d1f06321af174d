/*
 * Abstract ImageColorFilter subtype whose implementations must each report whether they are
 * applied.
 */
namespace EVRALIX.Draw.EMF.GDI.BitmapRecords;

public abstract class AppliedColorFilter : ImageColorFilter
{
	public abstract bool IsApplied { get; }
}
