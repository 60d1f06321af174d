using System.Xml;
using EVRALIX.Collections;
using EVRALIX.Xml;

namespace EVRALIX.Project.Scripting
{
    /// <summary>
    /// The screen layouts of a diagnostic, written as the LayoutList element.
    /// </summary>
    public class LayoutList : UpdatableList<ViewPanelLayout>
    {
        protected override string ElementName => "LayoutList";

        /// <summary>
        /// One more than the highest layout ID, at least 1.
        /// </summary>
        public int NextID => _list.Count == 0 ? 1 : Math.Max(1, _list.Max(l => l.ID) + 1);

        public ViewPanelLayout FindByID(int id)
        {
            return _list.Find(l => l.ID == id);
        }

        /// <summary>
        /// Orders the layouts by ID.
        /// </summary>
        public void Sort()
        {
            Sort((l1, l2) => l1.ID.CompareTo(l2.ID));
        }

        public override bool Import(MlReader reader, string NodeName)
        {
            if (!NodeName.Equals("ViewPanelLayout"))
                return false;
            AddLoaded(reader.ReadClassData<ViewPanelLayout>(NodeName));
            return true;
        }

        protected override void WriteItem(XmlWriter writer, ViewPanelLayout item)
        {
            item.WriteXml(writer);
        }
    }
}
