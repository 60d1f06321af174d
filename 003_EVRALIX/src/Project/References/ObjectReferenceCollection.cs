/*
 * Keeps ObjectReference entries in a list. XML loading appends them through AddFromXml,
 * SetReferencedObjects resolves each against a design, and SortByTypeAndObject optionally reorders
 * them. Only RemoveAt raises CollectionChanged and sets UpdateRequired. Dispose disposes every
 * entry, empties the list and drops all handlers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using EVRALIX.Xml;

namespace EVRALIX.Project.References
{
    /// <summary>
    /// The object references read from a workbench file, in file order until SortByTypeAndObject.
    /// </summary>
    public class ObjectReferenceCollection : UpdatableObject, IEnumerable<ObjectReference>, IDisposable
    {
        private readonly List<ObjectReference> _list = new List<ObjectReference>();

        public event EventHandler CollectionChanged;

        public int Count => _list.Count;

        public ObjectReference this[int index] => _list[index];

        /// <summary>
        /// Reading adds without notification, so a loaded file is not marked changed.
        /// </summary>
        public void AddFromXml(MlReader reader, string NodeName)
        {
            _list.Add(reader.ReadClassData<ObjectReference>(NodeName));
        }

        public void RemoveAt(int index)
        {
            // A bad index throws here, before anything changes. Disposing first releases the
            // entry's ReferencedObject.
            _list[index].Dispose();
            _list.RemoveAt(index);
            CollectionChanged?.Invoke(this, EventArgs.Empty);
            UpdateRequired = true;
        }

        public void SetReferencedObjects(ProjectData design)
        {
            foreach (ObjectReference reference in _list)
                reference.SetReferencedObject(design);
        }

        /// <summary>
        /// Orders by reference type, then item, object and name.
        /// </summary>
        public void SortByTypeAndObject()
        {
            // List.Sort is unstable, so entries equal on all five keys may swap. Example: two Item
            // references with the same Hier_Ext_ItemID and eXpress_IDs 7 and 3 come out as 3, then
            // 7.
            _list.Sort((a, b) =>
            {
                int c = a.ReferenceType.CompareTo(b.ReferenceType);
                if (c == 0) c = string.CompareOrdinal(a.Hier_Ext_ItemID, b.Hier_Ext_ItemID);
                if (c == 0) c = a.eXpress_ID.CompareTo(b.eXpress_ID);
                if (c == 0) c = a.eXpress_Object_ID.CompareTo(b.eXpress_Object_ID);
                if (c == 0) c = string.CompareOrdinal(a.Name, b.Name);
                return c;
            });
        }

        public IEnumerator<ObjectReference> GetEnumerator() => _list.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => _list.GetEnumerator();

        public void Dispose()
        {
            foreach (ObjectReference reference in _list)
                reference.Dispose();
            _list.Clear();
            ClearUpdateStateChanged();
            // Setting the event to null releases subscribers, so they are no longer held by this
            // collection.
            CollectionChanged = null;
        }
    }
}
