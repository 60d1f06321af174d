using System;
using EVRALIX.Project.Views;

namespace EVRALIX.Project.Events
{
	/// <summary>
	/// Event arguments for a project view request.
	/// </summary>
	public class ProjectViewRequestedArgs : EventArgs
	{
		/// <summary>
		/// Constructor setting the requested view.
		/// </summary>
		public ProjectViewRequestedArgs(ProjectView view)
		{
			// The view is read-only after construction.
			View = view;
		}

		/// <summary>
		/// The view being requested.
		/// </summary>
		public ProjectView View { get; private set; }
	}
}
