using System;

namespace EVRALIX.Project.Events
{
	/// <summary>
	/// Event argument to provide handling of SelectedProjectItemChanged events.
	/// </summary>
	public class SelectedProjectItemChangedArgs : EventArgs
	{
		/// <summary>
		/// The selected project item.
		/// </summary>
		public ProjectItem projectItem;

		/// <summary>
		/// Constructor setting the selected project item.
		/// </summary>
		public SelectedProjectItemChangedArgs(ProjectItem projectItem)
		{
			// The public field and the ProjectItem property expose the same value; assigning the
			// field changes what the property returns.
			this.projectItem = projectItem;
		}

		/// <summary>
		/// Accesses the selected project item.
		/// </summary>
		public ProjectItem ProjectItem => projectItem;
	}
}
