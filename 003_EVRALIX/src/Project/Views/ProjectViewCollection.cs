using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using EVRALIX.Workbench;


namespace EVRALIX.Project.Views
{
    /// <summary>
    /// A collection of ProjectViews.
    /// </summary>
    public sealed class ProjectViewCollection : IDisposable, IEnumerable
    {
        /// <summary>
        /// Raised every time UpdateRequired is assigned, including when the value does not change.
        /// </summary>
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

        public event EventHandler ViewListChanged;

        private void OnViewListChanged(object sender, EventArgs e)
        {
            ViewListChanged?.Invoke(this, e);
        }

        /// <summary>
        /// Object has been changed and needs to be saved
        /// </summary>
        private bool updateRequired;

        /// <summary>
        /// Unlike RelatedHierarchy, this setter does not compare old and new values, so each
        /// assignment raises UpdateStateChanged.
        /// </summary>
        public bool UpdateRequired
        {
            get => updateRequired;
            set
            {
                updateRequired = value;
                OnUpdateStateChanged(EventArgs.Empty);
            }
        }

        /// <summary>
        /// Clears the flag without raising UpdateStateChanged, then clears each view's flag.
        /// Listeners are not told the collection is clean.
        /// </summary>
        public void ResetUpdateRequired()
        {
            updateRequired = false;
            var ix = projectViews.Count;
            while ((--ix) >= 0) {
                projectViews[ix].ResetUpdateRequired();
            }
        }
        private readonly List<ProjectView> projectViews;

        #region Construction/Disposing

        public ProjectViewCollection()
        {
            projectViews = new List<ProjectView>();
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Dispose resources
        /// </summary>
        /// <param name="disposing"></param>
        public void Dispose(bool disposing)
        {
            // Only the disposing path does work. Handlers are detached so subscribers are no
            // longer referenced, then every view is disposed and the list emptied.
            if (disposing)
            {
                if (UpdateStateChanged != null)
                {
                    // GetInvocationList returns a snapshot, which allows unsubscribing inside the
                    // loop.
                    var handlers = UpdateStateChanged.GetInvocationList().Cast<EventHandler>();
                    foreach (var handler in handlers)
                    {
                        UpdateStateChanged -= handler;
                    }
                }

                if (CollectionChanged != null)
                {
                    var handlers = CollectionChanged.GetInvocationList().Cast<EventHandler>();
                    foreach (var handler in handlers)
                    {
                        CollectionChanged -= handler;
                    }
                }

                foreach (var o in projectViews)
                {
                    o.Dispose();
                }

                projectViews.Clear();
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Returns the specified index
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        public ProjectView this[int index] => projectViews[index];

        /// <summary>
        /// Adds the next ProjectView from XML.
        /// </summary>
        /// <param name="reader">Reader.</param>
        /// <param name="nodeName">Node name.</param>
        public ProjectView AddFromXml(EVRALIX.Xml.MlReader reader, string nodeName)
        {
            var view = reader.ReadClassData<ProjectView>(nodeName);

            // Loading passes notify false, so reading a project neither marks it dirty nor raises
            // CollectionChanged.
            Add(view, false);

            return view;
        }

        /// <summary>
        /// Any change in a contained view marks the whole collection as needing a save.
        /// </summary>
        private void View_UpdateStateChanged(object sender, EventArgs e)
        {
            UpdateRequired = true;
        }

        /// <summary>
        /// Writes the contents to XML.
        /// </summary>
        /// <param name="writer">Writer.</param>
        public void WriteXml(XmlWriter writer)
        {
            // Views are written in current list order, which is the last sorted order.
            var ix = projectViews.Count;
            for (var i = 0; i < ix; i++) {
                projectViews[i].WriteXml(writer);
            }
        }

        public int Capacity
        {
            get => projectViews.Capacity;
            set => projectViews.Capacity = value;
        }

        public int Count => projectViews.Count;

        /// <summary>
        /// Adds the specified ProjectView with notifications.
        /// </summary>
        public void Add(ProjectView view)
        {
            Add(view, true);
        }

        /// <summary>
        /// Adds the specified ProjectView.
        /// </summary>
        public void Add(ProjectView view, bool notify)
        {
            projectViews.Add(view);
            // Keeps a Parent that is already set. A view added before its parent gets null here
            // and stays unparented until SetParentProjects runs.
            view.Parent ??= FindViewByID(view.ParentID);

            view.UpdateStateChanged += View_UpdateStateChanged;
            view.ViewListChanged += View_ViewListChanged;

            // With notify false, both the CollectionChanged event and the dirty flag are skipped.
            if (notify) {
                OnCollectionChanged(EventArgs.Empty);
                UpdateRequired = true;
            }
        }

        /// <summary>
        /// The originating view is not passed on; listeners receive the collection as sender.
        /// </summary>
        private void View_ViewListChanged(object sender, EventArgs e)
        {
            OnViewListChanged(sender, e);
        }

        /// <summary>
        /// Removes the specified view.
        /// </summary>
        /// <param name="view">View.</param>
        public bool Remove(ProjectView view)
        {
            // These steps run even when the view was not in the list and Remove returns false.
            view.Parent = null;
            var ok = projectViews.Remove(view);
            view.UpdateStateChanged -= View_UpdateStateChanged;
            OnCollectionChanged(EventArgs.Empty);
            UpdateRequired = true;
            return ok;
        }

        /// <summary>
        /// Removes the view at the specified index.
        /// </summary>
        /// <param name="index">Index.</param>
        public void RemoveAt(int index)
        {
            // An out-of-range index throws ArgumentOutOfRangeException here, before anything is
            // changed.
            var view = projectViews[index];
            view.Parent = null;
            projectViews.RemoveAt(index);
            view.UpdateStateChanged -= View_UpdateStateChanged;
            OnCollectionChanged(EventArgs.Empty);
            UpdateRequired = true;
        }

        /// <summary>
        /// Finds the view with the given ID, returns null if not found.
        /// </summary>
        public ProjectView FindViewByID(int id)
        {
            // Searches from the end, so if IDs repeat, the last matching view is returned. Returns
            // null when nothing matches.
            var ix = projectViews.Count;
            while ((--ix) >= 0) {
                if (projectViews[ix].ID == id)
                    return projectViews[ix];
            }
            return null;
        }

        /// <summary>
        /// Finds the view with the given name, returns null if not found.
        /// </summary>
        public ProjectView FindViewByName(string name)
        {
            // Uses ordinal, case-sensitive string equality. If names repeat, the last match wins.
            var ix = projectViews.Count;
            while ((--ix) >= 0) {
                if (projectViews[ix].Name == name)
                    return projectViews[ix];
            }
            return null;
        }

        /// <summary>
        /// Sets the parent projects.
        /// </summary>
        internal void SetParentProjects(WorkbenchDiagnostic diagnostic)
        {
            // loop through each view and make sure its set the instance of the 
            // parent view. Because it indicates indentation and placement
            var ix = projectViews.Count;
            // Every Parent is assigned in this first pass, before any SetLevel call in the second
            // pass. Sort runs last because it orders by Level.
            while ((--ix) >= 0) {
                var view = projectViews[ix];
                // Overrides any Parent set during Add. An unknown ParentID leaves Parent null.
                view.Parent = FindViewByID(view.ParentID); // project reader loads view.ParentID (then finds the instance of the parent)
                view.ParentDiagnostic = diagnostic;
            }
            ix = projectViews.Count;
            while ((--ix) >= 0) {
                projectViews[ix].SetLevel();
            }

            Sort();
        }


        public int IndexOf(ProjectView view)
        {
            return projectViews.IndexOf(view);
        }

        /// <summary>
        /// Inserts the specified view in the list.
        /// </summary>
        public void Insert(int index, ProjectView view)
        {
            // Renumbers SortPosition for every view to match its list index, across all parents.
            projectViews.Insert(index, view);
            SetSortPositions();
            view.UpdateStateChanged += View_UpdateStateChanged;
            OnCollectionChanged(EventArgs.Empty);
            UpdateRequired = true;
        }

        /// <summary>
        /// Sets the sort positions.
        /// </summary>
        public void SetSortPositions()
        {
            // Example: inserting X at index 1 into [A,B,C] gives A=0, X=1, B=2, C=3.
            var ix = Count;
            for (var i = 0; i < ix; i++) {
                this[i].SortPosition = i;
            }
        }

        /// <summary>
        /// Returns a sublist based on parent (children views)
        /// </summary>
        private ProjectViewCollection GetSubList(ProjectView? parent)
        {
            // The sublist holds the same view objects, matched by reference to parent. Passing
            // null collects the top-level views.
            var newCollection = new ProjectViewCollection();

            for (var i = 0; i < Count; i++) {
                if (ReferenceEquals(this[i].Parent, parent))  {
                    newCollection.Add(this[i], false);
                }
            }

            newCollection.Sort();
            return newCollection;
        }

        /// <summary>
        /// Sorts this list
        /// </summary>
        public void Sort()
        {
            // Orders by Level first, then SortPosition. Example: Level 0 position 3 comes before
            // Level 1 position 0. List.Sort is unstable, so ties may swap.
            projectViews.Sort(SortByLevelPosition);
        }

        private int SortByLevelPosition(ProjectView view1, ProjectView view2)
        {
            var comp = view1.Level.CompareTo(view2.Level);
            if (comp == 0) {
                comp = view1.SortPosition.CompareTo(view2.SortPosition);
            }
            return comp;
        }

        /// <summary>
        /// Sorts by sort position ONLY, regardless of parent
        /// </summary>
        public void SortByPosition()
        {
            // Ignores Level, so views from different parents interleave by position.
            projectViews.Sort(SortByPosition);
        }

        private int SortByPosition(ProjectView view1, ProjectView view2)
        {
            return view1.SortPosition.CompareTo(view2.SortPosition);
        }

        /// <summary>
        /// Moves the view up in the list.
        /// </summary>
        /// <param name="view"></param>
        public void MoveItemUp(ProjectView view)
        {
            // Top-level views, with a null Parent, are never moved. Position 0 is already first
            // among its siblings.
            if (view == null || view.SortPosition == 0 || view.Parent == null) {
                return;
            }

            var subCollection = GetSubList(view.Parent);

            // The view's index in the sibling list locates the previous sibling, and the two
            // positions are swapped. Example: moving position 2 up makes the sibling at 1
            // become 2 and this view become 1.
            var subPos = subCollection.IndexOf(view);
            if (subPos <= 0) {
                return;
            }
            var previous = subCollection[subPos - 1];
            (previous.SortPosition, view.SortPosition) = (view.SortPosition, previous.SortPosition);

            // The full list is re-sorted so the swapped positions take effect.
            Sort();
            OnCollectionChanged(EventArgs.Empty);
            UpdateRequired = true;
        }

        /// <summary>
        /// Moves the view down in the list.
        /// </summary>
        /// <param name="view"></param>
        public void MoveItemDown(ProjectView view)
        {
            if (view == null || view.Parent == null) {
                return;
            }

            var subCollection = GetSubList(view.Parent);

            // The last sibling cannot move down. Example: with 3 siblings, index 2 returns
            // here.
            var subPos = subCollection.IndexOf(view);
            if (subPos < 0 || subPos == subCollection.Count - 1) {
                return;
            }
            var next = subCollection[subPos + 1];
            (next.SortPosition, view.SortPosition) = (view.SortPosition, next.SortPosition);

            Sort();
            OnCollectionChanged(EventArgs.Empty);
            UpdateRequired = true;
        }

        /// <summary>
        /// Removes the view at the specified index.
        /// </summary>
        /// <param name="index">Index.</param>
        public void RemoveFromSubList(int index, ProjectView parent)
        {
            // The index is a position within the parent's children, not an index into this list.
            var subCollection = GetSubList(parent);

            // maintain proper sortPosition
            var view = subCollection[index];
            view.UpdateStateChanged -= View_UpdateStateChanged;
            projectViews.Remove(view);
            subCollection.RemoveAt(index);

            // Closes the gap in sibling positions. Example: removing index 1 of 4 renumbers the
            // former positions 2 and 3 to 1 and 2.
            var ix = subCollection.Count;
            for (var i = index; i < ix; i++) {
                subCollection[i].SortPosition = i;
            }

            // update indicators
            OnCollectionChanged(EventArgs.Empty);
            UpdateRequired = true;
        }

        #endregion
	
        #region IEnumerable implementation

        /// <summary>
        /// Returns an enumerator capable of iterating the collection.
        /// </summary>
        public IEnumerator GetEnumerator()
        {
            return projectViews.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return projectViews.GetEnumerator();
        }

        #endregion
    }
}
