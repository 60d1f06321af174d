/*
 * Keeps one referenced document (file name, display name, document type, link flag and ID)
 * together with the design references that point into it, and keeps a change flag and events in
 * step with edits. Property setters, adds and removals set UpdateRequired and raise
 * ReferenceChanged with the old and new value. The same events are raised when a child
 * DesignReference reports a change, because every child is hooked to Item_UpdateStateChanged and
 * NewReference_DesignReferenceChanged. The object can be loaded from binary (Read) or from XML
 * (InitializeReader, then Import once per child node) and written back with Write or WriteXml.
 * Lookups match a selected project object to a child by its eXpress IDs and hierarchy string.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using EVRALIX.Project.Design;
using EVRALIX.Project.Text;
using EVRALIX.Project.Tests;
using EVRALIX.Serialization;
using EVRALIX.Utility;
using EVRALIX.Xml;

namespace EVRALIX.Project.References
{
	public class DocumentReference : IDSISerializer, IXmlReaderPreProcess, IDisposable, IEnumerable, INameChanged
    {
		/// <summary>
		/// Stays -1 unless the constructor, the ID setter or the XML "ID" attribute sets it; the
		/// binary Read path never touches it.
		/// </summary>
		private int _id = -1;
		private string filename = string.Empty;
		private bool isLink = false;
		private string name = string.Empty;
		private string doctype = string.Empty;
		/// <summary>
		/// Each entry in this list has its DocumentReference pointing back here and both change
		/// handlers hooked; every add path sets this up and every remove path undoes it.
		/// </summary>
		private readonly List<DesignReference> list = new List<DesignReference>();
		private bool updateRequired;

		/// <summary>
		/// Written first by Write; Read consumes the value and discards it.
		/// </summary>
		private static readonly short FILEVER = 100;

		public event EventHandler UpdateStateChanged;
		private void OnUpdateStateChanged(EventArgs e)
		{
			UpdateStateChanged?.Invoke(this, e);
		}

		public event EventHandler NameChanged;
		private void OnReferenceNameChanged(EventArgs e)
		{
			NameChanged?.Invoke(this, e);
		}

		public event ReferenceChangedHandler ReferenceChanged;
		private void OnReferenceChanged(ReferenceChangedArgs e)
		{
			ReferenceChanged?.Invoke(this, e);
		}

		public event EventHandler DesignReferencesChanged;
		private void OnDesignReferencesChanged(EventArgs e)
		{
			DesignReferencesChanged?.Invoke(this, e);
		}

		public event EventHandler CollectionChanged;
		private void OnCollectionChanged(EventArgs e)
		{
			CollectionChanged?.Invoke(this, e);
		}

		/// <summary>
		/// ID and IsLink only set UpdateRequired; unlike Filename, Name and DocumentType they raise
		/// no ReferenceChanged.
		/// </summary>
		public int ID
		{
			get => _id;
			set
			{
				if (_id != value)
				{
					_id = value;
					UpdateRequired = true;
				}
			}
		}

		public bool IsLink
		{
			get => isLink;
			set
			{
				if (isLink != value)
				{
					isLink = value;
					UpdateRequired = true;
				}
			}
		}

		public string Filename
		{
			get => filename;
			set
			{
				if (filename != value)
				{
					var oldFile = filename;
					filename = value;
					UpdateRequired = true;
					// Raised after the field is assigned, so handlers reading Filename already see
					// the new value; the args carry the old and new file names.
					OnReferenceChanged(new ReferenceChangedArgs(ReferenceChangeType.File, this, default, oldFile, value));
				}
			}
		}

		public string Name
		{
			get => name;
			set
			{
				if (name != value)
				{
					var oldName = name;
					name = value;
					UpdateRequired = true;
					// NameChanged fires before ReferenceChanged, so INameChanged listeners are
					// told first.
					OnReferenceNameChanged(EventArgs.Empty);
					OnReferenceChanged(new ReferenceChangedArgs(ReferenceChangeType.Name, this, default, oldName, value));
				}
			}
		}

		public string DocumentType
		{
			get => doctype;
			set
			{
				if (doctype != value)
				{
					var oldDoc = doctype;
					doctype = value;
					UpdateRequired = true;
					OnReferenceChanged(new ReferenceChangedArgs(ReferenceChangeType.Type, this, default, oldDoc, value));
				}
			}
		}

		public bool UpdateRequired
		{
			get => updateRequired;

			set
			{
				// Raises UpdateStateChanged on every assignment, even when the value is unchanged
				// or false.
				updateRequired = value;
				OnUpdateStateChanged(EventArgs.Empty);
			}
		}

		public void ResetUpdateRequired()
		{
			// Clears the flag without raising UpdateStateChanged, so listeners are not told of the
			// reset.
			updateRequired = false;
		}

		/// <summary>
		/// Out-of-range indexes throw ArgumentOutOfRangeException from the underlying list.
		/// </summary>
		public DesignReference this[int index] => list[index];

		public int Capacity
		{
			get => list.Capacity;
			set => list.Capacity = value;
		}

		public int Count => list.Count;

		public DocumentReference(int id, bool isLink, string filename, string name, string docType)
		{
			// Fields are assigned directly, so no events fire and UpdateRequired stays false.
			_id = id;
			this.isLink = isLink;
			this.filename = filename;
			this.name = name;
			this.doctype = docType;
		}

		public DocumentReference()
		{
		}

		/// <summary>
		/// The field order must mirror Write: version, link flag, file name, name, type, child
		/// count, children. Null children are skipped, so Count can end up lower than the stored
		/// count. No events fire and UpdateRequired is left alone.
		/// </summary>
		public void Read(ProjectReader reader)
		{
			// fileVersion
			reader.ReadInt16();

			isLink = reader.ReadBoolean();
			filename = reader.ReadString();
			name = reader.ReadString();
			doctype = reader.ReadString();

			//Get the Number of Objects in collection
			int objCount = reader.ReadInt32();

			for (int i = 0; i < objCount; ++i)
			{
				var obj = reader.ReadObject<DesignReference>();
				if (obj != null)
				{
					obj.DocumentReference = this;
					obj.UpdateStateChanged += Item_UpdateStateChanged;
					obj.DesignReferenceChanged += NewReference_DesignReferenceChanged;
					list.Add(obj);
				}
			}
		}

		/// <summary>
		/// Returns the byte count from the string and child writes plus the fixed-size fields; the
		/// ID is not part of the binary form.
		/// </summary>
		public int Write(ProjectWriter writer)
		{
			writer.Write(FILEVER);

			writer.Write(isLink);
			int count = writer.WriteString(filename);
			count += writer.WriteString(name);
			count += writer.WriteString(doctype);
			int listLength = list.Count;
			writer.Write(listLength);

			for (int i = 0; i < listLength; ++i)
			{
				count += writer.WriteObject(list[i]);
			}

			// Adds 7 for the directly written short version (2), bool (1) and int count (4) to the
			// lengths returned by the string and child writes.
			return 7 + count;
		}

		public void InitializeReader(MlReader reader)
		{
			// The ID comes from an attribute on the element itself, so it is read before any child
			// node reaches Import.
			_id = reader.ReadAttributeIntValue("ID");
		}

		/// <summary>
		/// Returns true when the node name is one that WriteXml produces and false otherwise. A
		/// false result leaves the node for the caller to deal with. A missing text value is stored
		/// as an empty string, so these fields are not left null.
		/// </summary>
		public bool Import(MlReader reader, string NodeName)
		{
			if (NodeName.Equals("IsLink"))
			{
				isLink = reader.ReadBooleanNodeValue(NodeName);
			}
			else if (NodeName.Equals("Filename"))
			{
				filename = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
			}
			else if (NodeName.Equals("Name"))
			{
				name = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
			}
			else if (NodeName.Equals("Document_Type"))
			{
				doctype = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
			}
			else if (NodeName.Equals("DesignReference"))
			{
				// Children are wired up the same way as in Read, but without that path's null
				// check.
				var obj = reader.ReadClassData<DesignReference>(NodeName);
				obj.UpdateStateChanged += Item_UpdateStateChanged;
				obj.DesignReferenceChanged += NewReference_DesignReferenceChanged;
				obj.DocumentReference = this;
				list.Add(obj);
			}
			else
			{
				return false;
			}

			return true;
		}

		private void NewReference_DesignReferenceChanged(object sender, EventArgs e)
		{
			OnDesignReferencesChanged(e);
		}

		public void WriteXml(System.Xml.XmlWriter writer)
		{
			writer.WriteStartElement("DocumentReference");
			writer.WriteAttributeString("ID", _id.ToString());
			// bool.ToString writes "True" or "False".
			writer.WriteElementString("IsLink", isLink.ToString());
			writer.WriteElementString("Filename", filename);
			writer.WriteElementString("Name", name);
			writer.WriteElementString("Document_Type", doctype);

			foreach (var obj in list)
			{
				obj.WriteXml(writer);
			}
			writer.WriteEndElement();
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Removes every subscriber from the four events. Then, going from last to first, it
		/// unhooks this object's handlers from each child and disposes that child. The list is
		/// cleared last.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (disposing)
				{
					if (UpdateStateChanged != default)
					{
						foreach (var item in UpdateStateChanged.GetInvocationList().Cast<EventHandler>())
						{
							UpdateStateChanged -= item;
						}
					}

					if (NameChanged != default)
					{
						foreach (var item in NameChanged.GetInvocationList().Cast<EventHandler>())
						{
							NameChanged -= item;
						}
					}

					if (DesignReferencesChanged != default)
					{
						foreach (var item in DesignReferencesChanged.GetInvocationList().Cast<EventHandler>())
						{
							DesignReferencesChanged -= item;
						}
					}

					if (ReferenceChanged != default)
					{
						foreach (var item in ReferenceChanged.GetInvocationList().Cast<ReferenceChangedHandler>())
						{
							ReferenceChanged -= item;
						}
					}

					int count = list.Count;
					while (--count >= 0)
					{
						var reference = list[count];
						reference.UpdateStateChanged -= Item_UpdateStateChanged;
						reference.DesignReferenceChanged -= NewReference_DesignReferenceChanged;
						reference.Dispose();
					}
					list.Clear();
				}
			}
		}

		/// <summary>
		/// Returns the first child that matches, or null. ProjectData never matches. An Item
		/// matches on eXpress_ID plus Hier_Ext_ItemID. An ItemObject matches on its own ID against
		/// eXpress_Object_ID and on its parent's ID and hierarchy. A Test matches on its
		/// procedure's Ext_ID. For example, an ItemObject with ID 7 under parent 42 with hierarchy
		/// "A" matches only a child with eXpress_Object_ID 7, eXpress_ID 42 and Hier_Ext_ItemID
		/// "A".
		/// </summary>
		public DesignReference GetReferenceForObject(object selectedObject)
		{
			if (!(selectedObject is ProjectData))
			{
				IItemObject iitem = selectedObject as IItemObject;
				if (iitem != default)
				{
					if (iitem is Item item)
					{
						int itemExtID = item.eXpressID;
						string itemHier = item.Hier_Ext_ID;

						foreach (DesignReference dr in list)
						{
							if (dr.eXpress_ID == itemExtID && itemHier == dr.Hier_Ext_ItemID)
							{
								return dr;
							}
						}
					}
					else if (iitem is ItemObject itemObj)
					{
						int itemExtObjID = itemObj.eXpressID;
						// Without a parent item the lookup uses 0 and "", so it can only match
						// children that carry those values.
						int itemParentExtID = itemObj.ParentItem?.eXpressID ?? 0;
						string itemParentHier = itemObj.ParentItem?.Hier_Ext_ID ?? "";

						foreach (DesignReference dr in list)
						{
							if (dr.eXpress_Object_ID == itemExtObjID && dr.eXpress_ID == itemParentExtID && dr.Hier_Ext_ItemID == itemParentHier)
							{
								return dr;
							}
						}
					}
				}
				else if (selectedObject is Test test)
				{
					// A test with no procedure searches for eXpress_ID 0.
					int procExtID = test.Procedure?.Ext_ID ?? 0;
					foreach (DesignReference dr in list)
					{
						if (dr.eXpress_ID == procExtID)
						{
							return dr;
						}
					}
				}
            }

			return default;
		}

		public IEnumerator GetEnumerator()
		{
			return list.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return list.GetEnumerator();
		}

		public void AddDesignReference(object selectedObject, string name, string pageTopic)
		{
			// This overload always notifies.
			AddDesignReference(selectedObject, name, pageTopic, true);
		}

		/// <summary>
		/// With notify false the child is added and hooked silently, and UpdateRequired is not
		/// touched. With notify true, UpdateStateChanged fires twice: once from the explicit call
		/// and once from the UpdateRequired setter. AddDesignLink then reports the new child, with
		/// name as the new value.
		/// </summary>
		public void AddDesignReference(object selectedObject, string name, string pageTopic, bool notify)
		{
			var newReference = new DesignReference(this, selectedObject, name, pageTopic);
			list.Add(newReference);
			newReference.DocumentReference = this;
			newReference.UpdateStateChanged += Item_UpdateStateChanged;
			newReference.DesignReferenceChanged += NewReference_DesignReferenceChanged;

			if (notify)
			{
				OnUpdateStateChanged(EventArgs.Empty);
				UpdateRequired = true;
				OnDesignReferencesChanged(EventArgs.Empty);
				OnCollectionChanged(EventArgs.Empty);
				OnReferenceChanged(new ReferenceChangedArgs(ReferenceChangeType.AddDesignLink, this, newReference, string.Empty, name));
			}
		}

		private void Item_UpdateStateChanged(object sender, System.EventArgs e)
		{
			// A child's change marks this whole document reference as needing an update, and the
			// setter passes that on to its listeners.
			UpdateRequired = true;
		}

		public bool Remove(DesignReference reference)
		{
			// For a null or absent reference List.Remove returns false, and nothing else happens.
			bool result = list.Remove(reference);
			if ((reference != default) && result)
			{
				// The child is detached and disposed before the events fire. The RemoveDesignLink
				// args still carry the child and its ReferenceName.
				reference.DocumentReference = default;
				reference.UpdateStateChanged -= Item_UpdateStateChanged;
				reference.DesignReferenceChanged -= NewReference_DesignReferenceChanged;
				reference.Dispose();
				OnUpdateStateChanged(EventArgs.Empty);
				UpdateRequired = true;
				OnDesignReferencesChanged(EventArgs.Empty);
				OnCollectionChanged(EventArgs.Empty);
				OnReferenceChanged(new ReferenceChangedArgs(ReferenceChangeType.RemoveDesignLink, this, reference, string.Empty, reference.ReferenceName));
			}
			return result;
		}

		public void RemoveAt(int index)
		{
			// An out-of-range index returns silently instead of throwing.
			if ((index < 0) || (index >= list.Count))
			{
				return;
			}

			var reference = list[index];
			list.RemoveAt(index);
			reference.DocumentReference = default;
			reference.UpdateStateChanged -= Item_UpdateStateChanged;
			reference.DesignReferenceChanged -= NewReference_DesignReferenceChanged;
			reference.Dispose();
			OnUpdateStateChanged(EventArgs.Empty);
			UpdateRequired = true;
			OnDesignReferencesChanged(EventArgs.Empty);
			OnCollectionChanged(EventArgs.Empty);
			OnReferenceChanged(new ReferenceChangedArgs(ReferenceChangeType.RemoveDesignLink, this, reference, string.Empty, reference.ReferenceName));
		}

		/// <summary>
		/// Sorts in place by ObjectName using StringUtil.PartialCompare; it raises no events and
		/// does not set UpdateRequired.
		/// </summary>
		public void Sort()
		{
			list.Sort(CompareDesignReference);
		}

		private int CompareDesignReference(DesignReference dr1, DesignReference dr2)
		{
			return StringUtil.PartialCompare(dr1.ObjectName, dr2.ObjectName);
		}

		/// <summary>
		/// Open the referenced file with the PdfLauncher. A file that is not a link
		/// is taken relative to the root directory. Errors are ignored.
		/// </summary>
		public void OpenReference(string rootDirectory)
		{
			string fullRef = filename;

			if (!isLink)
			{
				// If filename is already rooted, Path.Combine returns it unchanged and
				// rootDirectory is ignored.
				fullRef = Path.Combine(rootDirectory, fullRef);
			}

			try
			{
				Utility.PdfLauncher.OpenFile(fullRef);
			}
			catch (Exception) { }
		}

		public override string ToString()
		{
			return Name;
		}

		public StreamType GetDocumentStreamType()
		{
			// An empty or whitespace file name gives StreamType.All.
			if (string.IsNullOrWhiteSpace(Filename))
			{
				return StreamType.All;
			}

			// The extension is lowercased first, so "Spec.DOCX" gives ".docx" and maps to
			// WordprocessingML. Any extension not listed below falls through to All.
			string ext = Path.GetExtension(Filename).ToLower();

			if (ext.Equals(".pdf"))
			{
				return StreamType.AdobePDF;
			}

			if (ext.Equals(".doc"))
			{
				return StreamType.MSWord;
			}

			if (ext.Equals(".docx"))
			{
				return StreamType.WordprocessingML;
			}

			if (ext.Equals(".rtf"))
			{
				return StreamType.RichTextFormat;
			}

			if (ext.Equals(".html") || ext.Equals(".htm"))
			{
				return StreamType.HTMLFormat;
			}

			if (ext.Equals(".txt"))
			{
				return StreamType.PlainText;
			}

			if (ext.Equals(".tx"))
			{
				return StreamType.InternalFormat;
			}

			return StreamType.All;
		}
	}
}
