using System;
using EVRALIX.Project.Diagnostics;

namespace EVRALIX.Project.Events
{
	/// <summary>
	/// Event arguments for the CurrentStepChanged event
	/// </summary>
	public class CurrentStepChangedArgs : EventArgs
	{
		/// <summary>
		/// The current step
		/// </summary>
		public AbstractStep CurrentStep { get; set; }

		/// <summary>
		/// Constructor setting the current step.
		/// </summary>
		public CurrentStepChangedArgs(AbstractStep CurrentStep)
		{
			// The step is stored as given and may be null.
			this.CurrentStep = CurrentStep;
		}
	}
}
