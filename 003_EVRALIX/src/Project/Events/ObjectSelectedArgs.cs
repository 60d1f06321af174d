using System;

namespace EVRALIX.Project.Events
{
	/// <summary>
	/// Event arguments for the ObjectSelected event
	/// </summary>
	public class ObjectSelectedArgs : EventArgs
	{
		/// <summary>
		/// Exposed through a getter only, so handlers cannot replace the selection.
		/// </summary>
		private object selectedObject;

		/// <summary>
		/// The object selected in some control
		/// </summary>
		public object SelectedObject
		{
			get { return selectedObject; }
		}

		/// <summary>
		/// Constructor
		/// </summary>
		public ObjectSelectedArgs(object SelectedObject)
		{
			selectedObject = SelectedObject;
		}
	}
}
