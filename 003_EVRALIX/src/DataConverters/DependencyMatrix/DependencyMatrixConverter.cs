/*
 * Holds one dependency matrix: an ID, a name, a description, an optional filename and an owned
 * worksheet collection, and reads and writes it as XML. Property setters ignore equal values and
 * otherwise set UpdateRequired, whose change of value fires UpdateStateChanged so an owner can
 * track edits; Name also fires NameChanged. Constructors, Update, InitializeReader and Import
 * write the fields directly, so building, copying or loading an instance does not mark it changed.
 * LoadXML resolves the path, checks the root element and builds an instance through MlReader. It
 * returns null when the file is missing, the root does not match or an exception occurs, and
 * reports a missing file or an exception through ErrorMessages.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml;
using EVRALIX.Xml;

namespace EVRALIX.DataConverters.DependencyMatrix
{
    /// <summary>
    /// Container for a complete dependency matrix configuration
    /// </summary>
    public class DependencyMatrixConverter : IDisposable, IXmlReader, IXmlReaderPreProcess
    {
        /// <summary>
        /// Fires only when UpdateRequired actually changes value through its setter;
        /// ResetUpdateRequired clears the flag without firing it.
        /// </summary>
        public event EventHandler UpdateStateChanged;

        private void OnUpdateStateChanged(EventArgs e)
        {
            UpdateStateChanged?.Invoke(sender: this, e: e);
        }
        public event EventHandler NameChanged;
        /// <summary>
        /// Raised only from the Name setter; Update and the XML readers write _name directly and
        /// never raise it.
        /// </summary>
        protected virtual void OnNameChanged(EventArgs e)
        {
            NameChanged?.Invoke(this, e);
        }

        /// <summary>
        /// Stays -1 unless a constructor, the ID setter, Update or InitializeReader assigns a
        /// value.
        /// </summary>
        private int _id = -1;
        private string _name = string.Empty;
        private string _description = string.Empty;
        private string _filename = string.Empty; // Only used on import/export

        public int ID
        {
            get => _id;
            set
            {
                // Equal values return early, so reassigning the current value neither marks the
                // converter changed nor fires events; the other setters follow the same pattern.
                if (_id == value) return;
                _id = value;
                UpdateRequired = true;
            }
        }
        public string Name
        {
            get => _name;
            set
            {
                if (_name == value) return;
                _name = value;
                UpdateRequired = true;
                // Raised after UpdateRequired is set, so NameChanged handlers already see the
                // converter marked as changed.
                OnNameChanged(EventArgs.Empty);
            }
        }
        public string Description
        {
            get => _description;
            set
            {
                if (_description == value) return;
                _description = value;
                UpdateRequired = true;
            }
        }
        public string Filename
        {
            get => _filename;
            set
            {
                if (_filename == value) return;
                _filename = value;
                UpdateRequired = true;
            }
        }

        #region Objects

        /// <summary>
        /// Readonly and owned by this converter: Update and Import fill this same instance in place
        /// and Dispose disposes it, so references obtained through Worksheets stay attached to this
        /// converter.
        /// </summary>
        private readonly DependencyMatrixWorksheetCollection _worksheets = new DependencyMatrixWorksheetCollection();
        public DependencyMatrixWorksheetCollection Worksheets => _worksheets;

        #endregion

        #region UpdateStatus

        private bool updateRequired = false;

        /// <summary>
        /// Assigning the value it already holds does nothing, so a run of edits fires
        /// UpdateStateChanged once, on the first change from false to true.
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
        /// Writes the backing field and bypasses the setter, so clearing the flag fires no
        /// UpdateStateChanged; the worksheets are not touched.
        /// </summary>
        public void ResetUpdateRequired()
        {
            updateRequired = false;
        }

        #endregion

        #region Constructor

        public DependencyMatrixConverter()
        {
        }
        public DependencyMatrixConverter(int id)
        {
            _id = id;
        }
        /// <summary>
        /// Fields are assigned directly, so a new converter starts with UpdateRequired false and
        /// raises no events.
        /// </summary>
        public DependencyMatrixConverter(int id, string name, string description)
        {
            _id = id;
            _name = name;
            _description = description;
        }

        #endregion

        #region IDisposable

        private bool disposedValue;
        /// <summary>
        /// disposedValue turns repeated calls into no-ops. Only UpdateStateChanged handlers are
        /// detached here; NameChanged subscribers stay attached.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    // dispose managed state (managed objects)
                    if (UpdateStateChanged is not null)
                        foreach (EventHandler d in UpdateStateChanged.GetInvocationList().Cast<EventHandler>())
                            UpdateStateChanged -= d;

                    _worksheets.Dispose();
                }

                disposedValue = true;
            }
        }
        public void Dispose()
        {
            // Do not change this code. Put cleanup code in 'Dispose(bool disposing)' method
            Dispose(disposing: true);
            GC.SuppressFinalize(obj: this);
        }

        #endregion

        /// <summary>
        /// Copies the four values through the fields, so neither the change flag nor NameChanged
        /// fires; a null source leaves this converter unchanged. Worksheets are merged through the
        /// collection's own Update, keeping this converter's worksheet instance.
        /// </summary>
        public void Update(DependencyMatrixConverter? converter)
        {
            if (converter is null)
                return;

            _id = converter.ID;
            _name = converter.Name;
            _description = converter.Description;
            _filename = converter.Filename;
            _worksheets.Update(converter.Worksheets);
        }

        #region Serialization

        /// <summary>
        /// Used to read Xml node attributes
        /// </summary>
        /// <param name="reader"></param>
        public void InitializeReader(MlReader reader)
        {
            // Reads the ID and Name attributes straight into the fields, so loading does not mark
            // the converter changed; child elements are handled by Import.
            _id = reader.ReadAttributeIntValue("ID");
            _name = reader.ReadAttributeTextValue("Name");
        }

        /// <summary>
        /// Called to check if a specified node is within this container
        /// </summary>
        /// <param name="reader"></param>
        /// <param name="NodeName"></param>
        /// <returns></returns>
        public bool Import(MlReader reader, string NodeName)
        {
            // Names are compared with ordinal, case-sensitive equality. A missing text value
            // becomes an empty string, and any other node name returns false to report that this
            // class did not consume it.
            if (NodeName.Equals("Description"))
                _description = reader.ReadTextNodeValue(nodeName: NodeName) ?? string.Empty;
            else if (NodeName.Equals("Filename"))
                _filename   = reader.ReadTextNodeValue(nodeName: NodeName) ?? string.Empty;
            else if (NodeName.Equals("Worksheets"))
                reader.ReadObjectData<DependencyMatrixWorksheetCollection>(_worksheets, NodeName);
            else
                return false;

            return true;
        }
        public void WriteXml(XmlWriter writer)
        {
            // The element is named DependencyMatrix, which is the name the converter collection's
            // Import looks for.
            writer.WriteStartElement("DependencyMatrix");
            writer.WriteAttributeString(localName: "ID", value: _id.ToString());
            writer.WriteAttributeString(localName: "Name", value: _name);
            // Description and Filename are skipped when empty or whitespace only. On reload the
            // absent elements leave the fields at their empty-string defaults, so whitespace-only
            // text does not survive a round trip.
            if (!string.IsNullOrWhiteSpace(_description))
                writer.WriteElementString(localName: "Description", value: _description);
            if (!string.IsNullOrWhiteSpace(_filename))
                writer.WriteElementString(localName: "Filename", value: _filename);
            _worksheets.WriteXml(writer: writer, NodeName: "Worksheets");
            writer.WriteEndElement();
        }
        /// <summary>
        /// Uses the folder of the file's local path as rootPath; GetDirectoryName returns null for
        /// a root path, and that null becomes an empty string.
        /// </summary>
        public static DependencyMatrixConverter? LoadXML(Uri URI)
        {
            string rootPath = Path.GetDirectoryName(path: URI.LocalPath)??string.Empty;
            return LoadXML(filename: URI.LocalPath, rootPath);
        }
        public static DependencyMatrixConverter? LoadXML(string filename, string rootPath)
        {
            DependencyMatrixConverter? converter = null;
            try
            {
                // A filename that is not found as given is retried under rootPath, e.g. "m.xml"
                // with rootPath "C:\data" becomes "C:\data\m.xml". Path.Combine returns the second
                // path unchanged when it is already rooted. A Combine exception leaves filename as
                // it was, so the next File.Exists check reports it missing.
                if (!File.Exists(path: filename))
                {
                    try
                    {
                        filename = Path.Combine(path1: rootPath, path2: filename);
                    }
                    catch { }
                }
                if (File.Exists(path: filename))
                {
                    // to preseve lines, pass XmlParserContext to XmlTextReader
                    XmlNamespaceManager nsMgr = new XmlNamespaceManager(nameTable: new NameTable());
                    XmlParserContext context = new XmlParserContext(
                                               nt: null,
                                               nsMgr: nsMgr,
                                               xmlLang: null,
                                               xmlSpace: XmlSpace.Preserve);
                    using (Stream stream = new FileStream(path: filename, mode: FileMode.Open, FileAccess.Read))
                    {
                        using XmlTextReader textReader = new XmlTextReader(xmlFragment: stream, fragType: XmlNodeType.Document, context: context);
                        // With no XmlResolver, external resources the document refers to, such as
                        // a DTD, are not fetched.
                        textReader.XmlResolver = null;
                        using MlReader reader = new MlReader(reader: textReader);
                        // Only a document whose root element is DependencyMatrixConverter is read;
                        // otherwise converter stays null.
                        if (reader is not null && reader.IsType(rootElementName: "DependencyMatrixConverter", errorMessage: "Error - Invalid Dependency Matrix Converter File"))
                        {
                            // Parameters hold the resolved filename and rootPath only while
                            // ReadClassData runs and are cleared before the reader is disposed.
                            reader.Parameters = new object[] { filename, rootPath };
                            converter = reader.ReadClassData<DependencyMatrixConverter>(nodeName: "DependencyMatrixConverter");
                            reader.Parameters = null;
                        }
                    }
                }
                else
                    ErrorMessages.ErrorMessage("Unable to locate file " + filename, "Error - File Open Error");
            }
            catch (Exception e)
            {
                // Any exception while resolving, opening or parsing is reported, and the method
                // returns converter, which is still null unless ReadClassData had already
                // returned.
                ErrorMessages.ErrorMessage(e, "Error - Unable to Load Dependency Matrix Converter");
            }

            return converter;
        }
        #endregion
    }
}
