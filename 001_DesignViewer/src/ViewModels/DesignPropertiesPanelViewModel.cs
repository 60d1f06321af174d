/*
 * View model for a design properties panel. It holds two collapsible-section toggles and the
 * display strings the view binds to for design comments, publication date, unit under test,
 * failure rates and scope. SetHierData fills the design comment fields from hierarchy data.
 * SetDesign fills the rest and passes the design's tests to the nested TestDetails panel. The two
 * setters touch separate fields, so neither clears what the other wrote. HierData and Design have
 * plain private setters, so each Set method raises their change notification itself at the end.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using EVRALIX.Project;
using EVRALIX.Project.Design;
using EVRALIX.Project.Tests;
using EVRALIX.Workbench.Session;

namespace DesignViewer.ViewModels
{
	public class DesignPropertiesPanelViewModel : ObservableObject
	{
		//-----------------------------------------------------------------------------
		public HierData HierData { get; private set; }
		public WorkbenchSession Session { get; private set; } 
		public ProjectData Design { get; private set; }
		/// <summary>
		/// Created once and reused; SetDesign refreshes its contents instead of replacing the
		/// instance.
		/// </summary>
		public TestDetailsPanelViewModel TestDetails { get; } = new TestDetailsPanelViewModel();

		//-----------------------------------------------------------------------------
		public ICommand UUTExpandCollapse { get; }
		public ICommand AssemblyExpandCollapse { get; }

		//-----------------------------------------------------------------------------
		public bool UUTIsVisible { get => _uutIsVisible; set => SetProperty(ref _uutIsVisible, value); }
		public bool AssemblyIsVisible { get => _assemblyIsVisible; set => SetProperty(ref _assemblyIsVisible, value); }
		public string UUTExpanderIconPath { get => _uutExpanderIconPath; set => SetProperty(ref _uutExpanderIconPath, value); }
		public string AssemblyExpanderIconPath { get => _assemblyExpanderIconPath; set => SetProperty(ref _assemblyExpanderIconPath, value); }
		public string PublishedOn { get => _publishedOn; set => SetProperty(ref _publishedOn, value); }
		public string UUTName { get => _uutName; set => SetProperty(ref _uutName, value); }
		public string UUTDescription { get => _uutDescription; set => SetProperty(ref _uutDescription, value); }
		public string FailureRateFull { get => _failureRateFull; set => SetProperty(ref _failureRateFull, value); }
		public string FailureRateInScope { get => _failureRateInScope; set => SetProperty(ref _failureRateInScope, value); }
		public string Scope { get => _scope; set => SetProperty(ref _scope, value); }
		public string DesignTitle { get => _designTitle; set => SetProperty(ref _designTitle, value); }
		public string DesignStatus { get => _designStatus; set => SetProperty(ref _designStatus, value); }
		public string DesignRevision { get => _designRevision; set => SetProperty(ref _designRevision, value); }
		public string DesignContact { get => _designContact; set => SetProperty(ref _designContact, value); }
		public string DesignDescription { get => _designDescription; set => SetProperty(ref _designDescription, value); }

		//-----------------------------------------------------------------------------
		private bool _uutIsVisible = true;
		private bool _assemblyIsVisible = true;
		/// <summary>
		/// The starting up-arrow icons match the initial visible state, so the view is consistent
		/// before the first toggle.
		/// </summary>
		private string _uutExpanderIconPath = "avares://DesignViewer/SvgImages/ArrowsUpBlue8.svg";
		private string _assemblyExpanderIconPath = "avares://DesignViewer/SvgImages/ArrowsUpBlue8.svg";

		private string _publishedOn = string.Empty;
		private string _uutName = string.Empty;
		private string _uutDescription = string.Empty;
		/// <summary>
		/// Defaults use the same six-decimal format as SetDesign's output, but ClearUUTData blanks
		/// these fields rather than restoring the zeros.
		/// </summary>
		private string _failureRateFull = "0.000000";
		private string _failureRateInScope = "0.000000";
		private string _scope = string.Empty;

		private string _designTitle = string.Empty;
		private string _designStatus = string.Empty;
		private string _designRevision = string.Empty;
		private string _designContact = string.Empty;
		private string _designDescription = string.Empty;

		//=============================================================================
		public DesignPropertiesPanelViewModel()
		{
			// Neither command has a can-execute check, so both are always enabled.
			UUTExpandCollapse = new RelayCommand(OnUUTExpandCollapse);
			AssemblyExpandCollapse = new RelayCommand(OnAssemblyExpandCollapse);

		}

		//-------------------------------------------------------------------------
		private void OnUUTExpandCollapse()
		{
			// Visibility flips first, then the icon is chosen from the new value: an up arrow when
			// the section is shown and a down arrow when it is collapsed.
			UUTIsVisible = !UUTIsVisible;
			UUTExpanderIconPath = UUTIsVisible
				? "avares://DesignViewer/SvgImages/ArrowsUpBlue8.svg"
				: "avares://DesignViewer/SvgImages/ArrowsDownBlue8.svg";
		}

		//-------------------------------------------------------------------------
		private void OnAssemblyExpandCollapse()
		{
			AssemblyIsVisible = !AssemblyIsVisible;
			AssemblyExpanderIconPath = AssemblyIsVisible
				? "avares://DesignViewer/SvgImages/ArrowsUpBlue8.svg"
				: "avares://DesignViewer/SvgImages/ArrowsDownBlue8.svg";
		}

		//-------------------------------------------------------------------------
		public void SetHierData(HierData? hierData)
		{
			// Null is accepted; HierData then becomes null and all five comment fields are reset
			// to empty strings.
			HierData = hierData;

			// set some additional data
			DesignComments? comments = hierData?.DesignComments;
			if (comments != null)
			{
				DesignTitle = comments.Title;
				DesignDescription = comments.Description;
				DesignStatus = comments.Status;
				DesignRevision = comments.Revision;
				DesignContact = comments.Contact;
			}
			else
			{
				DesignTitle = string.Empty;
				DesignDescription = string.Empty;
				DesignStatus = string.Empty;
				DesignRevision = string.Empty;
				DesignContact = string.Empty;
			}

			// Raised last because the HierData setter sends no notification itself, so the view
			// sees the new object after the comment fields are already updated.
			OnPropertyChanged(nameof(HierData));
		}

		//-------------------------------------------------------------------------
		public void SetDesign(WorkbenchSession? session, ProjectData? design)
		{
			Session = session;
			Design = design;

			// Both a session and a design are needed; if either is missing, the panel clears its
			// UUT data and empties the test list.
			if (Design != null && Session != null)
			{
				// A date equal to DateTime.MinValue counts as unset; other dates are shown as
				// abbreviated month, two-digit day and four-digit year.
				if (Design.Version != null)
					PublishedOn = Design.Version.Date.Equals(DateTime.MinValue)
						? "<UNKNOWN>"
						: $"{Design.Version.Date:MMM dd, yyyy}";
				else
					PublishedOn = "<UNKNOWN>";

				// determine the uut
				if (Design.UUT != null)
				{
					UUTName = Design.UUT.Name;
					UUTDescription = Design.UUT.Description;
				}
				else
				{
					UUTName = "<UNKNOWN>";
					UUTDescription = string.Empty;
				}

				// compute the UUT failure rate
				double failureRate = Design.AggregateFailRate_Full != 0 ? Design.AggregateFailRate_Full: Design.AggregateFailRate;
				FailureRateFull = $"{failureRate:0.000000}";

				// compute in scope failure rate
				double inScopeFailureRate = Session.AggregateFailrate_InScope;
				// The ratio is forced to 0 when the full rate is zero, avoiding a division by
				// zero. For example, an in-scope rate of 0.00025 against a full rate of 0.001
				// gives "0.000250 (25.00%)", because the percent format multiplies by 100.
				double percentage = failureRate != 0 ? inScopeFailureRate / failureRate : 0;
				FailureRateInScope = $"{inScopeFailureRate:0.000000} ({percentage:0.00%})";


				// compute the scope name
				Scope = Session.ScopeName;

				// A new list is built from the design's tests, so the detail panel holds its own
				// collection rather than the design's.
				TestDetails.SetTests(new List<Test>(Design.Tests), Design);
			}
			else
			{
				ClearUUTData();

				TestDetails.SetTests(new List<Test>(), null);
			}

			// Raised last for the same reason as HierData: the Design setter does not notify.
			OnPropertyChanged(nameof(Design));
		}

		//-------------------------------------------------------------------------
		private void ClearUUTData()
		{
			// The chained assignment blanks five fields at once, so the failure rates show as
			// empty here rather than as zeros.
			UUTName = "No Unit Under Test";
			PublishedOn = Scope = UUTDescription = FailureRateFull = FailureRateInScope = string.Empty;
		}
	}
}
