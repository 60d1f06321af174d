/*
 * Holds one level of a tree of ProjectItem objects, where each item owns a nested SubItems
 * collection of the same type. After every add, insert or remove, each item's SortPosition is
 * reset to its list index. Changes raise CollectionChanged and set UpdateRequired;
 * UpdateStateChanged is raised only when that flag actually flips. Each item's own update event is
 * relayed into the same flag. XML output is flat and is rebuilt by AddFromXml through Parent_ID,
 * while the binary Read/Write pair nests each item's sub-items right after it, behind a version
 * and a count.
 */
#nullable disable

using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;
using EVRALIX.Serialization;
using EVRALIX.Xml;

namespace EVRALIX.Project;

public sealed class ProjectItemCollection : IDSISerializer, IDisposable, IEnumerable
{
    private readonly List<ProjectItem> projectItems = [];

    #region Event Handling

    public event EventHandler UpdateStateChanged;
    private void OnUpdateStateChanged(EventArgs e)
    {
        UpdateStateChanged?.Invoke(this, e);
    }

    public event EventHandler CollectionChanged;
    private void OnCollectionChanged(EventArgs e)
    {
        CollectionChanged?.Invoke(this, e);
    }

    /// <summary>
    /// The event fires only on a real change, so setting true repeatedly while already true raises
    /// UpdateStateChanged just once.
    /// </summary>
    public bool UpdateRequired
    {
        get => updateRequired;
        set
        {
            if (updateRequired != value)
            {
                updateRequired = value;
                OnUpdateStateChanged(EventArgs.Empty);
            }
        }
    }

    private bool updateRequired;

    /// <summary>
    /// Writes the field directly, so clearing the flag raises no UpdateStateChanged; each item then
    /// resets its own state.
    /// </summary>
    public void ResetUpdateRequired()
    {
        updateRequired = false;
        for (int i = projectItems.Count; --i >= 0;)
        {
            projectItems[i].ResetUpdateRequired();
        }
    }

    public ProjectItemCollection()
    {
        projectItems = [];
        ResetUpdateRequired();
    }

    #endregion

    #region IDisposable Members

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    /// <summary>
    /// With disposing false nothing happens. Otherwise every subscriber is detached by walking each
    /// event's invocation list, then every item is disposed and the list emptied.
    /// </summary>
    public void Dispose(bool disposing)
    {
        if (disposing)
        {
            if (UpdateStateChanged != null)
            {
                foreach (EventHandler handler in UpdateStateChanged.GetInvocationList().Cast<EventHandler>())
                {
                    UpdateStateChanged -= handler;
                }
            }
            if (CollectionChanged != null)
            {
                foreach (EventHandler handler in CollectionChanged.GetInvocationList().Cast<EventHandler>())
                {
                    CollectionChanged -= handler;
                }
            }
            foreach (ProjectItem item in projectItems)
            {
                item.Dispose();
            }
            projectItems.Clear();
        }
    }
    #endregion

    public ProjectItem this[int index] => projectItems[index];

    /// <summary>
    /// The parent is searched by ID across the whole project tree, so it must already have been
    /// read. For example, an item with Parent_ID 7 goes into item 7's SubItems; with no match it
    /// lands in this collection. Neither path raises events.
    /// </summary>
    public void AddFromXml(MlReader reader, string NodeName, DiagnosticProject project)
    {
        ProjectItem item = reader.ReadClassData<ProjectItem>(NodeName);
        item.SetParent(project.ProjectItems.FindProjectByID(item.Parent_ID), false);
        if (item.Parent == null)
        {
            Add(item, false);
        }
        else
        {
            item.Parent.SubItems.Add(item, false);
        }
    }

    /// <summary>
    /// Relays a child's change upward; because the setter checks for a change, many child changes
    /// cause one UpdateStateChanged here.
    /// </summary>
    private void Item_UpdateStateChanged(object sender, EventArgs e)
    {
        UpdateRequired = true;
    }

    /// <summary>
    /// Output is depth-first pre-order, each item followed by its whole subtree, producing the flat
    /// list that AddFromXml regroups by Parent_ID.
    /// </summary>
    public void WriteXml(XmlWriter writer, bool workbenchOnly)
    {
        for (int Count = projectItems.Count, i = 0; i < Count; i++)
        {
            ProjectItem item = projectItems[i];
            item.WriteXml(writer, workbenchOnly);
            item.SubItems.WriteXml(writer, workbenchOnly);
        }
    }

    public int Capacity
    {
        get => projectItems.Capacity;
        set => projectItems.Capacity = value;
    }

    public int Count => projectItems.Count;

    public void Add(ProjectItem item)
    {
        Add(item, true);
    }

    /// <summary>
    /// Loading passes notify false, so the item still gets its SortPosition and the change
    /// subscription, but no events are raised and the flag is left alone.
    /// </summary>
    public void Add(ProjectItem item, bool notify)
    {
        projectItems.Add(item);
        SetSortPositions();
        item.UpdateStateChanged += Item_UpdateStateChanged;
        if (notify)
        {
            OnCollectionChanged(EventArgs.Empty);
            UpdateRequired = true;
        }
    }

    /// <summary>
    /// The parent link is cleared and events fire even when the item was not in the list and the
    /// result is false.
    /// </summary>
    public bool Remove(ProjectItem item)
    {
        item.SetParent(null, false);
        bool result = projectItems.Remove(item);
        item.UpdateStateChanged -= Item_UpdateStateChanged;
        SetSortPositions();
        OnCollectionChanged(EventArgs.Empty);
        UpdateRequired = true;
        return result;
    }

    public void RemoveAt(int index)
    {
        ProjectItem item = projectItems[index];
        item.SetParent(null, false);
        projectItems.RemoveAt(index);
        item.UpdateStateChanged -= Item_UpdateStateChanged;
        SetSortPositions();
        OnCollectionChanged(EventArgs.Empty);
        UpdateRequired = true;
    }

    /// <summary>
    /// Searches backward, and for each item checks it and then its whole subtree before the
    /// previous sibling. With [A, B] the order is B, B's descendants, A, A's descendants; the first
    /// match wins.
    /// </summary>
    public ProjectItem FindProjectByID(int ID)
    {
        for (int i = projectItems.Count; --i >= 0;)
        {
            if (projectItems[i].ProjectItem_ID == ID)
            {
                return projectItems[i];
            }

            ProjectItem pi = projectItems[i].SubItems.FindProjectByID(ID);
            if (pi != null)
            {
                return pi;
            }
        }
        return null;
    }

    public ProjectItem FindProjectByName(string name)
    {
        for (int i = projectItems.Count; --i >= 0;)
        {
            if (projectItems[i].Name == name)
            {
                return projectItems[i];
            }

            ProjectItem pi = projectItems[i].SubItems.FindProjectByName(name);
            if (pi != null)
            {
                return pi;
            }
        }
        return null;
    }

    public bool Contains(ProjectItem item)
    {
        for (int i = projectItems.Count; --i >= 0;)
        {
            if (projectItems[i] == item)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Every descendant receives the project. Each item is passed as the parent of its own
    /// sub-items, and Parent is only rewritten when setParent is true.
    /// </summary>
    internal void SetParentProjects(DiagnosticProject project, ProjectItem parent, bool setParent)
    {
        for (int i = projectItems.Count; --i >= 0;)
        {
            ProjectItem item = this[i];
            item.ParentProject = project;
            item.SubItems.SetParentProjects(project, item, setParent);
            if (setParent)
            {
                item.SetParent(parent, false);
            }
        }
    }

    public int IndexOf(ProjectItem item)
    {
        return projectItems.IndexOf(item);
    }

    public void Insert(int index, ProjectItem item)
    {
        projectItems.Insert(index, item);
        SetSortPositions();
        item.UpdateStateChanged += Item_UpdateStateChanged;
        OnCollectionChanged(EventArgs.Empty);
        UpdateRequired = true;
    }

    /// <summary>
    /// For example, inserting X at 1 into [A, B, C] yields A=0, X=1, B=2, C=3, which MoveItemUp and
    /// MoveItemDown rely on as list indexes.
    /// </summary>
    public void SetSortPositions()
    {
        for (int i = Count; --i >= 0;)
        {
            this[i].SortPosition = i;
        }
    }

    public void Sort()
    {
        projectItems.Sort(SortByLevelPosition);
    }

    /// <summary>
    /// Orders by Level first and uses SortPosition only to break ties between items of the same
    /// level.
    /// </summary>
    private int SortByLevelPosition(ProjectItem item1, ProjectItem item2)
    {
        int result;
        if ((result = item1.Level.CompareTo(item2.Level)) == 0)
        {
            result = item1.SortPosition.CompareTo(item2.SortPosition);
        }

        return result;
    }

    /// <summary>
    /// The item's SortPosition is used as its index. For an item at 2, the neighbour at 1 becomes 2
    /// and the item becomes 1, and Sort then swaps them in the list. Position 0 has no predecessor,
    /// so it is ignored.
    /// </summary>
    public void MoveItemUp(ProjectItem item)
    {
        if ((item != null) && (item.SortPosition != 0))
        {
            int index = item.SortPosition;
            this[index - 1].SortPosition++;
            this[index].SortPosition--;
            Sort();
            OnCollectionChanged(EventArgs.Empty);
            UpdateRequired = true;
        }
    }

    /// <summary>
    /// The mirror of MoveItemUp; the last position, Count - 1, is ignored because nothing follows
    /// it.
    /// </summary>
    public void MoveItemDown(ProjectItem item)
    {
        if ((item != null) && (item.SortPosition != (Count - 1)))
        {
            int index = item.SortPosition;
            this[index + 1].SortPosition--;
            this[index].SortPosition++;
            Sort();
            OnCollectionChanged(EventArgs.Empty);
            UpdateRequired = true;
        }
    }

    /// <summary>
    /// A version stamp written as a two-byte short ahead of the count; Read reads it and discards
    /// it.
    /// </summary>
    private static readonly short FILEVER = 100;

    /// <summary>
    /// Expects the layout Write produces: a version, an Int32 count, then each item followed by its
    /// nested collection. Items are added without notification, and null items are not added.
    /// </summary>
    public void Read(ProjectReader reader)
    {
        // Read Versions
        _ = reader.ReadInt16();

        int count = reader.ReadInt32();
        for (int i = 0; i < count; i++)
        {
            ProjectItem item = reader.ReadObject<ProjectItem>();
            item?.SubItems.Read(reader);
            if (item != null)
            {
                Add(item, false);
            }
        }
    }

    public int Write(ProjectWriter writer)
    {
        writer.Write(FILEVER);

        ProjectItem item;
        int bytesWritten = 0;
        int count = projectItems.Count;
        writer.Write(count);
        for (int i = 0; i < count; i++)
        {
            item = projectItems[i];
            bytesWritten += writer.WriteObject(item);
            bytesWritten += item.SubItems.Write(writer);
        }
        // The 2 covers the short version and the 4 the Int32 count, so an empty collection reports
        // 6 bytes. Nested collections include their own header bytes in what they return.
        return 2 + 4 + bytesWritten;
    }

    /// <summary>
    /// Only top-level items are visited here; each item's own RenameRoot handles anything below it.
    /// </summary>
    public void RenameRoot(string srcPath, string newPath)
    {
        for (int i = Count; --i >= 0;)
        {
            this[i].RenameRoot(srcPath, newPath);
        }
    }

    #region Enumerators
    /// <summary>
    /// Both enumerators yield only this level's items, not their sub-items.
    /// </summary>
    public IEnumerator GetEnumerator()
    {
        return projectItems.GetEnumerator();
    }
    IEnumerator IEnumerable.GetEnumerator()
    {
        return projectItems.GetEnumerator();
    }

    #endregion
}
