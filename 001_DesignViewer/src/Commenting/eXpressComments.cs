/*
 * Holds a design's review comments as groups of per-entity comment lists, kept sorted by each
 * group's HashCode so that adding, removing and looking up a group is a binary search over one
 * list. Panels and editors change comments through AddNewProposedValue and SetFromEditor, and the
 * collection raises events to tell listeners what changed. Each group's own UpdateStateChanged is
 * forwarded into the UpdateRequired flag, so any edit inside a group marks the whole collection as
 * needing to be saved. The collection loads from a "Redlines" XML file through the IXmlReader hook
 * Import. It writes itself back out either as that redline XML or as an eXpressML document, using
 * the ProjectData held in Design.
 */
using Avalonia.Controls;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Xml;
using MsBox.Avalonia;
using MsBox.Avalonia.Enums;

using EVRALIX.Project;
using EVRALIX.Project.Design;
using EVRALIX.Xml;
using EVRALIX.Utility;
using DesignViewer.ViewModels;


namespace DesignViewer.Commenting
{
    public class eXpressComments : IXmlReader, IEnumerable<eXpressComment>, IDisposable
    {
        /// <summary>
        /// Backing field for UpdateRequired; ResetUpdateRequired clears it directly, so that reset
        /// raises no UpdateStateChanged.
        /// </summary>
        bool updateRequired = false;

        /// <summary>
        /// Raised when groups are added to or removed from the list, or when the whole list is
        /// cleared.
        /// </summary>
        public event EventHandler CollectionChanged;
        protected virtual void OnCollectionChanged(EventArgs e)
        {
            CollectionChanged?.Invoke(this, e);
        }

        /// <summary>
        /// Raised when the set of comments changes through Add or Remove with notify set to true.
        /// </summary>
        public event EventHandler CommentsChanged;
        protected virtual void OnCommentsChanged(EventArgs e)
        {
            CommentsChanged?.Invoke(this, e);
        }

        /// <summary>
        /// Raised only when UpdateRequired actually flips, and also raised directly when
        /// AddNewProposedValue drops a comment that was reverted.
        /// </summary>
        public event EventHandler UpdateStateChanged;
        private void OnUpdateStateChanged(EventArgs e)
        {
            UpdateStateChanged?.Invoke(this, e);
        }

        /// <summary>
        /// Raised by SetFromEditor after the proposed value has already been given its new text.
        /// </summary>
        public event CommentChangedHandler CommentChangedFromEditor;
        protected void OnCommentChangedFromEditor(ProposedValue proposedValue)
        {
            CommentChangedFromEditor?.Invoke(this, new CommentChangedArgs(proposedValue));
        }

        /// <summary>
        /// Raised when a comment is created or changed through AddNewProposedValue; its raiser is
        /// public, so other code can also trigger it.
        /// </summary>
        public event CommentChangedHandler CommentChangedFromPanel;
        public void OnCommentChangedFromPanel(ProposedValue proposedValue)
        {
            CommentChangedFromPanel?.Invoke(this, new CommentChangedArgs(proposedValue));
        }

        /// <summary>
        /// The proposed value is changed before the event fires, so handlers read the new text from
        /// the value they receive.
        /// </summary>
        public void SetFromEditor(ProposedValue proposedValue, string newValue)
        {
            proposedValue.NewValue = newValue;
            OnCommentChangedFromEditor(proposedValue); 
        }

        public ProjectData Design { get; set; }

        /// <summary>
        /// Setting the same value again is ignored, so listeners see one UpdateStateChanged per
        /// real change of state.
        /// </summary>
        public bool UpdateRequired
        {
            get { return updateRequired; }
            set
            {
                if (updateRequired != value)
                {
                    updateRequired = value;
                    OnUpdateStateChanged(EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Clears the flag here and in every group without going through the setter, so no
        /// UpdateStateChanged is raised for the reset.
        /// </summary>
        public void ResetUpdateRequired()
        {
            updateRequired = false;
            foreach (var eec in _list)
            {
                eec.ResetUpdateRequired();
            }
        }

        /// <summary>
        /// Attached to every group that enters the list; any change inside a group marks the
        /// collection dirty.
        /// </summary>
        private void Object_UpdateStateChanged(object sender, EventArgs e)
        {
            UpdateRequired = true;
        }

        /// <summary>
        /// Totals the comments across all groups rather than counting the groups; use the indexer
        /// bounds for the number of groups.
        /// </summary>
        public int Count
        {
            get
            {
                int count = 0;
                foreach (var eec in _list)
                {
                    count += eec.Count;
                }
                return count;
            }
        }

        /// <summary>
        /// Returns the first comment of the group with the lowest hash, or null when there are no
        /// groups.
        /// </summary>
        public eXpressComment FirstComment
        {
            get
            {
                if (_list.Count == 0)
                {
                    return null;
                }
                return _list[0].FirstComment;
            }
        }

        /// <summary>
        /// Indexes the groups in hash order; an out-of-range index returns null instead of
        /// throwing.
        /// </summary>
        public eXpressEntityComments this[int index]
        {
            get
            {
                if (index < 0 || index >= _list.Count)
                {
                    return null;
                }
                return _list[index];
            }
        }

        public string Filename { get; set; } = "";

        public eXpressCommentsPublisher Publisher { get; set; } = new eXpressCommentsPublisher();

        public eXpressCommentsVersion RedlineVersion { get; set; } = new eXpressCommentsVersion();

        public string ModelID { get; set; } = "";

        public string ModelFilename { get; set; } = "";

        /// <summary>
        /// Invariant: sorted by ascending HashCode, with each group subscribed to
        /// Object_UpdateStateChanged while it is in the list. Every search in this class relies on
        /// that order.
        /// </summary>
        readonly List<eXpressEntityComments> _list = new List<eXpressEntityComments>();

        public eXpressComments()
        {
            
        }

        /// <summary>
        /// Builds the publisher and version records from the given text. Design is assigned first
        /// because the version constructor is passed Design.
        /// </summary>
        public eXpressComments(ProjectData design, string name, string description, string address, string supportContact, string revision, string purpose, string history)
        {
            Design = design;
            Publisher = new eXpressCommentsPublisher(name, description, address, supportContact);
            RedlineVersion = new eXpressCommentsVersion(Design, revision, purpose, history);
        }
        #region IDisposable members
        bool disposedValue;
        /// <summary>
        /// Detaches every delegate from each event walked below and then disposes all groups
        /// through Clear; a second call does nothing once disposedValue is set.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    if (CollectionChanged != null)
                    {
                        foreach (var d in CollectionChanged.GetInvocationList().Cast<EventHandler>())
                        {
                            CollectionChanged -= d;
                        }
                    }
                    if (UpdateStateChanged != null)
                    {
                        foreach (var d in UpdateStateChanged.GetInvocationList().Cast<EventHandler>())
                        {
                            UpdateStateChanged -= d;
                        }
                    }
                    if (CommentsChanged != null)
                    {
                        foreach (var d in CommentsChanged.GetInvocationList().Cast<EventHandler>())
                        {
                            CommentsChanged -= d;
                        }
                    }
                    if (CommentChangedFromEditor != null)
                    {
                        foreach (var d in CommentChangedFromEditor.GetInvocationList().Cast<CommentChangedHandler>())
                        {
                            CommentChangedFromEditor -= d;
                        }
                    }
                    Clear();
                }
                disposedValue = true;
            }
        }

        public void Dispose()
        {
            Dispose(disposing: true);
            GC.SuppressFinalize(this);
        }

        #endregion

        /// <summary>
        /// Each group is unsubscribed before it is disposed, so a disposed group can no longer set
        /// UpdateRequired.
        /// </summary>
        public void Clear()
        {
            foreach (var eec in _list)
            { 
                eec.UpdateStateChanged -= Object_UpdateStateChanged;
                eec.Dispose();
            }
            _list.Clear();
            // Goes through the setter, so UpdateStateChanged fires if the flag was false.
            UpdateRequired = true;

            OnCollectionChanged(EventArgs.Empty);
        }

        /// <summary>
        /// Inserts a group at its sorted position. A null group, a group whose HashCode is 0 and a
        /// group whose hash is already present are all dropped silently. When notify is false
        /// nothing is raised and UpdateRequired is left unchanged.
        /// </summary>
        public void Add(eXpressEntityComments entityComments, bool notify)
        {
            if (entityComments == null)
            {
                return;
            }

            // add the comment in hash list order
            var hash = entityComments.HashCode;
            if (hash == 0) { return; }
            // Lower-bound search: with hashes [3,7,9] and hash 8, entry 1 (7<8) moves lower to 2,
            // entry 2 (9 is not <8) moves upper to 2, and the group is inserted at index 2, giving
            // [3,7,8,9].
            int lower = 0;
            int entry, range = _list.Count;
            int upper = range;
            // binary search the list
            while (lower < upper)
            {
                entry = lower + ((upper - lower) / 2);
                if (_list[entry].HashCode < hash)
                {
                    lower = entry + 1;
                }
                else
                {
                    upper = entry;
                }
            }
            // see if existing entry
            if (lower < range && _list[lower].HashCode == hash)
                    return;    // exit if already in existence
            if (lower == _list.Count)
            {
                _list.Add(entityComments);
            }
            else
            {
                _list.Insert(lower, entityComments);
            }
            // Subscribed only after the group is actually in the list, which keeps the invariant
            // of _list.
            entityComments.UpdateStateChanged += Object_UpdateStateChanged;

            if (notify)
            {
                UpdateRequired = true;
                OnCollectionChanged(EventArgs.Empty);
                OnCommentsChanged(EventArgs.Empty);
            }
        }

        /// <summary>
        /// Returns true when the comment is null or its group was found, even if no comment in that
        /// group matched; returns false only when no group has the comment's hash.
        /// </summary>
        public bool Remove(eXpressComment comment, bool notify)
        {
            if (comment == null)
            {
                return true;
            }

            // find in the hash list
            var hash = eXpressEntityComments.CalculateHashCode(comment);
            int lower = 0;
            int entry, upper = _list.Count;
            int range = upper;
            // binary search the list
            while (lower < upper)
            {
                entry = lower + ((upper - lower) / 2);
                if (_list[entry].HashCode < hash)
                {
                    lower = entry + 1;
                }
                else
                {
                    upper = entry;
                }
            }
            if (lower < range && _list[lower].HashCode == hash)
            {
                var ecs = _list[lower];
                // Matching comments are only flagged here; PurgeNotFound then removes everything
                // whose FoundComment is false, so no entries are removed while the loop is still
                // indexing.
                for (int i = ecs.Count - 1; i >= 0; i--)
                {
                    if (ecs[i].Equals(comment))
                    {
                        ecs[i].FoundComment = false;
                    }
                }
                ecs.PurgeNotFound();
                // A group left with no comments is unsubscribed, disposed and removed so the list
                // never keeps empty groups after a Remove.
                if (!ecs.ContainsComments)
                {
                    ecs.UpdateStateChanged -= Object_UpdateStateChanged;
                    ecs.Dispose(); 
                    _list.RemoveAt(lower);
                }

                if (notify)
                {
                    UpdateRequired = true;
                    OnCommentsChanged(EventArgs.Empty);
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// Uses the element ID directly as the hash key for the same lower-bound search; returns
        /// null when no group has that key.
        /// </summary>
        public eXpressEntityComments FindByElementID(int elementID)
        {
            // perform the binary search
            var hash = elementID;
            int lower = 0;
            int entry, upper = _list.Count;
            int range = upper;
            // binary search the list
            while (lower < upper)
            {
                entry = lower + ((upper - lower) / 2);
                if (_list[entry].HashCode < hash)
                {
                    lower = entry + 1;
                }
                else
                {
                    upper = entry;
                }
            }
            if (lower < range && _list[lower].HashCode == hash)
            {
                return _list[lower];
            }
            return null;
        }

        /// <summary>
        /// Finds the element's group as FindByElementID does, then asks that group for the comment
        /// on the named field; null if either lookup fails.
        /// </summary>
        public eXpressComment FindByElementIDandFieldName(int elementID, string fieldName)
        {
            // perform the binary search
            var hash = elementID;
            int lower = 0;
            int entry, upper = _list.Count;
            int range = upper;
            // binary search the list
            while (lower < upper)
            {
                entry = lower + ((upper - lower) / 2);
                if (_list[entry].HashCode < hash)
                {
                    lower = entry + 1;
                }
                else
                {
                    upper = entry;
                }
            }
            if (lower < range && _list[lower].HashCode == hash)
            {
                return _list[lower].FindByFieldName(fieldName);
            }
            return null;
        }

        /// <summary>
        /// Never returns null: an unknown element ID yields an empty list, so callers can enumerate
        /// the result directly.
        /// </summary>
        public List<eXpressComment> FindAllByElementID(int elementID)
        {
            // perform the binary search
            var hash = elementID;
            int lower = 0;
            int entry, upper = _list.Count;
            int range = upper;
            // binary search the list
            while (lower < upper)
            {
                entry = lower + ((upper - lower) / 2);
                if (_list[entry].HashCode < hash)
                {
                    lower = entry + 1;
                }
                else
                {
                    upper = entry;
                }
            }
            if (lower < range && _list[lower].HashCode == hash)
            {
                return _list[lower].FindAll(elementID);
            }
            return new List<eXpressComment>();
        }

        #region File Reading/Writing
        /// <summary>
        /// Only a file URI whose local file exists is loaded, with the file's directory as the root
        /// path; any other URI, including null, returns null.
        /// </summary>
        public static eXpressComments? LoadXML(Uri URI)
        {
            eXpressComments result;
            if (URI != null && URI.IsFile && File.Exists(URI.LocalPath))
            {
                string root = Path.GetDirectoryName(URI.LocalPath) ?? "";
                result = LoadXML(URI.LocalPath, root);
            }
            else
            {
                result = null;
            }
            return result;
        }

        // load a redlines file
        public static eXpressComments LoadXML(string filename, string rootPath)
        {
            eXpressComments result = null;
            try
            {
                // is it a full path
                if (!File.Exists(filename))
                {
                    try
                    {
                        filename = Path.Combine(rootPath, filename);
                    }
                    catch
                    { }
                }
                if (File.Exists(filename))
                {
                    XmlParserContext context;
                    XmlNamespaceManager nsm = new XmlNamespaceManager(new NameTable());
                    context = new XmlParserContext(null, nsm, null, XmlSpace.Preserve);
                    using (Stream stream = new FileStream(filename, FileMode.Open, FileAccess.Read))
                    {
                        using (XmlTextReader reader = new XmlTextReader(stream, XmlNodeType.Document, context))
                        {
                            // A null resolver stops the reader from fetching external resources
                            // referenced by the document.
                            reader.XmlResolver = null;
                            using (MlReader xmlReader = new MlReader(reader))
                            {
                                // The root node is checked before any data is read, so a file of
                                // another type produces a null result.
                                if (xmlReader != null && IsRedlineFile(xmlReader))
                                {
                                    // The file name and root path are made available to objects
                                    // created during ReadClassData, then cleared so they do not
                                    // outlive this load.
                                    xmlReader.Parameters = new object[] { filename, rootPath };
                                    result = xmlReader.ReadClassData<eXpressComments>("RedLines");
                                    xmlReader.Parameters = null;
                                }
                            }
                        }
                    }
                }
                else
                {
                    // A missing file is reported to ErrorLog and leaves the result null.
                    ErrorLog.Report(new FileNotFoundException("Unable to locate file " + filename));
                }
            }
            catch (Exception ex)
            {
                var msg = ex.Message;
            }
            return result;
        }

        static private bool IsRedlineFile(MlReader reader)
        {
            return reader.IsType("Redlines", "Error - Invalid eXpress Design Viewer Redline File");
        }

        /// <summary>
        /// Called by MlReader for each child node of the loaded element; returning false tells the
        /// reader this node was not handled here.
        /// </summary>
        bool IXmlReader.Import(MlReader reader, string NodeName)
        {
            if (NodeName.Equals("Publisher"))
            {
                reader.ReadObjectData(Publisher, NodeName);
            }
            else if (NodeName.Equals("Version"))
            {
                reader.ReadObjectData(RedlineVersion, NodeName);
            }
            else if (NodeName.Equals("ModelID"))
            {
                ModelID = reader.ReadTextNodeValue(NodeName) ?? "";
            }
            else if (NodeName.Equals("CommentHashList"))
            {
                // Each CommentHashList node becomes one group, placed at its lower-bound position
                // so _list stays sorted as the groups arrive in any order.
                var ehl = reader.ReadClassData<eXpressEntityComments>(NodeName);
                if (ehl != null)
                {
                    // add the comment entity list
                    var hash = ehl.HashCode;
                    int lower = 0;
                    int entry, range = _list.Count;
                    int upper = range;
                    // binary search the list
                    while (lower < upper)
                    {
                        entry = lower + ((upper - lower) / 2);
                        if (_list[entry].HashCode < hash)
                        {
                            lower = entry + 1;
                        }
                        else
                        {
                            upper = entry;
                        }
                    }

                    if (lower == _list.Count)
                    {
                        _list.Add(ehl);
                    }
                    else
                    {
                        _list.Insert(lower, ehl);
                    }
                    // Loaded groups get the same subscription as added ones, so later edits mark
                    // the collection dirty.
                    ehl.UpdateStateChanged += Object_UpdateStateChanged;
                }
            }
            else
            {
                return false;
            }
            return true;
        }
        #endregion

        #region IXmlWriter members

        /// <summary>
        /// Stores the target name in Filename before saving, so later saves without a name go to
        /// the same file.
        /// </summary>
        public void SaveXML(string Filename, bool OverwritePrompt, bool SaveBackup)
        {
            this.Filename = Filename;
            SaveXML(OverwritePrompt, SaveBackup);
        }

        public void SaveXML(Uri URI, bool OverwritePrompt, bool SaveBackup)
        {
            Filename = URI.LocalPath;
            SaveXML(OverwritePrompt, SaveBackup);
        }

        /// <summary>
        /// async void: the call returns to its caller at the first await, possibly before the file
        /// is written, and failures are only sent to ErrorLog. Nothing is written when Design is
        /// null.
        /// </summary>
        public async void SaveXML(bool OverwritePrompt, bool SaveBackup)
        {
            if (Design == null)
            {
                // nothing to write
                return;
            }
            // continue writing the data to the file
            try
            {
                // An existing file is either confirmed and optionally backed up, or deleted
                // outright when no prompt is wanted; a new file is then always created from
                // scratch.
                if (File.Exists(Filename))
                {
                    // does this file need to be overwritten?
                    if (OverwritePrompt)
                    {
                        var filename = Path.GetFileName(Filename);
                        var message = string.Format("Select OK to overwrite existing eXpress Comment file \"{0}\".", filename);
                        var msBox = MessageBoxManager.GetMessageBoxStandard("eXpress Comment Overwrite Confirmation", message, ButtonEnum.OkCancel, Icon.Question);
                        // Without a main window to own the dialog, the save is abandoned rather
                        // than overwriting without confirmation.
                        var owner = MainWindowViewModel.GetMainWindow();
                        if (owner != null)
                        {
                            var result = await msBox.ShowAsPopupAsync(owner);
                            if (result == ButtonResult.Ok)
                            {
                                if (File.Exists(Filename) && SaveBackup)
                                {
                                    // The backup name is the full file name with "BAK" appended,
                                    // so "notes.xml" becomes "notes.xmlBAK"; an older backup of
                                    // that name is deleted first so the move cannot collide.
                                    string savFilename = Filename + "BAK";
                                    if (File.Exists(savFilename))
                                    {
                                        File.Delete(savFilename);
                                    }
                                    File.Move(Filename, savFilename);
                                }
                            }
                            else
                            {
                                return;     // save was cancelled
                            }
                        }
                        else
                        {
                            return;
                        }
                    }
                    else
                    {
                        File.Delete(Filename);
                    }
                }
                // create new file
                XmlWriterSettings xws = new XmlWriterSettings
                {
                    Encoding = Encoding.Default,
                    Indent = true
                };

                // The whole collection is written in one pass inside a using block, so the file
                // handle is released even if WriteXml throws.
                using (XmlWriter writer = XmlWriter.Create(Filename, xws))
                {
                    writer.WriteStartDocument();
                    WriteXml(writer, Design);
                    writer.WriteEndDocument();
                    writer.Close();
                }
            }
            catch (Exception ex)
            {
                ErrorLog.Report(ex);
            }
        }

        /// <summary>
        /// Looks up the design instance whose external model ID equals ModelID, then that
        /// instance's design comments; either may be missing, and null is then passed on to each
        /// comment.
        /// </summary>
        public void WriteXml(XmlWriter writer, ProjectData design)
        {
            writer.WriteStartElement("Redlines");
            var designInstance = design.DesignInstances.Find(di => di.Model_Ext_ID == ModelID);
            var designComments = designInstance == null ? null : design.DesignComments.Find(dc => dc.Instance_ID == designInstance.Instance_ID);
            // Enumerating this yields individual comments across all groups in hash order, not the
            // groups themselves.
            foreach (var eec in this)
            {
                eec.WriteXml(writer, designComments);
            }
            writer.WriteEndElement();
        }

        /// <summary>
        /// Writes an eXpressML document: a Version block describing the export and the tool, then a
        /// Comments block. Revision, purpose and history come from the eXpressComments argument,
        /// not from this object's RedlineVersion.
        /// </summary>
        public void WriteeXpressMLXml(XmlWriter writer, ProjectData design, eXpressCommentsCollection eXpressComments)
        {
            writer.WriteStartElement("eXpressML");

            writer.WriteStartElement("Version");
            // The time part uses hyphens instead of colons, following the pattern
            // yyyy-MM-ddTHH-mm-ss.
            writer.WriteElementString("Date", string.Format("{0:yyyy-MM-dd}T{0:HH-mm-ss}", DateTime.Now));
            if (!string.IsNullOrWhiteSpace(eXpressComments?.RedlineVersion?.Revision))
            {
                writer.WriteElementString("Revision", eXpressComments.RedlineVersion.Revision);
            }
            // Joins the non-blank publisher fields from RedlineOptions. After the name, each later
            // field is preceded by an extra line break, so name "A" and description "B" give "A",
            // a line break, then "B" and a trailing line break. A third field "C" would follow a
            // blank line.
            StringBuilder sb = new StringBuilder();
            if (!string.IsNullOrWhiteSpace(RedlineOptions.PublisherName))
            {
                sb.Append(RedlineOptions.PublisherName);
            }
            if (!string.IsNullOrWhiteSpace(RedlineOptions.PublisherDescription))
            {
                if (sb.Length > 0)
                {
                    sb.AppendLine();
                }
                sb.AppendLine(RedlineOptions.PublisherDescription);
            }
            if (!string.IsNullOrWhiteSpace(RedlineOptions.PublisherLocation))
            {
                if (sb.Length > 0)
                {
                    sb.AppendLine();
                }
                sb.AppendLine(RedlineOptions.PublisherLocation);
            }
            if (!string.IsNullOrWhiteSpace(RedlineOptions.PublisherContact))
            {
                if (sb.Length > 0)
                {
                    sb.AppendLine();
                }
                sb.AppendLine(RedlineOptions.PublisherContact);
            }
            // Implementer is omitted entirely when every publisher field is blank.
            if (sb.Length > 0)
            {
                writer.WriteElementString("Implementer", sb.ToString());
            }
            writer.WriteStartElement("Tool");
            writer.WriteElementString("Name", "eXpress Design Viewer");
            writer.WriteElementString("Version", DesignViewer.HelpResources.AboutDesignViewer.AssemblyVersion);
            writer.WriteEndElement();

            if (!string.IsNullOrWhiteSpace(eXpressComments?.RedlineVersion?.Purpose))
            {
                writer.WriteElementString("Purpose", eXpressComments.RedlineVersion.Purpose);
            }
            if (!string.IsNullOrWhiteSpace(eXpressComments?.RedlineVersion?.History))
            {
                writer.WriteElementString("History", eXpressComments.RedlineVersion.History);
            }
            writer.WriteEndElement();

            writer.WriteStartElement("Comments");
            // Same instance lookup as WriteXml, but here no comments are written at all unless
            // both the instance and its design comments are found; the Comments element is still
            // emitted empty.
            var designInstance = design.DesignInstances.Find(di => di.Model_Ext_ID == ModelID);
            var designComments = designInstance == null ? null : design.DesignComments.Find(dc => dc.Instance_ID == designInstance.Instance_ID);
            // One GUID is generated per export and shared by every comment written in this call.
            var globalID = Guid.NewGuid();
            if (designInstance != null && designComments != null)
            {
                foreach (var eec in this)
                {
                    eec.WriteeXpressMLXml(writer, design, designInstance, designComments, globalID);
                }
            }
            writer.WriteEndElement();
            writer.WriteEndElement();
        }


        #endregion

        /// <summary>
        /// Groups the comment under its primary element's ID, using -1 when it has no primary
        /// element. A new group is added without notification, and Add drops it if its hash is 0.
        /// </summary>
        internal void AddComment(eXpressComment comment)
        {
            var x = comment.PrimaryElement?.ElementID ?? -1;
            int id = Convert.ToInt32(x);
            var item = FindByElementID(id);
            if (item == null)
            {
                item = new eXpressEntityComments(comment);
                Add(item, false);
            }
            else
            {
                item.AddIfRequired(comment);
            }
        }

        /// <summary>
        /// Creates, updates or withdraws the comment for one field of an entity, comparing the
        /// proposed new value with the entity's current value. A null proposedValue means a
        /// free-text comment: it is stored as CommentText holding currentValue, and its field name
        /// counts as empty.
        /// </summary>
        public eXpressComment AddNewProposedValue(eXpressCommentEntityType redlineEntityType,
                                                   eXpressCommentEntityType secondaryType,
                                                   ProposedValue proposedValue,
                                                   string currentValue,
                                                   int entityID, int secondaryID = 0)
        {
            string newValue = proposedValue?.NewValue ?? string.Empty;
            string fieldName = proposedValue?.FieldName ?? string.Empty;

            eXpressEntityComments entityComments = FindByElementID(entityID);
            eXpressComment comment = null;
            if (entityComments != null)
            {
                comment = entityComments.FindByFieldName(fieldName);
            }
            // No comment exists for this field yet: one is created only when the value really
            // changes or for a free-text comment; otherwise null is returned and nothing is
            // raised.
            if (comment == null)
            {
                if (newValue != currentValue || proposedValue == null)  // second expression allows commentText field to contain a comment
                {
                    comment = new eXpressComment()
                    {
                        GlobalID = Guid.NewGuid(),
                        PrimaryElement = new CommentElement()
                        {
                            ElementID = entityID,
                            IdType = eXpressIDType.eXpressID,
                            ElementType = redlineEntityType
                        },
                    };
                    // A zero secondaryID means there is no secondary element, so only non-zero IDs
                    // get one.
                    if (secondaryID != 0)
                    {
                        comment.SecondaryElement = new CommentElement
                        {
                            ElementID = secondaryID,
                            IdType = eXpressIDType.eXpressID,
                            ElementType = secondaryType
                        };
                    }
                    if (proposedValue != null)
                    {
                        comment.ProposedValue = proposedValue;
                    }
                    else
                    {
                        comment.CommentText = currentValue;
                    }
                    // A new group is added with notification, which also sets UpdateRequired and
                    // raises CollectionChanged and CommentsChanged; AddIfRequired runs for both
                    // new and existing groups.
                    if (entityComments == null)
                    {
                        entityComments = new eXpressEntityComments(comment);
                        Add(entityComments, true);
                    }
                    entityComments.AddIfRequired(comment);

                    OnCommentChangedFromPanel(proposedValue);
                }
                // Returns here, before the UpdateRequired step below, in both the created and
                // not-created cases.
                return comment;
            }
            else
            {
                // The proposed value now equals the current value, so the existing comment is
                // withdrawn, and its group is dropped from the list once it holds no comments.
                if (newValue == currentValue)
                {
                    if (entityComments != null)
                    {
                        if (comment != null)
                        {
                            entityComments.Remove(comment);
                        }
                        if (entityComments.Count == 0)
                        {
                            _list.Remove(entityComments);
                        }
                        // These events are raised directly, so UpdateStateChanged fires here even
                        // though the UpdateRequired property may not change.
                        OnCollectionChanged(EventArgs.Empty);
                        OnUpdateStateChanged(EventArgs.Empty);
                    }
                }
                else
                {
                    // An existing proposed value takes the new text; a comment with no proposed
                    // value instead has its text replaced by currentValue.
                    if (comment.ProposedValue != null)
                        comment.ProposedValue.NewValue = newValue;
                    else
                        comment.CommentText = currentValue;
                    
                    OnCommentChangedFromPanel(comment.ProposedValue);
                }
            }
            // Reached only when a comment already existed, whether it was withdrawn or updated;
            // the returned comment is the one that was found, even if it was just removed.
            UpdateRequired = true;
            return comment; 
        }

        /// <summary>
        /// Flattens the groups into one sequence of comments, in ascending group hash order and
        /// each group's own order within it.
        /// </summary>
        public IEnumerator<eXpressComment> GetEnumerator()
        {
            foreach (var ec in _list)
            {
                foreach (eXpressComment comment in ec)
                {
                    yield return comment;
                }
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }
    }
}
