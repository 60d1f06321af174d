/*
 * Holds a project's version record (date, revision, implementer, tool, purpose, history) and moves
 * it through three forms: the binary project format, an embedded binary variant and XML. Every
 * property setter sets UpdateRequired only when the value really changes, and that flag raises
 * UpdateStateChanged only when it flips. Changes inside the Tool reach this object through
 * Tool_UpdateStateChanged. Writing can stamp the current time into Date, which marks the object
 * dirty. XML import assigns the backing fields directly, so it neither flags nor notifies.
 */
using System;
using System.Linq;
using System.Xml;
using EVRALIX.Serialization;
using EVRALIX.Xml;


namespace EVRALIX.Project.Types
{
	public sealed class DiagMLVersion : IDSISerializer, IXmlReader, IDisposable, IDSIEmbeddedSerializer
	{

		#region events
		public event System.EventHandler UpdateStateChanged;
		private void OnUpdateStateChanged(EventArgs e)
		{
			UpdateStateChanged?.Invoke(this, e);
		}
		#endregion


		//Data
		private static readonly short FILEVER = 100;
		/// <summary>
		/// Written as the first Int16 of the embedded format; ReadEmbeddedFormat reads that value
		/// and discards it.
		/// </summary>
		private static readonly short EmbeddedFILEVER = 100;
        private System.DateTime date;
		private float revision = 1.0F;
		private string implementer = string.Empty;
		private Tool tool = new Tool();
		private string purpose = string.Empty;
		private string history = string.Empty;

		//Properties
		public System.DateTime Date
		{
			get => date;
            set
			{
				if (date != value)
				{
					date = value;
					UpdateRequired = true;
				}
			}
		}
		public float Revision
		{
			get => revision;
            set
			{
				if (revision != value)
				{
					revision = value;
					UpdateRequired = true;
				}
			}
		}
		public string Implementer
		{
			get => implementer;
            set
			{
				if (implementer != value)
				{
					implementer = value;
					UpdateRequired = true;
				}
			}
		}
		public Tool Tool
		{
			get => tool;
            set
			{
				if (tool != value)
				{
					// The old tool is detached first, so its later changes no longer flag this
					// object; a null tool is accepted on either side.
					if (tool != null) tool.UpdateStateChanged -= Tool_UpdateStateChanged;
					tool = value;
					UpdateRequired = true;
					if (tool != null) tool.UpdateStateChanged += Tool_UpdateStateChanged;
				}
			}
		}
		public string Purpose
		{
			get => purpose;
            set
			{
				if (purpose != value)
				{
					purpose = value;
					UpdateRequired = true;
				}
			}
		}
		public string History
		{
			get => history;
            set
			{
				if (history != value)
				{
					history = value;
					UpdateRequired = true;
				}
			}
		}
		private bool updateRequired;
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
		/// Clears the field without going through the property, so no UpdateStateChanged is raised;
		/// tool must be non-null here.
		/// </summary>
		public void ResetUpdateRequired() {
			updateRequired = false;
			tool.ResetUpdateRequired();
		} 

		//IDSISerializer
		public DiagMLVersion()
		{
        }

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
		/// <summary>
		/// Removes every subscriber of this object's event; the handler attached to tool is left in
		/// place.
		/// </summary>
		public void Dispose(bool disposing)
		{
			if (disposing && UpdateStateChanged != null)
			{
				foreach (System.EventHandler d in UpdateStateChanged.GetInvocationList().Cast<System.EventHandler>())
				{
					this.UpdateStateChanged -= d;
				}
			}
		}
		public void Read(ProjectReader reader)
		{
			// The version number is read and dropped; the field order below must match Write
			// exactly.
			reader.ReadInt16();

			Date = reader.ReadDateTime();
			Revision = reader.ReadSingle();
			Implementer = reader.ReadString() ?? string.Empty;
			// ReadClassData fills the existing Tool instance, so Tool must be non-null before
			// reading.
			reader.ReadClassData(Tool);
			Purpose = reader.ReadString() ?? string.Empty;
			History = reader.ReadString() ?? string.Empty;
		}
		public int Write(ProjectWriter writer)
		{
			writer.Write(FILEVER);
			bool hasFixedTime = false;
			
			// A writer Context of true forces the date to be restamped.
			if (writer.Context is bool b) hasFixedTime = b;
			
            if (hasFixedTime || Date == default(System.DateTime))
			{
				// Going through the Date property sets UpdateRequired, so saving can itself mark
				// the object dirty.
				Date = System.DateTime.Now;
			}
			
			writer.Write(Date);
			writer.Write(Revision);
            int a = writer.WriteString(this.Implementer);
			a += writer.WriteObject(Tool);
			a += writer.WriteString(Purpose);
			a += writer.WriteString(History);
			// 2 bytes of version, 8 of DateTime and 4 of float are fixed, plus whatever the string
			// and object writers report; with a = 20 the result is 34.
			return 2 + 8 + 4 + a;
		}

		public void ReadEmbeddedFormat(ProjectReader reader)
		{
			reader.ReadInt16();

			Date = reader.ReadDateTime();
			Revision = reader.ReadSingle();
			Implementer = reader.ReadString() ?? string.Empty;
			reader.ReadClassData(Tool);
			Purpose = reader.ReadString() ?? string.Empty;
			History = reader.ReadString() ?? string.Empty;
		}
		public int WriteEmbeddedFormat(ProjectWriter writer)
		{
			writer.Write(EmbeddedFILEVER);
			bool hasFixedTime = false;
			
			if (writer.Context is bool b) hasFixedTime = b;
			
            if (hasFixedTime || Date == default(System.DateTime))
			{
				Date = System.DateTime.Now;
			}
			
			writer.Write(Date);
			writer.Write(Revision);
            int a = writer.WriteString(this.Implementer);
			// Identical to Write except that the tool goes through WriteEmbeddedObject.
			a += writer.WriteEmbeddedObject(Tool);
			a += writer.WriteString(Purpose);
			a += writer.WriteString(History);
            return 2 + 8 + 4 + a;
        }

		//IXmlReader implementation
		bool IXmlReader.Import(MlReader reader, string NodeName)
		{
			// Returning false tells the caller the node name is not one of these six.
			if (NodeName.Equals("Date"))
				date = reader.ReadDateNodeValue(NodeName);
			else if (NodeName.Equals("Revision"))
				revision = reader.ReadFloatNodeValue(NodeName);
			else if (NodeName.Equals("Implementer"))
				implementer = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
			else if (NodeName.Equals("Tool"))
			{
				tool = new Tool(reader.GetAttribute("Name"), reader.GetAttribute("Version"));
				reader.ReadToEndElement(NodeName);
				// Subscribing after construction lets later edits to the imported tool propagate
				// here.
				tool.UpdateStateChanged += Tool_UpdateStateChanged;
			}
			else if (NodeName.Equals("Purpose"))
				purpose = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
			else if (NodeName.Equals("History"))
				history = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
			else
				return false;

			return true;

		}

		private void Tool_UpdateStateChanged(object sender, EventArgs e)
		{
			// Only a dirty tool sets the flag; a tool resetting itself never clears it here.
			if (tool.UpdateRequired) UpdateRequired = true;
		}
		public void WriteXml(XmlWriter writer, string localName, bool updateDate = false)
		{
			writer.WriteStartElement(localName);

			if (updateDate || Date == default(System.DateTime))
			{
				Date = System.DateTime.Now;
			}
			// The "u" format writes the sortable yyyy-MM-dd HH:mm:ssZ pattern from the local value
			// without converting it to UTC.
			writer.WriteElementString("Date", string.Format("{0:u}", Date));

            writer.WriteElementString("Revision", Revision.ToString());
			// Text that is empty or whitespace-only is left out entirely; Import then leaves the
			// existing field value in place.
			if (Implementer.Trim().Length > 0) writer.WriteElementString("Implementer", Implementer);

			// A tool without a name is not written, even if it holds other data.
			if (Tool != null && Tool.Name != null && Tool.Name.Length > 0) Tool.WriteXml(writer,"Tool");

			if (Purpose.Trim().Length > 0) writer.WriteElementString("Purpose", Purpose);

			if (History.Trim().Length > 0) writer.WriteElementString("History", History);

			writer.WriteEndElement();
		}

		//Not Serialized:
		public bool HasData { get => revision != 0.0F || !string.IsNullOrEmpty(Implementer) || !string.IsNullOrEmpty(Purpose) || !string.IsNullOrEmpty(History) || Tool != null && Tool.HasData; }

		/// <summary>
		/// Copies through the setters, so each differing value sets UpdateRequired; the Tool is
		/// shared by reference and the change handler moves to it.
		/// </summary>
		public void UpdateValuesFrom(DiagMLVersion version) {
			Date = version.Date;
			Revision = version.Revision;
			Implementer = version.Implementer;
			Tool = version.Tool;
			Purpose = version.Purpose;
			History = version.History;
		}

	}
}
