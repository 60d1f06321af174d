using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using EVRALIX.Collections;
using EVRALIX.Project.Design;
using EVRALIX.Project.Overlays;
using EVRALIX.Workbench;
using EVRALIX.Xml;

namespace EVRALIX.Project.Views
{
    /// <summary>
    /// One entry of a view category: a design hierarchy (ViewType Design, ID and HierID are the
    /// assembly ID) or a project view (ID is the ProjectView ID, HierID the hierarchy it relates to).
    /// Only the identifying fields are stored; View, Overlay and OverlayReference are resolved after
    /// loading.
    /// </summary>
    public class ViewDetails : UpdatableObject, IXmlReader, IXmlReaderPreProcess, IDisposable
    {
        private int id;
        private int hierID;
        private int page = 1;
        private string name = string.Empty;
        private bool defaultName = true;
        private bool includeInFilter = true;
        private int sortOrder;
        private ViewDisplayType displayType = ViewDisplayType.Visible;
        private ViewDetailsType viewType = ViewDetailsType.Design;

        public ViewDetails()
        {
        }

        /// <summary>
        /// A design view of the hierarchy; it takes its name from the hierarchy.
        /// </summary>
        public ViewDetails(HierData hierData)
        {
            viewType = ViewDetailsType.Design;
            id = hierID = hierData.ParentID;
            name = hierData.Name ?? string.Empty;
            View = hierData;
        }

        public int ID { get => id; set => SetField(ref id, value); }

        public int HierID { get => hierID; set => SetField(ref hierID, value); }

        public int Page { get => page; set => SetField(ref page, value); }

        public int SortOrder { get => sortOrder; set => SetField(ref sortOrder, value); }

        /// <summary>
        /// While DefaultName is set the name follows the view; setting a name keeps it as given.
        /// </summary>
        public string Name
        {
            get => defaultName && View != null ? View.Name : name;
            set { if (name != value) { name = value ?? string.Empty; UpdateRequired = true; } }
        }

        public bool DefaultName { get => defaultName; set => SetField(ref defaultName, value); }

        public bool IncludeInFilter { get => includeInFilter; set => SetField(ref includeInFilter, value); }

        public ViewDisplayType DisplayType { get => displayType; set => SetField(ref displayType, value); }

        public ViewDetailsType ViewType { get => viewType; set => SetField(ref viewType, value); }

        /// <summary>The HierData or ProjectView shown; set after loading.</summary>
        public IProjectView View { get; set; }

        public Overlay Overlay { get; set; }

        public OverlayReference OverlayReference { get; set; }

        /// <summary>Turns a stored file name into a path, as the owning diagnostic resolves it.</summary>
        public Func<string, string> ResolveFilename { get; set; }

        /// <summary>The objects the view's overlay refers to.</summary>
        public ItemReferenceCollection ItemReferences { get; } = new ItemReferenceCollection();

        /// <summary>IDs of the items shown, rebuilt by UpdateItemIDs.</summary>
        public SortedIntList ItemIDs { get; } = new SortedIntList();

        /// <summary>Other views that show an item of this one, built by BuildAlternateViewList.</summary>
        public List<ViewDetails> AlternateViews { get; } = new List<ViewDetails>();

        /// <summary>
        /// Adds a reference for each object the overlay's associations refer to.
        /// </summary>
        public void FillItemReferenceList(WorkbenchDiagnostic diagnostic)
        {
            if (Overlay == null)
                return;
            foreach (IReferenceObject referenceObject in Overlay.ReferenceObjects)
                ItemReferences.Add(new ItemReference(referenceObject, false));
        }

        /// <summary>
        /// Rebuilds ItemIDs from the objects shown: the hierarchy's objects for a design view, the
        /// referenced objects otherwise.
        /// </summary>
        public void UpdateItemIDs()
        {
            ItemIDs.Clear();
            IEnumerable<IReferenceObject> objects = View is HierData hierData
                ? hierData.ReferenceObjects
                : ItemReferences.Where(r => r.ReferenceObject != null).Select(r => r.ReferenceObject);
            foreach (IReferenceObject referenceObject in objects)
            {
                if (!ItemIDs.Contains(referenceObject.ID))
                    ItemIDs.Add(referenceObject.ID);
            }
        }

        public bool ContainsReferenceObject(IReferenceObject referenceObject)
        {
            if (referenceObject == null)
                return false;
            if (View is HierData hierData)
                return hierData.ReferenceObjects.Contains(referenceObject);
            return ItemReferences.Contains(new ItemReference(referenceObject, false).ID);
        }

        /// <summary>
        /// Lists the other views of the diagnostic that show at least one object of this view.
        /// </summary>
        public void BuildAlternateViewList(WorkbenchDiagnostic diagnostic)
        {
            AlternateViews.Clear();
            if (diagnostic == null)
                return;
            if (View is HierData hierData)
            {
                hierData.BuildAlternateViewList(diagnostic.AllViews, AlternateViews);
                AlternateViews.Remove(this);
                return;
            }
            List<IReferenceObject> objects = ItemReferences.Where(r => r.ReferenceObject != null).Select(r => r.ReferenceObject).ToList();
            foreach (ViewDetails other in diagnostic.AllViews)
            {
                if (other != this && objects.Any(other.ContainsReferenceObject))
                    AlternateViews.Add(other);
            }
        }

        public override string ToString()
        {
            return Name;
        }

        public void Dispose()
        {
            ClearUpdateStateChanged();
            Overlay = null;
            OverlayReference = null;
            View = null;
            AlternateViews.Clear();
        }

        #region Xml

        public void InitializeReader(MlReader reader)
        {
            id = reader.ReadAttributeIntValue("ID");
            hierID = reader.ReadAttributeIntValue("HierID");
        }

        bool IXmlReader.Import(MlReader reader, string NodeName)
        {
            if (NodeName.Equals("Name")) name = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
            else if (NodeName.Equals("DefaultName")) defaultName = reader.ReadBooleanNodeValue(NodeName);
            else if (NodeName.Equals("Page")) page = reader.ReadIntNodeValue(NodeName);
            else if (NodeName.Equals("SortOrder")) sortOrder = reader.ReadIntNodeValue(NodeName);
            else if (NodeName.Equals("IncludeInFilter")) includeInFilter = reader.ReadBooleanNodeValue(NodeName);
            else if (NodeName.Equals("DisplayType")) displayType = ParseEnum(reader.ReadTextNodeValue(NodeName), ViewDisplayType.Visible);
            else if (NodeName.Equals("ViewType")) viewType = ParseEnum(reader.ReadTextNodeValue(NodeName), ViewDetailsType.Design);
            else return false;
            return true;
        }

        public void WriteXml(XmlWriter writer)
        {
            writer.WriteStartElement("ViewDetails");
            writer.WriteAttributeString("ID", id.ToString());
            writer.WriteAttributeString("HierID", hierID.ToString());
            writer.WriteElementString("Name", name);
            writer.WriteElementString("DefaultName", defaultName.ToString());
            writer.WriteElementString("Page", page.ToString());
            writer.WriteElementString("SortOrder", sortOrder.ToString());
            writer.WriteElementString("IncludeInFilter", includeInFilter.ToString());
            writer.WriteElementString("DisplayType", displayType.ToString());
            writer.WriteElementString("ViewType", viewType.ToString());
            writer.WriteEndElement();
        }

        private static T ParseEnum<T>(string text, T fallback) where T : struct
        {
            return Enum.TryParse(text, out T value) ? value : fallback;
        }

        #endregion
    }
}
