/*
 * Keeps a list of dependency matrix converters, passes on their edit notifications, and reads and
 * writes them as a DependencyMatrices XML element. Add and Remove find entries by binary search on
 * ID, so they rely on the list being in ascending ID order; Add keeps that order and rejects
 * duplicate IDs. Every converter placed in the list is subscribed to Object_UpdateStateChanged, so
 * a change in any converter's flag marks the whole collection as changed. Structural changes raise
 * CollectionChanged, and the collection disposes the converters it clears or replaces.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using EVRALIX.Xml;

namespace EVRALIX.DataConverters.DependencyMatrix
{
    /// <summary>
    /// Collection of dependency matrix converters
    /// </summary>
    public class DependencyMatrixConverterCollection : IEnumerable<DependencyMatrixConverter>, IDisposable, IXmlReader
    {
        /// <summary>
        /// Raised after Add or Remove with notify true, and after Clear, Update and GetNewMatrix;
        /// Import does not raise it.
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
            // Unlike the converter's flag, this setter raises UpdateStateChanged on every
            // assignment, even when the value does not change.
            set { updateRequired = value; OnUpdateStateChanged(EventArgs.Empty); }
        }

        /// <summary>
        /// Clears this flag and each converter's flag through the silent ResetUpdateRequired
        /// methods, so neither the collection nor its converters fire UpdateStateChanged.
        /// </summary>
        public void ResetUpdateRequired()
        {
            updateRequired = false;
            foreach (DependencyMatrixConverter converter in _list)
                converter.ResetUpdateRequired();
        }

        /// <summary>
        /// A converter raises UpdateStateChanged whenever its flag changes, including back to false
        /// through its setter, and every such event sets this collection's flag.
        /// </summary>
        private void Object_UpdateStateChanged(object? sender, EventArgs e)
        {
            UpdateRequired = true;
        }
        #endregion

        #region Private Data

        /// <summary>
        /// Owns its converters: Clear, Update and Dispose dispose them, while Remove only detaches
        /// the one it removes.
        /// </summary>
        private readonly List<DependencyMatrixConverter> _list = new List<DependencyMatrixConverter>();

        #endregion

        #region Constructor
        public DependencyMatrixConverterCollection()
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

                    // Handlers were removed above, so the events that Clear raises reach no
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
            // Returns one more than the highest ID, or 0 when the list is empty. For example, IDs
            // 0, 3 and 7 give 8, and gaps are never reused; a list holding only ID -1 gives 0.
            int id = 0;
            foreach (DependencyMatrixConverter converter in _list)
                if (converter.ID >= id)
                    id = converter.ID + 1;

            return id;
        }
        public DependencyMatrixConverter AddNewConverter()
        {
            // The new ID is higher than every existing ID, so Add places it at the end and cannot
            // reject it as a duplicate.
            DependencyMatrixConverter newConverter = new DependencyMatrixConverter(GetNextID());
            Add(matrix: newConverter, notify: true);
            return newConverter;
        }
        public bool Add(DependencyMatrixConverter matrix, bool notify)
        {
            if (matrix is null)
                return false;

            int id = matrix.ID;

            // Binary search for insertion index
            int left = 0, mid, right = _list.Count;
            // Lower-bound binary search: left ends at the first index whose ID is not less than
            // id. For IDs 1, 4, 9 and id 5, mid 1 (4 < 5) sets left to 2, then mid 2 (9 ≥ 5) sets
            // right to 2, so the converter is inserted at index 2. Computing mid as left plus half
            // the gap avoids int overflow.
            while (left < right)
            {
                mid = left + (right - left) / 2;
                if (_list[mid].ID < (id))
                    left = mid + 1;
                else
                    right = mid;
            }

            // A converter whose ID is already present is rejected with false and is not
            // subscribed.
            if (left < _list.Count && _list[left].ID == (id))
                return false; // Already exists

            if (left == _list.Count)
                _list.Add(matrix);
            else
                _list.Insert(left, matrix);

            matrix.UpdateStateChanged += Object_UpdateStateChanged;
            // With notify false the converter is still inserted and subscribed, but the flag and
            // CollectionChanged are left alone.
            if (notify)
            {
                UpdateRequired = true;
                OnCollectionChanged(EventArgs.Empty);
            }

            return true;
        }
        public bool Remove(DependencyMatrixConverter matrix, bool notify)
        {
            if (matrix is null)
                return false;

            // Matching is by ID alone, so whichever entry holds that ID is the one removed.
            int id = matrix.ID;

            // Binary search for the entry
            int left = 0, mid, right = _list.Count;
            while (left < right)
            {
                mid = left + (right - left) / 2;
                if (_list[mid].ID < id)
                    left = mid + 1;
                else
                    right = mid;
            }

            // The method returns true whether or not an entry was found; only a null argument
            // gives false.
            if (left < _list.Count && _list[left].ID == id)
            {
                // The handler is detached from the argument, and the removed converter is not
                // disposed.
                matrix.UpdateStateChanged -= Object_UpdateStateChanged;
                _list.RemoveAt(left);
                if (notify)
                {
                    UpdateRequired = true;
                    OnCollectionChanged(EventArgs.Empty);
                }
                return true;
            }
            else
                return true; // Nothing to remove
        }

        public void Clear()
        {
            foreach (DependencyMatrixConverter converter in _list)
                if (converter is not null)
                {
                    converter.UpdateStateChanged -= Object_UpdateStateChanged;
                    converter.Dispose();
                }
            _list.Clear();
            // Sets the flag and raises CollectionChanged even when the list was already empty.
            UpdateRequired = true;

            OnCollectionChanged(EventArgs.Empty);
        }

        public IEnumerator<DependencyMatrixConverter> GetEnumerator()
        {
            return _list.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return _list.GetEnumerator();
        }

        /// <summary>
        /// Replaces the contents with fresh copies. The existing converters are detached and
        /// disposed, and each source converter is copied into a new instance, so the two
        /// collections share no converter objects. The copies are appended in source order without
        /// the ID search that Add uses.
        /// </summary>
        public void Update(DependencyMatrixConverterCollection dependencyMatrixes)
        {
            foreach (DependencyMatrixConverter converter in _list)
                if (converter is not null)
                {
                    converter.UpdateStateChanged -= Object_UpdateStateChanged;
                    converter.Dispose();
                }
            _list.Clear();            
            foreach (DependencyMatrixConverter converter in dependencyMatrixes)
            {
                DependencyMatrixConverter newDependencyMatrixConverter = new DependencyMatrixConverter();
                newDependencyMatrixConverter.Update(converter);
                newDependencyMatrixConverter.UpdateStateChanged += Object_UpdateStateChanged;
                _list.Add(newDependencyMatrixConverter);
            }
            UpdateRequired = true;
            OnCollectionChanged(EventArgs.Empty);
        }

        public DependencyMatrixConverter GetNewMatrix(string name, string description)
        {
            // Appended directly; because GetNextID is higher than every ID, appending keeps
            // ascending order.
            DependencyMatrixConverter matrix = new DependencyMatrixConverter(GetNextID(), name, description);
            _list.Add(matrix);
            matrix.UpdateStateChanged += Object_UpdateStateChanged;
            UpdateRequired = true;
            OnCollectionChanged(EventArgs.Empty);
            return matrix;
        }
        #endregion

        #region Serialization
        public bool Import(MlReader reader, string NodeName)
        {
            // Each DependencyMatrix child element is read into a new converter and appended in
            // document order. This skips the ID search and duplicate check in Add and leaves the
            // flag and CollectionChanged untouched.
            if (NodeName.Equals("DependencyMatrix"))
            {
                DependencyMatrixConverter? matrix = reader.ReadClassData<DependencyMatrixConverter>(nodeName: NodeName);
                if (matrix is not null)
                {
                    _list.Add(matrix);
                    matrix.UpdateStateChanged += Object_UpdateStateChanged;
                }
            }
            else
                return false;

            return true;
        }
        public void WriteXml(XmlWriter writer)
        {
            // Writes each converter's DependencyMatrix element, in list order, inside one
            // DependencyMatrices element.
            writer.WriteStartElement("DependencyMatrices");
            foreach (DependencyMatrixConverter converter in _list)
                converter.WriteXml(writer);
            writer.WriteEndElement();
        }
        #endregion
    }
}
