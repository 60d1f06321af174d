/*
 * Holds object states in a list sorted by ascending ID, and Add, Contains, Find and Remove locate
 * them with the same lower-bound binary search. Changes made by Add, Remove and RemoveAt set
 * UpdateRequired, which raises UpdateStateChanged. A second index, grouping states by Item_ID, is
 * rebuilt only by FillItemReferences, so GetObjectStateForItemID reflects the list as it was at
 * that call. The binary form is a version, a count and each state written as an object.
 */
using EVRALIX.Serialization;
using System.Collections;
using System.Collections.Generic;

namespace EVRALIX.Project.Design;

public class ObjectStateCollection : IEnumerable<ObjectState>, IDSISerializer
{
    private bool updateRequired;
    public event EventHandler UpdateStateChanged;
    private void OnUpdateStateChanged(EventArgs e)
    {
        UpdateStateChanged?.Invoke(this, e);
    }
    public bool UpdateRequired
    {
        get
        {
            return updateRequired;
        }
        set
        {
            updateRequired = value;
            OnUpdateStateChanged(EventArgs.Empty);
        }
    }
    /// <summary>
    /// This is to be used only during a file save to remove out of date object references
    /// </summary>
    public void ResetUpdateRequired()
    {
        updateRequired = false;
    }

    readonly List<ObjectState> _list = new List<ObjectState>();
    /// <summary>
    /// Keyed by Item_ID; each value holds that item's states in list order.
    /// </summary>
    private readonly SortedList<int, List<ObjectState>> _index = new SortedList<int, List<ObjectState>>();
    private static readonly short FILEVER = 100;

    public ObjectStateCollection()
    {

    }

    public ObjectState this[int index]
    {
        get
        {
            return _list[index];
        }
    }

    /// <summary>
    /// For IDs 2, 5, 8, adding 5 finds lo 1 and returns false; adding 6 finds lo 2 and inserts
    /// there.
    /// </summary>
    public bool Add(ObjectState objectState)
    {
        long ID = objectState.ID;
        //Look for an exsting
        int lo = 0, mid;
        int hi = _list.Count, end = hi;
        while (lo < hi)
        {
            mid = lo + (hi - lo) / 2;
            if (_list[mid].ID < ID)
                lo = mid + 1;
            else
                hi = mid;
        }

        //If we found one return false
        if (lo < end && _list[lo].ID == objectState.ID)
            return false;

        //Insert into the correct location
        if (lo >= end)
            _list.Add(objectState);
        else
            _list.Insert(lo, objectState);

        // Set only when a state was actually inserted.
        UpdateRequired = true;
        return true;
    }

    public bool Contains(long ID)
    {
        int lo = 0, mid;
        int hi = _list.Count, end = hi;
        while (lo < hi)
        {
            mid = lo + (hi - lo) / 2;
            if (_list[mid].ID < ID)
                lo = mid + 1;
            else
                hi = mid;
        }
        if (lo < end && _list[lo].ID == ID)
            return true;

        return false;
    }

    /// <summary>
    /// Returns null when no state has exactly this ID.
    /// </summary>
    public ObjectState? Find(int ID)
    {
        int lo = 0, mid;
        int hi = _list.Count, end = hi;
        while (lo < hi)
        {
            mid = lo + (hi - lo) / 2;
            if (_list[mid].ID < ID)
                lo = mid + 1;
            else
                hi = mid;
        }
        if (lo < end && _list[lo].ID == ID)
            return _list[lo];

        return null;
    }

    public bool Remove(ObjectState objectState)
    {
        int ID = objectState.ID;
        int lo = 0, mid;
        int hi = _list.Count, end = hi;
        while (lo < hi)
        {
            mid = lo + (hi - lo) / 2;
            if (_list[mid].ID < ID)
                lo = mid + 1;
            else
                hi = mid;
        }

        if (lo < end && _list[lo].ID == ID)
        {
            _list.RemoveAt(lo);
            UpdateRequired = true;
            return true;
        }

        return false;
    }

    public void RemoveAt(int index)
    {
        // Out-of-range indexes are ignored.
        if (index < 0 || index > _list.Count - 1)
            return;

        _list.RemoveAt(index);
        UpdateRequired = true;
    }

    public IEnumerator<ObjectState> GetEnumerator()
    {
        return _list.GetEnumerator();
    }

    IEnumerator<ObjectState> IEnumerable<ObjectState>.GetEnumerator()
    {
        return _list.GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return _list.GetEnumerator();
    }

    public int Count
    {
        get { return _list.Count; }
    }

    public void Clear()
    {
        // Leaves UpdateRequired and the Item_ID index as they were.
        _list.Clear();
    }

    public void Read(Serialization.ProjectReader reader)
    {
        // The version is read but unused; states are appended in file order and null results are
        // dropped.
        short ver = reader.ReadInt16();
        int size = reader.ReadInt32();
        _list.Capacity = size;
        for (int i = 0; i < size; i++)
        {
            ObjectState item = reader.ReadObject<ObjectState>();
            if (item != null)
                _list.Add(item);
        }
    }

    public int Write(Serialization.ProjectWriter writer)
    {
        writer.Write(FILEVER);
        int byteCount = 0;
        int count = _list.Count;
        writer.Write(count);
        for (int i = 0; i < count; i++)
        {
            byteCount += writer.WriteObject(_list[i]);
        }

        // Adds 2 bytes for the version and 4 for the count to the reported object sizes.
        return byteCount + 2 + 4;
    }

    public void FillItemReferences()
    {
        // Cleared first so states removed since the last call drop out of the index.
        this._index.Clear();

        foreach (var objectState in _list)
        {
            int itemID = objectState.Item_ID;
            if (!this._index.ContainsKey(itemID))
            {
                this._index.Add(itemID, new List<ObjectState>());
            }

            this._index[itemID].Add(objectState);

        }
    }

    public List<ObjectState> GetObjectStateForItemID(int itemID)
    {
        // A new list is returned, so callers can change it without touching the index; an unknown
        // item ID gives an empty list.
        var retVal = new List<ObjectState>();
        if (this._index.TryGetValue(itemID, out var states))
        {
            retVal.AddRange(states);
        }

        return retVal;

    }

}
