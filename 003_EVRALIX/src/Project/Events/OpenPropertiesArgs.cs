using System;

namespace EVRALIX.Project.Events
{
	/// <summary>
	/// Event arguments for the OpenProperties request.
	/// </summary>
	public class OpenPropertiesArgs : EventArgs
	{
		/// <summary>Accesses the underlying PropertyObject object</summary>
		public object PropertyObject { get; set; }

		/// <summary>Constructor</summary>
		public OpenPropertiesArgs(object propertyObject)
		{
			// Settable, so a handler can replace the object being shown.
			PropertyObject = propertyObject;
		}
	}
}
