using System;

namespace EVRALIX.Project.Events
{
	/// <summary>
	/// Event arguments for a change of a security right value.
	/// </summary>
	public class SecurityRightValueChangedArgs : EventArgs
	{
		/// <summary>
		/// Constructor setting the notify flag.
		/// </summary>
		public SecurityRightValueChangedArgs(bool notifyChanges)
		{
			// Read-only after construction, so every handler sees the same flag.
			NotifyChanges = notifyChanges;
		}

		/// <summary>
		/// Indicates whether changes should be notified.
		/// </summary>
		public bool NotifyChanges { get; private set; }
	}
}
