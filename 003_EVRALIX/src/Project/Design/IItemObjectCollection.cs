/*
 * Keeps IItemObject entries in a list ordered by ascending ID so that lookups and inserts can use
 * a lower-bound binary search. Add and AddItemAsItemObject insert at the searched position to keep
 * that order. Read and ReadEmbeddedFormat append whatever they load and then sort the whole list
 * by ID to restore that order. Both binary formats write a version short, an entry count, and for
 * each entry a boolean that is true for an Item and false otherwise; the readers use that boolean
 * to choose the type to rebuild. The embedded writer emits a zero count and no entries when the
 * collection holds exactly one object.
 */
using EVRALIX.Project.IDs;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

namespace EVRALIX.Project.Design;

public class IItemObjectCollection : IEnumerable<IItemObject>, EVRALIX.Serialization.IDSISerializer, EVRALIX.Serialization.IDSIEmbeddedSerializer
{
    #region File Version

    private static readonly short FILEVER = 100;

    private static readonly short EmbeddedFILEVER = 100;

    #endregion

    /// <summary>
    /// Sorted by ascending ID. The binary searches in Contains, Find and Add give wrong answers if
    /// this order breaks, which is why both readers sort after appending.
    /// </summary>
    readonly List<IItemObject> _list = new List<IItemObject>();

    public IItemObjectCollection()
    {

    }

    /// <summary>
    /// Read-only positional access in ID order. An index outside 0..Count-1 throws
    /// ArgumentOutOfRangeException from the list.
    /// </summary>
    public IItemObject this[int index]
    {
        get
        {
            return _list[index];
        }
    }

    internal void AddItemAsItemObject(Item item)
    {
        ItemObject itemObject = new ItemObject(item);   // Note: Using ItemObject inside the Design.Item class elimantes any circular reference problems
        Add(itemObject);
    }


    /// Checks to see if the collaction contains the item
    public bool Contains(int ID)
    {
        // Lower-bound search: it narrows the half-open range [LowerBoundIndex, UpperBoundIndex)
        // until it points at the first entry whose ID is not less than the target. For IDs 3, 7, 9
        // and target 7, middle 1 has ID 7, so the upper bound drops to 1. Middle 0 has ID 3, so
        // the lower bound rises to 1. The loop ends at index 1, which matches.
        int LowerBoundIndex = 0,      // 0
            MiddleIndex,
            TrueLength = _list.Count,
            UpperBoundIndex = TrueLength; // Array.Length;
        while (LowerBoundIndex < UpperBoundIndex)
        {
            // Taking the middle from the distance between the bounds avoids the overflow that
            // LowerBoundIndex + UpperBoundIndex could reach.
            MiddleIndex = LowerBoundIndex + ((UpperBoundIndex - LowerBoundIndex) / 2);
            if (_list[MiddleIndex].ID < ID)
            {
                LowerBoundIndex = MiddleIndex + 1;
            }
            else
            {
                UpperBoundIndex = MiddleIndex;
            }
        }
        // The search can end past the last entry (a target larger than every ID) or on a larger
        // ID, so both the bound and the exact ID are checked. On an empty list the loop never runs
        // and the result is false.
        if ((LowerBoundIndex < TrueLength) && (_list[LowerBoundIndex].ID == ID)) // Object Found
        {
            return true;
        }
        return false;
    }


    /// Checks to see if the collaction contains the item
    public bool Contains(ItemObject itemObject)
    {
        return Contains(itemObject.ID);
    }

    /// Searches the list of components and returns the component if found, otherwise returns NULL;
    public IItemObject Find(int ID)
    {
        // Same lower-bound search as Contains. With duplicate IDs it returns the first entry that
        // has the ID.
        int LowerBoundIndex = 0,      // 0
            MiddleIndex,
            TrueLength = _list.Count,
            UpperBoundIndex = TrueLength; // Array.Length;
        while (LowerBoundIndex < UpperBoundIndex)
        {
            MiddleIndex = LowerBoundIndex + ((UpperBoundIndex - LowerBoundIndex) / 2);
            if (_list[MiddleIndex].ID < ID)
            {
                LowerBoundIndex = MiddleIndex + 1;
            }
            else
            {
                UpperBoundIndex = MiddleIndex;
            }
        }
        if ((LowerBoundIndex < TrueLength) && (_list[LowerBoundIndex].ID == ID)) // Object Found
        {
            return _list[LowerBoundIndex];
        }
        return null;
    }


    /// <summary>
    /// Searches as Find does, then inserts at the lower-bound index, so a new entry goes before any
    /// existing entries with the same ID. For IDs 3, 7, 9 and a new ID 8, the search ends at index
    /// 2 and the entry is inserted there, giving 3, 7, 8, 9.
    /// </summary>
    public bool Add(IItemObject item)
    {
        int ID = item.ID;
        int LowerBoundIndex = 0,      // 0
            MiddleIndex,
            TrueLength = _list.Count,
            UpperBoundIndex = TrueLength; // Array.Length;
        while (LowerBoundIndex < UpperBoundIndex)
        {
            MiddleIndex = LowerBoundIndex + ((UpperBoundIndex - LowerBoundIndex) / 2);
            if (_list[MiddleIndex].ID < ID)
            {
                LowerBoundIndex = MiddleIndex + 1;
            }
            else
            {
                UpperBoundIndex = MiddleIndex;
            }
        }
        // Only the same instance at that position counts as already present and yields false. A
        // different object with an equal ID is still inserted.
        if ((LowerBoundIndex < TrueLength) && (_list[LowerBoundIndex] == item)) // Object Found
        {
            return false;
        }
        // An index equal to Count means every existing ID is smaller, so the entry is appended.
        if (LowerBoundIndex >= TrueLength)
        {
            _list.Add(item);
        }
        else
        {
            _list.Insert(LowerBoundIndex, item);
        }
        return true;
    }

    public int Count
    {
        get
        {
            return _list.Count;
        }
    }

    public IEnumerator<IItemObject> GetEnumerator()
    {
        return _list.GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator() => _list.GetEnumerator();

    #region IDSISerializer Members

    /// <summary>
    /// Appends to whatever the list already holds rather than replacing it. Null results from
    /// ReadObject are dropped, so the list can grow by fewer entries than the stored count.
    /// </summary>
    public void Read(EVRALIX.Serialization.ProjectReader reader)
    {
        #region Read in file version

        short FileVersion = reader.ReadInt16();
        #endregion

        int NumOfObjects = reader.ReadInt32();
        for (int itemIndex = 0; itemIndex < NumOfObjects; itemIndex++)
        {
            // True means the next object was written as an Item and false means an ItemObject;
            // this must match the flag that Write emits for each entry.
            bool Item_or_ItemObject = reader.ReadBoolean();
            if (Item_or_ItemObject)
            {
                var item = reader.ReadObject<Item>();
                if (item != null)
                    _list.Add(item);
            }
            else
            {
                var item = reader.ReadObject<ItemObject>();
                if (item != null)
                    _list.Add(item);
            }
        }


        // Entries were appended in stream order, so this sort restores the ascending ID order the
        // binary searches need.
        _list.Sort((to1, to2) =>
        {
            return to1.ID.CompareTo(to2.ID);
        });
    }
    public int Write(EVRALIX.Serialization.ProjectWriter writer)
    {
        #region Write in file version
        writer.Write(FILEVER);
        #endregion

        int numOfObjects = _list.Count;  // Used to indicate lenght of objects to write
        // Starts at 6 to count the version short (2 bytes) and the count int (4 bytes). Each
        // entry's WriteObject length is then added.
        int len = 2 + sizeof(int),
            LEN = numOfObjects;
        writer.Write(LEN);

        for (int ObjectIndex = 0; ObjectIndex < numOfObjects; ObjectIndex++)
        {
            // Any entry that is not an Item is cast to ItemObject, so an entry of another
            // IItemObject type throws InvalidCastException here.
            bool Item_or_ItemObject = _list[ObjectIndex] is Item;
            writer.Write(Item_or_ItemObject);
            if (Item_or_ItemObject)
                len += writer.WriteObject((Item)_list[ObjectIndex]);
            else
                len += writer.WriteObject((ItemObject)_list[ObjectIndex]);
        }
        return len;
    }

    #endregion


    #region IDSIEmbeddedSerializer Members


    /// <summary>
    /// Embedded counterpart of Read with the same per-entry flag layout. A zero count, as written
    /// for a single-object collection, leaves the list unchanged.
    /// </summary>
    public void ReadEmbeddedFormat(EVRALIX.Serialization.ProjectReader reader)
    {
        #region Read in file version

        short FileVersion = reader.ReadInt16();
        #endregion

        int NumOfObjects = reader.ReadInt32();
        for (int itemIndex = 0; itemIndex < NumOfObjects; itemIndex++)
        {
            bool Item_or_ItemObject = reader.ReadBoolean();
            if (Item_or_ItemObject)
            {
                var item = reader.ReadEmbeddedObject<Item>();
                if (item != null)
                    _list.Add(item);
            }
            else
            {
                var item = reader.ReadEmbeddedObject<ItemObject>();
                if (item != null)
                    _list.Add(item);
            }
        }


        _list.Sort((to1, to2) =>
        {
            return to1.ID.CompareTo(to2.ID);
        });
    }

    public int WriteEmbeddedFormat(EVRALIX.Serialization.ProjectWriter writer)
    {
        #region Write in file version
        writer.Write(EmbeddedFILEVER);
        #endregion

        int numOfObjects = _list.Count;  // Used to indicate lenght of objects to write
        int len = 0,
            LEN = numOfObjects;

        // Since an item with no subitem does not require the embedded data elements, then write a zero for the number of objects
        if (LEN == 1)
        {
            LEN = 0;
            writer.Write(LEN);
        }
        else
        {

            writer.Write(LEN);

            for (int ObjectIndex = 0; ObjectIndex < numOfObjects; ObjectIndex++)
            {
                bool Item_or_ItemObject = _list[ObjectIndex] is Item;
                writer.Write(Item_or_ItemObject);
                if (Item_or_ItemObject)
                    len += writer.WriteEmbeddedObject((Item)_list[ObjectIndex]);
                else
                    len += writer.WriteEmbeddedObject((ItemObject)_list[ObjectIndex]);
            }
        }

        // Adds the 6 bytes of version and count to the entries' lengths. In the single-object case
        // nothing else is added, so the result is 6.
        return (2 + sizeof(int)) + len;
    }


    #endregion
}
