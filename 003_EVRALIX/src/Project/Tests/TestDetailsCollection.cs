using System.Collections;

namespace EVRALIX.Project.Tests
{
    /// <summary>
    /// The workbench details of the diagnostic's tests. Adding with updateRequired, removing and
    /// sorting set UpdateRequired, which raises UpdateStateChanged.
    /// </summary>
    public class TestDetailsCollection : IEnumerable<TestDetails>, IDisposable
    {
        private readonly List<TestDetails> _list = new List<TestDetails>();
        private bool _updateRequired;

        public event EventHandler UpdateStateChanged;

        public int Count => _list.Count;

        public TestDetails this[int index] => _list[index];

        public bool UpdateRequired
        {
            get => _updateRequired;
            set
            {
                _updateRequired = value;
                UpdateStateChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public void ResetUpdateRequired()
        {
            _updateRequired = false;
        }

        /// <summary>
        /// Adds test details read from a file; null is ignored.
        /// </summary>
        public void Add(TestDetails testDetails)
        {
            Add(testDetails, false);
        }

        /// <summary>
        /// With updateRequired the collection is marked changed.
        /// </summary>
        public void Add(TestDetails testDetails, bool updateRequired)
        {
            if (testDetails == null)
                return;
            _list.Add(testDetails);
            if (updateRequired)
                UpdateRequired = true;
        }

        public void RemoveAt(int index)
        {
            _list.RemoveAt(index);
            UpdateRequired = true;
        }

        public TestDetails Find(int id)
        {
            return _list.Find(t => t.ID == id);
        }

        /// <summary>
        /// Orders the details by test ID.
        /// </summary>
        public void Sort()
        {
            _list.Sort((t1, t2) => t1.ID.CompareTo(t2.ID));
        }

        public void Dispose()
        {
            UpdateStateChanged = null;
            foreach (TestDetails testDetails in _list)
                (testDetails as IDisposable)?.Dispose();
            _list.Clear();
        }

        public IEnumerator<TestDetails> GetEnumerator() => _list.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => _list.GetEnumerator();
    }
}
