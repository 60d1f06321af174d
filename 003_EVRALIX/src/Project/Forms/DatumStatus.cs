using System;
using System.Drawing;
using EVRALIX.Enums;

namespace EVRALIX.Project.Forms
{
	/// <summary>
	/// Members are declared in the order Pending, Loading, Calculated.
	/// </summary>
	// enum DatumStatus is declared once, in Project/Design/Enums.cs (the members the callers use).

	public static class DatumStatusExtensions
	{
		/// <summary>
		/// Returns the size associated with the Enum value.
		/// </summary>
		public static SizeF ToSize(this DatumStatus val, SizeF psize, SizeF lsize, SizeF csize)
		{
			// Any value other than Pending or Loading falls through to the Calculated size.
			if(val == DatumStatus.Pending) return psize;
            if (val == DatumStatus.Loading) return lsize;
            return csize;
		}
	}
}
