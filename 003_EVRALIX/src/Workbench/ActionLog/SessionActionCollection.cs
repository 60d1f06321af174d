using EVRALIX.Project.Maintenance;
using EVRALIX.Project.Tests.Results;
using System;
using System.Collections.Generic;

namespace EVRALIX.Workbench.ActionLog
{
  /// <summary>
  /// Describes a collection of Session Actions taken during the session
  /// </summary>
  public class SessionActionCollection : IEnumerable<SessionAction>
  {
    #region Fields

    /// <summary>
    /// Entries stay in the order they were added, which is the chronological order of the session.
    /// </summary>
    private readonly List<SessionAction> _list = new List<SessionAction>();

    #endregion

    #region Events

    /// <summary>
    /// Occurs when the items in the collection are added or removed
    /// </summary>
    public event EventHandler? CollectionChanged;
    private void OnCollectionChanged(EventArgs e)
    {
      CollectionChanged?.Invoke(this, e);
    }

    #endregion

    #region Properties
    
    /// <summary>
    /// Gets the number of actions
    /// </summary>
    public int Count => _list.Count;

    /// <summary>
    /// Indexer
    /// </summary>
    /// <param name="index">The index</param>
    /// <returns></returns>
    public SessionAction this[int index] // Indexer declaration  
    {
      get => _list[index];
    }

    #endregion

    #region Methods

    /// <summary>
    /// Adds the specified action to the collection
    /// </summary>
    /// <param name="action">The action</param>
    public void Add(SessionAction action)
    {
      // Null actions are ignored silently, and no change event is raised for them.
      if (action == null)
        return;
      
      // Add "start of session" flag
      if (_list.Count == 0)
        _list.Add(SessionAction.GetSessionActionForBeginTroubleshooting(DateTime.Now, action.UserName));

      // Add the action to the collection
      _list.Add(action);
      OnCollectionChanged(EventArgs.Empty);
    }

    /// <summary>
    /// Clears the actions and starts a new session
    /// </summary>
    public void RestartSession(string username)
    {
      // A restart clears the log and puts the begin entry in right away, unlike Clear, which
      // leaves the log empty until the next Add.
      _list.Clear();
      _list.Add(SessionAction.GetSessionActionForBeginTroubleshooting(DateTime.Now, username));
      OnCollectionChanged(EventArgs.Empty);
    }

    /// <summary>
    /// Clears the list of actions
    /// </summary>
    public void Clear()
    {
      _list.Clear();
      OnCollectionChanged(EventArgs.Empty);
    }

    /// <summary>
    /// Returns the enumerator for this collection
    /// </summary>
    /// <returns></returns>
    public IEnumerator<SessionAction> GetEnumerator()
    {
      return _list.GetEnumerator();
    }

    /// <summary>
    /// Explicitly returns the enumerator for this collection
    /// </summary>
    /// <returns></returns>
    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
    {
      return _list.GetEnumerator();
    }

    /// <summary>
    /// Add a test result session action to the collection
    /// </summary>
    /// <param name="result">The test result</param>
    /// <param name="username">The user name</param>
    public void AddTestResultAction(TestResult result, string username)
    {
      // A null test result produces no action, so nothing is added.
      SessionAction? action = SessionAction.GetTestResultAction(result, username);
      if (action != null)
        Add(action);
    }

    #endregion
  }
}
