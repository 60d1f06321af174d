using System;

namespace EVRALIX.Project.Events
{
	/// <summary>
	/// Event arguments for the name changing of the project.
	/// </summary>
	public class ProjectNameChangedArgs : EventArgs
	{
		/// <summary>
		/// Constructor setting the project name
		/// </summary>
		public ProjectNameChangedArgs(string projectname)
		{
			// The name is stored as given, including null.
			ProjectName = projectname;
		}
		/// <summary>The name of the project</summary>
		public string ProjectName { get; private set; }
	}
}
