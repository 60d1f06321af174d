using System;
using System.Linq;
using System.Xml;
using System.IO;

using EVRALIX.Enums;
using EVRALIX.Workbench;
using EVRALIX.Xml;
using EVRALIX.Project.Layout;
using EVRALIX.Project.Media;
using EVRALIX.Project.Overlays;
using EVRALIX.Project.Design;
using EVRALIX.Utility;

using UglyToad.PdfPig;
using UglyToad.PdfPig.Content;


namespace EVRALIX.Project.Views
{
    /// <summary>
    /// A single view of a diagnostic project.
    /// </summary>
    public sealed class ProjectView : ImageView, IDisposable, IXmlReader, IXmlReaderPostProcessing, IXmlReaderPreProcess
    {
        public event EventHandler UpdateStateChanged;
        private void OnUpdateStateChanged(EventArgs e)
        {
            if (UpdateStateChanged != null)
            {
                UpdateStateChanged(this, e);
            }
        }

        public event EventHandler ViewListChanged;
        private void OnViewListChanged(EventArgs e)
        {
            if (ViewListChanged != null)
            {
                ViewListChanged(this, e);
            }
        }

        /// <summary>
        /// unique id for a view
        /// </summary>
        private int id;

        /// <summary>
        /// Gets or sets the view's id
        /// </summary>
        public int ID
        {
            get
            {
                return id;
            }
            set
            {
                if (id != value)
                {
                    id = value;
                    UpdateRequired = true;
                }
            }
        }

        /// <summary>
        /// a reference to the parent of this view
        /// </summary>
        private int parentID;

        public int ParentID
        {
            get
            {
                return parentID;
            }
            set
            {
                if (parentID != value)
                {
                    parentID = value;
                    UpdateRequired = true;
                }
            }
        }

        /// <summary>
        /// the name given to the view
        /// </summary>
        private string name = string.Empty;

        /// <summary>
        /// Gets or sets the view's name
        /// </summary>
        public override string Name
        {
            get
            {
                return name;
            }
            set
            {
                if (name != value)
                {
                    name = value;
                    foreach (OverlayReference reference in OverlayReferenceList)
                    {
                        if (reference.HasRelatedHierarchy)
                        {
                            foreach (RelatedHierarchy hierarchy in reference.RelatedHierarchies)
                            {
                                string hierarchyContext = string.Empty;

                                // Without a design to look up, every related hierarchy is named
                                // with the "<Unknown Context>" fallback.
                                if (ParentDiagnostic != null && ParentDiagnostic.Design != null)
                                {
                                    HierData designHierarchy = ParentDiagnostic?.Design?.FindHierDataByID(hierarchy.HierID);

                                    if (designHierarchy != null)
                                    {
                                        hierarchyContext = designHierarchy.Name;
                                    }
                                }

                                if (string.IsNullOrEmpty(hierarchyContext))
                                {
                                    hierarchyContext = "<Unknown Context>";
                                }

                                // Every related hierarchy of every reference is renamed, so names
                                // set per hierarchy through SetHierReferenceName are overwritten.
                                hierarchy.SetViewName(name, hierarchyContext);
                            }
                        }
                    }
                    UpdateRequired = true;
                    OnViewListChanged(EventArgs.Empty);
                }
            }
        }
        /// <summary>
        /// Gets the name to use for the specified hierarchy
        /// </summary>
        /// <param name="reference">the reference to get the name with</param>
        /// <param name="hierID">the ID of the hierarchy you wish to name for</param>
        /// <returns></returns>
        public string GetHierReferenceName(OverlayReference reference, int hierID)
        {
            if (reference == null)
            {
                return name;
            }

            if (reference.HasRelatedHierarchy)
            {
                RelatedHierarchy related = reference.RelatedHierarchies.FindRelatedHierarchyByHierID(hierID);

                if (related != null)
                {
                    return related.ViewName;
                }
            }

            return name;
        }
        /// <summary>
        /// Changes the view name used for specific hierarchies
        /// </summary>
        /// <param name="reference">The reference to change the name for</param>
        /// <param name="name">the new view name</param>
        /// <param name="hierID">the ID of the hierarchy you are naming with</param>
        public void SetHierReferenceName(OverlayReference reference, string name, int hierID)
        {
            // The view's own name is changed only when there is no reference or the reference has
            // no related hierarchy. If the reference has hierarchies but none matches hierID,
            // nothing changes and no event fires.
            if (reference != null && reference.HasRelatedHierarchy)// only change the name if the argument reference has the hierID
            {
                RelatedHierarchy related = reference.RelatedHierarchies.FindRelatedHierarchyByHierID(hierID);

                if (related != null)
                {
                    related.ViewName = name;
                    OnViewListChanged(EventArgs.Empty);
                    return;
                }
            }
            else
            {
                // This writes the field directly, so related hierarchies are not renamed, unlike
                // the Name setter.
                this.name = name;
                UpdateRequired = true;
                OnViewListChanged(EventArgs.Empty);
            }
        }
        /// <summary>
        /// a description for the view
        /// </summary>
        private string description = string.Empty;

        /// <summary>
        /// gets or sets the view's description
        /// </summary>
        public string Description
        {
            get
            {
                return description;
            }
            set
            {
                if (description != value)
                {
                    description = value;
                    UpdateRequired = true;
                }
            }
        }

        /// <summary>
        /// a flag identifying the state of the view
        /// </summary>
        private ProjectViewClassification viewClassification;

        /// <summary>
        /// Gets or sets the view's view classification
        /// </summary>
        public override ProjectViewClassification ViewClassification
        {
            get
            {
                return viewClassification;
            }
            set
            {
                if (viewClassification != value)
                {
                    viewClassification = value;
                    UpdateRequired = true;
                }
            }
        }

        private MimeType mimeType;

        public override MimeType MimeType
        {
            get
            {
                return mimeType;
            }
            set
            {
                if (mimeType != value)
                {
                    mimeType = value;
                    UpdateRequired = true;
                }
            }
        }

        /// <summary>
        /// a filename or ID for the graphic associated with the view
        /// </summary>
        private string viewFilename = string.Empty;

        /// <summary>
        /// gets or sets the view's filename
        /// </summary>
        public override string ViewFilename
        {
            get
            {
                return viewFilename;
            }
            set
            {
                if (viewFilename != value)
                {
                    viewFilename = value;
                    OnViewListChanged(EventArgs.Empty);
                    UpdateRequired = true;
                }
            }
        }

        public override string ResolvedFilename
        {
            get
            {
                return ResolveFilename(viewFilename);
            }
        }

        private readonly OverlayReferenceList overlayReferenceList = new OverlayReferenceList();
        private readonly bool sharesOverlayReferenceList;

        /// <summary>
        /// Gets the view's OverlayReferenceList
        /// </summary>
        public override OverlayReferenceList OverlayReferenceList
        {
            get
            {
                return overlayReferenceList;
            }
        }

        /// <summary>
        /// The number of pages associated with the view
        /// </summary>
        private int pageCount = 1;

        /// <summary>
        /// Helper variable to make sure the page count is not initialized
        /// until requested.
        /// </summary>
        private bool pageCountInitialized;

        /// <summary>
        /// The position in the DataViews collection
        /// </summary>
        private int sortPosition;

        /// <summary>
        /// Gets or sets the view's sort position
        /// </summary>
        public int SortPosition
        {
            get
            {
                return sortPosition;
            }
            set
            {
                if (sortPosition != value)
                {
                    sortPosition = value;
                    UpdateRequired = true;
                }
            }
        }

        /// <summary>
        /// a count of how many parents this view eventually reaches
        /// </summary>
        private int level;

        /// <summary>
        /// Gets the zero-based count of how many parents this view
        /// eventually reaches
        /// </summary>
        public int Level
        {
            get
            {
                return level;
            }
        }

        /// <summary>
        /// True if at least one overlay reference has related hierarchies. A view can be true for
        /// both this and HasNonRelatedViews.
        /// </summary>
        public bool HasRelatedViews
        {
            get
            {
                foreach (OverlayReference reference in overlayReferenceList)
                {
                    if (reference.HasRelatedHierarchy)
                    {
                        return true;
                    }
                }

                return false;
            }
        }

        public bool HasNonRelatedViews
        {
            get
            {
                foreach (OverlayReference reference in overlayReferenceList)
                {
                    if (!reference.HasRelatedHierarchy)
                    {
                        return true;
                    }
                }

                return false;
            }
        }

        /// <summary>
        /// A reference to the parent depth view
        /// </summary>
        public ProjectView Parent { get; set; }

        /// <summary>
        /// a flag identifying if a field or property in this object has potentially
        /// changed without computing the change
        /// </summary>
        private bool updateRequired;

        /// <summary>
        /// Gets or sets a flag indicating if a field or property
        /// in this object has potentially changed without being changed
        /// </summary>
        public bool UpdateRequired
        {
            get
            {
                return updateRequired;
            }
            set
            {
                if (updateRequired != value)
                {
                    updateRequired = value;
                    // Raised only on a real change, so repeated edits fire one event until the
                    // flag is reset.
                    OnUpdateStateChanged(EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// sets the update flag to false
        /// </summary>
        public void ResetUpdateRequired()
        {
            // Clears the flag without raising UpdateStateChanged, so listeners keep their last
            // state; this is used after saving.
            updateRequired = false;
        }

        public WorkbenchDiagnostic ParentDiagnostic { get; set; }

        public override string RootPath
        {
            get
            {
                // With no parent diagnostic the root is empty, so filenames resolve relative to
                // the working directory.
                if (ParentDiagnostic == null)
                {
                    return string.Empty;
                }
                else
                {
                    return ParentDiagnostic.RootPath;
                }
            }
        }

        public override string PDFPassword
        {
            get
            {
                string result = string.Empty;

                string filename = ViewFilename;

                return result;
            }
        }

        /// <summary>
        /// Gets or sets the number of pages associated with the view
        /// </summary>
        public override int PageCount
        {
            get
            {
                switch (ViewType)
                {
                    case ProjectViewType.PDF:
                        if (pageCountInitialized == false)
                        {
                            // This inner check repeats the switch case, so it is always true here
                            // and the read always runs on the first request.
                            if (ViewType == ProjectViewType.PDF)
                            {
                                // Any read or parse failure is swallowed and the page count keeps
                                // its previous value (1 unless set), and the flag below is still
                                // set, so a failed file is never retried until the view is
                                // recreated.
                                try
                                {
                                    byte[] data = File.ReadAllBytes(ResolvedFilename);

                                    pageCount = PDFtoImage.Conversion.GetPageCount(data, null);
                                }
                                catch
                                { }
                            }
                            // Set after the attempt, so the file is read at most once per view,
                            // even if it changes on disk later.
                            pageCountInitialized = true;
                        }
                        break;
                    // Non-PDF views report the stored page count unchanged, which is 1 unless the
                    // setter assigned another value.
                    default:
                        pageCountInitialized = true;
                        break;
                }
                return pageCount;
            }
            set
            {
                // The setter does not touch the initialized flag, so for a PDF view a value set
                // before the first get is overwritten by the count read from the file.
                pageCount = value;
            }
        }



        /// <summary>
        /// Creates a copy of the specified view
        /// </summary>
        private ProjectView(ProjectView currentView)
        {
            description = currentView.Description;
            id = currentView.id;
            level = currentView.level;
            mimeType = currentView.mimeType;
            name = currentView.name;
            // The overlay reference list is shared with the source view, not copied, so changes to
            // overlays in either view show up in both; the source view keeps ownership of it.
            overlayReferenceList = currentView.overlayReferenceList;
            sharesOverlayReferenceList = true;
            pageCount = currentView.pageCount;
            pageCountInitialized = currentView.pageCountInitialized;
            Parent = currentView.Parent;
            ParentDiagnostic = currentView.ParentDiagnostic;
            parentID = currentView.parentID;
            Rotations.Capacity = currentView.Rotations.Capacity;
            foreach (Rotation rot in currentView.Rotations)
            {
                Rotations.Add(rot);
            }
            sortPosition = currentView.sortPosition;
            // The pending related-hierarchy collection is also shared with the source view.
            _tempHierarchy = currentView._tempHierarchy;
            viewClassification = currentView.viewClassification;
            viewFilename = currentView.viewFilename;
        }

        /// <summary>
        /// The copy gets no event hookups, because the copy constructor skips SetupEvents, and its
        /// update flag starts false.
        /// </summary>
        public override IProjectView MakeViewCopy()
        {
            return new ProjectView(this);
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public ProjectView()
        {
            SetupEvents();
        }
        private void SetupEvents()
        {
            overlayReferenceList.UpdateStateChanged += Overlays_UpdateStateChanged;
            overlayReferenceList.ViewListChanged += OverlayReferenceList_ViewListChanged;
            overlayReferenceList.CollectionChanged += OverlayReferenceList_ViewListChanged;
        }
        private void OverlayReferenceList_ViewListChanged(object sender, EventArgs e)
        {
            // The original sender, the overlay list, is passed on rather than this view.
            if (ViewListChanged != null) { ViewListChanged(sender, e); }
        }
        private void Overlays_UpdateStateChanged(object sender, EventArgs e)
        {
            // Any overlay change marks the view as changed.
            UpdateRequired = true;
        }

        /// <summary>
        /// Creates a new view for the specified file
        /// </summary>
        /// <param name="id"></param>
        /// <param name="name"></param>
        /// <param name="filename"></param>
        /// <param name="mimeType"></param>
        /// <param name="parent"></param>
        /// <param name="parentDiagnostic"></param>
        public ProjectView(int id, string name, string filename, MimeType mimeType, ProjectView parent, WorkbenchDiagnostic parentDiagnostic)
        {
            SetupEvents();

            this.id = id;
            this.name = name;
            viewFilename = filename;
            this.mimeType = mimeType;
            // With no parent, the parent id keeps its default of 0.
            if (parent != null)
            {
                parentID = parent.id;
                Parent = parent;
            }
            ParentDiagnostic = parentDiagnostic;
        }

        /// <summary>
        /// the clean-up routine
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            // The base is disposed first. The handlers on this view are then removed one by one,
            // so that listeners cannot keep it alive.
            base.Dispose(disposing);

            if (disposing)
            {
                if (UpdateStateChanged != null)
                {
                    foreach (EventHandler handler in UpdateStateChanged.GetInvocationList().Cast<EventHandler>())
                    {
                        UpdateStateChanged -= handler;
                    }
                }
                if (ViewListChanged != null)
                {
                    foreach (EventHandler handler in ViewListChanged.GetInvocationList().Cast<EventHandler>())
                    {
                        ViewListChanged -= handler;
                    }
                }
                overlayReferenceList.UpdateStateChanged -= Overlays_UpdateStateChanged;
                overlayReferenceList.ViewListChanged -= OverlayReferenceList_ViewListChanged;
                overlayReferenceList.CollectionChanged -= OverlayReferenceList_ViewListChanged;
                // The list is disposed only by the view that owns it, so disposing a copy leaves the
                // source view's overlays in place.
                if (!sharesOverlayReferenceList)
                {
                    overlayReferenceList.Dispose();
                }
                Parent = null;
                ParentDiagnostic = null;
            }
        }

        /// <summary>
        /// gets the string output of the object
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            return Name;
        }

        public override string ResolveFilename(string filename)
        {
            // A root-relative path is preferred when that file exists. Otherwise the stored name
            // is returned unchanged, which may be absolute or missing.
            string possibleLocation = Path.Combine(RootPath, filename);

            if (File.Exists(possibleLocation))
            {
                return possibleLocation;
            }

            return filename;
        }

        bool IXmlReader.Import(MlReader reader, string NodeName)
        {
            if (NodeName.Equals("ID"))
            {
                id = reader.ReadIntNodeValue(NodeName);
            }
            else if (NodeName.Equals("ParentID"))
            {
                parentID = reader.ReadIntNodeValue(NodeName);
            }
            else if (NodeName.Equals("Name"))
            {
                // Name goes through the property, so renaming runs against any overlay references
                // already read; the flag it sets is put back so that reading does not mark the
                // view as changed. Other fields are written directly for the same reason.
                bool updated = updateRequired;
                Name = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
                updateRequired = updated;
            }
            else if (NodeName.Equals("Description"))
            {
                description = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
            }
            else if (NodeName.Equals("ViewClassification"))
            {
                viewClassification = ProjectViewClassificationClass.ParseString(reader.ReadTextNodeValue(NodeName) ?? string.Empty);
            }
            else if (NodeName.Equals("MimeType"))
            {
                mimeType = MimeTypeClass.ParseString(reader.ReadTextNodeValue(NodeName) ?? string.Empty);
            }
            else if (NodeName.Equals("ViewFilename"))
            {
                viewFilename = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
            }
            else if (NodeName.Equals("OverlayReference"))
            {
                overlayReferenceList.AddFromXml(reader, NodeName);
            }
            else if (NodeName.Equals("SortPosition"))
            {
                sortPosition = reader.ReadIntNodeValue(NodeName);
            }
            else if (NodeName.Equals("RelatedHierarchy"))
            {
                // Related hierarchies read at view level are held here until ReaderPostProcessing
                // spreads them to the overlay references.
                _tempHierarchy.AddFromXml(reader, NodeName);
            }
            else
            {
                // Returning false tells the reader that this node name is not handled by the view.
                return false;
            }
            return true;
        }

        /// <summary>
        /// writes this view out as XML
        /// </summary>
        /// <param name="writer"></param>
        public void WriteXml(XmlWriter writer)
        {
            // put my tag out there
            writer.WriteStartElement("ProjectView");

                // start printing stuff out inside my tag
                writer.WriteElementString("ID", id.ToString());
                writer.WriteElementString("ParentID", parentID.ToString());
                writer.WriteElementString("Name", name);
                // Description and ViewFilename are left out when blank. Import then keeps their
                // empty default, so blank and missing give the same result.
                if (Description.Trim().Length > 0)
                {
                    writer.WriteElementString("Description", description);
                }
                writer.WriteElementString("ViewClassification", viewClassification.ToXmlString());
                writer.WriteElementString("MimeType", mimeType.ToXmlString());
                if (viewFilename.Trim().Length > 0)
                {
                    writer.WriteElementString("ViewFilename", viewFilename);
                }
                
                // write out child tags
                overlayReferenceList.WriteXml(writer);

                // SortPosition is written after the overlay references, and Import accepts the
                // nodes in any order.
                writer.WriteElementString("SortPosition", sortPosition.ToString());

            // get my closing tag in there, now that you're done
            writer.WriteEndElement();
        }

        /// <summary>
        /// gets the child count (i.e. level) of the current view
        /// </summary>
        public void SetLevel()
        {
            // reset the level to zero
            level = 0;

            // The loop stops at 50 so that a cycle in the Parent chain cannot loop forever. Level
            // never goes above 50.
            for (ProjectView currentView = this.Parent; currentView != null && level < 50; currentView = currentView.Parent)
            {
                level++;
            }
        }

        private readonly RelatedHierarchyCollection _tempHierarchy = new RelatedHierarchyCollection();
        /// <summary>
        /// Runs after all child nodes are read, so every overlay reference exists by now. Each one
        /// gets its own clone of every pending hierarchy.
        /// </summary>
        public void ReaderPostProcessing(MlReader reader)
        {
            // add all the temp hierarchies to all children
            foreach (RelatedHierarchy hier in _tempHierarchy)
            {
                foreach (OverlayReference orl in OverlayReferenceList)
                {
                    orl.RelatedHierarchies.Add(hier.Clone());
                }
            }
        }

        public void InitializeReader(MlReader reader)
        {
            // Expects reader.Parameters to be an object array whose first item is the diagnostic.
            // A null Parameters gives a null ParentDiagnostic.
            ParentDiagnostic = reader.Parameters?[0] as WorkbenchDiagnostic;
        }

        /// <summary>
        /// Renames the file used by this view
        /// </summary>
        /// <param name="filename">the new filename to use</param>
        /// <param name="subDirectory">the directory path, if any, from the root path to use to save the file</param>
        public void RenameFile(string filename, string subDirectory)
        {
            // The old path is taken before ViewFilename changes, so it still points at the
            // existing file.
            string oldFile = ResolvedFilename;// used later to delete

            // figure out the new filename
            string extension = Path.GetExtension(viewFilename).ToLower();
            // The old extension is appended unless the new name already ends with it in any letter
            // case. For example, "plan" for "a.PDF" becomes "plan.pdf".
            if (!filename.ToLower().EndsWith(extension))
            {
                filename += extension;
            }
            // Names that fail the path check are ignored without notice, and the view is left
            // unchanged.
            if (!filename.IsValidWindowsPath())// the filename cannot contain these characters
            {
                return;
            }
            // set the new view filename
            string subFileName = Path.Combine(subDirectory, filename);
            string newFile = Path.Combine(RootPath, subFileName);

            // ok to do source delete and rename file
            if (!oldFile.Equals(newFile) && File.Exists(oldFile) && !File.Exists(newFile))
            {
                File.Move(oldFile, newFile);
                // The stored filename is relative to the root path (subdirectory plus name), so
                // the view can still be resolved if the project moves.
                this.ViewFilename = subFileName;
            }
        }

        public void DeleteFile()
        {
            try
            {
                // Errors are reported through the error dialog rather than thrown. The view keeps
                // its filename even after the file is deleted.
                File.Delete(ResolveFilename(ViewFilename));
            }
            catch (Exception ex)
            {
                ErrorMessages.ErrorMessage(ex, "File Delete Error");
            }
        }

        protected override IItemObject GetDesignObjectForReference(ItemReference reference, ProjectData design)
        {
            return design.FindItemOrObjectByItemReference(reference);
        }
    }

    /// <summary>
    /// Note that the flag types do not map to file types.  The file types
    /// are used to identify the classification of the primary file type being displayed.  i.e. you may have a JPEG view that has
    /// a PDF file type with the ViewTypes set to JPEG, PDF
    /// </summary>
    public static class ProjectViewClassificationExtensions
    {
        /// <summary>
        /// Converts this enum value to its xml string equivalent
        /// </summary>
        /// <param name="val">This value</param>
        /// <returns></returns>
        public static string ToXmlString(this ProjectViewClassification val)
        {
            // Reads the StringValue attribute of the enum member. For a combined flags value or an
            // undefined value no field is found, so the result is empty.
            System.Reflection.FieldInfo fieldInfo = val.GetType().GetField(val.ToString());
            if (fieldInfo == null)
            {
                return string.Empty;
            }
            StringValueAttribute[] attribs = (StringValueAttribute[])fieldInfo.GetCustomAttributes(typeof(StringValueAttribute), false);
            if (attribs.Length == 0)
            {
                return "";
            }
            else
            {
                return attribs[0].StringValue;
            }
        }
    }
    /// <summary>
    /// Note that the flag types do not map to file types.  The file types
    /// are used to identify the classification of the primary file type being displayed.  i.e. you may have a JPEG view that has
    /// a PDF file type with the ViewTypes set to JPEG, PDF
    /// </summary>
    public class ProjectViewClassificationClass
    {
        /// <summary>
        /// Converts the XmlString equivelant to its enumeration
        /// </summary>
        /// <param name="val">The XmlString equivelant to this Enum</param>
        /// <returns></returns>
        public static ProjectViewClassification ParseString(string val)
        {
            // Matching is exact and case-sensitive. An unknown or empty string maps to
            // Unspecified, and so does any member without the attribute when given an empty
            // string, whichever comes first in the enum order.
            foreach (ProjectViewClassification objVal in Enum.GetValues(typeof(ProjectViewClassification)))
            {
                if (objVal.ToXmlString().Equals(val))
                {
                    return objVal;
                }
            }
            return ProjectViewClassification.Unspecified;
        }
    }
    /// <summary>
    /// Note that the flag types do not map to file types.  The file types
    /// are used to identify the classification of the primary file type being displayed.  i.e. you may have a JPEG view that has
    /// a PDF file type with the ViewTypes set to JPEG, PDF
    /// </summary>
    public static class ProjectViewTypeExtensions
    {
        /// <summary>
        /// Converts this enum value to its xml string equivalent
        /// </summary>
        /// <param name="val">This value</param>
        /// <returns></returns>
        public static string ToXmlString(this ProjectViewType val)
        {
            System.Reflection.FieldInfo fieldInfo = val.GetType().GetField(val.ToString());
            if (fieldInfo == null)
            {
                return string.Empty;
            }
            StringValueAttribute[] attribs = (StringValueAttribute[])fieldInfo.GetCustomAttributes(typeof(StringValueAttribute), false);
            if (attribs.Length == 0)
            {
                return "";
            }
            else
            {
                return attribs[0].StringValue;
            }
        }
    }
    /// <summary>
    /// Note that the flag types do not map to file types.  The file types
    /// are used to identify the classification of the primary file type being displayed.  i.e. you may have a JPEG view that has
    /// a PDF file type with the ViewTypes set to JPEG, PDF
    /// </summary>
    public class ProjectViewTypeClass
    {
        /// <summary>
        /// Converts the XmlString equivelant to its enumeration
        /// </summary>
        /// <param name="val">The XmlString equivelant to this Enum</param>
        /// <returns></returns>
        public static ProjectViewType ParseString(string val)
        {
            // Same matching as the classification parser: exact, case-sensitive, and Unspecified
            // on no match.
            foreach (ProjectViewType objVal in Enum.GetValues(typeof(ProjectViewType)))
            {
                if (objVal.ToXmlString().Equals(val))
                {
                    return objVal;
                }
            }
            return ProjectViewType.Unspecified;
        }
    }

    /// <summary>
    /// Wraps possibly-null ViewDetails. Getters then return fallbacks (-1, null, Visible,
    /// "&lt;Unknown&gt;") and setters do nothing.
    /// </summary>
    public class RelatedHierarchicalViewDetails
    {
        public RelatedHierarchicalViewDetails(ViewDetails viewDetails)
        {
            ViewDetails = viewDetails;
        }

        public ViewDetails ViewDetails { get; private set; }
        public string Name
        {
            get
            {
                if (ViewDetails != null)
                {
                    return ViewDetails.Name;
                }
                else
                {
                    return "<Unknown>";
                }
            }
            set
            {
                if (ViewDetails != null)
                {
                    ViewDetails.Name = value;
                }
            }
        }
        public int HierID
        {
            get
            {
                if (ViewDetails != null)
                {
                    return ViewDetails.HierID;
                }
                else
                {
                    return (-1);
                }
            }
            set
            {
                if (ViewDetails != null)
                {
                    ViewDetails.HierID = value;
                }
            }
        }
        public int Page
        {
            get
            {
                if (ViewDetails != null)
                {
                    return ViewDetails.Page;
                }
                else
                {
                    return (-1);
                }
            }
            set
            {
                if (ViewDetails != null)
                {
                    ViewDetails.Page = value;
                }
            }
        }
        public Overlay Overlay
        {
            get
            {
                if (ViewDetails != null)
                {
                    return ViewDetails.Overlay;
                }
                else
                {
                    return null;
                }
            }
            set
            {
                if (ViewDetails != null)
                {
                    ViewDetails.Overlay = value;
                }
            }
        }
        public OverlayReference OverlayReference
        {
            get
            {
                if (ViewDetails != null)
                {
                    return ViewDetails.OverlayReference;
                }
                else
                {
                    return null;
                }
            }
            set
            {
                if (ViewDetails != null)
                {
                    ViewDetails.OverlayReference = value;
                }
            }
        }
        public ViewDisplayType DisplayType
        {
            get
            {
                if (ViewDetails != null)
                {
                    return ViewDetails.DisplayType;
                }
                else
                {
                    return ViewDisplayType.Visible;
                }
            }
            set
            {
                if (ViewDetails != null)
                {
                    ViewDetails.DisplayType = value;
                }
            }
        }
        public IProjectView View
        {
            get
            {
                if (ViewDetails != null)
                {
                    return ViewDetails.View;
                }
                else
                {
                    return null;
                }
            }
            set
            {
                if (ViewDetails != null)
                {
                    ViewDetails.View = value;
                }
            }
        }
        public override string ToString()
        {
            // Unlike Name, this does not guard against null ViewDetails.
            return ViewDetails.Name;
        }
    }
}
