/*
 * Keeps one entry of a diagnostic project tree: its names, paths, version, thumbnail, parent link,
 * sort position and several converter option objects. Every setter that changes a value, and every
 * change event from the owned objects, funnels into UpdateRequired, which raises
 * UpdateStateChanged only when the flag flips. The same data is saved two ways: as XML through
 * WriteXml and IXmlReader.Import, and as a fixed-order binary record through Write and Read. Tree
 * placement goes through Parent, SubItems and parent_ID, which SetParent, Remove and the
 * RemoveAndAdd/RemoveAndInsert pair keep in step. File work is done relative to the owning
 * project's RootPath, so ParentProject must be set before paths resolve to anything but relative
 * names.
 */
using System;
using System.IO;
using System.Xml;
using System.Linq;
using EVRALIX.Utility;
using EVRALIX.Xml;
using EVRALIX.Workbench;
using EVRALIX.Project.Types;
using System.Threading.Tasks;
using EVRALIX.Project.Overlays;
using MsBox.Avalonia.Enums;
using MsBox.Avalonia;
using EVRALIX.Serialization;
using Avalonia.Controls;
using EVRALIX.Project.Views;
using EVRALIX.DataConverters.ATEasyCDN;
using EVRALIX.DataConverters.DependencyMatrix;
using EVRALIX.DataConverters.MSWordReports;
using EVRALIX.DataConverters.DASH;
using EVRALIX.DataConverters.RALNERELDiagSheet;

namespace EVRALIX.Project
{
    public sealed class ProjectItem : IDSISerializer, IXmlReader, IComparable<ProjectItem>, IDisposable
    {
        /// <summary>
        /// Written as the first Int16 of each binary record by Write; Read consumes it and discards
        /// the value.
        /// </summary>
        private static readonly Int16 FILEVER = 100;

        #region Member Data
        private int projectItem_ID = 0;
        private string name = string.Empty;
        private string subDirectory = string.Empty;
        private string description = string.Empty;
        /// <summary>
        /// Readonly so the instance and its event subscription outlive any assignment; the Version
        /// setter copies values into it instead of replacing it.
        /// </summary>
        private readonly DiagMLVersion version = new DiagMLVersion();
        private string thumbnailImage = string.Empty;
        private bool displayThumbnail = false;
        private bool useTopAsThumbnail = false;
        private string diagnosticFile = string.Empty;
        private int parent_ID = 0;
        private string category = string.Empty;
        private string testResultsFile = string.Empty;
        private bool promptForResultsFile = false;
        /// <summary>
        /// The default of -1 sorts ahead of any item with a non-negative position under the same
        /// parent in CompareTo.
        /// </summary>
        private int sortPosition = -1;
        /// <summary>
        /// Created once and never replaced; the constructor hooks each one's UpdateStateChanged to
        /// mark this item dirty, and Dispose unhooks and disposes it.
        /// </summary>
        private readonly ATEasyCDNConverter _aTEasyCDNConverter = new ATEasyCDNConverter();
        private readonly DependencyMatrixConverterCollection _dependencyMatrixes = new DependencyMatrixConverterCollection();
        private readonly TRDDefinitionCollection _trdDefinitions = new TRDDefinitionCollection();
        private readonly DASHConverter2 _dashConverter2 = new DASHConverter2();
        private readonly RALNERELDiagnosticSpreadsheetOptions _RALNERELDiagSheetOptions = new RALNERELDiagnosticSpreadsheetOptions();
        #endregion // Member Data

        /// <summary>
        /// Event is raised when the row item has been changed so that the text colors can be updated.
        /// </summary>
        public event EventHandler UpdateStateChanged;
        /// <summary>
        /// Raising with no subscribers does nothing because of the null-conditional invoke.
        /// </summary>
        private void OnUpdateStateChanged(EventArgs e) { UpdateStateChanged?.Invoke(this, e); }

        /// <summary>
        /// Event is raised when the thumbnail image has been changed
        /// </summary>
        public event EventHandler ThumbnailImageChanged;
        private void OnThumbnailImageChanged(EventArgs e) { ThumbnailImageChanged?.Invoke(this, e); }
        
        /// <summary>
        /// Event is raised when the display thumbnail flag changes
        /// </summary>
        public event EventHandler DisplayThumbnailChanged;
        private void OnDisplayThumbnailChanged(EventArgs e) { DisplayThumbnailChanged?.Invoke(this, e); }

        /// <summary>
        /// Event is raised when the name changes
        /// </summary>
        public event EventHandler NameChanged;
        private void OnNameChanged(EventArgs e) { NameChanged?.Invoke(this, e); }

        /// <summary>
        /// Event is raised when the diagnostic file name changes
        /// </summary>
        public event EventHandler DiagnosticFileChanged;
        private void OnDiagnosticFileChanged(EventArgs e) => DiagnosticFileChanged?.Invoke(this, e);

        /// <summary>
        /// Id for the project item
        /// </summary>
        public int ProjectItem_ID
        {
            get { return projectItem_ID; }
            set 
            {
                // Same pattern as the other setters: only a real change assigns the field and
                // marks the item dirty, so writing the current value back raises nothing.
                if (projectItem_ID != value)
                {
                    projectItem_ID = value;
                    UpdateRequired = true;
                }
            }
        }

        /// <summary>
        /// Name of the item
        /// </summary>
        public string Name
        {
            get { return name; }
            set 
            {
                // The field is assigned before NameChanged fires, so handlers reading Name see the
                // new value.
                if (name != value)
                {
                    name = value;
                    UpdateRequired = true;
                    OnNameChanged(EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Path to the subdirectory associated with this diag
        /// </summary>
        public string SubDirectory
        {
            get { return subDirectory; }
            set 
            { 
                if (subDirectory != value)
                {
                    subDirectory = value;
                    UpdateRequired = true;
                }
            }
        }

        public async Task<bool> DeleteProjectDirectory()
        {
            // FullPath includes every ancestor's SubDirectory, so this targets the item's nested
            // folder below the project root.
            string fullpath = Path.Combine(RootPath, FullPath);
            // A missing directory returns true without asking, so callers treat "nothing to
            // delete" the same as a confirmed deletion.
            if (Directory.Exists(fullpath))
            {
                var box = MessageBoxManager.GetMessageBoxStandard("Confirm Project Deletion", 
                    string.Concat("Select OK to Confirm deletion of project item " , name), ButtonEnum.OkCancel, MsBox.Avalonia.Enums.Icon.Warning);
                var result = await box.ShowAsync();
                // Cancel or closing the box returns false and leaves the directory in place; OK
                // deletes it recursively, including all its files and subfolders.
                if (result == ButtonResult.Ok)
                {
                    // delete sub directory
                    Directory.Delete(fullpath, true);
                }
                else
                    return false;
            }
            return true;
        }

        /// <summary> Description of the item </summary>
        public string Description
        {
            get { return description; }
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
        /// The version of the diag.
        /// </summary>
        public DiagMLVersion Version
        {
            get { return version; }
            set
            {
                // Assigning the same instance would copy it into itself, so that case is skipped
                // entirely.
                if (!ReferenceEquals(version, value))
                {
                    // The handler is detached while values are copied so the copy does not route
                    // through Version_UpdateStateChanged; the item is marked dirty explicitly
                    // instead, then the handler is reattached.
                    version.UpdateStateChanged -= Version_UpdateStateChanged;
                    version.UpdateValuesFrom(value);
                    UpdateRequired = true;
                    version.UpdateStateChanged += Version_UpdateStateChanged;
                }
            }
        }

        /// <summary>
        /// Thumbnail image used for the row item
        /// </summary>
        public string ThumbnailImage
        {
            get { return thumbnailImage; }
            set
            {
                // Unlike the other setters there is no equality check, so every assignment marks
                // the item dirty and raises ThumbnailImageChanged, even with the same path.
                thumbnailImage = value;
                UpdateRequired = true;
                OnThumbnailImageChanged(EventArgs.Empty);
            }
        }

        /// <summary>
        /// Flag indicating if the thumbnail image should be displayed or not
        /// </summary>
        public bool DisplayThumbnail
        {
            get { return displayThumbnail; }
            set
            {
                if (displayThumbnail != value)
                {
                    displayThumbnail = value;
                    UpdateRequired = true;
                    OnDisplayThumbnailChanged(EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Flag indicating if the thumbnail should be a top level component on the thumbnail
        /// </summary>
        public bool UseTopAsThumbnail
        {
            get => useTopAsThumbnail;
            set
            {
                if (useTopAsThumbnail != value) {
                    useTopAsThumbnail = value;
                    UpdateRequired = true;
                }
            }
        }
        
        /// <summary>
        /// Diagnostic file name
        /// </summary>
        public string DiagnosticFile
        {
            get { return diagnosticFile; }
            set
            {
                if (diagnosticFile != value)
                {
                    diagnosticFile = value;
                    UpdateRequired = true;
                    OnDiagnosticFileChanged(EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// ProjectItem_ID of the parent to this item
        /// </summary>
        public int Parent_ID
        {
            get { return parent_ID; }
            set 
            {
                if (parent_ID != value)          
                {
                    parent_ID = value;
                    UpdateRequired = true;
                }
            }
        }

        public string Category
        {
            get { return category; }
            set 
            {
                if (category != value)
                {
                    category = value;
                    UpdateRequired = true;
                }
            }
        }

        public string TestResultsFile
        {
            get { return testResultsFile; }
            set 
            {
                if (testResultsFile != value)
                {
                    testResultsFile = value;
                    UpdateRequired = true;
                }
            }
        }

        public bool PromptForResultsFile
        {
            get { return promptForResultsFile; }
            set 
            {
                if (promptForResultsFile != value)
                {
                    promptForResultsFile = value;
                    UpdateRequired = true;
                }
            }
        }

        /// <summary>
        /// These expose the owned instances; callers change them in place and their change events
        /// mark this item dirty.
        /// </summary>
        public ATEasyCDNConverter ATEasyCDNConverter {  get { return _aTEasyCDNConverter; } }

        public DASHConverter2 DASHConverter2 { get { return _dashConverter2; } }        

        public DependencyMatrixConverterCollection DependencyMatrices { get { return _dependencyMatrixes; } }

        public TRDDefinitionCollection TRDDefinitions { get { return _trdDefinitions; } }

        public RALNERELDiagnosticSpreadsheetOptions RALNERELDiagSheetOptions { get { return _RALNERELDiagSheetOptions; } }

        /// <summary>
        /// Position within the parent collection that this item is sorted to.
        /// </summary>
        public int SortPosition
        {
            get { return sortPosition; }
            set {
                if (sortPosition != value) {
                    sortPosition = value;
                    UpdateRequired = true;
                }
            }
        }

        /// <summary>
        /// Only SetLevel recomputes this; SetParent and the move methods leave it as it was.
        /// </summary>
        private int level = 0;  // indication of the level the item is at in the tree
        /// <summary>
        /// Indication of the level the item is at in the project tree (0 = top)
        /// </summary>
        public int Level
        {
            get { return level; }
        }

        /// <summary> Parent Item for this item. </summary>
        public ProjectItem Parent { get; private set; } = null;

        /// <summary>
        /// Displayed child items.
        /// </summary>
        public ProjectItemCollection SubItems { get; private set; } = new ProjectItemCollection();

        /// <summary>
        /// Create a new project item
        /// </summary>
        public ProjectItem()
        {
            // Every change source shares one handler that just sets UpdateRequired; the version
            // object is not hooked here but in NewProjectItem, Clone, Import and Read.
            SubItems.CollectionChanged += SubItems_CollectionChanged;
            SubItems.UpdateStateChanged += SubItems_CollectionChanged;
            ATEasyCDNConverter.UpdateStateChanged += SubItems_CollectionChanged;
            _dependencyMatrixes.UpdateStateChanged += SubItems_CollectionChanged;
            _trdDefinitions.UpdateStateChanged += SubItems_CollectionChanged;
            _dashConverter2.UpdateStateChanged += SubItems_CollectionChanged;
            _RALNERELDiagSheetOptions.UpdateStateChanged += SubItems_CollectionChanged;
        }

        /// <summary>
        /// Used for all owned objects, not just SubItems; the sender is ignored.
        /// </summary>
        private void SubItems_CollectionChanged(object sender, EventArgs e)
        {
            UpdateRequired = true;
        }

        /// <summary>
        /// Create a new project item
        /// </summary>
        static public ProjectItem NewProjectItem(Int32 id, string name, ProjectItem parent, DiagnosticProject parentProject)
        {
            // Fields are set directly instead of through the setters so the new item starts with
            // UpdateRequired false and raises no events.
            ProjectItem item = new ProjectItem()
            {
                name = name, 
                projectItem_ID = id, 
            };
            // With no parent, parent_ID stays 0 and Level stays 0, which is how top-level items
            // are represented.
            if (parent != null)
            {
                item.parent_ID = parent.projectItem_ID;
                item.Parent = parent;
                item.SetLevel();
            }
            // The date is stamped before the handler is attached on the next line, so stamping it
            // cannot mark the new item dirty.
            item.version.Date = DateTime.Now;
            item.version.UpdateStateChanged += item.Version_UpdateStateChanged;
            item.ParentProject = parentProject;
            return item;
        }

        #region Dispose
        /// <summary>
        /// Diagnostic item has already been disposed (or is in the process of being disposed)
        /// </summary>
        public bool IsDisposed { get { return _isDisposed; } }

        /// <summary>
        /// dispose once to cleanup the project list so the memory is freed.)
        /// </summary>
        private bool _isDisposed = false;
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Runs its cleanup only once; a second call, or a call with disposing false, does nothing.
        /// </summary>
        public void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (!_isDisposed)
                {
                    if (UpdateStateChanged != null)
                    {
                        // The invocation list is a snapshot, so removing handlers while looping
                        // over it is allowed; afterwards this item no longer references any
                        // external subscriber.
                        foreach (EventHandler item in UpdateStateChanged.GetInvocationList().Cast<EventHandler>())
                        {
                            UpdateStateChanged -= item;
                        }
                    }
                    if (ThumbnailImageChanged != null)
                    {
                        foreach (EventHandler item in ThumbnailImageChanged.GetInvocationList().Cast<EventHandler>())
                        {
                            ThumbnailImageChanged -= item;
                        }
                    }
                    if (DisplayThumbnailChanged != null)
                    {
                        foreach (EventHandler item in DisplayThumbnailChanged.GetInvocationList().Cast<EventHandler>())
                        {
                            DisplayThumbnailChanged -= item;
                        }
                    }
                    if (NameChanged != null)
                    {
                        foreach (EventHandler item in NameChanged.GetInvocationList().Cast<EventHandler>())
                        {
                            NameChanged -= item;
                        }
                    }
                    if (DiagnosticFileChanged != null)
                    {
                        foreach (EventHandler item in DiagnosticFileChanged.GetInvocationList().Cast<EventHandler>())
                        {
                            DiagnosticFileChanged -= item;
                        }
                    }
                    // Each owned object is unhooked before disposal so a late change event from it
                    // cannot reach this item.
                    version?.Dispose();
                    if (_aTEasyCDNConverter !=  null)
                    {
                        _aTEasyCDNConverter.UpdateStateChanged -= SubItems_CollectionChanged;
                        _aTEasyCDNConverter.Dispose();
                    }
                    if (_dependencyMatrixes != null)
                    {
                        _dependencyMatrixes.UpdateStateChanged -= SubItems_CollectionChanged;
                        _dependencyMatrixes.Dispose();
                    }
                    if (_trdDefinitions != null)
                    {
                        _trdDefinitions.UpdateStateChanged -= SubItems_CollectionChanged;
                        _trdDefinitions.Dispose();
                    }
                    if (_dashConverter2 != null) 
                    {
                        _dashConverter2.UpdateStateChanged -= SubItems_CollectionChanged;
                        _dashConverter2.Dispose();
                    }
                    if (_RALNERELDiagSheetOptions != null) {
                        _RALNERELDiagSheetOptions.UpdateStateChanged -= SubItems_CollectionChanged;
                        _RALNERELDiagSheetOptions.Dispose();
                    }
                    // After this RootPath and RelativePathFromRoot return empty strings because
                    // ParentProject is null.
                    Parent = null;
                    ParentProject= null;
                    SubItems.Dispose();
                    _isDisposed = true;
                }
            }
        }
        #endregion Dispose

        public override string ToString()
        {
            return name;
        }

        /// <summary>
        /// Called once per child element; returning false tells the caller the element name is not
        /// one this item handles. Fields are assigned directly, so loading neither marks the item
        /// dirty nor raises change events, and missing elements leave the defaults in place.
        /// </summary>
        bool IXmlReader.Import(MlReader reader, String NodeName)
        {
            if (NodeName.Equals("ProjectItem_ID"))
                projectItem_ID = reader.ReadIntNodeValue(NodeName);
            else if (NodeName.Equals("Name"))
                name = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
            else if (NodeName.Equals("SubDirectory"))
                subDirectory = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
            else if (NodeName.Equals("Description"))
                description = reader.ReadTextNodeValueWithWhiteSpace(NodeName) ?? string.Empty;
            else if (NodeName.Equals("Version"))
            {
                // The handler is attached only after the values are read, so loading the version
                // does not mark the item dirty.
                reader.ReadObjectData(version, NodeName);
                version.UpdateStateChanged += Version_UpdateStateChanged;
            }
            else if (NodeName.Equals("ThumbnailImage"))
                thumbnailImage = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
            else if (NodeName.Equals("DisplayThumbnail"))
                displayThumbnail = reader.ReadBooleanNodeValue(NodeName);
            else if (NodeName.Equals("DiagnosticFile"))
                diagnosticFile = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
            else if (NodeName.Equals("Parent_ID"))
                parent_ID = reader.ReadIntNodeValue(NodeName);
            else if (NodeName.Equals("Category"))
                category = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
            else if (NodeName.Equals("TestResultsFile"))
                testResultsFile = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
            else if (NodeName.Equals("PromptForResultsFile"))
                promptForResultsFile = reader.ReadBooleanNodeValue(NodeName);
            else if (NodeName.Equals(ATEasyCDNConverter.ClassName))
                reader.ReadObjectData(ATEasyCDNConverter, NodeName);
            else if (NodeName.Equals("DependencyMatrices"))
                reader.ReadObjectData(DependencyMatrices, NodeName);
            else if (NodeName.Equals("TRDDefinitions"))
                reader.ReadObjectData(TRDDefinitions, NodeName);
            else if (NodeName.Equals(nameof(DASHConverter2)))
                reader.ReadObjectData(_dashConverter2, NodeName);
            else if (NodeName.Equals("RALNERELDiagSheet"))
                reader.ReadObjectData(_RALNERELDiagSheetOptions, NodeName);
            else if (NodeName.Equals("SortPosition"))
                sortPosition = reader.ReadIntNodeValue(NodeName);
            else
                return false;
            return true;
        }

        /// <summary>
        /// Element names here match those recognized by Import. useTopAsThumbnail is not written in
        /// XML; only the binary Write/Read pair carries it.
        /// </summary>
        public void WriteXml(XmlWriter writer, bool workbenchOnly)
        {
            writer.WriteStartElement("ProjectItem");
            writer.WriteElementString("ProjectItem_ID", projectItem_ID.ToString());
            writer.WriteElementString("Name", name);
            writer.WriteElementString("SubDirectory", subDirectory);
            // Blank descriptions and thumbnails are omitted; on import the missing element leaves
            // the field at its empty default.
            if (Description.Trim().Length > 0)
                writer.WriteElementString("Description", description);
            // The item's own dirty flag is passed to the version's writer.
            version?.WriteXml(writer, "Version", this.updateRequired);
            if (ThumbnailImage.Trim().Length > 0)
                writer.WriteElementString("ThumbnailImage", thumbnailImage);
            writer.WriteElementString("DisplayThumbnail", displayThumbnail.ToString());
            writer.WriteElementString("DiagnosticFile", diagnosticFile);
            writer.WriteElementString("Parent_ID", parent_ID.ToString());
            writer.WriteElementString("Category", category);
            writer.WriteElementString("TestResultsFile", testResultsFile);
            writer.WriteElementString("PromptForResultsFile", promptForResultsFile.ToString());
            // ATEasyCDN conversion only used for export functions
            if (!workbenchOnly) ATEasyCDNConverter.WriteXml(writer);
            // Dependency Matrix conversion log only used for export functions
            if (!workbenchOnly) DependencyMatrices.WriteXml(writer);
            if (!workbenchOnly) TRDDefinitions.WriteXml(writer);
            if (!workbenchOnly) _dashConverter2.WriteXml(writer);
            if (!workbenchOnly) _RALNERELDiagSheetOptions.WriteXml(writer);
            writer.WriteElementString("SortPosition", sortPosition.ToString());
            writer.WriteEndElement();
        }

        /// <summary>
        /// Create a copy of the item with a new ID
        /// </summary>
        public ProjectItem Clone(Int32 id, ProjectItem parent)
        {
            // Only the listed fields and the option objects are carried over; subDirectory,
            // useTopAsThumbnail, sortPosition, the DASH converter, ParentProject, SubItems and
            // Level keep their defaults on the copy. The initializer writes fields directly so the
            // clone starts not dirty.
            ProjectItem item = new ProjectItem()
            {
                projectItem_ID = id,
                name = name,
                description = description,
            };
            item.version.UpdateValuesFrom(version);
            // Hooked after UpdateValuesFrom so copying the values does not mark the clone dirty.
            item.version.UpdateStateChanged += item.Version_UpdateStateChanged;
            item.thumbnailImage = thumbnailImage;
            item.displayThumbnail = displayThumbnail;
            item.diagnosticFile = diagnosticFile;
            item.category = category;
            item.testResultsFile = testResultsFile;
            item.promptForResultsFile = promptForResultsFile;
            // A null parent leaves parent_ID at 0, making the clone a top-level item.
            item.Parent = parent;
            if (parent != null)
                item.parent_ID = parent.projectItem_ID;
            item.ATEasyCDNConverter.Update(_aTEasyCDNConverter);
            item.DependencyMatrices.Update(_dependencyMatrixes);
            item.TRDDefinitions.Update(_trdDefinitions);
            item.RALNERELDiagSheetOptions.Update(_RALNERELDiagSheetOptions);
            return item;
        }

        /// <summary> Set the level for the item --- count the number of parents </summary>
        public void SetLevel()
        {
            level = 0;
            ProjectItem item = Parent;
            // The cap of 50 stops the walk on a parent cycle or a very deep chain. Example: an
            // item under A, where A is under top-level B, gets level 2.
            while ((item != null) && (level < 50))
            {
                level += 1;
                item = item.Parent;
            }
        }

        /// <summary>
        /// The order of reads must match Write field for field; category and the converter objects
        /// are not part of this binary record. Fields are assigned directly, so reading raises no
        /// events and does not mark the item dirty.
        /// </summary>
        public void Read(ProjectReader reader)
        {
            reader.ReadInt16();  // file version
            projectItem_ID = reader.ReadInt32();
            name = reader.ReadString();
            subDirectory = reader.ReadString();
            description = reader.ReadString();
            reader.ReadClassData(version);
            // Detaching first keeps the handler from being attached twice when Read runs again on
            // the same item.
            version.UpdateStateChanged -= Version_UpdateStateChanged;
            version.UpdateStateChanged += Version_UpdateStateChanged;
            thumbnailImage = reader.ReadString();
            displayThumbnail = reader.ReadBoolean();
            useTopAsThumbnail = reader.ReadBoolean();
            diagnosticFile = reader.ReadString();
            parent_ID = reader.ReadInt32();
            testResultsFile = reader.ReadString();
            promptForResultsFile = reader.ReadBoolean();
            sortPosition = reader.ReadInt32();
        }

        public int Write(ProjectWriter writer)
        {
            // The writer's Context receives the dirty flag before anything is written, so objects
            // written through it can see it.
            writer.Context = updateRequired;
            int retVal = 0;
            writer.Write(FILEVER);
            writer.Write(projectItem_ID);
            retVal += writer.WriteString(name);
            retVal += writer.WriteString(subDirectory);
            retVal += writer.WriteString(description);
            retVal += writer.WriteObject(version);
            retVal += writer.WriteString(thumbnailImage);
            writer.Write(displayThumbnail);
            writer.Write(useTopAsThumbnail);
            retVal += writer.WriteString(diagnosticFile);
            writer.Write(parent_ID);
            retVal += writer.WriteString(testResultsFile);
            writer.Write(promptForResultsFile);
            writer.Write(sortPosition);
            // The constant terms are the fixed-size fields: 2 for the Int16 file version, 4 each
            // for the ID, parent ID and sort position, and 1 for each of the three booleans, 17
            // bytes in all. Example: if the strings and version report 40 bytes, the result is 57.
            return (2 + 4 + 1 + 1 + 4 + 1 + 4 + retVal);
        }
        public int CompareTo(ProjectItem other)
        {
            // Orders by parent_ID, then by sortPosition, so siblings group together in sort order.
            // Example: two items under parent 3 at positions 1 and 0 compare as 1. A null other
            // sorts first.
            if (other == null) return 1;
            int result = parent_ID.CompareTo(other.parent_ID);
            if (result == 0) result = sortPosition.CompareTo(other.sortPosition);
            return result;
        }
        /// <summary> remove this item from any parent collection.  </summary>
        public void Remove()
        {
            // An item with a parent is taken out of that parent's SubItems and reset to parent_ID
            // 0 and marked dirty; a top-level item is only removed from the project's list, and
            // its fields and dirty flag are left unchanged.
            if (Parent != null)
            {
                Parent.SubItems.Remove(this);
                SetParent(null, true);
            }
            else if (ParentProject != null)
                ParentProject.ProjectItems.Remove(this);

        }

        public void SetParent(ProjectItem item, bool notify)
        {
            // parent_ID is derived from the parent's ID, or set to 0 for top level; Level is not
            // recomputed here.
            Parent = item;
            if (item == null)
                parent_ID = 0;
            else
                parent_ID = Parent?.ProjectItem_ID ?? 1000;
            // With notify false the links change without marking the item dirty.
            if (notify)
            {
                UpdateRequired = true;
            }
        }

        /// <summary> remove this item from any parent collection and add to 
        /// the new parent or the top level sequence if parent == null. </summary>
        public void RemoveAndAdd(ProjectItem parent)
        {
            // Removing first keeps the item from sitting in two collections; SetParent runs last
            // so parent_ID matches the new location and the item is marked dirty. With no parent
            // and no ParentProject the item ends up detached.
            Remove();
            if (parent != null)
                parent.SubItems.Add(this);
            else
                ParentProject?.ProjectItems.Add(this);
            SetParent(parent, true);
        }

        /// <summary> remove this item from any parent collection and insert into 
        /// the new parent or the top level sequence if parent == null. </summary>
        public void RemoveAndInsert(ProjectItem parent, int index)
        {
            // The index applies to the target collection after this item has left its old one,
            // which matters when moving within the same list.
            Remove();
            if (parent != null)
                parent.SubItems.Insert(index, this);
            else
                ParentProject?.ProjectItems.Insert(index, this);
            SetParent(parent, true);
        }

        /// <summary>
        /// Modify path names (for thumbnail, subdirectory, etc) for save as
        /// </summary>
        public void RenameRoot(string srcPath, string newPath)
        {
            // Plain substring replacement of every occurrence, applied recursively through
            // SubItems. Fields are written directly, so no dirty flag or change event is raised
            // here.
            thumbnailImage = thumbnailImage.Replace(srcPath, newPath);
            testResultsFile = testResultsFile.Replace(srcPath, newPath);
            subDirectory = subDirectory.Replace(srcPath, newPath);
            diagnosticFile = diagnosticFile.Replace(srcPath, newPath);
            SubItems.RenameRoot(srcPath, newPath);
        }

        /// <summary> Add this diagnostic to the component library </summary>
        public WorkbenchDiagnostic AddDiagnostic(ProjectData design, string publishLoc, string subDirectory, Window owner)
        {
            // A null design returns null before anything on disk or in this item changes.
            if (design == null) return null;
            // Assigned to the field, bypassing the setter; the later DiagnosticFile and
            // ThumbnailImage assignments go through setters and mark the item dirty.
            this.subDirectory = subDirectory;
            string dirPath = Path.Combine(RootPath, subDirectory);
            if (!Directory.Exists(dirPath))
                Directory.CreateDirectory(dirPath);
            WorkbenchDiagnostic diag = new WorkbenchDiagnostic(true)
            {
                Guid = Guid.NewGuid(),
                Name = Name,
                RootPath = RootPath,
                Design = design,
                ParentItem = this
            };
            // first add the design (.pd)
            diag.DesignFile = Path.Combine(this.subDirectory, RelativePathFromRoot(Path.GetFileNameWithoutExtension(diag.Design.Filename) + ".pd"));
            string fullyPath = Path.Combine(RootPath, diag.DesignFile);
            design.Filename = fullyPath;
            // A save failure is reported and swallowed, so the workbench file below is still
            // created even if the .pd was not written.
            try
            {
                design.Save(fullyPath, false, true, null);
            }
            catch (Exception ex)
            {
                ErrorMessages.ErrorMessage(ex, "Error Saving Design");
            }
            // add publishing info
            diag.WebPublishOptions.PublishLoc = Path.Combine(RootPath, publishLoc);
            diag.WebPublishOptions.ProjectName = design.ProjectName;
            // The data and HTML outputs share the design file's base name.
            diag.WebPublishOptions.DataFilename = diag.WebPublishOptions.HtmlFilename = Path.GetFileNameWithoutExtension(diag.DesignFile);
            // add the workbench diagnostic (.wdml)
            string workbenchDocPath = Path.Combine(RootPath, Path.Combine(this.subDirectory, Path.GetFileNameWithoutExtension(diag.DesignFile) + ".wdml"));
            diag.Filename = workbenchDocPath;
            DiagnosticFile = RelativePathFromRoot(workbenchDocPath);

            diag.BuildThumbnailFromTop();

            // The thumbnail is built first so the item's ThumbnailImage can copy the path the
            // diagnostic produced.
            ThumbnailImage = diag.Thumbnail_Image;

            // add any fault codes that are referenced in any primary or secondary procedures
            if (design.FirstStrategy != null)
            {
                // The fault-code reference is added only when the first strategy has at least one
                // secondary procedure.
                if (design.FirstStrategy.SecondaryProcedures.Count > 0)
                {
                    var FaultCodes = new EVRALIX.Project.Tests.Results.ProcedureEntryReference() { Name = "Fault Codes For Secondary Procedures" };
                    diag.TestResultsConfiguration.TestResultsReferences.Add(FaultCodes);
                }
            }

            // Add the default view changes for the diagnostic creation; views selected in document properties - default views
            diag.Startup.Mode = Workbench.Configuration.OperatingMode.Custom;
            // The new diagnostic opens in custom mode with two panels. Guided troubleshooting is
            // docked in the left column and the suspect list in the Document location.
            var defaultView = PanelType.GuidedTroubleShooting;
            diag.DefaultViews.Add(new PanelLayout(defaultView.ToString(), 0, 0, DefaultViewType.PanelView, defaultView, 0, DockLocation.Left, true, 0.5, true, false));
            defaultView = PanelType.SuspectList;
            diag.DefaultViews.Add(new PanelLayout(defaultView.ToString(), 0, 0, DefaultViewType.PanelView, defaultView, 0, DockLocation.Document, true, 0.5, true, false));

            // The workbench file is written last, after the design, publishing, thumbnail,
            // references and default views are all set.
            diag.SaveXML(workbenchDocPath, false, true, owner);
            return diag;
        }

        /// <summary>
        /// string that has the full path to the project folder.
        /// </summary>
        public string RootPath
        {
            // With no project this is empty, and Path.Combine calls built on it yield relative
            // paths that resolve against the process's working directory.
            get { return ParentProject?.RootPath ?? string.Empty; }
        }
        public string FullPath
        {
            get 
            {
                // Prepends each ancestor's SubDirectory walking upward. Example: own "C", parent
                // "B", grandparent "A" gives A, B, C joined with the platform separator. A rooted
                // SubDirectory discards everything before it, as Path.Combine does.
                string result = subDirectory;
                for (ProjectItem item = Parent; item != null; item = item.Parent)
                    result = Path.Combine(item.SubDirectory, result);
                return result;
            }
        }
        public string FullParentPath
        {
            get
            {
                // Same walk as FullPath but without this item's own SubDirectory; a top-level item
                // gets an empty string.
                string result = "";
                for (ProjectItem item = Parent; item != null; item = item.Parent)
                    result = Path.Combine(item.SubDirectory, result);
                return result;
            }
        }

        /// <summary>
        /// Uses only this item's own SubDirectory, not its ancestors', unlike FullPath.
        /// </summary>
        public string FullSubdirectoryPath { get { return Path.Combine(RootPath, subDirectory); } }

        public DiagnosticProject ParentProject { get; set; }

        /// <summary>
        /// Convert a full path to a path relative to the RootPath.
        /// </summary>
        public string RelativePathFromRoot(string path)
        {
            // Returns an empty string when no project is attached.
            return ParentProject?.RelativePathFromRoot(path) ?? string.Empty;
        }

        // This is to detect for changes in diagnostic items so that a full save is required when saving the project...
        private bool updateRequired = false;
        public bool UpdateRequired
        {
            get => updateRequired;
            set
            {
                // The event fires only on a transition, so repeated true assignments from many
                // sources raise it once.
                if (updateRequired != value)
                {
                    updateRequired = value;
                    OnUpdateStateChanged(EventArgs.Empty);
                }
            }
        }

        public void ResetUpdateRequired()
        {
            // The field is written directly, so no UpdateStateChanged event fires on reset; only
            // the version is reset along with it, not SubItems or the converter objects.
            updateRequired = false;
            version.ResetUpdateRequired();
        }

        private void Version_UpdateStateChanged(object sender, EventArgs e)
        {
            // Only a dirty version propagates; a version going clean never clears the item's flag.
            if (version.UpdateRequired)
                UpdateRequired = true;
        }
        public void MoveFilesToSubdirectory(string newDirectory, WorkbenchDiagnostic diagnostic, Window owner)
        {
            // Nothing is moved when there is no diagnostic or the target directory is the current
            // one.
            if (diagnostic == null)
                return;
            if (SubDirectory.Equals(newDirectory))
                return;
            FileUtil.CreateDirectoryForFileAsNeeded(Path.Combine(RootPath, newDirectory));
            // Reset so each move asks about collisions until the user picks overwrite-all.
            overwriteAll = false;
            DiagnosticFile = MoveRelativeFileAsNeeded(DiagnosticFile, newDirectory, RootPath, owner);
            // The diagnostic's absolute file name is updated right after its file moves so the
            // final SaveXML writes to the new location.
            diagnostic.Filename = Path.Combine(RootPath, DiagnosticFile);
            diagnostic.DesignFile = MoveRelativeFileAsNeeded(diagnostic.DesignFile, newDirectory, RootPath, owner);
            thumbnailImage = diagnostic.Thumbnail_Image = MoveRelativeFileAsNeeded(diagnostic.Thumbnail_Image, newDirectory, RootPath, owner);
            foreach (ProjectView view in diagnostic.Views)
            {
                view.ViewFilename = MoveRelativeFileAsNeeded(view.ViewFilename, newDirectory, RootPath, owner);
                foreach (OverlayReference overlay in view.OverlayReferenceList)
                {
                    overlay.Filename = MoveRelativeFileAsNeeded(overlay.Filename, newDirectory, RootPath, owner);
                }
            }
            foreach (var item in diagnostic.References)
            {
                // Linked references point elsewhere and are left in place; only embedded reference
                // files are moved.
                if (!item.IsLink)
                    item.Filename = MoveRelativeFileAsNeeded(item.Filename, newDirectory, RootPath, owner);
            }
            // Updated only after every move, because MoveRelativeFileAsNeeded decides what to move
            // by comparing against the current subDirectory; setting it earlier would leave all
            // files behind.
            SubDirectory = newDirectory;
            diagnostic.SaveXML(false, true, owner);
        }
        /// <summary>
        /// Starts true; MoveFilesToSubdirectory sets it false before each move so the prompt is
        /// shown.
        /// </summary>
        private bool overwriteAll = true;       // flag used to store a choice to overwrite for all files so dialog isn't displayed for each file.
        private string MoveRelativeFileAsNeeded(string filename, string newDirectory, string rootPath, Window window)
        {
            // Files outside the current subdirectory are returned unchanged and not moved.
            if (!Path.Combine(rootPath, filename).StartsWith(Path.Combine(rootPath, subDirectory)))
                return filename;
            string srcFile = Path.Combine(rootPath, filename);
            string destFile = Path.Combine(Path.Combine(rootPath, newDirectory), Path.GetFileName(filename));
            // Only the file name is kept, so nested folders are flattened. Example: root "C:\P",
            // new directory "D2", file "D1\a.pd" gives destination "C:\P\D2\a.pd" and result
            // "D2\a.pd".
            string result = destFile.Substring(rootPath.Length).TrimStart('\\');

            // A missing source file is not an error; the new relative path is still returned.
            if (File.Exists(srcFile))
            {
                bool copy = true;
                if (File.Exists(destFile))
                {
                    // No keeps the existing destination and leaves the source where it is; All
                    // overwrites this file and every later collision without asking; any other
                    // answer overwrites this one file.
                    if (overwriteAll == false)
                    {
                        EVRALIX.Views.OverwritePrompt cfm = new EVRALIX.Views.OverwritePrompt(destFile);
                        cfm.ShowDialog(window);
                        if (cfm.Results == EVRALIX.Views.OverwritePrompt.Overwrite.No)
                            copy = false;
                        else if (cfm.Results == EVRALIX.Views.OverwritePrompt.Overwrite.All)
                            overwriteAll = true;
                    }
                    if (copy)
                        File.Delete(destFile);
                }
                if (copy)
                    File.Move(srcFile, destFile);
            }
            // A companion file with "BAK" appended to the full name moves too, and any existing
            // destination copy of it is overwritten without a prompt.
            srcFile += "BAK";
            destFile += "BAK";
            if (File.Exists(srcFile))
            {
                if (File.Exists(destFile))
                    File.Delete(destFile);
                File.Move(srcFile, destFile);
            }
            return result;
        }
        public string ResolvedFilename(string filename)
        {
            // Returns the root-based path when that file exists, otherwise the argument unchanged.
            string fullpath = Path.Combine(RootPath, filename);
            if (File.Exists(fullpath)) return fullpath;
            return filename;
        }
    }
}
