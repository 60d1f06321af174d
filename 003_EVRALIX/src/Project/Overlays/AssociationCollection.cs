/*
 * Keeps an ordered list of associations and a dirty flag that is set when membership changes or
 * when any held association reports its own update-state change. Add, AddRange and Remove attach
 * or detach the handler on each association's UpdateStateChanged event, so a change inside one
 * item shows up as UpdateStateChanged on the collection. CollectionChanged reports membership
 * changes, and the coloring methods walk the list to set fill colors and statuses from a given
 * item, from status results and from aspects.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using SkiaSharp;

using EVRALIX.Project.Design;
using EVRALIX.Project.Diagnostics;
using EVRALIX.Project.IDs;
using EVRALIX.Project.Types;

namespace EVRALIX.Project.Overlays;
public class AssociationCollection : IEnumerable<Association>
{
    private readonly List<Association> _list = new List<Association>();

    /// <summary>
    /// Backing value for UpdateRequired; only ResetUpdateRequired writes it directly, so a reset
    /// raises no event.
    /// </summary>
    private bool updateRequired;

    public event EventHandler? UpdateStateChanged;

    private void OnUpdateStateChanged(EventArgs e)
    {
        UpdateStateChanged?.Invoke(this, e);
    }

    public event EventHandler? CollectionChanged;

    private void OnCollectionChanged(EventArgs e)
    {
        CollectionChanged?.Invoke(this, e);
    }

    public List<Association> List
    {
        get
        {
            return _list;
        }
    }

    /// <summary>
    /// Every assignment raises UpdateStateChanged, even when the value stays the same.
    /// </summary>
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
    /// Clears the flag on the collection and on each association without firing UpdateStateChanged.
    /// </summary>
    public void ResetUpdateRequired()
    {
        updateRequired = false;
        for (int indx = _list.Count; --indx >= 0;)
        {
            _list[indx].ResetUpdateRequired();
        }
    }

    public AssociationCollection(List<Association> list)
    {
        // A null list gives an empty collection. Items are added with notify false, so
        // UpdateRequired stays false, but CollectionChanged still fires once per item before any
        // outside handler can be attached.
        for (int cnt = list?.Count ?? 0, indx = 0; indx < cnt; indx++)
            Add(list![indx], false);
    }

    public AssociationCollection()
    {
    }

    public AssociationCollection(int capacity)
    {
        _list.Capacity = capacity;
    }

    public Association this[int index]
    {
        get
        {
            return _list[index];
        }
    }

    public bool Contains(IReferenceObject referenceObject)
    {
        for (int indx = _list.Count; --indx >= 0;)
        {
            if (_list[indx].Contains(referenceObject))
                return true;
        }

        return false;
    }

    /// <summary>
    /// The scan runs from the last index down, so matches come back in reverse list order.
    /// </summary>
    public List<Association> Find(IReferenceObject referenceObject)
    {
        var found = new List<Association>();

        for (int indx = _list.Count; --indx >= 0;)
        {
            if (_list[indx].Contains(referenceObject))
                found.Add(_list[indx]);
        }

        return found;
    }

    public int Count
    {
        get
        {
            return _list.Count;
        }
    }

    public int Capacity
    {
        get
        {
            return _list.Capacity;
        }
        set
        {
            _list.Capacity = value;
        }
    }

    /// <summary>
    /// Subscribing first makes the item's later state changes mark the collection dirty. Passing
    /// notify as false only skips setting UpdateRequired; CollectionChanged fires either way.
    /// </summary>
    public void Add(Association item, bool notify)
    {
        item.UpdateStateChanged += Item_UpdateStateChanged;

        _list.Add(item);

        if (notify)
        {
            UpdateRequired = true;
        }

        OnCollectionChanged(EventArgs.Empty);
    }

    private void Item_UpdateStateChanged(object? sender, EventArgs e)
    {
        UpdateRequired = true;
    }

    /// <summary>
    /// The sequence is enumerated twice, once to subscribe and once to add, so it must give the
    /// same items on both passes.
    /// </summary>
    public void AddRange(IEnumerable<Association> collection)
    {
        foreach (Association association in collection)
            association.UpdateStateChanged += Item_UpdateStateChanged;

        _list.AddRange(collection);

        UpdateRequired = true;

        OnCollectionChanged(EventArgs.Empty);
    }

    /// <summary>
    /// UpdateRequired is set even when the item was not present, but CollectionChanged fires only
    /// after an actual removal.
    /// </summary>
    public bool Remove(Association item)
    {
        item.UpdateStateChanged -= Item_UpdateStateChanged;

        UpdateRequired = true;

        bool found = _list.Remove(item);

        if (found)
            OnCollectionChanged(EventArgs.Empty);

        return found;
    }

    public void Clear()
    {
        _list.Clear();

        OnCollectionChanged(EventArgs.Empty);

        UpdateRequired = true;
    }

    public static explicit operator AssociationCollection(List<Association> list)
    {
        return new AssociationCollection(list);
    }

    /// <summary>
    /// Returns the backing list itself, so changes made through it bypass the subscriptions and
    /// events of this collection.
    /// </summary>
    public static explicit operator List<Association>(AssociationCollection list)
    {
        return list.List;
    }

    public IEnumerator<Association> GetEnumerator()
    {
        return List.GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return List.GetEnumerator();
    }

    public void SortAssociationsByName()
    {
        _list.Sort(CompareAssociationsByName);
    }

    private int CompareAssociationsByName(Association a1, Association a2)
    {
        return a1.Name.CompareTo(a2.Name);
    }

    public void SetDesignReferences(ProjectData design, ItemAspectCollection itemAspects, int hierID)
    {
        foreach (Association ass in _list)
        {
            ass.SetDesignReferences(design, itemAspects, hierID);
        }
    }

    public void FillColor(SKColor color, ObjectStatus status)
    {
        for (int indx = Count; --indx >= 0;)
        {
            var association = this[indx];

            association.FillColor = color;
            association.ObjectStatus = status;
        }
    }

    /// <summary>
    /// For Unknown, Default, Stimuli and TestLocation the color and status overwrite whatever is
    /// there. Any other status replaces the current one only when the current enum value is
    /// greater, so across repeated calls the lowest value wins. If one call sets a status and a
    /// later call passes a greater one, the first stays.
    /// </summary>
    public void FillColorByItem(SKColor color, ObjectStatus status, IItemObject dobject)
    {
        for (int indx = Count; --indx >= 0;)
        {
            var association = this[indx];

            if (association.Contains(dobject))
            {
                if (status == ObjectStatus.Unknown || status == ObjectStatus.Default || status == ObjectStatus.Stimuli || status == ObjectStatus.TestLocation)
                {
                    association.FillColor = color;
                    association.ObjectStatus = status;
                }
                else if (association.ObjectStatus > status)
                {
                    association.FillColor = color;
                    association.ObjectStatus = status;
                }
            }
        }
    }

    /// <summary>Sets the association statuses based on the results in the StatusList.</summary>
    public void SetStatusColors(List<StatusItem> statuses, SortedIIDList<ItemAspect> aspects, ObjectStatus aspectStatus, SKColor aspectColor)
    {
        // For each status ID on the association's references, the status items are tried in order
        // and the search stops at the first whose CheckAssociationStatus returns true. After that,
        // each contained aspect can only lower the status, replacing it with aspectStatus and
        // aspectColor when the current value is greater.
        foreach (var ass in _list)
        {
            foreach (int statusID in ass.References.StatusItemIDs)
            {
                foreach (var si in statuses)
                {
                    if (si.CheckAssociationStatus(ass, statusID))
                        break;
                }
            }

            foreach (var aspect in aspects)
            {
                if (ass.Contains(aspect))
                {
                    if (ass.ObjectStatus > aspectStatus)
                    {
                        ass.ObjectStatus = aspectStatus;
                        ass.FillColor = aspectColor;
                    }
                }
            }
        }
    }
}
