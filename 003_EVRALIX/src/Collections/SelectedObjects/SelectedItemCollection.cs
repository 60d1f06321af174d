using System.Collections;

namespace EVRALIX.Collections.SelectedObjects
{
    /// <summary>
    /// The selected items of one kind, in the order they were selected, each item once.
    /// </summary>
    public class SelectedItemCollection<T> : IEnumerable<T> where T : class
    {
        private readonly List<T> _list = new List<T>();

        public T this[int index] => _list[index];

        public int Count => _list.Count;

        public bool Contains(T item)
        {
            return _list.Contains(item);
        }

        /// <summary>
        /// Returns false when the item is already selected.
        /// </summary>
        public bool Add(T item)
        {
            if (item == null || _list.Contains(item))
                return false;
            _list.Add(item);
            return true;
        }

        public void Clear()
        {
            _list.Clear();
        }

        public IEnumerator<T> GetEnumerator() => _list.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => _list.GetEnumerator();
    }
}
