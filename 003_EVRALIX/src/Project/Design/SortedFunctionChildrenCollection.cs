namespace EVRALIX.Project.Design;

using System;
using System.Collections.Generic;

/// <summary>
/// A custom "dictionary" class that maps a parent ID to a list of children.
/// FunctionChildren object stored in an array that is sorted by ParentID
/// This also makes lookup much faster, since we can use a binary search with a separate array of keys
/// </summary>
public class SortedFunctionChildrenCollection : IEnumerable<FunctionChildren>
{
    /// <summary>
    /// Kept sorted by ParentID, with one entry per parent. Only Add may insert, otherwise the
    /// binary searches fail.
    /// </summary>
    readonly List<FunctionChildren> _list = new List<FunctionChildren>();

    /// <summary>
    /// Event that is fired when the collection is changed.
    /// </summary>
    public event EventHandler? CollectionChanged;
    private void OnCollectionChanged(EventArgs e)
    {
        // If there are any subscribers, raise the event.
        CollectionChanged?.Invoke(this, e);
    }

    /// <summary>
    /// Performance tuning
    /// </summary>
    public int Count
    {
        get { return _list.Count; }
    }

    public int Capacity
    {
        get { return _list.Capacity; }
        set { _list.Capacity = value; }
    }

    public bool Contains(int parentID)
    {
        int lower = 0, mid;
        int upper = _list.Count, count = upper;

        // Binary search while the lower bound is less than the upper bound
        while (lower < upper)
        {
            mid = lower + ((upper - lower) / 2);
            if (_list[mid].ParentID < parentID)
                lower = mid + 1;
            else
                upper = mid;
        }

        if (lower < count && _list[lower].ParentID == parentID)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Find associated child functions for this parent
    /// </summary>
    public FunctionChildren? Find(Function parent)
    {
        return Find(parent.ID);
    }
    /// <summary>
    /// Find associated child functions for this parent
    /// </summary>
    public FunctionChildren? Find(int parentID)
    {
        // Lower-bound binary search over ParentID. Returns null when there is no entry for this
        // parent.
        int lower = 0, mid;
        int upper = _list.Count, count = upper;

        // Binary search while the lower bound is less than the upper bound
        while (lower < upper)
        {
            mid = lower + ((upper - lower) / 2);
            if (_list[mid].ParentID < parentID)
                lower = mid + 1;
            else
                upper = mid;
        }

        if (lower < count && _list[lower].ParentID == parentID)
        {
            return _list[lower];
        }

        return null;
    }

    /// <summary>
    /// Adds a parent ID, which will contain child IDs
    /// </summary>
    /// <returns>False if the child already exists for this parent</returns>
    public bool Add(int parentID, int childID)
    {
        // Finds the insertion point for this parent. If the parent exists, the child goes into its
        // existing entry. Otherwise a new entry is inserted at the point that keeps the list
        // sorted.
        int lower = 0, mid;
        int upper = _list.Count, count = upper;

        // Binary search while the lower bound is less than the upper bound
        while (lower < upper)
        {
            mid = lower + ((upper - lower) / 2);
            if (_list[mid].ParentID < parentID)
                lower = mid + 1;
            else
                upper = mid;
        }

        if ((lower < count) && (_list[lower].ParentID == parentID))
        {
            // Already have a parent with this ID. See if this child is there
            bool added = !_list[lower].Children.Contains(childID);
            _list[lower].Children.Add(childID);
            // The event is raised only when the set of children actually changes.
            if (added)
                OnCollectionChanged(EventArgs.Empty);

            return added;
        }

        FunctionChildren o = new FunctionChildren(parentID, childID);

        // Insert at lower index (0 or greater)
        if (lower >= count)
        {
            _list.Add(o);
            OnCollectionChanged(EventArgs.Empty);
        }
        else
        {
            _list.Insert(lower, o);
            OnCollectionChanged(EventArgs.Empty);
        }

        return true;
    }

    /// <summary>
    /// Removes all items from the collection
    /// </summary>
    public void Clear()
    {
        // Raises no CollectionChanged event, unlike Add.
        _list.Clear();
    }

    #region IEnumerable members

    public IEnumerator<FunctionChildren> GetEnumerator()
    {
        return _list.GetEnumerator();
    }

    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
    {
        return _list.GetEnumerator();
    }
    #endregion
}
