using System;
using EVRALIX.Project.Diagnostics;

namespace EVRALIX.Project.Events
{
	/// <summary>
	/// Event arguments for a change of the guided session state.
	/// </summary>
	public class SessionStateChangedArgs : EventArgs
	{
		/// <summary>
		/// Exposed through a getter only.
		/// </summary>
		private GuidedSessionState _sessionState;

		/// <summary>
		/// Constructor setting the session state.
		/// </summary>
		public SessionStateChangedArgs(GuidedSessionState sessionState)
		{ _sessionState = sessionState; }

		/// <summary>
		/// The new session state.
		/// </summary>
		public GuidedSessionState SessionState { get { return _sessionState; } }
	}
}
