using System;
using EVRALIX.Project.Design;
using EVRALIX.Project.Views;

namespace EVRALIX.Project.Events
{
	/// <summary>
	/// Event arguments for opening a design view.
	/// </summary>
	public class OpenDesignViewArgs : EventArgs
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		public OpenDesignViewArgs(ViewDetails view)
		{
			// The view is read-only after construction.
			View = view;
		}

		/// <summary>
		/// The view being requested.
		/// </summary>
		public ViewDetails View { get; private set; }
	}
}
