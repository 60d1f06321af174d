/*
 * Defines a reference to a dependency matrix, made of an ID, a name and an optional filename, plus
 * a collection of such references. A reference's setters ignore equal values and otherwise set
 * UpdateRequired, whose change of value fires UpdateStateChanged. The collection subscribes to
 * each reference it adds and marks itself changed on those events. It keeps references in
 * ascending ID order with unique IDs through a binary-search Add, raises CollectionChanged on
 * notifying additions and on Clear, and disposes the references it clears. References read and
 * write themselves as DependencyMatrixReference XML elements; the collection has no XML methods of
 * its own.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using EVRALIX.Xml;

namespace EVRALIX.DataConverters.DependencyMatrix
{
    /// <summary>
    /// Container for a complete dependency matrix reference
    /// </summary>
    public class DependencyMatrixReference : IXmlReader, IDisposable
    {
        /// <summary>
        /// Fires only when UpdateRequired's value actually changes through its setter;
        /// ResetUpdateRequired clears the flag silently.
        /// </summary>
        public event EventHandler UpdateStateChanged;

        private void OnUpdateStateChanged(EventArgs e)
        {
            UpdateStateChanged?.Invoke(sender: this, e: e);
        }


        /// <summary>
        /// Both constructors set the strings to empty; the public one sets the ID to -1, and the
        /// internal one takes the ID from its argument.
        /// </summary>
        private int _id;
        private string _name;
        private string _filename; // Only used on import/export

        public int ID
        {
            get => _id;
            set
            {
                // Equal values return early, so reassigning the current value does not mark the
                // reference changed; Name and Filename follow the same pattern.
                if (_id == value) return;
                _id = value;
                UpdateRequired = true;
            }
        }
        public string Name
        {
            get => _name;
            set
            {
                if (_name == value) return;
                _name = value;
                UpdateRequired = true;
            }
        }
        public string Filename
        {
            get => _filename;
            set
            {
                if (_filename == value) return;
                _filename = value;
                UpdateRequired = true;
            }
        }

        #region UpdateStatus

        private bool updateRequired = false;

        /// <summary>
        /// Assigning the value it already holds does nothing, so a run of edits fires
        /// UpdateStateChanged only once.
        /// </summary>
        public bool UpdateRequired
        {
            get { return updateRequired; }
            set
            {
                if (updateRequired != value)
                {
                    updateRequired = value;
                    OnUpdateStateChanged(EventArgs.Empty);
                }
            }
        }
        public void ResetUpdateRequired()
        {
            updateRequired = false;
        }

        #endregion

        #region Constructor

        public DependencyMatrixReference()
        {
            _id = -1;
            _name = string.Empty;
            _filename = string.Empty;
        }
        /// <summary>
        /// Internal; the collection's AddNewReference uses it to create a reference with the next
        /// free ID.
        /// </summary>
        internal DependencyMatrixReference(int id)
        {
            _id = id;
            _name = string.Empty;
            _filename = string.Empty;
        }

        #endregion
        #region IDisposable

        private bool disposedValue;
        /// <summary>
        /// disposedValue turns repeated calls into no-ops. Disposal only detaches
        /// UpdateStateChanged handlers, because a reference holds nothing else to release.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    // dispose managed state (managed objects)
                    if (UpdateStateChanged is not null)
                        foreach (EventHandler d in UpdateStateChanged.GetInvocationList().Cast<EventHandler>())
                            UpdateStateChanged -= d;
                }

                disposedValue = true;
            }
        }
        public void Dispose()
        {
            // Do not change this code. Put cleanup code in 'Dispose(bool disposing)' method
            Dispose(disposing: true);
            GC.SuppressFinalize(obj: this);
        }

        #endregion

        /// <summary>
        /// Copies the three values through the fields, so no flag or event fires; a null source
        /// leaves this reference unchanged.
        /// </summary>
        public void Update(DependencyMatrixReference? configuration)
        {
            if (configuration is null)
                return;

            _id = configuration.ID;
            _name = configuration.Name;
            _filename = configuration.Filename;
        }
        #region Serialization
        public void InitializeReader(MlReader reader)
        {
            // Unlike Import and Update, these assignments go through the setters. An ID or Name
            // that differs from the current value sets UpdateRequired and fires
            // UpdateStateChanged; for example, reading ID 2 into a default reference whose ID is
            // -1 does this.
            ID = reader.ReadAttributeIntValue("ID");
            Name = reader.ReadAttributeTextValue("Name");
        }

        public bool Import(MlReader reader, string NodeName)
        {
            // Only a Filename child is consumed, and it is stored directly without marking the
            // reference changed. A missing value becomes an empty string, and other names return
            // false.
            if (NodeName.Equals("Filename"))
                _filename = reader.ReadTextNodeValue(nodeName: NodeName) ?? string.Empty;
            else
                return false;

            return true;
        }

        public void WriteXml(XmlWriter writer)
        {
            writer.WriteStartElement("DependencyMatrixReference");
            writer.WriteAttributeString(localName: "ID", value: _id.ToString());
            writer.WriteAttributeString(localName: "Name", value: _name);
            // Filename is written only when it has non-whitespace text; otherwise the reloaded
            // field keeps its empty default.
            if (!string.IsNullOrWhiteSpace(_filename))
                writer.WriteElementString(localName: "Filename", value: _filename);
            writer.WriteEndElement();
        }
        #endregion
    }

    /// <summary>
    /// Collection for dependency matrix file references
    /// </summary>
    public class DependencyMatrixReferenceCollection : IEnumerable<DependencyMatrixReference>, IDisposable
    {
        /// <summary>
        /// Raised by Add with notify true and by Clear.
        /// </summary>
        public event EventHandler CollectionChanged;
        protected virtual void OnCollectionChanged(EventArgs e)
        {
            CollectionChanged?.Invoke(this, e);
        }
        public event EventHandler UpdateStateChanged;

        private void OnUpdateStateChanged(EventArgs e)
        {
            UpdateStateChanged?.Invoke(sender: this, e: e);
        }

        #region Objects
        private bool updateRequired = false;

        /// <summary>
        /// Gets or sets flag to indicate that there is a change in the data
        /// </summary>
        public bool UpdateRequired
        {
            get { return updateRequired; }
            // Raises UpdateStateChanged on every assignment, even when the value is unchanged.
            set { updateRequired = value; OnUpdateStateChanged(EventArgs.Empty); }
        }

        /// <summary>
        /// Clears this flag and each reference's flag without firing any event.
        /// </summary>
        public void ResetUpdateRequired()
        {
            updateRequired = false;
            foreach (DependencyMatrixReference reference in _list)
                reference.ResetUpdateRequired();
        }

        /// <summary>
        /// Any change in a child reference's flag, including back to false through its setter, sets
        /// this collection's flag.
        /// </summary>
        private void Object_UpdateStateChanged(object? sender, EventArgs e)
        {
            UpdateRequired = true;
        }
        #endregion

        #region Private Data

        /// <summary>
        /// Kept in ascending ID order with unique IDs by Add, the only method that inserts into it.
        /// </summary>
        private readonly List<DependencyMatrixReference> _list = new List<DependencyMatrixReference>();

        #endregion

        #region Constructor
        public DependencyMatrixReferenceCollection()
        {
        }

        #endregion
        #region IDisposable

        private bool disposedValue;
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    // dispose managed state (managed objects)

                    if (CollectionChanged is not null)
                        foreach (EventHandler d in CollectionChanged.GetInvocationList().Cast<EventHandler>())
                            CollectionChanged -= d;

                    if (UpdateStateChanged is not null)
                        foreach (EventHandler d in UpdateStateChanged.GetInvocationList().Cast<EventHandler>())
                            UpdateStateChanged -= d;

                    // Handlers are detached first, so the events Clear raises reach no
                    // subscribers.
                    Clear();
                }

                disposedValue = true;
            }
        }
        public void Dispose()
        {
            // Do not change this code. Put cleanup code in 'Dispose(bool disposing)' method
            Dispose(disposing: true);
            GC.SuppressFinalize(this);
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Gets the next available ID
        /// </summary>
        /// <returns></returns>
        public int GetNextID()
        {
            // One more than the highest ID, or 0 when the list is empty: IDs 2 and 5 give 6, and a
            // list holding only ID -1 gives 0.
            int id = 0;
            foreach (DependencyMatrixReference reference in _list)
                if (reference.ID >= id)
                    id = reference.ID + 1;

            return id;
        }
        public DependencyMatrixReference AddNewReference()
        {
            DependencyMatrixReference newReference = new DependencyMatrixReference(GetNextID());
            // The new ID is higher than every existing one, so Add appends it and cannot reject
            // it.
            Add(reference: newReference, notify: true);
            return newReference;
        }

        /// <summary>
        /// A null reference, or one whose ID is already present, is ignored without any signal to
        /// the caller.
        /// </summary>
        public void Add(DependencyMatrixReference? reference, bool notify)
        {
            if (reference is null)
                return;

            int id = reference.ID;

            // Binary search for insertion index
            int left = 0, mid, right = _list.Count;
            // left ends at the first index whose ID is not less than id. For IDs 2, 5 and id 3,
            // mid 1 (5 ≥ 3) sets right to 1, then mid 0 (2 < 3) sets left to 1, so the reference
            // is inserted at index 1.
            while (left < right)
            {
                mid = left + (right - left) / 2;
                if (_list[mid].ID < (id))
                    left = mid + 1;
                else
                    right = mid;
            }

            if (left < _list.Count && _list[left].ID == (id))
                return; // Already exists

            if (left == _list.Count)
                _list.Add(reference);
            else
                _list.Insert(left, reference);

            reference.UpdateStateChanged += Object_UpdateStateChanged;
            // With notify false the reference is still subscribed, but the flag and
            // CollectionChanged are left alone.
            if (notify)
            {
                UpdateRequired = true;
                OnCollectionChanged(EventArgs.Empty);
            }
        }

        public void Clear()
        {
            foreach (DependencyMatrixReference reference in _list)
                if (reference is not null)
                {
                    reference.UpdateStateChanged -= Object_UpdateStateChanged;
                    // Each reference is disposed, so the collection owns them; the flag and
                    // CollectionChanged fire even when the list was empty.
                    reference.Dispose();
                }
            _list.Clear();
            UpdateRequired = true;

            OnCollectionChanged(EventArgs.Empty);
        }

        public IEnumerator<DependencyMatrixReference> GetEnumerator()
        {
            return _list.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return _list.GetEnumerator();
        }

        #endregion
    }
}
