/*
 * Holds the settings that steer how a diagnostic is turned into a spreadsheet procedure. For each
 * procedure field it keeps a source choice plus an attribute string and an explicit string. For
 * test steps it keeps prompt, format, delimiter, limit and numbering choices. Each option setter
 * stores a value only when it differs and then sets UpdateRequired, and any change of that flag
 * raises UpdateStateChanged. Import, WriteXml and Update read and write the fields directly, so
 * loading, saving or copying settings bypasses the setters and raises no event. Dispose only
 * detaches UpdateStateChanged handlers.
 */
using EVRALIX.Xml;
using EVRALIX.Project;
using EVRALIX.Workbench;
using System.Xml;
using System;
using System.Linq;

namespace EVRALIX.DataConverters.RALNERELDiagSheet
{
    /// <summary>
    /// Import is the IXmlReader side of the class. Dispose is the IDisposable side, and its only
    /// work is removing event handlers; the option values stay readable afterwards.
    /// </summary>
    public class RALNERELDiagnosticSpreadsheetOptions : IXmlReader, IDisposable
    {
		// These fields are defined in the class in the order
		// of the tree in the Diag Options dialog (top to bottom, left to right) 
		// to simplify navigation util a more semantic order is determined.
		
		#region External Field Declarations 
		// Test Procedure
		private ProcedureTitleSource	_ProcedureTitleSource;		
		/// <summary>
		/// Each procedure field is stored as three values: a source enum, an attribute string and
		/// an explicit string. The strings start empty in the constructor, and Import turns a
		/// missing text into empty, so they stay non-null unless a setter or Update assigns null.
		/// </summary>
		private string					_ProcedureTitleAttribute;	
		private string					_ProcedureTitleExplicit;	

		private ProcedureAuthorSource	_ProcedureAuthorSource;	
		private string					_ProcedureAuthorAttribute;	
		private string					_ProcedureAuthorExplicit;	

		private ProcedureFCSource		_ProcedureFCSource;	
		private string					_ProcedureFCAttribute;	
		private string					_ProcedureFCExplicit;	

		private ProcedureTaskSource		_ProcedureTaskSource;	
		private string					_ProcedureTaskAttribute;	
		private string					_ProcedureTaskExplicit;		

		private ProcedureConditionSource	_ProcedureConditionSource;	
		private string						_ProcedureConditionAttribute;	
		private string						_ProcedureConditionExplicit;	

		private RequiredResourcesSource	_RequiredResourcesSource;	
		private string					_RequiredResourcesAttribute;
		private string					_RequiredResourcesExplicit;

		// Test steps 
		private IsolationTestPromptSource	_IsolationPromptSource;	
		private string						_IsolationPromptAttribute;	
		/// <summary>
		/// _OutcomePrompt, _StepFormat and _LimitDescription are enums that Import parses with
		/// their helper classes and WriteXml always writes.
		/// </summary>
		private OutcomePromptType			_OutcomePrompt;				
		/// <summary>
		/// The fail and pass prompts start as NO and YES. Unlike the attribute strings, WriteXml
		/// writes them without a blank check.
		/// </summary>
		private string						_DefaultFailPrompt;	
		private string						_DefaultPassPrompt;

		private TestStepFormat 			_StepFormat;
		/// <summary>
		/// Defaults to a period followed by a space. WriteXml writes it even when empty.
		/// </summary>
		private string					_SubstepDelimeter;
		private TestLimitDescription	_LimitDescription;
		/// <summary>
		/// The default value ends with a CRLF line break. The string is stored and saved as-is,
		/// with no trimming here.
		/// </summary>
		private string					_LimitPrompt;

		/// <summary>
		/// Set in the constructor through its property rather than its field, unlike every other
		/// default.
		/// </summary>
		private TestOperationsNumbering 	_TestOperationsNumbering;
		#endregion

		#region Declarations for additional options not in the UI/Dialog Page
		/// <summary>
		/// Saved, loaded and copied like the dialog-page options. WriteXml omits it while it is
		/// blank.
		/// </summary>
		private string					_FaultCodeAttribute;
	#endregion

		/// <summary>
		/// Backing field for UpdateRequired. ResetUpdateRequired and Update assign it directly, so
		/// those two paths never raise UpdateStateChanged.
		/// </summary>
		private bool					_updateRequired;
		/// <summary>
		/// Set only by the Diagnostic setter. Import, WriteXml and Update never touch it, so
		/// reloaded or copied options keep whatever diagnostic they already had.
		/// </summary>
		private WorkbenchDiagnostic		_diagnostic;
		/// <summary>
		/// Snapshot of _diagnostic.Design taken when Diagnostic is assigned. The Design property
		/// asks _diagnostic again instead of returning this.
		/// </summary>
		private ProjectData				_design;


		/// <summary>
		/// Method to allow for Event to be raised when UpdateRequired is changed.
		/// </summary>
		private void OnUpdateStateChanged(EventArgs e)
		{
			// With no subscribers, for example after Dispose, the null-conditional call does
			// nothing.
			UpdateStateChanged?.Invoke(this, e);
		}


		#region External Property Definitions
		/// <summary>
		/// Every option property follows this pattern. An equal value returns early and leaves
		/// UpdateRequired alone. A real change sets UpdateRequired to true, which raises
		/// UpdateStateChanged only on the false-to-true step. A run of edits therefore raises one
		/// event until the flag is cleared.
		/// </summary>
		public ProcedureTitleSource ProcedureTitleSource
		{ 
			get => _ProcedureTitleSource;
			set
			{
				if (_ProcedureTitleSource == value)
					return;

				_ProcedureTitleSource = value; 
				UpdateRequired = true;
			}
		}

		/// <summary>
		/// String options are compared with ==, which is ordinal. A change of letter case alone
		/// counts as a change, and null differs from empty, so assigning null over the empty
		/// default marks the options dirty.
		/// </summary>
		public string ProcedureTitleAttribute
		{ 
			get => _ProcedureTitleAttribute;
			set
			{
				if (_ProcedureTitleAttribute == value)
					return;
					
				_ProcedureTitleAttribute = value; 
				UpdateRequired = true;
			}
		}

		public string ProcedureTitleExplicit
		{ 
			get => _ProcedureTitleExplicit;
			set
			{
				if (_ProcedureTitleExplicit == value)
					return;
					
				_ProcedureTitleExplicit = value; 
				UpdateRequired = true;
			}
		}

		public ProcedureAuthorSource ProcedureAuthorSource
		{ 
			get => _ProcedureAuthorSource;
			set
			{
				if (_ProcedureAuthorSource == value)
					return;
					
				_ProcedureAuthorSource = value; 
				UpdateRequired = true;
			}
		}

		public string ProcedureAuthorAttribute
		{ 
			get => _ProcedureAuthorAttribute;
			set
			{
				if (_ProcedureAuthorAttribute == value)
					return;

				_ProcedureAuthorAttribute = value; 
				UpdateRequired = true;
			}
		}

		public string ProcedureAuthorExplicit
		{ 
			get => _ProcedureAuthorExplicit;
			set
			{
				if (_ProcedureAuthorExplicit == value)
					return;
					
				_ProcedureAuthorExplicit = value; 
				UpdateRequired = true;
			}
		}

		public ProcedureFCSource ProcedureFCSource
		{ 
			get => _ProcedureFCSource;
			set
			{
				if (_ProcedureFCSource == value)
					return;

				_ProcedureFCSource = value; 
				UpdateRequired = true;
			}
		}

		public string ProcedureFCAttribute
		{ 
			get => _ProcedureFCAttribute;
			set
			{
				if (_ProcedureFCAttribute == value)
					return;
					
				_ProcedureFCAttribute = value; 
				UpdateRequired = true;
			}
		}

		public string ProcedureFCExplicit
		{ 
			get => _ProcedureFCExplicit;
			set
			{
				if (_ProcedureFCExplicit == value)
					return;
					
				_ProcedureFCExplicit = value; 
				UpdateRequired = true;
			}
		}

		public ProcedureTaskSource ProcedureTaskSource
		{ 
			get => _ProcedureTaskSource;
			set
			{
				if (_ProcedureTaskSource == value)
					return;

				_ProcedureTaskSource = value; 
				UpdateRequired = true;
			}
		}

		public string ProcedureTaskAttribute
		{ 
			get => _ProcedureTaskAttribute;
			set
			{
				if (_ProcedureTaskAttribute == value)
					return;
									
				_ProcedureTaskAttribute = value; 
				UpdateRequired = true;
			}
		}

		public string ProcedureTaskExplicit
		{ 
			get => _ProcedureTaskExplicit;
			set
			{
				if (_ProcedureTaskExplicit == value)
					return;

				_ProcedureTaskExplicit = value; 
				UpdateRequired = true;
			}
		}

		public ProcedureConditionSource ProcedureConditionSource
		{ 
			get => _ProcedureConditionSource;
			set
			{
				if (_ProcedureConditionSource == value)
					return;

				_ProcedureConditionSource = value; 
				UpdateRequired = true;
			}
		}

		public string ProcedureConditionAttribute
		{ 
			get => _ProcedureConditionAttribute;
			set
			{
				if (_ProcedureConditionAttribute == value)
					return;
					
				_ProcedureConditionAttribute = value; 
				UpdateRequired = true;
			}
		}

		public string ProcedureConditionExplicit
		{ 
			get => _ProcedureConditionExplicit;
			set
			{
				if (_ProcedureConditionExplicit == value)
					return;
								
				_ProcedureConditionExplicit = value; 
				UpdateRequired = true;
			}
		}

		public RequiredResourcesSource RequiredResourcesSource
		{ 
			get => _RequiredResourcesSource;
			set
			{
				if (_RequiredResourcesSource == value)
					return;

				_RequiredResourcesSource = value; 
				UpdateRequired = true;
			}
		}

		public string RequiredResourcesAttribute
		{ 
			get => _RequiredResourcesAttribute;
			set
			{
				if (_RequiredResourcesAttribute == value)
					return;

 				_RequiredResourcesAttribute = value; 
				UpdateRequired = true;
			}
		}

		public string RequiredResourcesExplicit
		{ 
			get => _RequiredResourcesExplicit;
			set
			{
				if (_RequiredResourcesExplicit == value)
					return;

				_RequiredResourcesExplicit = value; 
				UpdateRequired = true;
			}
		}

		/// <summary>
		/// The setter raises UpdateStateChanged on any real change, in either direction. Example:
		/// false to true raises one event, a second true raises none, and true to false raises
		/// another.
		/// </summary>
		public bool UpdateRequired 
		{
			get => _updateRequired; 
			set
			{
				if (_updateRequired != value)
				{
					_updateRequired = value;
					OnUpdateStateChanged(EventArgs.Empty);
				}
			}
		}

		/// <summary>
		/// Clears the flag without raising UpdateStateChanged, so listeners are not told. The next
		/// real option change flips the flag again and does raise the event.
		/// </summary>
		public void ResetUpdateRequired()
        {
			_updateRequired = false;
		}
		#endregion

		#region Diagnostic dpendent Propeties
		/// <summary>
		/// Assigning a diagnostic caches its Design, and assigning null clears both fields. This
		/// setter does not touch UpdateRequired, so switching diagnostics never marks the options
		/// dirty.
		/// </summary>
		public WorkbenchDiagnostic Diagnostic
		{
            get => _diagnostic;
			set
            {
				_diagnostic = value;
				if (_diagnostic != null)
				{
					_design = _diagnostic.Design;
					return;
                }
				_design = null;
			}
		}


		/// <summary>
		/// Reads Design from the current diagnostic on every call, so it follows any later change
		/// to that diagnostic's Design. It returns null while no diagnostic is set.
		/// </summary>
		public ProjectData Design 
		{ 
            get
            {
				if (_diagnostic != null)
					return _diagnostic.Design;

				return null;
			} 
		}
		#endregion

		/// <summary>
		/// The step options below use the same equality check and UpdateRequired pattern as the
		/// procedure options above.
		/// </summary>
		public IsolationTestPromptSource IsolationPromptSource
		{
			get => _IsolationPromptSource;
			set { 
				    if (_IsolationPromptSource == value)
					    return;
									
					_IsolationPromptSource = value;
					UpdateRequired = true;
				}
		}

		public string IsolationPromptAttribute
		{
			get => _IsolationPromptAttribute; 
			set { 
				    if (_IsolationPromptAttribute == value)
					    return;
									
					_IsolationPromptAttribute = value;
					UpdateRequired = true;
				}
		}
			
	public OutcomePromptType OutcomePrompt
		{ 
			get => _OutcomePrompt;
			set { 
				    if (_OutcomePrompt == value)
					    return;
									
					_OutcomePrompt = value;
					UpdateRequired = true;
				}
		}

		public string DefaultFailPrompt
		{ 
			get => _DefaultFailPrompt;
			set { 
				    if (_DefaultFailPrompt == value)
					    return;
									
					_DefaultFailPrompt = value;
					UpdateRequired = true;
				}
		}

		public string DefaultPassPrompt
		{ 
			get => _DefaultPassPrompt;
			set { 
				    if (_DefaultPassPrompt == value)
					    return;
									
					_DefaultPassPrompt = value;
					UpdateRequired = true;
				}
		}


		public TestStepFormat StepFormat
		{ 
			get => _StepFormat;
			set { 
				    if (_StepFormat == value)
					    return;
									
					_StepFormat = value;
					UpdateRequired = true;
				}
		}

		/// <summary>
		/// Import and WriteXml use the literal element name "SubstepDelimeter", spelled the same
		/// way. Saved files depend on that literal, not on this property's name.
		/// </summary>
		public string SubstepDelimeter
		{ 
			get => _SubstepDelimeter;
			set { 
				    if (_SubstepDelimeter == value)
					    return;
									
					_SubstepDelimeter = value;
					UpdateRequired = true;
				}
		}

		public TestLimitDescription LimitDescription
		{ 
			get => _LimitDescription;
			set
			{
				    if (_LimitDescription == value)
					    return;
									
					_LimitDescription = value;
					UpdateRequired = true;
				}
		}

		public string LimitPrompt
		{ 
			get => _LimitPrompt;
			set { 
				    if (_LimitPrompt == value)
					    return;
									
					_LimitPrompt = value;
					UpdateRequired = true;
				}
		}

		public TestOperationsNumbering TestOperationsNumbering
		{
			get => _TestOperationsNumbering;
			set 
			{ 
				    if (_TestOperationsNumbering == value)
					    return;
									
					_TestOperationsNumbering = value;
					UpdateRequired = true;
				}
		}

		/// <summary>
		/// The setter follows the usual pattern, but WriteXml omits this value when it is blank or
		/// whitespace.
		/// </summary>
		public string FaultCodeAttribute
		{
			get => _FaultCodeAttribute;
			set 
			{ 
				    if (_FaultCodeAttribute == value)
					    return;
									
					_FaultCodeAttribute = value;
					UpdateRequired = true;
				}
		}


		#region Constructor
		
		/// <summary>
		/// Default constructor for the class
		/// </summary>
		public RALNERELDiagnosticSpreadsheetOptions()
		{
			// Procedure Title
			_ProcedureTitleSource    = ProcedureTitleSource.DesignName;
			// Attribute and explicit strings start empty, so WriteXml leaves their elements out
			// until something non-blank is set.
			_ProcedureTitleAttribute = string.Empty;
			_ProcedureTitleExplicit  = string.Empty;

			// Procedure Author
			_ProcedureAuthorSource    = ProcedureAuthorSource.DesignContact;
			_ProcedureAuthorAttribute = string.Empty;
			_ProcedureAuthorExplicit  = string.Empty;

			// Procedure FC
			_ProcedureFCSource    = ProcedureFCSource.CombinedTestAttributes;
			_ProcedureFCAttribute = string.Empty;
			_ProcedureFCExplicit  = string.Empty;

			// Procedure Task
			_ProcedureTaskSource    = ProcedureTaskSource.DesignName;
			_ProcedureTaskAttribute = string.Empty;
			_ProcedureTaskExplicit  = string.Empty;

			// Procedure Task Condition
			_ProcedureConditionSource    = ProcedureConditionSource.CombinedTestPreConditions;
			_ProcedureConditionAttribute = string.Empty;
			_ProcedureConditionExplicit  = string.Empty;

			// Required Resources
			_RequiredResourcesSource    = RequiredResourcesSource.AllTestResources;
			_RequiredResourcesAttribute = string.Empty;
			_RequiredResourcesExplicit  = string.Empty;

			// Going through the property applies its equality check and can set UpdateRequired on
			// a brand-new instance. No handler can be attached yet, so no listener hears it.
			TestOperationsNumbering = TestOperationsNumbering.FromStepOperation;

			// Added "Step" specific options

			_IsolationPromptSource = IsolationTestPromptSource.TestPrompt;
			_IsolationPromptAttribute = string.Empty;
			_OutcomePrompt = OutcomePromptType.OutcomeNameField;
			// These defaults survive a load only when no DefaultFailPrompt or DefaultPassPrompt
			// element is present.
			_DefaultFailPrompt = "NO";
			_DefaultPassPrompt = "YES";
			
			_StepFormat = TestStepFormat.NumberedStepPrompts;
			_SubstepDelimeter = ". ";
			_LimitDescription = TestLimitDescription.TestPrompt;
			// The doubled backslash yields one backslash between the two words, followed by a
			// carriage return and line feed.
			_LimitPrompt = "Condition\\Indication\r\n";

			// Novel options
			_FaultCodeAttribute = string.Empty;
		}
		#endregion

		#region Disposable Implementation
		/// <summary>
		/// After Dispose(true) the instance keeps all its values and can still be read, imported
		/// and written. Listeners simply stop hearing changes. Calling it twice is harmless because
		/// the second call finds no handlers.
		/// </summary>
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Dispose(false) does nothing. GetInvocationList returns a snapshot array, so removing
		/// handlers inside the loop does not disturb the iteration. Once the last handler is
		/// removed the event field becomes null.
		/// </summary>
		public void Dispose(bool disposing)
		{
			if(disposing)
			{
				if(UpdateStateChanged != null)
				{
					foreach(EventHandler handler in UpdateStateChanged.GetInvocationList().Cast<EventHandler>())
					{
						UpdateStateChanged -= handler;
					}
				}
			}
		}
		#endregion

		#region - - - - - - Xml Implementation - - - - - -

		/// <summary>
		/// Handles one child node per call. NodeName picks the matching field, and its text is read
		/// and stored directly, so loading never sets UpdateRequired or raises UpdateStateChanged.
		/// Names are matched case-sensitively against the same literals WriteXml emits. Returns
		/// true when the name was recognised, even if its value failed to parse, and false
		/// otherwise.
		/// </summary>
		public bool Import(MlReader reader, string NodeName)
		{
			if (NodeName.Equals("ProcedureTitleSource")) 
			{
				// Enum values go through the matching helper's TryParse. Text that does not parse,
				// including an empty one, leaves the field unchanged, which on a fresh instance is
				// the constructor default.
				string Value = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
				if ((Value != null) && ProcedureTitleSourceClass.TryParse(Value, out var tmp))
					_ProcedureTitleSource = tmp;
			}
			else if (NodeName.Equals("ProcedureTitleAttribute")) 
			{
				// A null text becomes empty, so string options read here are never null.
				_ProcedureTitleAttribute = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
			}
			else if (NodeName.Equals("ProcedureTitleExplicit")) 
			{
				_ProcedureTitleExplicit = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
			}
			else if (NodeName.Equals("ProcedureAuthorSource")) 
			{
				string Value = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
				if ((Value != null) && ProcedureAuthorSourceClass.TryParse(Value, out var tmp))
					_ProcedureAuthorSource = tmp;
			}
			else if (NodeName.Equals("ProcedureAuthorAttribute")) 
			{
				_ProcedureAuthorAttribute = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
			}
			else if (NodeName.Equals("ProcedureAuthorExplicit")) 
			{
				_ProcedureAuthorExplicit = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
			}
			else if (NodeName.Equals("ProcedureFCSource")) 
			{
				string Value = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
				if ((Value != null) && ProcedureFCSourceClass.TryParse(Value, out var tmp))
					_ProcedureFCSource = tmp;
			}
			else if (NodeName.Equals("ProcedureFCAttribute")) 
			{
				_ProcedureFCAttribute = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
			}
			else if (NodeName.Equals("ProcedureFCExplicit")) 
			{
				_ProcedureFCExplicit = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
			}
			else if (NodeName.Equals("ProcedureTaskSource")) 
			{
				string Value = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
				if ((Value != null) && ProcedureTaskSourceClass.TryParse(Value, out var tmp))
					_ProcedureTaskSource = tmp;
			}
			else if (NodeName.Equals("ProcedureTaskAttribute")) 
			{
				_ProcedureTaskAttribute = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
			}
			else if (NodeName.Equals("ProcedureTaskExplicit")) 
			{
				_ProcedureTaskExplicit = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
			}
			else if (NodeName.Equals("ProcedureConditionSource")) 
			{
				string Value = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
				if ((Value != null) && ProcedureConditionSourceClass.TryParse(Value, out var tmp))
					_ProcedureConditionSource = tmp;
			}
			else if (NodeName.Equals("ProcedureConditionAttribute")) 
			{
				_ProcedureConditionAttribute = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
			}
			else if (NodeName.Equals("ProcedureConditionExplicit")) 
			{
				_ProcedureConditionExplicit = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
			}
			else if (NodeName.Equals("RequiredResourcesSource")) 
			{
				string Value = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
				if ((Value != null) && RequiredResourcesSourceClass.TryParse(Value, out var tmp))
					_RequiredResourcesSource = tmp;
			}
			else if (NodeName.Equals("RequiredResourcesAttribute")) 
			{
				_RequiredResourcesAttribute = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
			}
			else if (NodeName.Equals("RequiredResourcesExplicit")) 
			{
				_RequiredResourcesExplicit = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
			}
			else if (NodeName.Equals("IsolationPromptSource")) 
			{
				string Value = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
				if ((Value != null) && IsolationTestPromptSourceClass.TryParse(Value, out var tmp))
					_IsolationPromptSource = tmp;
			}
			else if (NodeName.Equals("IsolationPromptAttribute")) 
			{
				_IsolationPromptAttribute = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
			}
			else if (NodeName.Equals("OutcomePrompt")) 
			{
				string Value = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
				if ((Value != null) && OutcomePromptTypeClass.TryParse(Value, out var tmp))
					_OutcomePrompt = tmp;
			}
			else if (NodeName.Equals("DefaultFailPrompt")) 
			{
				// Whether the reader returns null or an empty string, an empty element replaces
				// the NO default with an empty prompt rather than keeping it.
				_DefaultFailPrompt = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
			}
			else if (NodeName.Equals("DefaultPassPrompt")) 
			{
				_DefaultPassPrompt = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
			}
			else if (NodeName.Equals("StepFormat")) 
			{
				string Value = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
				if ((Value != null) && TestStepFormatClass.TryParse(Value, out var tmp))
					_StepFormat = tmp;
			}
			else if (NodeName.Equals("SubstepDelimeter")) 
			{
				_SubstepDelimeter = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
			}
			else if (NodeName.Equals("LimitDescription")) 
			{
				string Value = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
				if ((Value != null) && TestLimitDescriptionClass.TryParse(Value, out var tmp))
					_LimitDescription = tmp;
			}
			else if (NodeName.Equals("LimitPrompt")) 
			{
				_LimitPrompt = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
			}
			else if (NodeName.Equals("FaultCodeAttribute")) 
			{
				_FaultCodeAttribute = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
			}
			else if (NodeName.Equals("TestOperationsNumbering")) 
			{
				string Value = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
				if ((Value != null) && TestOperationsNumberingClass.TryParse(Value, out var tmp))
					_TestOperationsNumbering = tmp;
			}
			else
			{
				// Any unlisted name falls through here, including the RALNERELDiagSheet wrapper
				// that WriteXml writes around these children.
				return false; 
			}

			return true;
		}

		/// <summary>
		/// Writes one RALNERELDiagSheet element whose children Import reads back one at a time.
		/// Enum options, the two outcome prompts, the substep delimiter and the limit prompt are
		/// always written. Attribute, explicit and fault-code strings are written only when they
		/// contain non-whitespace. A skipped element keeps the empty default on reload, so a value
		/// of only spaces comes back as an empty string.
		/// </summary>
		public void WriteXml(XmlWriter writer)
		{
			writer.WriteStartElement("RALNERELDiagSheet");
			{
				// Procedure Title
				writer.WriteElementString("ProcedureTitleSource", ProcedureTitleSourceClass.ToXmlString(_ProcedureTitleSource)); 
				// IsNullOrWhiteSpace covers null as well, so a null set through a setter is simply
				// not saved.
				if (!string.IsNullOrWhiteSpace(_ProcedureTitleAttribute))
					writer.WriteElementString("ProcedureTitleAttribute", _ProcedureTitleAttribute); 
				if (!string.IsNullOrWhiteSpace(_ProcedureTitleExplicit))
					writer.WriteElementString("ProcedureTitleExplicit", _ProcedureTitleExplicit); 

				writer.WriteElementString("ProcedureAuthorSource", ProcedureAuthorSourceClass.ToXmlString(_ProcedureAuthorSource)); 
				if (!string.IsNullOrWhiteSpace(_ProcedureAuthorAttribute))
					writer.WriteElementString("ProcedureAuthorAttribute", _ProcedureAuthorAttribute); 
				if (!string.IsNullOrWhiteSpace(_ProcedureAuthorExplicit))
					writer.WriteElementString("ProcedureAuthorExplicit", _ProcedureAuthorExplicit); 

				writer.WriteElementString("ProcedureFCSource", ProcedureFCSourceClass.ToXmlString(_ProcedureFCSource)); 
				if (!string.IsNullOrWhiteSpace(_ProcedureFCAttribute))
					writer.WriteElementString("ProcedureFCAttribute", _ProcedureFCAttribute); 
				if (!string.IsNullOrWhiteSpace(_ProcedureFCExplicit))
					writer.WriteElementString("ProcedureFCExplicit", _ProcedureFCExplicit); 

				writer.WriteElementString("ProcedureTaskSource", ProcedureTaskSourceClass.ToXmlString(_ProcedureTaskSource)); 
				if (!string.IsNullOrWhiteSpace(_ProcedureTaskAttribute))
					writer.WriteElementString("ProcedureTaskAttribute", _ProcedureTaskAttribute); 
				if (!string.IsNullOrWhiteSpace(_ProcedureTaskExplicit))
					writer.WriteElementString("ProcedureTaskExplicit", _ProcedureTaskExplicit); 
				
				writer.WriteElementString("ProcedureConditionSource", ProcedureConditionSourceClass.ToXmlString(_ProcedureConditionSource)); 
				if (!string.IsNullOrWhiteSpace(_ProcedureConditionAttribute))
					writer.WriteElementString("ProcedureConditionAttribute", _ProcedureConditionAttribute); 
				if (!string.IsNullOrWhiteSpace(_ProcedureConditionExplicit))
					writer.WriteElementString("ProcedureConditionExplicit", _ProcedureConditionExplicit); 
				
				writer.WriteElementString("RequiredResourcesSource", RequiredResourcesSourceClass.ToXmlString(_RequiredResourcesSource)); 
				if (!string.IsNullOrWhiteSpace(_RequiredResourcesAttribute))
					writer.WriteElementString("RequiredResourcesAttribute", _RequiredResourcesAttribute); 
				if (!string.IsNullOrWhiteSpace(_RequiredResourcesExplicit))
					writer.WriteElementString("RequiredResourcesExplicit", _RequiredResourcesExplicit); 
				
				writer.WriteElementString("IsolationPromptSource", IsolationTestPromptSourceClass.ToXmlString(_IsolationPromptSource)); 
				if (!string.IsNullOrWhiteSpace(_IsolationPromptAttribute))
					writer.WriteElementString("IsolationPromptAttribute", _IsolationPromptAttribute); 

				// Written without a blank check, so an empty prompt is saved as an empty element.
				// On reload it stays empty instead of returning to its default.
				writer.WriteElementString("OutcomePrompt",  OutcomePromptTypeClass.ToXmlString(_OutcomePrompt)); 
				writer.WriteElementString("DefaultFailPrompt", _DefaultFailPrompt); 
				writer.WriteElementString("DefaultPassPrompt", _DefaultPassPrompt); 

				writer.WriteElementString("StepFormat", TestStepFormatClass.ToXmlString(_StepFormat)); 
				writer.WriteElementString("SubstepDelimeter", _SubstepDelimeter);
				writer.WriteElementString("LimitDescription", TestLimitDescriptionClass.ToXmlString(_LimitDescription));
				writer.WriteElementString("LimitPrompt", _LimitPrompt);

				if (!string.IsNullOrWhiteSpace(_FaultCodeAttribute))
					writer.WriteElementString("FaultCodeAttribute", _FaultCodeAttribute); 
				// Written last, after the fault-code element. Import does not depend on element
				// order, since each name selects its own branch.
				writer.WriteElementString("TestOperationsNumbering", TestOperationsNumberingClass.ToXmlString(_TestOperationsNumbering)); 
			}
			writer.WriteEndElement(); // RALNERELDiagSheet
		}

		#endregion

		/// <summary>
		/// Copies every option field and the dirty flag from converter by direct assignment. No
		/// setter runs, so UpdateStateChanged is not raised even when the flag changes value. The
		/// diagnostic and its cached design are not copied. A null converter throws
		/// NullReferenceException on the first field read.
		/// </summary>
		public void Update(RALNERELDiagnosticSpreadsheetOptions converter)
        {
			_ProcedureTitleSource            = converter._ProcedureTitleSource;
			_ProcedureTitleAttribute         = converter._ProcedureTitleAttribute;
			_ProcedureTitleExplicit          = converter._ProcedureTitleExplicit;
			
			_ProcedureAuthorSource           = converter._ProcedureAuthorSource;
			_ProcedureAuthorAttribute        = converter._ProcedureAuthorAttribute;
			_ProcedureAuthorExplicit         = converter._ProcedureAuthorExplicit;
			
			_ProcedureFCSource               = converter._ProcedureFCSource;
			_ProcedureFCAttribute            = converter._ProcedureFCAttribute;
			_ProcedureFCExplicit             = converter._ProcedureFCExplicit;

			_ProcedureTaskSource             = converter._ProcedureTaskSource;
			_ProcedureTaskAttribute          = converter._ProcedureTaskAttribute;
			_ProcedureTaskExplicit           = converter._ProcedureTaskExplicit;

			_ProcedureConditionSource        = converter._ProcedureConditionSource;
			_ProcedureConditionAttribute     = converter._ProcedureConditionAttribute;
			_ProcedureConditionExplicit      = converter._ProcedureConditionExplicit;

			_RequiredResourcesSource         = converter._RequiredResourcesSource;
			_RequiredResourcesAttribute      = converter._RequiredResourcesAttribute;
			_RequiredResourcesExplicit       = converter._RequiredResourcesExplicit;

			_IsolationPromptSource           = converter._IsolationPromptSource;
			_IsolationPromptAttribute        = converter._IsolationPromptAttribute;
			_OutcomePrompt                   = converter._OutcomePrompt;
			_DefaultFailPrompt               = converter._DefaultFailPrompt;
			_DefaultPassPrompt               = converter._DefaultPassPrompt;

			_StepFormat                      = converter._StepFormat;
			_SubstepDelimeter                = converter._SubstepDelimeter;
			_LimitDescription                = converter._LimitDescription;
			_LimitPrompt                     = converter._LimitPrompt;

		    _FaultCodeAttribute              = converter._FaultCodeAttribute;

			_TestOperationsNumbering         = converter._TestOperationsNumbering;
			// Makes this instance exactly as dirty as the source. For example, copying from an
			// edited instance whose flag is true leaves UpdateRequired true here without any
			// event.
			_updateRequired                  = converter._updateRequired;
		}

		/// <summary>
		/// Raised only from the UpdateRequired setter when the flag changes value. Dispose removes
		/// all of its handlers.
		/// </summary>
		public event EventHandler UpdateStateChanged;
    }
}
