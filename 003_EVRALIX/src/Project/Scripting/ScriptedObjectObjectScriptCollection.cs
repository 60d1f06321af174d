using EVRALIX.Serialization;
using EVRALIX.Xml;
using System.Collections;

namespace EVRALIX.Project.Scripting
{
	/// <summary>
	/// Holds ObjectScript entries. Add keeps them ascending by ID with no duplicates; Insert and
	/// binary Read place items as given.
	/// </summary>
	public class ScriptedObjectObjectScriptCollection : IDSISerializer, IDisposable, IEnumerable<ObjectScript>
	{
		/// <summary>
		/// Private database of references.
		/// </summary>
		protected readonly List<ObjectScript> objectScripts = new();

		#region Change Event Handling

		/// @brief Raised whenever the object updates. 
		/// If anything subscribes to this 
		/// then UpdateRequired is not automatically set to true when the object is updated.
		/// Instead UpdateRequired is only set to false or true when subscribers to this event set it that way.
		public event EventHandler UpdateStateChanged;
		/// @brief Internal function used to raise UpdateStateChanged events.
		protected void OnUpdateStateChanged(EventArgs e)
		{
			UpdateStateChanged?.Invoke(this, e);
		}

		/// @brief Raised whenever the collection updates. Do not subscribe if collection is a child of a TestSuiteCollection
		/// so as to prevent unneeded updates.
		/// If anything subscribes to this 
		/// then UpdateRequired is not automatically set to true when the object is updated.
		/// Instead UpdateRequired is only set to false or true when subscribers to this event set it that way.
		public event EventHandler CollectionChanged;

		/// @brief Internal function used to raise CollectionChanged events.
		protected void OnCollectionChanged(EventArgs e)
		{
			CollectionChanged?.Invoke(this, e);
		}

		/// <summary>
		/// Gets whether the this object needs to be updated. 
		/// </summary>
		public bool UpdateRequired
		{
			get => updateRequired;
			set
			{
				if (updateRequired != value)
				{
					updateRequired = value;
					OnUpdateStateChanged(EventArgs.Empty);
				}
			}
		}

		/// <summary>
		/// Sets immediate values of UpdateRequired to false for this and all child objects.
		/// </summary>
		public void ResetUpdateRequired()
		{
			updateRequired = false;
			int i = objectScripts.Count;
			while (--i >= 0)
				objectScripts[i].ResetUpdateRequired();
		}

		protected bool updateRequired;
		#endregion
		#region Construct and dispose

		/// @details Constructs a new collection.
		public ScriptedObjectObjectScriptCollection()
		{
		}
		/// @details Releases all resources used by this  object.
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
		public void Dispose(bool disposing)
		{
			if (disposing)
			{
				// Dispose all event subscribers.
				if (UpdateStateChanged != null)
					foreach (var d in UpdateStateChanged.GetInvocationList().Cast<EventHandler>())
						UpdateStateChanged -= d;
				if (CollectionChanged != null)
					foreach (var d in CollectionChanged.GetInvocationList().Cast<EventHandler>())
						CollectionChanged -= d;
				foreach (var r in objectScripts)
					r.Dispose();
				// Cleared after disposal so the disposed scripts can no longer be reached through
				// the collection.
				objectScripts.Clear();
			}
		}
		#endregion

		/// @brief Returns an object at an index in the collection.
		public ObjectScript this[int index]
		{
			get
			{
				return objectScripts[index];
			}
		}

		/// @details Adds a reference to the collection.
		public void AddFromXml(MlReader reader, string nodeName)
		{
			// Goes through Add with notify false. A script whose ID is already present is dropped,
			// and loading does not set UpdateRequired.
			var item = reader.ReadClassData<ObjectScript>(nodeName);
			Add(item, false);
		}
		void Item_UpdateStateChanged(object sender, EventArgs e)
		{
			UpdateRequired = true;
		}

		/// <summary>
		/// Function to write to XML using the specified XmlWriter
		/// </summary>
		/// <param name="writer"></param>
		public void WriteXml(System.Xml.XmlWriter writer)
		{
			var count = objectScripts.Count;
			for (var i = 0; i < count; i++)
				objectScripts[i].WriteXml(writer, "ObjectScript");
		}

		#region IList subset

		/// @brief Sets or gets the current capacity of the collection.
		public int Capacity
		{
			get
			{
				return objectScripts.Capacity;
			}
			set
			{
				objectScripts.Capacity = value;
			}
		}

		/// @brief Returns the number of references in the collection.
		public int Count
		{
			get
			{
				return objectScripts.Count;
			}
		}

		/// <summary>
		/// Adds a new ObjectScript to the end of this collection.
		/// </summary>
		/// <param name="objectScript"></param>
		/// <returns>True if successful, false if not (perhaps because the ID is already in use)</returns>
		public bool Add(ObjectScript objectScript)
		{
			return Add(objectScript, true);
		}

		/// <summary>
		/// Adds a new ObjectScript to this collection, keeping it sorted by ID.
		/// </summary>
		/// <param name="objectScript"></param>
		/// <param name="notify"></param>
		/// <returns>True if successful, false if not (perhaps because the ID is already in use)</returns>
		public bool Add(ObjectScript objectScript, bool notify)
		{
			int count = this.objectScripts.Count;
			int itemID = objectScript.ID;
			if (count == 0) // empty list
			{
				this.objectScripts.Add(objectScript);
			}
			else
			{
				// Lower-bound binary search: index ends at the first item whose ID is not less
				// than itemID. With IDs 2, 5, 9, itemID 6 gives index 2, so the item goes before
				// 9. ItemID 5 stops at index 1 and is rejected as a duplicate. This relies on the
				// list already being sorted.
				int index = 0;
				int middle;
				int high = count;
				while (index < high)
				{
					// Written this way rather than (index + high) / 2 so the sum cannot overflow.
					middle = index + (high - index) / 2;
					if (this.objectScripts[middle].ID < itemID)
						index = middle + 1;
					else
						high = middle;
				}
				if (index < count && this.objectScripts[index].ID == itemID)
					return false; // ID is already added to the collection.
				this.objectScripts.Insert(index, objectScript);
			}
			// A rejected duplicate returns before this point, leaving the list unchanged and
			// raising no events.
			objectScript.UpdateStateChanged += Item_UpdateStateChanged;
			OnCollectionChanged(EventArgs.Empty);
			if (notify)
				UpdateRequired = true;
			return true;
		}

		/// <summary>
		/// Removes the specified item.
		/// </summary>
		/// <param name="objectScript"></param>
		/// <returns>True is successful</returns>
		public bool Remove(ObjectScript objectScript)
		{
			var retValue = objectScripts.Remove(objectScript);
			objectScript.UpdateStateChanged -= Item_UpdateStateChanged;
			OnCollectionChanged(EventArgs.Empty);
			UpdateRequired = true;
			return retValue;
		}

		/// @brief Removes the ObjectScript item at the specified index.
		/// @param index The index of the item to remove.
		public void RemoveAt(int index)
		{
			Remove(objectScripts[index]);
		}

		/// @brief Returns the index of the reference in this collection. 
		public int IndexOf(ObjectScript objectScript)
		{
			return objectScripts.IndexOf(objectScript);
		}

		/// @brief	Inserts an object script into the collection.
		public void Insert(int index, ObjectScript objectScript)
		{
			// Places the item at the given index without checking ID order or duplicates, so later
			// Add searches depend on callers keeping IDs ascending.
			objectScripts.Insert(index, objectScript);
			objectScript.UpdateStateChanged += Item_UpdateStateChanged;
			OnCollectionChanged(EventArgs.Empty);
			UpdateRequired = true;
		}
		#endregion
		#region file storage

		static readonly short FILEVER = 100;

		/// @details Reads references data from the specified Reader.
		public void Read(ProjectReader reader)
		{
			reader.ReadInt16(); // CFileVer
			// Items are appended in file order, bypassing the sorted Add and raising no events.
			int count = reader.ReadInt32();
			for (int i = 0; i < count; i++)
			{
				var newitem = reader.ReadObject<ObjectScript>();
				if (newitem != null)
				{
					objectScripts.Add(newitem);
					newitem.UpdateStateChanged += Item_UpdateStateChanged;
				}
			}
		}

		/// @details Writes reference data to the specified Writer.
		public int Write(ProjectWriter writer)
		{
			int totalSize = 0;
			writer.Write(FILEVER);
			int count = objectScripts.Count;
			writer.Write(count);
			for (int i = 0; i < count; ++i)
				totalSize += writer.WriteObject(objectScripts[i]);
			// 2-byte version plus 4-byte count. For example, three scripts of 8 bytes each give
			// 30.
			return totalSize + 6;
		}

		/// <summary>
		/// Appends to the caller's list without clearing it. Scripts with a null ScriptAction never
		/// match.
		/// </summary>
		public void FindScriptsOfType(List<ObjectScript> scripts, ScriptActionType type)
		{
			foreach(var s in objectScripts)
			{
				if (s.ScriptAction?.ScriptActionType == type)
					scripts.Add(s);
			}
		}

		#endregion


		#region IEnumerable Members

		/// @brief Returns the enumerator for the collection.
		public IEnumerator<ObjectScript> GetEnumerator()
		{
			return objectScripts.GetEnumerator();
		}

		/// @brief Returns the non-generic enumerator for the collection.
		IEnumerator IEnumerable.GetEnumerator()
		{
			return objectScripts.GetEnumerator();
		}
		IEnumerator<ObjectScript> IEnumerable<ObjectScript>.GetEnumerator()
		{
			return objectScripts.GetEnumerator();
		}

		#endregion

		/// @brief Removes all items from the collection.
		public void Clear()
		{
			// Empties the list without disposing the items or raising CollectionChanged or
			// UpdateStateChanged.
			objectScripts.Clear();
		}
	}
}
