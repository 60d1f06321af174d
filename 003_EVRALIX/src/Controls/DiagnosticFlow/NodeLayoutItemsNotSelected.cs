/*
 * Holds node lines in alphabetical order of Name. Add re-sorts the whole list after each insert,
 * while Remove keeps the order without re-sorting.
 */
namespace EVRALIX.Controls.DiagnosticFlow;

using System.Collections;
using System.Collections.Generic;

public class NodeLayoutItemsNotSelected : IEnumerable<NodeLayoutItem>
{
    public NodeLayoutItemsNotSelected()
    {
        // Nothing to do, just a default public constructor
    }

    public readonly List<NodeLayoutItem> _list = new List<NodeLayoutItem>();

    public void Add(NodeLayoutItem item)
    {
        _list.Add(item);
        this.SortAlphabetically();
    }

    public void Remove(NodeLayoutItem item)
    {
        _list.Remove(item);
    }

    /// <summary>
    /// string.CompareTo compares using the current culture, so the order can vary with the culture
    /// setting.
    /// </summary>
    public void SortAlphabetically()
    {
        _list.Sort((NodeLayoutItem i1, NodeLayoutItem i2) => i1.Name.CompareTo(i2.Name));
    }

    public IEnumerator<NodeLayoutItem> GetEnumerator()
    {
        return _list.GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return _list.GetEnumerator();
    }
}
