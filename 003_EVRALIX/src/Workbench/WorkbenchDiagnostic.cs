/*
 * Holds a workbench diagnostic in memory: a loaded design (ProjectData) plus many collections of
 * views, tests, fault groups, reports, messages, classifications and subsets. All of it is read
 * from and written to one WorkbenchDiagnostic XML element. A static LoadXML sets reader
 * parameters; InitializeReader consumes them, Import fills fields node by node, and
 * ReaderPostProcessing loads the design and links the collections to it through
 * PostDesignAssementProcesses. After loading, SetupEvents routes child UpdateStateChanged events
 * into UpdateRequired. SaveXML writes the file and a sibling .wbc configuration, then clears every
 * dirty flag. Dispose releases the design, the children and the event subscriptions.
 */
using System;
using System.IO;
using System.Xml;
using System.Linq;

using System.Collections.Generic;
using CommunityToolkit.Mvvm.ComponentModel;
using Avalonia.Controls;

using EVRALIX.Draw;
using EVRALIX.Project;
using EVRALIX.Project.Banners;
using EVRALIX.Project.Design;
using EVRALIX.Project.Diagnostics;
using EVRALIX.Project.Events;
using EVRALIX.Project.Info;
using EVRALIX.Project.IDs;
using EVRALIX.Project.Layout;
using EVRALIX.Project.Maintenance;
using EVRALIX.Project.Overlays;
using EVRALIX.Project.References;
using EVRALIX.Project.Requirements;
using EVRALIX.Project.Scripting;
using EVRALIX.Project.Types;
using EVRALIX.Workbench.Configuration;
using EVRALIX.Project.Subsets;
using EVRALIX.Project.Text;
using EVRALIX.Project.Tests;
using EVRALIX.Project.Tests.Results;
using EVRALIX.Project.Views;
using EVRALIX.Licensing;
using EVRALIX.Settings;
using EVRALIX.Utility;
using EVRALIX.Xml;
using EVRALIX.Workbench.Defaults;
using EVRALIX.Workbench.PanelDefaults;
using EVRALIX.Workbench.Session;

using EVRALIX.EmbeddedFormat;
using SkiaSharp;
using EVRALIX.Workbench.PopupMessages;
using EVRALIX.Workbench.Session.Report;
using EVRALIX.Workbench.Reports;
using EVRALIX.Views;
using EVRALIX.Project.Publishing;
using EVRALIX.Collections;
using EVRALIX.Workbench.ErrorChecker;

namespace EVRALIX.Workbench
{
	/// <summary>
	/// An MlReader builds instances through the three reader interfaces. InitializeReader needs the
	/// parameters that LoadXML sets. Import takes one child node at a time and returns false for
	/// names it does not handle. ReaderPostProcessing resolves the loaded data against the design
	/// file.
	/// </summary>
	public sealed class WorkbenchDiagnostic: IXmlReader, IXmlReaderPreProcess, IXmlReaderPostProcessing, IDisposable
	{
		private int _id;
		private DiagMLVersion _version;
		private bool _updateRequired;
		private bool _useMatchingUutInResults;
		/// <summary>
		/// Port used when a test has none of its own. WriteXml leaves out the DefaultTcpPort
		/// element while the value is 17650, so this initializer and that check must stay equal.
		/// </summary>
		private int _defaultTcpPort = 17650;

		/// <summary>
		/// The diagnostic owns this design: the Design setter and Dispose both dispose it.
		/// LoadProjectData assigns the field directly.
		/// </summary>
		private ProjectData design;
		private ProjectItem parentItem;
		private IWBLicenseManager _licenseManager; 

		/// <summary>
		/// Guid.Empty means no identity has been assigned; WriteXml writes the Guid attribute only
		/// when the value differs from it.
		/// </summary>
		private Guid _guid = Guid.Empty;
		private string _name = string.Empty;
		private string _description = string.Empty;
		private string _designFile = string.Empty;
		private string _thumbnailImage = string.Empty;
		private StartupConfiguration _startup = new StartupConfiguration();
		private TestDefaults _testDefaults = new TestDefaults();
		private FaultGroupDefaults _faultGroupDefaults = new FaultGroupDefaults();
		private readonly FaultGroupHashListCollection _faultGroupHashListCollection = new FaultGroupHashListCollection();
		private readonly FaultGroupRepairItemHashListCollection _repairItemFaultGroups = new FaultGroupRepairItemHashListCollection();
		private readonly PanelDefaultsCollection _panelDefaults = new PanelDefaultsCollection();
		private readonly EmbeddedDiagnosticConfiguration _embeddedConfiguration = new EmbeddedDiagnosticConfiguration();
		private string _dynamicReasonerFile = string.Empty;
		private readonly SessionOptions _sessionOptions = new SessionOptions();
		/// <summary>
		/// WriteXml omits DefaultIPAddress while it is blank or still "localhost", so a reload
		/// falls back to this initializer.
		/// </summary>
		private string _defaultIPAddress = "localhost";
		/// <summary>
		/// ReaderPostProcessing may replace this with the configuration loaded from the project's
		/// .wbc file. SetupEvents runs after that replacement, so the loaded instance is the one
		/// that gets subscribed.
		/// </summary>
		private WorkbenchConfiguration configuration = new WorkbenchConfiguration();

		#region Events
		/// <summary>
		/// Raised on every assignment to UpdateRequired, even when the flag does not change.
		/// </summary>
		public event EventHandler UpdateStateChanged;
		private void OnUpdateStateChanged(EventArgs e)
		{
			UpdateStateChanged?.Invoke(this, e);
		}

		public event EventHandler DesignChanged;
		private void OnDesignChanged(EventArgs e)
		{
			DesignChanged?.Invoke(this, e);
		}

		public event OpenPropertiesHandler OpenProperties;
		private void OnOpenProperties(OpenPropertiesArgs e)
		{
			OpenProperties?.Invoke(this, e);
		}

		public event EventHandler ThumbnailChanged;
		private void OnThumbnailChanged(EventArgs e)
		{
			ThumbnailChanged?.Invoke(this, e);
		}

		public event OpenInfoDesignHandler OpenInfoDesign;
		private void OnOpenInfoDesign(OpenInfoDesignArgs e)
		{
			OpenInfoDesign?.Invoke(this, e);
		}

		public event OpenDesignViewHandler OpenDesignView;
		private void OnOpenDesignView(OpenDesignViewArgs e)
		{
			OpenDesignView?.Invoke(this, e);
		}

		public event EventHandler ViewListChanged;
		/// <summary>
		/// The sender argument is ignored; subscribers always receive this diagnostic as sender.
		/// </summary>
		private void OnViewListChanged(object sender, EventArgs e)
		{
			ViewListChanged?.Invoke(this, e);
		}

		public event EventHandler NameChanged;
		private void OnNameChanged(EventArgs e) 
		{
			NameChanged?.Invoke(this, e);
		}

		public event ViewDetailsChangedEventHandler ViewDetailsChangedCategory;
		private void OnViewDetailsChangedCategory(ViewDetailsChangedEventArgs e)
		{
			ViewDetailsChangedCategory?.Invoke(this, e);
		}

		public event EventHandler FileReferenceChanged;
		/// <summary>
		/// Public, unlike the other raisers, so code outside the class can announce that a file
		/// reference changed.
		/// </summary>
		public void OnFileReferenceChanged()
		{
			FileReferenceChanged?.Invoke(this, EventArgs.Empty);
		}
		#endregion

		#region Properties Section
		/// <summary>
		/// Like the other scalar setters that follow, this marks the diagnostic dirty only when the
		/// new value differs from the stored one.
		/// </summary>
		public Guid Guid 
		{
			get { return _guid; }
			set		
			{
				if (_guid != value)
				{
					_guid = value;
					UpdateRequired = true;
				}
			}
		}

		public int ID 
		{
			get { return _id; }
			set		
			{
				if (_id != value)
				{
					_id = value;
					UpdateRequired = true;
				}
			}
		}

		/// <summary>
		/// IDs of design items at which GetAlternateRepairItems proposes replacing a parent instead
		/// of the failed repair item. Its CollectionChanged is wired to mark the diagnostic dirty.
		/// </summary>
		public Collections.SortedIntList ReplaceAtLevel { get; set; } = new Collections.SortedIntList();

		/// <summary>
		/// Set by SaveXML and InitializeReader. Used to derive the .wbc configuration path and the
		/// thumbnail file name.
		/// </summary>
		public string Filename { get; set; } = string.Empty;

		/// <summary>
		/// Besides marking the diagnostic dirty, a change raises NameChanged; ToString returns this
		/// value.
		/// </summary>
		public string Name 
		{
			get { return _name; }
			set		
			{
				if (_name != value)
				{
					_name = value;
					UpdateRequired = true;
					OnNameChanged(EventArgs.Empty);
				}
			}
		}

		public string Description
		{
			get { return _description; }
			set
			{
				if (_description != value)
				{
					_description = value;
					UpdateRequired = true;
				}
			}
		}

		public string DesignFile
		{
			get { return _designFile; }
			set
			{
				if (_designFile != value)
				{
					_designFile = value;
					UpdateRequired = true;
				}
			}
		}

		public string DynamicReasonerFile
		{
			get { return _dynamicReasonerFile; }
			set
			{
				if (_dynamicReasonerFile != value)
				{
					_dynamicReasonerFile = value;
					UpdateRequired = true;
				}
			}
		}

		/// <summary>
		/// The setter takes ownership: it disposes the previous version before storing the new one.
		/// Import assigns _version directly, so it neither disposes nor marks dirty.
		/// </summary>
		public DiagMLVersion Version
		{
			get { return _version; }
			set
			{
				if (_version != value)
				{
					_version?.Dispose();

					_version = value;
					UpdateRequired = true;
				}
			}
		}

		/// <summary>
		/// An equal value returns early, so ThumbnailChanged fires only on a real change.
		/// </summary>
		public string Thumbnail_Image
		{
			get { return _thumbnailImage; }
			set
			{
				if (_thumbnailImage == value) return;

				_thumbnailImage = value;
				UpdateRequired = true;
				OnThumbnailChanged(EventArgs.Empty);
			}
		}

		public List<string> CustomMessageIconFilenames { get; private set; } = new List<string>();

		public bool UseMatchingUutInResults
		{
			get { return _useMatchingUutInResults; }
			set 
			{
				if (_useMatchingUutInResults != value)
				{
					_useMatchingUutInResults = value;
					UpdateRequired = true;
				}
			}
		}

		public StartupConfiguration Startup
		{
			get { return _startup; }
			set		
			{
				if (_startup != value)
				{
					_startup = value;
					UpdateRequired = true;
				}
			}
		}

		public TestDefaults TestDefaults
		{
			get { return _testDefaults; }
			set		
			{
				if (_testDefaults != value)
				{
					_testDefaults = value;
					UpdateRequired = true;
				}
			}
		}

		public FaultGroupDefaults FaultGroupDefaults
		{
			get { return _faultGroupDefaults; }
			set		
			{
				if (_faultGroupDefaults != value)
				{
					_faultGroupDefaults = value;
					UpdateRequired = true;
				}
			}
		}

		public FaultGroupHashListCollection FaultGroupHash
		{
			get { return _faultGroupHashListCollection; }
		}

		public FaultGroupRepairItemHashListCollection RepairItemFaultGroups
		{
			get { return _repairItemFaultGroups; }
		}

		public PanelDefaultsCollection PanelDefaults
		{
			get { return _panelDefaults; }
		}

		public AlternateRepairItemCollection AlternateRepairItems { get; set; } = new AlternateRepairItemCollection();

		public EmbeddedDiagnosticConfiguration EmbeddedConfiguration
		{
			get { return _embeddedConfiguration; }
		}

		public SessionOptions SessionOptions
		{
			get { return _sessionOptions; }
		}

		/// <summary>
		/// Changing the default address also moves every test that still used the old default.
		/// Tests with an address of their own keep it.
		/// </summary>
		public string DefaultIPAddress
		{
			get { return _defaultIPAddress; }
			set		
			{
				if (_defaultIPAddress != value)
				{
					string originalAddress = _defaultIPAddress;
					_defaultIPAddress = value;

					foreach (TestDetails test in Tests)
					{
						if (test.SendIPAddress == originalAddress)
							test.SendIPAddress = value;
					}

					UpdateRequired = true;
				}
			}
		}

		/// <summary>
		/// Same propagation as the address. Example: default 17650 changed to 18000 moves tests on
		/// 17650 to 18000, while a test set to 20000 keeps 20000.
		/// </summary>
		public int DefaultTcpPort
		{
			get { return _defaultTcpPort; }
			set
			{
				if (_defaultTcpPort != value)
				{
					int originalTcpPort = _defaultTcpPort;
					_defaultTcpPort = value;

					foreach (TestDetails test in Tests)
					{
						if (test.SendTcpPort == originalTcpPort)
							test.SendTcpPort = value;
					}

					UpdateRequired = true;
				}
			}
		}

		/// <summary>
		/// Also pushed into the design when one is loaded. PostDesignAssementProcesses copies it
		/// again whenever a design arrives, so the order of setting the two does not matter.
		/// </summary>
		public string RootPath
		{
			get { return rootPath; }
			set		
			{
				if (rootPath != value)
				{
					rootPath = value;

					if (design != null)
						design.RootPath = value;
				}
			}
		}

		/// <summary>
		/// Replacing the design disposes the old one, relinks every collection to the new one and
		/// then raises DesignChanged. It does not set UpdateRequired.
		/// </summary>
		public ProjectData Design
		{
			get { return design; }
			set		
			{
				if (design != value)
				{
					design?.Dispose();

					design = value;

					PostDesignAssementProcesses();
					OnDesignChanged(EventArgs.Empty);
				}
			}
		}

		/// <summary>
		/// Assigning a non-null parent points the embedded configuration at the parent's
		/// subdirectory and sets diagnosticDirectory to RootPath plus SubDirectory of the parent.
		/// It also registers this diagnostic with the parent's sheet options. Assigning null only
		/// clears the reference.
		/// </summary>
		public ProjectItem ParentItem
		{
			get { return parentItem; }
			set		
			{
				parentItem = value;

				if (parentItem != null)
				{
					EmbeddedConfiguration.SetSubdirectory(parentItem.SubDirectory);
					diagnosticDirectory = Path.Combine(parentItem.RootPath, parentItem.SubDirectory);

					parentItem.RALNERELDiagSheetOptions.Diagnostic = this;
				}
			}
		}

		private string rootPath = string.Empty;
		private string diagnosticDirectory = string.Empty;
		/// <summary>
		/// The setter writes the directory back to the parent with every occurrence of RootPath
		/// removed. Example: RootPath "C:\P" and value "C:\P\Diag" give SubDirectory "\Diag". With
		/// an empty RootPath the value is copied unchanged.
		/// </summary>
		public string DiagnosticDirectory
		{
			get { return diagnosticDirectory; }
			set
			{
				diagnosticDirectory = value;
				if (parentItem != null)
					parentItem.SubDirectory = string.IsNullOrEmpty(RootPath) ? value : value.Replace(RootPath, "");
			}
		}

		/// <summary>
		/// Returns the session report configuration marked IsDefault. If none is marked, the first
		/// session report configuration is marked and returned. If there are none, a default one is
		/// created, marked and added to Reports. The getter can therefore change Reports.
		/// </summary>
		public SessionReportOptions DefaultSessionReportOptions
		{
			get 
			{
				List<IReportConfiguration> configurations = Reports.FindConfigurationsOfType(ReportType.SessionReport);

				foreach (IReportConfiguration reportConfiguration in configurations)
				{
					if ((reportConfiguration is SessionReportOptions options) && options.IsDefault)
						return options;
				}

				if (configurations.Count > 0)
				{
					configurations[0].IsDefault = true;
					return configurations[0] as SessionReportOptions;
				}

				SessionReportOptions sro = SessionReportOptions.GetDefault();
				sro.IsDefault = true;
				Reports.Add(sro);
				return sro;
			}
		}

		/// <summary>
		/// A null value is ignored, so the current manager stays. The manager is passed to its own
		/// SetLicenseLevels.
		/// </summary>
		public IWBLicenseManager LicenseManager
		{
			get { return _licenseManager; }
			set		
			{
				if (value == null)
					return;
				_licenseManager = value;
				_licenseManager.SetLicenseLevels(value);
			}
		}

		private bool _isDisposed = false;
		public bool IsDisposed
		{
			get { return _isDisposed; }
		}

		/// <summary>
		/// Number of slots in the recent-files list kept by AdjustRecentFileList; also the argument
		/// given to SortAllViews.
		/// </summary>
		private const int RecentFileCount = 4;
		#endregion

		/// <summary>
		/// Set from the reader parameters. When true, ReaderPostProcessing skips loading the design
		/// file, and the steps that need a design return early.
		/// </summary>
		private bool topLevelOnly = false;

		public Configuration.WorkbenchConfiguration Configuration
		{
			get { return configuration; }
		}

		public DiagnosticErrorChecker ErrorChecker { get; set; } = null;

		/// <summary>
		/// Every child UpdateStateChanged lands here through Object_UpdateStateChanged. The setter
		/// raises UpdateStateChanged on each assignment, including false.
		/// </summary>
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
		/// Clears the flag through the field, so UpdateStateChanged is not raised. It then clears
		/// the flags of the version and of the child collections listed here.
		/// </summary>
		public void ResetUpdateRequired()
		{
			_updateRequired = false;

			Views.ResetUpdateRequired();

			if (_version != null)
				_version.ResetUpdateRequired();

			InfoDesigns.ResetUpdateRequired();
			References.ResetUpdateRequired();
			NodeViews.ResetUpdateRequired();
			Requirements.ResetUpdateRequired();
			DefaultViews.ResetUpdateRequired();
			WebPublishOptions.ResetUpdateRequired();
			FaultGroups.ResetUpdateRequired();
			Tests.ResetUpdateRequired();
			TestResultsConfiguration.ResetUpdateRequired();
			ViewCategories.ResetUpdateRequired();
			Layouts.ResetUpdateRequired();
			DocumentReferences.ResetUpdateRequired();
			ItemAspects.ResetUpdateRequired();
			Configuration.ResetUpdateRequired();
			Reports.ResetUpdateRequired();
			PopupMessages.ResetUpdateRequired();
			MessageSets.ResetUpdateRequired();
			SelectionSets.ResetUpdateRequired();
			CombinationSubsets.ResetUpdateRequired();
			Classifications.ResetUpdateRequired();
			AllClassificationItems.ResetUpdateRequired();
			EmbeddedConfiguration.ResetUpdateRequired();
		}
		
		public ProjectViewCollection Views { get; private set; } = new ProjectViewCollection();

		/// <summary>
		/// A flat list of the view details from all categories. PostDesignAssementProcesses
		/// rebuilds it and sorts it by ID.
		/// </summary>
		public List<ViewDetails> AllViews { get; private set; } = new List<ViewDetails>();

		public SortedViewDetailsCollection SortAllViews { get; private set; } = new SortedViewDetailsCollection(RecentFileCount);

		public ClassificationCollection Classifications { get; private set; } = new ClassificationCollection();

		public ClassificationItemCollection AllClassificationItems { get; private set; } = new ClassificationItemCollection();

		public InfoDesignCollection InfoDesigns { get; private set; } = new InfoDesignCollection();

		public ObjectReferenceCollection References { get; private set; } = new ObjectReferenceCollection();

		public NodeViewCollection NodeViews { get; private set; } = new NodeViewCollection();

		public RequirementCollection Requirements { get; private set; } = new RequirementCollection();

		public PanelLayoutCollection DefaultViews { get; private set; } = new PanelLayoutCollection();

		public WebPublishOptions WebPublishOptions { get; private set; } = new WebPublishOptions();

		public FaultGroupCollection FaultGroups { get; private set; } = new FaultGroupCollection();

		public TestDetailsCollection Tests { get; private set; } = new TestDetailsCollection();

		public TestResultsConfiguration TestResultsConfiguration { get; private set; } = new TestResultsConfiguration();

		public ObjectScriptCollection ObjectScripts { get; private set; } = new ObjectScriptCollection();

		public WorkbenchStrategyCollection WorkbenchStrategies { get; private set; } = new WorkbenchStrategyCollection();

		public GuidHistoryCollection GuidHistory { get; private set; } = new GuidHistoryCollection();

		public ViewCategoryList ViewCategories { get; private set; } = new ViewCategoryList();

		public LayoutList Layouts { get; private set; } = new LayoutList();

		public DocumentReferenceCollection DocumentReferences { get; private set; } = new DocumentReferenceCollection();

		public ItemAspectCollection ItemAspects { get; private set; } = new ItemAspectCollection();

		public ReportConfigurationCollection Reports { get; private set; } = new ReportConfigurationCollection();

		public MessagesCollection PopupMessages { get; set; } = new MessagesCollection();

		public MessageSetCollection MessageSets { get; private set; } = new MessageSetCollection();

		public SelectionSetCollection SelectionSets { get; private set; } = new SelectionSetCollection();

		public CombinationSubsetCollection CombinationSubsets { get; private set; } = new CombinationSubsetCollection();

		public UserAgreementCollection UserAgreements { get; private set; } = new UserAgreementCollection();

		public SubsetCollection AllSubsets { get; private set; } = new SubsetCollection();
		
		/// <summary>
		/// Wires no child events. ReaderPostProcessing calls SetupEvents once loading ends; a
		/// diagnostic built here and never loaded stays unwired unless the bool constructor is used
		/// with true.
		/// </summary>
		public WorkbenchDiagnostic()
		{}

		public WorkbenchDiagnostic(bool setupEvents)
		{
			if (setupEvents)
				SetupEvents();
		}

		/// <summary>
		/// Subscribes to the child instances present at the time of the call. Objects assigned
		/// later through the setters (Startup, TestDefaults, WebPublishOptions and others) are not
		/// hooked. Calling this twice adds the handlers twice. ClearEvents must list the same
		/// pairs.
		/// </summary>
		private void SetupEvents()
		{
			Views.UpdateStateChanged += Object_UpdateStateChanged;
			Views.ViewListChanged += Object_ViewListChanged;
			InfoDesigns.UpdateStateChanged += Object_UpdateStateChanged;
			References.CollectionChanged += Instructions_CollectionChanged;
			References.UpdateStateChanged += Object_UpdateStateChanged;
			NodeViews.CollectionChanged += NodeViews_CollectionChanged;
			NodeViews.UpdateStateChanged += Object_UpdateStateChanged;
			Requirements.CollectionChanged += Requirements_CollectionChanged;
			Requirements.UpdateStateChanged += Object_UpdateStateChanged;
			DefaultViews.CollectionChanged += DefaultViews_CollectionChanged;
			DefaultViews.UpdateStateChanged += Object_UpdateStateChanged;
			WebPublishOptions.UpdateStateChanged += Object_UpdateStateChanged;
			TestResultsConfiguration.UpdateStateChanged += Object_UpdateStateChanged;
			FaultGroups.UpdateStateChanged += Object_UpdateStateChanged;
			Tests.UpdateStateChanged += Object_UpdateStateChanged;
			WorkbenchStrategies.UpdateStateChanged += Object_UpdateStateChanged;
			FaultGroupHash.UpdateStateChanged += Object_UpdateStateChanged;
			ViewCategories.UpdateStateChanged += Object_UpdateStateChanged;
			ViewCategories.ViewListChanged += Object_ViewListChanged;
			ViewCategories.CollectionChanged += Object_ViewListChanged;
			Layouts.UpdateStateChanged += Object_UpdateStateChanged;
			Layouts.CollectionChanged += Object_UpdateStateChanged;
			DocumentReferences.UpdateStateChanged += Object_UpdateStateChanged;
			DocumentReferences.CollectionChanged += Object_UpdateStateChanged;
			ItemAspects.UpdateStateChanged += Object_UpdateStateChanged;
			ItemAspects.CollectionChanged += Object_UpdateStateChanged;
			Startup.UpdateStateChanged += Object_UpdateStateChanged;
			// Null-checked here, unlike the other children.
			if (Configuration != null)
			{
				Configuration.UpdateStateChanged += Object_UpdateStateChanged;
				Configuration.CurrentAppliedRightsChanged += Configuration_CurrentAppliedRightsChanged;
			}
			Reports.UpdateStateChanged += Object_UpdateStateChanged;
			PopupMessages.UpdateStateChanged += Object_UpdateStateChanged;
			MessageSets.UpdateStateChanged += Object_UpdateStateChanged;
			TestDefaults.UpdateStateChanged += Object_UpdateStateChanged;
			FaultGroupDefaults.UpdateStateChanged += Object_UpdateStateChanged;
			RepairItemFaultGroups.UpdateStateChanged += Object_UpdateStateChanged;
			PanelDefaults.UpdateStateChanged += Object_UpdateStateChanged;
			Classifications.UpdateStateChanged += Object_UpdateStateChanged;
			AllClassificationItems.UpdateStateChanged += Object_UpdateStateChanged;
			SelectionSets.UpdateStateChanged += Object_UpdateStateChanged;
			CombinationSubsets.UpdateStateChanged += Object_UpdateStateChanged;
			_embeddedConfiguration.UpdateStateChanged += Object_UpdateStateChanged;
			// Collection changes in either subset list rebuild AllSubsets. Update-state changes
			// only mark the diagnostic dirty.
			SelectionSets.CollectionChanged += Subsets_CollectionChanged;
			CombinationSubsets.CollectionChanged += Subsets_CollectionChanged;
			UserAgreements.UpdateStateChanged += Object_UpdateStateChanged;
			AlternateRepairItems.UpdateStateChanged += Object_UpdateStateChanged;

			ReplaceAtLevel.CollectionChanged += Object_UpdateStateChanged;
		}

		public event EventHandler CurrentAppliedRightsChanged;
		private void OnCurrentAppliedRightsChanged(EventArgs e)
		{
			CurrentAppliedRightsChanged?.Invoke(this, e);
		}

		private void Configuration_CurrentAppliedRightsChanged(object sender, EventArgs e)
		{
			OnCurrentAppliedRightsChanged(EventArgs.Empty);
		}

		private void Subsets_CollectionChanged(object sender, EventArgs e)
		{
			UpdateAllSubsets();
		}

		private void Object_ViewListChanged(object sender, EventArgs e)
		{
			OnViewListChanged(sender, EventArgs.Empty);
		}

		/// <summary>
		/// Must mirror SetupEvents pair for pair; a handler left here unremoved keeps this
		/// diagnostic reachable from the child.
		/// </summary>
		private void ClearEvents()
		{
			Views.UpdateStateChanged -= Object_UpdateStateChanged;
			Views.ViewListChanged -= Object_ViewListChanged;
			InfoDesigns.UpdateStateChanged -= Object_UpdateStateChanged;
			References.CollectionChanged -= Instructions_CollectionChanged;
			References.UpdateStateChanged -= Object_UpdateStateChanged;
			NodeViews.CollectionChanged -= NodeViews_CollectionChanged;
			NodeViews.UpdateStateChanged -= Object_UpdateStateChanged;
			Requirements.CollectionChanged -= Requirements_CollectionChanged;
			Requirements.UpdateStateChanged -= Object_UpdateStateChanged;
			DefaultViews.CollectionChanged -= DefaultViews_CollectionChanged;
			DefaultViews.UpdateStateChanged -= Object_UpdateStateChanged;
			WebPublishOptions.UpdateStateChanged -= Object_UpdateStateChanged;
			TestResultsConfiguration.UpdateStateChanged -= Object_UpdateStateChanged;
			FaultGroups.UpdateStateChanged -= Object_UpdateStateChanged;
			FaultGroupHash.UpdateStateChanged -= Object_UpdateStateChanged;
			Tests.UpdateStateChanged -= Object_UpdateStateChanged;
			WorkbenchStrategies.UpdateStateChanged -= Object_UpdateStateChanged;
			ViewCategories.UpdateStateChanged -= Object_UpdateStateChanged;
			ViewCategories.ViewListChanged -= Object_ViewListChanged;
			ViewCategories.CollectionChanged -= Object_ViewListChanged;
			Layouts.UpdateStateChanged -= Object_UpdateStateChanged;
			Layouts.CollectionChanged -= Object_UpdateStateChanged;
			DocumentReferences.UpdateStateChanged -= Object_UpdateStateChanged;
			DocumentReferences.CollectionChanged -= Object_UpdateStateChanged;
			ItemAspects.UpdateStateChanged -= Object_UpdateStateChanged;
			ItemAspects.CollectionChanged -= Object_UpdateStateChanged;
			Startup.UpdateStateChanged -= Object_UpdateStateChanged;
			if (Configuration != null)
			{
				Configuration.UpdateStateChanged -= Object_UpdateStateChanged;
				Configuration.CurrentAppliedRightsChanged -= Configuration_CurrentAppliedRightsChanged;
			}
			Reports.UpdateStateChanged -= Object_UpdateStateChanged;
			PopupMessages.UpdateStateChanged -= Object_UpdateStateChanged;
			MessageSets.UpdateStateChanged -= Object_UpdateStateChanged;
			TestDefaults.UpdateStateChanged -= Object_UpdateStateChanged;
			FaultGroupDefaults.UpdateStateChanged -= Object_UpdateStateChanged;
			RepairItemFaultGroups.UpdateStateChanged -= Object_UpdateStateChanged;
			PanelDefaults.UpdateStateChanged -= Object_UpdateStateChanged;
			Classifications.UpdateStateChanged -= Object_UpdateStateChanged;
			AllClassificationItems.UpdateStateChanged -= Object_UpdateStateChanged;
			SelectionSets.UpdateStateChanged -= Object_UpdateStateChanged;
			CombinationSubsets.UpdateStateChanged -= Object_UpdateStateChanged;
			_embeddedConfiguration.UpdateStateChanged -= Object_UpdateStateChanged;
			SelectionSets.CollectionChanged -= Subsets_CollectionChanged;
			CombinationSubsets.CollectionChanged -= Subsets_CollectionChanged;
			UserAgreements.UpdateStateChanged -= Object_UpdateStateChanged;
			AlternateRepairItems.UpdateStateChanged -= Object_UpdateStateChanged;

			ReplaceAtLevel.CollectionChanged -= Object_UpdateStateChanged;
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Runs once: _isDisposed guards repeats, and disposing false does nothing. First the
		/// design is disposed. Then external subscribers of seven public events are removed, and
		/// the version is disposed. Next the child events are unhooked before the children are
		/// disposed. Finally the workbench licences are cleared.
		/// </summary>
		public void Dispose(bool disposing)
		{
			if (!_isDisposed && disposing)
			{
				design?.Dispose();
				design = null;

				if (UpdateStateChanged != null)
				{
					// Iterates the array from GetInvocationList, so removing each handler does not
					// disturb the loop.
					foreach (EventHandler eh in UpdateStateChanged.GetInvocationList().Cast<EventHandler>())
						UpdateStateChanged -= eh;
				}

				if (DesignChanged != null)
				{
					foreach (EventHandler eh in DesignChanged.GetInvocationList().Cast<EventHandler>())
						DesignChanged -= eh;
				}

				if (OpenProperties != null)
				{
					foreach (OpenPropertiesHandler eh in OpenProperties.GetInvocationList().Cast<OpenPropertiesHandler>())
						OpenProperties -= eh;
				}

				if (ThumbnailChanged != null)
				{
					foreach (EventHandler eh in ThumbnailChanged.GetInvocationList().Cast<EventHandler>())
						ThumbnailChanged -= eh;
				}

				if (OpenInfoDesign != null)
				{
					foreach (OpenInfoDesignHandler eh in OpenInfoDesign.GetInvocationList().Cast<OpenInfoDesignHandler>())
						OpenInfoDesign -= eh;
				}

				if (OpenDesignView != null)
				{
					foreach (OpenDesignViewHandler eh in OpenDesignView.GetInvocationList().Cast<OpenDesignViewHandler>())
						OpenDesignView -= eh;
				}

				if (NameChanged != null)
				{
					foreach (EventHandler eh in NameChanged.GetInvocationList().Cast<EventHandler>())
						NameChanged -= eh;
				}

				_version?.Dispose();

				// The child events are unhooked before the children are disposed, so disposal
				// cannot reach back into Object_UpdateStateChanged.
				ClearEvents();
				Views.Dispose();
				InfoDesigns.Dispose();
				References.Dispose();
				NodeViews.Dispose();
				Requirements.Dispose();
				DefaultViews.Dispose();
				WebPublishOptions.Dispose();
				TestResultsConfiguration.Dispose();
				Tests.Dispose();
				FaultGroups.Dispose();
				WorkbenchStrategies.Dispose();
				FaultGroupHash.Dispose();
				ViewCategories.Dispose();
				Layouts.Dispose();
				DocumentReferences.Dispose();
				ItemAspects.Dispose();
				Startup.Dispose();
				
				Reports.Dispose();
				configuration.Dispose();
				PopupMessages.Dispose();
				MessageSets.Dispose();
				TestDefaults.Dispose();
				FaultGroupDefaults.Dispose();
				RepairItemFaultGroups.Dispose();
				PanelDefaults.Dispose();
				Classifications.Dispose();
				AllClassificationItems.Dispose();
				SelectionSets.Dispose();
				CombinationSubsets.Dispose();
				EmbeddedConfiguration.Dispose();
				AllSubsets.Dispose();
				UserAgreements.Dispose();
				AlternateRepairItems.Dispose();

				// The licence manager stays referenced; only its workbench licences are cleared.
				if(_licenseManager != null)
					_licenseManager.ClearWorkbenchLicenses();

				_isDisposed = true;
			}
		}

		/// <summary>
		/// Shared handler for every child's update-state and many collection-change events; any
		/// edit in a child marks the whole diagnostic dirty.
		/// </summary>
		private void Object_UpdateStateChanged(object sender, EventArgs e)
		{
			UpdateRequired = true;
		}

		public event EventHandler InfoDesignCollectionChanged;
		private void OnInfoDesignCollectionChanged(EventArgs e)
		{
			InfoDesignCollectionChanged?.Invoke(this, e);
		}

		public event EventHandler InstructionCollectionChanged;
		private void OnInstructionCollectionChanged(EventArgs e)
		{
			InstructionCollectionChanged?.Invoke(this, e);
		}
		/// <summary>
		/// Wired to the References collection; it re-raises the change as
		/// InstructionCollectionChanged.
		/// </summary>
		private void Instructions_CollectionChanged(object sender, EventArgs e)
		{
			OnInstructionCollectionChanged(EventArgs.Empty);
		}

		public event EventHandler NodeViewCollectionChanged;
		private void OnNodeViewCollectionChanged(EventArgs e)
		{
			NodeViewCollectionChanged?.Invoke(this, e);
		}
		private void NodeViews_CollectionChanged(object sender, EventArgs e)
		{
			OnNodeViewCollectionChanged(EventArgs.Empty);
		}

		public event EventHandler RequirementCollectionChanged;
		private void OnRequirementCollectionChanged(EventArgs e)
		{
			RequirementCollectionChanged?.Invoke(this, e);
		}
		private void Requirements_CollectionChanged(object sender, EventArgs e)
		{
			OnRequirementCollectionChanged(EventArgs.Empty);
		}

		public event EventHandler DefaultViewsCollectionChanged;
		private void OnDefaultViewsCollectionChanged(EventArgs e)
		{
			DefaultViewsCollectionChanged?.Invoke(this, e);
		}
		private void DefaultViews_CollectionChanged(object sender, EventArgs e)
		{
			OnDefaultViewsCollectionChanged(EventArgs.Empty);
		}

		public override string ToString()
		{
			return Name;
		}

		/// <summary>
		/// Stores the target name and defers to the main SaveXML.
		/// </summary>
		public void SaveXML(string Filename, bool OverwritePrompt, bool SaveBackup, Window owner)
		{
			this.Filename = Filename;
			SaveXML(OverwritePrompt, SaveBackup, owner);
		}
		
		/// <summary>
		/// Only the local path of the URI is used.
		/// </summary>
		public void SaveXML(Uri URI, bool OverwritePrompt, bool SaveBackup, Window owner)
		{
			Filename = URI.LocalPath;
			SaveXML(OverwritePrompt, SaveBackup, owner);
		}

		/// <summary>
		/// Saves in this order: make paths under RootPath relative, save the design if it is dirty,
		/// handle an existing file, write the XML, save the .wbc configuration, then clear dirty
		/// flags. Any exception is shown through ErrorMessages, and the dirty flags stay set.
		/// </summary>
		public void SaveXML(bool OverwritePrompt, bool SaveBackup, Window owner)
		{
			FixRelativePaths();
			if (Design != null && Design.UpdateRequired)
			{
				Design.Save(false, true, null);
			}

			try
			{
				// With a prompt, any answer other than Yes returns without writing. Yes with
				// SaveBackup first moves the file to Filename + "BAK" (for example "Unit.xml"
				// becomes "Unit.xmlBAK"), replacing an older backup. Yes without SaveBackup leaves
				// the file for XmlWriter.Create to overwrite. Without a prompt, the file is
				// deleted first.
				if (System.IO.File.Exists(Filename))
				{
					if (OverwritePrompt)
					{
						OverwritePromptYesNo opyn = new OverwritePromptYesNo("Workbench Diagnostic Overwrite Confirmation", System.IO.Path.GetFileName(Filename));
						if (opyn.ShowDialog(owner) != null && opyn.Results == OverwritePromptYesNo.Overwrite.Yes)
						{
							if (System.IO.File.Exists(Filename))
							{
								if (SaveBackup)
								{
									string bakFile = Filename + "BAK";
									if (System.IO.File.Exists(bakFile))
										System.IO.File.Delete(bakFile);
									System.IO.File.Move(Filename, bakFile);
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
						System.IO.File.Delete(Filename);
					}
				}

				// Writes indented UTF-8.
				XmlWriterSettings settings = new XmlWriterSettings
					{
						Encoding = System.Text.Encoding.UTF8,
						Indent = true
					};

				using (XmlWriter writer = XmlWriter.Create(Filename, settings))
				{
					writer.WriteStartDocument();
					WriteXml(writer);
					writer.WriteEndDocument();
					writer.Close();
				}
				
				// The configuration sits beside the saved file with the same base name. Example:
				// "C:\Work\Unit.xml" gives "C:\Work\Unit.wbc".
				string configFile = Path.GetFileNameWithoutExtension(Filename) + ".wbc";
				string fullConfigPath = Path.Combine(Path.GetDirectoryName(Filename) ?? string.Empty, configFile);

				Configuration.Save(owner, fullConfigPath, false, false);

				// Reached only after both files are written, so a failed save keeps every dirty
				// flag.
				ResetUpdateRequired();
			}
			catch (Exception saveError)
			{
				ErrorMessages.ErrorMessage(saveError, "Error - Workbench Diagnostic Save Error");
			}
		}

		/// <summary>
		/// Turns absolute paths under rootPath into relative ones by cutting the prefix and
		/// trimming backslashes from both ends. Example: rootPath "C:\P" and "C:\P\Views\a.pdf"
		/// give "Views\a.pdf". It covers view files, overlay files, document references, and the
		/// description text references of tests and fault groups that read from a file. An empty
		/// rootPath changes nothing. The StartsWith match is case-sensitive.
		/// </summary>
		public void FixRelativePaths()
		{
			if (string.IsNullOrEmpty(rootPath))
				return;

			foreach (ProjectView view in Views)
			{
				if (!string.IsNullOrEmpty(view.ViewFilename) && view.ViewFilename.StartsWith(rootPath))
				{
					try
					{
						view.ViewFilename = view.ViewFilename.Substring(rootPath.Length).Trim('\\');
					}
					catch
					{//ignore when the replace doesn't work
					}
				}

				foreach (OverlayReference overlayRef in view.OverlayReferenceList)
				{
					if (!string.IsNullOrEmpty(overlayRef.Filename) && overlayRef.Filename.StartsWith(rootPath))
					{
						try
						{
							overlayRef.Filename = overlayRef.Filename.Substring(rootPath.Length).Trim('\\');
						}
						catch
						{//ignore when the replace doesn't work
						}
					}
				}
			}

			foreach (DocumentReference dr in DocumentReferences)
			{
				if (!string.IsNullOrEmpty(dr.Filename) && dr.Filename.StartsWith(rootPath))
				{
					try
					{
						dr.Filename = dr.Filename.Substring(rootPath.Length).Trim('\\');
					}
					catch
					{//ignore when the replace doesn't work
					}
				}
			}

			foreach (TestDetails test in Tests)
			{
				if (test.DescriptionSource.TextSource == TextSourceType.File && !string.IsNullOrEmpty(test.DescriptionSource.TextReference) && test.DescriptionSource.TextReference.StartsWith(rootPath))
				{
					try
					{
						test.DescriptionSource.TextReference = test.DescriptionSource.TextReference.Substring(rootPath.Length).Trim('\\');
					}
					catch
					{//ignore when the replace doesn't work
					}
				}
			}

			foreach (FaultGroup faultGroup in FaultGroups)
			{
				if (faultGroup.DescriptionSource.TextSource == TextSourceType.File && !string.IsNullOrEmpty(faultGroup.DescriptionSource.TextReference) && faultGroup.DescriptionSource.TextReference.StartsWith(rootPath))
				{
					try
					{
						faultGroup.DescriptionSource.TextReference = faultGroup.DescriptionSource.TextReference.Substring(rootPath.Length).Trim('\\');
					}
					catch
					{//ignore when the replace doesn't work
					}
				}
			}
		}

		/// <summary>
		/// Loads the full diagnostic, including its design.
		/// </summary>
		public static WorkbenchDiagnostic LoadXML(Uri URI, LicensedProduct product, string version)
		{
			return LoadXML(URI, false, product, version);
		}

		/// <summary>
		/// Returns null when the URI is null, is not a file, or names a missing file. Otherwise the
		/// file's directory becomes the root path.
		/// </summary>
		public static WorkbenchDiagnostic LoadXML(Uri URI, bool TopLevelOnly, LicensedProduct product, string version)
		{
			if (URI != null && URI.IsFile && File.Exists(URI.LocalPath))
			{
				string rootPath = Path.GetDirectoryName(URI.LocalPath) ?? string.Empty;
				return LoadXML(URI.LocalPath, TopLevelOnly, rootPath, product, version);
			}

			return null;
		}

		/// <summary>
		/// For a missing file the root path stays empty. The main loader then cannot find it and
		/// reports that it is unable to locate the file.
		/// </summary>
		public static WorkbenchDiagnostic LoadXML(string Filename, LicensedProduct product, string version)
		{
			string rootPath = string.Empty;

			if (File.Exists(Filename))
			{
				rootPath = Path.GetDirectoryName(Filename) ?? string.Empty;
			}
			return LoadXML(Filename, false, rootPath, product, version);
		}

		/// <summary>
		/// A failed licence check returns null without a message. The name is tried as given, then
		/// joined to rootPath. The file is parsed with whitespace preserved and must pass
		/// IsWorkbenchDiagnostic. The parameters set here are the ones InitializeReader requires,
		/// and they are cleared afterwards. Exceptions are shown and the method returns whatever
		/// was built.
		/// </summary>
		public static WorkbenchDiagnostic LoadXML(string filename, bool topLevelOnly, string rootPath, LicensedProduct product, string version)
		{
			FLEX_ERROR error = default;
			if (!ProductLicense.CheckFlexNetFeatureLicensed(product, version, out error))
				return null;

			WorkbenchDiagnostic ds = null;

			try
			{
				if (!File.Exists(filename))
				{
					try
					{
						// Any exception from joining the paths leaves the name unchanged, so the
						// existence check below decides what happens.
						filename = System.IO.Path.Combine(rootPath, filename);
					}
					catch
					{
					}
				}

				if (File.Exists(filename))
				{
					XmlNamespaceManager namespaceManager = new XmlNamespaceManager(new NameTable());
					XmlParserContext parserContext = new XmlParserContext(null, namespaceManager, null, XmlSpace.Preserve);

					using (Stream stream = new FileStream(filename, FileMode.Open, FileAccess.Read))
					{
						using (XmlTextReader textreader = new XmlTextReader(stream, XmlNodeType.Document, parserContext))
						{
							using (MlReader reader = new MlReader(textreader))
							{
								if (reader != null && IsWorkbenchDiagnostic(reader))
								{
									reader.Parameters = new object[] { filename, topLevelOnly, rootPath };
									ds = reader.ReadClassData<WorkbenchDiagnostic>("WorkbenchDiagnostic");
									reader.Parameters = null;
								}
							}
						}
					}
				}
				else
				{
					ErrorMessages.ErrorMessage("Unable to locate file " + filename, "Error - File Open Error");
				}
			}
			catch (Exception loadError)
			{
				ErrorMessages.ErrorMessage(loadError, "Error - Workbench Diagnostic Load Error");
			}

			// The recent-files list is updated only when a design was loaded, so top-level-only
			// loads never touch it.
			if (ds != null && ds.Design != null)
			{
				AdjustRecentFileList(ds.Filename);
			}

			return ds;
		}

        /// <summary>
        /// Reads the top level only, with no licence check. A missing file and any exception give
        /// null without a message from this method.
        /// </summary>
        public static WorkbenchDiagnostic LoadTopXMLWithoutErrors(string filename, string rootPath)
        {
            WorkbenchDiagnostic ds = null;

            try
            {
                if (!File.Exists(filename))
                {
                    try
                    {
                        filename = System.IO.Path.Combine(rootPath, filename);
                    }
                    catch
                    {
                    }
                }

                if (File.Exists(filename))
                {
                    XmlNamespaceManager namespaceManager = new XmlNamespaceManager(new NameTable());
                    XmlParserContext parserContext = new XmlParserContext(null, namespaceManager, null, XmlSpace.Preserve);

                    using (Stream stream = new FileStream(filename, FileMode.Open, FileAccess.Read))
                    {
                        using (XmlTextReader textreader = new XmlTextReader(stream, XmlNodeType.Document, parserContext))
						{
							using (MlReader reader = new MlReader(textreader))
							{
								if (reader != null && IsWorkbenchDiagnostic(reader))
								{
									reader.Parameters = new object[] { filename, true, rootPath };
									ds = reader.ReadClassData<WorkbenchDiagnostic>("WorkbenchDiagnostic");
									reader.Parameters = null;
								}
							}
						}
                    }
                }
            }
            catch
            {
            }

            return ds;
        }

		/// <summary>
		/// Moves Filename to slot 1 of the recent list and shifts the slots above its old position
		/// down by one. Example: A,B,C,D and opening C gives C,A,B,D. Opening a new E gives
		/// E,A,B,C, and D is dropped. A file already in slot 1 causes no writes. Matching is exact
		/// string equality.
		/// </summary>
		private static void AdjustRecentFileList(string Filename)
		{
			int lostPosition = RecentFileCount;
			for (int i = 1; i <= RecentFileCount; i++)
			{
				string filename = AppSettings.ReadWorkbenchKey("RecentFiles", string.Format("DiagnosticFile{0}", i), "");
				if (filename == Filename)
				{
					lostPosition = i;
					break;
				}
			}

			for (int i = RecentFileCount; i > 0; i--)
			{
				if (lostPosition > i)
				{
					AppSettings.WriteWorkbenchKey("RecentFiles", string.Format("DiagnosticFile{0}", i + 1), AppSettings.ReadWorkbenchKey("RecentFiles", string.Format("DiagnosticFile{0}", i), ""));
				}
			}
			if (lostPosition != 1)
				AppSettings.WriteWorkbenchKey("RecentFiles", "DiagnosticFile1", Filename);
		}

		private static bool IsWorkbenchDiagnostic(MlReader reader)
		{
			return reader.IsType("WorkbenchDiagnostic", "Error - Invalid Workbench Diagnostic File");
		}

		/// <summary>
		/// Blank input gives "". A leading ".\" is removed, then RootPath plus the name is tried.
		/// Next, RootPath plus the parent's subdirectory plus the original name, ".\" included, is
		/// tried. If no candidate exists the input is returned unchanged. An absolute name survives
		/// Path.Combine as is.
		/// </summary>
		public string ResolvedFilename(string filename)
		{
			if (string.IsNullOrWhiteSpace(filename))
				return string.Empty;

			string resolvablePath;
			if (filename.StartsWith(".\\"))
				resolvablePath = filename.Substring(2);
			else
				resolvablePath = filename;

			string newFilename = System.IO.Path.Combine(RootPath, resolvablePath);
			if (System.IO.File.Exists(newFilename))
				return newFilename;

			if (ParentItem != null)
			{
				newFilename = System.IO.Path.Combine(System.IO.Path.Combine(RootPath, ParentItem.SubDirectory), filename);
				if (System.IO.File.Exists(newFilename))
					return newFilename;
			}

			return filename;
		}

		/// <summary>
		/// Like ResolvedFilename, but Path.Exists also accepts directories, and a leading ".\" is
		/// not removed.
		/// </summary>
		public string ResolveAbsolutePath(string filename)
		{
			if (string.IsNullOrWhiteSpace(filename))
				return string.Empty;

			string newFilename = System.IO.Path.Combine(RootPath, filename);
			if (System.IO.Path.Exists(newFilename))
				return newFilename;

			if (ParentItem != null)
			{
				newFilename = System.IO.Path.Combine(System.IO.Path.Combine(RootPath, ParentItem.SubDirectory), filename);
				if (System.IO.Path.Exists(newFilename))
					return newFilename;
			}

			return filename;
		}

		/// <summary>
		/// Cuts RootPath from the front when it matches, then trims leading backslashes. Example:
		/// RootPath "C:\P" and "C:\P\Diag\Unit.png" give "Diag\Unit.png". A path outside the root
		/// only loses its leading backslashes.
		/// </summary>
		public string RelativePathFromRoot(string path)
		{
			string relativePath;
			string fixRoot = RootPath;
			if (path.StartsWith(fixRoot))
				relativePath = path.Substring(fixRoot.Length);
			else
				relativePath = path;
			relativePath = relativePath.TrimStart('\\');
			return relativePath;
		}

		/// <summary>
		/// Same as RelativePathFromRoot, measured from DiagnosticDirectory.
		/// </summary>
		public string RelativePathFromDiagnosticDirectory(string path)
		{
			string relativePath;
			string fixRoot = DiagnosticDirectory;
			if (path.StartsWith(fixRoot))
				relativePath = path.Substring(fixRoot.Length);
			else
				relativePath = path;
			relativePath = relativePath.TrimStart('\\');
			return relativePath;
		}

		/// <summary>
		/// Any exception while hiding messages is caught and dropped.
		/// </summary>
		public void HideMessages()
		{
			try
			{
				foreach (EVRALIX.Workbench.PopupMessages.Message msg in PopupMessages)
				{
					msg.IsVisible = false;
				}
			}
			catch (Exception e) 
			{
				string errortext = e.Message;
			}
		}

		/// <summary>
		/// Path.Combine returns path itself when it is rooted, so any relative path counts as
		/// embedded. An absolute path counts only when it starts with RootPath. ".." segments are
		/// not resolved, so "..\x" still gives true.
		/// </summary>
		public bool IsEmbedded(string path)
		{
			if (System.IO.Path.Combine(RootPath, path).StartsWith(RootPath))
				return true;

			return false;
		}

		#region IXmlReader Members
	
		/// <summary>
		/// Repeating elements (views, references, tests, strategies) are added to their
		/// collections. Single sections are read into the existing instances by ReadObjectData,
		/// while WebPublishOptions, FaultGroups and ObjectScripts are replaced. Scalars go straight
		/// into fields, so nothing marks the diagnostic dirty during loading.
		/// </summary>
		bool IXmlReader.Import(MlReader reader, string NodeName)
		{
			if (NodeName.Equals("ID"))
			{
				_id = reader.ReadIntNodeValue(NodeName);
			}
			else if (NodeName.Equals("Name"))
			{
				_name = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
			}
			else if (NodeName.Equals("Description"))
			{
				_description = reader.ReadTextNodeValueWithWhiteSpace(NodeName) ?? String.Empty;
			}
			else if (NodeName.Equals("DesignFile"))
			{
				_designFile = reader.ReadTextNodeValue(NodeName) ?? String.Empty;
			}
			else if (NodeName.Equals("DynamicReasonerFile"))
			{
				_dynamicReasonerFile = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
			}
			else if (NodeName.Equals("ProjectView"))
			{
				// Supplies this diagnostic as the first reader parameter when none are set, and
				// clears that slot afterwards. ParentDiagnostic is set on the returned view in
				// either case.
				if (reader.Parameters == null)
					reader.Parameters = new object[] { this };
				Views.AddFromXml(reader, NodeName).ParentDiagnostic = this;
				reader.Parameters[0] = null;
			}
			else if (NodeName.Equals("Version"))
			{
				_version = reader.ReadClassData<DiagMLVersion>(NodeName);
			}
			else if (NodeName.Equals("ThumbnailImage"))
			{
				_thumbnailImage = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
			}
			else if (NodeName.Equals("ObjectInfoDesign"))
			{
				InfoDesigns.AddObjectDesignFromXml(reader, NodeName);
			}
			else if (NodeName.Equals("TestInfoDesign"))
			{
				InfoDesigns.AddTestDesignFromXml(reader, NodeName);
			}
			else if (NodeName.Equals("FaultGroupInfoDesign"))
			{
				InfoDesigns.AddFaultGroupDesignFromXml(reader, NodeName);
			}
			else if (NodeName.Equals("ObjectReference"))
			{
				References.AddFromXml(reader, NodeName);
			}
			else if (NodeName.Equals("DocumentReference"))
			{
				DocumentReferences.AddFromXml(reader, NodeName);
			}
			else if (NodeName.Equals("NodeView"))
			{
				NodeViews.Add(reader.ReadClassData<NodeView>(NodeName));
			}
			else if (NodeName.Equals("Requirement"))
			{
				Requirements.Add(reader.ReadClassData<Requirement>(NodeName));
			}
			else if (NodeName.Equals("DefaultView"))
			{
				DefaultViews.Add(reader.ReadClassData<PanelLayout>(NodeName));
			}
			else if (NodeName.Equals("WebPublishOptions"))
			{
				WebPublishOptions = reader.ReadClassData<WebPublishOptions>(NodeName);
			}
			else if (NodeName.Equals("TestDetails"))
			{
				// The test reader receives the default address and port held at this moment.
				// Parameters is cleared afterwards, which also drops the values InitializeReader
				// used.
				reader.Parameters = new object[] { _defaultIPAddress, _defaultTcpPort };
				Tests.Add(reader.ReadClassData<TestDetails>(NodeName));
				reader.Parameters = null;
			}
			else if (NodeName.Equals("TestResultsConfiguration"))
			{
				reader.ReadObjectData<TestResultsConfiguration>(TestResultsConfiguration, NodeName);
			}
			else if (NodeName.Equals("DiagnosticStrategy"))
			{
				WorkbenchStrategy ws = reader.ReadClassData<WorkbenchStrategy>(NodeName);
				WorkbenchStrategies.Add(ws, false);
			}
			else if (NodeName.Equals("FaultGroups"))
			{
				FaultGroups = reader.ReadClassData<FaultGroupCollection>(NodeName);
			}
			else if (NodeName.Equals("FaultGroupHash"))
			{
				reader.ReadObjectData<FaultGroupHashListCollection>(FaultGroupHash, NodeName);
			}
			else if (NodeName.Equals("RepairItemGroups"))
			{
				reader.ReadObjectData<FaultGroupRepairItemHashListCollection>(RepairItemFaultGroups, NodeName);
			}
			else if (NodeName.Equals("ObjectScripts"))
			{
				ObjectScripts = reader.ReadClassData<ObjectScriptCollection>(NodeName);
			}
			else if (NodeName.Equals("SessionReportOptions"))
			{
				Reports.Add(reader.ReadClassData<SessionReportOptions>(NodeName));
			}
			else if (NodeName.Equals("ViewCategories"))
			{
				reader.ReadObjectData<ViewCategoryList>(ViewCategories, NodeName);
			}
			else if (NodeName.Equals("LayoutList"))
			{
				reader.ReadObjectData<LayoutList>(Layouts, NodeName);
			}
			else if (NodeName.Equals("ItemAspects"))
			{
				reader.ReadObjectData<ItemAspectCollection>(ItemAspects, NodeName);
			}
			else if (NodeName.Equals("Startup"))
			{
				reader.ReadObjectData<StartupConfiguration>(Startup, NodeName);
			}
			else if (NodeName.Equals("Reports"))
			{
				reader.ReadObjectData<ReportConfigurationCollection>(Reports, NodeName);
			}
			else if (NodeName.Equals("Messages"))
			{
				reader.ReadObjectData<MessagesCollection>(PopupMessages, NodeName);
			}
			else if (NodeName.Equals("MessageSets"))
			{
				reader.ReadObjectData<MessageSetCollection>(MessageSets, NodeName);
			}
			else if (NodeName.Equals("TestDefaults"))
			{
				reader.ReadObjectData<TestDefaults>(TestDefaults, NodeName);
			}
			else if (NodeName.Equals("FaultGroupDefaults"))
			{
				reader.ReadObjectData<FaultGroupDefaults>(FaultGroupDefaults, NodeName);
			}
			else if (NodeName.Equals("Classifications"))
			{
				reader.ReadObjectData<ClassificationCollection>(Classifications, NodeName);
			}
			else if (NodeName.Equals("ClassificationItems"))
			{
				reader.ReadObjectData<ClassificationItemCollection>(AllClassificationItems, NodeName);
			}
			else if (NodeName.Equals("SelectionSets"))
			{
				reader.ReadObjectData<SelectionSetCollection>(SelectionSets, NodeName);
			}
			else if (NodeName.Equals("CombinationSubsets"))
			{
				reader.ReadObjectData<CombinationSubsetCollection>(CombinationSubsets, NodeName);
			}
			else if (NodeName.Equals("EmbeddedConfiguration"))
			{
				reader.ReadObjectData<EmbeddedDiagnosticConfiguration>(_embeddedConfiguration, NodeName);
			}
			else if (NodeName.Equals("DefaultIPAddress"))
			{
				_defaultIPAddress = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
			}
			else if (NodeName.Equals("DefaultTcpPort"))
			{
				// Assigned to the field, so unlike the property no tests are moved to the new
				// port.
				_defaultTcpPort = reader.ReadIntNodeValue(NodeName);
			}
			else if (NodeName.Equals("TestCodeAttribute"))
			{
				_testDefaults.TestCodeAttribute = reader.ReadTextNodeValue(NodeName)??String.Empty;
			}
			else if (NodeName.Equals("UserAgreements"))
			{
				reader.ReadObjectData<UserAgreementCollection>(UserAgreements, NodeName);
			}
			else if (NodeName.Equals("AlternateRepairItems"))
			{
				reader.ReadObjectData<AlternateRepairItemCollection>(AlternateRepairItems, NodeName);
			}
			else if (NodeName.Equals("ReplaceAtLevel"))
			{
				ReplaceAtLevel.ParseXmlIntList(reader.ReadTextNodeValue("RepaceAtLevel"));
			}
			else
				return false;

			return true;
		}

		/// <summary>
		/// Throws unless Parameters holds a string, a bool and a string. LoadXML catches the
		/// exception and reports it. RootPath is set through its setter while no design exists yet.
		/// A malformed Guid attribute makes the Guid constructor throw, and a missing one leaves
		/// Guid.Empty.
		/// </summary>
		void IXmlReaderPreProcess.InitializeReader(MlReader reader)
		{
			if (reader.Parameters == null || reader.Parameters.Length < 3 ||
				!(reader.Parameters[0] is string Filename) ||
				!(reader.Parameters[1] is bool TopLevelOnly) ||
				!(reader.Parameters[2] is string rootPath))
			{
				throw new Exception("Invalid parameters passed to WorkbenchDiagnostic reader pre-process. Expected Filename, TopLevelOnly, and RootPath.");
			}

			this.Filename = Filename;
			this.topLevelOnly = TopLevelOnly;
			this.RootPath = rootPath;

			string guidText = reader.GetAttribute("Guid");
			if (!string.IsNullOrEmpty(guidText))
				this._guid = new Guid(guidText);
		}

		/// <summary>
		/// The configuration is swapped first and views are pruned before SetupEvents, so neither
		/// step marks the diagnostic dirty or misses a subscription. IDs are repaired and a default
		/// session report is ensured. The design is then loaded unless topLevelOnly is set.
		/// Layouts, message sets, items, subsets and classification links follow, and alternate
		/// repair items are resolved last against Design, which may be null.
		/// </summary>
		void IXmlReaderPostProcessing.ReaderPostProcessing(MlReader reader)
		{
			Reports.FixIDs();

			// The loaded file replaces the configuration only when it exists and loads. Its level
			// is then stamped as "WorkbenchDiagnostic".
			string configFile = WorkbenchConfiguration.GetConfigFileForProjectFile(Filename);
			if (File.Exists(configFile))
			{
				WorkbenchConfiguration userConfig = WorkbenchConfiguration.Load(configFile, false);
				if (userConfig != null)
				{
					configuration = userConfig;
					configuration.ConfigurationLevel = "WorkbenchDiagnostic";
				}
			}

			// Check to see if each View still exists. Toss any that do not.
			for (int viewIndex = Views.Count; --viewIndex >= 0;)
			{
				ProjectView view = Views[viewIndex];

				// A view whose file no longer resolves is removed with all its overlays. For a
				// kept view, only overlays whose files are missing are dropped. Both loops run
				// backwards so RemoveAt does not shift unvisited entries.
				if (File.Exists(ResolvedFilename(view.ViewFilename)))
				{
					// Check to see if any overlays exist - if not delete the view from the workbench.
					for (int overlayIndex = view.OverlayReferenceList.Count; --overlayIndex >= 0;)
					{
						OverlayReference OverlayRef = view.OverlayReferenceList[overlayIndex];

						if (!File.Exists(ResolvedFilename(OverlayRef.Filename)))
						{
							view.OverlayReferenceList.RemoveAt(overlayIndex);
						}
					}
				}
				else
				{
					Views.RemoveAt(viewIndex);
				}
			}

			SetupEvents();
			if (TestResultsConfiguration != null)
			{
				// Counting starts at IDType.TestResultsReferences or at the highest existing ID,
				// whichever is larger. Each reference with ID 0 then gets the next number.
				// Example: if the highest ID is 57, two references with ID 0 become 58 and 59.
				int nextResultsID = IDType.TestResultsReferences;
				foreach (TestResultsReference trRef in TestResultsConfiguration.TestResultsReferences)
				{
					if (trRef.ID > nextResultsID)
						nextResultsID = trRef.ID;
				}
				foreach (TestResultsReference trRef in TestResultsConfiguration.TestResultsReferences)
				{
					if (trRef.ID == 0)
					{
						nextResultsID += 1;
						trRef.ID = nextResultsID;
					}
				}
			}

			foreach (DocumentReference docRef in DocumentReferences)
			{
				// References with an ID below 1000 are given a new ID from NextID.
				if (docRef.ID < 1000)
					docRef.ID = DocumentReferences.NextID;
			}

			CheckReportConfigurations();

			// Without the design, CheckLayouts and CompileSubsets return early, and
			// PostDesignAssementProcesses never runs.
			if (!topLevelOnly)
			{
				LoadProjectData();
			}

			CheckLayouts();
			CheckMessageSets();
			CheckForValidItems();
			CompileSubsets();

			UpdateClassificationReferences();

			AlternateRepairItems.UpdateReferences(Design);
		}

		/// <summary>
		/// A positive ParentID that matches an item links the item under that item. A negative
		/// ParentID that matches no item names a classification by its negated value: ParentID -3
		/// links to Classification 3. Unmatched items stay unlinked. Each classification then
		/// normalizes its display.
		/// </summary>
		private void UpdateClassificationReferences()
		{
			foreach (ClassificationItem classificationItem in AllClassificationItems)
			{
				ClassificationItem parentItem = AllClassificationItems.FindByID(classificationItem.ParentID);
				if (parentItem != null)
				{
					classificationItem.ParentItem = parentItem;
					parentItem.ChildItems.Add(classificationItem);
				}
				else if (classificationItem.ParentID < 0)
				{
					int classificationID = -classificationItem.ParentID;
					Classification classification = Classifications.Find(classificationID);
					if (classification != null)
					{
						classificationItem.ParentClassification = classification;
						classification.ChildItems.Add(classificationItem);
					}
				}
			}

			foreach (Classification classification in Classifications)
			{
				classification.NormalizeDisplay();
			}
		}

		/// <summary>
		/// Messages whose set no longer exists are moved to the default message set.
		/// </summary>
		private void CheckMessageSets()
		{
			MessageSet defaultSet = MessageSets.GetDefaultMessageSet();
			foreach (EVRALIX.Workbench.PopupMessages.Message msg in PopupMessages)
			{
				if (!MessageSets.Contains(msg.MessageSetID))
				{
					msg.MessageSetID = defaultSet.ID;
				}
			}
		}

		private void CheckForValidItems()
		{
			WorkbenchStrategies.CheckForValidItems();
		}

		/// <summary>
		/// Selection sets compile against the design, and combination subsets compile afterwards
		/// against the whole diagnostic. Nothing compiles without a design.
		/// </summary>
		private void CompileSubsets()
		{
			if (Design == null)
				return;

			foreach (SelectionSet set in SelectionSets)
				set.Compile(Design);

			foreach (CombinationSubset subset in CombinationSubsets)
				subset.Compile(this);
		}

		/// <summary>
		/// Makes sure exactly one session report configuration is marked default, creating one if
		/// none exist. Returns only the configurations it created, so the list is empty when
		/// Reports already had one.
		/// </summary>
		public List<IReportConfiguration> CheckReportConfigurations()
		{
			List<IReportConfiguration> added = new List<IReportConfiguration>();

			List<IReportConfiguration> sros = Reports.FindConfigurationsOfType(ReportType.SessionReport);
			if (sros.Count == 0)
			{
				SessionReportOptions sro = SessionReportOptions.GetDefault();
				sro.IsDefault = true;
				Reports.Add(sro);
				added.Add(sro);
			}
			else
			{
				bool hasDefault = false;
				foreach (IReportConfiguration reportConfig in sros)
				{
					if ((reportConfig is SessionReportOptions options) && options.IsDefault)
					{
						hasDefault = true;
						break;
					}
				}
				if (!hasDefault)
					sros[0].IsDefault = true;
			}

			return added;
		}

		/// <summary>
		/// Layouts with ID 0 get the next ID and the list is sorted. If the startup layout ID
		/// matches no layout, the first layout becomes the startup layout. When no layouts exist,
		/// one is created first, and its first view configuration points at the category entry that
		/// shows hierarchy 1000.
		/// </summary>
		public LayoutList CheckLayouts()
		{
			if (Design == null)
				return Layouts;

			foreach (ViewPanelLayout layout in Layouts)
			{
				if (layout.ID == 0)
					layout.ID = Layouts.NextID;
			}
			Layouts.Sort();

			// Goes through the Startup setter, so a null Startup replaced here marks the
			// diagnostic dirty.
			Startup ??= new StartupConfiguration();

			if (Layouts.FindByID(Startup.DefaultLayoutID) == null)
			{
				if (Layouts.Count == 0)
				{
					ViewPanelLayout newLayout = new ViewPanelLayout(Layouts.NextID);
					ViewPanelConfiguration config = newLayout.ViewConfigurations[0];
					HierData view1000 = Design.HierDataCollection.Find(1000);
					if (view1000 != null)
					{
						bool foundCategory = false;
						foreach (ViewCategory category in ViewCategories)
						{
							foreach (ViewDetails detail in category)
							{
								if (detail.View == view1000)
								{
									config.ViewCategoryID = category.ID;
									config.ViewDetailsHierID = view1000.ParentID;
									config.ViewDetailsID = detail.ID;
									foundCategory = true;
									break;
								}
							}
							if (foundCategory)
								break;
						}
					}
					Layouts.Add(newLayout);
				}

				Startup.DefaultLayoutID = Layouts[0].ID;
			}

			return Layouts;
		}

		/// <summary>
		/// The design loader is chosen by whether the lower-cased file name contains ".diagml"
		/// anywhere: "Unit.DiagML" uses LoadXML and other names use Load. The field is assigned
		/// directly, so no previous design is disposed and DesignChanged is not raised.
		/// </summary>
		private void LoadProjectData()
		{
			if (DesignFile.ToLower().Contains(".diagml"))
				design = ProjectData.LoadXML(ResolvedFilename(DesignFile));
			else
				design = ProjectData.Load(ResolvedFilename(DesignFile));

			PostDesignAssementProcesses();
		}

		/// <summary>
		/// Does nothing without a design. In order it sets the root path, maps related hierarchies
		/// and drops dangling object references. It then reconciles view categories with the
		/// design, links aspects and rebuilds AllViews with their overlays. Last come reconciling
		/// tests, rebuilding fault groups and subsets, and linking procedures, results references,
		/// scripts and document references.
		/// </summary>
		private void PostDesignAssementProcesses()
		{
			if (design == null)
				return;

			design.RootPath = RootPath;

			SetRelatedHierarchHierIDs();
			RemoveMissingReferences();

			Views.SortByPosition();
			Views.SetSortPositions();

			if (ViewCategories.Count == 0)
			{
				ViewCategories.BuildDefaultList(this);
			}
			else
			{
				// Each hierarchy is unmarked first and then marked when a Design-type view detail
				// still refers to it. Hierarchies left unmarked are new and are appended further
				// down.
				foreach (HierData hier in design.HierDataCollection)
					hier.FoundInOldData = false;

				for (int viewCategoryIndex = 0; viewCategoryIndex < ViewCategories.Count; viewCategoryIndex++)
				{
					ViewCategory viewCategory = ViewCategories[viewCategoryIndex];

					// Runs backwards because details that no longer resolve are removed in place.
					for (int viewDetailsIndex = viewCategory.Count; --viewDetailsIndex >= 0;)
					{
						ViewDetails viewDetail = viewCategory[viewDetailsIndex];
						if (viewDetail.ViewType == ViewDetailsType.Design)
						{
							HierData aHierData = design.FindHierDataByID(viewDetail.HierID);
							if (aHierData != null)
							{
								viewDetail.View = aHierData;
								aHierData.FoundInOldData = true;
							}
							else
							{
								viewCategory.RemoveAt(viewDetailsIndex);
							}
						}
						else
						{
							// Non-design details resolve by ID to a project view and are dropped
							// if the view or its file is missing. PDF views bind the overlay for
							// the detail's page; others bind their first overlay, if any.
							ProjectView theView = Views.FindViewByID(viewDetail.ID);
							if (theView == null || !File.Exists(ResolvedFilename(theView.ViewFilename)))
							{
								viewCategory.RemoveAt(viewDetailsIndex);
							}
							else
							{
								viewDetail.View = theView;
								if (theView.ViewType == ProjectViewType.PDF)
									viewDetail.OverlayReference = theView.OverlayReferenceList.FindByPage(viewDetail.Page);
								else
								{
									if (theView.OverlayReferenceList.Count > 0)
										viewDetail.OverlayReference = theView.OverlayReferenceList[0];
								}
					
								if(viewDetail.OverlayReference != null)
									viewDetail.ResolveFilename = this.ResolvedFilename;

								// When the overlay's related hierarchies include this detail's
								// HierID, the detail is registered as one of the overlay's related
								// views.
								if (viewDetail.OverlayReference != null && viewDetail.OverlayReference.HasRelatedHierarchy && viewDetail.OverlayReference.RelatedHierarchies.Contains(viewDetail.HierID))
									viewDetail.OverlayReference.RelatedViews.Add(new RelatedHierarchicalViewDetails(viewDetail));
							}
						}
					}
				}

				// Collects the hierarchies that no category referred to, so each gets a new Design
				// view detail.
				List<HierData> newHierDataList = new List<HierData>();
				foreach (HierData hier in design.HierDataCollection)
				{
					if (!hier.FoundInOldData)
						newHierDataList.Add(hier);
				}

				// Add any new HierData to the view Details
				if (newHierDataList.Count > 0)
				{
					// Determine default ViewCategory and add the new HierData
					ViewCategory viewCategory = ViewCategories.Find("Design Views");
					// When no category is named "Design Views", the new details go into the first
					// category.
					if (viewCategory == null)
					{
						if (ViewCategories.Count == 0)
						{
							viewCategory = new ViewCategory("Design Views", 1);
							ViewCategories.Add(viewCategory);
						}
						else
							viewCategory = ViewCategories[0];
					}
					foreach (HierData hierData in newHierDataList)
						viewCategory.Add(new ViewDetails(hierData));
				}
			}

			// Resolves each aspect's item references against the design. Each aspect is then
			// registered on every referenced item, function and failure mode. IDs not found in the
			// design are skipped.
			foreach (ItemAspect aspect in ItemAspects)
			{
				aspect.ItemReferences.SetDesignReferences(design, ItemAspects, 1000);

				foreach (ItemReference aspectReference in aspect.ItemReferences)
				{
					if (aspectReference.ReferenceObject != null && aspectReference.ReferenceObject is IItemObject)
					{
						if (aspectReference.ReferenceObject is IItemObject iItem)
						{
							iItem.Aspects.Add(aspect);
						}
					}
				}

				foreach (int functionID in aspect.FunctionIDs)
				{
					Function function = design.Functions.Find(functionID);
					if (function == null)
						continue;
					function.Aspects.Add(aspect);
				}

				foreach (int failureModeID in aspect.FailureModeIDs)
				{
					FailureMode failureMode = design.FailureModes.Find(failureModeID);
					if (failureMode == null)
						continue;
					failureMode.Aspects.Add(aspect);
				}
			}

			// Only the first detail with Default display, in category order, keeps it; later ones
			// become Visible. Example: detail 5 Default in category A and detail 9 Default in
			// category B leaves 9 Visible. When none is Default, the view with ID 1000 in
			// SortAllViews gets it.
			AllViews.Clear();
			bool foundDefault = false;
			foreach (ViewCategory viewCategory in ViewCategories)
			{
				AllViews.Capacity = AllViews.Count + viewCategory.Count;
				foreach (ViewDetails viewDetail in viewCategory)
				{
					if (!foundDefault)
					{
						if (viewDetail.DisplayType == ViewDisplayType.Default)
							foundDefault = true;
					}
					else if (viewDetail.DisplayType == ViewDisplayType.Default)
					{
						viewDetail.DisplayType = ViewDisplayType.Visible;
					}

					if (viewDetail.OverlayReference != null)
					{
						// Each detail with an overlay reference loads its overlay file.
						// Associations are resolved against the design using the detail's HierID,
						// and the item reference list is filled when it is empty.
						viewDetail.Overlay = Overlay.LoadXML(viewDetail.OverlayReference, ResolvedFilename(viewDetail.OverlayReference.Filename), this, true);
						if (viewDetail.Overlay != null)
						{
							foreach (Association association in viewDetail.Overlay.Associations)
							{
								foreach (ItemReference reference in association.References)
								{
									viewDetail.Overlay.Associations.SetDesignReferences(design, ItemAspects, viewDetail.HierID);
								}
							}
						}
						if (viewDetail.ItemReferences.Count == 0)
						{
							viewDetail.FillItemReferenceList(this);
						}
					}

					// Non-design details are added to the design's status objects. Every resolved
					// reference in their overlay associations gets that association.
					if (viewDetail.ViewType != ViewDetailsType.Design)
					{
						design.StatusObjects.Add(viewDetail);
						if (viewDetail.Overlay != null)
						{
							foreach (Association association in viewDetail.Overlay.Associations)
							{
								foreach (ItemReference reference in association.References)
									if (reference.ReferenceObject != null)
										reference.ReferenceObject.Associations.Add(association);
							}
						}
					}

					AllViews.Add(viewDetail);
					SortAllViews.Add(viewDetail);
				}
			}

			if (!foundDefault)
			{
				ViewDetails RootView = SortAllViews.Find(1000);
				if (RootView != null)
					RootView.DisplayType = ViewDisplayType.Default;
			}

			// AllViews ends up ordered by ID, not by category.
			AllViews.Sort((vd1, vd2) => vd1.ID.CompareTo(vd2.ID));

			// Every detail updates its item IDs before any detail builds its alternate view list,
			// so the second pass sees all updated IDs.
			foreach (ViewDetails viewDetail in AllViews)
			{
				viewDetail.UpdateItemIDs();
			}
			foreach (ViewDetails viewDetail in AllViews)
			{
				viewDetail.BuildAlternateViewList(this);
			}

			// With no stored tests, one TestDetails is made per design test. Otherwise, stored
			// tests are linked to design tests by ID. Entries are dropped when the design test is
			// gone or already belongs to another TestDetails. Design tests still without details
			// get new ones. Exceptions in this block are logged, not thrown.
			if (Tests.Count == 0)
			{
				foreach (Test diagTest in design.Tests)
				{
					Tests.Add(new TestDetails(diagTest), false);
				}
			}
			else
			{
				try
				{
					for (int i = Tests.Count; --i >= 0;)
					{
						TestDetails testDet = Tests[i];
						testDet.Diagnostic = this;

						Test designTest = design.Tests.FindTestByID(testDet.ID);
						if (designTest != null)
						{
							if (designTest.TestDetails != null)
							{
								if (designTest.TestDetails != testDet)
								{
									Tests.RemoveAt(i);
								}
								else if (testDet.Test != designTest)
								{
									testDet.Test = designTest;
								}
							}
							else
							{
								testDet.Test = designTest;
								designTest.TestDetails = testDet;
							}
						}
						else
						{
							Tests.RemoveAt(i);
						}
					}

					foreach (Test diagTest in design.Tests)
					{
						if (Tests.Find(diagTest.ID) == null)
						{
							Tests.Add(new TestDetails(diagTest), false);
						}
					}

					foreach (TestDetails testDet in Tests)
					{
						// When a test and TestDefaults each have exactly one description source,
						// the default definition is marked default and attached. A source that
						// matches it is removed, so the test follows the default. A source that
						// differs is pinned to the definition's ID. In every other case each
						// source just looks up its definition by SourceDefinitionID, which may
						// give null.
						if (testDet.DescriptionSources.Count == 1 && TestDefaults.DescriptionSources.Count == 1)
						{
							DescriptionSource source = testDet.DescriptionSources[0];
							DescriptionSourceDefinition definition = TestDefaults.DescriptionSources[0];
							definition.IsDefault = true;
							source.Definition = definition;

							if (testDet.DescriptionSource != null)
								testDet.DescriptionSource.Definition = definition;

							if (source.MatchesDefinition)
							{
								// do not need the specific definition
								testDet.DescriptionSources.Clear();
								if (testDet.DescriptionSource != null)
								{
									testDet.DescriptionSource.Definition = definition;
									testDet.DescriptionSource.SetSourceEqualToDefinition(definition);
								}
							}
							else
							{
								source.SourceDefinitionID = definition.ID;
								source.UseTestConfiguration = false;

								if (testDet.DescriptionSource != null)
								{
									testDet.DescriptionSource.Definition = definition;
									testDet.DescriptionSource.SourceDefinitionID = definition.ID;
									testDet.DescriptionSource.UseTestConfiguration = false;
								}
							}
						}
						else
						{
							for (int d = testDet.DescriptionSources.Count; --d >= 0;)
							{
								DescriptionSource source = testDet.DescriptionSources[d];
								DescriptionSourceDefinition definition = TestDefaults.DescriptionSources.Find(ds => ds.ID == source.SourceDefinitionID);
								source.Definition = definition;
							}
						}

						// Message IDs that no longer exist in PopupMessages are removed from each
						// test.
						for (int m = testDet.Messages.Count; --m >= 0;)
						{
							if (PopupMessages.Find(testDet.Messages[m]) == null)
								testDet.Messages.RemoveAt(m);
						}
					}
				}
				catch (Exception debug)
				{
					ErrorLog.Report(debug);
				}
			}
			// Tests are sorted before fault groups and subsets are rebuilt from them.
			Tests.Sort();
			UpdateFaultGroups(design);
			UpdateAllSubsets();

			foreach (DiagnosticStrategy strategy in design.DiagnosticStrategies)
			{
				foreach (DiagnosticProcedure procedure in strategy.DiagnosticProcedures)
				{
					procedure.EquivalentSteps.Sort();
					procedure.FillTestEquivalents(this);
				}
			}

			// A procedure entry reference assigned to all secondary procedures becomes every
			// strategy's default results ID. Otherwise, in the first strategy holding the assigned
			// procedure ID, each matching procedure gets this reference's ID. Every reference, and
			// the default one, then rebuilds its test list from the design.
			foreach (TestResultsReference trr in TestResultsConfiguration.TestResultsReferences)
			{
				if (trr is ProcedureEntryReference peRef && peRef.SecondaryAssignment != null)
				{
					if (peRef.SecondaryAssignment.AllSecondaryProcedures)
					{
						foreach (WorkbenchStrategy ws in WorkbenchStrategies)
							ws.Defaults.DefaultResultsID = peRef.ID;
					}
					else
					{
					bool add = false;
					foreach (WorkbenchStrategy ws in WorkbenchStrategies)
					{
						if (!add)
						{
							foreach (WorkbenchProcedure wp in ws.WorkbenchProcedures)
							{
								if (wp.ID == peRef.SecondaryAssignment.AssignedSecondaryProcedure)
								{
									add = true;
									wp.ResultsReferenceID = peRef.ID;
								}
							}
						}
					}
				}
				}
				trr.BuildTestListByMatchType(design);
			}
			TestResultsConfiguration.DefaultReference?.BuildTestListByMatchType(design);

			ObjectScripts.PopulateScripts(design);
			References.SetReferencedObjects(design);
			References.SortByTypeAndObject();

			DocumentReferences.SetDocumentReferencesObjects(this);
			// Each object reference that resolved to a design object is merged into
			// DocumentReferences. The first document reference with an equal Filename (a
			// case-sensitive match) receives the design reference. If none matches, a new document
			// reference is created with NextID.
			foreach (ObjectReference reference in References)
			{
				bool matchedDocRef = false;
				if (reference.ReferencedObject != null)
				{
					foreach (DocumentReference docRef in DocumentReferences)
					{
						if (docRef.Filename.Equals(reference.Filename))
						{
							matchedDocRef = true;
							docRef.AddDesignReference(reference.ReferencedObject, reference.Name, reference.PageTopic, true);
							break;
						}
					}

					if (!matchedDocRef)
					{
						DocumentReference docRef = new DocumentReference(DocumentReferences.NextID, reference.IsLink, reference.Filename, reference.Name, reference.DocumentType);
						docRef.AddDesignReference(reference.ReferencedObject, reference.Name, reference.PageTopic, true);
						DocumentReferences.Add(docRef);
					}
				}
			}
		}
		
		/// <summary>
		/// Rebuilds FaultGroupHash from the stored groups and from those of each workbench
		/// procedure, marking all as not found. Then, for each maintenance step of the design, the
		/// matching group is found or created, marked found and linked to the step and its
		/// procedure. Groups never found are purged. FaultGroups and RepairItemFaultGroups are then
		/// refilled from the hash and validated.
		/// </summary>
		internal void UpdateFaultGroups(ProjectData updateDesign)
		{
			WorkbenchStrategies.InitializeAsRequired(this, updateDesign);
			FaultGroupHash.Clear();
			FaultGroupHash.Add(FaultGroups);
			foreach (WorkbenchStrategy strategy in WorkbenchStrategies)
			{
				foreach (WorkbenchProcedure workbenchProcedure in strategy.WorkbenchProcedures)
				{
					FaultGroupHash.Add(workbenchProcedure.FaultGroups);
				}
			}
			FaultGroupHash.SetFound(false);

			foreach (DiagnosticStrategy strategy in updateDesign.DiagnosticStrategies)
			{
				foreach (DiagnosticProcedure procedure in strategy.DiagnosticProcedures)
				{
					DiagnosticDefaults defaults = GetDefaults(procedure);
					procedure.FaultGroups.Clear();
					foreach (AbstractStep step in procedure.DiagnosticSteps)
					{
						if (step.Execution.ExecutionType==ExecutionType.MaintenanceProcedure)
						{
							MaintenanceProcedureExecution maintenanceExecution = step.Execution as MaintenanceProcedureExecution;
							MaintenanceProcedure maintenanceProcedure = updateDesign.FindMaintenanceProcedureByID(maintenanceExecution.ID);
							if (maintenanceProcedure != null)
							{
								// The key is the sum of three hash codes, so different
								// combinations can share a key. Find also receives the repair
								// items and root function and failure-mode IDs.
								int faultGroupHash = maintenanceProcedure.RepairItemHashCode + maintenanceExecution.FailureModesHashCode + maintenanceExecution.FunctionsHashCode;
								FaultGroup fg = FaultGroupHash.Find(faultGroupHash, maintenanceProcedure.RepairItems, maintenanceExecution.RootFunction_IDs, maintenanceExecution.RootFailureMode_IDs);
								DiagnosticStep diagStep = step.GetDiagnosticStep();

								if (fg == null)
								{
									FaultGroupLocation location = new FaultGroupLocation(strategy, procedure, diagStep);
									fg = FaultGroups.AddNewFaultGroup(location, updateDesign, diagStep, defaults);
									FaultGroupHash.Add(fg);
								}
								// A group without a hash code gets one computed before it is
								// marked found and linked.
								if (fg.FaultGroupHashCode == 0)
									fg.CalculateFaultGroupHashCode();
								fg.FoundFaultGroup = true;
								fg.Locations.Add(new FaultGroupLocation(strategy, procedure, diagStep));
								procedure.FaultGroups.Add(fg);
								step.FaultGroup = fg;
							}
						}
					}
				}
			}
			
			FaultGroupHash.PurgeNotFound();
			
			// FaultGroups is refilled in the order FaultGroupHash yields its groups. Each group is
			// validated and also filed under its repair items.
			FaultGroups.Clear();
			foreach (FaultGroupRepairItemHashList tempFaultGroup in RepairItemFaultGroups)
			{
				tempFaultGroup.FaultGroups.Clear();
			}
			foreach (FaultGroupHashList faultGroupHashList in FaultGroupHash)
			{
				foreach (FaultGroup faultGroup in faultGroupHashList)
				{
					faultGroup.ValidateGroup(updateDesign, FaultGroupDefaults, PopupMessages);
					FaultGroups.Add(faultGroup);
					RepairItemFaultGroups.Add(faultGroup, updateDesign);
				}
			}
			RepairItemFaultGroups.ClearEmptyGroupsAndValidate(updateDesign, FaultGroupDefaults, PopupMessages);
		}


		/// <summary>
		/// The element order here is the file layout that Import reads back. Defaults are left out:
		/// an empty Guid, a blank description, design file, reasoner file or thumbnail, a blank or
		/// "localhost" address, and port 17650. The version is written with the current dirty flag.
		/// </summary>
		public void WriteXml(XmlWriter writer)
		{
			writer.WriteStartElement("WorkbenchDiagnostic");

			if (!_guid.Equals(Guid.Empty))
				writer.WriteAttributeString("Guid", _guid.ToString());

			writer.WriteElementString("ID", _id.ToString());
			writer.WriteElementString("Name", _name);

			if (_description != null && _description.Trim().Length > 0)
				writer.WriteElementString("Description", _description);

			if (_designFile != null && _designFile.Trim().Length > 0)
				writer.WriteElementString("DesignFile", _designFile);

			if (!string.IsNullOrWhiteSpace(_dynamicReasonerFile))
				writer.WriteElementString("DynamicReasonerFile", _dynamicReasonerFile);

			Views.WriteXml(writer);

			if (_version != null)
			{
				_version.WriteXml(writer, "Version", _updateRequired);
			}

			if (_thumbnailImage.Trim().Length > 0)
				writer.WriteElementString("ThumbnailImage", _thumbnailImage);

			InfoDesigns.WriteXml(writer);
			DocumentReferences.WriteXml(writer);
			NodeViews.WriteXml(writer);
			Requirements.WriteXml(writer);
			DefaultViews.WriteXml(writer);
			WebPublishOptions.WriteXml(writer);
			foreach (TestDetails detail in Tests)
				detail.WriteXml(writer, _defaultIPAddress, _defaultTcpPort);
			TestResultsConfiguration.WriteXml(writer);

			foreach (WorkbenchStrategy workbenchStrategy in WorkbenchStrategies)
				workbenchStrategy.WriteXml(writer);

			FaultGroupHash.WriteXml(writer);
			RepairItemFaultGroups.WriteXml(writer);

			ObjectScripts.WriteXml(writer);

			ViewCategories.WriteXml(writer);
			Layouts.WriteXml(writer);
			ItemAspects.WriteXml(writer);
			Startup.WriteXml(writer);
			Reports.WriteXml(writer);
			PopupMessages.WriteXml(writer, "Messages");
			MessageSets.WriteXml(writer, "MessageSets");
			TestDefaults.WriteXml(writer);
			FaultGroupDefaults.WriteXml(writer);
			Classifications.WriteXml(writer);
			AllClassificationItems.WriteXml(writer);
			SelectionSets.WriteXml(writer, "SelectionSets");
			CombinationSubsets.WriteXml(writer, "CombinationSubsets");
			EmbeddedConfiguration.WriteXml(writer);

			if (!string.IsNullOrWhiteSpace(_defaultIPAddress) && _defaultIPAddress != "localhost")
				writer.WriteElementString("DefaultIPAddress", _defaultIPAddress);

			if (_defaultTcpPort != 17650)
				writer.WriteElementString("DefaultTcpPort", _defaultTcpPort.ToString());

			UserAgreements.WriteXml(writer);
			AlternateRepairItems.WriteXml(writer);
			ReplaceAtLevel.WriteXmlIntList(writer, "ReplaceAtLevel");

			writer.WriteEndElement();
		}

		/// <summary>
		/// One more than the highest view ID, or 1 when there are no views. Example: IDs 3 and 7
		/// give 8.
		/// </summary>
		public int NextProjectViewID
		{
			get
			{
				int id = 0;
				for (int i = Views.Count; --i >= 0;)
				{
					if (id < Views[i].ID) id = Views[i].ID;
				}

				return id + 1;
			}
		}

		/// <summary>
		/// Renders hierarchy 1000 of the design onto a white 1024x768 canvas, zoomed to extents
		/// through a temporary session and layout, and shrinks it to a standard thumbnail. The PNG
		/// is saved under RootPath plus the parent's subdirectory, replacing any existing file.
		/// Nothing is written without a design or without hierarchy 1000.
		/// </summary>
		public void BuildThumbnailFromTop()
		{
			if (design == null)
				return;

			SKImageInfo imageInfo = new SKImageInfo(1024, 768);
			
			using SKSurface drawingSurface = SKSurface.Create(imageInfo);
			SKCanvas canvas = drawingSurface.Canvas;
			canvas.Clear(SKColors.White);

			HierData RootElement = design.FindHierDataByID(1000);
			if (RootElement == null)
				return;

			ViewDetails RootViewDetails = new ViewDetails(RootElement);
			SKSize size = new SKSize(1024, 768);

			using WorkbenchSession tempSession = new WorkbenchSession(this, null, false);
			using DesignViewLayout Layout = new DesignViewLayout(design, this, tempSession, RootViewDetails, size, DesignViewMode.DesignView);

			Layout.ZoomToExtents();
			Layout.Canvas = canvas;
			RootElement.Paint(Layout, SKColors.White, 1.0f, 1.0f);

			using SKImage image = drawingSurface.Snapshot();
			using SKBitmap temp = SKBitmap.FromImage(image);
			using SKBitmap thumbnail = Images.ToStdThumbnail(temp);

			// The file name comes from Filename without extension, else from Name, else
			// "Thumbnail". Example: Filename "C:\P\Unit.xml", RootPath "C:\P" and subdirectory
			// "Diag" give "C:\P\Diag\Unit.png".
			string filename;
			if (Filename != null && Filename.Length > 0)
				filename = Path.GetFileNameWithoutExtension(Filename);
			else if (Name.Trim().Length > 0)
				filename = _name;
			else
				filename = "Thumbnail";

			filename = Path.Combine(Path.Combine(rootPath, parentItem?.SubDirectory ?? string.Empty), filename + ".png");
			if (File.Exists(filename))
				File.Delete(filename);

			using SKData data = thumbnail.Encode(SKEncodedImageFormat.Png, 100);
			using FileStream stream = File.OpenWrite(filename);
			
			data.SaveTo(stream);

			// Stored relative to RootPath through the setter, which marks the diagnostic dirty and
			// raises ThumbnailChanged. The parent item gets the same path.
			Thumbnail_Image = RelativePathFromRoot(filename);
			if (ParentItem != null)
				ParentItem.ThumbnailImage = Thumbnail_Image;
		}

		/// <summary>
		/// Runs backwards, removing test references whose external ID is not in the design and item
		/// references that the design cannot resolve. References of other types are kept.
		/// </summary>
		public void RemoveMissingReferences()
		{
			if (design == null)
				return;

			for (int i = References.Count; --i >= 0;)
			{
				ObjectReference reference = References[i];
				if (reference.ReferenceType == ReferenceObject.Test)
				{
					if (!design.Tests.ContainsExtID(reference.eXpress_ID))
					{
						References.RemoveAt(i);
					}
				}
				else if (reference.ReferenceType == ReferenceObject.Item)
				{
					if (design.FindItemOrObjectByObjectReference(reference) == null)
						References.RemoveAt(i);
				}
			}
		}

		public void ViewProperties(object propertiesObject)
		{
			OnOpenProperties(new OpenPropertiesArgs(propertiesObject));
		}

		/// <summary>
		/// Maps each related hierarchy's external ID to the design's internal hierarchy ID for
		/// every overlay of every view.
		/// </summary>
		private void SetRelatedHierarchHierIDs()
		{
			if (design == null)
				return;

			foreach (ProjectView view in Views)
			{
				foreach (OverlayReference reference in view.OverlayReferenceList)
				{
					if (reference.HasRelatedHierarchy)
					{
						foreach (RelatedHierarchy relatedHier in reference.RelatedHierarchies)
						{
							relatedHier.HierID = design.FindHierIDByExtID(relatedHier.Hier_Ext_ID);
						}
					}
				}
			}
		}

		/// <summary>
		/// An Item gives its own external hierarchy ID. An ItemObject gives its parent item's ID,
		/// or "" without a parent. Anything else gives "".
		/// </summary>
		private static string GetHierIDForDesignObject(IItemObject iItemObject)
		{
			if (iItemObject is Item item)
			{
				return item.Hier_Ext_ID;
			}

			if (iItemObject is ItemObject itemObject)
			{
				return itemObject.ParentItem?.Hier_Ext_ID ?? string.Empty;
			}

			return string.Empty;
		}

		public void OpenView(ViewDetails view)
		{
			OnOpenDesignView(new OpenDesignViewArgs(view));
		}

		public void OpenInfoPanel(InfoDesign infoDesign, IInfoObject infoObject)
		{
			OnOpenInfoDesign(new OpenInfoDesignArgs(infoDesign, infoObject));
		}

		/// <summary>
		/// A layout set on the diagnosis's current step wins; otherwise the diagnostic-level
		/// default for the panel type is used, which may be null.
		/// </summary>
		public PanelLayout FindLayoutForPanelType(AbstractDiagnosis diagnosis, PanelType panelType)
		{
			PanelLayout layout = null;

			if (design != null && diagnosis != null && diagnosis.CurrentStep != null)
				layout = diagnosis.CurrentStep.FindDefaultView(panelType);

			layout ??= DefaultViews.FindDefaultView(panelType);

			return layout;
		}

		/// <summary>
		/// Matches by reference on DesignStrategy and returns the first hit, or null.
		/// </summary>
		public WorkbenchStrategy GetWorkenchStrategy(DiagnosticStrategy strategy)
		{
			if (strategy == null) return null;

			foreach (WorkbenchStrategy workbenchStrategy in WorkbenchStrategies)
			{
				if (workbenchStrategy.DesignStrategy == strategy)
					return workbenchStrategy;
			}

			return null;
		}

		/// <summary>
		/// Searches the procedures of all strategies for the one whose DesignProcedure is this
		/// instance.
		/// </summary>
		public WorkbenchProcedure GetWorkenchProcedure(DiagnosticProcedure diagnosticProcedure)
		{
			if (diagnosticProcedure == null) return null;

			foreach (WorkbenchStrategy workbenchStrategy in WorkbenchStrategies)
			{
				foreach (WorkbenchProcedure workbenchProcedure in workbenchStrategy.WorkbenchProcedures)
				{
					if (workbenchProcedure.DesignProcedure == diagnosticProcedure)
						return workbenchProcedure;
				}
			}

			return null;
		}

		/// <summary>
		/// Without a design, or for a dynamic-procedure design, a new DiagnosticDefaults is
		/// returned. Otherwise the defaults of the design's first procedure are used.
		/// </summary>
		public DiagnosticDefaults GetDefaults()
		{
			if (Design == null || Design.IsDynamicProcedure)
				return new DiagnosticDefaults();

			return GetDefaults(Design.FirstProcedure);
		}

		/// <summary>
		/// Procedure defaults apply unless the procedure uses strategy defaults. In that case the
		/// defaults come from the workbench strategy of Design.FirstStrategy, whichever strategy
		/// owns the procedure. Every missing link gives a new DiagnosticDefaults.
		/// </summary>
		public DiagnosticDefaults GetDefaults(DiagnosticProcedure procedure)
		{
			if (procedure == null)
				return new DiagnosticDefaults();

			WorkbenchProcedure workbenchProcedure = GetWorkenchProcedure(procedure);
			if (workbenchProcedure == null)
				return new DiagnosticDefaults();

			if(!workbenchProcedure.UseStrategyDefaults)
				return workbenchProcedure.Defaults;

			if (Design == null || Design.FirstStrategy == null)
				return new DiagnosticDefaults();

			WorkbenchStrategy workbenchStrategy = GetWorkenchStrategy(Design.FirstStrategy);
			if (workbenchStrategy != null)
				return workbenchStrategy.Defaults;
			return new DiagnosticDefaults();
		}

		public ProcedureEntryReference GetEntryReference(WorkbenchProcedure workbenchProcedure)
		{
			return TestResultsConfiguration.TestResultsReferences.FindProcedureEntryReference(workbenchProcedure);
		}

		/// <summary>
		/// Null arguments, a detail in no category, or a move to its own category do nothing. After
		/// removal the old category's SortOrder values are renumbered 1 to n; removing the second
		/// of four leaves 1, 2, 3. The detail goes to the end of the new category, and
		/// ViewDetailsChangedCategory is raised.
		/// </summary>
		public void MoveViewDetailsToNewCategory(ViewDetails viewDetails, ViewCategory newCategory)
		{
			if (viewDetails == null || newCategory == null)
				return;

			ViewCategory oldCategory = ViewCategories.FindCategoryForDetails(viewDetails);
			if (oldCategory == null || oldCategory == newCategory)
				return;

			if (oldCategory == null || newCategory == null)
				return;

			oldCategory.Remove(viewDetails);
			for (int v = oldCategory.Count; --v >= 0;)
				oldCategory[v].SortOrder = v + 1;

			newCategory.Add(viewDetails);

			OnViewDetailsChangedCategory(new ViewDetailsChangedEventArgs(oldCategory, newCategory, viewDetails));
		}

		private void UpdateAllSubsets()
		{
			AllSubsets.UpdateAllSubsets(this);
		}

		/// <summary>
		/// Built only from the four 32-bit words of Guid, so reassigning Guid changes the hash. Do
		/// not change it while the instance is stored in a hashed collection.
		/// </summary>
		public override int GetHashCode()
		{
			byte[] guidBytes = Guid.ToByteArray();
			return 4463 + 3343 * BitConverter.ToInt32(guidBytes, 0) +
				3343 * BitConverter.ToInt32(guidBytes, 4) +
				3343 * BitConverter.ToInt32(guidBytes, 8) +
				3343 * BitConverter.ToInt32(guidBytes, 12);
		}

		/// <summary>
		/// Returns an empty list without a design. Each repair item found in the design collects
		/// its functions and failure modes that are in the root lists. Its alternate, if any, goes
		/// to off; every ancestor listed in ReplaceAtLevel goes to added; otherwise the item goes
		/// to notFound. Entries from off and notFound are merged into added when their ID is new.
		/// Entries with an ancestor in added are folded into it. Root failures covered by no entry
		/// attach to their nearest notFound ancestor.
		/// </summary>
		public SortedIIDList<UpdatedRepairItem> GetAlternateRepairItems(SortedIntList repairItemIDs, SortedIntList rootFailureModes, SortedIntList rootFunctions)
		{
			if (Design == null)
				return [];

			SortedIIDList<UpdatedRepairItem> added = [];
			SortedIIDList<UpdatedRepairItem> off = [];
			SortedIIDList<UpdatedRepairItem> notFound = [];

			SortedIntList prospectRootFailureModes = [];

			foreach (int currentRepairItemID in repairItemIDs)
			{
				bool foundUpdate = false;
				prospectRootFailureModes.Clear();
				Item tempRepairItem = Design.Items.Find(currentRepairItemID);
				if (tempRepairItem != null)
				{
					UpdatedRepairItem updateRepairItem = new UpdatedRepairItem(tempRepairItem);
					foreach (Function tempFunction in tempRepairItem.Functions)
					{
						if (rootFunctions.Contains(tempFunction.ID))
						{
							updateRepairItem.AtLevelRootFailures.Add(tempFunction);
						}
					}
					foreach (FailureMode tempFailure in tempRepairItem.FailureModes)
					{
						if (rootFailureModes.Contains(tempFailure.ID))
						{
							updateRepairItem.AtLevelRootFailures.Add(tempFailure);
						}
					}
					Item tempAlternateRepairItem = AlternateRepairItems.FindAlternate(tempRepairItem.ID);
					if (tempAlternateRepairItem != null)
					{
						UpdatedRepairItem altUpdatedRepairItem = new UpdatedRepairItem(tempAlternateRepairItem, updateRepairItem);
						off.Add(altUpdatedRepairItem);
						foundUpdate = true;
					}
					IItemObject tempItemObject = tempRepairItem.ParentItemObject;
					// The walk stops at an ancestor already in added. Example: repair items 20 and
					// 21 under item 10 in ReplaceAtLevel. Item 20 adds 10; item 21 stops at 10 and
					// goes to notFound. Item 21 is later merged into added and then folded into
					// 10.
					while (tempItemObject != null)
					{
						if (added.Contains(tempItemObject.ID))
							break;

						if (ReplaceAtLevel.Contains(tempItemObject.ID))
						{
							if (tempItemObject is Item item)
							{
								UpdatedRepairItem parentUpdatedRepairItem = new UpdatedRepairItem(item, updateRepairItem);
								added.Add(parentUpdatedRepairItem);
								foundUpdate = true;
							}
						}
						tempItemObject = tempItemObject.ParentItemObject;
					}

					if (!foundUpdate)
					{
						notFound.Add(updateRepairItem);
					}
				}
			}

			foreach (UpdatedRepairItem updateRepairItem in off)
			{
				if (!added.Contains(updateRepairItem.ID))
				{
					added.Add(updateRepairItem);
				}
			}
			foreach (UpdatedRepairItem updateRepairItem in notFound)
			{
				if (!added.Contains(updateRepairItem.ID))
				{
					added.Add(updateRepairItem);
				}
			}

			// Runs backwards so RemoveAt leaves unvisited entries in place. An ItemObject in the
			// ancestor chain is replaced by its parent item before the lookup. The first ancestor
			// found in added absorbs the entry's failures through AddFailuresFromLower, and the
			// entry is removed.
			for (int added_index = added.Count; --added_index >= 0; )
			{
				UpdatedRepairItem addedRepairItem = added[added_index];
				IItemObject tempItemObject = addedRepairItem.RepairItem?.ParentItemObject;
				while (tempItemObject != null)
				{
					if (tempItemObject is ItemObject itemObject)
						tempItemObject = itemObject.ParentItem;
					if (tempItemObject == null)
						break;
					int parentID = tempItemObject.ID;

					UpdatedRepairItem parentAddedRepair = added.Find(parentID);
					if (parentAddedRepair != null)
					{
						parentAddedRepair.AddFailuresFromLower(addedRepairItem);
						added.RemoveAt(added_index);
						break;
					}
					tempItemObject = tempItemObject.ParentItemObject;
				}
			}

			// For each root ID not held by any notFound entry, a Function with that ID is looked
			// up first, then a FailureMode. IDs matching neither are dropped.
			FailureItemCollection rootFailuresNotFound = [];
			foreach (int failureModeID in rootFailureModes)
			{
				bool failureFound = false;
				foreach (UpdatedRepairItem updateRepairItem in notFound)
				{
					if (updateRepairItem.AtLevelRootFailures.Contains(failureModeID) | updateRepairItem.LowerRootFailures.Contains(failureModeID))
					{
						failureFound = true;
						break;
					}
				}
				if (!failureFound)
				{
					Function function = Design.Functions.Find(failureModeID);
					if (function != null)
						rootFailuresNotFound.Add(function);
					else
					{
						FailureMode failureMode = Design.FailureModes.Find(failureModeID);
						if (failureMode != null)
							rootFailuresNotFound.Add(failureMode);
					}
				}
			}
			foreach (FailureItem failureItem in rootFailuresNotFound)
			{
				IItemObject tempItemObject = failureItem.ParentItemObject;
				// A failure whose parent is an ItemObject starts climbing from that object's
				// parent. The first ancestor with a notFound entry receives it as a lower root
				// failure.
				if (tempItemObject is ItemObject)
					tempItemObject = tempItemObject.ParentItemObject;
				while (tempItemObject != null)
				{
					UpdatedRepairItem updateRepairItem = notFound.Find(tempItemObject.ID);
					if (updateRepairItem != null)
					{
						updateRepairItem.LowerRootFailures.Add(failureItem);
						break;
					}
					tempItemObject = tempItemObject.ParentItemObject;
				}
			}

			return added;
		}
		#endregion
	}
}
