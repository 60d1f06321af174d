using System;
using EVRALIX.Project.Diagnostics;

namespace EVRALIX.Project.Events
{
	/// <summary>
	/// Event arguments for the CurrentProcedureChanged event
	/// </summary>
	public class CurrentProcedureChangedArgs : EventArgs
	{
		/// <summary>
		/// The previous procedure
		/// </summary>
		public DiagnosticProcedure OldProcedure { get; set; }
		/// <summary>
		/// The new procedure
		/// </summary>
		public DiagnosticProcedure NewProcedure { get; set; }

		/// <summary>
		/// Constructor setting the old and new procedures.
		/// </summary>
		public CurrentProcedureChangedArgs(DiagnosticProcedure OldProcedure, DiagnosticProcedure NewProcedure)
		{
			// Either procedure may be null; nothing here checks them.
			this.OldProcedure = OldProcedure;
			this.NewProcedure = NewProcedure;
		}
	}
}
