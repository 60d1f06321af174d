/*
 * Groups ViewDetails under an ID, name and description, keeping them in the order they were added.
 * Setting a property to a new value, adding or removing a view, or any view becoming changed sets
 * UpdateRequired. Add and XML import both go through AddDetails, which subscribes the view's
 * UpdateStateChanged, and Remove unsubscribes it. XML reading assigns fields directly and adds
 * without setting the flag. WriteXml writes the ID attribute and the Name, Description and
 * ViewDetails elements that InitializeReader and Import read back.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using EVRALIX.Xml;

namespace EVRALIX.Project.Views
{
    /// <summary>
    /// A named group of views shown together in the workbench view list. The views keep the order
    /// they were added in; a change to the category or to one of its views sets UpdateRequired.
    /// </summary>
    public class ViewCategory : UpdatableObject, IEnumerable<ViewDetails>, IXmlReader, IXmlReaderPreProcess, IDisposable
    {
        private readonly List<ViewDetails> _list = new List<ViewDetails>();
        private int id;
        private string name = string.Empty;
        private string description = string.Empty;

        public ViewCategory()
        {
        }

        public ViewCategory(string name, int id)
        {
            // A null name is stored as an empty string.
            this.name = name ?? string.Empty;
            this.id = id;
        }

        public int ID { get => id; set => SetField(ref id, value); }

        /// <summary>
        /// The check runs before null is replaced, so assigning null when name is "" still sets
        /// UpdateRequired while storing "" again.
        /// </summary>
        public string Name { get => name; set { if (name != value) { name = value ?? string.Empty; UpdateRequired = true; } } }

        public string Description { get => description; set { if (description != value) { description = value ?? string.Empty; UpdateRequired = true; } } }

        public int Count => _list.Count;

        public ViewDetails this[int index] => _list[index];

        /// <summary>
        /// Clears the flag of the category and of each of its views.
        /// </summary>
        public override void ResetUpdateRequired()
        {
            // The base clears the field without raising UpdateStateChanged.
            base.ResetUpdateRequired();
            foreach (ViewDetails details in _list)
                details.ResetUpdateRequired();
        }

        public void Add(ViewDetails details)
        {
            AddDetails(details);
            UpdateRequired = true;
        }

        /// <summary>
        /// Shared by Add and XML import; only Add marks the category changed.
        /// </summary>
        private void AddDetails(ViewDetails details)
        {
            details.UpdateStateChanged += Details_UpdateStateChanged;
            _list.Add(details);
        }

        public bool Remove(ViewDetails details)
        {
            // A view not in the list returns false and leaves the handler and the flag untouched.
            if (!_list.Remove(details))
                return false;
            // Without this, a removed view could still mark this category changed.
            details.UpdateStateChanged -= Details_UpdateStateChanged;
            UpdateRequired = true;
            return true;
        }

        public void RemoveAt(int index)
        {
            // An index outside 0..Count-1 throws from the list indexer.
            Remove(_list[index]);
        }

        public bool Contains(ViewDetails details) => _list.Contains(details);

        private void Details_UpdateStateChanged(object sender, EventArgs e)
        {
            // Only a change to true propagates; a view being reset does not clear the category
            // flag.
            if (sender is ViewDetails details && details.UpdateRequired)
                UpdateRequired = true;
        }

        public IEnumerator<ViewDetails> GetEnumerator() => _list.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => _list.GetEnumerator();

        public override string ToString() => name;

        public void Dispose()
        {
            foreach (ViewDetails details in _list)
                details.Dispose();
            _list.Clear();
            // Runs after the views are disposed and the list is emptied.
            ClearUpdateStateChanged();
        }

        #region Xml

        public void InitializeReader(MlReader reader)
        {
            // Assigned to the field so that loading does not set UpdateRequired.
            id = reader.ReadAttributeIntValue("ID");
        }

        bool IXmlReader.Import(MlReader reader, string NodeName)
        {
            // Node names match case-sensitively, and any other name returns false.
            if (NodeName.Equals("Name")) name = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
            else if (NodeName.Equals("Description")) description = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
            else if (NodeName.Equals("ViewDetails")) AddDetails(reader.ReadClassData<ViewDetails>(NodeName));
            else return false;
            return true;
        }

        public void WriteXml(XmlWriter writer)
        {
            writer.WriteStartElement("ViewCategory");
            writer.WriteAttributeString("ID", id.ToString());
            writer.WriteElementString("Name", name);
            writer.WriteElementString("Description", description);
            // Each view writes its own ViewDetails element, which Import's ViewDetails branch
            // reads back.
            foreach (ViewDetails details in _list)
                details.WriteXml(writer);
            writer.WriteEndElement();
        }

        #endregion
    }
}
