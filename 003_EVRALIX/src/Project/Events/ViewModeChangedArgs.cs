using System;
using EVRALIX.Project.Design;

namespace EVRALIX.Project.Events
{
	/// <summary>
	/// Event arguments for the ViewModeChanged event
	/// </summary>
	public class ViewModeChangedArgs : EventArgs
	{
		/// <summary>
		/// Accesses view mode that changed
		/// </summary>
		public DesignViewMode ViewMode { get; private set; }

		/// <summary>
		/// Constructor to set the initial view mode.
		/// </summary>
		public ViewModeChangedArgs(DesignViewMode viewMode)
		{
			// The mode is read-only after construction.
			ViewMode = viewMode;
		}
	}
}
