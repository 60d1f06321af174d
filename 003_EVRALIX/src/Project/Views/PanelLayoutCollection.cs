using System;
using System.Collections.Generic;
using System.Linq;
using EVRALIX.Serialization;
using EVRALIX.Xml;

namespace EVRALIX.Project.Views
{
	/// <summary>
	///		The PanelLayoutCollection class defines a collection of PanelLayout.  
	///		
	///		The class supports serialization, de-serialization, xml input and output.
	/// </summary>
	public sealed class PanelLayoutCollection : IDSISerializer, IEnumerable<PanelLayout>, IDisposable
	{
		/// <summary>
		/// Version short written ahead of the list; Read skips it.
		/// </summary>
		static private readonly short FILEVER = 100;
		private readonly List<PanelLayout> views = new List<PanelLayout>();
		private bool updateRequired = false;

		#region Events

		public event EventHandler? UpdateStateChanged;
		private void OnUpdateStateChanged(EventArgs e)
		{
			UpdateStateChanged?.Invoke(this, e);
		}

		/// <summary>
		/// Collection changed event.
		/// </summary>
		public event EventHandler? CollectionChanged;

		/// <summary>
		/// Raises the <see cref="CollectionChanged"/> event.
		/// </summary>
		private void OnCollectionChanged(EventArgs e)
		{
			CollectionChanged?.Invoke(this, e);
		}
		#endregion

		public PanelLayoutCollection() { }

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		public void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (UpdateStateChanged != null)
				{
					foreach (EventHandler del in UpdateStateChanged.GetInvocationList().Cast<EventHandler>())
					{
						UpdateStateChanged -= del;
					}
				}
				if (CollectionChanged != null)
				{
					foreach (EventHandler del in CollectionChanged.GetInvocationList().Cast<EventHandler>())
					{
						CollectionChanged -= del;
					}
				}
				// Disposing each layout also strips its UpdateStateChanged handlers, including
				// this collection's.
				foreach (PanelLayout view in views)
				{
					view.Dispose();
				}
				views.Clear();
			}
		}
		#region Properties

		///<summary>
		///        Indicates that data on the class has been changed and that it may need to be saved.
		///</summary>
		public bool UpdateRequired
		{
			get { return updateRequired; }
			set
			{
				if (updateRequired != value)
				{
					updateRequired = value; OnUpdateStateChanged(EventArgs.Empty);
				}
			}
		}

		///<summary>
		///        Reset the UpdateRequired flag.  Used by code that has just saved the data.
		///</summary>
		public void ResetUpdateRequired()
		{
			// The field is set directly, so resetting after a save raises no UpdateStateChanged.
			// Each layout is also reset without raising events.
			updateRequired = false;
			int ndx = views.Count;
			while (--ndx >= 0)
			{
				views[ndx].ResetUpdateRequired();
			}
		}

		/// <summary>
		///		Indexer.
		/// </summary>
		public PanelLayout this[int index]
		{
			get { return views[index]; }
		}

		#endregion

		#region IXmlReader

		public void AddFromXml(MlReader reader, string NodeName)
		{
			// Loading subscribes to change notifications but raises neither CollectionChanged nor
			// UpdateRequired, so a freshly read project is not marked changed.
			PanelLayout panelLayout = reader.ReadClassData<PanelLayout>(NodeName);
			panelLayout.UpdateStateChanged += DefaultView_UpdateStateChanged;
			views.Add(panelLayout);
		}

		private void DefaultView_UpdateStateChanged(object? sender, EventArgs e)
		{
			// Only a change to true is passed on. Resetting a single layout never clears the
			// collection's flag.
			PanelLayout? view = sender as PanelLayout;
			if (view != null)
				if (view.UpdateRequired)
				{
					UpdateRequired = true;
				}
		}
		#endregion

		#region IDSISerializer

		public void WriteXml(System.Xml.XmlWriter writer)
		{
			int ndx = 0;
			int max = views.Count;
			while(ndx < max)
			{
				views[ndx].WriteXml(writer);
				++ndx;
			}
		}

		public void Read(ProjectReader reader)
		{
			// Version 
			reader.ReadInt16();

			reader.ReadList(views);
			foreach (PanelLayout view in views)
				view.UpdateStateChanged += DefaultView_UpdateStateChanged;
		}

		/// <summary>
		///     Write the object to the project file (Binary writer)
		/// </summary>
		public int Write(ProjectWriter writer)
		{
			var length = 0;
			writer.Write(FILEVER);
			length += writer.WriteList(views);
			// 2 bytes for the version short plus the length that WriteList reports.
			return length + 2;
		}
		#endregion

		#region ICollection

		/// <summary>
		/// Gets or sets the number of elements that the collection can contain.
		/// </summary>
		public int Capacity
		{
			get { return views.Capacity; }

			// List throws ArgumentOutOfRangeException when Capacity is set below Count.
			set { views.Capacity = value; }
		}

		/// <summary>
		/// Gets the number of elements actually contained in the collection.
		/// </summary>
		public int Count
		{
			get { return views.Count; }
		}

		#endregion

		#region Methods

		/// <summary>
		///     Add a new PanelLayout to the collection
		/// </summary>
		public void Add(PanelLayout panelLayout)
		{
			Add(panelLayout, true);
		}

		/// <summary>
		///     Add a new PanelLayout to the collection
		/// </summary>
		/// <param name="notify">
		///     Notify listeners of collection changed event
		/// </param>
		public void Add(PanelLayout panelLayout, bool notify)
		{
			views.Add(panelLayout);
			panelLayout.UpdateStateChanged += new EventHandler(DefaultView_UpdateStateChanged);
			// With notify false, the layout is still watched for changes, but no CollectionChanged
			// is raised and the collection is not marked changed.
			if (notify)
			{
				OnCollectionChanged(EventArgs.Empty);
				UpdateRequired = true;
			}
		}

		/// <summary>
		///     Remove a PanelLayout from the collection
		/// </summary>
		public bool Remove(PanelLayout panelLayout)
		{
			// Listeners are notified and UpdateRequired is set even when the layout was not in the
			// list. Removing a handler that was never attached has no effect.
			bool rc = views.Remove(panelLayout);
			panelLayout.UpdateStateChanged -= DefaultView_UpdateStateChanged;
			OnCollectionChanged(EventArgs.Empty);
			UpdateRequired = true;
			return rc;
		}

		/// <summary>
		///     Remove a PanelLayout from the collection
		/// </summary>
		public void RemoveAt(int index)
		{
			// The layout is fetched before removal so its handler can be detached. An invalid
			// index throws before anything changes.
			PanelLayout panelLayout = views[index];
			views.RemoveAt(index);
			panelLayout.UpdateStateChanged -= DefaultView_UpdateStateChanged;
			OnCollectionChanged(EventArgs.Empty);
			UpdateRequired = true;
		}

		/// <summary>
		///     Finds a PanelLayout by its string identifier
		///     
		///     Returns NULL if PanelLayout was not found
		/// </summary>
		public PanelLayout? FindDefaultView(string name)
		{
			// Searches from the end, so with duplicate names the most recently added layout wins.
			// The comparison is ordinal and case-sensitive.
			int ndx = views.Count;
			while (--ndx >= 0)
			{
				if (views[ndx].Name == name) return views[ndx];
			}
			return null;
		}

		/// <summary>
		///     Finds the PanelLayout of a given PanelType
		///     
		///     Returns NULL if PanelLayout was not found
		/// </summary>
		public PanelLayout? FindDefaultView(PanelType panelType)
		{
			// None never matches, even when a layout has PanelType None. Otherwise the first
			// layout of that type is returned.
			if (panelType == PanelType.Unspecified) return null;
			return views.Find(view => view.PanelType == panelType);
		}

		/// <summary>
		///     Finds the PanelLayout matching the view in details
		///     
		///     Returns NULL if PanelLayout was not found
		/// </summary>
		public PanelLayout? FindDefaultView(ViewDetails details)
		{
			if (details.View == null) return null;
			return FindDefaultView(details.View.ViewType, details.ID, details.HierID);
		}

		/// <summary>
		///     Finds the PanelLayout matching the view type, ID and hierarchy ID
		///     
		///     Returns NULL if PanelLayout was not found
		/// </summary>
		public PanelLayout? FindDefaultView(ProjectViewType viewType, int ID, int hierID)
		{
			PanelLayout? view = null;
			switch (viewType)
			{
				// Design views match on HierID only; ID is ignored. The first match wins.
				case ProjectViewType.Design:
					foreach (PanelLayout panelView in views)
					{
						if ((panelView.PanelType == PanelType.DesignView) && (panelView.HierID == hierID))
						{
							view = panelView;
							break;
						}
					}
					break;
				// Image and PDF views both map to ImageView panels and need ID and HierID to
				// match. html and Unspecified never match.
				case ProjectViewType.Image:
				case ProjectViewType.PDF:
					foreach (PanelLayout panelView in views)
					{
						if ((panelView.PanelType == PanelType.ImageView) && (panelView.ID == ID) && (panelView.HierID == hierID))
						{
							view = panelView;
							break;
						}
					}
					break;
				case ProjectViewType.Unspecified:
				case ProjectViewType.html:
				default:
					break;
			}
			return view;
		}

		#region ICollection overrides

		/// <summary>
		///     Finds the DefaultView in the collection
		/// </summary>
		public int IndexOf(PanelLayout panelLayout)
		{
			return views.IndexOf(panelLayout);
		}

		/// <summary>
		///     Insert a DefaultView into the collection at index
		/// </summary>
		public void Insert(int index, PanelLayout panelLayout)
		{
			views.Insert(index, panelLayout);
			panelLayout.UpdateStateChanged += DefaultView_UpdateStateChanged;
			OnCollectionChanged(EventArgs.Empty);
			UpdateRequired = true;
		}


		/// <summary>
		/// Returns an enumerator that can iterate through the collection.
		/// </summary>
		public IEnumerator<PanelLayout> GetEnumerator()
		{
			return views.GetEnumerator();
		}

		/// <summary>
		/// Returns an enumerator that can iterate through the collection.
		/// </summary>
		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return views.GetEnumerator();
		}


		/// <summary>
		/// Remove all panel layouts from the collection
		/// </summary>
		public void Clear()
		{
			// Disposing a layout also removes any other subscribers it had, not just this
			// collection.
			foreach (var element in views)
			{
				element.UpdateStateChanged -= DefaultView_UpdateStateChanged;
				element.Dispose();
			}
			views.Clear();
			OnCollectionChanged(EventArgs.Empty);
			// UpdateStateChanged is raised without changing UpdateRequired, so listeners must read
			// the flag themselves.
			OnUpdateStateChanged(EventArgs.Empty);
		}

		#endregion
		#endregion
	}
}
