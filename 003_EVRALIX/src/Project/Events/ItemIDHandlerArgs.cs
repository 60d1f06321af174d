using System;

namespace EVRALIX.Project.Events
{
	/// <summary>
	/// Event arguments for the item ID change handler.
	/// </summary>
	public class ItemIDHandlerArgs : EventArgs
	{
		/// <summary>Constructor setting the ID</summary>
		public ItemIDHandlerArgs(int id)
		{
			// ID is read-only after construction.
			ID = id;
		}
		/// <summary>Accessor for the ID value</summary>
		public int ID { get; private set; }
	}
}
