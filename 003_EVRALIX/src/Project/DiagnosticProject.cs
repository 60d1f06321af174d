/*
 * Holds one diagnostic project: its identity, descriptive fields, publisher, item and
 * file-property collections, banners, script and configurations. It saves and loads the project in
 * a binary form (Read/Write) and an XML form (WriteXml, plus the Import hooks the MlReader calls).
 * Member objects raise UpdateStateChanged or CollectionChanged, and MemberChanged turns those
 * events into the project-wide UpdateRequired flag. The loading flag gates that flag: it starts
 * true and is cleared only by Read or by the XML post-processing step, so edits made while data
 * streams in are not counted as unsaved changes. Each save writes a sibling ".wbc" workbench
 * configuration file, and each XML load reads it back.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using System.Xml;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Layout;
using Avalonia.Media;
using Avalonia.Styling;

using EVRALIX.Views;
using EVRALIX.Serialization;
using EVRALIX.Settings;
using EVRALIX.Xml;
using EVRALIX.Utility;
using EVRALIX.Project.Events;
using EVRALIX.Project.Scripting;
using EVRALIX.Project.Banners;
using EVRALIX.Project.Publishing;
using EVRALIX.Workbench.Configuration;

namespace EVRALIX.Project
{
    public sealed class DiagnosticProject : IDSISerializer, IXmlReader, IXmlReaderPreProcess,
                                                    IXmlReaderPostProcessing, IDisposable
    {
        private int project_ID;
        /// <summary>
        /// Starts as a fresh random Guid. If an XML file has no Guid element, this value is kept,
        /// and LoadXML re-saves the file so the value is persisted.
        /// </summary>
        private Guid guid = Guid.NewGuid();
        private string name = string.Empty;
        private string description = string.Empty;
        private ProjectVersion version;
        private readonly ProjectDatabase databaseConfiguration = new ProjectDatabase();
        private string thumbnailImage = string.Empty;
        private Publisher publisher = new Publisher();
        private readonly ProjectItemCollection projectItems = new ProjectItemCollection();
        private readonly FilePropertiesCollection fileProperties = new FilePropertiesCollection();
        private bool excludeThumbnail = false;
        private bool excludeLogo = false;
        private ProjectBanner topBanner   = new ProjectBanner(BannerPosition.Top, 12);
        private ProjectBanner bottomBanner = new ProjectBanner(BannerPosition.Bottom, 10);
        private readonly RtfProjectMenuBanner wb5_TopBanner = new RtfProjectMenuBanner();
        private readonly RtfProjectMenuBanner wb5_BottomBanner = new RtfProjectMenuBanner();
        /// <summary>
        /// Full path of the project file. Save, SaveXML, RenameRoot and the XML reader's
        /// InitializeReader all set it, and the ".wbc" configuration path is derived from it.
        /// </summary>
        private string filename;
        /// <summary>
        /// Starts true, so UpdateRequired ignores every assignment on a newly constructed project
        /// until Read or ReaderPostProcessing clears it.
        /// </summary>
        private bool loading = true;
        /// <summary>
        /// Next value GetNextProjectItemID hands out. Both formats save it, so IDs keep increasing
        /// across reloads.
        /// </summary>
        private int nextItemID = 1;
        /// <summary>
        /// Number of recent-file slots (ProjectFile1..ProjectFile4) that AdjustRecentFileList
        /// shifts.
        /// </summary>
        private const int RecentFileCount = 4;
        /// <summary>
        /// Set only by Import when a Guid element is read. The XML load methods check it to decide
        /// whether to re-save the file.
        /// </summary>
        private bool foundGuid;

        /// <summary>
        /// Get or sets the Project ID (in the database)
        /// </summary>
        public int Project_ID
        {
            get => project_ID;
            set
            {
                // Like the other setters here, this compares first so that assigning the current
                // value raises nothing. A real change sets UpdateRequired, which has no effect
                // while loading is true.
                if(project_ID != value)
                {
                    project_ID = value;
                    UpdateRequired = true;
                }
            }
        }

        /// <summary>
        /// Gets or sets the project guid
        /// </summary>
        public Guid Guid
        {
            get => guid;
            set
            {
                if (guid == value)
                    return;

                guid = value;
                UpdateRequired = true;
            }
        }

        /// <summary>
        /// Gets or sets the project name
        /// </summary>
        public string Name
        {
            get => name;
            set
            {
                if (name != value)
                {
                    name = value;
                    UpdateRequired = true;
                    // Raised after UpdateRequired, so handlers already see the project marked as
                    // changed.
                    OnProjectNameChanged(new ProjectNameChangedArgs(value));
                }
            }
        }

        /// <summary>
        /// Gets or sets the project description
        /// </summary>
        public string Description
        {
            get => description;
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
        /// Gets or sets the version object for the project
        /// </summary>
        public ProjectVersion Version
        {
            get => version;
            set
            {
                if(version != value)
                {
                    // Moves the MemberChanged subscription from the old version object to the new
                    // one. Otherwise a replaced version would keep flagging this project, and the
                    // new one would not.
                    if(version != null)
                        version.UpdateStateChanged -= MemberChanged;
                    version = value;
                    if(version != null)
                        version.UpdateStateChanged += MemberChanged;
                    UpdateRequired = true;
                }
            }
        }

        /// <summary>
        /// Gets or sets the project thumbnail image
        /// </summary>
        public string ThumbnailImage
        {
            get => thumbnailImage;
            set
            {
                if (thumbnailImage != value)
                {
                    thumbnailImage = value;
                    UpdateRequired = true;
                }
            }
        }

        /// <summary>
        /// Gets or sets the project Publisher information object
        /// </summary>
        public Publisher Publisher
        {
            get => publisher;
            set
            {
                if(publisher != value)
                {
                    // Same hand-over as Version: detach from the outgoing publisher, then attach
                    // to the incoming one. A null publisher is allowed here.
                    if (publisher != null)
                        publisher.UpdateStateChanged -= MemberChanged;
                    publisher = value;
                    UpdateRequired = true;
                    if (publisher != null)
                        publisher.UpdateStateChanged += MemberChanged;
                }
            }
        }

        /// <summary>
        /// Gets the project item collection
        /// </summary>
        public ProjectItemCollection ProjectItems => projectItems;

        /// <summary>
        /// Gets the file properties collection
        /// </summary>
        public FilePropertiesCollection FileProperties => fileProperties;

        /// <summary>
        /// Indicates whether the thumbnail image should be excluded when 
        /// publishing the project
        /// </summary>
        public bool ExcludeThumbnail
        {
            get => excludeThumbnail;
            set
            {
                if (excludeThumbnail != value)
                {
                    excludeThumbnail = value;
                    UpdateRequired = true;
                }
            }
        }

        /// <summary>
        /// Indicates whether the Logo should be excluded when 
        /// publishing the project
        /// </summary>
        public bool ExcludeLogo
        {
            get => excludeLogo;
            set
            {
                if (excludeLogo != value)
                {
                    excludeLogo = value;
                    UpdateRequired = true;
                }
            }
        }

        /// <summary>
        /// Gets or sets the top banner configuration
        /// </summary>
        public ProjectBanner TopBanner
        {
            get => topBanner;
            set
            {
                if(topBanner != value)
                {
                    topBanner = value;
                    UpdateRequired = true;
                }
            }
        }

        /// <summary>
        /// Gets or sets the bottom banner configuration
        /// </summary>
        public ProjectBanner BottomBanner
        {
            get => bottomBanner;
            set
            {
                if (bottomBanner != value)
                {
                    bottomBanner = value;
                    UpdateRequired = true;
                }
            }
        }

        /// <summary>
        /// Gets or set the project top banner
        /// </summary>
        public RtfProjectMenuBanner WB5_TopBanner
        {
            get => wb5_TopBanner;
            set
            {
                if (wb5_TopBanner == value)
                    return;

                // The backing field is readonly, so the incoming banner's content is copied into
                // the existing instance. That keeps the MemberChanged subscription made in
                // SetupEvents attached.
                wb5_TopBanner.UpdateFromBanner(value);
                UpdateRequired = true;
            }
        }

        /// <summary>
        /// Gets or set the project bottom banner
        /// </summary>
        public RtfProjectMenuBanner WB5_BottomBanner
        {
            get => wb5_BottomBanner;
            set
            {
                if (wb5_BottomBanner == value)
                    return;

                wb5_BottomBanner.UpdateFromBanner(value);
                UpdateRequired = true;
            }
        }

        /// <summary>
        /// Gets or sets the filename for the database
        /// </summary>
        public string Filename
        {
            // Plain setter: changing the path does not set UpdateRequired.
            get => filename;
            set => filename = value;
        }

        /// <summary>
        /// Gets the path for the root (EVRALIX) folder
        /// </summary>
        public string? RootPath { get; set; }

        /// <summary>
        /// Attempts to rename the root folder and updates the
        /// ProjectItem FilenameReferences. If a name change is required,
        /// it is recommended that the name change occur when the project
        /// is created.
        /// </summary>
        /// <param name="newPath">The full path name with the new folder name. The actual name of the root folder is ignored</param>
        /// <returns>false if the rename failed, true if the operation was successful</returns>
        public bool RenameRoot(string newPath)
        {
            bool retVal = false;
            try
            {
                // A null RootPath throws here and is reported by the catch below like any other
                // failure. Example: RootPath "C:\Old", Filename "C:\Old\p.dpml", newPath "C:\New"
                // gives Filename "C:\New\p.dpml". Only the file-name part of Filename is kept, so
                // a Filename in a subfolder of the root ends up directly under newPath.
                string oldPath = RootPath ?? throw new InvalidOperationException("RootPath is not set.");

                // Rename the actual folder
                Directory.Move(oldPath, newPath);

                // Update the Filename property
                Filename = Path.Combine(newPath, Path.GetFileName(Filename));

                // Update the RootPath property
                RootPath = newPath;

                // Update all ProjectItems
                projectItems.RenameRoot(oldPath, newPath);
                // Both collections are told the old and new root so they can rewrite their stored
                // paths. This runs only after the folder move has succeeded.
                fileProperties.RenameRoot(oldPath, newPath);

                retVal = true;
            }
            catch (Exception e)
            {
                // Any exception (folder move, path building or a collection update) is shown to
                // the user, and false is returned.
                ErrorMessages.ErrorMessage(e.Message, "Directory Rename Error");
            }

            return retVal;
        }

        /// <summary>
        /// Returns the relative path from the root (EVRALIX) folder
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public string RelativePathFromRoot(string path)
        {
            string retVal;
            string? root = RootPath;

            // Example: root "C:\P" and path "C:\P\items\a.xml" give "items\a.xml", with the
            // leading backslash trimmed. A path outside the root, or a null root, is returned
            // unchanged.
            if (root != null && path.StartsWith(root))
            {
                retVal = path[root.Length..].TrimStart('\\');
            }
            else
            {
                retVal = path;
            }
            return retVal;
        }

        /// <summary>
        /// Keeps track of the selected project item
        /// </summary>
        private ProjectItem selectedProjectItem;
        public event EventHandler SelectedDiagnosticChanged;

        private void OnSelectedDiagnosticChanged(EventArgs e)
        {
            SelectedDiagnosticChanged?.Invoke(this, e);
        }

        public event SelectedProjectItemChangedHandler SelectedProjectItemChanged;

        private void OnSelectedProjectItemChanged(SelectedProjectItemChangedArgs e)
        {
            SelectedProjectItemChanged?.Invoke(this, e);
        }

        /// <summary>
        /// Gets or sets the currently selected project item
        /// </summary>
        public ProjectItem SelectedProjectItem
        {
            get => selectedProjectItem;
            set
            {
                // Selection, diagnostic and view changes only raise their events. They do not set
                // UpdateRequired, because they are not part of the saved data.
                if (selectedProjectItem != value)
                {
                    selectedProjectItem = value;
                    OnSelectedProjectItemChanged(new SelectedProjectItemChangedArgs(value));
                }
            }
        }

        /// <summary>
        /// Keeps track of the selected Diagnostic Item
        /// </summary>
        private Workbench.WorkbenchDiagnostic selectedDiagnostic;
        public Workbench.WorkbenchDiagnostic SelectedDiagnostic
        {
            get => selectedDiagnostic;
            set
            {
                if (selectedDiagnostic != value)
                {
                    selectedDiagnostic = value;
                    OnSelectedDiagnosticChanged(EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Keeps track of workbench display updates
        /// </summary>
        private Workbench.WorkbenchView workbenchView;
        public event Workbench.WorkbenchViewChangedHandler WorkbenchViewChanged;

        private void OnWorkbenchViewChanged(Workbench.WorkbenchViewChangedArgs e)
        {
            WorkbenchViewChanged?.Invoke(this, e);
        }

        /// <summary>
        /// Gets or sets the workbench view
        /// </summary>
        public Workbench.WorkbenchView WorkbenchView
        {
            get => workbenchView;
            set
            {
                if (workbenchView != value)
                {
                    workbenchView = value;
                    OnWorkbenchViewChanged(new Workbench.WorkbenchViewChangedArgs(value));
                }
            }
        }

        /// <summary>
        /// Gets the Workbench configuration
        /// </summary>
        public Workbench.Configuration.WorkbenchConfiguration Configuration => configuration;

        /// <summary>
        /// We have two levels of configuration. The higher level one corresponds
        /// to EVRALIX publisher seetings and overrides the lower level
        /// </summary>
        private WorkbenchConfiguration configuration;

        /// <summary>
        /// Gets the Project-Level Database Configuration
        /// </summary>
        public ProjectDatabase DatabaseConfiguration => databaseConfiguration;

        /// <summary>
        /// Keeps track of whether changed have been made so that we know 
        /// when we want to save the project
        /// </summary>
        private bool updateRequired = false;

        // This is called from workbench to check if the Project needs to be
        // saved
        public event EventHandler UpdateStateChanged;

        private void OnUpdateStateChanged(EventArgs e)
        {
            UpdateStateChanged?.Invoke(this, e);
        }

        public bool UpdateRequired
        {
            get => updateRequired; 

            // Setting false also raises UpdateStateChanged, so listeners learn when the project
            // counts as saved. While loading is true, neither the field nor the event changes.
            set
            {
                if (!loading)
                {
                    updateRequired = value;
                    OnUpdateStateChanged(EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Resets the update required flag
        /// </summary>
        public void ResetUpdateRequired()
        {
            // Clears the flags on the project, the item collection, the publisher and the version.
            // It writes the field directly, so UpdateStateChanged is not raised.
            updateRequired = false;
            int n = projectItems.Count;
            while (--n >= 0)
                projectItems.ResetUpdateRequired();
            publisher.ResetUpdateRequired();

            if (version != null)
                version.ResetUpdateRequired();
        }

        /// <summary>
        /// Gets the next project item ID for the project
        /// </summary>
        /// <returns></returns>
        public int GetNextProjectItemID()
        {
            // Returns the current value and then advances it. With nextItemID at 1, the first call
            // returns 1 and the second returns 2.
            int retVal = nextItemID;
            nextItemID++;
            return retVal;
        }

        /// <summary>
        /// Gets the project script object
        /// </summary>
        public Script Script { get; private set; }

        /// <summary>
        /// Gets the project text encoding
        /// </summary>
        public string TextEncoding { get; set; } = "utf-8";

        public event ProjectNameChangedHandler ProjectNameChanged;

        private void OnProjectNameChanged(ProjectNameChangedArgs e)
        {
            ProjectNameChanged?.Invoke(this, e);
        }

        public DiagnosticProject()
        {
            filename = string.Empty;
            updateRequired = false;
            Script = new Script();
            // The project-level configuration is tagged "DiagnosticProject". ReaderPostProcessing
            // applies the same tag when it replaces this object with one loaded from a ".wbc"
            // file.
            configuration = new WorkbenchConfiguration() {ConfigurationLevel = "DiagnosticProject" };

            databaseConfiguration = new ProjectDatabase();
            // Must run after Script and configuration are assigned, because SetupEvents subscribes
            // to both.
            SetupEvents();
        }

        /// <summary>
        /// Wires every member's change events to this project's update flag. Item changes go
        /// through ProjectItems_UpdateStateChanged, which only propagates a true flag.
        /// </summary>
        private void SetupEvents()
        {
            Publisher.UpdateStateChanged += MemberChanged;
            projectItems.CollectionChanged += MemberChanged;
            projectItems.UpdateStateChanged += ProjectItems_UpdateStateChanged;
            fileProperties.CollectionChanged += MemberChanged;
            fileProperties.UpdateStateChanged += MemberChanged;
            topBanner.UpdateStateChanged += MemberChanged;
            bottomBanner.UpdateStateChanged += MemberChanged;

            if(wb5_TopBanner != null)
                wb5_TopBanner.UpdateStateChanged += MemberChanged;

            if (wb5_BottomBanner != null)
                wb5_BottomBanner.UpdateStateChanged += MemberChanged;

            Script.UpdateStateChanged += MemberChanged;
            configuration.UpdateStateChanged += MemberChanged;
            databaseConfiguration.UpdateStateChanged += MemberChanged;
        }

        /// <summary>
        /// The exact mirror of SetupEvents: it removes every handler that SetupEvents adds.
        /// </summary>
        private void ClearEvents()
        {
            Publisher.UpdateStateChanged -= MemberChanged;
            projectItems.CollectionChanged -= MemberChanged;
            projectItems.UpdateStateChanged -= ProjectItems_UpdateStateChanged;
            fileProperties.CollectionChanged -= MemberChanged;
            fileProperties.UpdateStateChanged -= MemberChanged;
            topBanner.UpdateStateChanged -= MemberChanged;
            bottomBanner.UpdateStateChanged -= MemberChanged;

            if (wb5_TopBanner != null)
                wb5_TopBanner.UpdateStateChanged -= MemberChanged;

            if (wb5_BottomBanner != null)
                wb5_BottomBanner.UpdateStateChanged -= MemberChanged;

            Script.UpdateStateChanged -= MemberChanged;
            configuration.UpdateStateChanged -= MemberChanged;
            databaseConfiguration.UpdateStateChanged -= MemberChanged;
        }

        private void ProjectItems_UpdateStateChanged(object sender, EventArgs e)
        {
            // Propagates only a raised flag. When an item resets its own flag, the project stays
            // marked until ResetUpdateRequired or a successful SaveXML.
            if (projectItems.UpdateRequired)
                UpdateRequired = true;
        }

        /// <summary>
        /// Shared handler for member change events: any change marks the project as needing a save,
        /// subject to the loading gate.
        /// </summary>
        private void MemberChanged(object sender, EventArgs e) => UpdateRequired = true;

        #region IDisposable Support

        private bool disposedValue = false;

        /// <summary>
        /// Gets a value indicating whether the Diagnostic Project has
        /// been disposed
        /// </summary>
        public bool IsDisposed => disposedValue;

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        public void Dispose(bool disposing)
        {
            // disposedValue makes repeated calls harmless, because the release work runs once.
            if (!disposedValue)
            {
                if (disposing)
                {
                    // Dropping all subscribers keeps views that listened to this project from
                    // being held by it after disposal.
                    SelectedDiagnosticChanged = null;
                    SelectedProjectItemChanged = null;
                    WorkbenchViewChanged = null;
                    UpdateStateChanged = null;
                    ProjectNameChanged = null;
                    version?.Dispose();

                    if(publisher != null)
                    {
                        publisher.UpdateStateChanged -= MemberChanged;
                        publisher.Dispose();
                    }
                    Script.UpdateStateChanged -= MemberChanged;
                    configuration.UpdateStateChanged -= MemberChanged;
                    projectItems.Dispose();
                    fileProperties.Dispose();
                    Script.Dispose();
                    Configuration.Dispose();
                    databaseConfiguration?.Dispose();

                    if (topBanner != null)
                    {
                        topBanner.UpdateStateChanged -= MemberChanged;
                        topBanner.Dispose();
                    }

                    if (bottomBanner != null)
                    {
                        bottomBanner.UpdateStateChanged -= MemberChanged;
                        bottomBanner.Dispose();
                    }

                    if (wb5_TopBanner != null)
                    {
                        wb5_TopBanner.UpdateStateChanged -= MemberChanged;
                        wb5_TopBanner.Dispose();
                    }

                    if (wb5_BottomBanner != null)
                    {
                        wb5_BottomBanner.UpdateStateChanged -= MemberChanged;
                        wb5_BottomBanner.Dispose();
                    }
                }
                disposedValue = true;
            }
        }

        #endregion

        /// <summary>
        /// Only the workbench view subscribers are dropped; the other events stay wired.
        /// </summary>
        public void UnHookWorkbenchEvents() => WorkbenchViewChanged = null;

        /// <summary>
        /// The field order must match Write exactly, because the stream has no field names. The
        /// leading Int16 file version decides whether the two WB5 banners follow, so older files
        /// stop after the bottom banner.
        /// </summary>
        public void Read(ProjectReader reader)
        {
            // Most values are assigned straight to fields during the read. Setting loading here
            // also silences the change events raised by Version and Publisher while they are read.
            loading = true;
            short fileVer = reader.ReadInt16();
            project_ID = reader.ReadInt32();
            // A missing byte array becomes an empty one. Constructing a Guid from anything but 16
            // bytes throws, and that exception leaves Read.
            guid = new Guid(reader.ReadByteArray() ?? Array.Empty<byte>());
            name = reader.ReadString();
            description = reader.ReadString();
            // Assigned through the property, so the MemberChanged subscription moves to the newly
            // read version object.
            Version = reader.ReadObject<ProjectVersion>();
            thumbnailImage = reader.ReadString();
            reader.ReadClassData(Publisher);
            projectItems.Read(reader);
            nextItemID = reader.ReadInt32();
            excludeThumbnail = reader.ReadBoolean();
            excludeLogo = reader.ReadBoolean();
            // The handler is detached while the script reads its own data and is reattached
            // afterwards, so the read itself is not reported as a member change.
            Script.UpdateStateChanged -= MemberChanged;
            reader.ReadClassData(Script);
            Script.UpdateStateChanged += MemberChanged;
            // Cleared before the remaining members are read. From this point, change events raised
            // by SetParentProjects and by the database and banner reads do set UpdateRequired.
            loading = false;
            projectItems.SetParentProjects(this, null, true);
            reader.ReadClassData(databaseConfiguration);
            reader.ReadClassData(topBanner);
            reader.ReadClassData(bottomBanner);
            // FILEVER is 102, so files written by this class always include the WB5 banners.
            if (fileVer >= 102)
            {
                reader.ReadClassData(wb5_TopBanner);
                reader.ReadClassData(wb5_BottomBanner);
            }
        }

        /// <summary>
        /// Writes the same sequence that Read consumes, starting with FILEVER. The returned total
        /// adds the lengths reported by the string, object and collection writes to a constant 10.
        /// </summary>
        public int Write(ProjectWriter writer)
        {
            writer.Write(FILEVER);
            writer.Write(project_ID);
            writer.WriteBytes(Guid.ToByteArray());
            int len = writer.WriteString(name);
            len += writer.WriteString(description);
            len += writer.WriteObject(version);
            len += writer.WriteString(thumbnailImage);
            len += writer.WriteObject(publisher);
            len += projectItems.Write(writer);
            writer.Write(nextItemID);
            writer.Write(excludeThumbnail);
            writer.Write(excludeLogo);
            len += writer.WriteObject(Script);
            len += writer.WriteObject(databaseConfiguration);
            len += writer.WriteObject(topBanner);
            len += writer.WriteObject(bottomBanner);
            len += writer.WriteObject(wb5_TopBanner);
            len += writer.WriteObject(wb5_BottomBanner);
            return len + 10;
        }

        public override string ToString() => "Diagnostic Project: " + name;

        /// <summary>
        /// Both overloads only set Filename and then delegate to the main Save. The URI overload
        /// uses its local path.
        /// </summary>
        public void Save(string Filename, bool OverwritePrompt, bool SaveBackup, Window owner)
        {
            this.Filename     = Filename;
            Save(OverwritePrompt, SaveBackup, owner);
        }

        public void Save(Uri URI, bool OverwritePrompt, bool SaveBackup, Window owner)
        {
            Filename     = URI.LocalPath;
            Save(OverwritePrompt, SaveBackup, owner);
        }

        /// <summary>
        /// Attempts to save the project file for the current filename
        /// </summary>
        public async void Save(bool overwritePrompt, bool saveBackup, Window owner)
        {
            // Rejects the path before any dialog is shown or any file is touched.
            if (!FileUtil.IsValidWindowsPath(Filename))
            {
                ErrorMessages.ErrorMessage("Invalid URI " + Filename,"Error - Invalid URI");
                return;
            }

            // Ask to overwrite file
            bool confirmed = !File.Exists(Filename) || !overwritePrompt;

            // A dialog is needed only when the file exists and a prompt was requested. With a null
            // owner in that case, confirmed stays false and nothing is written.
            if (!confirmed && owner != null)
            {
                Button okButton = new Button
                {
                    Content = "OK", HorizontalAlignment = HorizontalAlignment.Right
                };

                Button cancelButton = new Button
                {
                    Content = "Cancel", HorizontalAlignment = HorizontalAlignment.Right
                };

                Window dialog = new Window
                {
                    Title = "Overwrite Confirmation", Width = 300, Height = 150, WindowStartupLocation = WindowStartupLocation.CenterOwner, CanResize = false
                };

                StackPanel panel = new StackPanel
                {
                    Margin = new Avalonia.Thickness(20),
                    Spacing = 15
                };

                panel.Children.Add(new TextBlock
                {
                    Text = "Select OK to overwrite existing file.",
                    TextWrapping = TextWrapping.Wrap
                });

                panel.Children.Add(new StackPanel
                {
                    Orientation = Avalonia.Layout.Orientation.Horizontal,
                    HorizontalAlignment = HorizontalAlignment.Right,
                    Spacing = 10,
                    Children =
                    {
                        okButton,
                        cancelButton
                    }
                });

                dialog.Content = panel;

                // Only OK sets confirmed. Closing the window any other way, or pressing Cancel,
                // leaves it false.
                okButton.Click += (_, _) =>
                {
                    confirmed = true;
                    dialog.Close();
                };

                cancelButton.Click += (_, _) =>
                {
                    dialog.Close();
                };

                // Waits until the modal dialog closes, so confirmed holds the user's choice at the
                // save step.
                await dialog.ShowDialog(owner);
            }

            try
            {
            // Each exception from the backup, delete or write steps below is caught and shown as a
            // file save error.
            if (confirmed && !string.IsNullOrWhiteSpace(Filename))
            {
                // Backup file
                if (File.Exists(Filename))
                {
                    if (saveBackup)
                    {
                        // The backup name appends "BAK" directly to the full name, so "proj.dpr"
                        // becomes "proj.dprBAK".
                        var bakFile = Filename + "BAK";

                        // An older backup is removed first, because File.Move without an overwrite
                        // flag throws when the target exists.
                        if (File.Exists(bakFile))
                        {
                            File.Delete(bakFile);
                        }

                        File.Move(Filename, bakFile);
                    }
                    else
                    {
                        // Without a backup, the existing file is deleted before a new one is
                        // created.
                        File.Delete(Filename);
                    }

                }

                // The file layout is a database version value, then the text encoding's web name,
                // then the project data written by Write.
                using (var fs = File.Create(Filename))
                {
                    var writer = new ProjectWriter(fs, System.Text.Encoding.UTF8);
                    // The encoding comes from the TextEncoding name. An unrecognised name makes
                    // GetEncoding throw, and the catch below reports it.
                    var encoding = System.Text.Encoding.GetEncoding(TextEncoding) ?? System.Text.Encoding.UTF8;
                    // The header itself is written with UTF-8. The writer switches to the project
                    // encoding only after the encoding name has been stored.
                    writer.Write(ProjectData.DatabaseVersion);
                    writer.WriteString(encoding.WebName);
                    writer.TextEncoding = encoding;
                    writer.WriteObject(this);
                    fs.Close();
                }
            }
            }
            catch (Exception ex)
            {
                ErrorMessages.ErrorMessage(ex, "Error - File Save Error for Diagnostic Project");
            }
        }
        /// <summary>
        /// Lets the user pick a target file, then saves it as XML. It returns false when the owner
        /// has no top level or when the picker is cancelled.
        /// </summary>
        public async Task<bool> SaveAsXML(Window owner)
        {
            TopLevel? topLevel = TopLevel.GetTopLevel(owner);
            if (topLevel == null)
                return false;

            // Use the MyDocuments folder as the default directory for the save dialog
            var defaultDirectory = await topLevel.StorageProvider.TryGetWellKnownFolderAsync(Avalonia.Platform.Storage.WellKnownFolder.Documents);

            // The first choice filters for the project's XML extension, and the second allows any
            // file.
            var fileType = new Avalonia.Platform.Storage.FilePickerFileType("Diagnostic Project file")
            {
                Patterns = new[] { "*.dpml" }
            };

            var fileOptions = new Avalonia.Platform.Storage.FilePickerFileType("All files")
            {
                Patterns = new[] { "*.*" }
            };


            // The picker asks about overwriting itself, and it suggests the current file name
            // without its extension in the Documents folder.
            var options = new Avalonia.Platform.Storage.FilePickerSaveOptions()
            {
                DefaultExtension = "dpml",
                FileTypeChoices = new[] { fileType, fileOptions },
                ShowOverwritePrompt = true,
                SuggestedFileType = fileType,
                SuggestedFileName = Path.GetFileNameWithoutExtension(Filename),
                SuggestedStartLocation = defaultDirectory,
                Title = "Save Diagnostic Project As"
            };

            var file = await topLevel.StorageProvider.SaveFilePickerAsync(options);

            if (file == null)
                return false;

            // Uses the local path when the storage item has one, otherwise only its bare name.
            Filename = Avalonia.Platform.Storage.StorageProviderExtensions.TryGetLocalPath(file) ?? file.Name;


            // No second overwrite prompt, because the picker already asked. With OverwritePrompt
            // false, SaveXML deletes an existing file before writing.
            return SaveXML(false, true, false, owner);
        }

        /// <summary>
        /// Saves the Diagnostic Project to as an xml file
        /// </summary>
        /// <param name="Filename">Name of the file</param>
        /// <param name="OverwritePrompt">Indicates whether to prompt for overwrite if the file exists</param>
        /// <param name="SaveBackup">Indicates whether to backup the file if it overwrites an existing file</param>
        /// <param name="workbenchOnly">True if only the workbench diagnostic should be written</param>
        public bool SaveXML(string Filename, bool OverwritePrompt, bool SaveBackup, 
                                bool workbenchOnly, Window owner)
        {
            // Both overloads set Filename, from a path or from the URI's local path, and delegate
            // to the main SaveXML.
            this.Filename = Filename;
            return SaveXML(OverwritePrompt, SaveBackup, workbenchOnly, owner);
        }

        /// <summary>
        /// Saves the Diagnostic Project to as an xml file
        /// </summary>
        /// <param name="uri">Name of the file</param>
        /// <param name="OverwritePrompt">Indicates whether to prompt for overwrite if the file exists</param>
        /// <param name="SaveBackup">Indicates whether to backup the file if it overwrites an existing file</param>
        /// <param name="workbenchOnly">True if only the workbench diagnostic should be written</param>
        public bool SaveXML(Uri URI, bool OverwritePrompt, bool SaveBackup, 
                                 bool workbenchOnly, Window owner)
        {
            Filename = URI.LocalPath;
            return SaveXML(OverwritePrompt, SaveBackup, workbenchOnly, owner);
        }

        /// <summary>
        /// Saves the Diagnostic Project to as an xml file
        /// </summary>
        /// <param name="OverwritePrompt">Indicates whether to prompt for overwrite if the file exists</param>
        /// <param name="SaveBackup">Indicates whether to backup the file if it overwrites an existing file</param>
        /// <param name="workbenchOnly">True if only the workbench diagnostic should be written</param>
        public bool SaveXML(bool OverwritePrompt, bool SaveBackup, bool workbenchOnly, Window owner)
        {
            // Each exception from the file or configuration steps is shown to the user, and the
            // method returns false. True is returned only after the XML, the ".wbc" file and the
            // flag reset have all completed.
            try
            {
                // Check to see if the file already exists
                if (File.Exists(Filename))
                {
                    // With a prompt, a file can be kept as a backup. Without a prompt, the old
                    // file is simply deleted.
                    if (OverwritePrompt)
                    {
                        var prompt = new OverwritePromptYesNo(
                                    "Diagnostic Project Overwrite Confirmation",
                                    Path.GetFileName(Filename));
                        var result = prompt.ShowDialog(owner);

                        // A null dialog result or any answer other than Yes cancels the save and
                        // leaves the existing file untouched.
                        if (result == null || prompt.Results != OverwritePromptYesNo.Overwrite.Yes)
                            return false;   // Operation Cancelled

                        // Backup file
                        if(File.Exists(Filename))
                        {
                            if (SaveBackup)
                            {
                                // Same naming rule as the binary Save: "BAK" is appended to the
                                // full file name. An old backup is deleted first so that File.Move
                                // does not throw.
                                var bakFile = Filename + "BAK";

                                if (File.Exists(bakFile))
                                {
                                    File.Delete(bakFile);
                                }

                                File.Move(Filename, bakFile);
                            }

                        }
                    }
                    else
                    {
                        // Without a prompt, the existing file is removed before the new one is
                        // written.
                        File.Delete(Filename);
                    }

                }

                // The XML is written with System.Text.Encoding.Default, not with the TextEncoding
                // property used by the binary Save.
                XmlWriterSettings settings = new XmlWriterSettings
                {
                    Encoding = System.Text.Encoding.Default
                };

                // The root element is "DiagnosticProject", which is the name IsDiagnosticProject
                // and ReadClassData look for when loading.
                using (XmlWriter writer = XmlWriter.Create(Filename, settings))
                {
                    writer.WriteStartDocument();
                    WriteXml(writer, "DiagnosticProject", workbenchOnly);
                    writer.WriteEndDocument();
                    writer.Close();
                }

                // Save the workbench params always
                string configFilename = Path.GetFileNameWithoutExtension(Filename) + ".wbc";
                // The configuration sits next to the project file with the extension replaced.
                // Example: "C:\P\proj.dpml" gives "C:\P\proj.wbc".
                var configPath = Path.Combine(Path.GetDirectoryName(Filename) ?? string.Empty, configFilename);
                Configuration.Save(owner, configPath, false, false);

                // Clears the unsaved-changes flags only after both files have been written.
                ResetUpdateRequired();
            }
            catch (Exception e)
            {
                ErrorMessages.ErrorMessage(e.Message, "Error - Diagnostic Project Save Error");
                return false;
            }

            return true;
        }

        /// <summary>
        /// The element names written here are the node names Import recognises.
        /// </summary>
        public void WriteXml(XmlWriter writer, string localName, bool workbenchOnly)
        {
            writer.WriteStartElement(localName);
            writer.WriteElementString("Project_ID", project_ID.ToString());
            writer.WriteElementString("Name", name);
            writer.WriteElementString("Guid", Guid.ToString());

            // An empty or whitespace-only Description or ThumbnailImage is left out, and Import
            // then leaves the matching field as it was.
            if (description.Trim().Length > 0)
                writer.WriteElementString("Description", description);

            // A null version writes no Version element.
            version?.WriteXml(writer, "Version");

            if (ThumbnailImage.Trim().Length > 0)
                writer.WriteElementString("ThumbnailImage", thumbnailImage);

            publisher.WriteXml(writer);
            // workbenchOnly is passed only to the item collection. Every other element is written
            // regardless of it.
            projectItems.WriteXml(writer, workbenchOnly);
            fileProperties.WriteXml(writer);
            writer.WriteElementString("NextItemID", nextItemID.ToString());
            writer.WriteElementString("ExcludeThumbnail", excludeThumbnail.ToString());
            writer.WriteElementString("ExcludeLogo", excludeLogo.ToString());
            databaseConfiguration.WriteXml(writer);
            topBanner.WriteXml(writer, "TopBanner");
            bottomBanner.WriteXml(writer, "BottomBanner");
            wb5_TopBanner.WriteXml(writer, "WB5_TopBanner");
            wb5_BottomBanner.WriteXml(writer, "WB5_BottomBanner");
            writer.WriteEndElement();
        }

        /// <summary>
        /// Loads a Workbench Diagnostic file from a URI
        /// </summary>
        /// <param name="URI">The URI of the file</param>
        /// <param name="TopLevelOnly">True if only the top level diagnostic object should be returned</param>
        /// <returns>A workbench diagnostic</returns>
        public static DiagnosticProject? LoadXML(Uri URI, Window? owner) => LoadXML(URI, false, owner);

        /// <summary>
        /// Loads a Workbench Diagnostic file from a URI
        /// </summary>
        /// <param name="URI">The URI of the file</param>
        /// <param name="TopLevelOnly">True if only the top level diagnostic object should be returned</param>
        /// <returns>A workbench diagnostic</returns>
        public static DiagnosticProject? LoadXML(Uri URI, bool TopLevelOnly, Window? owner)
        {
            // A null URI, a URI that is not a file, or a missing file returns null without an
            // error message. The path overload, by contrast, reports a missing file.
            if (URI != null)
            {
                if (URI.IsFile)
                {
                    if (File.Exists(URI.LocalPath))
                        return LoadXML(URI.LocalPath, TopLevelOnly, owner);
                }
            }

            return null;
        }

        /// <summary>
        /// Loads a Diagnostic Project from an xml file
        /// </summary>
        /// <param name="Filename">Path of the file</param>
        /// <param name="TopLevelOnly">True if only the top level diagnostic object should be returned</param>
        /// <returns>A workbench diagnostic</returns>
        public static DiagnosticProject? LoadXML(string Filename, Window? owner) => LoadXML(Filename, false, owner);

        /// <summary>
        /// Loads a Workbench Diagnostic file from a URI
        /// </summary>
        /// <param name="URI">The URI of the file</param>
        /// <param name="TopLevelOnly">True if only the top level diagnostic object should be returned</param>
        /// <returns>A workbench diagnostic</returns>
        public static DiagnosticProject LoadXML(string Filename, bool TopLevelOnly, Window owner)
        {
            // Null is returned when the file is missing, when it is not a DiagnosticProject
            // document, or when reading throws. Each of these cases shows an error message.
            DiagnosticProject retVal = null;

            try
            {
                if (File.Exists(Filename))
                {
                    XmlNamespaceManager namespaceMgr = new XmlNamespaceManager(new NameTable());
                    XmlParserContext ctx = new XmlParserContext(null, namespaceMgr, null, XmlSpace.Preserve);

                    using (Stream fs = new FileStream(Filename, FileMode.Open, FileAccess.Read))
                    {
                        using (XmlTextReader textReader = new XmlTextReader(fs, XmlNodeType.Document, ctx))
                        {
                            // With no resolver, the parser does not fetch external entities or
                            // DTDs named in the file.
                            textReader.XmlResolver = null;

                            using (MlReader reader = new MlReader(textReader))
                            {
                                if (reader != null)
                                {
                                    if (IsDiagnosticProject(reader))
                                    {
                                        // The file name travels to InitializeReader through
                                        // Parameters and is cleared right after the read.
                                        reader.Parameters = new object[] { Filename };
                                        retVal = reader.ReadClassData<DiagnosticProject>("DiagnosticProject");
                                        reader.Parameters = null;
                                    }
                                }
                            }
                        }
                    }
                }
                else
                {
                    ErrorMessages.ErrorMessage("Unable to locate file " + Filename, "Error - File Open Error");
                }

            }
            catch (Exception e)
            {
                ErrorMessages.ErrorMessage(e.Message, "Error - Workbench Diagnostic Project Read Error");
            }

            if (retVal != null)
            {
                // A file without a Guid element is rewritten immediately so the Guid generated at
                // construction is stored. The call passes no prompt and no backup, so the existing
                // file is deleted and rewritten.
                if (!retVal.foundGuid)
                    retVal.SaveXML(false, false, false, owner);

                // Only a successfully loaded project is moved to the top of the recent-file list.
                AdjustRecentFileList(retVal.Filename);
            }

            // The inherited rights come from the default user of the default workbench
            // configuration, applied after loading.
            if (retVal != null)
                retVal.Configuration.InheritedRights = WorkbenchConfiguration.GetDefaultConfiguration(false).DefaultUser;

            return retVal;
        }

        /// <summary>
        /// Load Workbench Diagnostic data (no errors generated)
        /// </summary>
        /// <param name="Filename">The path of the file</param> 
        /// <returns>A workbench diagnostic</returns>
        public static DiagnosticProject LoadTopXMLWithoutErrors(string Filename, Avalonia.Controls.Window owner)
        {
            // The same load path as LoadXML, except that exceptions are swallowed and null is
            // returned. The recent-file list and the inherited rights are left untouched.
            DiagnosticProject retVal = null;

            try
            {
                if(File.Exists(Filename))
                {
                    XmlNamespaceManager namespaceMgr = new XmlNamespaceManager(new NameTable());
                    XmlParserContext ctx = new XmlParserContext(null, namespaceMgr, null, XmlSpace.Preserve);

                    using (Stream fs = new FileStream(Filename, FileMode.Open, FileAccess.Read))
                    {
                        using (XmlTextReader textReader = new XmlTextReader(fs, XmlNodeType.Document, ctx))
                        {
                            textReader.XmlResolver = null;

                            using (MlReader reader = new MlReader(textReader))
                            {
                                if (reader != null)
                                {
                                    if (IsDiagnosticProject(reader))
                                    {
                                        reader.Parameters = new object[] { Filename };
                                        retVal = reader.ReadClassData<DiagnosticProject>("DiagnosticProject");
                                        reader.Parameters = null;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch
            {

            }

            if (retVal != null)
            {
                if (!retVal.foundGuid)
                    retVal.SaveXML(false, false, false, owner);
            }

            return retVal;
        }

        /// <summary>
        /// Updates the recent file list in the registry
        /// </summary>
        /// <param name="Filename"></param>
        private static void AdjustRecentFileList(string Filename)
        {
            // Slot i is where the file already sits in ProjectFile1..ProjectFile4, or 0 when it is
            // not listed.
            int i = 0;

            // Determine which one we have so we can reorder
            for (int n = 1; n < 5; n++)
            {
                if (AppSettings.ReadWorkbenchKey("RecentFiles",
                    string.Format("ProjectFile{0}", n), "") == Filename)
                {
                    i = n;
                    break;
                }
            }

            // Move them down to the next slot
            for (int n = RecentFileCount; n > 0; n--)
            {
                // If the file is not listed (i is 0), every slot moves down one, and slot 4's
                // entry goes to ProjectFile5. If i is 3, only slots 2 and 1 move to 3 and 2, and
                // slot 4 stays. If i is 1, nothing moves.
                if(i == 0 || i > n)
                {
                    AppSettings.WriteWorkbenchKey("RecentFiles",
                        string.Format("ProjectFile{0}", n+1),
                        AppSettings.ReadWorkbenchKey("RecentFiles",
                        string.Format("ProjectFile{0}", n), ""));
                }
            }

            // Now put the new one in the number 1 slot
            if(i != 1)
            {
                // Skipped when the file is already first, because the slot already holds it.
                AppSettings.WriteWorkbenchKey("RecentFiles",
                "ProjectFile1", Filename);
            }

        }

        /// <summary>
        /// The reader checks the current element against "DiagnosticProject" and passes the error
        /// title to use if it does not match.
        /// </summary>
        public static bool IsDiagnosticProject(MlReader reader)
        {
            return reader.IsType("DiagnosticProject", "Error - Invalid Workbench Diagnostic Project File");
        }

        /// <summary>
        /// Written first by Write. Read includes the WB5 banners only when the stored value is 102
        /// or higher.
        /// </summary>
        static readonly short FILEVER = 102;

        public string ResolvedFilename(string filename)
        {
            string retVal;

            // Example: RootPath D:\Root with .\EVRALIX\file.ext resolves to
            // D:\Root\EVRALIX\file.ext.
            if (filename.StartsWith('.'))
            {
                // This changes ".\EVRALIX\file.ext" to "EVRALIX\file.ext"
                string tempFilename = filename.TrimStart('.').TrimStart('\\');
                retVal = RootPath != null ? Path.Combine(RootPath, tempFilename) : tempFilename;
            }
            else
            {
                // An absolute filename passed to Path.Combine below is returned as is, because
                // Combine keeps a rooted second argument.
                if (RootPath == null)
                {
                    return filename;
                }

                retVal = Path.Combine(RootPath, filename);
            }

            // The root-based path is used only if that file exists. Otherwise the caller gets back
            // the filename exactly as passed.
            if (File.Exists(retVal))
                return retVal;

            return filename;
        }

        void IXmlReaderPreProcess.InitializeReader(MlReader reader)
        {
            // Marks the project as loading before any node is imported, so values read by Import
            // do not set UpdateRequired.
            loading = true;
            Filename = reader.Parameters?[0] as string ?? string.Empty;
            FileInfo info = new FileInfo(Filename);
            // The project root is the folder that contains the project file. ResolvedFilename and
            // RelativePathFromRoot rely on this root.
            RootPath = info.DirectoryName ?? string.Empty;
        }

        /// <summary>
        /// Called once per child element of the project node. It returns true when the name is
        /// recognised and its value consumed, and false for any other name.
        /// </summary>
        bool IXmlReader.Import(MlReader reader, string NodeName)
        {
            if (NodeName.Equals("Project_ID"))
            {
                project_ID = reader.ReadIntNodeValue(NodeName);
            }
            else if (NodeName.Equals("Guid"))
            {
                // A missing value becomes an empty string, which the Guid constructor rejects with
                // a format exception. That exception ends the load in LoadXML's catch.
                guid = new Guid(reader.ReadTextNodeValue(NodeName) ?? string.Empty);
                foundGuid = true;
            }
            else if (NodeName.Equals("Name"))
            {
                name = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
            }
            else if (NodeName.Equals("Description"))
            {
                description = reader.ReadTextNodeValueWithWhiteSpace(NodeName) ?? string.Empty;
            }
            else if (NodeName.Equals("Version"))
            {
                // Version and Publisher go through their property setters, so the MemberChanged
                // subscriptions move to the newly read objects.
                Version = reader.ReadClassData<ProjectVersion>(NodeName);
            }
            else if (NodeName.Equals("ThumbnailImage"))
            {
                thumbnailImage = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
            }
            else if (NodeName.Equals("Publisher"))
            {
                Publisher = reader.ReadClassData<Publisher>(NodeName);
            }
            else if (NodeName.Equals("ProjectItem"))
            {
                // ProjectItem and FileProperty elements are repeated, and each occurrence adds one
                // entry to its collection.
                projectItems.AddFromXml(reader, NodeName, this);
            }
            else if (NodeName.Equals("FileProperty"))
            {
                fileProperties.AddFromXml(reader, NodeName);
            }
            else if (NodeName.Equals("NextItemID"))
            {
                nextItemID = reader.ReadIntNodeValue(NodeName);
            }
            else if (NodeName.Equals("ExcludeThumbnail"))
            {
                excludeThumbnail = reader.ReadBooleanNodeValue(NodeName);
            }
            else if (NodeName.Equals("ExcludeLogo"))
            {
                excludeLogo = reader.ReadBooleanNodeValue(NodeName);
            }
            else if (NodeName.Equals("Script"))
            {
                // The Script object is replaced, so the handler is removed from the old instance
                // and attached to the new one.
                Script.UpdateStateChanged -= MemberChanged;
                Script = reader.ReadClassData<Script>(NodeName);
                Script.UpdateStateChanged += MemberChanged;
            }
            else if (NodeName.Equals("DatabaseConfiguration"))
            {
                // The database configuration and the banners are read into the existing instances,
                // which keeps the subscriptions made in SetupEvents.
                reader.ReadObjectData(databaseConfiguration, NodeName);
            }
            else if (NodeName.Equals("TopBanner"))
            {
                reader.ReadObjectData(topBanner, NodeName);
            }
            else if (NodeName.Equals("BottomBanner"))
            {
                reader.ReadObjectData(bottomBanner, NodeName);
            }
            else if (NodeName.Equals("WB5_TopBanner"))
            {
                reader.ReadObjectData(wb5_TopBanner, NodeName);
            }
            else if (NodeName.Equals("WB5_BottomBanner"))
            {
                reader.ReadObjectData(wb5_BottomBanner, NodeName);
            }
            else
            {
                return false;
            }

            return true;
        }

        void IXmlReaderPostProcessing.ReaderPostProcessing(MlReader reader)
        {
            // Load the workbench params always
            string configFilename = Path.GetFileNameWithoutExtension(Filename) + ".wbc";
            // Uses the same naming rule as SaveXML: the project file name with a ".wbc" extension,
            // in the same folder.
            var configPath = Path.Combine(Path.GetDirectoryName(Filename) ?? string.Empty, configFilename);

            if (File.Exists(configPath))
            {
                // When the file is absent or cannot be loaded, the configuration created in the
                // constructor stays in place.
                WorkbenchConfiguration config = WorkbenchConfiguration.Load(configPath, false);

                if (config != null)
                {
                    // The loaded configuration gets the same level tag as the constructor's, and
                    // the MemberChanged subscription moves to it.
                    config.ConfigurationLevel = "DiagnosticProject";

                    if (configuration != null)
                        configuration.UpdateStateChanged -= MemberChanged;

                    configuration = config;

                    if (configuration != null)
                        configuration.UpdateStateChanged += MemberChanged;
                }
            }
            // Items learn their owning project only after every node has been imported.
            projectItems.SetParentProjects(this, null, false);
            // Loading ends last. From here on, member changes set UpdateRequired.
            loading = false;
        }
        public override int GetHashCode()
        {
            byte[] data = Guid.ToByteArray();
            // The hash depends only on the Guid's 16 bytes, read as four 32-bit words. Assigning a
            // new Guid therefore changes the hash, and arithmetic overflow wraps silently.
            int hash = 3989;
            hash += 4651 * BitConverter.ToInt32(data, 0);
            hash += 4651 * BitConverter.ToInt32(data, 4);
            hash += 4651 * BitConverter.ToInt32(data, 8);
            hash += 4651 * BitConverter.ToInt32(data, 12);
            return hash;
        }
    }
}
