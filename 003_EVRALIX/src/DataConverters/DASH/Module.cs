/*
 * Holds lookup-table rows, each made of a key, text, image and file string, and a list of such
 * rows that can be loaded from XML, saved back to XML and exported as CSV. A Statement setter sets
 * UpdateRequired only when its value actually changes, and UpdateRequired raises
 * UpdateStateChanged only when the flag flips. An MlReader calls Import once per child node name,
 * and the collection passes each "Statement" node to the reader's ReadClassData. The CSV export
 * goes from PromptAndWriteCSV, which picks the file, to WriteCSV, which replaces it, to
 * WriteCSVString, which builds the text from each row's WriteStatement.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using EVRALIX.Xml;

namespace EVRALIX.DataConverters.DASH {
	
	/// <summary>
	/// The constructors and Import write the fields directly, so creating or loading a row never
	/// sets UpdateRequired; only the four property setters do.
	/// </summary>
	public class Statement : IXmlReader, IDisposable {
		private string _key;
		private string _text;
		private string _image;
		private string _file;
		
		private bool _updateRequired;
		
		public event EventHandler? UpdateStateChanged;

		private void OnUpdateStateChanged(EventArgs e) {
			UpdateStateChanged?.Invoke(this, e);
		}

		public string Key {
			get => _key;
			set {
				// Assigning an equal string returns early, so setting Key to "a" when it is
				// already "a" leaves UpdateRequired and the event untouched.
				if (_key == value) {
					return;
				}
				_key = value;
				UpdateRequired = true;
			}
		}
		
		public string Text {
			get => _text;
			set {
				if (_text == value) {
					return;
				}

				_text = value;
				UpdateRequired = true;
			}
		}

		public string Image {
			get => _image;
			set {
				if (_image == value) {
					return;
				}
				
				_image = value;
				UpdateRequired = true;
			}
		}

		public string File {
			get => _file;
			set {
				if (_file == value) {
					return;
				}
				
				_file = value;
				UpdateRequired = true;
			}
		}

		public bool Valid { get; set; }

		public bool UpdateRequired {
			get => _updateRequired;
			set {
				// The event fires only on a change of the flag, so setting it to true twice raises
				// it once.
				if (_updateRequired != value) {
					_updateRequired = value;
					OnUpdateStateChanged(EventArgs.Empty);
				}
			}
		}
		
		public void ResetUpdateRequired()
		{
			// Writes the field directly, so listeners get no event when the flag drops back to
			// false, unlike setting UpdateRequired to false.
			_updateRequired = false;
		}

		public Statement (){
			_key = string.Empty;
			_text = string.Empty;
			_image = string.Empty;
			_file = string.Empty;
			_updateRequired = false;
		}

		public Statement (string key, string text, string image, string file)
		{
		_key = key;
		_text = text;
		_image = image;
		_file = file;
		// A new row starts unchanged, so a Clone of a changed row reports UpdateRequired as false.
		_updateRequired = false;
		}
		
		/// <summary>
		/// Returns true when the node name is one of the four field elements, with case-sensitive
		/// matching, and false so the caller can treat the node as not belonging here; a null node
		/// value is stored as an empty string.
		/// </summary>
		public bool Import(MlReader reader, string NodeName) {
			if (NodeName.Equals("Key")) {
				_key = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
			} else if (NodeName.Equals("Text")) {
				_text = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
			} else if (NodeName.Equals("Image")) {
				_image = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
			} else if (NodeName.Equals("File")) {
				_file = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
			} else {
				return false;
			}
			return true;
		}

		public void WriteXml(XmlWriter writer) {
			writer.WriteStartElement("Statement");
			// Blank or whitespace-only fields are not written, so after a reload those fields come
			// back as empty strings.
			if (!string.IsNullOrWhiteSpace(_key)) {
				writer.WriteElementString("Key", _key);
			}
			if (!string.IsNullOrWhiteSpace(_text)) {
				writer.WriteElementString("Text", _text);
			}
			if (!string.IsNullOrWhiteSpace(_image)) {
				writer.WriteElementString("Image", _image);
			}
			if (!string.IsNullOrWhiteSpace(_file)) {
				writer.WriteElementString("File", _file);
			}
			writer.WriteEndElement();
		}

		public void WriteStatement(System.Text.StringBuilder lookupTable)
		{
			// Each field is quoted and its inner quotes doubled, so He said "hi" becomes "He said
			// ""hi""". Each row ends with a bare \n.
			lookupTable.AppendFormat("\"{0}\",\"{1}\",\"{2}\",\"{3}\"\n", _key?.Replace("\"", "\"\""), _text?.Replace("\"", "\"\""), _image?.Replace("\"", "\"\""), _file?.Replace("\"", "\"\""));
		}

		#region IDisposable Support
    private bool disposedValue = false;

    /// <summary>
    /// Removes every subscriber from UpdateStateChanged; disposedValue makes a second call do
    /// nothing.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
      if (!disposedValue)
      {
        if (disposing)
        {
          if (UpdateStateChanged != null)
          {
            foreach (EventHandler del in UpdateStateChanged.GetInvocationList().Cast<EventHandler>())
              UpdateStateChanged -= del; 
          }
        }
        disposedValue = true;
      }
    }
		
 
    public void Dispose()
    {
        // Do not change this code.  Put cleanup code in Dispose(bool disposing) above.
        Dispose(true);
        GC.SuppressFinalize(this); // not required as there is no release-able memory
    }
    #endregion

    public Statement Clone()
    {
      return new Statement(_key, _text, _image, _file);
    }

	}
	
	/// <summary>
	/// Adding, removing or clearing rows does not touch UpdateRequired; callers set it themselves.
	/// </summary>
	public class StatementCollection : IXmlReader, IDisposable, IEnumerable<Statement> {
		
		private bool _updateRequired;
		
		public event EventHandler? UpdateStateChanged;
		
		private void OnUpdateStateChanged(EventArgs e) {
			UpdateStateChanged?.Invoke(this, e);
		}

		private readonly List<Statement> _list = new();
		public int Count => _list.Count;

		public Statement this[int index] => _list[index];
		
		public bool UpdateRequired {
			get => _updateRequired;
			set {
				if (_updateRequired != value) {
					_updateRequired = value;
					OnUpdateStateChanged(EventArgs.Empty);
				}
			}
		}
		
		public void ResetUpdateRequired()
		{
			_updateRequired = false;
		}
		
		public StatementCollection() {
		}
		
		#region IDisposable Support
    private bool disposedValue = false;

    protected virtual void Dispose(bool disposing)
    {
      if (!disposedValue)
      {
        if (disposing)
        {
          if (UpdateStateChanged != null)
          {
            foreach (EventHandler del in UpdateStateChanged.GetInvocationList().Cast<EventHandler>())
              UpdateStateChanged -= del; 
          }
        }
        disposedValue = true;
      }
    }
		
 
    public void Dispose()
    {
        // Do not change this code.  Put cleanup code in Dispose(bool disposing) above.
        Dispose(true);
        GC.SuppressFinalize(this); // not required as there is no release-able memory
    }
    #endregion
		
		public void Add(Statement statement)
		{
			// A null row is ignored without an error.
			if (statement != null)
			{
				_list.Add(statement);
			}
		}
		
		public bool Remove(Statement statement)
		{
			return _list.Remove(statement);
		}
		
		public void RemoveAt(int index)
		{
			_list.RemoveAt(index);
		}
		
		public void Clear()
		{
			_list.Clear();
		}
		
		public Statement? Find(string key)
		{
			// Returns the first row in list order whose key matches, or null if none does.
			foreach (var statement in _list)
			{
				if (statement.Key == key)
				{
					return statement;
				}
			}
			
			return null;
		}
		
		/// <summary>
		/// Skips currentStatement by reference, so it finds a different row with the same key and a
		/// row never matches itself.
		/// </summary>
		public Statement? Find(string key, Statement currentStatement) {
			foreach (var statement in _list)
			{
				if (statement.Key.Equals(key) && statement != currentStatement)
				{
					return statement;
				}
			}
			
			return null;
		}
		
		public bool Import(MlReader reader, string NodeName) {
			if (NodeName.Equals("Statement")) {
				Statement? s = reader.ReadClassData<Statement>(NodeName);
				// The node still counts as handled when ReadClassData returns null, but nothing is
				// added.
				if (s != null) {
					_list.Add(s);
				}
			}
			else {
				return false;
			}
			return true;
		}
		
		public async System.Threading.Tasks.Task<String?> PromptAndWriteCSV(Avalonia.Controls.Window? owner, string filename)
		{
			//Ask to save
			// Start async operation to open the dialog.
			var topLevel = Avalonia.Controls.TopLevel.GetTopLevel(owner);
			var fileSave = await topLevel!.StorageProvider.SaveFilePickerAsync(new Avalonia.Platform.Storage.FilePickerSaveOptions {
				Title = "Save Lookup Table to CSV File",
				DefaultExtension = "csv",
				SuggestedFileName = filename,
				FileTypeChoices = new List<Avalonia.Platform.Storage.FilePickerFileType> {
					new Avalonia.Platform.Storage.FilePickerFileType("CSV files") {
						Patterns = new[] { "*.csv" }
					},
					new Avalonia.Platform.Storage.FilePickerFileType("All files") {
						Patterns = new[] { "*" }
					}
				}
			});
				
			// Returns null on cancel so the caller can tell that no file was chosen.
			if (fileSave is null) {
				// Dialog cancelled
				return null;
			}
			
			// Uses the local file system path if there is one, otherwise the storage item's name.
			filename = Avalonia.Platform.Storage.StorageProviderExtensions.TryGetLocalPath(fileSave) ?? fileSave.Name;
			
			WriteCSV(ref filename);
			return filename;
		}

		// Write statements to CSV file
		public void WriteCSV(ref string filename)
		{
			try
			{
				if (System.IO.File.Exists(filename))
				{
					// An existing file is deleted before the new writer opens it. Only IOException
					// is caught and reported through ErrorMessages, and other exceptions reach the
					// caller.
					System.IO.File.Delete(filename);
				}
				
				var sw = new System.IO.StreamWriter(filename);
				sw.Write(WriteCSVString());
				sw.Flush();
				sw.Close();
			}
			catch (System.IO.IOException ex)
			{
				ErrorMessages.ErrorMessage(ex, "Error Writing CSV File");
			}
		}
		
		public string WriteCSVString()
		{
			var lookupTable = new System.Text.StringBuilder();
			
			// The header row is always written, so an empty collection gives just that one line.
			lookupTable.Append("\"key\",\"text\",\"image\",\"file\"\n");
			
			foreach (Statement ld in _list) {
				ld.WriteStatement(lookupTable);
			}
			
			return lookupTable.ToString();
		}
		
		public void WriteXml(XmlWriter writer, string NodeName) {
			// The caller names the wrapping element, and each row writes its own Statement element
			// inside it.
			writer.WriteStartElement(NodeName);
			foreach (Statement _statement in _list) {
				_statement.WriteXml(writer);
			}
			writer.WriteEndElement();
		}
		
		public IEnumerator<Statement> GetEnumerator() {
			return _list.GetEnumerator();
		}

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() {
			return _list.GetEnumerator();
		}

		public void Update(StatementCollection statements)
		{
			// Replaces the contents with clones, so afterwards the two collections share no
			// Statement objects.
			_list.Clear();
			
			foreach (var statement in statements)
			{
				_list.Add(statement.Clone());
			}
			
			// Copies the flag through the field, so no UpdateStateChanged event is raised here.
			_updateRequired = statements._updateRequired;
		}
	}
}
