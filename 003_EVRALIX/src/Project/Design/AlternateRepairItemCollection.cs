using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using EVRALIX.Serialization;
using EVRALIX.Xml;

namespace EVRALIX.Project.Design
{
	/// <summary>
	/// A collection of alternates for specific part numbers. The list of
	/// alternates is for all part numbers associated with the design.
	/// </summary>
	public sealed class AlternateRepairItemCollection : IDSISerializer, IXmlReader, IEnumerable<AlternateRepairItem>, IDisposable
	{
		private static readonly short FILEVER = 100;

		/// <summary>
		/// Add keeps this list in ascending OriginalItemID order, and Add and FindAlternate
		/// binary-search it. Entries appended by AddFromXml, Import or Read need Sort first if
		/// their source was not in that order.
		/// </summary>
		private readonly List<AlternateRepairItem> _list = new List<AlternateRepairItem>();

		/// <summary>
		/// True if the user needs to save changes.
		/// </summary>
		private bool _updateRequired;

		/// <summary>
		/// Event signalled whenever when the update state has changed.
		/// </summary>
		public event EventHandler UpdateStateChanged;

		/// <summary>
		/// Signals an event that the simple properties of the item have changed.
		/// </summary>
		/// <param name="e">
		/// Standard event argument.
		/// </param>
		private void OnUpdateStateChanged(EventArgs e)
		{
			UpdateStateChanged?.Invoke(this, e);
		}

		/// <summary>
		/// Gets or sets a value indicating when then document requires an
		/// update so the state is saved.
		/// </summary>
		public bool UpdateRequired
		{
			get { return _updateRequired; }
			set
			{
				// Raises the event only on an actual change, so repeated child notifications fire
				// it once until the flag is reset.
				if (_updateRequired != value)
				{
					_updateRequired = value;
					OnUpdateStateChanged(EventArgs.Empty);
				}
			}
		}

		/// <summary>
		/// Resets the updated required.
		/// </summary>
		public void ResetUpdateRequired()
		{
			// Clears this flag and every item's flag without raising UpdateStateChanged.
			_updateRequired = false;

			for (int i = _list.Count - 1; i >= 0; i--)
			{
				_list[i].ResetUpdateRequired();
			}
		}

		/// <summary>
		/// Creates a new part number alternate collection.
		/// </summary>
		public AlternateRepairItemCollection()
		{
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		public void Dispose(bool disposing)
		{
			//	If called from explicit dispose rather than the finalizer, must
			//	also release all associated managed objects.
			if (disposing)
			{
				//	If we actually need to clear the update state changed
				//	event, do so.
				if (UpdateStateChanged != null)
				{
					foreach (EventHandler handler in UpdateStateChanged.GetInvocationList().Cast<EventHandler>())
					{
						UpdateStateChanged -= handler;
					}
				}

				//	Loop through all items in the collection, releasing them
				//	back to the free pool.
				foreach (AlternateRepairItem alternate in _list)
				{
					// Each item is unhooked before it is disposed, and the list is emptied only
					// after the loop.
					alternate.UpdateStateChanged -= AlternateRepairItem_UpdateStateChanged;
					alternate.Dispose();
				}

				//	Empty the list.
				_list.Clear();
			}
		}

		/// <summary>
		/// Gets the alternate item at the specified index.
		/// </summary>
		/// <param name="index">The zero-based index of the item to get.</param>
		/// <returns>The alternate number item.</returns>
		public AlternateRepairItem this[int index] => _list[index];

		/// <summary>
		/// Loads an alternate item from an XML reader and adds it to the
		/// collection.
		/// </summary>
		public void AddFromXml(MlReader reader, string NodeName)
		{
			//	Read in the data from the reader.
			AlternateRepairItem alternate = reader.ReadClassData<AlternateRepairItem>(NodeName);
			// A null result from the reader adds nothing.
			if (alternate != null)
			{
				//	Hook up its update state changed event handler.
				alternate.UpdateStateChanged += new EventHandler(AlternateRepairItem_UpdateStateChanged);

				//	Add the item to the list when loaded.  Note the list will
				//	not neccessarily be correctly sorted on import.
				_list.Add(alternate);
			}
		}

		private void AlternateRepairItem_UpdateStateChanged(object sender, EventArgs e)
		{
			//	If the sender is one of the items we are watching, and its update
			//	state changes to true, then it means at least one item in the
			//	list has changed.  Therefore, set the update required state for
			//	the collection to true.
			if (sender != null && ((AlternateRepairItem)sender).UpdateRequired)
			{
				// Only a true flag propagates. An item reset to false never clears the collection
				// flag.
				UpdateRequired = true;
			}
		}

		/// <summary>
		/// Gets or sets the number of items the list can hold before it will
		/// have to grow its internal storage.
		/// </summary>
		public int Capacity { get => _list.Capacity; set => _list.Capacity = value; }

		/// <summary>
		/// Gets the number of items in the collection.
		/// </summary>
		public int Count => _list.Count;

		/// <summary>
		/// Adds an alternate part number item to the collection.
		/// </summary>
		/// <param name="alternateRepairItem">
		/// The alternate part numbers to add or update.
		/// </param>
		public void Add(AlternateRepairItem alternateRepairItem) => Add(alternateRepairItem, true);

		/// <summary>
		/// Adds an alternate part number item to the collection.
		/// </summary>
		/// <param name="alternateRepairItem">
		/// The alternate part numbers to add or update.
		/// </param>
		/// <param name="notify">
		/// True to signal an update required event, which should be true when
		/// this method is called as a user action, and false when reading a
		/// project file. Defaults to true.
		/// </param>
		public void Add(AlternateRepairItem alternateRepairItem, bool notify)
		{
			//	Get the ID of the Item to look for.
			int newID = alternateRepairItem.OriginalItemID;

			//	Set up the binary search algorithm.
			int left = 0;
			// left + (right - left) / 2 cannot overflow the way (left + right) / 2 can.
			int mid;
			// The search ends at the first index whose OriginalItemID is not less than newID, or
			// at Count if there is none. With IDs [3, 7, 7, 9], 7 gives 1, 8 gives 3 and 10 gives
			// 4.
			int origCount = _list.Count;
			int right = origCount;

			//	Implement a binary search algorithm as a while loop.
			while (left < right)
			{
				//	Get the approximate half way point.
				mid = left + (right - left) / 2;

				//	If the original Item ID at the mid point is less than the
				//	one we are looking for, then shift the left pointer to one
				//	past the midpoint, otherwise shift the right pointer to the
				//	mid point.
				if (_list[mid].OriginalItemID < newID)
				{
					left = mid + 1;
				}
				else
				{
					right = mid;
				}
			}

			//	If the left pointer is less than the number of items in the
			//	collection, and the item is already in the collection, then
			//	update the existing item with the new information.
			if (left < origCount && _list[left].OriginalItemID == newID)
			{
				// An entry with the same OriginalItemID takes the new alternate; nothing is inserted.
				AlternateRepairItem item = _list[left];
				item.AlternateItemID = alternateRepairItem.AlternateItemID;
				item.AlternateItem = alternateRepairItem.AlternateItem;
			}
			//	Otherwise, insert the item into the collection at the sorted
			//	location based on the Item ID.
			else
			{
				// Hooked even when notify is false, so later edits to the item still mark the
				// collection.
				alternateRepairItem.UpdateStateChanged += new EventHandler(AlternateRepairItem_UpdateStateChanged);

				//	Handle the special case of appending to the end of the list
				//	since it's not handled correctly by the insert.
				if (left >= origCount)
				{
					_list.Add(alternateRepairItem);
				}
				else
				{
					// Inserting at the lower bound keeps ascending OriginalItemID order.
					_list.Insert(left, alternateRepairItem);
				}

				//	If changes need to be saved, signal that the collection
				//	has changed.
				if (notify)
				{
					UpdateRequired = true;
				}
			}
		}

		/// <summary>
		/// Finds an alternate part number item in the collection, and returns
		/// an indication when it is found.
		/// </summary>
		/// <param name="item">
		/// The item to replace.
		/// </param>
		/// <returns>
		/// The first alternate for the input part number, or null if no
		/// alternates are found.
		/// </returns>
		public Item FindAternate(Item item) => FindAlternate(item.ID);

		/// <summary>
		/// Returns the alternate for the item with the given ID.
		/// </summary>
		/// <param name="ID">The ID of the original item.</param>
		/// <returns>The alternate item, or null if none is found.</returns>
		public Item FindAlternate(int ID)
		{
			//	Set up the binary search algorithm.
			int left = 0;
			int mid;
			int origCount = _list.Count;
			int right = origCount;

			//	Implement a binary search algorithm as a while loop.
			while (left < right)
			{
				//	Get the approximate half way point.
				mid = left + (right - left) / 2;

				//	If the Item ID at the mid point is less than the one we
				//	are looking for, then shift the left pointer to one past
				//	the midpoint, otherwise shift the right pointer to the mid
				//	point.
				if (_list[mid].OriginalItemID < ID)
				{
					left = mid + 1;
				}
				else
				{
					right = mid;
				}
			}

			// With duplicate original IDs, the lowest-indexed entry wins. A match still returns
			// null when AlternateItem has not been resolved.
			return (left < origCount && _list[left].OriginalItemID == ID) ? _list[left].AlternateItem : null;
		}

		/// <summary>
		/// Removes the alternate part number information at the given location
		/// in the collection.
		/// </summary>
		/// <param name="index">
		/// The index of the item to remove.
		/// </param>
		public void RemoveAt(int index)
		{
			//	Grab the alternate being removed.
			AlternateRepairItem alternateRepairItem = _list[index];

			//	Remove the item from the list, unhook its event handler, and
			//	signal that the list has changed.
			_list.RemoveAt(index);
			// A new delegate over the same target and method compares equal, so this removes the
			// handler added earlier. The removed item is not disposed.
			alternateRepairItem.UpdateStateChanged -= new EventHandler(AlternateRepairItem_UpdateStateChanged);
			UpdateRequired = true;
		}

		/// <summary>
		/// Clears the alternates collection.
		/// </summary>
		public void Clear()
		{
			// Items are unhooked here but not disposed, unlike in Dispose.
			foreach (AlternateRepairItem alternateRepairItem in _list)
			{
				alternateRepairItem.UpdateStateChanged -= new EventHandler(AlternateRepairItem_UpdateStateChanged);
			}

			_list.Clear();
			// Marks the collection changed even when it was already empty.
			UpdateRequired = true;
		}

		/// <summary>
		/// Returns the enumerator for this collection.
		/// </summary>
		public IEnumerator<AlternateRepairItem> GetEnumerator()
		{
			return _list.GetEnumerator();
		}

		/// <summary>
		/// Returns the non-generic enumerator for this collection.
		/// </summary>
		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return _list.GetEnumerator();
		}

		/// <summary>
		/// Sorts the alternates collection by the original Item ID values.
		/// </summary>
		public void Sort()
		{
			// List.Sort is not stable, so entries with equal OriginalItemID may change their
			// relative order.
			_list.Sort(CompareByID);
		}

		/// <summary>
		/// Compares one object with another by the Item ID values.
		/// </summary>
		/// <param name="t1">
		/// The object to compare.
		/// </param>
		/// <param name="t2">
		/// The object to compare to.
		/// </param>
		/// <returns>-1 if t1 &lt; t2, 0 if t1 == t2, and 1 if t1 &gt; t2.
		/// </returns>
		private int CompareByID(AlternateRepairItem t1, AlternateRepairItem t2)
		{
			return t1.OriginalItemID.CompareTo(t2.OriginalItemID);
		}

		/// <summary>
		/// Loads the alternate part numbers from the project file.
		/// </summary>
		/// <param name="reader">
		/// The project file to read the data from.
		/// </param>
		public void Read(ProjectReader reader)
		{
			//	Read past the file version.
			reader.ReadInt16();

			//	Get the number of alternates in the file.
			int count = reader.ReadInt32();

			//	Pre-allocate room for the alternates.
			_list.Capacity = count;

			//	Go read each item from the file, and add it to our collection.
			for (int i = 0; i < count; i++)
			{
				// Null results are skipped, so Count can end up below the stored count.
				AlternateRepairItem alternateItem = reader.ReadObject<AlternateRepairItem>();
				if (alternateItem != null)
				{
					alternateItem.UpdateStateChanged += new EventHandler(AlternateRepairItem_UpdateStateChanged);
					_list.Add(alternateItem);
				}
			}
		}

		/// <summary>
		/// Records the alternate part numbers to the project file.
		/// </summary>
		/// <param name="writer">
		/// The project file where the data will be recorded to.
		/// </param>
		public int Write(ProjectWriter writer)
		{
			//	Write out the file version.
			writer.Write(FILEVER);

			//	Get the count of the list.
			int count = _list.Count;

			//	Write out the count of alternates to the file.
			writer.Write(count);

			//	Go write each alternate to the file.
			int cnt = 0;
			// The count is written before the items so Read knows how many objects follow.
			for (int i = 0; i < count; i++)
			{
				AlternateRepairItem alternate = _list[i];
				// WriteObject returns the bytes written for each item, and cnt sums them.
				cnt += writer.WriteObject(alternate);
			}

			//	Return the number of bytes we wrote, counting the file version.
			return cnt + 4;
		}

		public bool Import(MlReader reader, string NodeName)
		{
			// Claims only AlternateRepairItem nodes and returns false for any other name.
			if (NodeName.Equals("AlternateRepairItem"))
			{
				AlternateRepairItem items = reader.ReadClassData<AlternateRepairItem>(NodeName);
				if (items != null)
				{
					items.UpdateStateChanged += new EventHandler(AlternateRepairItem_UpdateStateChanged);
					_list.Add(items);
				}
			}
			else
				return false;

			return true;
		}

		public void WriteXml(XmlWriter writer)
		{
			// Child element names come from AlternateRepairItem.WriteXml and match the name Import
			// accepts.
			writer.WriteStartElement("AlternateRepairItems");

			//	Write out the specific list of items.
			foreach (AlternateRepairItem item in _list)
			{
				item.WriteXml(writer);
			}

			writer.WriteEndElement();
		}

		public void UpdateReferences(ProjectData design)
		{
			// A null design leaves every AlternateItem unchanged.
			if (design == null)
				return;

			foreach (AlternateRepairItem alternate in _list)
			{
				// Rebuilds the reference that neither file format stores, using the saved
				// AlternateItemID.
				alternate.AlternateItem = design.Items.Find(alternate.AlternateItemID);
			}
		}
	}
}
