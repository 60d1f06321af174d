using EVRALIX.Serialization;
using EVRALIX.Xml;
using System.Collections;
using System.Xml;

namespace EVRALIX.Project.Scripting
{
	/// <summary>
	/// Class to maintain a collection of ScriptAction.
	/// </summary>
	public class ScriptActionCollection : IDSISerializer, IDisposable, IEnumerable<ScriptAction>
	{
		/// <summary>
		/// Private database of actions.
		/// </summary>
		private readonly List<ScriptAction> actions = new();

		#region Change Event Handling

		/// @brief Raised whenever the collection updates. Do not subscribe if collection is a child of a TestSuiteCollection
		/// so as to prevent unneeded updates.
		/// If anything subscribes to this 
		/// then UpdateRequired is not automatically set to true when the object is updated.
		/// Instead UpdateRequired is only set to false or true when subscribers to this event set it that way.
		public event EventHandler UpdateStateChanged;
		/// @brief Internal function used to raise UpdateStateChanged events.
		private void OnUpdateStateChanged(EventArgs e)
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
		private void OnCollectionChanged(EventArgs e)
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
					// Raised only on a real change, so further child edits while already set raise
					// nothing more until reset.
					OnUpdateStateChanged(EventArgs.Empty);
				}
			}
		}

		/// <summary>
		/// Sets immediate values of UpdateRequired to false for this and all child objects.
		/// </summary>
		public void ResetUpdateRequired()
		{
			// Clears the field directly and resets each child, so no UpdateStateChanged events are
			// raised at any level.
			updateRequired = false;
			int i = actions.Count;
			while(--i >= 0)
				actions[i].ResetUpdateRequired();
		}

		bool updateRequired;
		#endregion
		#region Construct and dispose

		/// <summary>
		/// Constructs a new collection.
		/// </summary>
		public ScriptActionCollection()
		{
			actions = new List<ScriptAction>();
			ResetUpdateRequired();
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
				// The collection owns its actions, so disposing it disposes every action as well.
				foreach (var r in actions)
					r.Dispose();
			}
		}
		#endregion

		/// @brief Returns an object at an index in the collection.
		public ScriptAction this[int index]
		{
			get
			{
				return actions[index];
			}
		}

		/// @details Adds a reference to the collection.
		public void AddFromXml(MlReader reader, string NodeName)
		{
			// Unknown reference types are ignored, not added. Items go in with notify false, so
			// loading leaves UpdateRequired unset, though CollectionChanged still fires.
			var refType = ScriptActionTypeClass.ParseXMLString(reader.ReadAttributeNonBlankingTextValue("ReferenceType"));
			ScriptAction action = null;
			switch (refType)
			{
				case ScriptActionType.TestDescriptionType:
					action = reader.ReadClassData<DescriptionTypeAction>(NodeName);
					((DescriptionTypeAction)action).ScriptActionType = ScriptActionType.TestDescriptionType;
					break;
				case ScriptActionType.FaultGroupDescriptionType:
					action = reader.ReadClassData<DescriptionTypeAction>(NodeName);
					((DescriptionTypeAction)action).ScriptActionType = ScriptActionType.FaultGroupDescriptionType;
					break;
				case ScriptActionType.Panel:
					action = reader.ReadClassData<ScriptPanelReference>(NodeName);
					break;
			}
			if (action != null)
				Add(action, false);
		}
		void Item_UpdateStateChanged(object sender, EventArgs e)
		{
			// Any change in a child action marks the whole collection as changed.
			UpdateRequired = true;
		}

		/// <summary>
		/// Function to write objects of this type as XML using the specified XmlWriter
		/// </summary>
		/// <param name="writer"></param>
		public void WriteXml(XmlWriter writer)
		{
			// Writes one ScriptAction element per item in list order, with no wrapping element;
			// the caller provides the enclosing element.
			var count = actions.Count;
			for (var i = 0; i < count; i++)
				actions[i].WriteXml(writer);
		}

		#region IList subset

		/// @brief Sets or gets the current capacity of the collection.
		public int Capacity
		{
			get
			{
				return actions.Capacity;
			}
			set
			{
				actions.Capacity = value;
			}
		}

		/// @brief Returns the number of actions in the collection.
		public int Count
		{
			get
			{
				return actions.Count;
			}
		}

		/// @brief Adds a new ScriptAction to the end of this collection.
		public void Add(ScriptAction action)
		{
			Add(action, true);
		}

		/// <summary>
		/// Adds a new ScriptAction to the end of this collection.
		/// </summary>
		/// <param name="stepScript"></param>
		/// <param name="notify"></param>
		public void Add(ScriptAction stepScript, bool notify)
		{
			// Subscribing lets later edits of the action set UpdateRequired here.
			// CollectionChanged fires even when notify is false.
			actions.Add(stepScript);
			stepScript.UpdateStateChanged += Item_UpdateStateChanged;
			OnCollectionChanged(EventArgs.Empty);
			if (notify)
				UpdateRequired = true;
		}

		/// <summary>
		/// Removes the specified item.
		/// </summary>
		/// <param name="stepScript"></param>
		/// <returns>True is successful</returns>
		public bool Remove(ScriptAction stepScript)
		{
			// The handler is detached and both events raised even if the item was not in the list;
			// the return value only tells whether it was found.
			var retValue = actions.Remove(stepScript);
			stepScript.UpdateStateChanged -= Item_UpdateStateChanged;
			OnCollectionChanged(EventArgs.Empty);
			UpdateRequired = true;
			return retValue;
		}

		/// @brief Removes the item at the specified index.
		/// @param index The index of the item to remove.
		public void RemoveAt(int index)
		{
			// Throws ArgumentOutOfRangeException for an index outside 0 to Count-1.
			Remove(actions[index]);
		}

		/// @brief Returns the index of the item in this collection. 
		public int IndexOf(ScriptAction stepScript)
		{
			return actions.IndexOf(stepScript);
		}

		/// @brief	Inserts a script action into the collection.
		public void Insert(int index, ScriptAction stepScript)
		{
			actions.Insert(index, stepScript);
			stepScript.UpdateStateChanged += Item_UpdateStateChanged;
			OnCollectionChanged(EventArgs.Empty);
			UpdateRequired = true;
		}
		#endregion
		#region file storage

		static readonly short FILEVER = 100;

		/// @details Reads reference data from the specified Reader.
		public void Read(ProjectReader reader)
		{
			reader.ReadInt16(); // CFileVer

			ScriptAction newitem;
			// Layout is a short version, an int count, then per item a one-byte ScriptActionType
			// followed by the object. Items are appended directly, so no events are raised while
			// loading.
			int count = reader.ReadInt32();
			for (int i = 0; i < count; i++)
			{
				newitem = null;
				switch ((ScriptActionType)reader.ReadByte())
				{
					case ScriptActionType.TestDescriptionType:
						newitem = reader.ReadObject<DescriptionTypeAction>();
						if (newitem is DescriptionTypeAction descAction)
							descAction.ScriptActionType = ScriptActionType.TestDescriptionType;
						break;
					case ScriptActionType.FaultGroupDescriptionType:
						newitem = reader.ReadObject<DescriptionTypeAction>();
						if (newitem is DescriptionTypeAction descAction1)
							descAction1.ScriptActionType = ScriptActionType.FaultGroupDescriptionType;
						break;
					case ScriptActionType.Panel:
						newitem = reader.ReadObject<ScriptPanelReference>();
						break;
				}
				if (newitem != null)
				{
					actions.Add(newitem);
					newitem.UpdateStateChanged += Item_UpdateStateChanged;
				}
			}
		}

		/// @details Writes reference data to the specified Writer.
		public int Write(ProjectWriter writer)
		{
			int totalSize = 0;
			writer.Write(FILEVER);
			int count = actions.Count;
			writer.Write(count);
			for (int i = 0; i < count; ++i)
			{
				// The type byte goes before each object so Read can choose the class;
				// ScriptActionType values must therefore fit in a byte.
				writer.Write((byte)actions[i].ScriptActionType);
				totalSize += writer.WriteObject(actions[i]);
			}
			// 6 is the 2-byte version plus the 4-byte count. For example, two objects reported as
			// 10 bytes each give 26.
			return totalSize + 6;
		}
		#endregion


		#region IEnumerable Members

		/// @brief Returns the enumerator for the collection.

		public IEnumerator<ScriptAction> GetEnumerator()
		{
			return actions.GetEnumerator();
		}

		/// @brief Returns the non-generic enumerator for the collection.
		IEnumerator IEnumerable.GetEnumerator()
		{
			return actions.GetEnumerator();
		}
		IEnumerator<ScriptAction> IEnumerable<ScriptAction>.GetEnumerator()
		{
			return actions.GetEnumerator();
		}

		#endregion
	}
}
