using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Xml;
using EVRALIX.Serialization;
using EVRALIX.Xml;

namespace EVRALIX.Project.Design
{
	/// <summary>
	/// Defines an alternate replacement part number.
	/// </summary>
	public class AlternateRepairItem : IXmlReaderScanAttributes, IXmlReader, IDSISerializer, IDisposable
	{
		/// <summary>
		/// Version tag written first by Write; Read skips it without checking its value.
		/// </summary>
		private static readonly short FILEVER = 100;

		/// <summary>
		/// The ID of the primary part number.
		/// </summary>
		private int _OriginalItemID;

		/// <summary>
		/// The ID of the alternate part number.
		/// </summary>
		private int _AlternateItemID;

		/// <summary>
		/// True if the user needs to save changes.
		/// </summary>
		private bool _UpdateRequired;

		/// <summary>
		/// Event signalled whenever when a simple property has changed.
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
		/// Gets or sets the ID of the original item.
		/// </summary>
		public int OriginalItemID
		{
			get => _OriginalItemID;
			set
			{
				//	If the value hasn't changed, then do nothing.
				if (_OriginalItemID == value)
				{
					return;
				}

				//	Update the internal ID of the original item and signal
				//	change.
				_OriginalItemID = value;
				UpdateRequired = true;
			}
		}

		/// <summary>
		/// Gets or sets the ID of the alternate item.
		/// </summary>
		public int AlternateItemID
		{
			get => _AlternateItemID;
			set
			{
				//	If the value hasn't changed, then do nothing.
				if (_AlternateItemID == value)
				{
					return;
				}

				//	Update the internal ID of the alternate item and signal
				//	change.
				_AlternateItemID = value;
				UpdateRequired = true;
			}
		}

		/// <summary>
		/// Gets or sets a reference to the alternate item.
		/// </summary>
		public Item AlternateItem { get; set; }

		/// <summary>
		/// Gets or sets a value indicating when then document requires an
		/// update so the state is saved.
		/// </summary>
		public bool UpdateRequired
		{
			get { return _UpdateRequired; }
			// Always raises UpdateStateChanged, even when the value is unchanged or false; the
			// owning collection's handler acts only when the flag is true.
			set
			{
				_UpdateRequired = value;
				OnUpdateStateChanged(EventArgs.Empty);
			}
		}

		/// <summary>
		/// Resets the updated required.
		/// </summary>
		public void ResetUpdateRequired() { _UpdateRequired = false; }

		/// <summary>
		/// Creates a new uninitialized part numbers alternate information
		/// class.
		/// </summary>
		public AlternateRepairItem()
		{
			// -1 marks an unset ID, and ScanAttributes leaves it in place when an attribute is
			// missing or not an integer.
			_OriginalItemID = -1;
			_AlternateItemID = -1;
			// A new item starts out needing a save.
			_UpdateRequired = true;
			AlternateItem = null;
		}

		/// <summary>
		/// Creates a new part number alternate object.
		/// </summary>
		/// <param name="originalItem">
		/// The orginal part number.
		/// </param>
		/// <param name="alternateItem">
		/// The alternate part number.
		/// </param>
		public AlternateRepairItem(Item originalItem, Item alternateItem)
		{
			// Both arguments must be non-null. Only the IDs are saved, while AlternateItem keeps
			// the live reference.
			_OriginalItemID = originalItem.ID;
			_AlternateItemID = alternateItem.ID;
			_UpdateRequired = true;
			AlternateItem = alternateItem;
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
					// GetInvocationList returns a copy, so removing handlers inside the loop is
					// allowed.
					foreach (EventHandler handler in UpdateStateChanged.GetInvocationList().Cast<EventHandler>())
					{
						UpdateStateChanged -= handler;
					}
				}
			}
		}

		/// <summary>
		/// Loads the alternate part number information from an XML reader.
		/// </summary>
		/// <param name="name">
		/// The XML tag name.
		/// </param>
		/// <param name="value">
		/// The value of the XML tag.
		/// </param>
		public virtual void ScanAttributes(string name, string value)
		{
			//	If the original item.
			if (name.Equals(@"Original"))
			{
				//	If we can read an integer value, then update the
				//	original item ID, and we're done.  Otherwise, proceed
				//	to the end of the method.
				if (Int32.TryParse(value, out int newValue))
				{
					// Sets the field, not the property, so loading raises no UpdateStateChanged.
					// Both name checks are ordinal and case-sensitive, and other names are
					// ignored.
					_OriginalItemID = newValue;
					return;
				}
			}
			//	Otherwise, if this is the alternate item.
			else if (name == @"Alternate")
			{
				//	If we can read an integer value, then update the
				//	alternate item ID, and we're done. Otherwise, proceed
				//	to the end of the method.
				if (Int32.TryParse(value, out int newValue))
				{
					_AlternateItemID = newValue;
				}
			}

			return;
		}

		public bool Import(MlReader reader, string NodeName)
		{
			// No child elements are handled here; the data arrives as attributes through
			// ScanAttributes.
			return false;
		}

		public void WriteXml(XmlWriter writer)
		{
			// Attribute names must match those tested in ScanAttributes. AlternateItem is not
			// written; the collection's UpdateReferences rebuilds it from AlternateItemID.
			writer.WriteStartElement("AlternateRepairItem");

			//	Write the original and alternate item.
			writer.WriteAttributeString("Original", _OriginalItemID.ToString());
			writer.WriteAttributeString("Alternate", _AlternateItemID.ToString());

			//	Place the object in the XML file.
			writer.WriteEndElement();
		}

		/// <summary>
		/// Field order must match Write: Int16 version, then original ID, then alternate ID.
		/// </summary>
		public void Read(ProjectReader reader)
		{
			//	Read past the file version.
			reader.ReadInt16();

			//	Decode the data.
			_OriginalItemID = reader.ReadInt32();
			_AlternateItemID = reader.ReadInt32();
		}

		/// <summary>
		/// The byte count is 2 for the version plus two 4-byte IDs: 2 + 4 + 4 = 10.
		/// </summary>
		public int Write(ProjectWriter writer)
		{
			//	Write the file version.
			writer.Write(FILEVER);

			//	Write the data.
			writer.Write(_OriginalItemID);
			writer.Write(_AlternateItemID);

			//	Return the number of bytes written.
			return 10;
		}
	}
}
