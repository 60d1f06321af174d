using System.Collections;
using System.Collections.Generic;

namespace EVRALIX.Project.Design;

/// <summary>
/// Objects are kept in ID order so that Contains, Find and Add can use binary search. The read
/// methods sort after loading for the same reason.
/// </summary>
public class ItemObjectCollection : IEnumerable<ItemObject>, Serialization.IDSISerializer, Serialization.IDSIEmbeddedSerializer
{
    private readonly List<ItemObject> _list = [];

    public ItemObjectCollection()
    { }

    public ItemObject this[int index] => _list[index];

    /// <summary>
    /// Appends without sorting. Callers must add in ID order, or the binary searches will miss
    /// objects.
    /// </summary>
    internal void AddItemAsItemObject(Item item)
    {
        ItemObject obj = new(item);
        _list.Add(obj);
    }
    
    /// <summary>
    /// Determines whether the sorted list contains an item with the 
    /// specified ID.
    /// </summary>
    /// <param name="ID">ID of item to check.</param>
    /// <returns><c>true</c> if the sorted list contains the specified ID; 
    /// <c>false</c> otherwise.</returns>
    public bool Contains(int ID)
    {
        int first = 0;
        int center;
        int count = _list.Count;
        int last = count;

        // A lower-bound search. It stops at the first index whose ID is not less than ID, or at
        // count if there is none.
        while (first < last)
        {
            // The midpoint is computed this way so that first + last cannot overflow.
            center = first + ((last - first) >> 1);
            if (_list[center].ID < ID)
                first = center + 1;
            else
                last = center;
        }

        if (first < count && _list[first].ID == ID)
            return true;

        return false;
    }

    public bool Contains(ItemObject itemObject) => Contains(itemObject.ID);

    /// <summary>
    /// Searches for an element with the specified ID and returns the
    /// element if found.
    /// </summary>
    /// <param name="ID">ID to search for.</param>
    /// <returns>The element if found, null otherwise.</returns>
    public ItemObject? Find(int ID)
    {
        int first = 0;
        int center;
        int count = _list.Count;
        int last = count;

        while (first < last)
        {
            center = first + ((last - first) >> 1);
            if (_list[center].ID < ID)
                first = center + 1;
            else
                last = center;
        }

        if (first < count && _list[first].ID == ID)
            return _list[first];

        return null;
    }
    /// <summary>
    /// Tries to insert an element into the list, sorted by ID. The element will
    /// not be inserted if it is already at its insertion point.
    /// </summary>
    /// <param name="item">Element to insert.</param>
    /// <returns>Whether insertion succeeds.</returns>
    public bool Add(ItemObject item)
    {
        // find appropriate insertion point

        int id = item.ID;
        // The duplicate check below uses reference identity. A different object with the same ID
        // is inserted before the existing one, so equal IDs can sit side by side.
        int first = 0;
        int center;
        int count = _list.Count;
        int last = count;

        while (first < last)
        {
            center = first + ((last - first) >> 1);
            if (_list[center].ID < id)
                first = center + 1;
            else
                last = center;
        }

        // Cannot check list[first]; could throw an index out 
        // of range exception. Instead, check whether insertion
        // point was found.
        if (first < count && ReferenceEquals(_list[first], item))
            return false; // element exists, cannot insert 
        else if (first >= count)
            _list.Add(item);
        else // insert it at appropriate location
            _list.Insert(first, item);

        return true;
    }

    public int Count => _list.Count;

    public IEnumerator<ItemObject> GetEnumerator() => _list.GetEnumerator();
    IEnumerator IEnumerable.GetEnumerator() => _list.GetEnumerator();

    private static readonly short FILEVER = 100, EmbeddedFILEVER = 100;

    #region Read, Write
    /// <summary>
    /// The version short is read and ignored. Null objects are skipped, so the list can end up
    /// shorter than the stored count.
    /// </summary>
    public void Read(Serialization.ProjectReader reader)
    {
        reader.ReadInt16();
        int count = reader.ReadInt32();
        for(int i = 0; i < count; i++)
        {
            ItemObject? itemObject = reader.ReadObject<ItemObject>();
            if(itemObject != null)
                _list.Add(itemObject);
        }
        _list.Sort((to1, to2) => to1.ID.CompareTo(to2.ID));
    }

    public int Write(Serialization.ProjectWriter writer)
    {
        writer.Write(FILEVER);
        int count = _list.Count;
        writer.Write(count);
        // 2 bytes for the version plus 4 for the count.
        int bytes = 2 + 4;
        for(int i = 0; i < count; i++)
            bytes += writer.WriteObject(_list[i]);
        
        return bytes;
    }
    public void ReadEmbeddedFormat(Serialization.ProjectReader reader)
    {
        reader.ReadInt16();
        int count = reader.ReadInt32();
        for(int i = 0; i < count; i++)
        {
            ItemObject? itemObject = reader.ReadEmbeddedObject<ItemObject>();
            if(itemObject != null)
                _list.Add(itemObject);
        }
        _list.Sort((to1, to2) => to1.ID.CompareTo(to2.ID));
    }
    public int WriteEmbeddedFormat(Serialization.ProjectWriter writer)
    {
        writer.Write(EmbeddedFILEVER);
        int count = _list.Count;
        int bytes = 0;

        // A single object is written as a count of 0, with no object data after it.
        if(count == 1)
        {
            writer.Write(0);
            bytes += 4;
        }
        else
        {
            writer.Write(count);
            bytes += 4;

            for(int i = 0; i < count; i++)
                bytes += writer.WriteEmbeddedObject(_list[i]);
        }
        
        return 2 + bytes;
    }
    #endregion
}
