using EVRALIX.Serialization;
using EVRALIX.Xml;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;

namespace EVRALIX.Project.Info
{
	/// <summary>
	/// A collection of InfoDescriptions
	/// </summary>
	public sealed class InfoDescriptionCollection : IDSISerializer, IEnumerable<InfoDescription>, IDisposable
	{
		#region Events and Event handlers
		#region UpdateStateChanged
		public event EventHandler UpdateStateChanged ;

		private void OnUpdateStateChanged(EventArgs e)
		{
			UpdateStateChanged?.Invoke(this, e);
		}
		#endregion UpdateStateChanged

		#region CollectionChanged
		public event EventHandler CollectionChanged ;

		private void OnCollectionChanged(EventArgs e)
		{
			CollectionChanged?.Invoke(this, e);
		}
		#endregion CollectionChanged

		#region Description_UpdateStateChanged
		/// <summary>
		/// Any item's change marks the whole collection as needing an update.
		/// </summary>
		private void Description_UpdateStateChanged(object sender, EventArgs e)
		{
			UpdateRequired = true ;
		}
		#endregion Description_UpdateStateChanged
		#endregion Events and Event handlers

		#region Members

		/// <summary>
		/// An item appended with this value keeps SortOrder equal to its index, which MoveUp and
		/// MoveDown depend on.
		/// </summary>
		public int NextSortOrder => Count;

		private static readonly Int16 FILEVER = 100;

		#region updateRequired
		private bool updateRequired ;
		
		public bool UpdateRequired
		{
			get { return updateRequired ; }
			set
			{
				if(updateRequired != value)
				{
					updateRequired = value ;
					OnUpdateStateChanged(EventArgs.Empty);
				}
			}
		}
		#endregion updateRequired

		public void ResetUpdateRequired()
		{
			// Set through the field rather than the property, so no UpdateStateChanged is raised;
			// each item is reset too.
			updateRequired = false;
			int i = infoItems.Count;
			while (--i >= 0)
			{
				infoItems[i].ResetUpdateRequired();
			}
		}
		#endregion Members

		#region Object Implementation
		public InfoDescriptionCollection()
		{
			// Created before ResetUpdateRequired, which walks the list.
			infoItems = new List<InfoDescription>();

			ResetUpdateRequired();
		}
		#endregion Object Implementation

		#region IDisposable Members
		public void Dispose()
		{
			Dispose(true);
            GC.SuppressFinalize(this);
        }

        public void Dispose(bool disposing)
		{
			if(disposing)
			{
				// Remove all the event handlers.
				if (UpdateStateChanged != null)
				{
					// GetInvocationList returns a copy, so removing delegates while looping over
					// it is allowed.
					foreach (EventHandler updateStateChanged in UpdateStateChanged.GetInvocationList())
					{
						UpdateStateChanged -= updateStateChanged;
					}
				}

                if (CollectionChanged != null)
                {
                    foreach (EventHandler d in CollectionChanged.GetInvocationList())
                    {
                        CollectionChanged -= d;
                    }
                }
                foreach (var item in infoItems)
				{
					item.Dispose();
				}
			}
		}
		#endregion IDisposable Members

		#region Properties
		public InfoDescription this[int index]
		{
			get{ return infoItems[index] ; }
		}
		#endregion Properties

		#region Methods

		#region Clear
		public void Clear()
		{
			// Items are disposed before the list is emptied. No CollectionChanged is raised and
			// UpdateRequired is not set.
			foreach(InfoDescription item in infoItems)
			{
				item.Dispose();
			}
			infoItems.Clear();
		}
		#endregion Clear

		#region AddFromXml
		public void AddFromXml(MlReader reader, string NodeName)
		{
			InfoDescription nv = reader.ReadClassData<InfoDescription>(NodeName);
			Add(nv, false);
		}
		#endregion AddFromXml

		#region WriteXml
		public void WriteXml(XmlWriter writer)
		{
			
			int Count = infoItems.Count;

			// Items are written in list order with no enclosing element.
			for(int i = 0; i < Count; i++)
			{
				infoItems[i].WriteXml(writer);
			}
		}
		#endregion WriteXml

		#region Read
		public void Read(ProjectReader reader)
		{
            // The version is read only to advance past it, and no branch depends on it.
            _ = reader.ReadInt16(); // FileVersion

            // InfoDesign.Read clears this collection before this runs.
            reader.ReadList<InfoDescription>(infoItems);
            foreach (InfoDescription item in infoItems)
            {
                item.UpdateStateChanged -= Description_UpdateStateChanged;
                item.UpdateStateChanged += Description_UpdateStateChanged;
            }
		}
		#endregion Read

		#region Write
		public int Write(ProjectWriter writer)
		{
			int nBytes = 0;
			
			writer.Write(FILEVER);

            nBytes += writer.WriteList(infoItems);

            // The 2 counts the Int16 version written above; nBytes is what WriteList reports for
            // the items.
            return 2 + nBytes;
		}
		#endregion Write
		#endregion Methods

		#region IList, IEnumerable
		#region Capacity
		public int Capacity
		{
			get { return infoItems.Capacity ; }
			set { infoItems.Capacity = value ; }
		}
		#endregion Capacity

		#region Count
		public int Count
		{
			get { return infoItems.Count ; }
		}
		#endregion Count

		#region Add
		public void Add(InfoDescription infoItem)
		{
			Add(infoItem, true);
		}

		/// <summary>
		/// With notify false, as when loading from XML, no CollectionChanged is raised and the
		/// dirty flag stays as it is. The item is still subscribed, so later edits to it mark the
		/// collection dirty.
		/// </summary>
		public void Add(InfoDescription description, bool notify)
		{
			infoItems.Add(description);
			description.UpdateStateChanged += Description_UpdateStateChanged;

			if (notify)
			{
				OnCollectionChanged(EventArgs.Empty);
				UpdateRequired = true ;
			}
		}
		#endregion Add

		#region Remove
		public bool Remove(InfoDescription description)
		{
			// The events and dirty flag below fire whether or not the item was found.
			bool result = infoItems.Remove(description);
			
			description.UpdateStateChanged -= Description_UpdateStateChanged;
			
			OnCollectionChanged(EventArgs.Empty);
			UpdateRequired = true ;
			
			return(result);
		}
		#endregion Remove

		#region RemoveAt
		public void RemoveAt(int index)
		{
			// The item is taken before removal so its handler can be detached afterwards.
			InfoDescription description = infoItems[index];
			infoItems.RemoveAt(index);
			
			description.UpdateStateChanged -= Description_UpdateStateChanged;
			
			OnCollectionChanged(EventArgs.Empty);
			UpdateRequired = true ;
		}
		#endregion RemoveAt
		#region IndexOf
		public int IndexOf(InfoDescription infoItem)
		{
			return infoItems.IndexOf(infoItem);
		}
		#endregion IndexOf
		#region Insert
		public void Insert(int index, InfoDescription infoItem)
		{
			infoItems.Insert(index, infoItem);
			infoItem.UpdateStateChanged += Description_UpdateStateChanged;

			OnCollectionChanged(EventArgs.Empty);
			UpdateRequired = true ;
		}
		#endregion Insert

		#region IEnumerable Members
		public IEnumerator<InfoDescription> GetEnumerator()
		{
			return infoItems.GetEnumerator();
		}

        IEnumerator<InfoDescription> IEnumerable<InfoDescription>.GetEnumerator()
        {
            return infoItems.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
		{
			return infoItems.GetEnumerator();
		}

		#endregion IEnumerable members
		#endregion IList members

		#region Sorting
		#region Sort
		public void Sort()
		{
			// List.Sort is not stable, so items with equal SortOrder may come out in any order.
			infoItems.Sort((Comparison<InfoDescription>)CompareBySortOrder);
            OnCollectionChanged(EventArgs.Empty);
        }

        /// <summary>
        /// This callback determines the natural sort order of two 
        /// InfoDescriptions.  Comparisons are based on sort order only.
        /// </summary>
        /// <param name="d1">Object to be compared</param>
        /// <param name="d2">Object to compare to</param>
        /// <returns>0 if they are equal, a negative value if d1 is smaller than d2, a positive value if d2 is smaller than d1</returns>
        private int CompareBySortOrder( InfoDescription d1, InfoDescription d2 )
		{
			return d1.SortOrder.CompareTo(d2.SortOrder);
		}
		#endregion Sort

		#region Move up/down
		/// <summary>
		/// Moves the specified item up in the collection
		/// </summary>
		/// <param name="description">Item to move up</param>
		public void MoveUp(InfoDescription description)
		{
			// If this is false, you are at top of the collection - ignore
			if (CanMoveUp(description))
			{
				// Requires each item's SortOrder to equal its index in the list. Decrementing
				// first makes description.SortOrder the index of the neighbour above, and that
				// neighbour then moves down one. For example, an item at 3 becomes 2, the item at
				// index 2 becomes 3, and Sort puts both back in index order.
				description.SortOrder--;
				infoItems[description.SortOrder].SortOrder++;
				Sort();
			}
		}

		/// <summary>
		/// Moves the specified item down in the collection
		/// </summary>
		/// <param name="description">Item to move down</param>
		public void MoveDown(InfoDescription description)
		{
			// If this is false, you are at bottom of the collection - ignore
			if (CanMoveDown(description))
			{
				// This is the same swap in the other direction. The item becomes SortOrder + 1,
				// the neighbour at that index drops by one, and Sort restores index order.
				description.SortOrder++;
				infoItems[description.SortOrder].SortOrder--;
				Sort();
			}
		}

		/// <summary>
		/// Returns true if the specified item can be moved up in the collection
		/// </summary>
		/// <param name="description">Item to check</param>
		/// <returns>True if the specified item can be moved up in the collection</returns>
		public static bool CanMoveUp(InfoDescription description)
		{
			// Only SortOrder is checked, not membership, which is why this can be static. It
			// assumes SortOrder matches the item's position.
			return description.SortOrder > 0;
		}

		/// <summary>
		/// Returns true if the specified item can be moved down in the collection
		/// </summary>
		/// <param name="description">Item to check</param>
		/// <returns>True if the specified item can be moved down in the collection</returns>
		public bool CanMoveDown(InfoDescription description)
		{
			return description.SortOrder < Count - 1;
		}
		#endregion Move up/down
		#endregion Sorting

		#region Member variables
		readonly List<InfoDescription> infoItems ;
		#endregion Member variables
	}
}
