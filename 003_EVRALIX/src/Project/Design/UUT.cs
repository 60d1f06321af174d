using System;
using System.Xml;

using EVRALIX.Enums;

using EVRALIX.Serialization;
using EVRALIX.Xml;
using EVRALIX.Project.Types;

namespace EVRALIX.Project.Design
{
	#region UUT Class 
	/// <summary>
	/// This uut element identifies groups of uut 
	/// </summary>
	public class UUT : IXmlReader, IDSISerializer
	{
		#region Public Enumerations
		#endregion Public Enumerations

		#region Private Attributes
		/// <summary>
		/// Written first by Write; Read reads the version but ignores it, so a format change needs
		/// Read updated too.
		/// </summary>
		private static readonly short FILEVER = 100;
		#endregion Private Attributes

		public int ID { get; set; } = 0;
		public string Name { get; set; } = string.Empty;
		public string Description { get; set; } = string.Empty;
		public DiagMLVersion Version { get; set; } = null;

		#region Public Methods
		public UUT()
		{ Initialize(); }
		public void Initialize()
		{
			ID = 0;
			Name = "";
			Description = "";
			Version = null;
		}

		#region Serialization Interface
		/// <summary>
		/// Fields must be read in the same order Write emits them: version, ID, Name, Description,
		/// Version object.
		/// </summary>
		public void Read(ProjectReader reader)
		{
			// Read file version
			reader.ReadInt16();

			// Read the serialization identifier (reference ID).
			this.ID = reader.ReadInt32();

			// Read the serialized constructor fields.
			this.Name = reader.ReadString();
			this.Description = reader.ReadString();

			this.Version = reader.ReadObject<DiagMLVersion>();
		}

		public int Write(ProjectWriter writer)
		{
			// Write file version
			writer.Write(FILEVER);

			writer.Write(this.ID);
			int count = writer.WriteString(this.Name);
			count += writer.WriteString(this.Description);
			count += writer.WriteObject(this.Version);

			// Returned size is 2 bytes of version plus 4 bytes of ID plus what the string and
			// object writers report.
			return sizeof(Int16) + sizeof(int) + count;
		}
		#endregion Serialization Interface

		bool IXmlReader.Import(MlReader reader, string NodeName)
		{
			// Node names are matched case-sensitively; an unknown name returns false so the caller
			// can handle it.
			if (NodeName.Equals("UUT_ID"))
			{ ID = reader.ReadIntNodeValue(NodeName); }
			else if (NodeName.Equals("Name"))
			{ Name = reader.ReadTextNodeValue(NodeName) ?? string.Empty; }
			else if (NodeName.Equals("Description"))
			{ Description = reader.ReadTextNodeValue(NodeName) ?? string.Empty; }
			else if (NodeName.Equals("Version"))
			{ Version = reader.ReadClassData<DiagMLVersion>(NodeName); }
			else { return false; }
			return true;
		}

		#region MLWriter
		public void WriteXml(XmlWriter writer, string localName)
		{
			writer.WriteStartElement(localName);

			// Write the serialized constructor fields.
			writer.WriteElementString("UUT_ID", this.ID.ToString());
			writer.WriteElementString("Name", this.Name);
			writer.WriteElementString("Description", this.Description);
			// The Version element is left out when it is null or has no data, so a read-back UUT
			// keeps Version null.
			if (Version != null && Version.HasData)
			{ Version.WriteXml(writer, "Version"); }
			writer.WriteEndElement();
		}
		#endregion MLWriter

		/// <summary>
		/// HasData property indicates whether any UUT element has been written to the log
		/// used to determine whether or not this group should be included in the output file
		/// </summary>
		public bool HasData
		{
			get
			{
				// A UUT counts as having data if any one field is set; ID 0 with empty text and no
				// Version data is treated as empty.
				return (ID != 0 ||
						!string.IsNullOrEmpty(Name) ||
						!string.IsNullOrEmpty(Description) ||
						Version != null && Version.HasData);
			}
		}

		#endregion Public Methods
	}
	#endregion UUT Class
}
