/*
 * Holds related hierarchies in a list and sets UpdateRequired when one is added through Add or
 * when any held hierarchy becomes changed. Every path that puts a hierarchy in the list (Add,
 * AddFromXml, Read) subscribes it to Hierarchy_UpdateStateChanged. Binary files hold a version
 * number followed by the list, and XML holds each hierarchy's own element.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using EVRALIX.Serialization;
using EVRALIX.Xml;

namespace EVRALIX.Project.Views
{
    /// <summary>
    /// The design hierarchies an overlay reference relates to, in the order added.
    /// </summary>
    public class RelatedHierarchyCollection : UpdatableObject, IEnumerable<RelatedHierarchy>, IDSISerializer, IDisposable
    {
        /// <summary>
        /// Written ahead of the list; Read skips this value without checking it.
        /// </summary>
        private static readonly short FILEVER = 100;
        private readonly List<RelatedHierarchy> _list = new List<RelatedHierarchy>();

        public override void ResetUpdateRequired()
        {
            // The base clears the field directly, so no UpdateStateChanged is raised for the
            // reset.
            base.ResetUpdateRequired();
            foreach (RelatedHierarchy hierarchy in _list)
                hierarchy.ResetUpdateRequired();
        }

        public int Count => _list.Count;

        public RelatedHierarchy this[int index] => _list[index];

        public void Add(RelatedHierarchy hierarchy)
        {
            // Subscribing lets a later change inside the hierarchy set this collection's flag.
            hierarchy.UpdateStateChanged += Hierarchy_UpdateStateChanged;
            _list.Add(hierarchy);
            UpdateRequired = true;
        }

        /// <summary>
        /// Reading adds without setting UpdateRequired.
        /// </summary>
        public void AddFromXml(MlReader reader, string NodeName)
        {
            RelatedHierarchy hierarchy = reader.ReadClassData<RelatedHierarchy>(NodeName);
            hierarchy.UpdateStateChanged += Hierarchy_UpdateStateChanged;
            _list.Add(hierarchy);
        }

        public bool Contains(int hierID) => FindRelatedHierarchyByHierID(hierID) != null;

        public RelatedHierarchy FindRelatedHierarchyByHierID(int hierID)
        {
            return _list.Find(h => h.HierID == hierID);
        }

        private void Hierarchy_UpdateStateChanged(object sender, EventArgs e)
        {
            // Only a change to true is passed up; a hierarchy reset to false leaves the collection
            // flag as it is.
            if (sender is RelatedHierarchy hierarchy && hierarchy.UpdateRequired)
                UpdateRequired = true;
        }

        public IEnumerator<RelatedHierarchy> GetEnumerator() => _list.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => _list.GetEnumerator();

        public void Read(ProjectReader reader)
        {
            // Skips the two-byte version.
            reader.ReadInt16();
            reader.ReadList(_list);
            // Hierarchies filled in by ReadList get their handler here, and reading does not set
            // UpdateRequired.
            foreach (RelatedHierarchy hierarchy in _list)
                hierarchy.UpdateStateChanged += Hierarchy_UpdateStateChanged;
        }

        public int Write(ProjectWriter writer)
        {
            writer.Write(FILEVER);
            // Two bytes for the short version plus the count WriteList returns; for example 40
            // from WriteList gives 42.
            return 2 + writer.WriteList(_list);
        }

        public void WriteXml(System.Xml.XmlWriter writer)
        {
            foreach (RelatedHierarchy hierarchy in _list)
                hierarchy.WriteXml(writer);
        }

        public void Dispose()
        {
            foreach (RelatedHierarchy hierarchy in _list)
                hierarchy.Dispose();
            _list.Clear();
            // Runs after the hierarchies are disposed, so listeners on this collection are dropped
            // last.
            ClearUpdateStateChanged();
        }
    }
}
