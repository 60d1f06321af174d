using System.Xml;
using EVRALIX.Collections;
using EVRALIX.Workbench;
using EVRALIX.Xml;

namespace EVRALIX.Project.Views
{
    /// <summary>
    /// The view categories of a diagnostic, written as the ViewCategories element. A change in
    /// the views of any category raises ViewListChanged.
    /// </summary>
    public class ViewCategoryList : UpdatableList<ViewCategory>
    {
        public event EventHandler ViewListChanged;

        protected override string ElementName => "ViewCategories";

        public override void Add(ViewCategory item)
        {
            item.UpdateStateChanged += Category_UpdateStateChanged;
            base.Add(item);
        }

        private void Category_UpdateStateChanged(object sender, EventArgs e)
        {
            UpdateRequired = true;
            ViewListChanged?.Invoke(this, EventArgs.Empty);
        }

        public ViewCategory Find(string name)
        {
            return _list.Find(c => c.Name == name);
        }

        public ViewCategory Find(int id)
        {
            return _list.Find(c => c.ID == id);
        }

        /// <summary>
        /// The category holding the view details, or null.
        /// </summary>
        public ViewCategory FindCategoryForDetails(ViewDetails viewDetails)
        {
            return _list.Find(c => c.Contains(viewDetails));
        }

        /// <summary>
        /// Starts the list with one "Design Views" category holding a view of every page of the
        /// diagnostic's design.
        /// </summary>
        public void BuildDefaultList(WorkbenchDiagnostic diagnostic)
        {
            var category = new ViewCategory("Design Views", 1);
            diagnostic.Design?.HierDataCollection.FillViewCategory(category);
            Add(category);
        }

        public override bool Import(MlReader reader, string NodeName)
        {
            if (!NodeName.Equals("ViewCategory"))
                return false;
            ViewCategory category = reader.ReadClassData<ViewCategory>(NodeName);
            if (category != null)
            {
                category.UpdateStateChanged += Category_UpdateStateChanged;
                AddLoaded(category);
            }
            return true;
        }

        protected override void WriteItem(XmlWriter writer, ViewCategory item)
        {
            item.WriteXml(writer);
        }
    }
}
