using EVRALIX.Serialization;

namespace EVRALIX.DataConverters.DASH.eXpressML;

/// <summary>
/// Manage a sorted list of fault groups.
/// </summary>
public class DASH_FaultGroupCollection : IEnumerable<DASH_FaultGroup>, IDSISerializer
{
    public List<DASH_FaultGroup> List
    {
        get { return _list; }
    }
    readonly List<DASH_FaultGroup> _list = new();
    const short FILEVER = 100;

    /// <summary>
    /// Constructor.
    /// </summary>
    public DASH_FaultGroupCollection(List<DASH_FaultGroup> list)
    {
        // The list is walked from the last entry to the first, so duplicates and order are kept as
        // given; the Sort below sets ID order, which the binary searches rely on.
        for (int i = list.Count; --i >= 0;)
            NonSortedAdd(list[i]);
        Sort();
    }

    /// <summary>
    /// The items are appended as given and then sorted by ID, so an unsorted source still leaves
    /// the list searchable.
    /// </summary>
    public DASH_FaultGroupCollection(IEnumerable<DASH_FaultGroup> collection)
    {
        List.AddRange(collection);
        Sort();
    }

    /// <summary>
    /// Constructor.
    /// </summary>
    public DASH_FaultGroupCollection() { }

    #region List methods...

    /// <summary>
    /// Gets the fault group that is at the specified index in the list.
    /// </summary>
    public DASH_FaultGroup this[int index] { get { return _list[index]; } }
    /// <summary>
    /// Determines whether the collection contains a fault group with the specified ID.
    /// </summary>
    public bool Contains(int ID)
    {
        // Uses a sorted binary search.
        int left = 0;
        int this_el;
        int cnt = _list.Count;
        int right = cnt;
        while (left < right)
        {
            // The midpoint is computed as left plus half the span, which cannot overflow the way
            // (left + right) / 2 could for very large counts.
            this_el = left + (right - left) / 2;
            if (_list[this_el].ID < ID) left = this_el + 1;
            else right = this_el;
        }
        // After the loop, left is the first index whose ID is not less than the one sought; when
        // every ID is smaller, left equals the count and nothing matches.
        if (left < cnt && _list[left].ID == ID) return true;
        return false;
    }
    public bool Contains(DASH_FaultGroup item)
    {
        return Contains(item.ID);
    }
    /// <summary>
    /// Finds the fault group with the specified ID in the collection.
    /// </summary>
    public DASH_FaultGroup? Find(int ID)
    {
        // Uses a sorted binary search.
        int left = 0;
        int this_el;
        int cnt = _list.Count;
        int right = cnt;
        while (left < right)
        {
            this_el = left + (right - left) / 2;
            if (_list[this_el].ID < ID) left = this_el + 1;
            else right = this_el;
        }
        if (left < cnt && _list[left].ID == ID) return _list[left];
        return null;
    }

    /// <summary>
    /// This overload is a linear scan because the list is ordered by ID, not by fault code; with
    /// several groups sharing a code, the first in ID order is returned.
    /// </summary>
    public DASH_FaultGroup? Find(string faultCode)
    {
        for (int ii = _list.Count, i = 0; i < ii; i++)
        {
            if (_list[i].FaultCode.Equals(faultCode)) return _list[i];
        }
        return null;
    }

    public int Count
    {
        get { return _list.Count; }
    }

    public int Capacity
    {
        get { return _list.Capacity; }
        set { _list.Capacity = value; }
    }

    /// <summary>
    /// Insert a new fault group.
    /// </summary>
    public virtual bool Add(DASH_FaultGroup faultGroup)
    {
        int ID = faultGroup.ID;
        // Uses a sorted binary search to find where to insert the new entry.
        int left = 0;
        int this_el;
        int cnt = _list.Count;
        int right = cnt;
        while (left < right)
        {
            this_el = left + (right - left) / 2;
            if (_list[this_el].ID < ID) left = this_el + 1;
            else right = this_el;
        }

        // This compares references, not IDs, so a different object with an existing ID is still
        // inserted, just before the equal IDs, and the list holds both.
        if (left < cnt && _list[left] == faultGroup) return false;
        if (left >= cnt)
        {
            _list.Add(faultGroup);
        }
        else
        {
            _list.Insert(left, faultGroup);
        }
        return true;
    }

    public virtual void AddRange(IEnumerable<DASH_FaultGroup> collection)
    {
        List.AddRange(collection);
        Sort();
    }

    /// <summary>
    /// This skips the ordering, so Sort must be called before Contains, Find, Add or Remove, or the
    /// binary searches can miss entries.
    /// </summary>
    public virtual void NonSortedAdd(DASH_FaultGroup item)
    {
        _list.Add(item);
    }

    public void Sort()
    {
        // List.Sort is not stable, so groups with equal IDs can end up in any order relative to
        // each other.
        _list.Sort((o1, o2) =>
        {
            return o1.ID.CompareTo(o2.ID);
        });

    }

    /// <summary>
    /// Remove a fault groupfrom the collection.
    /// </summary>
    public virtual void RemoveAt(int index)
    {
        _list.RemoveAt(index);
    }
    /// <summary>
    /// Remove a fault groupfrom the collection.
    /// </summary>
    public virtual bool Remove(DASH_FaultGroup item)
    {
        // This removes the first group with a matching ID, which need not be the same object as
        // the one passed in.
        return Remove(item.ID);
    }
    /// <summary>
    /// Remove a fault groupfrom the collection.
    /// </summary>
    public virtual bool Remove(int ID)
    {
        // Uses a sorted binary search.
        int left = 0;
        int this_el;
        int cnt = _list.Count;
        int right = cnt;
        while (left < right)
        {
            this_el = left + (right - left) / 2;
            if (_list[this_el].ID < ID) left = this_el + 1;
            else right = this_el;
        }
        if (left < cnt && _list[left].ID == ID)
        {// We found the item
            _list.RemoveAt(left);
            return true;
        }
        return false;
    }
    /// <summary>
    /// Clear all the items in the collection.
    /// </summary>
    public virtual void Clear()
    {
        _list.Clear();
    }
    #endregion

    #region Serialization...
    public void Read(ProjectReader reader)
    {
        // The version is read to keep the stream in step but is not otherwise used.
        short version = reader.ReadInt16();
        
        int cnt = reader.ReadInt32();
        // A negative count from a damaged stream makes this assignment throw before any record is
        // read.
        _list.Capacity = cnt;
        for(int i = 0; i < cnt; i++)
        {
            DASH_FaultGroup rec = reader.ReadObject<DASH_FaultGroup>();
            // Null records are dropped, so Count can come out smaller than the stored count;
            // records are appended in stream order and no Sort is applied.
            if(rec != null)
            _list.Add(rec);
        }
    }

    public int Write(ProjectWriter writer)
    {
        writer.Write(FILEVER);
        int cnt = _list.Count;
        writer.Write(cnt);
        int ret = 0;
        for (int i = 0; i < cnt; i++)
        {
            ret += writer.WriteObject(_list[i]);
        }
        // The 6 covers the 2 byte version and the 4 byte count, which are written directly and not
        // included in ret.
        return ret + 6;
    }
    #endregion

    #region IEnumerable<Fault_Group> Members

    public IEnumerator<DASH_FaultGroup> GetEnumerator()
    {
        return ((IEnumerable<DASH_FaultGroup>)_list).GetEnumerator();
    }

    #endregion

    #region IEnumerable Members

    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
    {
        return ((System.Collections.IEnumerable)_list).GetEnumerator();
    }
    #endregion
}
