/*
 * Keeps an ordered list of ScriptScope objects and rolls their change state up into one
 * UpdateRequired flag. Each scope added through Add or Insert gets Item_UpdateStateChanged
 * attached, so a change event from any child marks the collection as needing an update; Remove
 * detaches the handler again. Changes to the list's contents raise CollectionChanged. The dirty
 * flag raises UpdateStateChanged only when its value actually flips. The list is stored two ways:
 * as a run of child XML elements through AddFromXml and WriteXml, and as a versioned binary block
 * through Read and Write.
 */
using System.Xml;
using EVRALIX.Serialization;
using EVRALIX.Xml;

namespace EVRALIX.Project.Scripting;

public class ScriptScopeCollection : IDSISerializer, IDisposable, IEnumerable<ScriptScope>, System.Collections.IEnumerable
{
    /// <summary>
    /// Version stamp written ahead of the binary block; Read consumes it but does not act on it.
    /// </summary>
    private static readonly short FILEVER = 100;
    private readonly List<ScriptScope> scopes = new();
    private bool updateRequired;

    public ScriptScopeCollection()
    {
    }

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

    public bool UpdateRequired
    {
        get => updateRequired;
        set
        {
            // The equality guard means repeated child notifications raise UpdateStateChanged once,
            // on the change from false to true, not once per child change.
            if (updateRequired != value)
            {
                updateRequired = value;
                OnUpdateStateChanged(EventArgs.Empty);
            }
        }
    }

    public void ResetUpdateRequired()
    {
        // Clears the field directly, so no UpdateStateChanged is raised, then clears each child
        // scope's flag, visiting them from last to first.
        updateRequired = false;
        var i = scopes.Count;
        while (--i >= 0)
        {
            scopes[i].ResetUpdateRequired();
        }
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    public void Dispose(bool disposing)
    {
        if (disposing)
        {
            // Detaches every subscriber from both events first, so listeners get no further
            // callbacks, then disposes each scope and empties the list.
            if (null != UpdateStateChanged)
            {
                foreach (EventHandler handler in UpdateStateChanged.GetInvocationList().Cast<EventHandler>())
                {
                    UpdateStateChanged -= handler;
                }
            }

            if (null != CollectionChanged)
            {
                foreach (EventHandler handler in CollectionChanged.GetInvocationList().Cast<EventHandler>())
                {
                    CollectionChanged -= handler;
                }
            }

            foreach (var scope in scopes)
            {
                scope.Dispose();
            }

            scopes.Clear();
        }   
    }

    public ScriptScope this[int index] => scopes[index];

    public void AddFromXml(MlReader reader, string NodeName)
    {
        var scope = reader.ReadClassData<ScriptScope>(NodeName);
        if (scope is not null)
        {
            // Loading path: passing false appends the scope without marking the collection dirty,
            // although CollectionChanged still fires. A null result from ReadClassData is skipped.
            Add(scope, false);
        }
    }

    private void Item_UpdateStateChanged(object? sender, EventArgs e)
    {
        UpdateRequired = true;
    }

    public void WriteXml(XmlWriter writer)
    {
        // Writes only the scopes' own elements and no enclosing element of its own.
        var count = scopes.Count;
        for (var i = 0; i < count; i++)
        {
            scopes[i].WriteXml(writer);
        }
    }

    public int Capacity
    {
        get => scopes.Capacity;
        set => scopes.Capacity = value;
    }

    public int Count => scopes.Count;

    public void Add(ScriptScope scope)
    {
        Add(scope, true);
    }

    public void Add(ScriptScope scope, bool notify)
    {
        scopes.Add(scope);
        scope.UpdateStateChanged += Item_UpdateStateChanged!;

        // CollectionChanged is raised whether or not notify is set; notify only decides whether
        // UpdateRequired becomes true.
        OnCollectionChanged(EventArgs.Empty);
        if (notify)
        {
            UpdateRequired = true;
        }
    }

    public bool Remove(ScriptScope scope)
    {
        var removed = scopes.Remove(scope);
        // Detaching the handler stops a removed scope from marking this collection dirty later.
        scope.UpdateStateChanged -= Item_UpdateStateChanged;

        OnCollectionChanged(EventArgs.Empty);
        UpdateRequired = true;

        return removed;
    }

    public void RemoveAt(int index)
    {
        // An out-of-range index throws from the list indexer before Remove runs, so no events fire
        // in that case.
        Remove(scopes[index]);
    }

    public int IndexOf(ScriptScope scope)
    {
        return scopes.IndexOf(scope);
    }

    public void Insert(int index, ScriptScope scope)
    {
        scopes.Insert(index, scope);
        scope.UpdateStateChanged += Item_UpdateStateChanged!;

        OnCollectionChanged(EventArgs.Empty);
        UpdateRequired = true;
    }

    public void Read(ProjectReader reader)
    {
        // The version value is read and discarded; reading it keeps the stream position in step
        // with the layout Write produces.
        reader.ReadInt16();

        var count = reader.ReadInt32();
        for (var i = 0; i < count; i++)
        {
            var scope = reader.ReadObject<ScriptScope>();
            // Null objects are skipped, so Count can end up smaller than the stored count.
            if (scope is not null)
                Add(scope, false);
        }
    }

    public int Write(ProjectWriter writer)
    {
        writer.Write(FILEVER);

        var size = 0;

        var count = scopes.Count;
        writer.Write(count);

        for (var i = 0; i < count; i++)
        {
            size += writer.WriteObject(scopes[i]);
        }

        // The 6 covers the header: 2 bytes for the Int16 version plus 4 for the Int32 count. For
        // example, two scopes reporting 10 bytes each give 6 + 20 = 26.
        return 6 + size;
    }

    #region IEnumerable Implementation

    public IEnumerator<ScriptScope> GetEnumerator()
    {
        // Hands out the underlying list's enumerator, so changing the collection during a foreach
        // throws InvalidOperationException.
        return scopes.GetEnumerator();
    }

    IEnumerator<ScriptScope> IEnumerable<ScriptScope>.GetEnumerator()
    {
        return scopes.GetEnumerator();
    }

    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
    {
        return scopes.GetEnumerator();
    }

    #endregion
}
