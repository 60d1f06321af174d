/*
 * Builds a flat list that pairs each port with the item or item object that owns it, then sorts it
 * by port ID so FindByPortID can binary search it. FillReferences clears the list first, so
 * calling it again does not duplicate entries, and it must run before any lookup because the list
 * is a snapshot of the design at that moment.
 */
namespace EVRALIX.Project.Design;

using System.Collections.Generic;

public class PortReference
{
    public PortReference(Port port, IItemObject iItemObject)
    {
        Port = port;
        IItemObject = iItemObject;
    }

    public Port Port { get; set; }

    public IItemObject IItemObject { get; set; }
}

public class PortReferenceCollection : IEnumerable<PortReference>
{
    readonly List<PortReference> _list = new List<PortReference>();
    public void FillReferences(ProjectData design)
    {
        _list.Clear();
        foreach(var item in design.Items)
        {
            foreach (var port in item.Ports)
                _list.Add(new PortReference(port, item ));

            // Ports of nested objects are collected only when an item has two or more objects;
            // with a single object, only the item's own ports are listed.
            if (item.Objects.Count > 1)
            {
                foreach (ItemObject itemObject in item.Objects)
                {
                    foreach (Port port in itemObject.Ports)
                    {
                        _list.Add(new PortReference(port, itemObject));
                    }
                }
            }
        }

        // Sort by ID
        _list.Sort(SortByPortID);
    }

    private int SortByPortID(PortReference p1, PortReference p2)
    {
        if (p1 == null)
        {
            if (p2 == null)
                return 0;
            else
                return 1;
        }
        else if (p2 == null)
            return -1;

        return p1.Port.ID.CompareTo(p2.Port.ID);
    }

    /// <summary>
    /// Lower-bound search: with IDs [3,5,5,9] and portID 5, upper shrinks 4→2→1 and lower rises to
    /// 1, so the first of the equal entries is returned; for portID 4, lower also stops at 1, whose
    /// ID 5 differs, giving null.
    /// </summary>
    public PortReference? FindByPortID(int portID)
    {
        int lower = 0, mid;
        int upper = _list.Count, count = upper;

        // Binary search while the lower bound is less than the upper bound
        while (lower < upper)
        {
            mid = lower + ((upper - lower) / 2);
            if (_list[mid].Port.ID < portID)
                lower = mid + 1;
            else
                upper = mid;
        }

        if (lower < count && _list[lower].Port.ID == portID)
        {
            return _list[lower];
        }

        return null;
    }

    #region IEnumerable members
    public IEnumerator<PortReference> GetEnumerator()
    {
        return _list.GetEnumerator();
    }

    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
    {
        return _list.GetEnumerator();
    }
    #endregion
}
