/*
 * Holds a view's overlay references in insertion order and turns their change notices into three
 * events: UpdateStateChanged for edits to a reference, ViewListChanged for edits to its related
 * hierarchies, and CollectionChanged for adds and removals. Attach and Detach pair the
 * subscriptions, so adding, removing and disposing keep them balanced. A change to related
 * hierarchies reaches this list along two routes: directly as ViewListChanged, and through the
 * reference's own constructor-attached handler, which may mark the reference changed and so raise
 * UpdateStateChanged.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;

using EVRALIX.Xml;

namespace EVRALIX.Project.Overlays
{
    /// <summary>
    /// The overlay references of a view, in the order they were added.
    /// </summary>
    public class OverlayReferenceList : IEnumerable<OverlayReference>, IDisposable
    {
        /// <summary>
        /// Private so every add and remove passes through Attach or Detach.
        /// </summary>
        readonly List<OverlayReference> references = new List<OverlayReference>();

        /// <summary>
        /// Raised when a reference changes.
        /// </summary>
        public event EventHandler UpdateStateChanged;

        /// <summary>
        /// Raised when the related hierarchies of a reference change, which changes the related
        /// views.
        /// </summary>
        public event EventHandler ViewListChanged;

        /// <summary>
        /// Raised when a reference is added or removed.
        /// </summary>
        public event EventHandler CollectionChanged;

        public int Count => references.Count;
        public OverlayReference this[int index] => references[index];

        public void Add(OverlayReference reference)
        {
            // Subscribing before the add means a listener woken by CollectionChanged already finds
            // the reference wired up.
            Attach(reference);
            references.Add(reference);
            CollectionChanged?.Invoke(this, EventArgs.Empty);
        }

        public void AddFromXml(MlReader reader, string NodeName)
        {
            // A null read is skipped; otherwise Add runs, so loading raises CollectionChanged once
            // per reference.
            OverlayReference reference = reader.ReadClassData<OverlayReference>(NodeName);
            if (reference != null)
                Add(reference);
        }

        public void RemoveAt(int index)
        {
            // An out-of-range index throws here, before the list or any subscription changes.
            Detach(references[index]);
            references.RemoveAt(index);
            CollectionChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// The reference for the given page of the view; null when none is.
        /// </summary>
        public OverlayReference? FindByPage(int page)
        {
            // When two references share a page, the one added first is returned.
            return references.Find(r => r.Page == page);
        }

        void Attach(OverlayReference reference)
        {
            reference.UpdateStateChanged += Reference_UpdateStateChanged;
            reference.RelatedHierarchies.UpdateStateChanged += RelatedHierarchies_UpdateStateChanged;
        }

        void Detach(OverlayReference reference)
        {
            reference.UpdateStateChanged -= Reference_UpdateStateChanged;
            reference.RelatedHierarchies.UpdateStateChanged -= RelatedHierarchies_UpdateStateChanged;
        }

        void Reference_UpdateStateChanged(object sender, EventArgs e)
        {
            // The sender passed on is the reference, not this list, so listeners can tell which
            // one changed.
            UpdateStateChanged?.Invoke(sender, e);
        }

        void RelatedHierarchies_UpdateStateChanged(object sender, EventArgs e)
        {
            // The sender here is the hierarchy collection; the reference's own handler on it was
            // attached in the reference's constructor, before Attach, so it runs first.
            ViewListChanged?.Invoke(sender, e);
        }

        public void WriteXml(XmlWriter writer)
        {
            foreach (OverlayReference reference in references)
                reference.WriteXml(writer);
        }

        public void Dispose()
        {
            foreach (OverlayReference reference in references)
            {
                // Each reference is unsubscribed before it is disposed; then the events are nulled
                // so no listener stays attached.
                Detach(reference);
                reference.Dispose();
            }
            references.Clear();
            UpdateStateChanged = null;
            ViewListChanged = null;
            CollectionChanged = null;
        }

        public IEnumerator<OverlayReference> GetEnumerator() => references.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => references.GetEnumerator();
    }
}
