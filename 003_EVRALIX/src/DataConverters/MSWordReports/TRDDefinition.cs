/*
 * A named report definition that owns a script item collection and a data field collection, read
 * from XML node by node through Import and written back by WriteXml under the same element names.
 * Name and Description setters set UpdateRequired, whose setter raises UpdateStateChanged, which
 * TRDDefinitionCollection subscribes to. ResetUpdateRequired clears the flag down through Script
 * and Fields without raising events. The template constructor deep-copies a template's script and
 * fields. Save asks for a target path through Avalonia's storage provider and records it, and
 * Generate hands the definition and a project design to TRDScriptingFactory.
 */
using EVRALIX.DataConverters.MSWordReports.DataFields;
using EVRALIX.Xml;
using System;
using System.Threading.Tasks;
using System.Xml;

namespace EVRALIX.DataConverters.MSWordReports
{
    public class TRDDefinition : IXmlReader, IDisposable
    {
        #region Fields
        private string _name;
        private string _description;
        private bool _updateRequired;
        private string _filename;

        #endregion // Fields


        #region Events

        public event EventHandler NameChanged;
        protected void OnNameChanged()
        {
            NameChanged?.Invoke(this, EventArgs.Empty);
        }

        public event EventHandler UpdateStateChanged;
        private void OnUpdateStateChanged(EventArgs e)
        {
            UpdateStateChanged?.Invoke(this, e);
        }
        #endregion // Events

        #region Properties
        /// <summary>
        /// Neither Import nor WriteXml reads or writes the ID, so it stays -1 from the default
        /// constructor unless the four-argument constructor supplies one.
        /// </summary>
        public int ID { get; private set; }

        public string Name
        {
            get { return _name; }
            set
            {
                if (_name == value) { return; }
                _name = value;
                // NameChanged is raised before UpdateStateChanged, so name listeners run before
                // the owning collection is marked dirty.
                OnNameChanged();
                UpdateRequired = true;
            }
        }

        public string Description
        {
            get { return _description; }
            set
            {
                if (_description == value) { return; }
                _description = value;
                UpdateRequired = true;
            }
        }
        public ScriptItemCollection Script { get; private set; }
        public DataFieldCollection Fields { get; private set; }

        public bool UpdateRequired
        {
            get { return _updateRequired; }
            set
            {
                _updateRequired = value;
                OnUpdateStateChanged(EventArgs.Empty);
            }
        }

        /// <summary>
        /// Only to be called by parent directly.
        /// </summary>
        public void ResetUpdateRequired()
        {
            _updateRequired = false;
            Script.ResetUpdateRequired();
            Fields.ResetUpdateRequired();
        }

        #endregion //Properties

        #region Methods
        /// <summary>
        /// Script and Fields are filled in place, so they must already exist, which both
        /// constructors ensure. Name and Description are assigned directly, so loading raises
        /// neither NameChanged nor UpdateStateChanged.
        /// </summary>
        public bool Import(MlReader reader, string NodeName)
        {
            if (NodeName.Equals("Name")) { _name = reader.ReadTextNodeValue(NodeName) ?? string.Empty; }
            else if (NodeName.Equals("Description")) { _description = reader.ReadTextNodeValue(NodeName) ?? string.Empty; }
            else if (NodeName.Equals("Script")) { reader.ReadObjectData<ScriptItemCollection>(Script, NodeName); }
            else if (NodeName.Equals("Fields")) { reader.ReadObjectData<DataFieldCollection>(Fields, NodeName); }
            else { return false; }
            return true;
        }

        /// <summary>
        /// Elements are written in the order Name, Description, Script, Fields, each under the
        /// names Import expects.
        /// </summary>
        public void WriteXml(XmlWriter writer)
        {
            writer.WriteStartElement("TRDDefinition");
            writer.WriteElementString("Name", _name);
            writer.WriteElementString("Description", _description);
            Script.WriteXml(writer);
            Fields.WriteXml(writer);
            writer.WriteEndElement();
        }

        public TRDDefinition()
        {
            ID = -1;
            _name = string.Empty;
            _description = string.Empty;
            Script = new ScriptItemCollection();
            Fields = new DataFieldCollection();
        }

        /// <summary>
        /// With a null template both collections start empty. DataFieldCollection.Add returns an
        /// existing field with the same name rather than adding a second one, so a template with
        /// two fields named alike yields only the first clone.
        /// </summary>
        public TRDDefinition(int ID, string name, string description, TRDDefinition template)
        {
            this.ID = ID;
            _name = name;
            _description = description;
            Script = new ScriptItemCollection();
            Fields = new DataFieldCollection();
            if (template != null)
            {
                foreach (ScriptItem item in template.Script)
                {
                    Script.AddClone(item);
                }
                foreach (DataField field in template.Fields)
                {
                    Fields.Add(field.Clone());
                }
            }
        }

        #region IDisposable Support
        private bool disposedValue;

        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                disposedValue = true;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion // IDisposable Support

        /// <summary>
        /// A cancelled dialog returns null and leaves the previous filename unchanged; otherwise
        /// the chosen file's local path is stored and offered as the suggested name on the next
        /// call.
        /// </summary>
        public async Task Save(Avalonia.Platform.Storage.IStorageProvider storageProvider)
        {
            Avalonia.Platform.Storage.FilePickerSaveOptions options = new()
            {
                Title = "Save MS Report",
                SuggestedFileName = _filename,
                DefaultExtension = "mswr",
                FileTypeChoices = new[] {
                    new Avalonia.Platform.Storage.FilePickerFileType("MS Report files") {
                        Patterns = new[] { "*.mswr" }
                    },
                    new Avalonia.Platform.Storage.FilePickerFileType("All files") {
                        Patterns = new[] { "*.*" }
                    },
                }
            };

            Avalonia.Platform.Storage.IStorageFile? result = await storageProvider.SaveFilePickerAsync(options);

            if (result is not null)
            {
                _filename = result.Path.LocalPath;
            }
        }


        /// <summary>
        /// Generation is delegated entirely to TRDScriptingFactory.CreateTRD with this definition
        /// and the design.
        /// </summary>
        public void Generate(Project.ProjectData design)
        {
            TRDScriptingFactory.CreateTRD(this, design);
        }
        #endregion //Methods
    }
}
