using System;
using System.IO;
using System.Linq;
using System.Xml;
using EVRALIX.Project.Design;
using EVRALIX.Project.IDs;
using EVRALIX.Project.Tests;
using EVRALIX.Serialization;
using EVRALIX.Xml;
using EVRALIX.Workbench;
using EVRALIX.Utility;


namespace EVRALIX.Project.References {

		/// <summary>
		/// Links a page or topic of a DocumentReference to a design object: a test, an item, an
		/// item object, the whole design, or an aspect. Only the type and the IDs are saved.
		/// ReferencedObject is rebuilt from them by SetReferenceObject.
		/// </summary>
		public class DesignReference : IDSISerializer, IXmlReader, IDisposable {

				#region Public Instance Data

				public				ReferenceObject			ReferenceType {
						get {
								return type;
						}
						set {
								if (type != value) {
										type = value;
										UpdateRequired = true;
								}
						}
				}

				public				string					Hier_Ext_ItemID {
						get {
								return hier_Ext_ItemID;
						}
						set {
								if (hier_Ext_ItemID != value) {
										hier_Ext_ItemID = value;
										UpdateRequired = true;
								}
						}
				}

				public				Int32					eXpress_ID {
						get {
								return express_ID;
						}
						set {
								if (express_ID != value) {
										express_ID = value;
										UpdateRequired = true;
								}
						}
				}

				public				Int32					eXpress_Object_ID {
						get {
								return express_Object_ID;
						}
						set {
								if (express_Object_ID != value) {
										express_Object_ID = value;
										UpdateRequired = true;
								}
						}
				}

				public				string					ReferenceName {
						get {
								return referenceName;
						}
						set {
								if (referenceName != value) {
										referenceName = value;
										UpdateRequired = true;
										// Changes to the name or page also raise
										// DesignReferenceChanged, on top of UpdateRequired.
										OnDesignReferenceChanged(EventArgs.Empty);
								}
						}
				}

				public				string					PageTopic {
						get {
								return pageTopic;
						}
						set {
								if (pageTopic != value) {
										pageTopic = value;
										UpdateRequired = true;
										OnDesignReferenceChanged(EventArgs.Empty);
								}
						}
				}

				/// <summary>
				/// DocumentReference and ReferencedObject are not written by Write or WriteXml.
				/// Setting them does not mark the reference as changed.
				/// </summary>
				public				DocumentReference		DocumentReference { get; set; }

				public				object					ReferencedObject { get; set; }

				public				string					ObjectName {
						get {
								// A null object, or one without IID, shows the fixed label.
								IID				iiD			= ReferencedObject as IID;
								if (iiD != null) {
										return iiD.Name;
								}
								return "Design Reference";
						}
				}

				public				bool					UpdateRequired {
						get {
								return updateRequired;
						}
						set {
								// This setter raises UpdateStateChanged on every assignment, even
								// when the value is unchanged.
								updateRequired = value;
								OnUpdateStateChanged(EventArgs.Empty);
						}
				}


				#endregion

				#region Private instance Data

				private				ReferenceObject			type				= ReferenceObject.Unspecified;

				private				string					hier_Ext_ItemID		= string.Empty;

				private				Int32					express_ID;

				private				Int32					express_Object_ID;

				private const		short					FILEVER				= 100;

				private				string					referenceName		= string.Empty;

				private				string					pageTopic			= string.Empty;

				private				bool					updateRequired;

				#endregion

				#region Public Events

				public event		EventHandler			UpdateStateChanged;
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

				public event		EventHandler			DesignReferenceChanged;
				/// <summary>
				///  On Design Reference Changed
				/// </summary>
				/// <Example>
				///  DesignReferenceChanged(this, e);
				/// </Example>
				/// <param name="e"></param>
				private void OnDesignReferenceChanged(EventArgs e) {
						DesignReferenceChanged?.Invoke(this, e);
				}

				#endregion
				#region Public Methods

				/// <summary>
				///  Reset Update Required
				/// </summary>
				/// <Example>
				///  updateRequired = false;
				/// </Example>
				public void ResetUpdateRequired() {
						// This sets the field directly, so no event is raised.
						updateRequired = false;
				}

				/// <summary>
				///  Set reference object with workbenchDiagnostic
				/// </summary>
				/// <Example>
				///  ProjectData design = diagnostic.Design;
				///  if (design == null) {
				///  ReferencedObject = null;
				///  return;
				///  ReferenceObject referenceType = ReferenceType;
				///  switch (referenceType) {
				///  case ReferenceObject.Unspecified:
				///  ReferencedObject = null;
				///  return;
				///  case ReferenceObject.Item:
				///  ReferencedObject = design.FindItemOrObjectByDesignReference(this);
				///  return;
				///  case ReferenceObject.Test:
				///  foreach (Test test in design.Tests) {
				///  if (test.Procedure?.Ext_ID == express_ID) {
				///  ReferencedObject = test;
				///  return;
				///  break;
				///  case ReferenceObject.Design:
				///  ReferencedObject = design;
				///  return;
				///  case ReferenceObject.Aspect:
				///  ReferencedObject = diagnostic.ItemAspects.Find(express_ID);
				///  default:
				///  ReferencedObject = null;
				///  return;
				/// </Example>
				/// <param name="diagnostic"></param>
				public void SetReferenceObject(WorkbenchDiagnostic diagnostic) {
					// diagnostic must not be null. If it has no Design, the link is cleared.
					ProjectData design = diagnostic.Design;
					if (design == null) {
						ReferencedObject = null;
						return;
					}
					ReferenceObject referenceType = ReferenceType;
					switch (referenceType) {
						case ReferenceObject.Unspecified:
							ReferencedObject = null;
							return;
						case ReferenceObject.Item:
							ReferencedObject = design.FindItemOrObjectByDesignReference(this);
							return;
						case ReferenceObject.Test:
							foreach (Test test in design.Tests) {
								// A test matches when its procedure's Ext_ID equals express_ID.
								// The first match in Tests wins.
								if (test.Procedure?.Ext_ID == express_ID) {
										ReferencedObject = test;
										return;
								}
							}
							ReferencedObject = null;
							break;
						case ReferenceObject.Design:
							ReferencedObject = design;
							return;
						case ReferenceObject.Aspect:
							// For aspects, express_ID holds the aspect ID, as set in the
							// constructor and in Update.
							ReferencedObject = diagnostic.ItemAspects.Find(express_ID);
							break;
						default:
							ReferencedObject = null;
							return;
					}
				}


				/// <summary>
				/// The type and IDs come from the runtime type of selectedObject. The checks run in
				/// this order: Test, IItemObject, ProjectData, ItemAspect, and the first match
				/// decides.
				/// </summary>
				public DesignReference(DocumentReference documentReferrence, object selectedObject, string name, string pageTopic) {
						this.DocumentReference	= documentReferrence;
						ReferencedObject		= selectedObject;
						this.referenceName			= name;

						Test test = selectedObject as Test;
						if (test != null) {
								// ReferenceType is set through the property. UpdateRequired is
								// raised when the new type differs from the field's initial value.
								ReferenceType				= ReferenceObject.Test;
								hier_Ext_ItemID				= string.Empty;
								express_ID					= test.Procedure?.Ext_ID ?? 0;
								express_Object_ID			= 0;
						} else {
								EVRALIX.Project.Design.IItemObject itemObject = selectedObject as IItemObject;
								if (itemObject != null) {
										ReferenceType = ReferenceObject.Item;
										Item item = itemObject as Item;
										if (item != null) {
												hier_Ext_ItemID			= item.Hier_Ext_ID;
												express_ID				= item.eXpressID;
												express_Object_ID		= 0;
										} else {
												ItemObject itemObj = itemObject as ItemObject;
												if (itemObj != null) {
														Item parentItem		= itemObj.ParentItem;
														// For an item object, the parent item's hierarchy ID
														// and eXpressID are stored, plus the object's own
														// eXpressID. A missing parent gives an empty string
														// and 0.
														hier_Ext_ItemID		= parentItem?.Hier_Ext_ID ?? string.Empty;
														express_ID			= parentItem?.eXpressID ?? 0;
														express_Object_ID	= itemObj.eXpressID;
												}
										}
								} else if (selectedObject is ProjectData) {
										ReferenceType				= ReferenceObject.Design;
										hier_Ext_ItemID				= string.Empty;
										express_ID					= 0;
										express_Object_ID			= 0;
								} else {
										ItemAspect itemAspect = selectedObject as ItemAspect;
										if (itemAspect != null) {
												ReferenceType				= ReferenceObject.Aspect;
												hier_Ext_ItemID				= string.Empty;
												express_ID					= itemAspect.ID;
												express_Object_ID			= 0;
										} else {
												// For a null or unrecognised selection, the IDs keep
												// their defaults: an empty string, 0 and 0.
												ReferenceType				= ReferenceObject.Unspecified;
										}
								}
						}
						// This assigns the field directly, so no DesignReferenceChanged is raised
						// during construction.
						this.pageTopic = pageTopic;
				}

				/// <summary>
				///  Update with SelectedObject
				/// </summary>
				/// <Example>
				///  ReferencedObject = selectedObject;
				///  Test test = selectedObject as Test;
				///  if (test != null) {
				///  hier_Ext_ItemID				= string.Empty;
				///  express_ID					= test.Procedure?.Ext_ID ?? 0;
				///  express_Object_ID			= 0;
				///  return;
				///  IItemObject itemObject = selectedObject as IItemObject;
				///  if (itemObject != null) {
				///  Item item = itemObject as Item;
				///  if (item != null) {
				///  hier_Ext_ItemID			= item.Hier_Ext_ID;
				///  express_ID				= item.eXpressID;
				///  express_Object_ID		= 0;
				///  return;
				///  } else {
				///  ItemObject itemObj = itemObject as ItemObject;
				///  if (itemObj != null) {
				///  Item parentItem		= itemObj.ParentItem;
				///  hier_Ext_ItemID		= parentItem?.Hier_Ext_ID ?? string.Empty;
				///  express_ID			= parentItem?.eXpressID ?? 0;
				///  express_Object_ID	= itemObj.eXpressID;
				///  return;
				///  } else if (selectedObject is ProjectData) {
				///  hier_Ext_ItemID				= string.Empty;
				///  express_ID					= 0;
				///  express_Object_ID			= 0;
				///  return;
				///  ItemAspect itemAspect = selectedObject as ItemAspect;
				///  if (itemAspect != null) {
				///  hier_Ext_ItemID				= string.Empty;
				///  express_ID					= itemAspect.ID;
				///  express_Object_ID			= 0;
				///  return;
				///  } else {
				///  ReferenceType				= ReferenceObject.Unspecified;
				/// </Example>
				/// <param name="selectedObject"></param>
				public void Update(object selectedObject) {
						// IDs are assigned to fields directly, so they change without raising
						// UpdateRequired or DesignReferenceChanged. ReferenceType is changed only
						// for an unrecognised selection.
						ReferencedObject				= selectedObject;
						Test test						= selectedObject as Test;
						if (test != null) {
								hier_Ext_ItemID				= string.Empty;
								express_ID					= test.Procedure?.Ext_ID ?? 0;
								express_Object_ID			= 0;
								return;
						}
						EVRALIX.Project.Design.IItemObject itemObject = selectedObject as IItemObject;
						if (itemObject != null) {
								Item item = itemObject as Item;
								if (item != null) {
										hier_Ext_ItemID			= item.Hier_Ext_ID;
										express_ID				= item.eXpressID;
										express_Object_ID		= 0;
										return;
								} else {
										ItemObject itemObj = itemObject as ItemObject;
										if (itemObj != null) {
												Item parentItem		= itemObj.ParentItem;
												hier_Ext_ItemID		= parentItem?.Hier_Ext_ID ?? string.Empty;
												express_ID			= parentItem?.eXpressID ?? 0;
												express_Object_ID	= itemObj.eXpressID;
												return;
										}
								}
						} else if (selectedObject is ProjectData) {
								hier_Ext_ItemID				= string.Empty;
								express_ID					= 0;
								express_Object_ID			= 0;
								return;
						} else {
								ItemAspect itemAspect = selectedObject as ItemAspect;
								if (itemAspect != null) {
										hier_Ext_ItemID				= string.Empty;
										express_ID					= itemAspect.ID;
										express_Object_ID			= 0;
										return;
								} else {
										ReferenceType				= ReferenceObject.Unspecified;
								}
						}
				}

				#endregion

				#region Construction / Destruction

				public DesignReference() {
						Initialize();
				}

				public void Initialize() {
						type = ReferenceObject.Unspecified;
						Hier_Ext_ItemID = string.Empty;
						express_ID = 0;
						express_Object_ID = 0;
						// The page topic defaults to "1" until it is read or set.
						pageTopic = "1";
				}
				#endregion

				#region IDSISerializer Members
				/// <summary>
				///  Read with reader
				/// </summary>
				/// <Example>
				///  reader.ReadInt16();
				///  type = (ReferenceObject) reader.ReadByte();
				///  hier_Ext_ItemID = reader.ReadString();
				///  express_ID = reader.ReadInt32();
				///  express_Object_ID = reader.ReadInt32();
				///  referenceName = reader.ReadString();
				///  pageTopic = reader.ReadString();
				/// </Example>
				/// <param name="reader"></param>
				public void Read(ProjectReader reader) {
						// This skips the version. Order: one type byte, the hierarchy ID string,
						// two ints, then the name and page strings. It must match Write exactly.
						reader.ReadInt16();
						type = (ReferenceObject) reader.ReadByte();
						hier_Ext_ItemID = reader.ReadString();
						express_ID = reader.ReadInt32();
						express_Object_ID = reader.ReadInt32();
						referenceName = reader.ReadString();
						pageTopic = reader.ReadString();
				}

				public int Write(ProjectWriter writer) {
						writer.Write(FILEVER);
						writer.Write((byte)type);
						int dataLength				= writer.WriteString(hier_Ext_ItemID);
						writer.Write(express_ID);
						writer.Write(express_Object_ID);
						dataLength					+= writer.WriteString(referenceName);
						dataLength					+= writer.WriteString(pageTopic);
						// The total is 2 for the version + 1 for the type + 4 + 4 for the two ints
						// + what WriteString reports. For example, strings reporting 10, 6 and 1
						// bytes give 28.
						return 2 + 1 + dataLength + 4 + 4;
				}

				#endregion
				#region IXmlReader Members
				/// <summary>
				///  Import with reader and NodeName
				/// </summary>
				/// <Example>
				///  if (NodeName.Equals("ReferenceObject")) {
				///  } else if (NodeName.Equals("Hier_Ext_ItemID")) {
				///  } else if (NodeName.Equals("express_ID")) {
				///  } else if (NodeName.Equals("express_Object_ID")) {
				///  } else if (NodeName.Equals("ReferenceName")) {
				///  } else if (NodeName.Equals("PageTopic") || NodeName.Equals("Page")) {
				///  } else {
				///  return false;
				/// </Example>
				/// <param name="NodeName"></param>
				/// <param name="reader"></param>
				/// <returns></returns>
				public bool Import(MlReader reader, string NodeName) {
						if (NodeName.Equals("ReferenceObject")) {
								// Enum.Parse throws for an empty or unknown name. Values are
								// written with type.ToString(), so renaming an enum member breaks
								// existing XML files.
								type = (ReferenceObject)Enum.Parse(typeof(ReferenceObject), reader.ReadTextNodeValue(NodeName) ?? string.Empty);
						} else if (NodeName.Equals("Hier_Ext_ItemID")) {
								hier_Ext_ItemID = reader.ReadTextNodeValue(NodeName) ??	string.Empty;
						} else if (NodeName.Equals("express_ID")) {
								express_ID = reader.ReadIntNodeValue(NodeName);
						} else if (NodeName.Equals("express_Object_ID")) {
								express_Object_ID = reader.ReadIntNodeValue(NodeName);
						} else if (NodeName.Equals("ReferenceName")) {
								referenceName = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
						} else if (NodeName.Equals("PageTopic") || NodeName.Equals("Page")) {
								pageTopic = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
						} else {
								return false;
						}
						return true;
						
				}
				
				public void WriteXml(System.Xml.XmlWriter writer) {
						writer.WriteStartElement("DesignReference");
						writer.WriteElementString("ReferenceObject", type.ToString());
						writer.WriteElementString("Hier_Ext_ItemID", hier_Ext_ItemID);
						writer.WriteElementString("express_ID", express_ID.ToString());
						writer.WriteElementString("express_Object_ID", express_Object_ID.ToString());
						writer.WriteElementString("ReferenceName", referenceName);
						writer.WriteElementString("PageTopic", pageTopic);
						writer.WriteEndElement();
				}

				/// <summary>
				///  Open reference
				/// </summary>
				/// <Example>
				///  if (DocumentReference == null) {
				///  return;
				///  string fileName = DocumentReference.Filename;
				///  if (!DocumentReference.IsLink) {
				///  fileName = Path.Combine(rootDirectory, fileName);
				///  try {
				///  if (Path.GetExtension(fileName).ToLowerInvariant() == ".pdf") {
				///  PdfLauncher.OpenPdf(fileName,pageTopic);
				///  } else {
				///  PdfLauncher.OpenFile(fileName);
				///  } catch (Exception) {
				/// </Example>
				/// <param name="rootDirectory"></param>
				public void OpenReference(string rootDirectory) {
						if (DocumentReference == null) {
								return;
						}

						string fileName = DocumentReference.Filename;
						// A linked file name is used as stored, while other names are resolved
						// against rootDirectory. Path.Combine returns the file name unchanged when
						// it is already rooted.
						if (!DocumentReference.IsLink) {
								fileName = Path.Combine(rootDirectory, fileName);
						}

						try {
							// The extension is compared case-insensitively. Only PDFs are opened
							// at pageTopic.
							if (Path.GetExtension(fileName).ToLowerInvariant() == ".pdf") {
										PdfLauncher.OpenPdf(fileName,pageTopic);
								} else {
										PdfLauncher.OpenFile(fileName);
								}
						} catch (Exception) {
						}
				}
				#endregion
				#region IDisposable Support
				/// <summary>
				///  Dispose with boolean
				/// </summary>
				/// <Example>
				///  Dispose(true);
				///  GC.SuppressFinalize(this);
				/// </Example>
				public void Dispose() {
						Dispose(true);
						GC.SuppressFinalize(this);
				}

				/// <summary>
				///  Dispose with boolean
				/// </summary>
				/// <Example>
				///  if (disposing) {
				///  if (UpdateStateChanged != null) {
				///  foreach (EventHandler eventMethod in UpdateStateChanged.GetInvocationList().Cast<EventHandler>()) {
				///  UpdateStateChanged -= eventMethod;
				///  foreach (EventHandler eventMethod in DesignReferenceChanged.GetInvocationList().Cast<EventHandler>()) {
				///  DesignReferenceChanged -= eventMethod;
				/// </Example>
				/// <param name="disposing"></param>
				protected virtual void Dispose(bool disposing) {
						if (disposing) {
								if (disposing) {
										if (UpdateStateChanged != null) {
												// Each loop walks a copied invocation list, so
												// removing handlers inside it is safe.
												foreach (EventHandler eventMethod in UpdateStateChanged.GetInvocationList().Cast<EventHandler>()) {
														UpdateStateChanged -= eventMethod;
												}
										}
										if (DesignReferenceChanged != null) {
												foreach (EventHandler eventMethod in DesignReferenceChanged.GetInvocationList().Cast<EventHandler>()) {
														DesignReferenceChanged -= eventMethod;
												}
										}
								}
						}
				}
				#endregion
		}
}
