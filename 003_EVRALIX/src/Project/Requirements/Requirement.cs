/*
 * Holds one requirement record and moves it through two storage forms: a binary form through Read
 * and Write with ProjectReader and ProjectWriter, and an XML form through the explicit
 * IXmlReader.Import, called once per node, plus WriteXml. Each property setter that changes its
 * value sets UpdateRequired, which raises UpdateStateChanged only when that flag actually flips.
 * Read and Import assign the fields directly, so loading data neither sets the flag nor raises the
 * event. ResetUpdateRequired also writes the field directly and stays silent.
 */
using System;
using System.Linq;
using System.Xml;
using EVRALIX.Serialization;
using EVRALIX.Xml;
using EnumExtensions = EVRALIX.Project.Requirements.RequirementTypeExtensions;

namespace EVRALIX.Project.Requirements {
		public sealed class Requirement : IDSISerializer, IXmlReader, IDisposable {
				#region Private Instance Data
				/// <summary>
				/// Write emits this as a two-byte header. Read consumes those two bytes and
				/// discards them without comparing them to any version.
				/// </summary>
				private static readonly short			FILEVER = 100;
				#endregion

				#region Private Properties

				private			int							id;					// unique ID number
				private			RequirementType				requirementType;
				private			string						name			= string.Empty;	// short name
				private			string						description		= string.Empty;	// full description
				private			string						location		= string.Empty;	// where the requirements are located
				private			string						availability		= string.Empty;

				#endregion
				#region Public Events

				public event EventHandler		UpdateStateChanged;
				/// <summary>
				///  On Update State Changed
				/// </summary>
				/// <Example>
				///  UpdateStateChanged(this, e);
				/// </Example>
				/// <param name="e"></param>
				private void OnUpdateStateChanged(EventArgs e) {
						UpdateStateChanged?.Invoke(this, e);
				}

				#endregion
				#region Public Properties

				/// <summary>
				///  Requirement
				/// </summary>
				public int ID {
						get {
								return id;
						}
						set {
								if (id != value) {
										id = value;
										UpdateRequired = true;
								}
						}
				}

				public RequirementType RequirementType {
						get {
								return requirementType;
						}
						set {
								if (requirementType != value) {
										requirementType = value;
										UpdateRequired = true;
								}
						}
				}

				/// <summary>
				///  Requirement
				/// </summary>
				public string Name {
						get {
								return name;
						}
						set {
								if (name != value) {
										name = value;
										UpdateRequired = true;
								}
						}
				}

				public string Description {
						get {
								return description;
						}
						set {
								if (description != value) {
										description = value;
										UpdateRequired = true;
								}
						}
				}

				public string Location {
						get {
								return location;
						}
						set {
								if (location != value) {
										location = value;
										UpdateRequired = true;
								}
						}
				}

				public string Availability {
						get {
								return availability;
						}
						set {
								if (availability != value) {
										availability = value;
										UpdateRequired = true;
								}
						}
				}

				/// <summary>
				/// The event fires only on a real change, so setting true twice raises it once.
				/// RequirementCollection's handler reacts only when the new value is true.
				/// </summary>
				public bool UpdateRequired {
						get {
								return updateRequired;
						}
						set {
								if (updateRequired != value) {
										updateRequired = value;
										OnUpdateStateChanged(EventArgs.Empty);
								}
						}
				}
				private bool updateRequired;

				#endregion
				#region Public Methods

				/// <summary>
				///  Requirement
				/// </summary>
				/// <Example>
				///  updateRequired = false;
				/// </Example>
				public void ResetUpdateRequired() {
						// Clearing the field rather than the property means UpdateStateChanged is
						// not raised, so listeners are not told the flag went back to false.
						updateRequired = false;
				}

				/// <summary>
				///  Requirement
				/// </summary>
				/// <Example>
				///  Dispose(true);
				/// </Example>
				public void Dispose() {
						Dispose(true);
						GC.SuppressFinalize(this);
				}

				/// <summary>
				///  Requirement
				/// </summary>
				/// <Example>
				///  if (disposing && UpdateStateChanged != null) {
				/// </Example>
				public void Dispose(bool disposing) {
						// GetInvocationList returns a snapshot, so unsubscribing each handler
						// inside the loop does not disturb the iteration. Dispose(false) leaves
						// all subscribers in place.
						if (disposing && UpdateStateChanged != null) {
								foreach (EventHandler eventMethod in UpdateStateChanged.GetInvocationList().Cast<EventHandler>()) {
										UpdateStateChanged -= eventMethod;
								}
						}
				}

				/// <summary>
				/// Name starts as an empty string, so a new requirement prints as an empty string
				/// rather than null.
				/// </summary>
				public override string ToString() {
						return Name;
				}

				#endregion

				#region Construction

				public Requirement() {
				}

				#endregion

				#region IXmlReader Members

				/// <summary>
				///  Requirement
				/// </summary>
				/// <Example>
				///  if (NodeName.Equals("ID")) {
				///  id = reader.ReadIntNodeValue(NodeName);
				/// </Example>
				/// <param name="NodeName"></param>
				/// <param name="reader"></param>
				/// <returns></returns>
				bool IXmlReader.Import(MlReader reader, string NodeName) {
						// Returning false for an unrecognised node name lets the caller handle
						// that node. A missing text value falls back to an empty string, and the
						// four text fields use the WithWhiteSpace read while the type node does
						// not.
						if (NodeName.Equals("ID")) {
								id = reader.ReadIntNodeValue(NodeName);
						} else if (NodeName.Equals("RequirementType")) {
								requirementType = RequirementTypeClass.ParseString(reader.ReadTextNodeValue(NodeName) ?? string.Empty);
						} else if (NodeName.Equals("Name")) {
								name = reader.ReadTextNodeValueWithWhiteSpace(NodeName) ?? string.Empty;
						} else if (NodeName.Equals("Description")) {
								description = reader.ReadTextNodeValueWithWhiteSpace(NodeName) ?? string.Empty;
						} else if (NodeName.Equals("Location")) {
								location = reader.ReadTextNodeValueWithWhiteSpace(NodeName) ?? string.Empty;
						} else if (NodeName.Equals("Availability")) {
								availability = reader.ReadTextNodeValueWithWhiteSpace(NodeName) ?? string.Empty;
						} else {
								return false;
						}
						return true;
				}

				public void WriteXml(System.Xml.XmlWriter writer) {
						writer.WriteStartElement("Requirement");
						writer.WriteElementString("ID", ID.ToString());
						// The text produced here must be accepted by
						// RequirementTypeClass.ParseString in Import, or a type written to XML
						// will not read back as the same type.
						writer.WriteElementString("RequirementType", EnumExtensions.ToXmlString(RequirementType));
						writer.WriteElementString("Name", Name);
						writer.WriteElementString("Description", Description);
						writer.WriteElementString("Location", Location);
						writer.WriteElementString("Availability", Availability);
						writer.WriteEndElement();
				}
				#endregion
				#region IDSISerializer Members

				/// <summary>
				///  Requirement
				/// </summary>
				/// <Example>
				///  reader.ReadInt16();
				///  id = reader.ReadInt32();
				///  requirementType = (RequirementType) reader.ReadByte();
				///  name = reader.ReadString();
				///  description = reader.ReadString();
				///  location = reader.ReadString();
				///  availability = reader.ReadString();
				/// </Example>
				/// <param name="reader"></param>
				public void Read(ProjectReader reader) {
						// The read order must match Write exactly: a version short, an Int32 ID, a
						// single type byte, then name, description, location and availability. Any
						// change to one side must be made to the other.
						reader.ReadInt16();
						id = reader.ReadInt32();
						// The type is stored as a single byte, matching the (byte) cast in Write.
						requirementType = (RequirementType) reader.ReadByte();
						name = reader.ReadString();
						description = reader.ReadString();
						location = reader.ReadString();
						availability = reader.ReadString();
				}

				public int Write(ProjectWriter writer) {
						int					retValue = 0;
						
						writer.Write(FILEVER);
						writer.Write(ID);
						writer.Write((byte) requirementType);
						
						retValue += writer.WriteString(name);
						retValue += writer.WriteString(description);
						retValue += writer.WriteString(location);
						retValue += writer.WriteString(availability);
						
						// The total is 2 for the version, 4 for the ID and 1 for the type, plus
						// whatever WriteString reports for the four strings. For example, strings
						// reporting 5, 20, 3 and 1 give 2 + 4 + 1 + 29 = 36.
						return 2 + 4 + 1 + retValue;
				}

				#endregion
		}
}
