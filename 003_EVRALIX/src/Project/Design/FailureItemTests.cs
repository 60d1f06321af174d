/*
 * Records, for each failure item ID, which tests prove it and which tests indict it.
 * FailureItemTestsCollection keeps its entries sorted by ascending ID with each ID at most once,
 * because both Add methods run a lower-bound binary search and only create a FailureItemTests when
 * the ID is absent, inserting it at the position found. The two query methods use the same search
 * and report false for an unknown ID.
 */
using System.Collections;
using EVRALIX.Project.Tests;

namespace EVRALIX.Project.Design;

/// <summary>
/// Contains a collection of tests that prove a function or failure mode
/// and one of tests that indict it, OR a collection of test that prove a test
/// and one of tests that indict it (FunctionalFailureAnalysisOverlayViewModel).
/// </summary>
public class FailureItemTests
{
    public int ID { get; private set; }
    public TestCollection ProvenByTests { get; private set; }
    public TestCollection IndictedByTests { get; private set; }

    /// <summary>
    /// Both test collections start empty, so an entry exists before any test is added to it.
    /// </summary>
    public FailureItemTests(int id)
    {
        ID = id;
        ProvenByTests = new TestCollection();
        IndictedByTests = new TestCollection();
    }
}

/// <summary>
/// Contains a collection of FailureItems, tests that prove a function or failure mode
/// and one of tests and one of tests that indict it.
/// </summary>
public class FailureItemTestsCollection: IEnumerable<FailureItemTests>
{

    private readonly List<FailureItemTests> _list = new List<FailureItemTests>();
    
    public FailureItemTestsCollection()
    { }
    
    public void Clear()
    { 
        _list.Clear();
    }

    /// <summary>
    /// True only if an entry for ID exists and its ProvenByTests contains test; on an empty
    /// collection left and count are both 0, so false is returned without indexing.
    /// </summary>
    public bool TestProvesItem(int ID, Test test)
    {
        var left = 0;
        int pos;
        var right = _list.Count;
        var count = right;
        while (left < right)
        {
            pos = left + (right - left) / 2;
            if (_list[pos].ID < ID)
                left = pos + 1;
            else
                right = pos;
        }

        return left < count && _list[left].ID == ID && 
               _list[left].ProvenByTests.Contains(test);
    }
    
    /// <summary>
    /// Mirrors TestProvesItem, but checks IndictedByTests.
    /// </summary>
    public bool TestIndictsItem(int ID, Test test)
    {
        var left = 0;
        int pos;
        var right = _list.Count;
        var count = right;
        while (left < right)
        {
            pos = left + (right - left) / 2;
            if (_list[pos].ID < ID)
                left = pos + 1;
            else
                right = pos;
        }

        return left < count && _list[left].ID == ID && 
               _list[left].IndictedByTests.Contains(test);
    }

    /// <summary>
    /// Finds or creates the entry, then adds test. With IDs [2,5], ID 4 stops at left 1 and is
    /// inserted there, giving [2,4,5]; ID 6 stops at left 2, equal to count, and is appended.
    /// </summary>
    public void AddProvenByTest(int ID, Test test)
    {
        var left = 0;
        int pos;
        var right = _list.Count;
        var count = right;
        while (left < right)
        {
            pos = left + (right - left) / 2;
            if (_list[pos].ID < ID)
                left = pos + 1;
            else
                right = pos;
        }

        FailureItemTests item;
        if (left < count && _list[left].ID == ID)
            item = _list[left];
        else
        {
            item = new FailureItemTests(ID);
            if (left >= count)
                _list.Add(item);
            else
                _list.Insert(left, item);
        }
        item.ProvenByTests.Add(test);
    }
    
    /// <summary>
    /// Same find-or-insert as AddProvenByTest, adding to IndictedByTests; an ID used only for
    /// indictment still gets an entry with an empty ProvenByTests.
    /// </summary>
    public void AddIndictedByTest(int ID, Test test)
    {
        var left = 0;
        int pos;
        var right = _list.Count;
        var count = right;
        while (left < right)
        {
            pos = left + (right - left) / 2;
            if (_list[pos].ID < ID)
                left = pos + 1;
            else
                right = pos;
        }

        FailureItemTests item;
        if (left < count && _list[left].ID == ID)
            item = _list[left];
        else
        {
            item = new FailureItemTests(ID);
            if (left >= count)
                _list.Add(item);
            else
                _list.Insert(left, item);
        }
        item.IndictedByTests.Add(test);
    }
    
    /// <summary>
    /// Enumerates entries in ascending ID order.
    /// </summary>
    public IEnumerator<FailureItemTests> GetEnumerator()
    {
        return _list.GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return _list.GetEnumerator();
    }

}
