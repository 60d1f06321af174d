/*
 * Holds the lines shown inside a node in ascending Index order and paints them from top to bottom.
 * AddByIndex and RemoveByIndex use a binary search that relies on that order. MoveItemUp and
 * MoveItemDown expect each Index to equal the item's list position, and they re-sort after
 * swapping. Paint stacks the items by adding each one's returned height to a running top.
 */
namespace EVRALIX.Controls.DiagnosticFlow;
using System.Collections;
using System.Collections.Generic;
using SkiaSharp;

public class NodeLayoutItemCollection : IEnumerable<NodeLayoutItem>
{
    /// <summary>
    /// Index that an appended item would get when indexes run from 0 to Count-1.
    /// </summary>
    public int NextIndex
    {
        get
        {
            return _list.Count;
        }
    }

    public NodeLayoutItemCollection()
    {
        // Nothing to do, just a default public constructor
    }

    public readonly List<NodeLayoutItem> _list = new List<NodeLayoutItem>();

    /// <summary>
    /// Matches the exact runtime type, so subclasses do not count. FaultGroupAttributeNode and
    /// TestAttributeNode must also have the same AttributeName, which tells items of those types
    /// apart by attribute; any other type matches on type alone.
    /// </summary>
    public bool ContainsType(Type t, string attributeName)
    {
        foreach (var item in _list)
        {
            if (item.GetType().Equals(t))
            {
                var layoutNode = item as FaultGroupAttributeNode;
                if (layoutNode != null)
                {
                    if (layoutNode.AttributeName == attributeName)
                    {
                        return true;
                    }
                }
                else
                {
                    var testAttributeNode = item as TestAttributeNode;
                    if (testAttributeNode != null)
                    {
                        if (testAttributeNode.AttributeName == attributeName)
                        {
                            return true;
                        }
                    }
                    else
                    {
                        return true;
                    }
                }
            }
        }
        return false;
    }

    public void Paint(SKCanvas canvas, NodeLayout node, NodeLayoutPaintSettings settings, float xratio, float yratio, float dpiScale = 1.0f)
    {
        var curTop = Convert.ToInt32(node.Top * yratio);

        // When the prior step is the same step and the node has an outcome, only TestOutcomeNode
        // and TestOutcomeDescription items are drawn; otherwise every item is drawn.
        if (node.PriorStep is not null && node.PriorStep.CurrentStep == node.CurrentStep && node.HasOutcome)
        {
            foreach (var item in _list)
            {
                if (item is TestOutcomeNode || item is TestOutcomeDescription)
                {
                    curTop += item.Paint(canvas, node, curTop, settings, xratio, yratio, dpiScale);
                }
            }
        }
        else
        {
            foreach (var item in _list)
            {
                curTop += item.Paint(canvas, node, curTop, settings, xratio, yratio, dpiScale);
            }
        }
    }

    /// <summary>
    /// Finds the first position whose Index is not less than the new item's. If that position holds
    /// the same Index, the item goes in front and NormalizeIndexes renumbers the whole list. For
    /// example, adding another 1 to indexes 0, 1, 2 yields 0, 1, 2, 3, with the new item at 1 and
    /// the old ones shifted up. Otherwise the item is inserted or appended, and gaps in the
    /// numbering are kept.
    /// </summary>
    public void AddByIndex(NodeLayoutItem item)
    {
        int index = item.Index;
        int firstIndex = 0;
        int curIndex;
        int count = _list.Count;
        int lastIndex = count;

        while (firstIndex < lastIndex)
        {
            curIndex = firstIndex + (lastIndex - firstIndex) / 2;
            if (_list[curIndex].Index < index)
            {
                firstIndex = curIndex + 1;
            }
            else
            {
                lastIndex = curIndex;
            }
        }

        if (firstIndex < count)
        {
            if (_list[firstIndex].Index == index)
            {
                _list.Insert(firstIndex, item);
                NormalizeIndexes();
                return;
            }
        }

        if (firstIndex >= count)
        {
            _list.Add(item);
            return;
        }

        _list.Insert(firstIndex, item);
    }

    /// <summary>
    /// Uses the same search to remove the first item with an equal Index, which need not be the
    /// same object. Indexes are not renumbered afterwards.
    /// </summary>
    public void RemoveByIndex(NodeLayoutItem item)
    {
        int index = item.Index;
        int firstIndex = 0;
        int curIndex;
        int count = _list.Count;
        int lastIndex = count;

        while (firstIndex < lastIndex)
        {
            curIndex = firstIndex + (lastIndex - firstIndex) / 2;
            if (_list[curIndex].Index < index)
            {
                firstIndex = curIndex + 1;
            }
            else
            {
                lastIndex = curIndex;
            }
        }

        if (firstIndex < count)
        {
            if (_list[firstIndex].Index == index)
            {
                _list.RemoveAt(firstIndex);
            }
        }
    }

    /// <summary>
    /// Swaps Index values with the item one position above and re-sorts. For example, an item at 2
    /// becomes 1 and the one at 1 becomes 2. The first item is left where it is.
    /// </summary>
    public void MoveItemUp(NodeLayoutItem item)
    {
        if (item.Index == 0)
        {
            return;
        }
        _list[item.Index - 1].Index += 1;
        item.Index -= 1;
        this.SortByIndex();
    }

    /// <summary>
    /// Mirror of MoveItemUp; the last item is left where it is.
    /// </summary>
    public void MoveItemDown(NodeLayoutItem item)
    {
        if (item.Index == _list.Count - 1)
        {
            return;
        }
        _list[item.Index + 1].Index -= 1;
        item.Index += 1;
        this.SortByIndex();
    }

    public void SortByIndex()
    {
        _list.Sort((NodeLayoutItem i1, NodeLayoutItem i2) => i1.Index.CompareTo(i2.Index));
    }

    /// <summary>
    /// Rewrites every Index to its list position, from 0 to Count-1.
    /// </summary>
    public void NormalizeIndexes()
    {
        var c = _list.Count;
        for (int i = 0; i < c; ++i)
        {
            _list[i].Index = i;
        }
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
