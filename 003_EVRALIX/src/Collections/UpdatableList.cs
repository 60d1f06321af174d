using System.Collections;
using System.Xml;
using EVRALIX.Xml;

namespace EVRALIX.Collections
{
    /// <summary>
    /// A list of project objects saved as one XML element. Adding, removing or reordering sets
    /// UpdateRequired (raising UpdateStateChanged) and raises CollectionChanged; items read from
    /// a file (AddLoaded) change neither. Disposing the list disposes its items.
    /// </summary>
    public abstract class UpdatableList<T> : IEnumerable<T>, IXmlReader, IDisposable where T : class
    {
        protected readonly List<T> _list = new List<T>();
        private bool _updateRequired;

        public event EventHandler UpdateStateChanged;

        public event EventHandler CollectionChanged;

        /// <summary>
        /// Name of the element the list is written as.
        /// </summary>
        protected abstract string ElementName { get; }

        protected abstract void WriteItem(XmlWriter writer, T item);

        public abstract bool Import(MlReader reader, string NodeName);

        public int Count => _list.Count;

        public T this[int index] => _list[index];

        public bool UpdateRequired
        {
            get => _updateRequired;
            set
            {
                _updateRequired = value;
                UpdateStateChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Clears the flag without raising UpdateStateChanged.
        /// </summary>
        public void ResetUpdateRequired()
        {
            _updateRequired = false;
        }

        public virtual void Add(T item)
        {
            _list.Add(item);
            OnCollectionChanged();
        }

        public void Sort(Comparison<T> comparison)
        {
            _list.Sort(comparison);
            OnCollectionChanged();
        }

        /// <summary>
        /// Adds an item read from a file, without marking the list changed.
        /// </summary>
        protected void AddLoaded(T item)
        {
            if (item != null)
                _list.Add(item);
        }

        protected void OnCollectionChanged()
        {
            UpdateRequired = true;
            CollectionChanged?.Invoke(this, EventArgs.Empty);
        }

        public void WriteXml(XmlWriter writer)
        {
            writer.WriteStartElement(ElementName);
            foreach (T item in _list)
            {
                WriteItem(writer, item);
            }
            writer.WriteEndElement();
        }

        public void Dispose()
        {
            UpdateStateChanged = null;
            CollectionChanged = null;
            foreach (T item in _list)
            {
                (item as IDisposable)?.Dispose();
            }
            _list.Clear();
            GC.SuppressFinalize(this);
        }

        public IEnumerator<T> GetEnumerator() => _list.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => _list.GetEnumerator();
    }
}
