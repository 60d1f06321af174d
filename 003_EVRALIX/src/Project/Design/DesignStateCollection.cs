/*
 * Keeps DesignStates in a list ordered by ascending ID, using the same lower-bound binary search
 * in Add, Contains, Find and Remove, so lookups take logarithmic steps and Add never stores two
 * states with one ID. Add, Remove and RemoveAt set UpdateRequired, which raises
 * UpdateStateChanged; Clear and Read change the list without setting it. Write saves states in
 * list order and Read appends them in stream order, so the ordering holds after reading only when
 * the stream came from Write and the list was empty beforehand.
 */
using System.Collections.Generic;
using System;
using EVRALIX.Serialization;
using EVRALIX.Collections;

namespace EVRALIX.Project.Design;

/// <summary>
/// Enumerable and sorted collection of DesignStates by ID
/// </summary>
public class DesignStateCollection : IEnumerable<DesignState>, IDSISerializer
{
    #region UpdateRequired implementation

    private bool updateRequired = false;
    public event EventHandler? UpdateStateChanged;

    private void OnUpdateStateChanged(EventArgs e) => UpdateStateChanged?.Invoke(this, e);

    /// <summary>
    /// The setter raises UpdateStateChanged on every assignment, even when the value is unchanged;
    /// ResetUpdateRequired clears the flag without raising it.
    /// </summary>
    public bool UpdateRequired
    {
        get => updateRequired;
        set
        {
            updateRequired = value;
            OnUpdateStateChanged(EventArgs.Empty);
        }
    }
    public void ResetUpdateRequired() => updateRequired = false;

    #endregion

    private readonly List<DesignState> _list = new();

    public DesignStateCollection() { }

    public DesignState this[int index]
    {
        get { return (_list[index]); }
    }

    /// <summary>
    /// Returns false and leaves the list unchanged when the ID already exists. With IDs 3, 7, 9 and
    /// new ID 8: index 1 holds 7 &lt; 8 so the lower bound moves to 2, index 2 holds 9 so the upper
    /// bound becomes 2, the search ends at 2 and the insert gives 3, 7, 8, 9.
    /// </summary>
    public bool Add(DesignState designState)
    {
        long id = (long)designState.ID;

        int iNew = 0;
        int idx;
        int iUpper = _list.Count;
        int iLower = iUpper;
        while (iNew < iLower)
        {
            idx = iNew + (iLower - iNew) / 2;
            if ((long)_list[idx].ID < id)
                iNew = idx + 1;
            else
                iLower = idx;
        }

        // After the loop iNew is the first index whose ID is not less than the new one, so an
        // equal ID can only sit there.
        if (iNew < iUpper && (long)_list[iNew].ID == (long)designState.ID)
            return false;

        // iNew equal to Count means every existing ID is smaller, so the state is appended at the
        // end.
        if (iNew >= iUpper)
            _list.Add(designState);
        else
            _list.Insert(iNew, designState);

        UpdateRequired = true;
        return true;
    }

    public bool Contains(long ID)
    {
        int iNew = 0;
        int idx;
        int iUpper = _list.Count;
        int iLower = iUpper;
        while (iNew < iLower)
        {
            idx = iNew + (iLower - iNew) / 2;
            if ((long)_list[idx].ID < ID)
                iNew = idx + 1;
            else
                iLower = idx;
        }
        if (iNew < iUpper && (long)_list[iNew].ID == ID)
            return true;
        else
            return false;
    }

    public DesignState? Find(long ID)
    {
        int iNew = 0;
        int idx;
        int iUpper = _list.Count;
        int iLower = iUpper;
        while (iNew < iLower)
        {
            idx = iNew + (iLower - iNew) / 2;
            if (_list[idx].ID < ID)
                iNew = idx + 1;
            else
                iLower = idx;
        }
        if (iNew < iUpper && _list[iNew].ID == ID)
            return _list[iNew];
        else
            return null;
    }

    /// <summary>
    /// Matches by ID only, so it removes whichever stored state shares the argument's ID, even a
    /// different instance.
    /// </summary>
    public bool Remove(DesignState designState)
    {
        long id = (long)designState.ID;
        int iNew = 0;
        int idx;
        int iUpper = _list.Count;
        int iLower = iUpper;
        while (iNew < iLower)
        {
            idx = iNew + (iLower - iNew) / 2;
            if ((long)_list[idx].ID < id)
                iNew = idx + 1;
            else
                iLower = idx;
        }
        if (iNew < iUpper && (long)_list[iNew].ID == id)
        {
            _list.RemoveAt(iNew);
            UpdateRequired = true;
            return true;
        }
        else
            return false;
    }

    public void RemoveAt(int index)
    {
        // Out-of-range indexes are ignored and UpdateRequired is not set, whereas the indexer
        // throws for them.
        if (index < 0 || index > _list.Count - 1) return;
        _list.RemoveAt(index);
        UpdateRequired = true;
    }

    public IEnumerator<DesignState> GetEnumerator() => _list.GetEnumerator();
    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => _list.GetEnumerator();
    IEnumerator<DesignState> IEnumerable<DesignState>.GetEnumerator() => _list.GetEnumerator();

    public int Count => _list.Count;

    public void Clear() => _list.Clear();

    #region IDSISerializer

    private static readonly short FILEVER = 100;

    /// <summary>
    /// Adds states without searching or checking for duplicate IDs; null results from ReadObject
    /// are skipped.
    /// </summary>
    public void Read(ProjectReader reader)
    {
        short fileVersion = reader.ReadInt16();

        int iNumObjects = reader.ReadInt32();

        for (int i = 0; i < iNumObjects; ++i)
        {
            DesignState? obj = reader.ReadObject<DesignState>();
            if (obj != null) _list.Add(obj);
        }
    }

    public int Write(ProjectWriter writer)
    {
        writer.Write(FILEVER);

        int iNumObjects = _list.Count;
        writer.Write(iNumObjects);

        int size = 0;
        for (int i = 0; i < iNumObjects; ++i)
        {
            size += writer.WriteObject(_list[i]);
        }
        return size + sizeof(short) + sizeof(int);
    }

    #endregion
}
