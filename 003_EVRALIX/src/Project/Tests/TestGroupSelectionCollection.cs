/*
 * Keeps a list of test group selections sorted by ascending TestGroupID, with at most one entry
 * per ID, and tracks whether anything changed through UpdateRequired. Add, AddIfMissing, SetTo,
 * TestGroupSelected and Find each locate an ID with the same lower-bound binary search, so they
 * depend on that sort order. The collection subscribes to SelectedChanged on each entry it
 * inserts, and it raises UpdateStateChanged whenever UpdateRequired is assigned. It saves and
 * loads itself through the project binary format and through XML, and Clear or Dispose detach the
 * handlers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using EVRALIX.Serialization;
using EVRALIX.Xml;

namespace EVRALIX.Project.Tests;

public class TestGroupSelectionCollection : IDSISerializer, IXmlReader, IDisposable, IEnumerable<TestGroupSelection>
{
    /// <summary>
    /// Written as a 16-bit value ahead of the entry count; Read consumes it without checking it.
    /// </summary>
    private static readonly short FILEVER = 100;

    /// <summary>
    /// Sorted ascending by TestGroupID; every search below relies on this order.
    /// </summary>
    private readonly List<TestGroupSelection> _list = new List<TestGroupSelection>();

    private bool _updateRequired = false;

    private bool disposedValue;

    public event EventHandler UpdateStateChanged;

    private void OnUpdateStateChanged(EventArgs e)
    {
        this.UpdateStateChanged?.Invoke(this, e);
    }

    /// <summary>
    /// Assigning any value, even the current one, raises UpdateStateChanged, so listeners are
    /// notified on each assignment.
    /// </summary>
    public bool UpdateRequired
    {
        get
        {
            return _updateRequired;
        }
        set
        {
            _updateRequired = value;
            OnUpdateStateChanged(EventArgs.Empty);
        }
    }

    /// <summary>
    /// Clears the flag directly, bypassing the setter, so no UpdateStateChanged is raised.
    /// </summary>
    public void ResetUpdateRequired()
    {
        _updateRequired = false;
    }

    private void Member_UpdateStateChanged(object sender, EventArgs e)
    {
        UpdateRequired = true;
    }

    /// <summary>
    /// Counts selected entries and picks a phrase. An empty collection gives " within no test
    /// sets." because the zero check comes before the all-selected check. With 4 entries, 1
    /// selected gives " within 1 test set" and 3 selected gives " within 3 test sets.".
    /// </summary>
    public string TestSetDescription
    {
        get
        {
            int selectedCount = 0;
            int index = _list.Count;
            while (--index >= 0)
            {
                if (_list[index].Selected)
                {
                    selectedCount++;
                }
            }

            if (selectedCount == 0)
            {
                return " within no test sets.";
            }

            if (selectedCount == _list.Count)
            {
                return " within all test sets.";
            }

            if (selectedCount == 1)
            {
                return " within 1 test set";
            }

            return $" within {selectedCount} test sets.";
        }
    }

    public TestGroupSelectionCollection()
    {
    }

    /// <summary>
    /// Ignores null. If the ID already exists, only the Selected value is copied into the stored
    /// entry, and the passed object is neither kept nor subscribed. Otherwise the object itself is
    /// inserted at its sorted position. UpdateRequired is set in both cases.
    /// </summary>
    public void Add(TestGroupSelection testGroupSelection)
    {
        if (testGroupSelection == null)
        {
            return;
        }

        int testGroupID = testGroupSelection.TestGroupID;
        int i = 0;
        int mid;
        int count = _list.Count;
        // Lower-bound search that ends with i at the first entry whose ID is not less than the
        // target. For IDs 3, 7, 9 and target 8: mid=1 (7<8) gives i=2, then mid=2 (9 not less)
        // gives count=2, so i=2 and the new entry goes before 9.
        while (i < count)
        {
            mid = i + (count - i) / 2;
            if (_list[mid].TestGroupID < testGroupID)
            {
                i = mid + 1;
            }
            else
            {
                count = mid;
            }
        }

        if (i < _list.Count && _list[i].TestGroupID == testGroupID)
        {
            _list[i].Selected = testGroupSelection.Selected;
        }
        else
        {
            if (i >= _list.Count)
            {
                _list.Add(testGroupSelection);
            }
            else
            {
                _list.Insert(i, testGroupSelection);
            }

            testGroupSelection.SelectedChanged += TestGroupSelection_SelectedChanged;
        }

        UpdateRequired = true;
    }

    /// <summary>
    /// Mark-and-sweep sync with the given groups. Every entry is marked not found, each group's ID
    /// then marks or creates an entry, and entries left unmarked are removed. Entries for groups
    /// that remain keep their Selected values.
    /// </summary>
    public void AddTestGroups(TestGroupCollection testGroups)
    {
        SetAllToNotFound();
        foreach (TestGroup testGroup in testGroups)
        {
            AddIfMissing(testGroup);
        }

        RemoveNotFound();
    }

    private void AddIfMissing(TestGroup testGroup)
    {
        if (testGroup == null)
        {
            return;
        }

        int testGroupID = testGroup.ID;
        int i = 0;
        int mid;
        int count = _list.Count;
        while (i < count)
        {
            mid = i + (count - i) / 2;
            if (_list[mid].TestGroupID < testGroupID)
            {
                i = mid + 1;
            }
            else
            {
                count = mid;
            }
        }

        if (i < _list.Count && _list[i].TestGroupID == testGroupID)
        {
            _list[i].Found = true;
            return;
        }

        // An entry for a group not yet listed is created from the ID alone and marked found so the
        // sweep keeps it.
        TestGroupSelection testGroupSelection = new TestGroupSelection(testGroupID);
        testGroupSelection.Found = true;
        if (i >= _list.Count)
        {
            _list.Add(testGroupSelection);
        }
        else
        {
            _list.Insert(i, testGroupSelection);
        }

        testGroupSelection.SelectedChanged += TestGroupSelection_SelectedChanged;
        UpdateRequired = true;
    }

    private void RemoveNotFound()
    {
        // Removed entries keep this collection's SelectedChanged handler attached, and the removal
        // does not set UpdateRequired.
        _list.RemoveAll(tgs => !tgs.Found);
    }

    private void SetAllToNotFound()
    {
        foreach (TestGroupSelection item in _list)
        {
            item.Found = false;
        }
    }

    private void TestGroupSelection_SelectedChanged(object sender, EventArgs e)
    {
        UpdateRequired = true;
    }

    /// <summary>
    /// Returns false when the ID is not present, so unknown groups read as unselected.
    /// </summary>
    public bool TestGroupSelected(int testGroupID)
    {
        int i = 0;
        int mid;
        int count = _list.Count;
        while (i < count)
        {
            mid = i + (count - i) / 2;
            if (_list[mid].TestGroupID < testGroupID)
            {
                i = mid + 1;
            }
            else
            {
                count = mid;
            }
        }

        if (i >= _list.Count)
        {
            return false;
        }

        if (_list[i].TestGroupID == testGroupID)
        {
            return _list[i].Selected;
        }

        return false;
    }

    /// <summary>
    /// Merges rather than replaces. Entries only in this collection stay untouched, matching IDs
    /// take the source's Selected value, and missing IDs get a clone, so the source's objects are
    /// not inserted here.
    /// </summary>
    public void SetTo(TestGroupSelectionCollection selections)
    {
        foreach (TestGroupSelection selection in selections)
        {
            int testGroupID = selection.TestGroupID;
            int i = 0;
            int mid;
            int count = _list.Count;
            while (i < count)
            {
                mid = i + (count - i) / 2;
                if (_list[mid].TestGroupID < testGroupID)
                {
                    i = mid + 1;
                }
                else
                {
                    count = mid;
                }
            }

            if (i < _list.Count && _list[i].TestGroupID == testGroupID)
            {
                _list[i].Selected = selection.Selected;
            }
            else if (i >= _list.Count)
            {
                // After Add, i equals the new last index, so _list[i] is the clone just appended.
                _list.Add(selection.Clone());
                _list[i].SelectedChanged += TestGroupSelection_SelectedChanged;
                UpdateRequired = true;
            }
            else
            {
                _list.Insert(i, selection.Clone());
                _list[i].SelectedChanged += TestGroupSelection_SelectedChanged;
                UpdateRequired = true;
            }
        }
    }

    /// <summary>
    /// Returns the stored object itself, or null when no entry has the ID.
    /// </summary>
    public TestGroupSelection Find(int testGroupID)
    {
        int i = 0;
        int mid;
        int count = _list.Count;
        while (i < count)
        {
            mid = i + (count - i) / 2;
            if (_list[mid].TestGroupID < testGroupID)
            {
                i = mid + 1;
            }
            else
            {
                count = mid;
            }
        }

        if (i < _list.Count && _list[i].TestGroupID == testGroupID)
        {
            return _list[i];
        }

        return null;
    }

    /// <summary>
    /// Appends entries in stored order to whatever is already present, without searching, so the
    /// lookups assume the stored data is already sorted by ID. Null objects are skipped, and
    /// UpdateRequired is not touched.
    /// </summary>
    public void Read(ProjectReader reader)
    {
        reader.ReadInt16();
        int count = reader.ReadInt32();
        for (int i = 0; i < count; i++)
        {
            TestGroupSelection testGroupSelection = reader.ReadObject<TestGroupSelection>();
            if (testGroupSelection != null)
            {
                _list.Add(testGroupSelection);
                testGroupSelection.SelectedChanged += TestGroupSelection_SelectedChanged;
            }
        }
    }

    public int Write(ProjectWriter writer)
    {
        writer.Write(FILEVER);
        int size = 0;
        int count = _list.Count;
        writer.Write(count);
        for (int i = 0; i < count; i++)
        {
            size += writer.WriteObject(_list[i]);
        }

        // The 6 covers the 2-byte version and the 4-byte count written before the entries; the
        // rest is the sum returned by WriteObject.
        return 6 + size;
    }

    /// <summary>
    /// Returns true for a "TestGroupSelection" node even when nothing could be read, and false for
    /// any other node name. Imported entries go through Add, so sort order and duplicate IDs are
    /// handled there.
    /// </summary>
    public bool Import(MlReader reader, string NodeName)
    {
        if (NodeName.Equals("TestGroupSelection"))
        {
            TestGroupSelection testGroupSelection = reader.ReadClassData<TestGroupSelection>(NodeName);
            if (testGroupSelection != null)
            {
                Add(testGroupSelection);
            }
        }
        else
        {
            return false;
        }

        return true;
    }

    public void WriteXml(XmlWriter writer)
    {
        writer.WriteStartElement("TestGroupSelections");
        foreach (TestGroupSelection item in _list)
        {
            item.WriteXml(writer);
        }

        writer.WriteEndElement();
    }

    /// <summary>
    /// Clear first detaches from every entry, then each subscriber in a snapshot of the
    /// UpdateStateChanged invocation list is removed. Once disposedValue is set, later calls do
    /// nothing.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
        if (!disposedValue)
        {
            if (disposing)
            {
                Clear();
                if (this.UpdateStateChanged != null)
                {
                    foreach (EventHandler item in from EventHandler h in this.UpdateStateChanged.GetInvocationList()
                        select h)
                    {
                        this.UpdateStateChanged -= item;
                    }
                }
            }

            disposedValue = true;
        }
    }

    public void Dispose()
    {
        Dispose(disposing: true);
        GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Handlers are removed before the list is emptied, because after the list is cleared the
    /// entries can no longer be reached from here.
    /// </summary>
    public void Clear()
    {
        int count = _list.Count;
        while (--count >= 0)
        {
            _list[count].SelectedChanged -= TestGroupSelection_SelectedChanged;
        }

        _list.Clear();
    }

    /// <summary>
    /// Enumerates the live list, so adding or removing entries during iteration makes the List
    /// enumerator throw.
    /// </summary>
    public IEnumerator<TestGroupSelection> GetEnumerator()
    {
        return _list.GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return _list.GetEnumerator();
    }
}
