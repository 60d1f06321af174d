using System;
using System.Collections;
using System.Linq;
using EVRALIX.Serialization;
using EVRALIX.Xml;

namespace EVRALIX.Project.Requirements {

		/// <summary>
		/// An ordered list of Requirement objects. It subscribes to each member's
		/// UpdateStateChanged, so any member becoming changed also marks the collection as changed.
		/// Add, Insert and RemoveAt mark it directly.
		/// </summary>
		public sealed class RequirementCollection : CollectionBase, IDSISerializer, IDisposable, IEnumerable {
				#region	Private Class Data

				private	static readonly	short		FILEVER		= 100;

				#endregion
		
				#region Public Events

				public event EventHandler UpdateStateChanged;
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

				public event EventHandler CollectionChanged;
				/// <summary>
				///  On Collection Changed
				/// </summary>
				/// <Example>
				///  CollectionChanged(this, e);
				/// </Example>
				/// <param name="e"></param>
				private	void OnCollectionChanged(EventArgs e) {
						CollectionChanged?.Invoke(this, e);
				}

				#endregion

				#region Public Properties

				/// <summary>
				///  Update With reQuirement
				/// </summary>
				/// <Example>
				///  UpdateStateChanged(this, EventArgs.Empty);
				/// </Example>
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
				private bool updateRequired = false;

				#endregion

				#region Public Methods

				/// <summary>
				///  Reset with requimenent
				/// </summary>
				/// <Example>
				///  updateRequired = false;
				///  requimentmentItem?.ResetUpdateRequired();
				/// </Example>
				public void ResetUpdateRequired() {
						// This clears the collection's flag and each member's flag by field, so no
						// UpdateStateChanged is raised at either level.
						updateRequired = false;
						foreach (object o in this) {
								(o as Requirement)?.ResetUpdateRequired();
						}
				}

				/// <summary>
				///  Requirement coolection 
				/// </summary>
				/// <Example>
				///  ResetUpdateRequired();
				/// </Example>
				public RequirementCollection() {
						// On a new, empty collection this only leaves the flag false and raises no
						// event.
						ResetUpdateRequired();
				}

				/// <summary>
				///  Dispose 
				/// </summary>
				/// <Example>
				///  Dispose(true);
				/// </Example>
				public void Dispose() {
						Dispose(true);
						GC.SuppressFinalize(this);
				}

				/// <summary>
				///  RequimentCollection
				/// </summary>
				/// <Example>
				///  foreach (EventHandler eventMethod in UpdateStateChanged.GetInvocationList().Cast<EventHandler>()) {
				///  foreach (EventHandler eventMethod in CollectionChanged.GetInvocationList().Cast<EventHandler>()) {
				///  foreach (Requirement item in List) {
				///  List.Clear();
				/// </Example>
				/// <param name="disposing"></param>
				public void Dispose(bool disposing) {
						if (disposing) {
								if (UpdateStateChanged != null) {
										// GetInvocationList returns a copy, so unsubscribing
										// inside the loop is safe.
										foreach (EventHandler eventMethod in UpdateStateChanged.GetInvocationList().Cast<EventHandler>()) {
												UpdateStateChanged -= eventMethod;
										}
								}
								if (CollectionChanged != null) {
										foreach (EventHandler eventMethod in CollectionChanged.GetInvocationList().Cast<EventHandler>()) {
												CollectionChanged -= eventMethod;
										}
								}
								// Every stored item must be a Requirement, or the cast throws.
								// Disposing each member also drops this collection's handler on
								// it.
								foreach (object item in List) {
										((Requirement)item).Dispose();
								}
								List.Clear();
						}
				}

				/// <summary>
				///  Item with reQuirement
				/// </summary>
				/// <Example>
				///  return (Requirement) List[index];
				/// </Example>
				public Requirement this[int index] {
						get {
								// An index outside 0..Count-1 throws ArgumentOutOfRangeException.
								return (Requirement) List[index];
						}
				}

				/// <summary>
				///  Requirement collection with xml reader
				/// </summary>
				/// <Example>
				///  Requirement newRequirement = reader.ReadClassData< Requirement>(NodeName);
				/// </Example>
				/// <param name="reader"></param>
				/// <param name="NodeName"></param>
				public void AddFromXml(MlReader reader, string NodeName) {
						// Items loaded from XML are subscribed for change tracking. They raise no
						// CollectionChanged and do not mark the collection as changed.
						Requirement newRequirement = reader.ReadClassData< Requirement>(NodeName);
						newRequirement.UpdateStateChanged +=
								new EventHandler(Requirement_UpdateStateChanged);
						List.Add(newRequirement);
				}

				/// <summary>
				///  Requirement collection with upd
				/// </summary>
				/// <Example>
				///  Requirement Requirement = sender as Requirement;
				///  if (Requirement != null && Requirement.UpdateRequired) {
				///  UpdateRequired = true;
				/// </Example>
				/// <param name="sender"></param>
				/// <param name="e"></param>
				private void Requirement_UpdateStateChanged(object sender, EventArgs e) {
						Requirement requirement = sender as Requirement;
						// This only reacts to a member turning true. Member resets set the field
						// directly and raise nothing, so a changed collection stays changed until
						// its own ResetUpdateRequired.
						if (requirement != null && requirement.UpdateRequired) {
								UpdateRequired = true;
						}
				}
				
				/// <summary>
				///  Requirement collection with xml writer
				/// </summary>
				/// <Example>
				///  Int32		count	= List.Count;
				///  for (int index = 0; index < count; index++) {
				///  ((Requirement) List[index])?.WriteXml(writer);
				/// </Example>
				/// <param name="writer"></param>
				public void WriteXml(System.Xml.XmlWriter writer) {
						Int32		count	= List.Count;
						for (int index = 0; index < count; index++) {
								((Requirement) List[index])?.WriteXml(writer);
						}
				}

				#endregion

				#region IDSISerializer Members

				/// <summary>
				///  Requirement collection
				/// </summary>
				/// <Example>
				///  reader.ReadInt16();
				///  int bufferSize		= reader.ReadInt32();
				///  for(int count = 0; count < bufferSize; ++count) {
				///  Requirement Requirement		= reader.ReadObject< Requirement>();
				///  if (Requirement != null) {
				///  Add(Requirement, false);
				/// </Example>
				/// <param name="reader"></param>
				public void Read(ProjectReader reader) {
						// This skips the version, then reads the stored count and that many
						// objects. Null results are skipped, so Count can end up smaller than the
						// stored number.
						reader.ReadInt16();
						int					bufferSize = reader.ReadInt32();
						for(int count = 0; count < bufferSize; ++count) {
								Requirement Requirement	= reader.ReadObject< Requirement>();
								if (Requirement != null) {
										// With notify false the collection is not marked as
										// changed, though CollectionChanged still fires once per
										// item.
										Add(Requirement, false);
								}
						}
				}

				/// <summary>
				///  Requirement collection with writer
				/// </summary>
				/// <Example>
				///  System.Int32	retValue	= 0;
				///  Int32		count	= Count;
				///  writer.Write(count);
				///  for (System.Int32 index = 0; index < count; index++) {
				///  Requirement requirement = (Requirement) List[index];
				///  if (requirement != null) {
				///  retValue += writer.WriteObject((IDSISerializer) requirement);
				/// </Example>
				/// <param name="writer"></param>
				/// <returns></returns>
				public System.Int32	Write(ProjectWriter writer) {
						System.Int32	retValue	= 0;
						
						writer.Write(FILEVER);
						Int32		count	= Count;
						// Read loops exactly this many times, so the count must come before the
						// items.
						writer.Write(count);
						for (System.Int32 index = 0; index < count; index++) {
								Requirement requirement = (Requirement) List[index];
								if (requirement != null) {
										retValue += writer.WriteObject(requirement);
								}
						}
						// The total is 2 for the version plus what WriteObject reports per item.
						// For example, items reporting 30 and 45 give 77.
						return 2 + retValue;
				}

				#endregion

				#region Public Methods

				/// <summary>
				///  Add with requiremnet
				/// </summary>
				/// <Example>
				///  Add(Requirement, true);
				/// </Example>
				/// <param name="Requirement"></param>
				public void Add(Requirement Requirement) {
						// A public Add always marks the collection as changed.
						Add(Requirement, true);
				}

				/// <summary>
				///  Add requirements with notify 
				/// </summary>
				/// <Example>
				///  List.Add(Requirement);
				///  Requirement.UpdateStateChanged += new EventHandler(Requirement_UpdateStateChanged);
				///  OnCollectionChanged(EventArgs.Empty);
				///  if (notify) {
				///  OnCollectionChanged(EventArgs.Empty);
				///  UpdateRequired = true;
				/// </Example>
				/// <param name="Requirement"></param>
				/// <param name="notify"></param>
				public void Add(Requirement Requirement, bool notify) {
						List.Add(Requirement);
						Requirement.UpdateStateChanged += new EventHandler(Requirement_UpdateStateChanged);
						OnCollectionChanged(EventArgs.Empty);
						if (notify) {
								OnCollectionChanged(EventArgs.Empty);
								UpdateRequired = true;
						}
				}

				/// <summary>
				///  Remove with requmentsnt with subscript (-1)
				/// </summary>
				/// <Example>
				///  int index = List.IndexOf(requirement);
				///  if (index >= 0) {
				///  RemoveAt(index);
				///  return true;
				/// </Example>
				/// <param name="requirement"></param>
				/// <returns></returns>
				public bool Remove(Requirement requirement) {
						// A requirement that is not present returns false, and no event fires.
						int index = List.IndexOf(requirement);
						if (index >= 0) {
								RemoveAt(index);
								return true;
						}
						return false;
				}

				/// <summary>
				///  Remove with reQuirement and subscript
				/// </summary>
				/// <Example>
				///  if (index < 0 || index >= List.Count) {
				///  return;
				///  Requirement uut = (Requirement)List[index];
				///  List.RemoveAt(index);
				///  if (uut != null) { 
				///  uut.UpdateStateChanged -= new EventHandler(Requirement_UpdateStateChanged);
				///  OnCollectionChanged(EventArgs.Empty);
				///  UpdateRequired = true;
				/// </Example>
				/// <param name="index"></param>
				public void RemoveAt(int index) {
						// An out-of-range index is ignored without raising any event.
						if (index < 0 || index >= List.Count) {
								return;
						}
						Requirement uut = (Requirement)List[index];
						List.RemoveAt(index);
						if (uut != null) {
								// After removal, later edits to this requirement no longer mark
								// the collection. A delegate with the same method and target
								// removes the one added in Add or Insert.
								uut.UpdateStateChanged -= new EventHandler(Requirement_UpdateStateChanged);
						}
						OnCollectionChanged(EventArgs.Empty);
						UpdateRequired = true;
				}

				/// <summary>
				///  Find Requirement with id
				/// </summary>
				/// <Example>
				///  int index = List.Count;
				///  while (--index >= 0) {
				///  Requirement requirement = (Requirement)List[index];
				///  if (requirement?.ID == ID) {
				///  return requirement;
				/// </Example>
				/// <param name="ID"></param>
				/// <returns></returns>
				public Requirement FindRequirementByID(int ID) {
						// The scan runs from the end, so with duplicate IDs the most recently
						// added match is returned. Null is returned when nothing matches.
						int			index = List.Count;
						while (--index >= 0) { 
								Requirement requirement	= (Requirement) List[index];
								if (requirement?.ID == ID) {
										return requirement;
								}
						}
						return null;
				}

				/// <summary>
				///  IndexOf with requrement
				/// </summary>
				/// <Example>
				///  return List.IndexOf(Requirement);
				/// </Example>
				/// <param name="Requirement"></param>
				/// <returns></returns>
				public int IndexOf(Requirement Requirement) {
						return List.IndexOf(Requirement);
				}

				/// <summary>
				///  Insert with requrement 
				/// </summary>
				/// <Example>
				///  List.Insert(index, Requirement);
				///  Requirement.UpdateStateChanged += new EventHandler(Requirement_UpdateStateChanged);
				///  OnCollectionChanged(EventArgs.Empty);
				///  UpdateRequired = true;
				/// </Example>
				/// <param name="index"></param>
				/// <param name="Requirement"></param>
				public void Insert(int index, Requirement Requirement) {
						// An invalid index throws here, before subscribing, so the collection is
						// left unchanged.
						List.Insert(index, Requirement);
						Requirement.UpdateStateChanged += new EventHandler(Requirement_UpdateStateChanged);
						OnCollectionChanged(EventArgs.Empty);
						UpdateRequired = true;
				}

				/// <summary>
				///  Get Enumerator with requirement collection
				/// </summary>
				/// <Example>
				///  return GetEnumerator();
				/// </Example>
				/// <returns></returns>
				IEnumerator IEnumerable.GetEnumerator() {
						// This calls CollectionBase's public GetEnumerator, not this method again.
						return GetEnumerator();
				}


				#endregion
		}
}
