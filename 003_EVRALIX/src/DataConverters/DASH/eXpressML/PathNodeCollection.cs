using System.Collections;
using System.Collections.Generic;

namespace EVRALIX.DataConverters.DASH.eXpressML
{
    /// <summary>
    /// The outgoing paths of a <see cref="DASH_Shape"/>, in the order they were added.
    /// </summary>
    public class PathNodeCollection : IEnumerable<PathNode>
    {
        private readonly List<PathNode> _list = new List<PathNode>();
        private int _originalCount;

        public int Count { get { return _list.Count; } }

        public PathNode this[int index] { get { return _list[index]; } }

        /// <summary>
        /// True if a path was added or removed, or a path changed, since <see cref="SetOriginalValues"/>.
        /// </summary>
        public bool HasChanged
        {
            get
            {
                if (_list.Count != _originalCount)
                    return true;
                foreach (PathNode path in _list)
                {
                    if (path.HasChanged)
                        return true;
                }
                return false;
            }
        }

        public void Add(PathNode node)
        {
            _list.Add(node);
        }

        public void SetOriginalValues()
        {
            _originalCount = _list.Count;
            foreach (PathNode path in _list)
                path.SetOriginalValues();
        }

        public IEnumerator<PathNode> GetEnumerator()
        {
            return _list.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return _list.GetEnumerator();
        }
    }
}
