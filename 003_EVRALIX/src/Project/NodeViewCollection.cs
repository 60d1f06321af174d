using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using EVRALIX.Serialization;
using EVRALIX.Xml;

namespace EVRALIX.Project
{
	/// <summary>Collection of node views.</summary>
	public sealed class NodeViewCollection : IDSISerializer, IEnumerable<NodeView>, IDisposable
	{
		/// <summary>
		/// Written first by Write; Read consumes it but ignores the value.
		/// </summary>
		private static readonly short FILEVER = 100;

		/// <summary>Event fired when the update state changes.</summary>
		public event System.EventHandler UpdateStateChanged;
		/// <summary>Raises the change event.</summary>
		/// <param name="e">The event arguments.</param>
		private void OnUpdateStateChanged(EventArgs e)
		{
			UpdateStateChanged?.Invoke(this, e);
		}
		/// <summary>Event fired when the collection changes.</summary>
		public event System.EventHandler CollectionChanged;
		/// <summary>Raises the change event.</summary>
		/// <param name="e">The event arguments.</param>
		private void OnCollectionChanged(EventArgs e)
		{
			CollectionChanged?.Invoke(this, e);
		}
		/// <summary>Initializes a new instance of the <see cref="NodeViewCollection"/> class.</summary>
		public NodeViewCollection() { }
		#region Dispose of Object
		/// <summary>Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.</summary>
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
		/// <summary>Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.</summary>
		/// <param name="disposing">A value indicating whether or not the object is disposing.</param>
		public void Dispose(bool disposing)
		{
			// Clears both events' subscribers, then disposes each view, which drops the views' own
			// subscribers including this collection's handler, then empties the list.
			if(disposing)
			{
				if(UpdateStateChanged != null)
				{
					foreach(System.EventHandler d in UpdateStateChanged.GetInvocationList().Cast<System.EventHandler>())
					{
						UpdateStateChanged -= d;
					}
				}
				if(CollectionChanged != null)
				{
					foreach(System.EventHandler d in CollectionChanged.GetInvocationList().Cast<System.EventHandler>())
					{
						CollectionChanged -= d;
					}
				}
				foreach(NodeView view in views)
				{
					view.Dispose();
				}
				views.Clear();
			}
		}
		#endregion
		private readonly List<NodeView> views = [];
		/// <summary>Gets the NodeView at the specified index.</summary>
		/// <param name="index">The desired index within the collection.</param>
		/// <returns>The NodeView in the collection at the desired index.</returns>
		public NodeView this[int index]
		{
			get => views[index];
		}
		/// <summary>Reads the node view data in from the specified XML reader.</summary>
		/// <param name="reader">The reader to read from.</param>
		/// <param name="NodeName">The XML Nodename.</param>
		public void AddFromXml(MlReader reader, string NodeName)
		{
			// Added without notification, so loading from XML neither raises CollectionChanged nor
			// sets UpdateRequired; the view is still subscribed, so later edits do.
			NodeView view = reader.ReadClassData<NodeView>(NodeName);
			view.ResetUpdateRequired();
			Add(view, false);
		}
		/// <summary>
		/// A view flagging itself sets the collection's flag; since each flag raises only on a
		/// change, repeated edits before a reset produce one notification.
		/// </summary>
		private void NodeView_UpdateStateChanged(object sender, EventArgs e)
		{
			UpdateRequired = true;
		}
		/// <summary>Writes the node view object out to an XML file.</summary>
		/// <param name="writer">The XML writer.</param>
		public void WriteXml(System.Xml.XmlWriter writer)
		{
			int iCount = views.Count;
			for(int i = 0; i < iCount; ++i)
			{
				views[i].WriteXml(writer);
			}
		}
		/// <summary>Reads the object in from the specified reader.</summary>
		/// <param name="reader">The reader to read from.</param>
		public void Read(EVRALIX.Serialization.ProjectReader reader)
		{
			reader.ReadInt16();//internal version number
			// The list layout must match what WriteList produces in Write.
			reader.ReadList(views);
			foreach(NodeView view in views)
			{
				view.UpdateStateChanged -= NodeView_UpdateStateChanged;
				view.UpdateStateChanged += NodeView_UpdateStateChanged;
			}
		}
		/// <summary>Writes the object out to the specified writer.</summary>
		/// <param name="writer">The writer to write out to.</param>
		/// <returns>The number of bytes written.</returns>
		public int Write(EVRALIX.Serialization.ProjectWriter writer)
		{
			int countWriter = 0;
			writer.Write(FILEVER);
			countWriter += writer.WriteList(views);
			// Two bytes for the version plus what WriteList reports.
			return 2 + countWriter;
		}
		/// <summary>Gets or sets the number of node views that the collection can store.</summary>
		public int Capacity
		{
			get => views.Capacity;
			// List semantics apply: a value below Count throws ArgumentOutOfRangeException.
			set => views.Capacity = value;
		}
		/// <summary>Gets a value indicating the count of node views within the collection.</summary>
		public int Count
		{
			get => views.Count;
		}
		/// <summary>Adds a new NodeView to the collection.</summary>
		/// <param name="NodeView">The new NodeView to add.</param>
		public void Add(NodeView NodeView)
		{
			// The public overload always notifies listeners and flags an update.
			Add(NodeView, true);
		}
		/// <summary>Adds a new NodeView to the collection.</summary>
		/// <param name="NodeView">The NodeView to add.</param>
		/// <param name="notify">A value indicating whether or not listeners are notified.</param>
		public void Add(NodeView NodeView, bool notify)
		{
			views.Add(NodeView);
			// This subscription is what lets edits inside the view reach UpdateRequired.
			NodeView.UpdateStateChanged += NodeView_UpdateStateChanged;
			if(notify)
			{
				OnCollectionChanged(EventArgs.Empty);
				UpdateRequired = true;
			}
		}
		/// <summary>Removes the first occurrence of a specific object from the System.Collections.Generic.List<T> collection.</summary>
		/// <param name="NodeView">The object to remove from the List<T>. The value can be null for reference types.</param>
		/// <returns>A value indicating whether or not the object was removed.</returns>
		public bool Remove(NodeView NodeView)
		{
			bool b = views.Remove(NodeView);
			NodeView.UpdateStateChanged -= NodeView_UpdateStateChanged;
			OnCollectionChanged(EventArgs.Empty);
			UpdateRequired = true;
			return b;
		}
		/// <summary>Removes the node view at the specified index of the System.Collections.Generic.List<T> collection.</summary>
		/// <param name="index">The zero-based index of the item to remove.</param>
		public void RemoveAt(int index)
		{
			// Fetched before removal so its handler can be detached; a bad index throws here
			// before anything changes.
			NodeView view = views[index];
			views.RemoveAt(index);
			view.UpdateStateChanged -= NodeView_UpdateStateChanged;
			OnCollectionChanged(EventArgs.Empty);
			UpdateRequired = true;
		}
		/// <summary>Finds the node view with the desired IDs.</summary>
		/// <param name="strategyID">The strategy's ID.</param>
		/// <param name="procedureID">The procedure's ID.</param>
		/// <returns>The requested node view, or null if not found.</returns>
		public NodeView? FindNodeViewByProcedure(int strategyID, int procedureID)
		{
			// Searches from the end, so when several views share the same pair, the one with the
			// highest index is returned.
			for(int i = views.Count; --i >= 0; )
			{
				if((views[i].Strategy_ID == strategyID) &&
					(views[i].Procedure_ID == procedureID))
				{
					return views[i];
				}
			}
			return null;
		}
		/// <summary>Searches for the specified NodeView and returns the zero-based index of the first occurrence within the entire System.Collections.Generic.List<T>.</summary>
		/// <param name="NodeView">The NodeView to locate in the List<T>. The value can be null for reference types.</param>
		/// <returns>The zero-based index of the first occurrence of item within the entire System.Collections.Generic.List<T>, if found; otherwise –1.</returns>
		public int IndexOf(NodeView NodeView)
		{
			return views.IndexOf(NodeView);
		}
		/// <summary>Inserts an element into the System.Collections.Generic.List<T> at the specified index.</summary>
		/// <param name="index">The zero-based index at which item should be inserted.</param>
		/// <param name="NodeView">The NodeView to insert. The value can be null for reference types.</param>
		public void Insert(int index, NodeView NodeView)
		{
			views.Insert(index, NodeView);
			NodeView.UpdateStateChanged += NodeView_UpdateStateChanged;
			OnCollectionChanged(EventArgs.Empty);
			UpdateRequired = true;
		}
		/// <summary>Returns an enumerator that iterates through the collection.</summary>
		public IEnumerator<NodeView> GetEnumerator()
		{
			// Enumerates the underlying list, so adding or removing during iteration throws
			// InvalidOperationException.
			return ((IEnumerable<NodeView>)views).GetEnumerator();
		}
		/// <summary>Returns an enumerator that iterates through a collection.</summary>
		/// <returns>An IEnumerator object that can be used to iterate through the collection.</returns>
		IEnumerator IEnumerable.GetEnumerator()
		{
			return ((IEnumerable)views).GetEnumerator();
		}
		/// <summary>The update required flag.</summary>
		private bool updateRequired = false;
		/// <summary>The property to check if an update is needed in the UI.</summary>
		[Browsable(false)]
		public bool UpdateRequired
		{
			get => updateRequired;

			set
			{
				if(updateRequired != value)
				{
					updateRequired = value;
					OnUpdateStateChanged(EventArgs.Empty);
				}
			}
		}
		/// <summary>Resets the update state flag to false.</summary>
		public void ResetUpdateRequired()
		{
			// The field is cleared directly, so no event fires. Each view is reset too; a view
			// left flagged would never raise again, and its later edits would not reach this
			// collection.
			updateRequired = false;
			int iCount = views.Count;
			while(--iCount >= 0)
			{
				views[iCount].ResetUpdateRequired();
			}
		}
	}
}
