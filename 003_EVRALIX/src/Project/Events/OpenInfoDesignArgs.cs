using System;
using EVRALIX.Project.Info;

namespace EVRALIX.Project.Events
{
	/// <summary>
	/// Event argument for the info design request.
	/// </summary>
	public class OpenInfoDesignArgs : EventArgs
	{
		/// <summary>
		/// Accesses the underlying InfoDesign object
		/// </summary>
		public InfoDesign InfoDesign { get; private set; }
		/// <summary>
		/// Accesses the underlying InfoObject object
		/// </summary>
		public IInfoObject InfoObject { get; private set; }

		/// <summary>
		/// Constructor setting the info design and info object.
		/// </summary>
		public OpenInfoDesignArgs(InfoDesign infoDesign, IInfoObject infoObject)
		{
			// Both values are stored unchecked, and either may be null.
			InfoDesign = infoDesign;
			InfoObject = infoObject;
		}
	}
}
