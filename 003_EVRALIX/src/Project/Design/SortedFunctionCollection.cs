namespace EVRALIX.Project.Design;

using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// A custom "dictionary" class that maps a function ID to the function object.
/// Functions stored in an array that is sorted by ID
/// This also makes lookup much faster, since we can use a binary search with a separate array of keys
/// </summary>
public class SortedFunctionCollection :  IEnumerable<Function>
    {
    /// <summary>
    /// Kept sorted by ID with no duplicate IDs. Add is the only insertion path.
    /// </summary>
    private readonly List<Function> _list = new List<Function>();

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

    public SortedFunctionCollection()
    { }
    public SortedFunctionCollection(int capacity)
    {  
        _list.Capacity = capacity;   
    }

    /// <summary>
    /// The parameter is compared against function IDs, despite its name.
    /// </summary>
    public bool Contains(int parentID)
    {
        int lower = 0, mid;
        int upper = _list.Count, count = upper;

        // Binary search while the lower bound is less than the upper bound
        while (lower < upper)
        {
            mid = lower + ((upper - lower) / 2);
            if (_list[mid].ID < parentID)
                lower = mid + 1;
            else
                upper = mid;
        }

        if (lower < count && _list[lower].ID == parentID)
        {
            return true;
        }

        return false;
    }
    /// <summary>
    /// Add a function to the list
    /// </summary>
    /// <returns>False if already in the list</returns>
    public bool Add(Function function)
        {
            int idToAdd = function.ID;

            int lower = 0, mid;
            int upper = _list.Count, count = upper;

            // Binary search while the lower bound is less than the upper bound
            while (lower < upper)
            {
                mid = lower + ((upper - lower) / 2);
                if (_list[mid].ID < idToAdd)
                    lower = mid + 1;
                else
                    upper = mid;
            }

            if ((lower < count) && (_list[lower].ID == idToAdd))
            {
            // Already have a function with this ID. 
            return false;
            }


            // Insert at lower index (0 or greater)
            if (lower >= count)
                _list.Add(function);
            else
                _list.Insert(lower, function);

            OnCollectionChanged(EventArgs.Empty);

            return true;
        }

        /// <summary>
        /// Finds a function by ID
        /// </summary>
        /// <param name="ID"></param>
        /// <returns>Function, or null</returns>
        public Function? Find(int ID)
        {
            int lower = 0, mid;
            int upper = _list.Count, count = upper;

            // Binary search while the lower bound is less than the upper bound
            while (lower < upper)
            {
                mid = lower + ((upper - lower) / 2);
                if (_list[mid].ID < ID)
                    lower = mid + 1;
                else
                    upper = mid;
            }

            if (lower < count && _list[lower].ID == ID)
            {
                return _list[lower];
            }

            return null;
        }

    /// <summary>
    /// Removes all items from the collection
    /// </summary>
    public void Clear()
    {
        // Raises no CollectionChanged event, unlike Add.
        _list.Clear();
    }

    /// <summary>
    /// Event that is fired when the collection is changed.
    /// </summary>
    public event EventHandler? CollectionChanged;
    private void OnCollectionChanged(EventArgs e)
        {
        // If there are any subscribers, raise the event.
        CollectionChanged?.Invoke(this, e);
        }

    #region IEnumerable members
    public IEnumerator<Function>  GetEnumerator()
        {
        return _list.GetEnumerator();
        }
    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
    {
        return _list.GetEnumerator();
    }
    #endregion
}
