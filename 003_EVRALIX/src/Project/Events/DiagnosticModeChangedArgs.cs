using System;
using EVRALIX.Project.Design;
using EVRALIX.Project.Diagnostics;

namespace EVRALIX.Project.Events
{
	/// <summary>
	/// Event arguments for the DiagnosticModeChanged event
	/// </summary>
	public class DiagnosticModeChangedArgs : EventArgs
	{
		/// <summary>
		/// The diagnostic mode for the event
		/// </summary>
		public DiagnosticMode DiagnosticMode { get; private set; }

		/// <summary>
		/// Constructor setting the diagnostic mode.
		/// </summary>
		public DiagnosticModeChangedArgs(DiagnosticMode diagnosticMode)
		{
			// The mode is stored once and is read-only to handlers.
			DiagnosticMode = diagnosticMode;
		}
	}
}
