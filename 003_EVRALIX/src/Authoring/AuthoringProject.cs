/*
 * Holds a diagnostic project together with its Workbench and DASH publishing options, and saves
 * and loads them as one authoring project file. The three child objects are created once and wired
 * in the constructor, so any change they report is folded into a single UpdateRequired flag.
 * Saving closes any held stream, optionally backs up the old file, writes the XML plus a sibling
 * .wbc configuration, and keeps the new file open in ProjectStream as a lock. Loading opens and
 * locks the file, then hands filename, topLevelOnly and root path to the reader through
 * reader.Parameters. InitializeReader consumes those values before Import dispatches each child
 * node, and ReaderPostProcessing makes item paths relative. A binary form is also supported
 * through Read and Write, versioned by FILEVER.
 */
using Avalonia.Platform.Storage;
using EVRALIX.Project;
using EVRALIX.Project.Publishing;
using EVRALIX.Serialization;
using EVRALIX.Xml;
using MsBox.Avalonia;
using MsBox.Avalonia.Enums;
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using Avalonia.Controls;
using Avalonia;

namespace EVRALIX.Authoring;

/// <summary>
/// This class contains the DiagnosticProject and publishing options for a Diagnostic Player Workbench project.
/// Diagnostic Player Workbench set up consettings are stored in WorkbenchPublishOptions
/// </summary>
public sealed class AuthoringProject : IDSISerializer, IXmlReader, IXmlReaderPreProcess, EVRALIX.Xml.IXmlReaderPostProcessing, IDisposable
{
    #region Events
    /// <summary>
    /// Raised only from the UpdateRequired setter, and only when the combined flag actually changes
    /// value.
    /// </summary>
    public event EventHandler? UpdateStateChanged;
    private void OnUpdateStateChanged(EventArgs e)
    {
        UpdateStateChanged?.Invoke(this, e);
    }

    /// <summary>
    /// Event for when the Diagnostic changes.  
    /// This occurs when the PLR generator creates a new diagnostic to load for Backtrack.
    /// </summary>
    public event EventHandler? SelectedDiagnosticChanged;
    #endregion

    #region Fields
    /// <summary>
    /// The children are readonly and created with the instance, so the event subscriptions made in
    /// the constructor stay valid for its whole lifetime.
    /// </summary>
    private readonly DiagnosticProject _project = new();
    private readonly WorkbenchPublishOptions _workbenchOptions = new();
    private readonly DASHPublishingOptions _DASHPublishingOptions = new();
    #endregion

    #region ctor
    /// <summary>
    /// Constructor
    /// Registers events and creates new objects for indiviual components
    /// </summary>
    public AuthoringProject()
    {
        // All three children report to one handler, which recomputes the combined flag rather than
        // copying the value of whichever child fired.
        _project.UpdateStateChanged += Object_UpdateStateChanged;
        _project.SelectedDiagnosticChanged += Project_SelectedDiagnosticChanged;
        _workbenchOptions.UpdateStateChanged += Object_UpdateStateChanged;
        _DASHPublishingOptions.UpdateStateChanged += Object_UpdateStateChanged;
    }

    private void Project_SelectedDiagnosticChanged(object? sender, EventArgs e)
    {
        // The original sender is passed through, so subscribers receive the DiagnosticProject as
        // sender, not this wrapper.
        SelectedDiagnosticChanged?.Invoke(sender, e);
    }
    #endregion

    #region Dispose
    /// <summary>
    /// Releases all resources used by this instance
    /// </summary>
    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Releases the unmanaged resources used by this instance and optionally releases the managed resources.
    /// </summary>
    /// <param name="disposing">true to release both managed and unmanaged resources; false to release only unmanaged resources.</param>
    public void Dispose(bool disposing)
    {
        if (disposing)
        {
            //   Remove event handlers.
            if (UpdateStateChanged != null)
            {
                // GetInvocationList returns a snapshot, so removing each delegate inside the loop
                // does not disturb the enumeration.
                foreach (EventHandler d in UpdateStateChanged.GetInvocationList().Cast<EventHandler>())
                {
                    UpdateStateChanged -= d;
                }
            }
            //   Dispose of managed resources.
            _project?.Dispose();
            _workbenchOptions?.Dispose();
            _DASHPublishingOptions?.Dispose();
        }
        // Runs whether or not disposing is true, so the file lock held in ProjectStream is
        // released in both paths.
        CloseStream();
    }
    #endregion

    #region Properties
    /// <summary>
    /// Project containing any valid diagnostic files along with startup settings
    /// </summary>
    public DiagnosticProject Project => _project;

    /// <summary>
    /// Workbench options that are set for publishing to a Diagnostic Player Workbench
    /// </summary>
    public WorkbenchPublishOptions WorkbenchOptions => _workbenchOptions;

    /// <summary>
    /// DASH publishing options
    /// </summary>
    public DASHPublishingOptions DASHOptions => _DASHPublishingOptions;

    /// <summary>
    /// True when any child reports pending changes, for example after an edit to the DASH options.
    /// Setting the same value again raises no event.
    /// </summary>
    public bool UpdateRequired
    {
        get { return _updateRequired; }
        set
        {
            if (_updateRequired != value)
            {
                _updateRequired = value;
                OnUpdateStateChanged(EventArgs.Empty);
            }
        }
    }

    public void ResetUpdateRequired()
    {
        _project.ResetUpdateRequired();
        _workbenchOptions.ResetUpdateRequired();
        _DASHPublishingOptions.ResetUpdateRequired();
        // The backing field is assigned directly, so this final step raises no UpdateStateChanged.
        _updateRequired = false;
    }
    #endregion

    /// <summary>
    /// Changing the name also moves the root path. For example, "C:\Work\Demo\Demo.rap" sets
    /// rootPath and _project.RootPath to "C:\Work\Demo" with no trailing separator. Setting null
    /// clears both to an empty string.
    /// </summary>
    public string? Filename
    {
        get { return filename; }
        set
        {
            if (filename != value)
            {
                filename = value;
                if (filename != null)
                {
                    FileInfo fileInfo = new(filename);
                    string r = fileInfo.DirectoryName ?? string.Empty;
                    _project.RootPath = rootPath = r;
                }
                else
                {
                    _project.RootPath = rootPath = string.Empty;
                }
            }
        }
    }

    /// <summary>
    /// Stream south when the project file is opened to provide read/write locking while the file is in use.
    /// </summary>
    public Stream? ProjectStream { get; set; }

    /// <summary>
    /// Save the XML for the PRF file
    /// </summary>
    /// <param name="owner">Window demanding Save : Set to null to save silently</param>
    /// <param name="Filename">Name of application profile file</param>
    /// <param name="OverwritePrompt">Prompt before overwriting existing file</param>
    /// <param name="SaveBackup">Create a backup of existing file before saving changes</param>
    public void SaveXML(Window? owner, string Filename, bool OverwritePrompt, bool SaveBackup)
    {
        // Assigning through the property first updates the root paths before the save begins.
        this.Filename = Filename;
        SaveXML(owner, OverwritePrompt, SaveBackup);
    }

    public void SaveXML(Window? owner, Uri URI, bool OverwritePrompt, bool SaveBackup)
    {
        // LocalPath turns a file URI into an ordinary file-system path for the property setter.
        this.Filename = URI.LocalPath;
        SaveXML(owner, OverwritePrompt, SaveBackup);
    }

    /// <summary>
    /// Close and Dispose are each wrapped separately so that a failure in one still lets the
    /// reference be cleared to null.
    /// </summary>
    void CloseStream()
    {
        if (ProjectStream != null)
        {
            try
            {
                ProjectStream.Close();
            }
            catch { }
            try
            {
                ProjectStream.Dispose();
            }
            catch { }
            ProjectStream = null;
        }
    }

    /// <summary>
    /// Save the XML to the current filename
    /// </summary>
    /// <param name="owner">Window demanding Save : Set to null to save silently</param>
    public async void SaveXML(Window? owner, bool overwritePrompt, bool SaveBackup)
    {
        // save the file
        try
        {
            // The stream kept from loading or a previous save is closed first. Otherwise the Move,
            // Delete and Open calls below would hit the file while it is still held open.
            if (ProjectStream != null)
            {
                CloseStream();
            }

            bool okay = true;
            // A confirmation box appears only when the file exists and overwritePrompt is set.
            // With no owner it is shown unparented; otherwise it is modal to the owner.
            if (System.IO.File.Exists(Filename) && overwritePrompt)
            {
                if (owner == null)
                {
                    okay = await MessageBoxManager.GetMessageBoxStandard("Overwrite Confirmation",
                        "Select OK to overwrite existing authoring project file.",
                        ButtonEnum.OkCancel, MsBox.Avalonia.Enums.Icon.Info).ShowAsync() == ButtonResult.Ok;
                }
                else
                {
                    okay = await MessageBoxManager.GetMessageBoxStandard("Overwrite Confirmation",
                    "Select OK to overwrite existing authoring project file.",
                    ButtonEnum.OkCancel, MsBox.Avalonia.Enums.Icon.Info).ShowWindowDialogAsync(owner) == ButtonResult.Ok;
                }
            }

            // On Cancel nothing is written, and ProjectStream stays null, so the file is no longer
            // held open.
            if (okay)
            {
                if (System.IO.File.Exists(Filename))
                {
                    if (SaveBackup)
                    {
                        // The suffix is appended to the full name, so "Demo.rap" becomes
                        // "Demo.rapBAK". Any older backup is deleted first because File.Move
                        // throws when the destination exists.
                        string backupName = Filename + "BAK";
                        if (System.IO.File.Exists(backupName))
                        {
                            System.IO.File.Delete(backupName);
                        }
                        System.IO.File.Move(Filename, backupName);
                    }
                    else
                    {
                        System.IO.File.Delete(Filename);
                    }
                }

                XmlWriterSettings settings = new()
                {
                    Encoding = System.Text.Encoding.UTF8,
                    Indent = true
                };

                try
                {
                    // A null Filename reaches this point because File.Exists(null) returns false
                    // and skips the earlier branches.
                    if (Filename == null)
                    {
                        throw new InvalidOperationException("Filename not set for AuthoringProject.SaveXML.");
                    }
                    // FileShare.Read lets other processes read, but not write, the project while
                    // this stream stays open as the lock.
                    ProjectStream = System.IO.File.Open(Filename, FileMode.Create, FileAccess.ReadWrite, FileShare.Read);
                    // XmlWriterSettings.CloseOutput defaults to false, so disposing the writer
                    // leaves ProjectStream open.
                    using (XmlWriter writer = System.Xml.XmlWriter.Create(ProjectStream, settings))
                    {
                        writer.WriteStartDocument();
                        WriteXml(writer);
                        writer.WriteEndDocument();
                        writer.Close();
                    }
                    //write the wbc file
                    string name = Path.GetFileNameWithoutExtension(Filename);
                    name += ".wbc";
                    // The configuration goes beside the project, for example
                    // "C:\Work\Demo\Demo.rap" gives "C:\Work\Demo\Demo.wbc". It is saved without
                    // prompt or backup.
                    string wbcname = Path.Combine(Path.GetDirectoryName(Filename) ?? string.Empty, name);
                    Project.Configuration.Save(owner, wbcname, false, false);
                    // Flags are cleared only after both files are written. A failure jumps to the
                    // catch and leaves UpdateRequired as it was.
                    ResetUpdateRequired();
                }
                catch (Exception ex)
                {
                    ErrorMessages.ErrorMessage(ex, "Error opening file for writing: " + Filename);
                }
            }
        }
        catch (Exception ex)
        {
            ErrorMessages.ErrorMessage(ex, "Error - Run-Time Authoring Save Error");
        }
    }

    public async void SaveAsXML(Window owner)
    {
        // The null-forgiving operator assumes owner is attached to a top level that has a storage
        // provider.
        IStorageProvider topLevel = TopLevel.GetTopLevel(owner)!.StorageProvider;
        FilePickerSaveOptions options = new()
        {
            Title = "Save Project as...",
            DefaultExtension = "rap",
            SuggestedFileName = Filename,
            FileTypeChoices = new FilePickerFileType[]
                    {
                            new("Run-Time Authoring Project files") { Patterns = new string[] { "*.rap" }},
                            new("All files") { Patterns = new string[] { "*" }}
                    }

        };
        IStorageFile? file = await topLevel.SaveFilePickerAsync(options);
        if (file != null)
        {
            // When the picked file has no local path, only its bare name is kept, which later file
            // calls resolve against the current directory.
            Filename = file.TryGetLocalPath() ?? file.Name;
            // Saved with no overwrite prompt but with a backup of any existing file.
            SaveXML(owner, false, true);
        }
    }

    public static AuthoringProject? LoadXML(System.Uri URI)
    {
        return LoadXML(URI, false);
    }

    public static AuthoringProject? LoadXML(System.Uri URI, bool TopLevelOnly)
    {
        // A non-file URI or a missing file returns null without showing an error message.
        if ((URI != null) && URI.IsFile && (File.Exists(URI.LocalPath)))
        {
            String path = System.IO.Path.GetDirectoryName(URI.LocalPath) ?? string.Empty;
            return LoadXML(URI.LocalPath, TopLevelOnly, path);
        }
        return null;
    }

    public static AuthoringProject? LoadXML(string Filename)
    {
        // The root stays empty for a missing file. The full overload then reports the missing file
        // itself.
        string root = string.Empty;

        if (File.Exists(Filename))
        {
            root = Path.GetDirectoryName(Filename) ?? string.Empty;
        }
        return LoadXML(Filename, false, root);
    }

    public static AuthoringProject? LoadXML(string filename, bool topLevelOnly, string rootPath)
    {
        AuthoringProject? value = null;
        try
        {
            if (File.Exists(filename))
            {
                Stream? fsTemp = null;

                try
                {
                    // A top-level-only read shares the file with other readers and writers. A full
                    // load asks for exclusive read/write access as a lock.
                    if (topLevelOnly)
                    {
                        fsTemp = System.IO.File.Open(filename, System.IO.FileMode.Open, System.IO.FileAccess.Read, FileShare.ReadWrite);
                    }
                    else
                    {
                        fsTemp = System.IO.File.Open(filename, System.IO.FileMode.Open, System.IO.FileAccess.ReadWrite, FileShare.None);
                    }

                }
                catch (Exception ex)
                {
                    try
                    {
                        // If the preferred mode fails, one shared read/write attempt is made. If
                        // that also fails, the first exception is reported and null is returned.
                        fsTemp = System.IO.File.Open(filename, System.IO.FileMode.Open, System.IO.FileAccess.ReadWrite, System.IO.FileShare.ReadWrite);
                    }
                    catch
                    {
                        ErrorMessages.ErrorMessage(ex, "Open File Error - File may be in use by another process.");
                        return null;
                    }
                }

                XmlNamespaceManager nsmgr = new(new NameTable());
                // XmlSpace.Preserve keeps whitespace in text content as it appears in the file.
                XmlParserContext context = new(null, nsmgr, null, XmlSpace.Preserve);

                using (XmlTextReader tr = new(fsTemp, XmlNodeType.Document, context))
                {
                    using (MlReader reader = new(tr))
                    {
                        // If the root element is not an authoring project, value stays null and
                        // nothing further is read.
                        if (reader != null && IsAuthoringProject(reader))
                        {
                            // The order must match InitializeReader, which expects filename,
                            // topLevelOnly and rootPath at indexes 0, 1 and 2.
                            reader.Parameters = [filename, topLevelOnly, rootPath];
                            value = reader.ReadClassData<AuthoringProject>("AuthoringProject");
                            // The caller's rootPath replaces the value the Filename setter derived
                            // during reading. The open stream is kept as the project's lock.
                            value.rootPath = value._project.RootPath = rootPath;
                            value.ProjectStream = fsTemp;
                            reader.Parameters = null;
                        }
                    }
                }
            }
            else
            {
                ErrorMessages.ErrorMessage("Unable to locate file " + filename, "Error - File Open Error");
            }
        }
        catch (Exception ex)
        {
            ErrorMessages.ErrorMessage(ex, "Unable to read file " + filename);
        }

        // The recent list is updated only after a successful load, using the Filename set in
        // InitializeReader.
        if (value != null)
        {
            AdjustRecentFileList(value.Filename);
        }

        return value;
    }

    /// <summary>
    /// Keeps four recent entries, with matching done by exact string comparison. Opening C from
    /// A,B,C,D gives matchingRow 3, shifts B to slot 3 and A to slot 2, and writes C to slot 1,
    /// giving C,A,B,D. A new file E gives E,A,B,C and drops D. A file already in slot 1 changes
    /// nothing.
    /// </summary>
    private static void AdjustRecentFileList(string? Filename)
    {
        if (string.IsNullOrEmpty(Filename))
        {
            return;
        }

        // The last row means the file is not in the list, so every other entry moves down.
        // Entries are DiagnosticFile1 to DiagnosticFile4, with 1 the most recent.
        int matchingRow = RecentFileCount;
        for (int i = 1; i <= RecentFileCount; i++)
        {
            if (EVRALIX.Settings.AppSettings.ReadWorkbenchKey("RecentFiles", string.Format("DiagnosticFile{0}", i), "") == Filename)
            {
                matchingRow = i;
                break;
            }
        }
        for (int i = RecentFileCount; i > 0; i--)
        {
            if (matchingRow > i)
            {
                EVRALIX.Settings.AppSettings.WriteWorkbenchKey("RecentFiles", string.Format("DiagnosticFile{0}", i + 1), EVRALIX.Settings.AppSettings.ReadWorkbenchKey("RecentFiles", string.Format("DiagnosticFile{0}", i), ""));
            }
        }
        if (matchingRow != 1)
        {
            EVRALIX.Settings.AppSettings.WriteWorkbenchKey("RecentFiles", "DiagnosticFile1", Filename);
        }
    }

    private static bool IsAuthoringProject(MlReader reader)
    {
        // The root-element check is delegated to MlReader.IsType, passing the caption text to use
        // on mismatch.
        return reader.IsType("AuthoringProject", "Error - Invalid Run-Time Authoring Project File");
    }

    #region Class Files
    private string? filename;
    /// <summary>
    /// Returns the path under RootPath when that file exists, and otherwise the input unchanged.
    /// Path.Combine returns an already rooted filename as is.
    /// </summary>
    public string ResolvedFilename(string filename)
    {
        string absolute = RootPath != null ? System.IO.Path.Combine(RootPath, filename) : filename;
        if (File.Exists(absolute))
            return absolute;
        return filename;
    }

    /// <summary>
    /// Strips a leading root with a case-sensitive prefix match, then trims leading backslashes.
    /// Root "C:\Work\Demo\" and "C:\Work\Demo\diag\a.xml" give "diag\a.xml".
    /// </summary>
    public string RelativePathFromRoot(string path)
    {
        string relative;
        string? root = RootPath;
        if (root != null && path.StartsWith(root))
            relative = path.Substring(root.Length);
        else relative = path;
        relative = relative.TrimStart('\\');
        return relative;
    }

    /// <summary>
    /// Each known child element is read into the existing instance, not a new one, so the
    /// constructor's event wiring survives loading. Unknown names return false.
    /// </summary>
    bool IXmlReader.Import(MlReader reader, string NodeName)
    {
        if (NodeName.Equals("DiagnosticProject"))
        {
            reader.ReadObjectData<DiagnosticProject>(_project, NodeName);
        }
        else if (NodeName.Equals("WorkbenchPublishOptions"))
        {
            reader.ReadObjectData<WorkbenchPublishOptions>(_workbenchOptions, NodeName);
        }
        else if (NodeName.Equals("DASHPublishOptions"))
        {
            reader.ReadObjectData<DASHPublishingOptions>(_DASHPublishingOptions, NodeName);
        }


        else return false;
        return true;
    }

    void IXmlReaderPreProcess.InitializeReader(MlReader reader)
    {
        // LoadXML must set Parameters before ReadClassData reaches this point; otherwise loading
        // fails here.
        if (reader.Parameters == null || reader.Parameters.Length < 3)
        {
            throw new InvalidOperationException("Reader parameters not set for AuthoringProject IXmlReaderPreProcess. Expected parameters: Filename (string), TopLevelOnly (bool), RootPath (string).");
        }
        Filename = reader.Parameters[0] as string;
        // A missing or non-bool value falls back to false.
        topLevelOnly = reader.Parameters[1] is bool ? (bool)reader.Parameters[1] : false;
        rootPath = reader.Parameters[2] as string;
    }


    bool _updateRequired;

    private const int RecentFileCount = 4;
    private string? rootPath = null;
    private bool topLevelOnly;

    /// <summary>
    /// Path to the configuration file
    /// </summary>
    public string? RootPath
    {
        // Uses the project file's directory with a trailing backslash only while Filename names an
        // existing file. Otherwise it uses the stored rootPath, and then the Documents folder.
        get
        {
            if (Filename == null || !File.Exists(Filename))
            {
                if (rootPath != null)
                    return rootPath;
                else return Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
            }
            else
            {
                FileInfo fi = new FileInfo(Filename);
                return fi.DirectoryName + "\\";
            }
        }
    }

    public void PresetRootPath(string rootPath)
    {
        // Sets only the private field, not _project.RootPath. The RootPath property returns it
        // only while Filename does not name an existing file.
        this.rootPath = rootPath;
    }

    /// <summary>
    /// Writes just the AuthoringProject element. SaveXML adds the document start and end around it.
    /// </summary>
    public void WriteXml(XmlWriter writer)
    {
        writer.WriteStartElement("AuthoringProject");   // Start of Authoring Settings
        // Write out the diagnostic project
        _project.WriteXml(writer, "DiagnosticProject", false);
        // Write out the diagnostic app settings
        _workbenchOptions.WriteXml(writer);
        // Write Dash app settings
        _DASHPublishingOptions.WriteXml(writer);
        writer.WriteEndElement();                       // End of Authoring Settings
    }

    public void Read(ProjectReader reader)
    {
        short ver = reader.ReadInt16();
        reader.ReadClassData<DiagnosticProject>(_project);
        reader.ReadClassData<WorkbenchPublishOptions>(_workbenchOptions);
        // Data written before version 101 has no DASH section, so the DASH options keep their
        // defaults.
        if (ver >= 101)
        {
            reader.ReadClassData<DASHPublishingOptions>(_DASHPublishingOptions);
        }
    }

    public int Write(ProjectWriter writer)
    {
        writer.Write(FILEVER);
        int count = writer.WriteObject(_project);
        count += writer.WriteObject(_workbenchOptions);
        count += writer.WriteObject(_DASHPublishingOptions);
        // The 2 covers the Int16 version value, added to what each WriteObject call returns.
        return 2 + count;
    }
    static readonly short FILEVER = 101;

    #endregion

    #region Support Methods
    private void Object_UpdateStateChanged(object? sender, System.EventArgs e)
    {
        // Any child raising UpdateStateChanged re-evaluates the combined flag from the project,
        // Workbench options and DASH options. The setter only raises UpdateStateChanged when the result differs
        // from the stored value.
        UpdateRequired = _project.UpdateRequired || _workbenchOptions.UpdateRequired || _DASHPublishingOptions.UpdateRequired;
    }
    #endregion

    /// <summary>
    /// Adjust file names for relative file names
    /// </summary>
    /// <param name="reader"></param>
    public void ReaderPostProcessing(MlReader reader)
    {
        // The test uses the rootPath field, while the stripping in RelativePathFromRoot uses the
        // RootPath property, which is the file's directory plus a backslash once Filename exists.
        foreach (ProjectItem pi in Project!.ProjectItems)
        {
            if (rootPath != null && pi.DiagnosticFile.StartsWith(rootPath))
            {
                pi.DiagnosticFile = RelativePathFromRoot(pi.DiagnosticFile);
            }
        }
    }

    public static AuthoringProject? CreateNewProject(Window owner, string projectName, string projectLocation, string assemblyProduct, string assemblyVersion, string defaultWorkbenchProjectDirectory, string defaultDASHPublishingDirectory)
    {
        try
        {
            // Create root directory for project files based on author requested file name
            // check directory for existence
            string rootPath = Path.Combine(projectLocation, projectName);
            if (!Directory.Exists(rootPath))
            {
                Directory.CreateDirectory(rootPath);
            }

            string filename = Path.Combine(rootPath, projectName) + ".rap";
            AuthoringProject value = new()
            {
                Filename = filename
            };

            value.Project.Name = value.WorkbenchOptions.ProjectName = projectName;
            value.Project.Version = new ProjectVersion { PublishTool = new EVRALIX.Project.Types.Tool(assemblyProduct, assemblyVersion) };
            // Both option sets receive the project name and their default publishing directory.
            // DASH also starts at version 1.0.0.
            value.WorkbenchOptions.SetValues(projectName, defaultWorkbenchProjectDirectory, true);
            value.DASHOptions.SetValues(projectName, defaultDASHPublishingDirectory, @"1.0.0", true);
            value.Project.Filename = value.Filename = filename;
            // save the project file
            value.SaveXML(owner, filename, true, true);
            return value;
        }
        catch (Exception ex)
        {
            ErrorMessages.ErrorMessage(ex, "Error - New Project Creation Error");
        }
        return null;
    }

}
