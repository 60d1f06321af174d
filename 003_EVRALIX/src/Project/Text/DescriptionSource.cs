using System;
using System.Linq;
using System.Collections.Generic;
using System.Xml;
using EVRALIX.Xml;
using EVRALIX.Utility;
using EVRALIX.Workbench;
using EVRALIX.Project.Info;
using EVRALIX.Project.Diagnostics;
using EVRALIX.Project.Tests;
using EVRALIX.Workbench.Defaults;
using EVRALIX.Workbench.Session;
using EVRALIX.Project.Maintenance;
using EVRALIX.Project.References;
using EVRALIX.Project.Scripting;
using EVRALIX.Views;

namespace EVRALIX.Project.Text
{
	public class DescriptionSource : IXmlReader, IXmlReaderPreProcess, IDisposable, IComparer<DescriptionSource>
	{
		private StreamType _streamType = StreamType.All;
		private string _textReference = string.Empty;
		private int _documentReferenceID = -1;
		private string _infoDesignName = string.Empty;
		public int page = 1;

		// Fields
		private int _sourceDefinitionID;
		private bool _useTestConfiguration;
		private TextSourceType _textSource;
		internal byte[] _specifedText;

		public List<string> EmbeddedLinks { get; private set; } = new List<string>();

		// Events
		public event EventHandler UpdateStateChanged;

		protected bool updateRequired;

		/// <summary>
		/// Raises the UpdateState changed event
		/// </summary>
		/// <param name="e">event args</param>
		private void OnUpdateStateChanged(EventArgs e)
		{
			// Checks for subscribers first, because the event is null when there are none.
			if (UpdateStateChanged != null)
				UpdateStateChanged(this, e);
		}


		/// <summary>
		/// Clones a Description Source for a specified parent object
		/// </summary>
		/// <param name="parent">parent object</param>
		/// <returns>cloned description source</returns>
		public DescriptionSource CloneForParent(IDescriptionSourceObject parent)
		{
			return new DescriptionSource(_sourceDefinitionID, _textSource, _streamType,
				_textReference, _documentReferenceID, _infoDesignName,
				_specifedText, EmbeddedLinks, parent, page)
			{
				_useTestConfiguration = this._useTestConfiguration,
				Definition = this.Definition
			};
		}

		/// <summary>
		/// Copies the values from one DescriptionSource to another
		/// </summary>
		/// <param name="source">source description source to copy values from</param>
		public void SetValues(DescriptionSource source)
		{
			_sourceDefinitionID = source.SourceDefinitionID;
			_useTestConfiguration = source.UseTestConfiguration;
			_textSource = source.TextSource;
			_streamType = source._streamType;
			_textReference = source.TextReference;
			_documentReferenceID = source.DocumentReferenceID;
			_infoDesignName = source.InfoDesignName;

			if (null == source.RawTextStream)
				_specifedText = null;
			else
			{
				_specifedText = new byte[source.RawTextStream.Length];
				// Copies the raw compressed bytes so the two instances never share one array.
				for (int i = source.RawTextStream.Length - 1; i >= 0; --i)
					_specifedText[i] = source.RawTextStream[i];
			}

			if (source.EmbeddedLinks != null)
				EmbeddedLinks = source.EmbeddedLinks.ToList<string>();
			else
				EmbeddedLinks = new List<string>();

			page = source.page;

			UpdateRequired = true;
		}

		/// <summary>
		/// Gets or sets if the data source uses the test configuration or not
		/// </summary>
		public bool UseTestConfiguration
		{
			// Each setter returns early on an unchanged value, so UpdateRequired is raised only on
			// real changes.
			get { return _useTestConfiguration; }
			set
			{
				if (_useTestConfiguration == value)
					return;

				_useTestConfiguration = value;
				UpdateRequired = true;
			}
		}

		/// <summary>
		/// Gets or sets the SourceDefinitionID
		/// </summary>
		public int SourceDefinitionID
		{
			get { return _sourceDefinitionID; }
			set
			{
				if (_sourceDefinitionID == value)
					return;

				_sourceDefinitionID = value;
				UpdateRequired = true;
			}
		}

		/// <summary>
		/// Gets or sets the text source
		/// </summary>
		public TextSourceType TextSource
		{
			get { return _textSource; }
			set
			{
				if (_textSource == value)
					return;

				_textSource = value;
				UpdateRequired = true;
			}
		}

		/// <summary>
		/// Gets or sets the file type
		/// </summary>
		public StreamType FileType
		{
			get { return _streamType; }
			set
			{
				if (_streamType == value)
					return;

				_streamType = value;
				UpdateRequired = true;
			}
		}

		/// <summary>
		/// Gets or sets the text reference
		/// </summary>
		public string TextReference
		{
			get { return _textReference; }
			set
			{
				if (_textReference == value)
					return;

				// The stream type is derived from the file extension. For "notes.rtf" the
				// extension passed on is ".rtf". A null value leaves the stream type as it was.
				_textReference = value;
				if (value != null)
					_streamType = StreamTypeExtensions.ExtToStreamType(System.IO.Path.GetExtension(_textReference));
				UpdateRequired = true;
			}
		}

		/// <summary>
		/// Gets or sets the reference document ID
		/// </summary>
		public int DocumentReferenceID
		{
			get { return _documentReferenceID; }
			set
			{
				if (_documentReferenceID == value)
					return;

				_documentReferenceID = value;
				UpdateRequired = true;
			}
		}

		/// <summary>
		/// Gets or sets the info design name
		/// </summary>
		public string InfoDesignName
		{
			get { return _infoDesignName; }
			set
			{
				if (_infoDesignName == value)
					return;

				_infoDesignName = value;
				if (value != null)
				{
					// For File sources the stream type is derived again from the current
					// TextReference. The new name is not used for this.
					if (_textSource == TextSourceType.File)
						_streamType = StreamTypeExtensions.ExtToStreamType(System.IO.Path.GetExtension(_textReference));
				}
				UpdateRequired = true;
			}
		}

		/// <summary>
		/// Gets or sets the specified text
		/// </summary>
		public byte[] SpecifedText
		{
			// The value is held GZip-compressed. Null and zero-length arrays are kept as they are
			// and never pass through compression, so an empty array reads back empty.
			get
			{
				if (null == _specifedText)
					return null;
				else if (_specifedText.Length == 0)
					return _specifedText;
				else
					return EVRALIX.Utility.Compression.DecompressGZip(_specifedText);
			}
			set
			{
				if (_specifedText == value)
					return;

				if (value == null)
					_specifedText = null;
				else if (value.Length == 0)
					_specifedText = value;
				else
					_specifedText = EVRALIX.Utility.Compression.CompressGZip(value);

				UpdateRequired = true;
			}
		}

		/// <summary>
		/// Gets the undecompressed raw text stream
		/// </summary>
		public byte[] RawTextStream
		{
			// Returns the stored compressed bytes without decompressing them. Copies and XML
			// output use this form, so the text is never compressed twice.
			get { return _specifedText; }
		}

		public int Page
        {
			get
            {
				return page;
            }
			set
            {
				if (page == value) return;
				page = value;

				UpdateRequired = true;
            }
        }

		
		/// <summary>
		/// Gets or sets the description source parent object
		/// </summary>
		public IDescriptionSourceObject Parent { get; set; }

		/// <summary>
		/// Gets or sets the definition for the source
		/// </summary>
		public DescriptionSourceDefinition Definition { get; set; }

		/// <summary>
		/// Gets/Sets an indicator as to whether an update is required
		/// </summary>
		public bool UpdateRequired
		{
			get
			{
				return this.updateRequired;
			}
			// Raises UpdateStateChanged on every assignment, even if the value is the same or
			// false.
			set
			{
				this.updateRequired = value;
				this.OnUpdateStateChanged(EventArgs.Empty);
			}
		}

		/// <summary>
		/// Resets the required update flag
		/// </summary>
		public void ResetUpdateRequired()
		{
			this.updateRequired = false;
		}

		/// <summary>
		/// Indicates if the DS settings match its definition
		/// </summary>
		public bool MatchesDefinition
		{
			// Matches only when the source type agrees with the definition and every override is
			// at its default: StreamType All, no info design name, no specified text, page 1 and
			// no embedded links.
			get
			{
				if (Definition == null)
					return false;

				/* Make sure all DD settings are set to default */
				if (!Definition.SourceType.EqualsTextSourceType(_textSource) ||
					!_streamType.Equals(StreamType.All) ||
					!string.IsNullOrEmpty(_infoDesignName) ||
					Definition.AttributeName.Equals(_textSource) ||
					_specifedText != null || page != 1 ||
					EmbeddedLinks.Count > 0)
					return false;

				return true;
			}
		}

		/// <summary>
		/// Indicates if the DS is set to the default for the definition
		/// </summary>
		public bool IsDefault
		{
			get
			{
				if (Definition == null)
					return false;

				return Definition.IsDefault;
			}
		}

		/// <summary>
		/// Indicates if this Description Source is empty for the specified DiagnosticStep
		/// </summary>
		/// <param name="diagnostic">the diagnostic design</param>
		/// <param name="currentStep">the current diagnostic step</param>
		public bool IsEmpty(WorkbenchDiagnostic diagnostic, DiagnosticStep currentStep)
		{
			// Without a step every source counts as empty. Default and Specified are never empty
			// when a step exists.
			if (currentStep == null)
				return true;

			switch (_textSource)
			{
				case TextSourceType.Default:
					return false;

				case TextSourceType.File:
					// A file counts only if the reference, resolved against the design root, is a
					// valid URI and the file exists at that path.
					string resolvedFile = diagnostic.ResolvedFilename(TextReference);
					if (resolvedFile.IsValidURI() && System.IO.File.Exists(resolvedFile))
						return false;
					return true;

				case TextSourceType.Specified:
					return false;

				case TextSourceType.Attribute:
					if (!string.IsNullOrWhiteSpace(currentStep.GetAttributeValue(TextReference)))
						return false;
					return true;

				case TextSourceType.DetectionAttribute:
					DiagnosticStep detectionStep = currentStep.GetDetectionStep();
					if (null == detectionStep)
						return true;
					if (!string.IsNullOrWhiteSpace(detectionStep.GetAttributeValue(TextReference)))
						return false;
					return true;

				case TextSourceType.ReferenceDocument:
					foreach (DocumentReference dr in diagnostic.DocumentReferences)
					{
						if (dr.ID == DocumentReferenceID)
							return false;
					}
					return true;

				// Needs the whole chain: a detection step, a test, a Definition, and a matching
				// source in its details. After that a document with DocumentReferenceID must exist
				// in the diagnostic.
				case TextSourceType.DetectionReferenceDocument:
					detectionStep = currentStep.GetDetectionStep();
					if (null == detectionStep)
						return true;
					Test test = null;
					if (detectionStep.Execution is TestExecution testExecution)
					{
						test = testExecution.Test;
					}
					else if (detectionStep.Execution is DiagnosticProcedureExecution diagnosticProcedureExecution)
					{
						test = diagnosticProcedureExecution.Procedure?.Test;
					}
					if (null == test)
						return true;
					TestDetails testDetails = test.TestDetails;
					if (null == Definition)
						return true;
					DescriptionSource ds = testDetails?.DescriptionSources.GetDescriptionSourceForDefinition(testDetails, Definition);
					if (null == ds)
						return true;
					foreach (DocumentReference dr in diagnostic.DocumentReferences)
					{
						if (dr.ID == DocumentReferenceID)
							return false;
					}
					return true;

				case TextSourceType.NotShown:
					return true;

				default:
					return true;
			}
		}

		/// <summary>
		/// Creates a new DescriptionSource object
		/// </summary>
		public DescriptionSource() {}

		/// <summary>
		/// Creates a new DescriptonSource object
		/// </summary>
		private DescriptionSource(int sourceDefinitionID,
			TextSourceType textSource, StreamType streamType,
			string textReference, int documentReferenceID,
			string infoDesignName, byte[] rawTextStream,
			List<string> embeddedLinks, IDescriptionSourceObject parent, int page)
		{
			_sourceDefinitionID = sourceDefinitionID;
			_textSource = textSource;
			_streamType = streamType;
			_textReference = textReference;
			_documentReferenceID = documentReferenceID;
			_infoDesignName = infoDesignName;
			if (null == rawTextStream)
				_specifedText = null;
			else
			{
				_specifedText = new byte[rawTextStream.Length];
				for (int i = rawTextStream.Length - 1; i >= 0; --i)
					_specifedText[i] = rawTextStream[i];
			}

			if (embeddedLinks != null)
				EmbeddedLinks.AddRange(embeddedLinks);

			Parent = parent;
			this.page = page;
		}

		/// <summary>
		/// Creates a new DescriptionSource object
		/// </summary>
		/// <param name="definition">Source definition for the object</param>
		/// <param name="parent">The parent object of the object</param>
		/// <remarks>The definition will set appropriate values</remarks>
		public DescriptionSource(DescriptionSourceDefinition definition, IDescriptionSourceObject parent)
		{
			if (definition != null)
			{
				_sourceDefinitionID = definition.ID;
				switch (definition.SourceType)
				{
					case DescriptionSourceType.NotUsed:
						_textSource = TextSourceType.NotShown;
						_textReference = string.Empty;
						break;

					// The default case covers every source type not listed below, whatever its
					// position in the switch.
					default:
						_textSource = TextSourceType.Default;
						_textReference = string.Empty;
						break;

					case DescriptionSourceType.Attribute:
						_textSource = TextSourceType.Attribute;
						_textReference = definition.AttributeName;
						break;

					case DescriptionSourceType.DetectionAttribute:
						_textSource = TextSourceType.DetectionAttribute;
						_textReference = definition.AttributeName;
						break;

					case DescriptionSourceType.ReferenceDocument:
						_textSource = TextSourceType.ReferenceDocument;
						_textReference = string.Empty;
						break;

					case DescriptionSourceType.DetectionReferenceDocument:
						_textSource = TextSourceType.DetectionReferenceDocument;
						_textReference = string.Empty;
						break;
				}
			}
			else
			{
				_sourceDefinitionID = -1;
				_textSource = TextSourceType.Default;
				_textReference = string.Empty;
			}

			_documentReferenceID = -1;
			if (definition != null && definition.IsDefault)
				_infoDesignName = definition.InfoDesignName;
			else
				_infoDesignName = string.Empty;

			Parent = parent;
			Definition = definition;

			// This replaces the -1 set above whenever a definition is given.
			_documentReferenceID = definition != null ? definition.ReferenceDocumentID : -1;
			// Set through the property, so a new instance starts with UpdateRequired true.
			UseTestConfiguration = true;
		}

		public void Dispose()
		{
			this.Dispose(true);
			GC.SuppressFinalize(this);
		}
		
		public void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (UpdateStateChanged != null)
				{
					// Removes every handler so subscribers are no longer referenced by this
					// instance.
					foreach (EventHandler ev in this.UpdateStateChanged.GetInvocationList().Cast<EventHandler>())
						UpdateStateChanged -= ev;
				}
			}
		}

		/// <summary>
		/// Resets the embedded links
		/// </summary>
		public void FillEmdedLinks()
		{
			// After Clear the count is always 0, so UpdateRequired is raised only when links were
			// present before.
			bool writeNeeded = EmbeddedLinks.Count > 0;
			EmbeddedLinks.Clear();
			if (writeNeeded | (EmbeddedLinks.Count > 0))
				UpdateRequired = true;
		}
		
		/// <summary>
		/// Initializes the reader
		/// </summary>
		public void InitializeReader(MlReader reader)
		{
			// The reader supplies the parent and the attribute before any child nodes are passed
			// to Import.
			Parent = reader.Parent as IDescriptionSourceObject;
			_sourceDefinitionID = reader.ReadAttributeIntValue("SourceDefinitionID");
		}

		/// <summary>
		/// Imports a node name and performs the proper action on it
		/// </summary>
		/// <param name="reader">reader</param>
		/// <param name="NodeName">node to import</param>
		public virtual bool Import(MlReader reader, string NodeName)
		{
			if (NodeName.Equals("UseTestConfiguration"))
				_useTestConfiguration = reader.ReadBooleanNodeValue(NodeName);
			else if (NodeName.Equals("TextSource"))
				_textSource = TextSourceTypeClass.ParseXMLString(reader.ReadTextNodeValue(NodeName) ?? string.Empty);
			else if (NodeName.Equals("StreamType"))
				_streamType = (StreamType)Enum.Parse(typeof(StreamType), reader.ReadTextNodeValue(NodeName) ?? string.Empty);
			else if (NodeName.Equals("TextReference"))
				_textReference = reader.ReadTextNodeValueWithWhiteSpace(NodeName) ?? string.Empty;
			else if (NodeName.Equals("DocumentReferenceID"))
				_documentReferenceID = reader.ReadIntNodeValue(NodeName);
			else if (NodeName.Equals("InfoDesignName"))
				_infoDesignName = reader.ReadTextNodeValueWithWhiteSpace(NodeName) ?? string.Empty;
			else if (NodeName.Equals("specifedText"))
				_specifedText = Base64Encoder.FromBase64(reader.ReadTextNodeValue(NodeName) ?? string.Empty);
			else if (NodeName.Equals("EmbeddedLink"))
				EmbeddedLinks.Add(reader.ReadTextNodeValue(NodeName) ?? string.Empty);
			else if (NodeName.Equals("Page"))
				page = reader.ReadIntNodeValue(NodeName);
			else
				return false;

			return true;
		}

		/// <summary>
		/// Write the description source as XML
		/// </summary>
		/// <param name="writer">the XmlWriter to write to</param>
		public void WriteXml(XmlWriter writer)
		{
			// Only the elements that matter for the current TextSource are written. Anything left
			// out keeps its field default on load: StreamType All, DocumentReferenceID -1, Page 1.
			writer.WriteStartElement("DescriptionSource");

			writer.WriteAttributeString("SourceDefinitionID", _sourceDefinitionID.ToString());
			writer.WriteElementString("UseTestConfiguration", _useTestConfiguration.ToString());
			writer.WriteElementString("TextSource", _textSource.ToXmlString());
			switch (_textSource)
			{
				case TextSourceType.File:
					writer.WriteElementString("StreamType", _streamType.ToString());
					writer.WriteElementString("TextReference", _textReference);
					break;

				case TextSourceType.Specified:
					// Writes the compressed bytes as Base64. Import puts them straight back into
					// _specifedText, so a round trip keeps the compressed form.
					writer.WriteElementString("specifedText", Base64Encoder.ToBase64(_specifedText));
					break;

				case TextSourceType.Attribute:
				case TextSourceType.DetectionAttribute:
					if (!string.IsNullOrWhiteSpace(nameof(TextReference)))
						writer.WriteElementString("TextReference", _textReference);
					break;

				case TextSourceType.ReferenceDocument:
				case TextSourceType.DetectionReferenceDocument:
					if (_documentReferenceID != -1)
						writer.WriteElementString("DocumentReferenceID", _documentReferenceID.ToString());
					break;
			}

			if (!string.IsNullOrWhiteSpace(_infoDesignName))
				writer.WriteElementString("InfoDesignName", _infoDesignName);

			foreach (string embeddedLink in EmbeddedLinks)
			{
				writer.WriteElementString("EmbeddedLink", embeddedLink);
			}
			// Page is written only above 1. A missing Page element therefore loads as the field
			// default of 1.
			if (page > 1)
				writer.WriteElementString("Page", page.ToString());

			writer.WriteEndElement();
		}

		/// <summary>
		/// Fills the text control using the given info panel
		/// </summary>
		/// <param name="panel">the info panel to fill the text from</param>
		public void FillTextControl(InfoPanelView panel)
		{
			this.FillTextControl(panel.HeaderDescription,
				panel.Diagnostic,
				panel.InfoObject as IScriptedObject,
				panel.InfoDesign);
		}

		/// <summary>
		/// Fills the text control based on the description source
		/// </summary>
		/// <param name="textControl">the textual control to fill the text of</param>
		/// <param name="diagnostic">the diagnostic desing</param>
		/// <param name="scriptedObject">scripted object to draw data from</param>
		/// <param name="infoDesign">info design of the source</param>
		public void FillTextControl(DescriptionControl textControl, WorkbenchDiagnostic diagnostic,
			IScriptedObject scriptedObject, InfoDesign infoDesign)
		{
			textControl.SetSource(diagnostic, this,
				(scriptedObject == null ? null : scriptedObject.GetAttributeDescription(diagnostic?.Design, infoDesign)) ??
				string.Empty, false);
		}

		/// <summary>
		/// Compares two DescriptionSource objects
		/// </summary>
		/// <param name="x">first data source</param>
		/// <param name="y">second data source</param>
		/// <returns>-1 if x is less than y, 0 if x is equal to y, 1 if x is greater than y</returns>
		public int Compare(DescriptionSource x, DescriptionSource y)
		{
			if (x == null)
			{
				if (y == null)
					return 0;
				else
					return 1;
			}
			else
			{
				if (y == null)
					return -1;
				else
					return x._sourceDefinitionID.CompareTo(y._sourceDefinitionID);
			}
		}

		/// <summary>
		/// Fills the text control with the given default data.
		/// </summary>
		/// <param name="textControl">the textual control to fill the text of</param>
		/// <param name="diagnostic">diagnostic workbench diagnostic design</param>
		/// <param name="defaults">the default settings to use for default text</param>
		/// <param name="infoPanel">the diagnostic info panel</param>
		/// <param name="currentStep">the current step</param>
		/// <param name="session">a valid workbench session</param>
		/// <param name="startDefault">the text to use if the source type is Default</param>
		public void FillTextControl(DescriptionControl textControl, WorkbenchDiagnostic diagnostic,
			DiagnosticDefaults defaults, InfoPanelView infoPanel, DiagnosticStep currentStep,
			WorkbenchSession session, string startDefault)
		{
			if (diagnostic == null)
				return;

			ProjectData design = diagnostic.Design;

			if (design == null)
				return;

			string sourceText = string.Empty;

			/* Replace the source if there is an associated file we couldn't find */
			if (currentStep != null && TextSource == TextSourceType.File && !System.IO.File.Exists(diagnostic.ResolvedFilename(TextReference)))
			{
				bool isRTF = false;
				switch (currentStep.Execution.ExecutionType)
				{
					case ExecutionType.Test:
						Test test = ((TestExecution)currentStep.Execution).Test;
						if (test != null)
						{
							sourceText = test.TestDetails?.Description ?? string.Empty;
							isRTF = false;
						}
						if (string.IsNullOrWhiteSpace(sourceText))
						{
							sourceText = defaults?.TestDefaults?.GetDefaultTestDescription(design, test) ?? string.Empty;
							if (!string.IsNullOrWhiteSpace(sourceText))
								isRTF = true;
						}
						break;

					case ExecutionType.DiagnosticProcedure:
						test = (currentStep.Execution as DiagnosticProcedureExecution)?.Procedure?.Test;
						if (test != null)
						{
							sourceText = test.TestDetails?.Description ?? string.Empty;
							isRTF = false;
						}
						if (string.IsNullOrWhiteSpace(sourceText))
						{
							sourceText = defaults?.TestDefaults?.GetDefaultTestDescription(design, test) ?? string.Empty;
							if (!string.IsNullOrWhiteSpace(sourceText))
								isRTF = true;
						}
						break;

					case ExecutionType.MaintenanceProcedure:
						FaultGroup fg = currentStep.FaultGroup;
						if (fg != null)
						{
							sourceText = fg.Description;
							isRTF = false;
						}
						if (string.IsNullOrWhiteSpace(sourceText))
						{
							sourceText = defaults?.FaultGroupDefaults?.GetDefaultFaultGroupDescription(design, fg) ?? string.Empty;
							if (!string.IsNullOrWhiteSpace(sourceText))
								isRTF = true;
						}
						break;
				}

				// The fallback is shown in place of the missing file; the source itself is left as it is.
				textControl.SetSource(diagnostic, null, sourceText, isRTF);
				return;
			}

			// Get workbench strategies
			WorkbenchProcedure strat = null;

			#region Get Source text
			startDefault ??= string.Empty;

			// this step is needed for any signature procedures
			if (currentStep == null)
			{
				switch (this._textSource)
				{
					case TextSourceType.Default:
						// The flag is true only when the default text starts with the RTF header.
						textControl.SetSource(diagnostic, this, startDefault, startDefault.StartsWith(@"{\rtf1"));
						break;

					case TextSourceType.File:
					case TextSourceType.Specified:
					case TextSourceType.ReferenceDocument:
						textControl.SetSource(diagnostic, this, sourceText, false);
						break;

					case TextSourceType.NotShown:
					default:
						ClearText(textControl, infoPanel);
						break;
				}

				return;
			}

			switch (this._textSource)
			{
				case TextSourceType.Default:
					if (currentStep.Execution.ExecutionType == ExecutionType.Test)
					{
						Test test = ((TestExecution)currentStep.Execution).Test;

						if (test?.TestDetails == null)
						{
							ClearText(textControl, infoPanel);
							return;
						}

						// When no defaults are given, the test's procedure text is used instead of
						// the default description.
						sourceText = defaults != null ?
							defaults?.TestDefaults?.GetDefaultTestDescription(diagnostic.Design, test) ?? string.Empty :
							test?.GetProcedureText(diagnostic?.Design) ?? string.Empty;
					}
					else if (currentStep.Execution.ExecutionType == ExecutionType.DiagnosticProcedure)
					{
						DiagnosticProcedureExecution dpExecution = (DiagnosticProcedureExecution)currentStep.Execution;
						DiagnosticProcedure procedure = dpExecution.Procedure;
						Test test;
						// There is a backing design test for the diagnostic execution test
						// or this is a dynamically generated procedure
						if (procedure != null)
						{
							test = procedure.Test;
						}
						else // Find the test predicated by this execution in the design
						{
							test = diagnostic.Design?.Tests.FindTestByStepExecution(dpExecution);
						}
						if (test != null)
						{
							if (test.TestDetails == null)
							{
								ClearText(textControl, infoPanel);
								return;
							}
							sourceText = this._textSource == TextSourceType.Default ?
								defaults?.TestDefaults?.GetDefaultTestDescription(diagnostic.Design, test) ?? string.Empty :
								string.Empty;
						}
						else
						{
							sourceText = string.Empty;
						}

						// If neither source gave text, the workbench strategy description for this
						// execution is used, when one exists.
						if (sourceText.Equals(string.Empty) && diagnostic != null && diagnostic.WorkbenchStrategies.HasStrategies)
						{
							strat = diagnostic.WorkbenchStrategies.FindProcedureForID(currentStep.Execution.ID);
							if (strat != null)
								sourceText = strat.Description;
						}
					}
					else if (currentStep.Execution.ExecutionType == ExecutionType.MaintenanceProcedure)
					{
						// Dynamic procedures always use a fresh DiagnosticDefaults and ignore the
						// defaults argument.
						if (diagnostic.Design?.IsDynamicProcedure ?? false)
						{
							DiagnosticDefaults diagnosticDefaults = new DiagnosticDefaults();
							sourceText = diagnosticDefaults.FaultGroupDefaults.GetDefaultFaultGroupDescription(diagnostic.Design, currentStep.FaultGroup);
						}
						else
						{
							// The strategy comes from the session's main diagnosis first, then
							// from the design's first procedure. If neither is found, strat stays
							// null.
							if (session != null &&
								session.CurrentMainDiagnosis != null &&
								session.CurrentMainDiagnosis.DiagnosticProcedure != null)
							{
								strat = diagnostic.WorkbenchStrategies.FindProcedureForID(session.CurrentMainDiagnosis.DiagnosticProcedure.ID);
							}
							else if (diagnostic.Design != null && diagnostic.Design.FirstProcedure != null)
							{
								strat = diagnostic.WorkbenchStrategies.FindProcedureForID(diagnostic.Design.FirstProcedure.ID);
							}
							DiagnosticProcedure designProcedure = strat?.DesignProcedure;
							DiagnosticStrategy designStrat = designProcedure?.ParentStrategy;
							FaultGroupLocation details = null;
							// The location is built only when both the procedure and its parent
							// strategy are known. Otherwise null is passed on to the defaults.
							if (designProcedure != null && designStrat != null)
							{
								details = new FaultGroupLocation(designStrat, designProcedure, currentStep);
							}
							if (defaults != null)
							{
								sourceText = defaults.FaultGroupDefaults.GetDefaultFaultGroupDescription(diagnostic, session, details);
							}
							else
							{
								DiagnosticDefaults diagnosticDefaults = new DiagnosticDefaults();
								sourceText = diagnosticDefaults.FaultGroupDefaults.GetDefaultFaultGroupDescription(diagnostic, session, details);
							}
						}
					}

					textControl.SetSource(diagnostic, this, sourceText, true);
					break;

				case TextSourceType.Attribute:
				case TextSourceType.ReferenceDocument:
					sourceText = currentStep.GetAttributeValue(this.TextReference);
					textControl.SetSource(diagnostic, this, sourceText, false);
					break;

				case TextSourceType.DetectionAttribute:
				case TextSourceType.DetectionReferenceDocument:
					DiagnosticStep detectionStep = currentStep.GetDetectionStep();
					if (detectionStep != null)
					{
						sourceText = detectionStep.GetAttributeValue(this.TextReference);
					}
					textControl.SetSource(diagnostic, this, sourceText, false);
					break;

				case TextSourceType.File:
				case TextSourceType.Specified:
					textControl.SetSource(diagnostic, this, sourceText, false);
					break;

				// NotShown leaves the control as it is. It is not cleared here.
				case TextSourceType.NotShown:
				default:
					break;
			}
			#endregion
		}

		/// <summary>
		/// Clears the text control and the info panel
		/// </summary>
		/// <param name="textControl">the textual control to clear the text of</param>
		/// <param name="infoPanel">the info panel to clear text of</param>
		private static void ClearText(DescriptionControl textControl, InfoPanelView infoPanel)
		{
			textControl?.ClearText();
			infoPanel?.SetInfoObject(null, null, null);
		}
		
		/// <summary>
		/// Sets the DescriptionSource such that it mirrors the definition passed in
		/// </summary>
		/// <param name="definition">definition</param>
		public void SetSourceEqualToDefinition(DescriptionSourceDefinition definition)
		{
			// Each setter below raises UpdateRequired when its value changes. A null definition
			// only forces UseTestConfiguration to true.
			this.Definition = definition;
			
			if (definition != null)
			{
				this.SourceDefinitionID = definition.ID;
				this.TextSource = definition.SourceType.ToTextSourceType();
				this.InfoDesignName = definition.InfoDesignName;

				// Every branch resets the fields the chosen type does not use, so no earlier
				// reference or text is left behind.
				switch (this.TextSource)
				{
					case TextSourceType.Default:
					case TextSourceType.File:
					case TextSourceType.Specified:
					case TextSourceType.NotShown:
						this.TextReference = string.Empty;
						this.SpecifedText = null;
						this.DocumentReferenceID = -1;
						break;

					case TextSourceType.Attribute:
					case TextSourceType.DetectionAttribute:
						this.TextReference = definition.AttributeName;
						this.SpecifedText = null;
						this.DocumentReferenceID = -1;
						break;

					case TextSourceType.ReferenceDocument:
					case TextSourceType.DetectionReferenceDocument:
						this.TextReference = string.Empty;
						this.SpecifedText = null;
						this.DocumentReferenceID = definition.ReferenceDocumentID;
						break;
				}
			}
			this.UseTestConfiguration = true;
		}
		
		/// <summary>
		/// Gets the resolved filename that a Description Source references
		/// </summary>
		/// <param name="diagnostic">WorkbenchDiagnostic for the current design</param>
		/// <returns>Fully qualified filename that the DescriptionSource references</returns>
		public string GetResolvedFilename(WorkbenchDiagnostic diagnostic)
		{
			/* Since this is used by the editor, we need to figure out if we are using 
			 * the test defaults or not */

			if (UseTestConfiguration)
			{
				TextSourceType sourceType = Definition?.SourceType.ToTextSourceType() ?? TextSourceType.Default;
				if ((sourceType == TextSourceType.ReferenceDocument ||
					sourceType == TextSourceType.DetectionReferenceDocument) &&
					diagnostic != null && Definition != null)
				{
					DocumentReference referenceDoc = diagnostic.DocumentReferences.FindReferenceByID(Definition.ReferenceDocumentID);

					if (referenceDoc != null)
					{
						string filename = referenceDoc.Filename;
						if (!string.IsNullOrWhiteSpace(filename))
						{
							// Path.Combine returns the filename unchanged when it is already
							// rooted. A root of "C:\Proj" with "docs\a.rtf" gives
							// "C:\Proj\docs\a.rtf".
							return System.IO.Path.Combine(diagnostic.RootPath, filename);
						}
					}
				}
			}
			else if (this.TextSource == TextSourceType.ReferenceDocument ||
				this.TextSource == TextSourceType.DetectionReferenceDocument ||
				this.TextSource == TextSourceType.File)
			{
				// Without the test configuration, TextReference is treated as relative to the
				// diagnostic root. This path uses diagnostic without a null check.
				string filename = TextReference;
				if (!string.IsNullOrWhiteSpace(filename))
				{
					return System.IO.Path.Combine(diagnostic.RootPath, filename);
				}
			}
			return string.Empty;
		}
	}
}
