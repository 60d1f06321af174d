using System;
using System.Collections;
using System.Collections.Generic;
using EVRALIX.Xml;
using System.Xml;
using EVRALIX.Utility;

namespace EVRALIX.Project.Text
{
    /// <summary>
    /// A collection of Description Sources
    /// </summary>
	public class DescriptionSourceCollection:IDisposable,IEnumerable<DescriptionSource>,IXmlReader
	{
		/// <summary>
		/// Order changes on every WriteXml, which sorts this list in place, so an index obtained
		/// earlier may point at a different source afterwards.
		/// </summary>
		private readonly List<DescriptionSource> _list=new();

		private bool updateRequired;
		public event EventHandler UpdateStateChanged;
		private void OnUpdateStateChanged(EventArgs e)
		{
			UpdateStateChanged?.Invoke(this,e);
		}

		public event EventHandler CollectionChanged;
		private void OnCollectionChanged(EventArgs e)
		{
			CollectionChanged?.Invoke(this, e);
		}

		public bool UpdateRequired
		{
			get { return updateRequired; }
			set
			{
				if (updateRequired==value)
					return;

				updateRequired=value;
				OnUpdateStateChanged(EventArgs.Empty);
			}
		}
		/// <summary>
		/// Writes the field directly, so no UpdateStateChanged is raised here, then clears the flag
		/// on every contained source as well.
		/// </summary>
		public void ResetUpdateRequired()
		{
			updateRequired=false;
			int i=_list.Count;
			while (--i>=0)
				_list[i].ResetUpdateRequired();
		}

        /// <summary>
        /// Default Constructor
        /// </summary>
		public DescriptionSourceCollection()
        {
        }
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Detaches every subscriber from both events before disposing each source; the list itself
		/// keeps its entries.
		/// </summary>
		public void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (UpdateStateChanged!=null)
				{
					foreach(var d in UpdateStateChanged.GetInvocationList())
					{
						UpdateStateChanged -= (EventHandler)d;
					}
				}
				if (CollectionChanged!=null)
				{
					foreach(var d in CollectionChanged.GetInvocationList())
					{
						CollectionChanged -= (EventHandler)d;
					}
				}

				foreach(DescriptionSource ds in _list)
				{
					ds.Dispose();
				}
			}
		}

        /// <summary>
        /// Returns the DescriptionSource at the specified index.
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
		public DescriptionSource this[int index]
		{
			get { return _list[index];}
		}

		/// <summary>
		/// The parent comes from the first reader parameter when it is an IDescriptionSourceObject,
		/// otherwise it stays null.
		/// </summary>
		public void AddFromXml(MlReader reader,String NodeName)
		{
			IDescriptionSourceObject parent=null;
			if (reader.Parameters!=null && reader.Parameters.Length>0)
			{
				parent=reader.Parameters[0] as IDescriptionSourceObject;
			}
			DescriptionSource ds=reader.ReadClassData<DescriptionSource>(NodeName);

			if (ds!=null)
			{
				ds.Parent=parent;
				// Loaded with notify false so reading a file does not mark the collection as
				// changed; CollectionChanged is still raised.
				Add(ds,false);
			}
		}

		void Item_UpdateStateChanged(object sender, System.EventArgs e)
		{
			// Any state change reported by an item marks the collection as needing an update,
			// whatever value the item reports.
			UpdateRequired=true;
		}

		#region IList Members

		/// <summary>
        /// Gets/Sets the number of elements the list can contain. 
		/// </summary>
		public int Capacity
		{
			get { return _list.Capacity;}
			set { _list.Capacity=value;}
		}

        /// <summary>
        /// Returns the number of elements in the collection.
        /// </summary>
		public int Count
		{
			get { return _list.Count;}
		}

        /// <summary>
        /// Removes all objects from the collection.
        /// </summary>
		public void Clear()
		{
			// Each source is disposed before the list is emptied; neither CollectionChanged nor
			// UpdateRequired is touched.
			foreach(DescriptionSource ds in _list)
			{
				ds.Dispose();
			}
            _list.Clear();
		}

        /// <summary>
        /// Adds a DescriptionSource to the collection.
        /// </summary>
        /// <param name="source"></param>
        public void Add(DescriptionSource source)
		{
			Add(source,true);
		}

        /// <summary>
        /// Adds a DescriptionSource to the collection.
        /// </summary>
        /// <param name="source"></param>
        /// <param name="notify"></param>
        public void Add(DescriptionSource source, bool notify)
		{
			// No duplicate check: the same source can be added twice and is then subscribed twice.
			_list.Add(source);
			source.UpdateStateChanged+=new EventHandler(Item_UpdateStateChanged);
			OnCollectionChanged(EventArgs.Empty);
			if (notify)
				UpdateRequired=true;
		}

        /// <summary>
        /// Removes a DescriptionSource from the collection.
        /// </summary>
        /// <param name="source"></param>
        /// <returns></returns>
		public bool Remove(DescriptionSource source)
		{
			// The handler is detached, CollectionChanged raised and UpdateRequired set even when
			// the source was not in the list and ret is false. The removed source is not disposed.
			bool ret= _list.Remove(source);
			source.UpdateStateChanged-=new EventHandler(Item_UpdateStateChanged);
			OnCollectionChanged(EventArgs.Empty);
			UpdateRequired=true;
			return ret;
		}

        /// <summary>
        /// Removes the DescriptionSource at the specified index.
        /// </summary>
        /// <param name="index"></param>
		public void RemoveAt(int index)
		{
			Remove(this[index]);
		}

        /// <summary>
        /// Returns the index of the DescriptionSource.
        /// </summary>
        /// <param name="source"></param>
        /// <returns></returns>
		public int IndexOf(DescriptionSource source)
		{
			return _list.IndexOf(source);
		}

        /// <summary>
        /// Inserts a DescriptionSource into the collection at the specified index.
        /// </summary>
        /// <param name="index"></param>
        /// <param name="source"></param>
		public void Insert(int index, DescriptionSource source)
		{
			_list.Insert(index,source); //possible exception
			source.UpdateStateChanged+=new EventHandler(Item_UpdateStateChanged);
			OnCollectionChanged(EventArgs.Empty);
			UpdateRequired=true;
		}

		#region Enumerator
		/// <summary>
		/// GetEnumerator
		/// </summary>
		/// <returns>IEnumerator</returns>
		public IEnumerator<DescriptionSource> GetEnumerator()
		{
			return _list.GetEnumerator();
		}

		// Explicit non-generic interface implementation for non-generic uses
		IEnumerator IEnumerable.GetEnumerator() =>((IEnumerable)_list).GetEnumerator();
		IEnumerator<DescriptionSource> IEnumerable<DescriptionSource>.GetEnumerator() => _list.GetEnumerator();
		#endregion

		#endregion

        /// <summary>
        /// Searches for the specified definition and returns the matching DescriptionSource. If not found, creates a new one.
        /// </summary>
        /// <param name="parent"></param>
        /// <param name="definition"></param>
        /// <returns></returns>
		public DescriptionSource GetDescriptionSourceForDefinition(IDescriptionSourceObject parent,DescriptionSourceDefinition definition)
		{
			if (definition==null)
			{//won't be found if definition was null
				// A null definition never matches, so a fresh, unlisted source is returned.
				return new DescriptionSource(definition, parent);
			}
			int definitionId=definition.ID;
			// The first source with a matching ID wins. A newly created source is not added to
			// this collection; the caller has to Add it.
			foreach(DescriptionSource ds in _list)
			{
				if (ds.SourceDefinitionID==definitionId)
				{
					return ds;
				}
			}
			return new DescriptionSource(definition,parent);
		}

		/// <summary>
		/// Returns true for any DescriptionSource node, even when nothing could be read, so the
		/// node counts as handled.
		/// </summary>
		public bool Import(MlReader reader,String NodeName)
		{
			if (!NodeName.Equals("DescriptionSource"))
				return false;

			DescriptionSource source=reader.ReadClassData<DescriptionSource>(NodeName);
			if (source!=null)
				Add(source,false);

			return true;
		}

		public void WriteXml(XmlWriter writer)
		{
			writer.WriteStartElement("DescriptionSources");
            try
            {
			    // Sorting by definition ID keeps the file output in a stable order. If it throws,
			    // the error is logged and the sources are written in their current order.
			    _list.Sort(CompareDescriptionSources);
            }
            catch (Exception e)
            {
                ErrorLog.Report(e);
            }
			foreach(DescriptionSource ds in _list)
			{
				ds.WriteXml(writer);
			}
			writer.WriteEndElement();//DescriptionSources
		}

		/// <summary>
		/// Nulls sort last. For example, IDs 5, null, 2 come out as 2, 5, null.
		/// </summary>
		private static int CompareDescriptionSources(DescriptionSource x, DescriptionSource y)
		{
			if (x==null)
			{
				if (y==null)
				{// both are null
					return 0;
				}
				else
				{// x is null but y isn't
					return 1;
				}
			}
			else
			{// x isn't null and...
				if (y==null)
				{// y is null while x isn't
					return -1;
				}
				else
				{// neither x nor y is null
					return x.SourceDefinitionID.CompareTo(y.SourceDefinitionID);
				}
			}
		}

		/// <summary>
		/// Returns the first match, or null when no source has this ID.
		/// </summary>
		public DescriptionSource FindDescriptionSourceByID(int id)
		{
			foreach(DescriptionSource ds in _list)
			{
				if (id==ds.SourceDefinitionID)
				{
					return ds;
				}
			}
			return null;
		}
	}
}
