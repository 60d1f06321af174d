using EVRALIX.Serialization;
using EVRALIX.Xml;
using System.Xml;

namespace EVRALIX.Project.Scripting
{
	/// <summary>
	/// ScriptRequirement represents a scoping requirement for a script.
	/// </summary>
	public class ScriptRequirement : IDSISerializer, IXmlReader, IDisposable
	{
		protected bool updateRequired;
		#region Data Change Notification

		/// <summary>
		/// Raised whenever the object updates. 
		/// If anything subscribes to this 
		/// then UpdateRequired is not automatically set to true when the object is updated.
		/// Instead UpdateRequired is only set to false or true when subscribers to this event set it that way.
		/// </summary>
		public event EventHandler UpdateStateChanged;

		private void OnUpdateStateChanged(EventArgs e)
		{
			UpdateStateChanged?.Invoke(this, e);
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
		/// Sets immediate values of UpdateRequired to false for this object and its requirements.
		/// </summary>
		public void ResetUpdateRequired()
		{
			updateRequired = false;
			// Also resets every scope in Requirements, and no events are raised.
			Requirements.ResetUpdateRequired();
		}
		#endregion

		/// <summary>
		/// The set of scopes to be evaluated to decide on a requirement
		/// </summary>
		public ScriptScopeCollection Requirements { get;  private set; } = new ScriptScopeCollection();

		/// <summary>
		/// Constructs a new requirement.
		/// </summary>
		public ScriptRequirement()
		{
			// A change in any scope sets this requirement's UpdateRequired through this
			// subscription.
			Requirements.UpdateStateChanged += Requirements_UpdateStateChanged;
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
		protected void Dispose(bool disposing)
		{
			if (disposing)
			{
				// Unsubscribes before disposing so the scope collection no longer refers to this
				// object.
				Requirements.UpdateStateChanged -= Requirements_UpdateStateChanged;
				Requirements.Dispose();
			}
		}
		#endregion

		private void Requirements_UpdateStateChanged(object sender, EventArgs e)
		{
			UpdateRequired = true;
		}

		#region file storage
		static readonly short FILEVER = 100;

		/// @details Reads references data from the specified Reader.
		public void Read(ProjectReader reader)
		{
			reader.ReadInt16(); // CFileVer
			// Passes the existing Requirements instance instead of replacing it, so the
			// subscription made in the constructor stays attached.
			reader.ReadClassData<ScriptScopeCollection>(Requirements);
		}

		/// @details Writes reference data to the specified Writer.
		public int Write(ProjectWriter writer)
		{
			writer.Write(FILEVER);
			var totalSize = writer.WriteObject(Requirements);
			// 2 bytes for the version plus whatever the scope collection reports.
			return 2 + totalSize;
		}
		#endregion

		/// <summary>
		/// Used to load data from XML
		/// </summary>
		/// <param name="reader"></param>
		/// <param name="NodeName"></param>
		/// <returns></returns>
		public bool Import(MlReader reader, string NodeName)
		{
			// Each Requirement child becomes one scope. Other node names return false so the
			// caller can handle them.
			if (NodeName.Equals("Requirement"))
			{
				Requirements.AddFromXml(reader, NodeName);
				return true;
			}
			return false;
		}

		public void WriteXml(XmlWriter writer)
		{
			// Each scope writes itself as a Requirement element, the name Import reads back.
			writer.WriteStartElement("ScriptRequirement");
			Requirements.WriteXml(writer);
			writer.WriteEndElement();
		}
	}
}
