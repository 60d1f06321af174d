/*
 * Keeps FailureItem objects in a list ordered by ascending ID, so lookups, inserts and removals
 * all find their place with the same lower-bound binary search. Add and Remove keep that order
 * themselves, while NonSortedAdd, AddRange and writes through the exposed List depend on Sort
 * running before the next search.
 */
using EVRALIX.Collections;
using EVRALIX.Project.IDs;
using System.Collections;

namespace EVRALIX.Project.Design;

public class FailureItemCollection : IEnumerable<FailureItem>
{
    public List<FailureItem>   List { get{return _list;} }
    private readonly List<FailureItem> _list = new List<FailureItem>();
    /// <summary>
    /// Appends the items in reverse, then sorts once by ID instead of searching for each item's
    /// position.
    /// </summary>
    public FailureItemCollection(List<FailureItem> list)
    {
        for(var i = list.Count;--i >= 0;)
            NonSortedAdd(list[i]);
        
        Sort();
    }

    public FailureItemCollection()
    { }

    /// <summary>
    /// Replaces the field initializer's list with one of the given capacity; a readonly field may
    /// be assigned in a constructor.
    /// </summary>
    public FailureItemCollection(int Capacity)
    {
        _list = new List<FailureItem>(Capacity);
    }
    
    public FailureItem this[int index] => _list[index];

    /// <summary>
    /// Lower-bound search: left ends on the first entry whose ID is not below ID. With IDs [3,7,9]
    /// and ID 8, left ends at 2, where 9 differs, so the result is false.
    /// </summary>
    public bool Contains(int ID)
    {
        var left = 0;
        int pos;
        var right = _list.Count; 
        var count = right;
        while(left < right)
        {
            pos = left+(right-left)/2;
            if(_list[pos].ID < ID)
                left = pos+1;
            else
                right = pos;
        }

        // With an empty list left stays 0 and count is 0, so the result is false without indexing.
        return left < count && _list[left].ID == ID;
    }

    public bool Contains(FailureItem item)
    {
        return Contains(item.ID);
    }

    public FailureItem? Find(int ID)
    {
        var left = 0;
        int pos;
        var right = _list.Count; 
        var count = right;
        while(left < right)
        {
            pos = left+(right-left)/2;
            if(_list[pos].ID < ID)
                left = pos+1;
            else
                right = pos;
        }

        return left < count && _list[left].ID == ID ? _list[left] : null;
    }

    public int Count => _list.Count;

    public int Capacity
    {
        get { return _list.Capacity; }
        set { _list.Capacity = value; }
    }

    /// <summary>
    /// Returns false only when the entry at the lower bound is == item; otherwise item goes in
    /// ahead of any entries with equal or higher ID, e.g. ID 5 into [2,7] lands at index 1.
    /// </summary>
    public bool Add(FailureItem item)
    {
        var ID = item.ID;
        var left = 0;
        int pos;
        var right = _list.Count; 
        var count = right;
        while(left < right)
        {
            pos = left+(right-left)/2;
            if(_list[pos].ID < ID)
                left = pos+1;
            else
                right = pos;
        }

        if(left < count && _list[left] == item) 
            return false;
        if(left >= count)
            _list.Add(item);
        else
            _list.Insert(left, item);
        return true;
    }

    public void AddRange(IEnumerable<FailureItem> collection)
    {
        List.AddRange(collection);
        Sort();
    }
    
    public void NonSortedAdd(FailureItem item)
    {
        _list.Add(item);
    }
    
    /// <summary>
    /// List.Sort is not stable, so entries that share an ID may change their relative order.
    /// </summary>
    public void Sort()
    {
        _list.Sort((o1, o2) => o1.ID.CompareTo(o2.ID));
    }
    
    /// <summary>
    /// Only the first entry with item's ID is compared, and it is removed only if it is == item.
    /// </summary>
    public bool Remove(FailureItem item)
    {
        var ID = item.ID;
        var left = 0;
        int pos;
        var right = _list.Count; 
        var count = right;
        while(left < right)
        {
            pos = left+(right-left)/2;
            if(_list[pos].ID < ID)
                left = pos+1;
            else
                right = pos;
        }

        if(left >= count || _list[left] != item) 
            return false;
       
        _list.RemoveAt(left);
        return true;
    }
    
    public void Clear()
    {
        _list.Clear();
    }

    public IEnumerator<FailureItem> GetEnumerator()
    {
        return List.GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return List.GetEnumerator();
    }

    #region System.Collections.Generic.List<FailureItem>.BinarySearch workers

    internal static int CompareIIDByID(FailureItem obj1, FailureItem obj2)
    {
        return obj1.ID.CompareTo(obj2.ID);
    }

    #endregion
}
