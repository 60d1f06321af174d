using EVRALIX.Xml;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace EVRALIX.DataConverters.MSWordReports
{
    /// <summary>
    /// Collection of report definitions kept sorted by their ID.
    /// </summary>
    public class TRDDefinitionCollection : IXmlReader, IEnumerable<TRDDefinition>, IDisposable
    {
        #region Fields
        private bool updateRequired = false;

        #endregion // Fields

        #region Events

        public event EventHandler UpdateStateChanged;
        private void OnUpdateStateChanged(EventArgs e)
        {
            UpdateStateChanged?.Invoke(this, e);
        }

        public event EventHandler CollectionChanged;
        protected virtual void OnCollectionChanged(EventArgs e)
        {
            CollectionChanged?.Invoke(this, e);
        }
        #endregion // Events

        #region Properties

        public bool UpdateRequired
        {
            get { return updateRequired; }
            set
            {
                updateRequired = value;
                OnUpdateStateChanged(EventArgs.Empty);
            }
        }

        /// <summary>
        /// Only to be called by parent directly.
        /// </summary>
        public void ResetUpdateRequired()
        {
            updateRequired = false;
            int count = _list.Count;
            while (--count >= 0)
            {
                _list[count].ResetUpdateRequired();
            }
        }

        /// <summary>
        /// Returns null when the collection is empty. Otherwise returns the definition with the
        /// lowest ID while the list is in ID order.
        /// </summary>
        public TRDDefinition FirstTRDDefinition
        {
            get
            {
                if (_list.Count == 0)
                {
                    return null;
                }
                return _list[0];
            }
        }

        #endregion // Properties

        #region Fields

        /// <summary>
        /// List of the definitions stored in ID sorted order. 
        /// This is an internal list to this collection class and is never passed to the caller.
        /// </summary>
        private readonly List<TRDDefinition> _list = new List<TRDDefinition>(); // sorted list

        #endregion // Fields

        #region Methods

        /// <summary>
        /// Creates a new, empty definition collection
        /// </summary>
        public TRDDefinitionCollection()
        {
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        public void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (UpdateStateChanged != null)
                {
                    foreach (EventHandler del in UpdateStateChanged.GetInvocationList().Cast<EventHandler>())
                    {
                        UpdateStateChanged -= del;
                    }
                }
                foreach (TRDDefinition definition in _list)
                {
                    definition.Dispose();
                }
                _list.Clear();
            }
        }
        /// <summary>
        /// Access a definition by its index in the collection
        /// </summary>
        public TRDDefinition this[int index]
        {
            get
            {
                return _list[index];
            }
            set
            {
                // Replaces the entry in place without re-sorting or subscribing. Find and Add need
                // the ID order kept, so the caller must preserve it.
                _list[index] = value;
            }
        }

        /// <summary>
        /// Add a definition to the collection and maintain the sorted order.
        /// </summary>
        /// <param name="definition">The definition to be added</param>
        public void Add(TRDDefinition definition)
        {
            int count = _list.Count;
            if (count == 0)

            {
                _list.Add(definition);
                return;
            }
            // Lower-bound binary search on ID. With IDs [0, 2, 5], adding 3 gives min = 2 and the
            // list becomes [0, 2, 3, 5]. Adding 2 is a duplicate, so it returns without replacing
            // the stored definition.
            int min = 0;
            int mid;
            int findID = definition.ID;
            int max = count;
            while (min < max)
            {
                mid = min + (max - min) / 2;
                if (_list[mid].ID < findID)
                    min = mid + 1;
                else
                    max = mid;
            }
            if (min < count) // we found the field, existig field below lower bounds.
            {
                if (_list[min].ID == findID)
                {
                    // if we already have a definition with this ID return with no change.
                    return;
                }
            }
            _list.Insert(min, definition);
        }

        /// <summary>
        /// Finds the definition with the specified ID.
        /// </summary>
        /// <param name="ID">The ID of the definition to find.</param>
        /// <returns>The definition if the ID exists in the list; otherwise <b>null</b>.</returns>
        public TRDDefinition Find(int ID)
        {
            // Relies on _list being in ID order. Returns null when the ID is absent or the list is
            // empty.
            int min = 0;
            int mid;
            int max = _list.Count;
            int smax = max;
            while (min < smax)
            {
                mid = min + (smax - min) / 2;
                if (_list[mid].ID < ID)
                    min = mid + 1;
                else
                    smax = mid;
            }
            if (min < max) // we found the field, existig field below lower bounds.
            {
                if (_list[min].ID == ID)
                {
                    return _list[min];
                }
            }
            return null;
        }

        public bool Import(MlReader reader, string NodeName)
        {
            if (NodeName.Equals("TRDDefinition"))
            {
                // Definitions are appended in file order without sorting. Find and Add hold only
                // if the file was written in ID order, which WriteXml does.
                TRDDefinition definition = reader.ReadClassData<TRDDefinition>(NodeName);
                definition.UpdateStateChanged += new EventHandler(Object_UpdateStateChanged);
                _list.Add(definition);
            }
            else { return false; }
            return true;
        }

        private void Object_UpdateStateChanged(object sender, EventArgs e)
        {
            UpdateRequired = true;
        }

        public void WriteXml(System.Xml.XmlWriter writer)
        {
            writer.WriteStartElement("TRDDefinitions");
            // Written in list order, which is ID order, so a file saved here reloads already
            // sorted.
            foreach (TRDDefinition definition in _list)
            {
                definition.WriteXml(writer);
            }
            writer.WriteEndElement();
        }

        #region IEnumerable Members

        public IEnumerator<TRDDefinition> GetEnumerator()
        {
            return _list.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return _list.GetEnumerator();
        }

        IEnumerator<TRDDefinition> IEnumerable<TRDDefinition>.GetEnumerator()
        {
            return _list.GetEnumerator();
        }
        #endregion

        /// <summary> Returns the number of <b>TRDDefinitions</b> within the collection.</summary>
        /// <value>The number TRDDefinitions contained in the collection.</value>
        public int Count { get { return _list.Count; } }

        /// <summary>
        /// Removes the definition at the specified index from the list
        /// </summary>
        /// <param name="index">The index of the item to remove</param>
        public void RemoveAt(int index)
        {
            _list.RemoveAt(index);
        }

        public bool Remove(TRDDefinition definition)
        {
            return _list.Remove(definition);
        }

        /// <summary>
        /// Clears the collection of definitions
        /// </summary>
        public void Clear()
        {
            // The definitions are neither disposed nor unsubscribed here.
            _list.Clear();
        }

        /// <summary>
        /// Performs the specified action on each element of the <see cref="List"/>.
        /// </summary>
        /// <param name="action">The <c>Sytem.Action</c> delegate to perform on each element of the <see cref="List"/>.</param>
        public void ForEach(Action<TRDDefinition> action)
        {
            _list.ForEach(action);
        }

        /// <summary> Determines the ID that should be used for any new TRDDefinition to be added</summary>
        public int NextDefinitionID
        {
            get
            {
                if (_list.Count == 0)
                {
                    return 0;
                }
                else
                {
                    // One past the highest ID, so gaps are never reused: IDs {0, 4, 7} give 8. A
                    // maximum of int.MaxValue wraps to int.MinValue in the default unchecked
                    // context.
                    return _list.Max(definition => definition.ID) + 1;
                }
            }
        }

        /// <summary> Sorts the definitions by ID.</summary>
        public void Sort()
        {
            _list.Sort(CompareByID);
        }

        private int CompareByID(TRDDefinition definition1, TRDDefinition definition2)
        {
            return definition1.ID.CompareTo(definition2.ID);
        }

        public void AddRange(IEnumerable<TRDDefinition> definitions)
        {
            // Appended without sorting or subscribing. Call Sort before relying on Find or Add.
            _list.AddRange(definitions);
        }

        /// <summary>
        /// Replaces all contents with copies of another collection's definitions. The old
        /// definitions are unsubscribed and disposed first, so their handlers stop marking this
        /// collection dirty. Dirty state and CollectionChanged are then raised once for the whole
        /// replacement.
        /// </summary>
        public void Update(TRDDefinitionCollection definitions)
        {
            foreach (TRDDefinition definition in _list)
            {
                // Entries can be null, because the indexer setter and AddRange store whatever they
                // are given.
                if (definition != null)
                {
                    definition.UpdateStateChanged -= Object_UpdateStateChanged;
                    definition.Dispose();
                }
            }
            _list.Clear();
            TRDDefinition newDefinition;
            foreach (TRDDefinition definition in definitions)
            {
                // Each copy is built with the source as its template, so script items and fields
                // are cloned rather than shared. The copies keep the source's order.
                newDefinition = new TRDDefinition(definition.ID, definition.Name, definition.Description, definition);
                newDefinition.UpdateStateChanged += new EventHandler(Object_UpdateStateChanged);
                _list.Add(newDefinition);
            }
            UpdateRequired = true;
            OnCollectionChanged(EventArgs.Empty);
        }

        /// <summary>
        /// Creates a new definition from the template with the next free ID, adds it to the collection
        /// and returns it.
        /// </summary>
        public TRDDefinition GetNewDefinition(TRDDefinition template, string name, string description)
        {
            // NextDefinitionID is above every stored ID, so Add never meets a duplicate and the new
            // definition goes at the end.
            TRDDefinition newDefinition = new TRDDefinition(NextDefinitionID, name, description, template);
            newDefinition.UpdateStateChanged += new EventHandler(Object_UpdateStateChanged);
            Add(newDefinition);
            UpdateRequired = true;
            return newDefinition;
        }
        #endregion //Methods
    }
}
