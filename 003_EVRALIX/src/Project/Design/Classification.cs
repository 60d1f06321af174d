using System;
using System.Collections.Generic;
using System.Linq;
using EVRALIX.Project.Text;
using System.Xml;
using EVRALIX.Xml;
using System.Diagnostics.CodeAnalysis;
using EVRALIX.Collections;

namespace EVRALIX.Project.Design
{
	/// <summary>
	/// The main classification items.  This class contains a generic list of
	/// items, and some simple custom structures to describe the list.
	/// </summary>
	public class Classification : IXmlReader, IDisposable, INameChanged
	{
		/// <summary>
		/// Text name of the classification.
		/// </summary>
		private string _name = string.Empty;

		/// <summary>
		/// Text description of the classification.
		/// </summary>
		private string _description = string.Empty;

		/// <summary>
		/// The unique ID of the classification.
		/// </summary>
		private int _id;

		/// <summary>
		/// Format of the Classification. This will
		/// be explicit list or by attribute.
		/// </summary>
		private ClassificationDefinedBy _definedBy;

		/// <summary>
		/// If the format is by attribute, define the
		/// attribute.
		/// </summary>
		private string _attributeName = string.Empty;

		/// <summary>
		/// The type associated with the classification.  For example items or 
		/// test points.
		/// </summary>
		private ClassificationItemType _itemType;

		/// <summary>
		/// A sorted collection of the identifiers of child items.  This list
		/// reflects the "defined by" type above.
		/// </summary>
		private readonly SortedIntList _classificationItemIDs = new SortedIntList();

		/// <summary>
		/// Summary information about a list of child classifications.
		/// </summary>
		public ClassificationItemDisplayCollection ChildItems { get; private set; } = new ClassificationItemDisplayCollection();

		/// <summary>
		/// Event signalled whenever when a simple property has changed.
		/// </summary>
		public event EventHandler UpdateStateChanged;

		/// <summary>
		/// True when the save button needs to be enabled.
		/// </summary>
		private bool updateRequired;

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
		/// Event fired off when the name changes.  This allows the collection
		/// enumerator to preserve order based on the name.
		/// </summary>
		public event EventHandler NameChanged;

		/// <summary>
		/// Notifies the owning collection object that the name of this object
		/// has changed, so the collection can resort the items if required.
		/// </summary>
		/// <param name="e">
		/// Standard event argument that is always ::Empty::.
		/// </param>
		private void OnNameChanged(EventArgs e)
		{
			NameChanged?.Invoke(this, e);
		}

		/// <summary>
		/// Gets or sets the ID of the classification.
		/// </summary>
		public int ID
		{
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
		/// Gets or sets the name of the classification.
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
				// UpdateRequired is raised before NameChanged, so save-state listeners see the
				// change before owners re-sort by name.
				UpdateRequired = true;

				//	Also signal that the name has changed, since this will
				//	change the sorted order of the item.
				OnNameChanged(EventArgs.Empty);
			}
		}

		/// <summary>
		/// Gets or sets the description of the classification.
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
		/// Specifies the rule the user has chosen to associate items with 
		/// this classification.  This will determine how we will choose the 
		/// associated items to place into the list.
		/// </summary>
		public ClassificationDefinedBy DefinedBy
		{
			get { return _definedBy; }
			set
			{
				//	If the value hasn't changed, then do nothing.
				if (_definedBy == value)
				{
					return;
				}

				//	Update the defined by type and signal change.
				_definedBy = value;
				UpdateRequired = true;
			}
		}

		/// <summary>
		/// Gets or sets the attribute name is the user has specified that this 
		/// classification will be defined by a list of items in which the 
		/// attribute exists.
		/// </summary>
		public string AttributeName
		{
			get { return _attributeName; }
			set
			{
				//	If the value hasn't changed, then do nothing.
				if (_attributeName == value)
				{
					return;
				}

				//	Update the internal name and signal change.
				_attributeName = value;
				UpdateRequired = true;
			}
		}

		/// <summary>
		/// Specifies the type of items that are associated with this
		/// classification.
		/// </summary>
		public ClassificationItemType ItemType
		{
			get { return _itemType; }
			set
			{
				//	If the value hasn't changed, then do nothing.
				if (_itemType == value)
				{
					return;
				}

				//	Update the item type and signal change.
				_itemType = value;
				UpdateRequired = true;
			}
		}

		/// <summary>
		/// List of identifiers of child items.  This list reflects the
		/// "defined by" type.  If the classification is explicitly defined,
		/// then the collection contains ID numbers of the items and their
		/// relationship with this classification.
		/// </summary>
		public SortedIntList ClassificationItemIDs => _classificationItemIDs;

		/// <summary>
		/// Creates a new uninitialized Classification.
		/// </summary>
		public Classification()
		{
		}

		/// <summary>
		/// Creates basic classification information used in the save logic.
		/// </summary>
		internal Classification(int id, string name, string description, ClassificationItemType itemType)
		{
			// Fields are set directly, so a new classification starts with UpdateRequired false
			// and raises nothing. The collection's Add marks the save state instead.
			_id = id;
			_name = name;
			_description = description;
			// Classifications built by this constructor are always explicit lists.
			_definedBy = ClassificationDefinedBy.ExplicitlyDefined;
			_itemType = itemType;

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
				// Raises UpdateStateChanged only on a real change. ResetUpdateRequired clears the
				// field without raising it.
				if (updateRequired != value)
				{
					updateRequired = value;
					OnUpdateStateChanged(EventArgs.Empty);
				}
			}
		}

		/// <summary>
		/// Resets the updated required.
		/// </summary>
		public void ResetUpdateRequired() { updateRequired = false; }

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
					if (UpdateStateChanged != null)
					{
						// GetInvocationList returns a copy, so handlers can be removed during the
						// loop.
						foreach (EventHandler handler in UpdateStateChanged.GetInvocationList().Cast<EventHandler>())
						{
							UpdateStateChanged -= handler;
						}
					}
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
		/// Imports data into the classification.
		/// </summary>
		/// <returns>True if successful.</returns>
		public bool Import(MlReader reader, string NodeName)
		{
			if (NodeName.Equals("ID"))
			{
				// Import writes fields directly, so loading raises neither UpdateStateChanged nor
				// NameChanged.
				_id = reader.ReadIntNodeValue(NodeName);
			}
			else if (NodeName.Equals("Name"))
			{
				// A missing value becomes an empty string, so loading never leaves Name null.
				_name = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
			}
			else if (NodeName.Equals("Description"))
			{
				_description = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
			}
			else if (NodeName.Equals("DefinedBy"))
			{
				// An unrecognised value leaves _definedBy unchanged.
				if (ClassificationDefinedByClass.TryParseString(reader.ReadTextNodeValue(NodeName) ?? string.Empty, out ClassificationDefinedBy temp))
				{
					_definedBy = temp;
				}
			}
			else if (NodeName.Equals("AttributeName"))
			{
				_attributeName = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
			}
			else if (NodeName.Equals("ItemType"))
			{
				if (ClassificationItemTypeClass.TryParseXmlString(reader.ReadTextNodeValue(NodeName) ?? string.Empty, out ClassificationItemType temp))
				{
					_itemType = temp;
				}
			}
			else if (NodeName.Equals("ItemID"))
			{
				// Each ItemID element adds one ID, and repeated elements build up the list.
				_classificationItemIDs.Add(reader.ReadIntNodeValue(NodeName));
			}
			else
				return false;

			return true;
		}

		/// <summary>
		/// Writes this classification element to the XML output destination.
		/// </summary>
		/// <param name="writer">
		/// The destination output.
		/// </param>
		public void WriteXml(XmlWriter writer)
		{
			//	Start the element.
			writer.WriteStartElement("ItemClassification");

			//	Write out the ID and Name string.
			writer.WriteElementString("ID", _id.ToString());
			// Name is always written, even when empty. Description is dropped when blank and
			// reloads as an empty string.
			writer.WriteElementString("Name", _name);

			//	If the description string exists, write that out as well.
			if (!string.IsNullOrWhiteSpace(_description))
			{
				writer.WriteElementString("Description", _description);
			}

			//	Write out the attribute name if the classification is defined by
			//	that attribute.
			if (_definedBy == ClassificationDefinedBy.DefinedByAttribute)
			{
				// DefinedBy is written only for DefinedByAttribute. Otherwise the element is
				// absent, and a fresh instance reloads with default(ClassificationDefinedBy).
				writer.WriteElementString("DefinedBy", _definedBy.ToXmlString());
				writer.WriteElementString("AttributeName", _attributeName);
			}

			//	Write out the item type.
			writer.WriteElementString("ItemType", _itemType.ToXmlString());

			//	Write out each item ID.
			foreach (int id in _classificationItemIDs)
			{
				//	Write out the item identifiers.
				writer.WriteElementString("ItemID", id.ToString());
			}

			//	Close the element.
			writer.WriteEndElement();
		}

		/// <summary>
		/// Note that this method should only be called for classifications that
		/// are not defined by attributes, since we only want to renormalize the
		/// indexes added by the explicit users.
		/// </summary>
		public void NormalizeDisplay()
		{
			//	Normalize the child items first.
			ChildItems.NormalizeIndex();
			// Children normalize only after this level's indexes are renumbered.
			foreach (ClassificationItem child in ChildItems)
			{
				child.NormalizeDisplay();
			}
		}
	}
}
