/*
 * Converts a diagnostic design into an ATEasy conditions (.cnd) text file and stores its own
 * settings, an ATEasyProject plus a ConditionSet, as an XML .rdc file. The Project and
 * ConditionSet setters move event subscriptions to the new child, so child name changes raise
 * ConverterNameChanged and child updates set UpdateRequired. Convert calls SaveAs, which writes
 * the text that GetStringConversion builds from the maintenance-procedure steps of the
 * Diagnostic's first procedure. Load and LoadXml read a configuration through MlReader, where
 * Import maps child element names to members and ReaderPostProcessing clears the dirty flag.
 * SaveXmlAs picks a path and hands off to SaveXml, which can keep a backup of the existing file.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;

using System.IO;
using System.Xml;

using Avalonia;
using Avalonia.Controls;

using Avalonia.Platform.Storage;

using MsBox.Avalonia;
using MsBox.Avalonia.Enums;

using EVRALIX.Xml;
using EVRALIX.Utility;
using System.ComponentModel;

using EVRALIX.Project;
using EVRALIX.Project.Diagnostics;
using EVRALIX.Workbench;

namespace EVRALIX.DataConverters.ATEasyCDN
{
    /// <summary>
    /// Data converter class that represents an instance of a eXpress diagnostic design converter.
    /// </summary>
    public class ATEasyCDNConverter : IXmlReader, IXmlReaderPostProcessing
    {
        /// <summary>
        /// Configuration file path, which may be relative. FullPathReference resolves it through
        /// the diagnostic. Setting it through Filename marks the converter dirty, while SaveXmlAs
        /// writes this field directly.
        /// </summary>
        private string _filename;

        /// <summary>
        /// Supplies the design to convert and resolves Filename. While it is null, the generated
        /// text holds only the header and footer sections.
        /// </summary>
        private WorkbenchDiagnostic _diagnostic;

        /// <summary>
        /// CRLF line separator used for every line of the generated conditions text.
        /// </summary>
        private readonly string lineFeed = "\r\n";

        /// <summary>
        /// Handlers are attached only when an instance is assigned through Project, not to the
        /// instance created by this initializer.
        /// </summary>
        private ATEasyProject project = new();
        public ATEasyProject Project
        {
            get => project;
            set
            {
                // Reference comparison, so assigning the same instance again does nothing. The old
                // instance is detached before the new one is attached, so it stops reporting into
                // this converter. Null is accepted on either side.
                if (project != value)
                {
                    if (project != null)
                    {
                        project.ProjectNameChanged -= ProjectConditionNameChanged;
                        project.UpdateStateChanged -= Member_UpdateStateChanged;
                    }
                    project = value;
                    if (project != null)
                    {
                        project.ProjectNameChanged += ProjectConditionNameChanged;
                        project.UpdateStateChanged += Member_UpdateStateChanged;
                    }
                    // Any real replacement marks the converter dirty, including replacement with
                    // null.
                    UpdateRequired = true;
                }
            }
        }
        /// <summary>
        /// Child updates can only set the dirty flag here, never clear it.
        /// </summary>
        private void Member_UpdateStateChanged(object sender, EventArgs e) => UpdateRequired = true;

        public event EventHandler UpdateStateChanged;
        private void OnUpdateStateChanged(EventArgs e) => UpdateStateChanged?.Invoke(this, e);

        public event EventHandler ConverterNameChanged;
        private void OnConverterNameChanged(EventArgs e) => ConverterNameChanged?.Invoke(this, e);

        /// <summary>
        /// Same subscription pattern as Project: the old set is detached, the new set attached, and
        /// any replacement marks the converter dirty.
        /// </summary>
        private ConditionSet conditionSet = new();
        public ConditionSet ConditionSet
        {
            get => conditionSet;
            set
            {
                if (conditionSet != value)
                {
                    if (conditionSet != null)
                    {
                        conditionSet.ConditionSetNameChanged -= ProjectConditionNameChanged;
                        conditionSet.UpdateStateChanged -= Member_UpdateStateChanged;
                    }
                    conditionSet = value;
                    if (conditionSet != null)
                    {
                        conditionSet.ConditionSetNameChanged += ProjectConditionNameChanged;
                        conditionSet.UpdateStateChanged += Member_UpdateStateChanged;
                    }
                    UpdateRequired = true;
                }
            }
        }

        public static string LicenseProduct { get => "CDNConverter"; }
        public static string LicenseVersion { get => "1.0"; }

        // type information
        // used for loading this specific converter type and for display generation of type information
        public static string ClassName { get => typeof(ATEasyCDNConverter).Name; }

        public static string TypeDisplayName => "ATEasy Conditions File Converter";

        public static string TypeDescription => "Converts eXpress diagnostic designs to the ATEasy conditions file format.";

        public static string TypeVersion
        {
            get
            {
                Version version = Assembly.GetExecutingAssembly().GetName().Version;
                if (version == null)
                {
                    return "0.0.0";
                }
                return $"{version.Major}.{version.Minor}.{version.Build}";
            }
        }

        /// <summary>
        /// Uses the first AssemblyCompanyAttribute, or returns an empty string when none is
        /// declared.
        /// </summary>
        public static string TypeAuthor
        {
            get
            {
                object[] customAttributes = Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(AssemblyCompanyAttribute), false);
                if (customAttributes.Length == 0)
                {
                    return "";
                }
                return ((AssemblyCompanyAttribute)customAttributes[0]).Company;
            }
        }

        /// <summary>
        /// Reads Name from both children, so Project and ConditionSet must both be non-null here.
        /// </summary>
        public string Name { get => $"ATEasy Project [{project.Name}] : Condition Set [{conditionSet.Name}]"; }

        public string Description { get => $"Converts the _diagnostic design to the ATEasy project [{project.Name}] with condition set name [{conditionSet.Name}]."; }

        public bool IsConvertable
        {
            // The project name must contain non-whitespace, but the condition set name only needs
            // a nonzero length, so a set named " " still passes.
            get => project.Name.Trim().Length > 0 && conditionSet.Name.Length > 0;
        }

        // backing field for UpdateRequired property
        private bool updateRequired = false;
        // track when changes have been made    
        public bool UpdateRequired
        {
            get => updateRequired;
            // The event fires only on an actual change, so repeated sets to the same value stay
            // silent.
            set
            {
                if (updateRequired != value)
                {
                    updateRequired = value;
                    OnUpdateStateChanged(EventArgs.Empty);
                }
            }
        }

        public WorkbenchDiagnostic Diagnostic
        {
            get => _diagnostic;
            set => _diagnostic = value;
        }

        public ProjectData Design
        {
            // Null when no diagnostic is attached.
            get => Diagnostic?.Design;
        }

        public string Filename
        {
            get => _filename;
            set
            {
                // An identical value returns early and leaves the dirty flag unchanged.
                if (_filename == value)
                {
                    return;
                }
                _filename = value;
                UpdateRequired = true;
            }
        }

        public string FullPathReference
        {
            get
            {
                // An empty result makes SaveXml fail in its catch block, and the file checks
                // simply see no file.
                if (_diagnostic == null || string.IsNullOrWhiteSpace(_filename))
                {
                    return string.Empty;
                }
                return _diagnostic.ResolvedFilename(_filename);
            }
        }

        /// <summary>
        /// Writes the backing field directly, so UpdateStateChanged is not raised for this reset.
        /// </summary>
        public void ResetUpdateRequired() => updateRequired = false;

        public ATEasyCDNConverter()
        {

        }

        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// Detaches this converter from both children. Calling it with false does nothing.
        /// </summary>
        public void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (project != null)
                {
                    project.ProjectNameChanged -= ProjectConditionNameChanged;
                    project.UpdateStateChanged -= Member_UpdateStateChanged;
                }

                if (conditionSet != null)
                {
                    conditionSet.ConditionSetNameChanged -= ProjectConditionNameChanged;
                    conditionSet.UpdateStateChanged -= Member_UpdateStateChanged;
                }
            }
        }

        private void ProjectConditionNameChanged(object sender, EventArgs e) => OnConverterNameChanged(e);

        /// <summary>
        /// Returns null when the owner has no top level or the user cancels; otherwise it delegates
        /// to LoadXml. The folder argument is passed to new Uri, so it has to form a valid absolute
        /// URI.
        /// </summary>
        public static async Task<ATEasyCDNConverter> Load(string initialDirectory, string filename, Window owner)
        {
            TopLevel topLevel = TopLevel.GetTopLevel(owner);
            if (topLevel == null)
            {
                return null;
            }

            FilePickerFileType jsonFileType = new("ATEasy CDN Converter Configuration")
            {
                Patterns = new[] { "*.rdc" }
            };

            IReadOnlyList<IStorageFile> files = await topLevel.StorageProvider.OpenFilePickerAsync(new FilePickerOpenOptions
            {
                Title = "Select ATEasy CDN Converter Configuration to Load",
                AllowMultiple = false,
                SuggestedStartLocation = await topLevel.StorageProvider.TryGetFolderFromPathAsync(new Uri(initialDirectory)),
                SuggestedFileName = !string.IsNullOrWhiteSpace(filename) ? Path.GetFileName(filename.Trim()) : null,
                SuggestedFileType = jsonFileType,
                FileTypeFilter = [jsonFileType]
            });
            if (files == null || files.Count == 0)
            {
                return null;
            }

            // With no local path the empty string reaches LoadXml, which reports a missing file
            // and returns null.
            string file_path = files[0].TryGetLocalPath() ?? string.Empty;
            return LoadXml(file_path);
        }

        /// <summary>
        /// Writes the conversion text to a user-chosen .cnd file. It returns false when there is no
        /// top level, when the picker is cancelled, or when writing throws.
        /// </summary>
        public async Task<bool> SaveAs (string initialDirectory, string projectName, bool licensed, Window owner)
        {
            TopLevel topLevel = TopLevel.GetTopLevel(owner);
            if (topLevel == null)
            {
                return false;
            }

            // Open the Save File Picker 

            IStorageFolder suggestedStartLocation = await topLevel.StorageProvider.TryGetFolderFromPathAsync(initialDirectory);
            // Falls back to the Documents folder when the given directory cannot be resolved.
            if (suggestedStartLocation == null)
            {
                suggestedStartLocation = await topLevel.StorageProvider.TryGetWellKnownFolderAsync(WellKnownFolder.Documents);
            }

            FilePickerFileType saveFileType = new("ATEasy Conditions Files")
            {
                Patterns = ["*.cnd"]
            };

            var file = await topLevel.StorageProvider.SaveFilePickerAsync(new FilePickerSaveOptions
            {
                DefaultExtension = "cnd",
                FileTypeChoices = [saveFileType],
                ShowOverwritePrompt = true,
                SuggestedFileName = System.IO.Path.GetFileNameWithoutExtension(Filename),
                SuggestedStartLocation = suggestedStartLocation,
                SuggestedFileType = saveFileType,
                Title = "Save ATEasy Conditions File As"
            });

            if (file != null)
            {
                string fullPathName = file.TryGetLocalPath() ?? string.Empty;

                // A path that fails this check skips the write, but the method still reaches the
                // final return true.
                if (FileUtil.IsValidWindowsPath(fullPathName))
                {
                    try
                    {
                        // StreamWriter truncates an existing file. Overwrite confirmation is left
                        // to the picker's ShowOverwritePrompt.
                        using (StreamWriter file_writer = new(fullPathName)) 
                        {
                            file_writer.Write(GetStringConversion(projectName, licensed));
                        }
                    }
                    catch
                    {
                        return false;
                    }
                }
            }
            else
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Lets the user choose an .rdc path for the converter's configuration and stores it in
        /// _filename without going through the Filename setter. The actual write happens in
        /// SaveXml.
        /// </summary>
        public async Task<bool> SaveXmlAs(string initialDirectory, string titleDescription, Window owner)
        {
            TopLevel topLevel = TopLevel.GetTopLevel(owner);
            if (topLevel == null)
            {
                return false;
            }

            // Open the Save File Picker 

            IStorageFolder suggestedStartLocation = await topLevel.StorageProvider.TryGetFolderFromPathAsync(initialDirectory);
            if (suggestedStartLocation == null)
            {
                suggestedStartLocation = await topLevel.StorageProvider.TryGetWellKnownFolderAsync(WellKnownFolder.Documents);
            }

            FilePickerFileType saveFileType = new("Run-Time Authoring Data Converter")
            {
                Patterns = ["*.rdc"]
            };

            var file = await topLevel.StorageProvider.SaveFilePickerAsync(new FilePickerSaveOptions
            {
                DefaultExtension = "rdc",
                FileTypeChoices = [saveFileType],
                ShowOverwritePrompt = true,
                SuggestedFileName = System.IO.Path.GetFileNameWithoutExtension(Filename),
                SuggestedStartLocation = suggestedStartLocation,
                SuggestedFileType = saveFileType,
                Title = $"Save {titleDescription} As"
            });

            if (file != null)
            {
                _filename = file.TryGetLocalPath() ?? string.Empty;
                // SaveXml is async void and is not awaited, so true means only that a path was
                // chosen, not that the write succeeded. With OverwritePrompt false, an existing
                // file is deleted rather than backed up.
                SaveXml(false, true, owner);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Writes the configuration XML to FullPathReference. Errors are reported through
        /// ErrorMessages rather than thrown, and the dirty flag is cleared only after a successful
        /// write.
        /// </summary>
        public async void SaveXml(bool OverwritePrompt, bool SaveBackup, Window owner)
        {
            string filename = FullPathReference;
            
            // generate the file to open
            try
            {
                if (File.Exists(filename))
                {
                    if (OverwritePrompt)
                    {
                        // Delete overwrites backup .BAK file
                        var msBox = MessageBoxManager.GetMessageBoxStandard("Confirm File Overwrite", $"Select OK to overwrite existing converter configuration file \"{Path.GetFileName(filename)}\".",
                            ButtonEnum.OkCancel, MsBox.Avalonia.Enums.Icon.Setting, null, WindowStartupLocation.CenterScreen);
                        // Cancel returns without writing anything. OK continues, keeping a backup
                        // when SaveBackup is set.
                        if (await msBox.ShowAsPopupAsync(owner) == MsBox.Avalonia.Enums.ButtonResult.Ok)
                        {
                            if (File.Exists(filename) && SaveBackup)
                            {
                                // "BAK" is appended without a dot, so "conv.rdc" becomes
                                // "conv.rdcBAK". An old backup is deleted first because File.Move
                                // fails when the destination exists.
                                string backup_filename = filename + "BAK";
                                if (File.Exists(backup_filename))
                                {
                                    File.Delete(backup_filename);
                                }
                                File.Move(filename, backup_filename);
                            }
                        }
                        else
                        {
                            return;
                        }
                    }
                    else
                    {
                        // Without a prompt the existing file is removed outright, and no backup is
                        // made.
                        File.Delete(filename);
                    }
                }

                XmlWriterSettings settings = new() { Encoding = Encoding.Default };

                // Stores the resolved full path, so later saves use the absolute path. The dirty
                // flag this sets is cleared after a successful write.
                Filename = filename;

                using (XmlWriter writer = XmlWriter.Create(filename, settings))
                {
                    writer.WriteStartDocument();
                    // WriteXml emits one element named by ClassName inside the document.
                    WriteXml(writer);
                    writer.WriteEndDocument();
                    writer.Close();
                }

                // Reached only when writing succeeds, so a failed save leaves UpdateRequired as it
                // was.
                ResetUpdateRequired();
            }
            catch (Exception e)
            {
                string message = $"Error - {GetType().ToString()} Save Error";
                ErrorMessages.ErrorMessage(e, message);
            }

        }

        /// <summary>
        /// Returns a converter read from the file, or null in three cases: the file is missing, the
        /// root is not this converter type, or reading throws. The first and third cases show an
        /// error message.
        /// </summary>
        public static ATEasyCDNConverter LoadXml(string filename)
        {
            ATEasyCDNConverter converter = null;
            
            try
            {
                if (File.Exists(filename))
                {
                    // Fragment conformance lets the reader start at the converter element without
                    // a full document wrapper.
                    XmlReaderSettings settings = new()
                    {
                        ConformanceLevel = ConformanceLevel.Fragment,
                        IgnoreWhitespace = false,
                        IgnoreComments = true
                    };
                    XmlReader reader = XmlReader.Create(filename, settings);

                    MlReader mlReader = new(reader);

                    if (mlReader != null)
                    {
                        if (IsConverterType(mlReader))
                        {
                            converter = mlReader.ReadClassData<ATEasyCDNConverter>(ClassName);
                        }
                        mlReader.Dispose();
                    }
                }
                else
                {
                    string error_message = $"Specified file [{filename}] does not exists.";
                    string error_title = $"Error - File Open Error";
                    ErrorMessages.ErrorMessage(error_message, error_title);
                }
            }
            catch (Exception e)
            {
                string message = $"File [{filename}] failed to load.\r\nError: {e.Message}";
                string title = $"Error - {ClassName} Load Error";
                ErrorMessages.ErrorMessage(message, title);
            }

            if (converter != null)
            {
                // Assigned through the setter, so UpdateRequired turns true whenever the path
                // differs from the value the converter already holds.
                converter.Filename = filename;
            }

            return converter;
        }

        private static bool IsConverterType(MlReader reader)
        {
            // The title is passed in for the error message that is shown when the type check
            // fails.
            return reader.IsType(typeof(ATEasyCDNConverter).Name, $"Error - Invalid File - {TypeDisplayName}");
        }
        /// <summary>
        /// Builds INI-style text: a [set name] section with program settings, one section per
        /// condition, then a [ConditionSets] section. With an empty design the output is just the
        /// header and footer, separated by blank lines.
        /// </summary>
        private string GetStringConversion(string projectName, bool licensed)
        {
            StringBuilder conv_stream = new();

            conv_stream.Append($"[{ConditionSet.Name}]");
            conv_stream.Append(lineFeed);
            conv_stream.Append($"ProgramName={projectName}");
            conv_stream.Append(lineFeed);
            conv_stream.Append($"DumpAnalyzeResultsToLog={ConditionSet.DumpAnalyzeResultsToLog}");
            conv_stream.Append(lineFeed);
            conv_stream.Append($"DisplayAnalyzeDlg={ConditionSet.DisplayAnalyzeDialog}");
            conv_stream.Append(lineFeed);
            conv_stream.Append($"MaxNumberOfFaultsToDump={ConditionSet.MaxNumberOfFaultsToDump}");
            conv_stream.Append(lineFeed);
            conv_stream.Append(lineFeed);

            if (_diagnostic != null)
            {
                ProjectData design = _diagnostic.Design;
                if (design != null)
                {
                    DiagnosticProcedure procedure = design.FirstProcedure;

                    // Existing conditions are cleared before they are rebuilt, but only when a
                    // design is present.
                    ConditionSet.Conditions.Clear();

                    // Condition sections are numbered from 1 in the order the steps appear.
                    int count = 1;

                    if (procedure != null)
                    {
                        // Any exception during step processing is swallowed. The conditions
                        // appended so far are kept, and the footer is still written.
                        try
                        {
                            foreach (DiagnosticStep step in procedure.DiagnosticSteps.Cast<DiagnosticStep>())
                            {
                                // Only steps whose execution type is MaintenanceProcedure become
                                // conditions. Steps that yield a null condition do not consume a
                                // number.
                                if (step.Execution.ExecutionType == ExecutionType.MaintenanceProcedure)
                                {
                                    Condition condition = Condition.BuildConditionFromDiagnosticStep(conditionSet, step, design, procedure);

                                    if (condition != null)
                                    {
                                        conv_stream.Append(condition.GetCondition(conditionSet.Name, count));
                                        conv_stream.Append(lineFeed);

                                        count++;

                                        // Unlicensed output stops after the first condition: count
                                        // becomes 2 after one append, and 2 > 1 breaks the loop.
                                        if (!licensed && count > 1)
                                        {
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                        catch
                        { 
                        }
                    }
                }
            }
                    
            // The footer always lists exactly one condition set, under the key ConditionSet1.
            conv_stream.Append(lineFeed);
            conv_stream.Append("[ConditionSets]\r\n");
            conv_stream.Append($"ConditionSet1={ConditionSet.Name}");
            conv_stream.Append(lineFeed);

            return conv_stream.ToString();
        }

        /// <summary>
        /// Blank project names become "&lt;Undefined&gt;". The SaveAs task is not awaited, so its
        /// result is discarded, and a null initialDirectory skips saving entirely.
        /// </summary>
        public void Convert(string projectName, string initialDirectory, bool licensed, Window owner)
        {
            if (string.IsNullOrWhiteSpace(projectName))
            {
                projectName = "<Undefined>";
            }

            if(initialDirectory != null)
                SaveAs(initialDirectory, projectName, licensed, owner);
        }

        /// <summary>
        /// Formats a section header with a name line. For example, ("Pump", "Set1", 2) gives CRLF,
        /// "[Set1.2]", CRLF, "Name=Pump", CRLF.
        /// </summary>
        private string GetCondition(string name, string cset, int count)
        {
            StringBuilder conv_stream = new();

            conv_stream.Append(lineFeed);
            conv_stream.Append($"[{cset}.{count}]");
            conv_stream.Append(lineFeed);
            conv_stream.Append($"Name={name}");
            conv_stream.Append(lineFeed);

            return conv_stream.ToString();
        }

        /// <summary>
        /// Matches node names exactly and case-sensitively. Assignment goes through the property
        /// setters, so subscriptions move and the converter becomes dirty. Returns false for any
        /// other node name.
        /// </summary>
        public bool Import(MlReader reader, string NodeName)
        {
            if (NodeName.Equals("ATEasyProject"))
            {
                Project = reader.ReadClassData<ATEasyProject>(NodeName);
            }
            else 
            if (NodeName.Equals("ConditionSet"))
            {
                ConditionSet = reader.ReadClassData<ConditionSet>(NodeName);
            }
            else
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Writes the project element and then the condition set element inside a wrapper named
        /// after the class. Import later dispatches on these child names.
        /// </summary>
        public void WriteXml(XmlWriter writer)
        {
            writer.WriteStartElement(ClassName);

            project.WriteXml(writer);
            conditionSet.WriteXml(writer);

            writer.WriteEndElement();
        }

        public void ReaderPostProcessing(MlReader reader)
        {
            // Clears the dirty flag that Import's setters raised while the file was being read.
            ResetUpdateRequired();
        }

        /// <summary>
        /// Copies values into the existing children instead of replacing them, so current event
        /// subscriptions stay in place. A null source leaves everything unchanged.
        /// </summary>
        public void Update(ATEasyCDNConverter converter)
        {
            if (converter == null)
            {
                return;
            }

            if (converter.Project != null)
            {
                Project.Update(converter.Project);
            }

            if (converter.ConditionSet != null)
            {
                ConditionSet.Update(converter.ConditionSet);
            }

            // Goes through the setter, so a different filename marks the converter dirty.
            Filename = converter.Filename;
        }
    }
}
