using EVRALIX.Serialization;
using EVRALIX.Xml;
using System;
using System.Linq;
using System.Xml;

namespace EVRALIX.Project.Scripting
{
	/// <summary>
	/// Base class for Project script actions.
	/// </summary>
	public abstract class ScriptAction : IXmlReader, IDSISerializer, IDisposable
	{
		protected bool updateRequired;

		/// <summary>
		/// Get the reference type ID for this action type.
		/// </summary>
		public abstract int ReferenceTypeID { get; }
		/// <summary>
		/// Gets the type of this script action.
		/// </summary>
		public abstract ScriptActionType ScriptActionType { get; internal set; }

		#region Notify the Project if something changes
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

		/// <summary>
		/// Gets or sets a bool value indicating whether this script action needs updating.
		/// Every assignment raises an UpdateStateChanged event.
		/// </summary>
		public bool UpdateRequired
		{
			get
			{
				return updateRequired;
			}
			set
			{
				updateRequired = value;
				// Raised on every assignment, even when the value does not change. The owning
				// collections and scopes differ here: they raise only when the value changes. A
				// collection holding this action listens to this event to mark itself as changed.
				OnUpdateStateChanged(EventArgs.Empty);
			}
		}
		/// <summary>
		/// Sets the UpdateRequired to false
		/// </summary>
		public void ResetUpdateRequired()
		{
			// Writes the field directly, so no UpdateStateChanged event is raised and the owning
			// collection is not marked as changed again.
			updateRequired = false;
		}

		#endregion

		public ScriptAction()
		{
		}

		#region Dispose

		/// <summary>
		/// Releases all resources used by this object.
		/// </summary>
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
			}
		}

		#endregion

		/// <summary>
		/// Picks the concrete class from the ReferenceType attribute. Both description types load
		/// as DescriptionTypeAction, so the type is set afterwards to tell them apart. Any other
		/// reference type returns null.
		/// </summary>
		public static ScriptAction? ReadXml(MlReader reader, string NodeName)
		{
			var refType = ScriptActionTypeClass.ParseXMLString(reader.ReadAttributeNonBlankingTextValue("ReferenceType"));
			switch (refType)
			{
				case ScriptActionType.TestDescriptionType:
					ScriptAction descAction = reader.ReadClassData<DescriptionTypeAction>(NodeName);
					((DescriptionTypeAction)descAction).ScriptActionType = ScriptActionType.TestDescriptionType;
					return descAction;
				case ScriptActionType.FaultGroupDescriptionType:
					descAction = reader.ReadClassData<DescriptionTypeAction>(NodeName);
					((DescriptionTypeAction)descAction).ScriptActionType = ScriptActionType.FaultGroupDescriptionType;
					return descAction;
				case ScriptActionType.Panel:
					return reader.ReadClassData<ScriptPanelReference>(NodeName);
			}

			return null;
		}

		/// <summary>
		/// Function called when reading a TestStep in XML format. Should be overridden by any needing to read custom XML node types.
		/// </summary>
		/// <param name="reader"></param>
		/// <param name="NodeName"></param>
		/// <returns></returns>
		public virtual bool Import(MlReader reader, string NodeName)
		{
			return false;
		}
		/// <summary>
		/// Function to write this shared resource in XML format.
		/// </summary>
		/// <param name="writer"></param>
		public void WriteXml(XmlWriter writer)
		{
			writer.WriteStartElement("ScriptAction");
			writer.WriteAttributeString("ReferenceType", ScriptActionType.ToXmlString());
			WriteMembers(writer);
			writer.WriteEndElement();
		}
		protected virtual void WriteMembers(XmlWriter writer)
		{
		}

		#region file storage

		static readonly short FILEVER = 100;
		/// <summary>
		/// Function to read this object in .DSIproj binary data format.
		/// </summary>
		/// <param name="reader"></param>
		public virtual void Read(ProjectReader reader)
		{
			// The version value is discarded, but its 2 bytes must still be consumed so that
			// derived classes read their data from the right position.
			reader.ReadInt16(); // CFileVer
		}
		/// <summary>
		/// Only the two description types can be created here; Panel and every other type return
		/// null.
		/// </summary>
		public static ScriptAction? NewAction(ScriptActionType actionType)
		{
			switch (actionType)
			{
				case ScriptActionType.TestDescriptionType:
					return new DescriptionTypeAction(ScriptActionType.TestDescriptionType);
				case ScriptActionType.FaultGroupDescriptionType:
					return new DescriptionTypeAction(ScriptActionType.FaultGroupDescriptionType);
				default:
					return null;
			}
		}

		/// <summary>
		/// Function to write to a .DSIproj file in binary data format.
		/// </summary>
		/// <param name="writer"></param>
		/// <returns></returns>
		public virtual int Write(ProjectWriter writer)
		{
			writer.Write(FILEVER);
			// Byte count of what this base writes, which is the 2-byte short version. Overrides
			// add their own data to it.
			return 2;
		}
		#endregion
	}
}
