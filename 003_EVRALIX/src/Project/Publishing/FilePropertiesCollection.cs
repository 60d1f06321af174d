/*
 * Keeps the project's per-file publishing settings in insertion order and rolls their changes up
 * into one change flag. Add and Remove subscribe or unsubscribe the entry, raise CollectionChanged
 * and mark the collection changed; Xml loading subscribes but does neither of the others, so a
 * freshly read project stays unchanged. ResetUpdateRequired clears the collection and every entry
 * together.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using EVRALIX.Xml;

namespace EVRALIX.Project.Publishing
{
    /// <summary>
    /// The publishing settings of the project's files, in the order added.
    /// </summary>
    public class FilePropertiesCollection : UpdatableObject, IEnumerable<FileProperty>, IDisposable
    {
        /// <summary>
        /// Private so additions pass through Add or AddFromXml, which both subscribe the change
        /// handler.
        /// </summary>
        private readonly List<FileProperty> _list = new List<FileProperty>();

        public event EventHandler CollectionChanged;

        public override void ResetUpdateRequired()
        {
            base.ResetUpdateRequired();
            foreach (FileProperty property in _list)
                property.ResetUpdateRequired();
        }

        public int Count => _list.Count;

        public FileProperty this[int index] => _list[index];

        public void Add(FileProperty property)
        {
            property.UpdateStateChanged += Property_UpdateStateChanged;
            _list.Add(property);
            CollectionChanged?.Invoke(this, EventArgs.Empty);
            UpdateRequired = true;
        }

        public bool Remove(FileProperty property)
        {
            // An entry not in the list returns false and changes nothing.
            if (!_list.Remove(property))
                return false;
            property.UpdateStateChanged -= Property_UpdateStateChanged;
            CollectionChanged?.Invoke(this, EventArgs.Empty);
            UpdateRequired = true;
            return true;
        }

        /// <summary>
        /// Reading adds without notification, so a loaded project is not marked changed.
        /// </summary>
        public void AddFromXml(MlReader reader, string NodeName)
        {
            FileProperty property = reader.ReadClassData<FileProperty>(NodeName);
            // Still subscribed, so later edits to a loaded entry do mark the collection changed.
            property.UpdateStateChanged += Property_UpdateStateChanged;
            _list.Add(property);
        }

        public void WriteXml(XmlWriter writer)
        {
            foreach (FileProperty property in _list)
                property.WriteXml(writer);
        }

        public void RenameRoot(string srcPath, string newPath)
        {
            foreach (FileProperty property in _list)
                property.RenameRoot(srcPath, newPath);
        }

        private void Property_UpdateStateChanged(object sender, EventArgs e)
        {
            // Only true is passed up, so resetting an entry does not mark the collection changed.
            if (sender is FileProperty property && property.UpdateRequired)
                UpdateRequired = true;
        }

        public IEnumerator<FileProperty> GetEnumerator() => _list.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => _list.GetEnumerator();

        public void Dispose()
        {
            // Each entry's Dispose clears its own listeners, this collection's handler among them,
            // before the list is emptied.
            foreach (FileProperty property in _list)
                property.Dispose();
            _list.Clear();
            ClearUpdateStateChanged();
            CollectionChanged = null;
        }
    }
}
