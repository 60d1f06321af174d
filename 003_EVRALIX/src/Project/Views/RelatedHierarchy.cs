using System;
using System.Collections.Generic;
using System.IO;
using EVRALIX.Project.Design;
using EVRALIX.Workbench;
using EVRALIX.Serialization;
using EVRALIX.Xml;

namespace EVRALIX.Project.Views
{
    /// <summary>
    /// Encapsulates a reference to another project view, pointing the way to a
    /// view model that can be used in conjunction with the current project.
    ///
    /// For example, a Word document Project View could be embedded in a project view
    /// for mapping IsA tables to OWL, which requires the Word document to use IsA
    /// tables as the basis for document formatting.  This class maintains a reference
    /// to the viewType, which the application can use to launch the related view as a
    /// readonly tool in the document development management view, to discover how the
    /// initial document was constructed vis-#-vis IsA Relationships.
    /// </summary>
    public class RelatedHierarchy : IXmlReader, IDisposable, IDSISerializer
    {
        #region Public Events

        /// <summary>
        /// An Event that fires when the update state changes (the workbench needs to be updated).
        /// </summary>
        public event EventHandler UpdateStateChanged;


        /// <summary>
        /// Called when the update state changes.
        /// </summary>
        /// <param name="e">Event Arguments.</param>
        private void OnUpdateStateChanged(EventArgs e)
        {
            UpdateStateChanged?.Invoke(this, e);
        }

        /// <summary>
        /// An Event that fires when the designer view list has changed.
        /// </summary>
        public event EventHandler ViewListChanged;

        /// <summary>
        /// Called when the view list has changed.
        /// </summary>
        /// <param name="e">Event Arguments.</param>
        private void OnViewListChanged(EventArgs e)
        {
            ViewListChanged?.Invoke(this, e);
        }

        #endregion Public Events

        /// <summary>
        /// A list of design item and object references.
        /// </summary>
        public List<IItemObject> ItemObjects { get;  private set; }


        /// <summary>
        /// Gets/sets the current HierID. This field is not persistent. The hierarchy
        /// identifier is a property that is set when the project is loaded and the view and
        /// the design are loaded and all the references are resolved. The hierarchy identifier
        /// represents the unique hierarchy for this view that resolved the references and
        /// allows the view to reflect the references properly. If no match is found, the related
        /// hierarchy ID will remain 0, indicating the with no match found.
        /// </summary>
        public int HierID { get; set; }

        /// <summary>
        /// Loading code (constructor, Read, Import) writes this field directly, so loading does not
        /// mark the object dirty.
        /// </summary>
        private string hierExtID = string.Empty;

        /// <summary>
        /// Gets or sets the model file extended ID. Changing the extended ID
        /// will indicate that the project has changed and that it should be saved.
        /// </summary>
        public string Hier_Ext_ID
        {
            get => hierExtID;
            set
            {
                // Only a real change marks the object for saving.
                if (value != hierExtID) {
                    hierExtID = value;
                    UpdateRequired = true;
                }
            }
        }


        private string viewName = string.Empty;

        /// <summary>
        /// Gets or sets the name of the view. Updating the name of the view
        /// indicates the project needs to be saved.
        /// </summary>
        public string ViewName
        {
            get => viewName;
            set
            {
                // A rename also raises ViewListChanged, in addition to setting the dirty flag.
                if (viewName == value) {
                    return;
                }
                viewName = value;
                UpdateRequired = true;
                OnViewListChanged(EventArgs.Empty);
            }
        }


        private bool updateRequired;

        /// <summary>
        /// Gets or sets a value indicating when an application update is required (i.e.,
        /// there's been a fundamental change in the data which should be saved).
        /// </summary>
        /// <value></value>
        public bool UpdateRequired
        {
            get => updateRequired;
            set
            {
                // Raises the event only on a real change, so once true, further sets stay silent
                // until ResetUpdateRequired.
                if (updateRequired == value) return;
                updateRequired = value;
                OnUpdateStateChanged(EventArgs.Empty);
            }
        }

        /// <summary>
        /// Resets any required steps to get the proper state of the app.
        /// </summary>
        public void ResetUpdateRequired()
        {
            // Clears the field without raising UpdateStateChanged.
            updateRequired = false;
        }

        #region Construction/Disposing

        /// <summary>
        /// Initializes a new instance of the RelatedHierarchy class.
        /// </summary>
        public RelatedHierarchy()
        {
            ItemObjects = new List<IItemObject>();
        }

        /// <summary>
        /// Creates a Hierarchy to be added to a ProjectView.
        /// </summary>
        public RelatedHierarchy(int hierID, string hierExtID, string viewProjectName, string context)
        {
            ItemObjects = new List<IItemObject>();
            // HierID is never read or written by the binary or XML methods here; it exists only at
            // runtime.
            HierID     = hierID;
            this.hierExtID  = hierExtID;
            // The formatted name always contains ": ", so it never equals the initial empty name.
            // A new instance therefore starts with UpdateRequired true.
            SetViewName(viewProjectName, context);
        }

        #endregion

        #region Disposing
        /// <summary>
        /// Dispose resources.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Cleans this object up when disposed or destructed.
        /// </summary>
        public void Dispose(bool disposing)
        {
            // Only the disposing path detaches handlers; with false it does nothing.
            if (!disposing) {
                return;
            }

            if (UpdateStateChanged != null) {
                var handlers = UpdateStateChanged.GetInvocationList();
                foreach (var handler in handlers) {
                    UpdateStateChanged -= handler as EventHandler;
                }
            }
        }
        #endregion Disposing

        #region Serialization

        /// <summary>
        /// Current file version.
        /// </summary>
        private const   short FILEVER = 100;


        /// <summary>
        /// Reads the project view.
        /// </summary>
        public void Read(ProjectReader reader)
        {
            // The version number is read and discarded. The field order (Int16 version, hierExtID,
            // viewName) must match Write.
            _ = reader.ReadInt16();

            hierExtID = reader.ReadString();
            viewName  = reader.ReadString();
        }

        /// <summary>
        /// Writes the project view.
        /// </summary>
        /// <returns>The number of bytes written.</returns>
        public int Write(ProjectWriter writer)
        {
            // The return value counts the two WriteString results plus 2 bytes for the Int16
            // version. Example: strings of 5 and 7 bytes give 14.
            var bytesWritten = 0;
            #region Write Information

            writer.Write(FILEVER);
            bytesWritten += writer.WriteString(hierExtID);
			bytesWritten += writer.WriteString(viewName);
			#endregion

            return bytesWritten + sizeof(Int16);
        }
        #endregion

        #region XML

        bool IXmlReader.Import(MlReader reader, string nodeName)
        {
            // Only these two child nodes are recognised. Returning false lets the caller handle
            // any other node. A null text value becomes an empty string.
            if (nodeName == "HierExtID") {
                hierExtID = reader.ReadTextNodeValue(nodeName) ?? string.Empty;
            }
            else if (nodeName == "ViewName") {
                viewName = reader.ReadTextNodeValue(nodeName) ?? string.Empty;
            }
            else {
                return false;
            }

            return true;
        }

        public void WriteXml(System.Xml.XmlWriter writer)
        {
            // These element names must stay in step with the names checked in Import.
            writer.WriteStartElement("RelatedHierarchy");
            writer.WriteElementString("HierExtID", hierExtID);
            writer.WriteElementString("ViewName", viewName);
            writer.WriteEndElement();
        }
        #endregion

        #region Methods
        /// <summary>
        /// Formats the view name with the provided project name and context.
        /// </summary>
        public void SetViewName(string projectViewName, string context)
        {
            // Example: "Main" and "IsA" give "Main: IsA".
            string name = string.Format("{0}: {1}", projectViewName, context);

            if (name.Equals(viewName)) {
                return;
            }

            viewName = name;
            UpdateRequired = true;
            OnViewListChanged(EventArgs.Empty);
        }

        /// <summary>
        /// Returns a new instance of a RelatedHierarchy that is a perfect copy.
        /// </summary>
        public RelatedHierarchy Clone() {
            // The copy gets a new empty ItemObjects list, no event subscribers, and an
            // UpdateRequired value of false.
            return new RelatedHierarchy {
                HierID      = HierID,
                hierExtID   = hierExtID,
                viewName    = viewName
            };
        }

        public void SetDesignReferences(WorkbenchDiagnostic diagnostic, List<ItemReference> references)
        {
            // Without a design, the references keep whatever ReferenceObject they already had.
            if (diagnostic?.Design == null) {
                return;
            }

            // Re-acquire any absolute or relative references
            foreach (var referenceInfo in references) {
                // Absolute references are looked up directly; relative ones are resolved within
                // this HierID.
                if (referenceInfo.IsRelative == false) {
                    referenceInfo.ReferenceObject = diagnostic.Design.FindItemOrObjectByItemReference(referenceInfo);
                }
                else {
                    referenceInfo.ReferenceObject = diagnostic.Design.FindItemOrObjectByRelativeReference(referenceInfo, HierID);
                }
                // If the design lookup returns null, item aspects are searched by eXpress_ID.
                if (referenceInfo.ReferenceObject == null)
                    referenceInfo.ReferenceObject = diagnostic.ItemAspects.Find(referenceInfo.eXpress_ID);

                // Set the item reference type accordingly
                if (referenceInfo.ReferenceObject is Item) {
                    referenceInfo.ItemType = ItemReferenceType.Item;
                } else if (referenceInfo.ReferenceObject is ItemObject) {
                    referenceInfo.ItemType = ItemReferenceType.ItemObject;
                } else if (referenceInfo.ReferenceObject is ItemAspect) {
                    referenceInfo.ItemType = ItemReferenceType.ItemAspect;
                } else {
                    referenceInfo.ItemType = ItemReferenceType.Unknown;
                }
            }
        }
        #endregion
    }
}
