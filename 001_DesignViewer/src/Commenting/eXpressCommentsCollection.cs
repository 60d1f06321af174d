/*
 * Keeps redline comments for the models of one design in buckets sorted ascending by a string hash
 * of each ModelID. Add, Remove, FindByModelID and the CommentsHashList import all find a bucket
 * with the same lower-bound binary search, then match the full ModelID inside it. The lookup
 * helpers turn a design instance or model ID into a model's comments object and pass element and
 * field searches on to it. Change notices flow upward: a bucket's UpdateStateChanged sets
 * UpdateRequired here, and comment, editor and panel events of each added model are re-raised with
 * this collection as sender. LoadXML reads a file rooted at EDVRedlines through MlReader and the
 * Import methods, SaveXML writes the same root with WriteXml, and SaveByModelExtID writes one file
 * per model.
 */
using EVRALIX.Project;
using EVRALIX.Utility;
using EVRALIX.Xml;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Xml;

namespace DesignViewer.Commenting
{
    /// <summary>
    /// Enumerating yields every model's comments object in ascending bucket hash order, and within
    /// a bucket in the order the bucket stores them.
    /// </summary>
    public class eXpressCommentsCollection : IXmlReader, IEnumerable<eXpressComments>, IDisposable
    {
        public static string EDVRedlines_Version { get { return "1.0"; } }

        #region Events

        public event EventHandler CollectionChanged;
        protected virtual void OnCollectionChanged(EventArgs e)
        {
            CollectionChanged?.Invoke(this, e);
        }

        public event EventHandler CommentsChanged;
        protected virtual void OnCommentsChanged(EventArgs e)
        {
            CommentsChanged?.Invoke(this, e);
        }

        public event EventHandler UpdateStateChanged;
        private void OnUpdateStateChanged(EventArgs e)
        {
            UpdateStateChanged?.Invoke(this, e);
        }

        public event CommentChangedHandler CommentChangedFromEditor;
        protected void OnCommentChangedFromEditor(ProposedValue proposedValue)
        {
            this.CommentChangedFromEditor?.Invoke(this, new CommentChangedArgs(proposedValue));
        }

        public event CommentChangedHandler CommentChangedFromPanel;
        /// <summary>
        /// Raising the panel notice also raises CommentsChanged, whereas OnCommentChangedFromEditor
        /// raises only its own event.
        /// </summary>
        public void OnCommentChangedFromPanel(ProposedValue proposedValue)
        {
            this.CommentChangedFromPanel?.Invoke(this, new CommentChangedArgs(proposedValue));
            OnCommentsChanged(EventArgs.Empty);
        }

        /// <summary>
        /// NewValue is stored before the notice goes out, so CommentChangedFromEditor handlers
        /// already see the edited value.
        /// </summary>
        public void SetFromEditor(ProposedValue proposedValue, string newValue)
        {
            proposedValue.NewValue = newValue;
            OnCommentChangedFromEditor(proposedValue);
        }

        #endregion  Events

        #region Properties

        /// <summary>
        /// Null after the parameterless constructor. WriteXml, SaveByModelExtIDAsync,
        /// AddNewProposedValue and the instance-ID lookups return early or return null until it is
        /// assigned.
        /// </summary>
        public ProjectData Design { get; set; }

        /// <summary>
        /// SaveXMLAsync assigns this before any overwrite prompt, so it changes even when the user
        /// declines and nothing is written.
        /// </summary>
        public string Filename { get; set; } = "";

        public eXpressCommentsPublisher Publisher { get; set; } = new eXpressCommentsPublisher();

        public eXpressCommentsVersion RedlineVersion { get; set; } = new eXpressCommentsVersion();

        private bool updateRequired = false;
        /// <summary>
        /// The setter raises UpdateStateChanged only when the value flips. Repeated true
        /// assignments from bucket notices therefore produce one event until ResetUpdateRequired
        /// clears the flag.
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
        /// Clears the flag here and in every bucket by writing backing fields directly, so the
        /// reset itself raises no UpdateStateChanged.
        /// </summary>
        public void ResetUpdateRequired()
        {
            updateRequired = false;
            foreach (eXpressCommentsHashCodeList comment in _list)
            {
                comment.ResetUpdateRequired();
            }
        }
        /// <summary>
        /// Subscribed to each bucket when it enters _list and unsubscribed before the bucket is
        /// disposed. Any change inside any bucket marks the whole collection as needing an update.
        /// </summary>
        private void Object_UpdateStateChanged(object sender, EventArgs e)
        {
            UpdateRequired = true;
        }

        /// <summary>
        /// Sums the Count of every model comments object in every bucket, so it counts what the
        /// models hold rather than the models themselves. ModelCount gives the number of models.
        /// </summary>
        public int Count
        {
            get
            {
                int count = 0;
                foreach (eXpressCommentsHashCodeList list in _list)
                {
                    for (int i = 0; i < list.Count; i++)
                    {
                        count += list[i].Count;
                    }
                }
                return count;
            }
        }
        public int ModelCount
        {
            get
            {
                int count = 0;
                foreach (eXpressCommentsHashCodeList list in _list)
                {
                    count += list.Count;
                }
                return count;
            }
        }

        /// <summary>
        /// Indexes buckets, not models, and returns null for an index outside 0 to _list.Count - 1
        /// instead of throwing.
        /// </summary>
        public eXpressCommentsHashCodeList this[int index]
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
        #endregion


        #region Local Variables
        /// <summary>
        /// Buckets kept sorted ascending by HashCode. Every insertion goes to the lower-bound
        /// position, which keeps the binary searches in Add, Remove, FindByModelID and Import
        /// valid. Each bucket holds the models whose ModelIDs share one hash.
        /// </summary>
        private readonly List<eXpressCommentsHashCodeList> _list = new List<eXpressCommentsHashCodeList>();
        private bool disposedValue;
        #endregion

        #region Constructors
        public eXpressCommentsCollection()
        {

        }

        /// <summary>
        /// Publisher and RedlineVersion are rebuilt from the given texts, and the version object
        /// also receives the design.
        /// </summary>
        public eXpressCommentsCollection(ProjectData design, 
                                         string name, 
                                         string description, 
                                         string address,
                                         string supportContact,
                                         string revision,
                                         string purpose,
                                         string history)
        {
            Design = design;
            Publisher = new eXpressCommentsPublisher(name, description, address, supportContact);
            RedlineVersion = new eXpressCommentsVersion(Design, revision, purpose, history);
        }
        #endregion

        #region Cleanup/Dispose
        /// <summary>
        /// Every subscriber of the five public events is detached before Clear runs, so the
        /// CollectionChanged and UpdateStateChanged notices that Clear raises reach no handler.
        /// disposedValue turns later calls into no-ops.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    // Dispose of managed state (managed objects) here.
                    if (CollectionChanged != null)
                    {
                        foreach (EventHandler del in CollectionChanged.GetInvocationList().Cast<EventHandler>())
                        {
                            CollectionChanged -= del;
                        }
                    }
                    if (UpdateStateChanged != null)
                    {
                        foreach (EventHandler del in UpdateStateChanged.GetInvocationList().Cast<EventHandler>())
                        {
                            UpdateStateChanged -= del;
                        }
                    }
                    if (CommentsChanged != null)
                    {
                        foreach (EventHandler del in CommentsChanged.GetInvocationList().Cast<EventHandler>())
                        {
                            CommentsChanged -= del;
                        }
                    }

                    if (CommentChangedFromEditor != null)
                    {
                        foreach (CommentChangedHandler del in CommentChangedFromEditor.GetInvocationList().Cast<CommentChangedHandler>())
                        {
                            CommentChangedFromEditor -= del;
                        }
                    }

                    if (CommentChangedFromPanel != null)
                    {
                        foreach (CommentChangedHandler del in CommentChangedFromPanel.GetInvocationList().Cast<CommentChangedHandler>())
                        {
                            CommentChangedFromPanel -= del;
                        }
                    }

                    Clear();
                }

                disposedValue = true;
            }
        }

        public void Dispose()
        {
            // Do not change this code. Put cleanup code in 'Dispose(bool disposing)' method
            Dispose(disposing: true);
            GC.SuppressFinalize(this);
        }
        #endregion


        /// <summary>
        /// Removes all eXpress comments from the collection.
        /// </summary>
        public void Clear()
        {
            // Each bucket is unhooked and then disposed. Disposing a bucket disposes the model
            // objects it holds, so this collection owns every model it stores.
            foreach (eXpressCommentsHashCodeList list in _list)
            {
                list.UpdateStateChanged -= Object_UpdateStateChanged;
                list.Dispose();
            }
            _list.Clear();
            // Set and announced even when the collection was already empty.
            UpdateRequired = true;
            OnCollectionChanged(EventArgs.Empty);
        }
        /// <summary>
        /// Adds an eXpress comments object to the collection.  If an 
        /// eXpress comments object for the same Design does not exist in
        /// the collection, then one is created.
        /// </summary>
        /// <param name="expressComments">eXpress comments reference to associate with the collection.</param>

        public void Add(eXpressComments expressComments, bool notify)
        {
            if (expressComments == null) { return; }

            // A null or blank ModelID yields hash 0, and such an object is not stored.
            long HashCode = eXpressCommentsHashCodeList.CalculateHashCode(expressComments);
            if (HashCode == 0) { return; }

            // Lower-bound search: low ends at the first bucket whose HashCode is not less than the
            // target. With bucket hashes 5, 9, 14 and target 9, mid 1 sets high to 1 and mid 0
            // sets low to 1, so low is 1 and matches. With target 10, low ends at 2, where 14
            // differs, so a new bucket is inserted at index 2.
            int low = 0;
            int high = _list.Count;
            while (low < high) 
            {
                int mid = low + (high - low) / 2;
                if (_list[mid].HashCode < HashCode)
                    low = mid + 1;
                else
                    high = mid;
            }

            // Same hash: the bucket adds the object only when no model with that exact ModelID is
            // already present, so a ModelID is never stored twice.
            if ((low < _list.Count) && (_list[low].HashCode == HashCode)) 
            {
                _list[low].AddIfRequired(expressComments);
            }
            else
            {
                eXpressCommentsHashCodeList hashList = new eXpressCommentsHashCodeList(expressComments);
                // Appending when low equals the count and inserting at low otherwise both keep
                // _list sorted ascending.
                if (low == _list.Count)
                {
                    _list.Add(hashList);
                }
                else 
                {
                    _list.Insert(low, hashList);
                }
                hashList.UpdateStateChanged += Object_UpdateStateChanged;
            }

            // The model's change events are re-raised with the collection as sender, so listeners
            // only need to subscribe here.
            expressComments.CommentsChanged += (s, e) => { OnCommentsChanged(e); };
            expressComments.CommentChangedFromEditor += (s, e) => { this.CommentChangedFromEditor?.Invoke(this, e); };
            expressComments.CommentChangedFromPanel += (s, e) => { this.CommentChangedFromPanel?.Invoke(this, e); };

            // With notify false, as GetOrCreate passes, none of these events is raised.
            // UpdateRequired can still turn true through the bucket notice that AddIfRequired
            // raises when the model joins an existing bucket.
            if (notify)
            { 
                UpdateRequired = true;
                OnCollectionChanged(EventArgs.Empty);
                OnCommentsChanged(EventArgs.Empty);
            }
        }

        /// <summary>
        /// Returns true for null input and whenever a bucket with the matching hash exists. Returns
        /// false only when no bucket has that hash.
        /// </summary>
        public bool Remove(eXpressComments expressComments, bool notify)
        {
            if (expressComments == null) { return true; }

            // Recomputed from the ModelID, so the same lower-bound search used by Add lands on the
            // same bucket.
            long HashCode = eXpressCommentsHashCodeList.CalculateHashCode(expressComments);

            int low = 0;
            int high = _list.Count;
            while (low < high)
            {
                int mid = low + (high - low) / 2;
                if (_list[mid].HashCode < HashCode)
                    low = mid + 1;
                else
                    high = mid;
            }

            if ((low < _list.Count) && (_list[low].HashCode == HashCode))
            {
                eXpressCommentsHashCodeList list = _list[low];
                // The bucket removes by ModelID and unhooks the model without disposing it, so the
                // caller keeps ownership of the removed object.
                list.Remove(expressComments);
                // An emptied bucket is unhooked, disposed and dropped, so no zero-model bucket
                // stays in _list.
                if (!list.ContainsComments)
                {
                    list.UpdateStateChanged -= Object_UpdateStateChanged;
                    list.Dispose();
                    _list.RemoveAt(low);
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
        /// Resolves the instance through Design and uses its Model_Ext_ID. An unknown instance
        /// gives an empty ID, which FindByModelID rejects, so the result is null.
        /// </summary>
        public eXpressEntityComments FindByInstanceIDandEntityID(string instanceID, int elementID)
        {
            if (Design == null) { return null; }

            EVRALIX.Project.Design.DesignInstance instance = Design.FindInstanceByID(instanceID);

            eXpressComments expressCommentsForModel = FindByModelID(instance?.Model_Ext_ID ?? "");
            if (expressCommentsForModel != null)
            {
                return expressCommentsForModel.FindByElementID(elementID); ;
            }
            return null;
        }
        public eXpressEntityComments FindByModelIDandEntityID(string modelID, int elementID)
        {
            eXpressComments expressCommentsForModel = FindByModelID(modelID);
            if (expressCommentsForModel != null)
            {
                return expressCommentsForModel.FindByElementID(elementID);
            }
            return null;
        }
        /// <summary>
        /// Same instance-to-model resolution as FindByInstanceIDandEntityID, followed by a search
        /// on both element ID and field name.
        /// </summary>
        public eXpressComment FindByInstanceIDEntityIDandFieldName(string instanceID, int elementID, string fieldName)
        {
            if (Design == null) { return null; }

            EVRALIX.Project.Design.DesignInstance instance = Design.FindInstanceByID(instanceID);

            eXpressComments expressCommentsForModel = FindByModelID(instance?.Model_Ext_ID ?? "");
            if (expressCommentsForModel != null)
            {
                return expressCommentsForModel.FindByElementIDandFieldName(elementID, fieldName);
            }
            return null;
        }
        public eXpressComment FindByModelIDEntityIDandFieldName(string modelID, int elementID, string fieldName)
        {
            eXpressComments expressCommentsForModel = FindByModelID(modelID);
            if (expressCommentsForModel != null)
            {
                return expressCommentsForModel.FindByElementIDandFieldName(elementID, fieldName);
            }
            return null;
        }
        /// <summary>
        /// Returns an empty list instead of null when the model has no comments object, so callers
        /// can enumerate the result directly.
        /// </summary>
        public List<eXpressComment> FindAllByModelIDandEntityID(string modelID, int elementID)
        {
            eXpressComments expressCommentsForModel = FindByModelID(modelID);
            if (expressCommentsForModel != null)
            {
                return expressCommentsForModel.FindAllByElementID(elementID);
            }
            return new List<eXpressComment>();
        }
        public eXpressComments FindByModelID(string modelID)
        {
            // Blank or null IDs return null before any hashing.
            if (string.IsNullOrWhiteSpace(modelID)) { return null; }

            // This must match CalculateHashCode (StableHash of the ModelID) so the lookup lands in
            // the bucket Add used. The bucket then compares the full ModelID, so a model that only
            // shares the hash is not returned.
            long HashCode = eXpressCommentsHashCodeList.StableHash(modelID);

            int low = 0;
            int high = _list.Count;
            while (low < high)
            {
                int mid = low + (high - low) / 2;
                if (_list[mid].HashCode < HashCode)
                    low = mid + 1;
                else
                    high = mid;
            }
            if ((low < _list.Count) && (_list[low].HashCode == HashCode))
            {
                // Inside the bucket the ModelID is compared with ordinal, case-sensitive equality.
                return _list[low].Find(modelID);
            }
            return null;
        }

        /// <summary>
        /// Finds an eXpress comments object for the specified model.  If one is not found,
        /// then one is created and added to the collection.
        /// </summary>
        /// <param name="modelID">The id of the model.</param>
        /// <returns>eXpress comments for the specified model.</returns>
        public eXpressComments GetOrCreate(string modelID)
        {
            // A created object gets this collection's Design. It is added with notify false, so
            // creating a model raises neither CollectionChanged nor CommentsChanged.
            eXpressComments eXpressCommentsForModel = FindByModelID(modelID);
            if (eXpressCommentsForModel == null)
            {
                eXpressCommentsForModel = new eXpressComments() { ModelID = modelID, Design = Design };
                Add(eXpressCommentsForModel, false);
            }

            return eXpressCommentsForModel;
        }



        /// <summary>
        /// Adds an eXpress comment/proposed value to the specified Design for the
        /// specified entity type and id.
        /// </summary>
        /// <param name="hierData">The hierarchy data of the model to add the comment and proposed value.</param>
        /// <param name="redlineEntityType">The type of entity to which the proposed value applies.</param>
        /// <param name="proposedValue">The proposed value to add.</param>
        /// <param name="currentValue">The current value at the time the proposed value is being added.</param>
        /// <param name="entityID">The id of the entity to which the proposed value applies.</param>
        /// <returns></returns>
        public eXpressComment AddNewProposedValue(EVRALIX.Project.Design.HierData hierData,
                                                  eXpressCommentEntityType redlineEntityType,
                                                  ProposedValue proposedValue,
                                                  string currentValue,
                                                  int entityID,
                                                  int secondaryID = 0,
                                                  eXpressCommentEntityType secondaryType = eXpressCommentEntityType.Component)
        {
            // Without a Design, no model object is created and nothing is added.
            if (Design == null) { return null; }

            // The model's comments object is found or created from hierData.Model_Ext_ID. If that
            // object returns no comment, the update flag is left untouched.
            eXpressComment eXpressComment = GetOrCreate(hierData.Model_Ext_ID).AddNewProposedValue(redlineEntityType, secondaryType, proposedValue, currentValue, entityID, secondaryID);
            if (eXpressComment == null) { return null; }

            // AddComment routes comments by ForModelID, so this ties the new comment to the model
            // it was added under.
            eXpressComment.ForModelID = hierData.Model_Ext_ID; 

            EVRALIX.Project.Design.DesignInstance foundInstance = null;
            // The first instance whose Parent_ID text equals hierData.ParentID is chosen. When
            // ParentID is 1000, an instance with a blank Parent_ID also qualifies. For ParentID
            // 42, an instance with Parent_ID "42" matches.
            string parentID = hierData.ParentID.ToString();
            foreach (var instance in Design.DesignInstances)
            {
                if ((string.IsNullOrWhiteSpace(instance.Parent_ID) && hierData.ParentID == 1000) || instance.Parent_ID == parentID)
                {
                    foundInstance = instance;
                    break;
                }
            }
            string filename = foundInstance?.Filename ?? string.Empty;

            // Only the file-name part is kept, e.g. models/pump.xml becomes pump.xml. When no
            // instance matched, the name is empty.
            eXpressComment.ModelFilename = Path.GetFileName(filename);

            // Marks the collection for update, although no CollectionChanged or CommentsChanged
            // event is raised on this path.
            UpdateRequired = true;
            return eXpressComment;
        }
        /// <summary>
        /// Routes a loaded comment to its model by ForModelID, creating the model object if none
        /// exists yet.
        /// </summary>
        private void AddComment(eXpressComment comment)
        {
            GetOrCreate(comment.ForModelID).AddComment(comment);
        }

        /// <summary>
        /// Dispatches the child node names of the EDVRedlines root, matched case-sensitively.
        /// Publisher and Version fill the existing objects in place. eXpressML and Redlines descend
        /// into nested handlers. CommentsHashList reads a whole stored bucket. Returning false
        /// reports an unhandled node.
        /// </summary>
        bool IXmlReader.Import(MlReader reader, string NodeName)
        {
            if (NodeName.Equals("Publisher"))
            {
                reader.ReadObjectData<eXpressCommentsPublisher>(Publisher, NodeName);
            }
            else if (NodeName.Equals("Version"))
            {
                reader.ReadObjectData<eXpressCommentsVersion>(RedlineVersion, NodeName);
            }
            else if (NodeName.Equals("eXpressML"))
            {
                reader.ReadData(ImporteXpressML, NodeName, "Error reading eXpressML data.");
            }
            else if(NodeName.Equals("Redlines"))
            {
                reader.ReadData(ImporteXpressComments, NodeName, "Error reading eXpressComment data.");
            }
            else if (NodeName.Equals("CommentsHashList"))
            {
                // A stored bucket is placed at its sorted position by the HashCode recomputed from
                // its ModelID while reading, so the sort order still holds after loading.
                eXpressCommentsHashCodeList? list = reader.ReadClassData<eXpressCommentsHashCodeList>(NodeName);
                if (list != null)
                {
                    long HashCode = list.HashCode;

                    int low = 0;
                    int high = _list.Count;
                    while (low < high)
                    {
                        int mid = low + (high - low) / 2;
                        if (_list[mid].HashCode < HashCode)
                            low = mid + 1;
                        else
                            high = mid;
                    }

                    if (low == _list.Count)
                    {
                        _list.Add(list);
                    }
                    else
                    {
                        _list.Insert(low, list);
                    }
                    // Hooked the same way as a bucket created in Add, so later changes inside it
                    // still set UpdateRequired.
                    list.UpdateStateChanged += Object_UpdateStateChanged;
                }
            }
            else
            {
                return false;
            }
            return true;
        }
        private bool ImporteXpressML(MlReader reader, string NodeName)
        {

            // A Version found here overwrites the same RedlineVersion that a top-level Version
            // node fills.
            if (NodeName.Equals("Version"))
            {
                reader.ReadObjectData<eXpressCommentsVersion>(RedlineVersion, NodeName);
            }
            else if (NodeName.Equals("Comments"))
            {
                reader.ReadData(ImporteXpressComments, NodeName, "Error reading eXpressComments data.");
            }
            else
            {
                return false;
            }
            return true;
        }
        private bool ImporteXpressComments(MlReader reader, string NodeName)
        {
            // Serves both Redlines and Comments nodes. Each Comment child is read as an
            // eXpressComment and routed to its model through AddComment; any other child name
            // returns false.
            if (NodeName.Equals("Comment"))
            {
                eXpressComment? comment = reader.ReadClassData<eXpressComment>(NodeName);
                if (comment != null)
                {
                    AddComment(comment);
                }
            }
            else
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Loads the Design redlines from the specified filename.
        /// </summary>
        /// <param name="filename">The name of the Design redlines XML file.</param>
        /// <param name="rootPath">The path from which to test for existance in the case where the combined Design and redline filename does not exist.</param>
        /// <returns>An eXpressCommentsCollection object containing the redlines that were loaded from the specified file, or <b>null</b> if file does not exist.</returns>
        public static eXpressCommentsCollection? LoadXML(string filename, string rootPath)
        {
            // Stays null when the file is missing, when the root is not EDVRedlines, or when any
            // exception occurs, since the outer catch swallows it.
            eXpressCommentsCollection? list = null;
            try
            {
                // A name not found as given is retried under rootPath. Path.Combine returns
                // filename unchanged when filename is already rooted.
                if (!File.Exists(filename))
                {
                    try
                    {
                        filename = Path.Combine(rootPath, filename);
                    }
                    catch { }
                }
                if (File.Exists(filename))
                {
                    XmlNamespaceManager nameSpace = new XmlNamespaceManager(new NameTable());
                    // XmlSpace.Preserve keeps whitespace in text content, and the null XmlResolver
                    // stops the reader from fetching external resources.
                    XmlParserContext context = new XmlParserContext(null, nameSpace, null, XmlSpace.Preserve);
                    using FileStream stream = new FileStream(filename, FileMode.Open, FileAccess.Read);
                    using XmlTextReader xmlReader = new XmlTextReader(stream, XmlNodeType.Document, context) { XmlResolver = null };
                    MlReader? reader = new MlReader(xmlReader);
                    if ((reader != null) && (IseXpressML(reader)))
                    {
                        // reader.Parameters holds filename and rootPath only while ReadClassData
                        // runs and is cleared right afterwards.
                        reader.Parameters = [filename, rootPath];
                        list = reader.ReadClassData<eXpressCommentsCollection>("EDVRedlines");
                        reader.Parameters = null;
                    }
                }
                else
                {
                    // A file found under neither name is reported to ErrorLog, and null is
                    // returned.
                    EVRALIX.Utility.ErrorLog.Report(new FileNotFoundException("Unable to locate file " + filename));
                }
            }
            catch (Exception e)
            {
                string message = e.Message;
            }

            return list;
        }

        private static bool IseXpressML(MlReader reader)
        {
            return reader.IsType("EDVRedlines", "Error - Invalid eXpress Design Viewer Redline File");
        }

        /// <summary>
        /// Saves all redlines to the specified XML file.
        /// </summary>
        /// <param name="Filename">The filename to save to.</param>
        /// <param name="OverwritePrompt">A value indicating if a prompt is to prompt the user whether to overwrite the file.</param>
        /// <param name="SaveBackup">A value indicating whether to perform a backup prior to stopping.
        /// Ignored if OverwritePromptis set to TRUE.</param>
        public void SaveXML(string Filename, bool OverwritePrompt, bool SaveBackup)
        {
            // Blocks the caller until the async save completes, including any overwrite prompt.
            SaveXMLAsync(Filename, OverwritePrompt, SaveBackup).GetAwaiter().GetResult();
        }
        public async Task SaveXMLAsync(string Filename, bool OverwritePrompt, bool SaveBackup)
        {
            this.Filename = Filename;
            try
            {
                // For an existing file with OverwritePrompt set, the user must agree or the method
                // returns without writing. Without the prompt, the file is deleted outright.
                if (File.Exists(this.Filename) == true)
                {
                    if (OverwritePrompt == true)
                    {
                        if (await Prompts.OverwritePromptAsync("diagnostic", Path.GetFileName(this.Filename)))
                        {
                            // Checked again after the awaited prompt, so a file removed in the
                            // meantime never reaches File.Move.
                            if (File.Exists(this.Filename) == true)
                            {
                                // Backups happen only on the prompt path. BAK is appended
                                // directly, e.g. notes.xml becomes notes.xmlBAK. An older backup
                                // is deleted first because File.Move does not overwrite an
                                // existing target.
                                if (SaveBackup == true)
                                {
                                    string backupFilename = this.Filename + "BAK";
                                    if (File.Exists(backupFilename) == true)
                                    {
                                        File.Delete(backupFilename);
                                    }
                                    File.Move(this.Filename, backupFilename);
                                }
                            }
                        }
                        else
                        {
                            return;
                        }
                    }
                    else
                    {
                        File.Delete(this.Filename);
                    }
                }

                XmlWriterSettings settings = new XmlWriterSettings();
                // Encoding.Default is used here, whereas SaveByModelExtIDAsync writes UTF8.
                settings.Encoding = Encoding.Default;
                settings.Indent = true;
                using (XmlWriter writer = XmlWriter.Create(this.Filename, settings))
                {
                    writer.WriteStartDocument();
                    WriteXml(writer);
                    writer.WriteEndDocument();
                    writer.Close();
                }
            }
            catch (Exception e)
            {
                // Any exception from prompting, moving, deleting or writing is logged, not thrown
                // to the caller.
                ErrorLog.Report(e);
            }
        }

        /// <summary>
        /// Writes out the redlines to the specified XML file.
        /// </summary>
        /// <param name="writer">The XmlWriter object to use for writing the redlines to the file.</param>
        public void WriteXml(XmlWriter writer)
        {
            // Without a Design nothing is written, not even the EDVRedlines element.
            if (Design == null) { return; }

            writer.WriteStartElement("EDVRedlines");

            RedlineVersion.WriteXml(writer, "Version");

            // Each model is written directly under the root, in bucket hash order, with the Design
            // passed along.
            foreach (eXpressComments eXpressComments in this)
            {
                eXpressComments.WriteXml(writer, Design);
            }
            writer.WriteEndElement();
        }

        public void SaveByModelExtID(string directory)
        {
            // Blocks until SaveByModelExtIDAsync finishes, including its per-file prompts.
            SaveByModelExtIDAsync(directory).GetAwaiter().GetResult();
        }
        public async Task SaveByModelExtIDAsync(string directory)
        {
            if (Design == null) { return; }
            if (string.IsNullOrWhiteSpace(directory)) { return; }

            // A missing directory is created first. If creation fails, the error is logged and no
            // file is written.
            if (!Directory.Exists(directory))
            {
                try
                {
                    Directory.CreateDirectory(directory);
                }
                catch (Exception e)
                {
                    ErrorLog.Report(e);
                    return;
                }
            }

            foreach (eXpressComments expressComments in this)
            {
                // Only models with a non-blank ModelID and a nonzero Count get a file.
                if ((!string.IsNullOrWhiteSpace(expressComments.ModelID)) && (expressComments.Count != 0))
                {
                    //Create file name
                    string modelID = expressComments.ModelID;
                    EVRALIX.Project.Design.DesignInstance? foundInstance = null;
                    // The first design instance with the same Model_Ext_ID supplies the file name.
                    // When none matches, the name starts empty, giving " - ID:" followed by the
                    // ModelID.
                    foreach (EVRALIX.Project.Design.DesignInstance instance in Design.DesignInstances)
                    {
                        if (instance.Model_Ext_ID == modelID)
                        {
                            foundInstance = instance;
                            break;
                        }
                    }
                    string filename = foundInstance?.Filename ?? "";
                    if (!string.IsNullOrWhiteSpace(filename))
                    {
                        filename = Path.GetFileName(filename);
                    }
                    string filePath = filename + " - ID:" + expressComments.ModelID;
                    char[] invalidChars = Path.GetInvalidFileNameChars();
                    // Characters invalid in file names become underscores. On Windows the colon is
                    // among them, so instance file pump.xml with ModelID M7 yields "Comments for
                    // [pump.xml - ID_M7].eXpressML" in the directory.
                    foreach (var c in invalidChars)
                    {
                        filePath = filePath.Replace(c, '_');
                    }
                    filePath = Path.Combine(directory, "Comments for [" + filePath) + "].eXpressML";

                    try
                    {
                        if (File.Exists(filePath))
                        {
                            // Declining the overwrite skips only this model, and the loop moves on
                            // to the next one.
                            if (await Prompts.OverwritePromptAsync("eXpress comments", Path.GetFileName(filePath)))
                            {
                                File.Delete(filePath);
                            }
                            else
                            {
                                continue;
                            }
                        }
                        XmlWriterSettings settings = new XmlWriterSettings();
                        settings.Encoding = Encoding.UTF8;
                        settings.Indent = true;
                        using (XmlWriter writer = XmlWriter.Create(filePath, settings))
                        {
                            writer.WriteStartDocument();
                            // The model writes its own document body and receives the design and
                            // this collection as well.
                            expressComments.WriteeXpressMLXml(writer, Design, this);
                            writer.WriteEndDocument();
                            writer.Close();
                        }
                    }
                    catch (Exception e)
                    {
                        // A failure for one model is logged, and the remaining models are still
                        // saved.
                        ErrorLog.Report(e);
                    }
                }
            }
        }

        /// <summary>
        /// Iterator-based, so adding or removing buckets during enumeration makes the List
        /// enumerator throw on its next step.
        /// </summary>
        public IEnumerator<eXpressComments> GetEnumerator()
        {
            foreach (var hashList in _list)
            {
                for (int i = 0; i < hashList.Count; i++)
                {
                    yield return hashList[i];
                }
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
