using System;
using EVRALIX.Project.Design;

namespace EVRALIX.Project.Events
{
	/// <summary>
	/// Event arguments for the item classification change handler.
	/// </summary>
	public class ItemClassificationHandlerArgs : EventArgs
	{
		/// <summary>Accesses the member ID value</summary>
		public int ID { get; private set; }
		/// <summary>Accesses the member classication value</summary>
		public Classification Classification { get; set; }
		/// <summary>Constructor setting the initial ID and Classification</summary>
		public ItemClassificationHandlerArgs(int id, Classification classification)
		{
			// ID is fixed once constructed, but Classification stays settable by handlers.
			ID = id;
			Classification = classification;
		}
	}
}
