/*
 * Holds a project's list of DocumentReference objects and passes their changes up to the
 * collection's own listeners. Each reference added is hooked so that its UpdateStateChanged sets
 * this collection's UpdateRequired, and its ReferenceChanged is re-raised as
 * DocumentReferenceChanged. Adds from Read or XML loading pass notify false, so loading raises no
 * events. Removals unhook, notify and dispose the reference. Lookup methods walk every design
 * reference inside every document reference to gather those tied to a selected item, item object,
 * test or aspect, or to none of them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using EVRALIX.Project.Design;
using EVRALIX.Project.Tests;
using EVRALIX.Serialization;
using EVRALIX.Workbench;
using EVRALIX.Xml;

namespace EVRALIX.Project.References
{
	public sealed class DocumentReferenceCollection : IDSISerializer, IDisposable, IEnumerable
    {
        /// <summary>
        /// Written first by Write; Read consumes the value and discards it.
        /// </summary>
        private static readonly short FILEVER = 100;
        private readonly List<DocumentReference> references = new List<DocumentReference>();

		public event EventHandler UpdateStateChanged;
        private void OnUpdateStateChanged(EventArgs e)
        {
            UpdateStateChanged?.Invoke(this, e);
        }

        public event EventHandler CollectionChanged;
        private void OnCollectionChanged(EventArgs e)
        {
            CollectionChanged?.Invoke(this, e);
        }

        public event ReferenceChangedHandler DocumentReferenceChanged;
        private void OnDocumentReferenceChanged(ReferenceChangedArgs e)
        {
            DocumentReferenceChanged?.Invoke(this, e);
        }

		private bool updateRequired;
        public bool UpdateRequired
        {
            get => updateRequired;
            set
            {
                // Raises UpdateStateChanged only on a real change, so a burst of child updates
                // fires once until the next reset.
                if (updateRequired != value)
                {
                    updateRequired = value;
                    OnUpdateStateChanged(EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Clears this flag and, going from last to first, each reference's flag, without raising
        /// any event.
        /// </summary>
        public void ResetUpdateRequired()
        {
            updateRequired = false;
            int count = references.Count;
            while (--count >= 0)
            {
                references[count].ResetUpdateRequired();
            }
        }

        public DocumentReferenceCollection()
        {
            // The list is replaced with a new empty one, so the reset that follows clears only
            // this collection's own flag.
            references = new List<DocumentReference>();
            ResetUpdateRequired();
        }

		public void Dispose()
		{
			Dispose(true);
			System.GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Removes every subscriber from UpdateStateChanged and CollectionChanged, disposes each
		/// reference, and then empties the list.
		/// </summary>
		public void Dispose(bool disposing)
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

				if (CollectionChanged != default)
				{
					foreach (var item in CollectionChanged.GetInvocationList().Cast<EventHandler>())
					{
						CollectionChanged -= item;
					}
				}

				foreach (DocumentReference reference in references)
				{
					reference.Dispose();
				}
				references.Clear();
			}
		}

        public DocumentReference this[int index] => references[index];

        public int Capacity
        {
            get => references.Capacity;
            set => references.Capacity = value;
        }

        public int Count => references.Count;

        /// <summary>
        /// Gets the next ID of the reference.  This number is used in the XML output form.
        /// </summary>
        public int NextID
        {
            get
            {
                // The result is one more than the highest ID in use, and never less than 1000. For
                // example, IDs 1000, 1005 and 3 give 1006; an empty collection gives 1000.
                int id = 1000;

                foreach (DocumentReference dr in references)
                {
                    if (dr.ID >= id)
                    {
                        id = (dr.ID + 1);
                    }
                }

                return id;
            }
        }

        public void Add(DocumentReference reference)
        {
            // This overload always notifies.
            Add(reference, true);
        }

        public void Add(DocumentReference reference, bool notify)
        {
            references.Add(reference);
            reference.UpdateStateChanged += Item_UpdateStateChanged;
            reference.ReferenceChanged += Reference_ReferenceChanged;

            // With notify false the reference is hooked but no events fire and UpdateRequired
            // stays unchanged.
            if (notify)
            {
                OnCollectionChanged(EventArgs.Empty);
                OnDocumentReferenceChanged(new ReferenceChangedArgs(ReferenceChangeType.Added, reference, default, string.Empty, string.Empty));
                UpdateRequired = true;
            }
        }

        private void Reference_ReferenceChanged(object sender, ReferenceChangedArgs e)
        {
            OnDocumentReferenceChanged(e);
        }

        public bool Remove(DocumentReference reference)
        {
            // The result is only reported back. Unhooking, both events and disposal happen whether
            // or not the reference was in the list. Events fire before Dispose, so handlers still
            // see the live reference.
            var result = references.Remove(reference);
            reference.UpdateStateChanged -= new EventHandler(Item_UpdateStateChanged);
            reference.ReferenceChanged -= Reference_ReferenceChanged;
            OnCollectionChanged(EventArgs.Empty);
            OnDocumentReferenceChanged(new ReferenceChangedArgs(ReferenceChangeType.Removed, reference, default, string.Empty, string.Empty));
            reference.Dispose();
            UpdateRequired = true;
            return result;
        }

        public void RemoveAt(int index)
        {
            // An out-of-range index throws from the list indexer before anything is changed.
            var refer = references[index];
            references.RemoveAt(index);
            refer.UpdateStateChanged -= new EventHandler(Item_UpdateStateChanged);
            refer.ReferenceChanged -= Reference_ReferenceChanged;
            OnCollectionChanged(EventArgs.Empty);
            OnDocumentReferenceChanged(new ReferenceChangedArgs(ReferenceChangeType.Removed, refer, default, string.Empty, string.Empty));
            refer.Dispose();
            UpdateRequired = true;
        }

        /// <summary>
        /// Collects every match across all document references, not just the first. An Item and an
        /// ItemObject match the same way as in DocumentReference.GetReferenceForObject.
        /// ProjectData, and any other type not handled here, yields an empty list.
        /// </summary>
        public List<DesignReference> FindReferencesForObject(object selectedObject)
        {
            var designReferences = new List<DesignReference>();
            if (!(selectedObject is ProjectData))
            {
				if (selectedObject is IItemObject)
                {
                    if (selectedObject is Item item)
                    {
                        int itemExtID = item.eXpressID;
                        string itemHier = item.Hier_Ext_ID;

                        foreach (DocumentReference dr in references)
                        {
                            foreach (DesignReference subdr in dr)
                            {
                                if (subdr.eXpress_ID == itemExtID && itemHier == subdr.Hier_Ext_ItemID)
                                {
                                    designReferences.Add(subdr);
                                }
                            }
                        }
                    }
                    else if (selectedObject is ItemObject itemObj)
                    {
                        int itemExtObjID = itemObj.eXpressID;
                        int itemParentExtID = itemObj.ParentItem?.eXpressID ?? 0;
                        string itemParentHier = itemObj.ParentItem?.Hier_Ext_ID ?? "";

                        foreach (DocumentReference dr in references)
                        {
                            foreach (DesignReference subdr in dr)
                            {
                                if (subdr.eXpress_Object_ID == itemExtObjID && subdr.eXpress_ID == itemParentExtID && subdr.Hier_Ext_ItemID == itemParentHier)
                                {
                                    designReferences.Add(subdr);
                                }
                            }
                        }
                    }
                }
                else if (selectedObject is Test test)
                {
                    var procedure = test.Procedure;
                    if (procedure == default)
                    {
                        // A test without a procedure has nothing to match, so the empty list is
                        // returned.
                        return designReferences;
                    }

                    int procExtID = procedure.Ext_ID;

					foreach (DocumentReference dr in references)
					{
						foreach (DesignReference subdr in dr)
						{
							// Design references with eXpress_ID 0 are excluded here;
							// GetGlobalReferences gathers those instead.
							if (subdr.eXpress_ID != 0 && (subdr.eXpress_ID == procExtID))
							{
								designReferences.Add(subdr);
							}
						}
					}
				}
				else if (selectedObject is ItemAspect)
                {
                    // The type check above guarantees the cast succeeds, so the fallback 0 is not
                    // used. Unlike the Test branch, an aspect ID of 0 would also match the global
                    // references.
                    int objectID = (selectedObject as ItemAspect)?.ID ?? 0;
                    
                    foreach (DocumentReference dr in references)
                    {
                        foreach (DesignReference subdr in dr)
                        {
                            if (subdr.eXpress_ID == objectID)
	                        {
		                        designReferences.Add(subdr);
	                        }
                        }
                    }
                }
			}

            return designReferences;
        }

        /// <summary>
        /// Gathers the design references whose eXpress_ID is 0, across all document references, in
        /// list order.
        /// </summary>
        public List<DesignReference> GetGlobalReferences()
        {
            var globalReferences = new List<DesignReference>();

            foreach (DocumentReference dr in references)
            {
                foreach (DesignReference subDr in dr)
                {
                    if (subDr.eXpress_ID == 0)
                    {
                        globalReferences.Add(subDr);
                    }
                }
            }

            return globalReferences;
        }

        /// <summary>
        /// Returns the first reference with that ID, or null if there is none.
        /// </summary>
        public DocumentReference FindReferenceByID(int referenceID)
        {
            foreach (var reference in references)
            {
                if (reference.ID == referenceID)
                {
                    return reference;
                }
            }

            return default;
        }

        /// <summary>
        /// Reads a document reference from the XML node and adds it without notification.
        /// </summary>
        public void AddFromXml(MlReader reader, string NodeName)
        {
            var obj = reader.ReadClassData<DocumentReference>(NodeName);
            // Loading through XML hooks the reference but raises no events and leaves
            // UpdateRequired as it was.
            Add(obj, false);
		}

        private void Item_UpdateStateChanged(object sender, System.EventArgs e)
        {
            UpdateRequired = true;
        }

        /// <summary>
        /// Writes each reference's own element in list order and adds no enclosing element, so the
        /// caller must open and close one around this call.
        /// </summary>
        public void WriteXml(System.Xml.XmlWriter writer)
        {
            //Get the Number of Objects in collection
            int count = references.Count;

            for (int i = 0; i < count; ++i)
            {
                references[i].WriteXml(writer);
            }
        }

        /// <summary>
        /// The field order must mirror Write: version, count, references. Null entries are skipped
        /// and the rest are added without notification.
        /// </summary>
        public void Read(ProjectReader reader)
        {
            // fileVersion
            reader.ReadInt16();

            //Get the Number of Objects in collection
            int refCount = reader.ReadInt32();

            for (int i = 0; i < refCount; ++i)
            {
                var obj = reader.ReadObject<DocumentReference>();
				if (obj != null)
                {
                    Add(obj, false);
                }
            }
        }

        public int Write(ProjectWriter writer)
        {
            writer.Write(FILEVER);

            int count = 0;
            //Get the Number of Objects in collection
            int objCount = references.Count;
            writer.Write(objCount);

            for (int i = 0; i < objCount; ++i)
            {
                count += writer.WriteObject(references[i]);
            }

            // The constant 6 covers the directly written short version (2) and int count (4); the
            // rest is the lengths returned by the reference writes.
            return 6 + count;
        }

        public IEnumerator GetEnumerator()
        {
            return references.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return references.GetEnumerator();
        }

        /// <summary>
        /// Passes the diagnostic to every design reference in every document reference, in list
        /// order.
        /// </summary>
        public void SetDocumentReferencesObjects(WorkbenchDiagnostic diagnostic)
        {
            foreach (DocumentReference dr in references)
            {
                foreach (DesignReference subDr in dr)
                {
                    subDr.SetReferenceObject(diagnostic);
                }
            }
        }
	}
}
