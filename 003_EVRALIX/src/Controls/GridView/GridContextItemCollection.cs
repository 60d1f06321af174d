using System.Collections.Generic;
using System.Linq;

namespace EVRALIX.Controls.GridView;

/// <summary>
/// GridContextCollection - returns all default context columns for a given grid context
/// </summary>
public class GridContextItemCollection
{
    /// <summary>
    /// Order of insertion is kept and duplicates are allowed; nothing here checks for them.
    /// </summary>
    private readonly List<GridContextItem> _list;

    /// <summary>
    /// Initializes a new instance of the <see cref="GridContextItemCollection" /> class.
    /// </summary>
    public GridContextItemCollection()
    {
        _list = new List<GridContextItem>();
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="GridContextItemCollection" /> class.
    /// </summary>
    /// <param name="capacity">The initial number of elements that the collection can contain.</param>
    public GridContextItemCollection(int capacity)
    {
        _list = new List<GridContextItem>(capacity);
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="GridContextItemCollection" /> class.
    /// </summary>
    /// <param name="items">The std items.</param>
    public GridContextItemCollection(GridContextItem[] items)
    {
        // Copies the array, so later changes to the caller's array do not affect the collection; a
        // null array throws.
        _list = items.ToList();
    }

    /// <summary>
    /// Adds the specified item.
    /// </summary>
    /// <param name="item">The item.</param>
    public void Add(GridContextItem item)
    {
        _list.Add(item);
    }

    /// <summary>
    /// Removes the specified name.
    /// </summary>
    /// <param name="name">The name.</param>
    /// <param name="dataType">Type of the data.</param>
    /// <param name="itemType">Type of the item.</param>
    public void Remove(string name, GridDataType dataType, ContextItemType itemType)
    {
        // Only the first match is removed; the loop stops at once, so caching the count is
        // harmless and later duplicates remain.
        int size = _list.Count;
        for (int i = 0; i < size; i++)
        {
            GridContextItem item = _list[i];
            // Matching also needs the data type, unlike GridContextItem.Equals, so an item with
            // the same name and item type but a different data type is not removed.
            if (item.ColumnName == name && item.DataType == dataType && item.ItemType == itemType)
            {
                _list.RemoveAt(i);
                break;
            }
        }
    }
}
