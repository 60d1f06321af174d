/*
 * Keeps a project's dependency-matrix worksheets, finding them by SheetName with a binary search
 * that orders names by StringUtil.PartialCompare and then requires an exact match. Add inserts at
 * the searched position and rejects a name already present. Each added worksheet's
 * UpdateStateChanged feeds this collection's UpdateRequired flag, and that setter raises
 * UpdateStateChanged on every assignment. The collection also reads and writes its worksheets as
 * XML, disposes them on Clear, and hands out new IDs.
 */
using EVRALIX.Utility;
using EVRALIX.Xml;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace EVRALIX.DataConverters.DependencyMatrix
{
  public class DependencyMatrixWorksheetCollection : IEnumerable<DependencyMatrixWorksheet>, IDisposable, IXmlReader
  {
    public event EventHandler? CollectionChanged;
    protected virtual void OnCollectionChanged(EventArgs e)
    {
      CollectionChanged?.Invoke(this, e);
    }

    public event EventHandler? UpdateStateChanged;
    private void OnUpdateStateChanged(EventArgs e)
    {
      UpdateStateChanged?.Invoke(this, e);
    }

    private readonly List<DependencyMatrixWorksheet> _list = [];

    private bool updateRequired = false;
    public bool UpdateRequired
    {
      get { return updateRequired; }
      // Unlike the worksheet's flag, this setter raises UpdateStateChanged on every assignment,
      // even when the value does not change.
      set
      {
        updateRequired = value;
        OnUpdateStateChanged(EventArgs.Empty);
      }
    }

    /// <summary>
    /// Resets this flag and every worksheet's flag silently, without raising any event.
    /// </summary>
    public void ResetUpdateRequired()
    {
      updateRequired = false;
      foreach (DependencyMatrixWorksheet dmw in _list)
      {
        dmw.ResetUpdateRequired();
      }
    }

    private void Object_UpdateStateChanged(object? sender, EventArgs e)
    {
      UpdateRequired = true;
    }

    #region IDisposable Support

    private bool disposedValue = false; // To detect redundant calls

    protected virtual void Dispose(bool disposing)
    {
      if (!disposedValue)
      {
        if (disposing)
        {
          if (CollectionChanged != null)
          {
            foreach (EventHandler del in CollectionChanged.GetInvocationList().Cast<EventHandler>())
              CollectionChanged -= del;
          }
          if (UpdateStateChanged != null)
          {
            foreach (EventHandler del in UpdateStateChanged.GetInvocationList().Cast<EventHandler>())
              UpdateStateChanged -= del;
          }
          Clear();
        }

        disposedValue = true;
      }
    }

    // This code added to correctly implement the disposable pattern.
    public void Dispose()
    {
      // Do not change this code.  Put cleanup code in Dispose(bool disposing) above.
      Dispose(true);
      GC.SuppressFinalize(this);
    }

    #endregion

    #region WorksheetAdded and WorksheetRemoved Events

    public event WorksheetChangeEventHandler? WorksheetAdded;
    protected virtual void OnWorksheetAdded(WorksheetChangeEventArgs e)
    {
      WorksheetAdded?.Invoke(this, e);
    }
    public event WorksheetChangeEventHandler? WorksheetRemoved;
    protected virtual void OnWorksheetRemoved(WorksheetChangeEventArgs e)
    {
      WorksheetRemoved?.Invoke(this, e);
    }

    #endregion

    public DependencyMatrixWorksheetCollection()
    {
      // Nothing to do
    }

    /// <summary>
    /// Binary search for the first position whose name does not sort before the new one. With names
    /// A, C, E and a new name D, the search moves lo to 2 and then stops at 2, so D goes between C
    /// and E. With notify false the sheet is still inserted and hooked, but no event is raised and
    /// UpdateRequired is untouched.
    /// </summary>
    public bool Add(DependencyMatrixWorksheet dependencyMatrixWorksheet, bool notify)
    {
      if (dependencyMatrixWorksheet == null) { return false; }
      string SheetName = dependencyMatrixWorksheet.SheetName;
      int lo = 0, mid, ub, hi = _list.Count;
      for (ub = hi; lo < ub;)
      {
        mid = lo + ((ub - lo) / 2);
        if (StringUtil.PartialCompare(_list[mid].SheetName, SheetName) < 0)
        {
          lo = mid + 1;
        }
        else
        {
          ub = mid;
        }
      }
      if (lo < hi && _list[lo].SheetName == SheetName)
      {
        return false;
      }
      if (lo == _list.Count)
      {
        _list.Add(dependencyMatrixWorksheet);
      }
      else
      {
        _list.Insert(lo, dependencyMatrixWorksheet);
      }
      dependencyMatrixWorksheet.UpdateStateChanged += Object_UpdateStateChanged;
      if (notify)
      {
        UpdateRequired = true;
        OnCollectionChanged(EventArgs.Empty);
        OnWorksheetAdded(new WorksheetChangeEventArgs(dependencyMatrixWorksheet));
      }
      return true;
    }

    /// <summary>
    /// Uses the same search as Add and removes the sheet only on an exact name match, unhooking it
    /// first. With notify, it raises UpdateRequired, CollectionChanged and WorksheetRemoved.
    /// </summary>
    public bool Remove(DependencyMatrixWorksheet? dependencyMatrixWorksheet, bool notify)
    {
      if (dependencyMatrixWorksheet == null) { return false; }
      string SheetName = dependencyMatrixWorksheet.SheetName;
      int lo = 0, mid, ub, hi = _list.Count;
      for (ub = hi; lo < ub;)
      {
        mid = lo + ((ub - lo) / 2);
        if (StringUtil.PartialCompare(_list[mid].SheetName, SheetName) < 0)
        {
          lo = mid + 1;
        }
        else
        {
          ub = mid;
        }
      }
      if (lo < hi && _list[lo].SheetName == SheetName)
      {
        dependencyMatrixWorksheet.UpdateStateChanged -= Object_UpdateStateChanged;
        _list.RemoveAt(lo);
        if (notify)
        {
          UpdateRequired = true;
          OnCollectionChanged(EventArgs.Empty);
          OnWorksheetRemoved(new WorksheetChangeEventArgs(dependencyMatrixWorksheet));
        }
        return true;
      }
      return true;
    }

    /// <summary>
    /// Unhooks and disposes each worksheet before emptying the list. It always sets UpdateRequired
    /// and raises CollectionChanged, even when the collection was already empty, but raises no
    /// WorksheetRemoved.
    /// </summary>
    public void Clear()
    {
      int itemCount = _list.Count;
      for (int i = 0; i < itemCount; i++)
      {
        DependencyMatrixWorksheet dependencyMatrixWorksheet = _list[i];
        if (dependencyMatrixWorksheet != null)
        {
          dependencyMatrixWorksheet.UpdateStateChanged -= Object_UpdateStateChanged;
          dependencyMatrixWorksheet.Dispose();
        }
      }
      _list.Clear();
      UpdateRequired = true;
      OnCollectionChanged(EventArgs.Empty);
    }

    /// <summary>
    /// Returns null when no sheet name is exactly equal, even if PartialCompare treats the names as
    /// equal.
    /// </summary>
    public DependencyMatrixWorksheet? Find(string worksheetName)
  {
      int lo = 0, mid, ub, hi = _list.Count;
      for (ub = hi; lo < ub;)
      {
        mid = lo + ((ub - lo) / 2);
        if (StringUtil.PartialCompare(_list[mid].SheetName, worksheetName) < 0)
        {
          lo = mid + 1;
        }
        else
        {
          ub = mid;
        }
      }
      if (lo < hi && _list[lo].SheetName == worksheetName)
      {
        return _list[lo];
      }
      return null;
    }

    public bool Contains(DependencyMatrixWorksheet? dependencyMatrixWorksheet)
    {
      if (dependencyMatrixWorksheet == null) { return false; }
      return Find(dependencyMatrixWorksheet.SheetName) != null;
    }

    /// <summary>
    /// Replaces the contents with clones of the other collection's sheets, appended in that
    /// collection's order without going through Add.
    /// </summary>
    public void Update(DependencyMatrixWorksheetCollection? collection)
    {
      if (collection == null) { return; }
      Clear();
      foreach (DependencyMatrixWorksheet dependencyMatrixWorksheet in collection)
      {
        _list.Add(dependencyMatrixWorksheet.Clone());
      }
    }

    public IEnumerator<DependencyMatrixWorksheet> GetEnumerator()
    {
      return ((IEnumerable<DependencyMatrixWorksheet>)_list).GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
      return ((IEnumerable<DependencyMatrixWorksheet>)_list).GetEnumerator();
    }

    /// <summary>
    /// Each DependencyMatrixWorksheet element is read and appended in document order.
    /// </summary>
    public bool Import(MlReader reader, string NodeName)
    {
      if (NodeName.Equals("DependencyMatrixWorksheet"))
      {
        _list.Add(reader.ReadClassData<DependencyMatrixWorksheet>(NodeName));
        return true;
      }
      // Not handled
      return false;
    }

    public void WriteXml(XmlWriter writer, string NodeName)
    {
      writer.WriteStartElement(NodeName);
      foreach (DependencyMatrixWorksheet dw in _list)
      {
        dw.WriteXml(writer);
      }
      writer.WriteEndElement();
    }

    /// <summary>
    /// Returns one more than the highest ID present, or 0 when the collection is empty. For
    /// example, IDs 0, 4 and 2 give 5.
    /// </summary>
    public int GetNextID()
    {
      int nextID = 0;
      foreach(DependencyMatrixWorksheet dw in _list)
      {
        if(dw.ID >= nextID)
        {
          nextID = dw.ID+1;
        }
      }
      return nextID;
    }

    /// <summary>
    /// Creates the sheet with the next ID and adds it with notification, so listeners hear about it
    /// when the name is new.
    /// </summary>
    public DependencyMatrixWorksheet GetNewWorksheet(string sheetName, string sheetDescription)
    {
      DependencyMatrixWorksheet result = new(GetNextID(), sheetName, sheetDescription);
      Add(result, true);
      return result;
    }

  }
}
