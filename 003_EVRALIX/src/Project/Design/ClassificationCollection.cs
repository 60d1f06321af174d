using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Collections;
using EVRALIX.Xml;

namespace EVRALIX.Project.Design
{
	/// <summary>
	/// A collection of classifications.
	/// </summary>
	public class ClassificationCollection : IXmlReader, IEnumerable<Classification>, IDisposable
	{
		/// <summary>
		/// Event signalled whenever when a simple property has changed.
		/// </summary>
		public event EventHandler CollectionChanged;

		/// <summary>
		/// Signals an event that the simple properties of the item have
		/// changed.
		/// </summary>
		/// <param name="e">
		/// Standard event argument.
		/// </param>
		protected virtual void OnCollectionChanged(EventArgs e)
		{
			CollectionChanged?.Invoke(this, e);
		}

		/// <summary>
		/// Event signalled whenever when a simple property has changed.
		/// </summary>
		public event EventHandler UpdateStateChanged;

		/// <summary>
		/// Signals an event that the simple properties of the item have
		/// changed.
		/// </summary>
		/// <param name="e">
		/// Standard event argument.
		/// </param>
		private void OnUpdateStateChanged(EventArgs e)
		{
			UpdateStateChanged?.Invoke(this, e);
		}

		/// <summary>
		/// Last ID used in case we need to add a new classification.
		/// </summary>
		private int _id;

		/// <summary>
		/// Text name of the classification collection.
		/// </summary>
		private string _name = string.Empty;

		/// <summary>
		/// Text description of the classification collection.
		/// </summary>
		private string _description = string.Empty;

		/// <summary>
		/// List of classifications.  The items in this collection are
		/// pre-sorted and constant.
		/// </summary>
		private readonly List<Classification> _list = new List<Classification>();

		/// <summary>
		/// True when the save button needs to be enabled.
		/// </summary>
		private bool updateRequired;

		/// <summary>
		/// Gets or sets the ID of the last classification used.  This is only
		/// used in the default case scenario where the current design has no
		/// classifications, specifically test points.
		/// </summary>
		public int ID
		{
			// _id is saved and loaded with the XML, but AddNewClassification draws new IDs from
			// GetNextID, not from this value.
			get { return _id; }
			set
			{
				//	If the value hasn't changed, then do nothing.
				if (_id == value)
				{
					return;
				}

				//	Update the internal ID and signal change.
				_id = value;
				UpdateRequired = true;
			}
		}

		/// <summary>
		/// Gets or sets the name of the collection.
		/// </summary>
		public string Name
		{
			get { return _name; }
			set
			{
				//	If the value hasn't changed, then do nothing.
				if (_name == value)
				{
					return;
				}

				//	Update the internal name and signal change.
				_name = value;
				UpdateRequired = true;
			}
		}

		/// <summary>
		/// Gets or sets the description of the collection.
		/// </summary>
		public string Description
		{
			get { return _description; }
			set
			{
				//	If the value hasn't changed, then do nothing.
				if (_description == value)
				{
					return;
				}

				//	Update the internal description and signal change.
				_description = value;
				UpdateRequired = true;
			}
		}

		/// <summary>
		/// Gets or sets a value indicating when then document requires an
		/// update so the state is saved.
		/// </summary>
		public bool UpdateRequired
		{
			get { return updateRequired; }
			set
			{
				if (updateRequired != value)
				{
					updateRequired = value;
					// Only a real change raises the event.
					OnUpdateStateChanged(EventArgs.Empty);
				}
			}
		}

		/// <summary>
		/// Resets the updated required.
		/// </summary>
		public void ResetUpdateRequired() { updateRequired = false; }

		/// <summary>
		/// Used as the event handler for propagating the event from sub-items
		/// to the collection, and then forward to the document.
		/// </summary>
		private void Object_UpdateStateChanged(object sender, EventArgs e)
		{
			//	If the sub-item update state has changed, then update the
			//	collection update required flag, which will signal the 
			//	document that changes are avail and can be saved.
			UpdateRequired = true;
		}

		/// <summary>
		/// Gets the number of classifications in the collection.
		/// </summary>
		public int Count => _list.Count;

		/// <summary>
		/// Creates a new collection of classification information.
		/// </summary>
		public ClassificationCollection()
		{
		}

		#region IDisposable
		private bool disposedValue;

		/// <summary>
		/// Called from the Dispose() method and destructor.  The parameter
		/// disposing is true when Dispose() is explicitly called, and false
		/// when the destructor is run as part of a top-level garbage collection.
		/// </summary>
		/// <param name="disposing">
		/// True if being explicitly disposed, otherwise false if as part of a
		/// top-level background clean up.
		/// </param>
		protected virtual void Dispose(bool disposing)
		{
			// disposedValue makes later calls do nothing.
			if (!disposedValue)
			{
				if (disposing)
				{
					//	Unhook event handlers.
					if (CollectionChanged != null)
					{
						foreach (EventHandler handler in CollectionChanged.GetInvocationList().Cast<EventHandler>())
						{
							CollectionChanged -= handler;
						}
					}

					if (UpdateStateChanged != null)
					{
						foreach (EventHandler handler in UpdateStateChanged.GetInvocationList().Cast<EventHandler>())
						{
							UpdateStateChanged -= handler;
						}
					}

					// External handlers are removed first, so the events Clear raises reach no
					// listener.
					Clear();
				}

				disposedValue = true;
			}
		}

		/// <summary>
		/// Releases the managed and unmanaged resources.
		/// </summary>
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
		#endregion

		/// <summary>
		/// Clears the items in the collection.
		/// </summary>
		public void Clear()
		{
			//	Unhook event handlers.
			{
				Classification item;
				int count = _list.Count;
				for (int i = 0; i < count; i++)
				{
					item = _list[i];
					if (item != null)
					{
						// Each child is unhooked and then disposed, so entries must not be reused
						// after Clear.
						item.UpdateStateChanged -= Object_UpdateStateChanged;
						item.Dispose();
					}
				}
			}

			_list.Clear();
			// Both events are raised even when the list was already empty.
			UpdateRequired = true;
			OnCollectionChanged(EventArgs.Empty);
		}

		/// <summary>
		/// Adds a new classification.
		/// </summary>
		/// <param name="classification">
		/// The new item to add.
		/// </param>
		/// <param name="notify">
		/// True to signal that the collection has changed.
		/// </param>
		public void Add(Classification classification, bool notify)
		{
			//	Sanity check.
			if (classification == null)
			{
				// A null argument is ignored rather than thrown.
				return;
			}

			//	Get the ID of the classification to look for.
			int classificationID = classification.ID;

			//	Set up the binary search algorithm.
			int left = 0;
			int mid;
			// Lower-bound search over ascending ID: left ends at the first index whose ID is not
			// less than classificationID. With IDs [1000, 1002, 1005], 1002 gives 1 and 1003 gives
			// 2.
			int right = _list.Count;

			//	Implement a binary search algorithm as a while loop.
			while (left < right)
			{
				//	Get the approximate half way point.
				mid = left + (right - left) / 2;

				//	If the Item ID at the mid point is less than the one we
				//	are looking for, then shift the left pointer to one past
				//	the midpoint, otherwise shift the right pointer to the mid
				//	point.
				if (_list[mid].ID < classificationID)
				{
					left = mid + 1;
				}
				else
				{
					right = mid;
				}
			}

			if (left < _list.Count && _list[left].ID == classificationID)
			{
				// An equal ID is ignored. The existing classification stays, the new one is not
				// hooked, and no event is raised.
				return;
			}

			if (left == _list.Count)
			{
				_list.Add(classification);
			}
			else
			{
				// Inserting at the lower bound keeps ascending ID order, which Find and GetNextID
				// rely on.
				_list.Insert(left, classification);
			}

			// Hooked whatever notify is, so later edits to the child still mark the collection.
			classification.UpdateStateChanged += Object_UpdateStateChanged;

			//	If changes need to be saved, signal that the collection
			//	has changed.
			if (notify)
			{
				UpdateRequired = true;
				// With notify false the add is silent, raising neither UpdateRequired nor
				// CollectionChanged.
				OnCollectionChanged(EventArgs.Empty);
			}
		}

		/// <summary>
		/// Finds the classification with the specified ID.
		/// </summary>
		/// <returns>The classification if found, otherwise null.</returns>
		public Classification Find(int classificationID)
		{
			//	Set up the binary search algorithm.
			int left = 0;
			int mid;
			int right = _list.Count;

			//	Implement a binary search algorithm as a while loop.
			while (left < right)
			{
				//	Get the approximate half way point.
				mid = left + (right - left) / 2;

				//	If the Item ID at the mid point is less than the one we
				//	are looking for, then shift the left pointer to one past
				//	the midpoint, otherwise shift the right pointer to the mid
				//	point.
				if (_list[mid].ID < classificationID)
				{
					left = mid + 1;
				}
				else
				{
					right = mid;
				}
			}

			//	If the left pointer is less than the number of items in the
			//	collection, and the ID is found, then return the
			//	classification.
			if (left < _list.Count && _list[left].ID == classificationID)
			{
				// Requires ascending ID order. Import appends in document order, so loaded XML has
				// to list classifications by ascending ID for them to be found.
				return _list[left];
			}

			return null;
		}

		public Classification AddNewClassification(string name, string description, ClassificationItemType itemType)
		{
			// GetNextID gives 1000 for an empty list or when the last ID is below 1000, else the
			// last ID + 1: [3, 42] gives 1000 and [1000, 1005] gives 1006. Add with notify true
			// then marks the collection changed, since the new classification itself starts clean.
			Classification newItem = new Classification(GetNextID(), name, description, itemType);

			Add(newItem, true);

			return newItem;
		}

		/// <summary>
		/// Finds the classification list in this collection that has the same
		/// name.
		/// </summary>
		/// <param name="Name">
		/// The name of the classification to find.
		/// </param>
		/// <returns>
		/// The <see cref="Classification"/> object if found, otherwise null.
		/// </returns>
		public Classification FindClassificationByName(string Name)
		{
			for (int cnt = Count, i = 0; i < cnt; i++)
			{
				// The search is linear, ordinal and case-sensitive, and the first match in ID
				// order wins. A null argument matches nothing.
				if (_list[i].Name.Equals(Name))
					return _list[i];
			}

			return null;
		}

		/// <summary>
		/// Returns the next ID that is at least 1000 to be used as the ID
		/// for a new classification.
		/// </summary>
		/// <returns>The next ID in the sequence.</returns>
		private int GetNextID()
		{
			// Start at 1000.
			int ID = 1000;

			//	If the classification collection is not empty and the last
			//	item in the sequence is at least 1000, then we will make that
			//	value + 1 the next ID value.
			if (_list.Count > 0 && _list[Count - 1].ID >= ID)
			{
				//	Reset the ID to one greater than the last item in the
				//	list.
				ID = _list[Count - 1].ID + 1;
			}

			//	Return the last value.
			return ID;
		}

		/// <summary>
		/// Imports data into the classification collection.
		/// </summary>
		/// <returns>True if successful.</returns>
		public bool Import(MlReader reader, string NodeName)
		{
			// Fields are set directly, so loading raises no events.
			if (NodeName.Equals("ID"))
			{
				_id = reader.ReadIntNodeValue(NodeName);
			}
			else if (NodeName.Equals("Name"))
			{
				_name = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
			}
			else if (NodeName.Equals("Description"))
			{
				_description = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
			}
			else if (NodeName.Equals("ItemClassification"))
			{
				Classification classification = reader.ReadClassData<Classification>(NodeName);
				if (classification != null)
				{
					// Appended in document order rather than through Add, so no duplicate-ID check
					// is made.
					_list.Add(classification);
					classification.UpdateStateChanged += Object_UpdateStateChanged;
				}
			}
			else
				return false;

			return true;
		}

		/// <summary>
		/// Writes out all classification information as XML.
		/// </summary>
		/// <param name="writer">
		/// The destination output.
		/// </param>
		public void WriteXml(XmlWriter writer)
		{
			//	Start the Classifications element.
			writer.WriteStartElement("Classifications");

			//	Write out the last ID to hang onto for subsequent creates of 
			//	classifications.
			writer.WriteElementString("ID", _id.ToString());

			//	Write out the name and description elements.
			writer.WriteElementString("Name", _name);
			// Description is left out when blank and reloads as an empty string.
			if (!string.IsNullOrWhiteSpace(_description))
			{
				writer.WriteElementString("Description", _description);
			}

			//	Write out each classification.
			foreach (Classification classification in _list)
			{
				//	Write out the classification.
				classification.WriteXml(writer);
			}

			//	Close the element.
			writer.WriteEndElement();
		}

		/// <summary>
		/// Returns the enumerator for this collection.
		/// </summary>
		public IEnumerator<Classification> GetEnumerator()
		{
			return _list.GetEnumerator();
		}

		/// <summary>
		/// Returns the non-generic enumerator for this collection.
		/// </summary>
		IEnumerator IEnumerable.GetEnumerator()
		{
			return _list.GetEnumerator();
		}
	}
}
