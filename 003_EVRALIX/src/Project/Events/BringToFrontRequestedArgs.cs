using System;

namespace EVRALIX.Project.Events
{
	/// <summary>
	/// Event arguments for the BringToFrontRequested event
	/// </summary>
	public class BringToFrontRequestedArgs : EventArgs
	{
		/// <summary>
		/// The page to show
		/// </summary>
		public int Page { get; private set; }

		/// <summary>
		/// Constructor setting the initial page.
		/// </summary>
		public BringToFrontRequestedArgs(int page)
		{
			// The page number is stored as given, without any range check.
			Page = page;
		}
	}
}
