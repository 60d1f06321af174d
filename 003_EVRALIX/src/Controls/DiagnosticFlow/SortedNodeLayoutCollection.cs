/*
 * Keeps node layouts sorted by a 64-bit key with the fail outcome in the upper 32 bits and the
 * step ID in the lower 32, the same key that StepOutcomeID.CheckID builds. AddToAllNodes and Find
 * by StepOutcomeID binary-search on that key. Find by step scans the whole list, because the nodes
 * of one step are spread across it by outcome.
 */
using EVRALIX.Project.Diagnostics;

namespace EVRALIX.Controls.DiagnosticFlow;

using System;
using System.Collections;
using System.Collections.Generic;

public class SortedNodeLayoutCollection : IEnumerable<NodeLayout>
{

    private readonly List<NodeLayout> _list = new List<NodeLayout>();

    public SortedNodeLayoutCollection()
    {
        // Nothing to do, just a default public constructor
    }

    /// <summary>
    /// Returns true only when the node was added.
    /// </summary>
    public bool AddToAllNodes(NodeLayout node)
    {
        // For example, FailOutcome 1 and step 5 give 4294967301. A key of 0 is refused, so a node
        // with step 0 and outcome 0 is never added.
        var checkID = Convert.ToInt64(node.FailOutcome) << 32 | Convert.ToInt64(node.DiagnosticStep_ID);
        if (checkID == 0)
        {
            return false;
        }

        int firstIndex = 0;
        int curIndex;
        int count = _list.Count;
        int lastIndex = count;
        NodeLayout n;
        var nodeCheckID = Convert.ToInt64(node.FailOutcome) << 32 | Convert.ToInt64(node.DiagnosticStep_ID);

        while (firstIndex < lastIndex)
        {
            curIndex = firstIndex + (lastIndex - firstIndex) / 2;
            n = _list[curIndex];
            var testCheckID = Convert.ToInt64(n.FailOutcome) << 32 | Convert.ToInt64(n.DiagnosticStep_ID);
            if (testCheckID < nodeCheckID)
            {
                firstIndex = curIndex + 1;
            }
            else
            {
                lastIndex = curIndex;
            }
        }

        // firstIndex is the first node whose key is not smaller. A node there with the same step
        // and outcome is a duplicate and returns false; otherwise the new node goes in front of it
        // to keep the order.
        if (_list.Count > firstIndex)
        {
            n = _list[firstIndex];
            if (firstIndex < count && n.DiagnosticStep_ID == node.DiagnosticStep_ID && n.FailOutcome == node.FailOutcome)
            {
                return false;
            }
            else
            {
                _list.Insert(firstIndex, node);
                return true;
            }
        }
        else
        {
            _list.Add(node);
            return true;
        }
    }

    /// <summary>
    /// Returns the step's node with the lowest FailOutcome, or null when the step is null or has no
    /// node.
    /// </summary>
    public NodeLayout Find(AbstractStep step)
    {
        if (step is null)
        {
            return null;
        }
        NodeLayout ret = null;
        foreach (var c in _list)
        {
            if (c.DiagnosticStep_ID == step.ID)
            {
                if (ret is null || c.FailOutcome < ret.FailOutcome)
                {
                    ret = c;
                }
            }
        }
        return ret;
    }

    /// <summary>
    /// Same search as AddToAllNodes, keyed by CheckID. Returns the node only when its step ID and
    /// outcome match exactly, otherwise null.
    /// </summary>
    public NodeLayout Find(StepOutcomeID stepOutcomeID)
    {
        var checkID = stepOutcomeID.CheckID;
        int firstIndex = 0;
        int curIndex;
        int count = _list.Count;
        int lastIndex = count;
        NodeLayout n;

        while (firstIndex < lastIndex)
        {
            curIndex = firstIndex + (lastIndex - firstIndex) / 2;
            n = _list[curIndex];
            var testCheckID = Convert.ToInt64(n.FailOutcome) << 32 | Convert.ToInt64(n.DiagnosticStep_ID);
            if (testCheckID < checkID)
            {
                firstIndex = curIndex + 1;
            }
            else
            {
                lastIndex = curIndex;
            }
        }

        if (_list.Count > firstIndex)
        {
            n = _list[firstIndex];
            if (firstIndex < count && n.DiagnosticStep_ID == stepOutcomeID.Step.ID && n.FailOutcome == stepOutcomeID.OutcomeID)
            {
                return _list[firstIndex];
            }
            else
            {
                return null;
            }
        }
        else
        {
            return null;
        }
    }

    public void Clear()
    {
        _list.Clear();
    }

    /// <summary>
    /// Sets IsActive on every node, walking from the end of the list.
    /// </summary>
    public void SetNodeIsActive(bool isActive)
    {
        int ndx = _list.Count;
        while ((ndx -= 1) >= 0)
        {
            _list[ndx].IsActive = isActive;
        }
    }

    public IEnumerator<NodeLayout> GetEnumerator()
    {
        return _list.GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return _list.GetEnumerator();
    }

    public NodeLayout this[int index]
    {
        get
        {
            return _list[index];
        }
    }

    public int Count
    {
        get
        {
            return _list.Count;
        }
    }
}
