/*
 * Holds workbench startup and display options, each kept as an original value (as last read or
 * written through AppSettings) and a current value that the public properties read and edit. The
 * constructor fills both copies from the stored keys, falling back to defaults. Save compares each
 * pair, writes only the changed ones and then copies current into original, so a second Save with
 * no edits writes nothing. The Category, Description and Browsable attributes let a property grid
 * show and group the options.
 */
namespace EVRALIX.Project
{
	using System;
	using System.ComponentModel;
	using EVRALIX.Settings;

	public class ProjectOptions
	{
		/// <summary>
		/// Original fields mirror what is stored; Save uses them to detect edits, so they must only
		/// change after a successful write.
		/// </summary>
		private StartupType originalStartupProject;
		private StartupType currentStartupProject;

		private string originalProjectFile;
		private string currentProjectFile;

		/// <summary>
		/// Determines how the startup diagnostic project is set, either None, UseLast or UseSpecified.
		/// </summary>
		[Category("Startup"), Description("Determines how the startup diagnostic project is set."), Browsable(true)]
		public StartupType StartupProject
		{
			get => currentStartupProject;
			set => currentStartupProject = value;
		}

		/// <summary>
		/// Project file to use when the startup project is set to UseSpecified.
		/// </summary>
		[Category("Startup"), Description("The startup diagnostic project when the startup project property is set to UseSpecified."), Browsable(true)]
		public string StartupProjectFile
		{
			get => currentProjectFile;
			set => currentProjectFile = value;
		}

		#region Diagnostics
		private StartupType originalStartupDiagnostic;
		private StartupType currentStartupDiagnostic;

		private string originalDiagnosticFile;
		private string currentDiagnosticFile;


		[Category("Startup"), Description("Determines how the startup diagnostic is set."), Browsable(true)]
		public StartupType StartupDiagnostic
		{
			get => currentStartupDiagnostic;
			set => currentStartupDiagnostic = value;
		}


		[Category("Startup"), Description("The startup diagnostic when the startup diagnostic property is set to UseSpecified."), Browsable(true)]
		public string StartupDiagnosticFile
		{
			get => currentDiagnosticFile;
			set => currentDiagnosticFile = value;
		}
		#endregion

		#region Display
		private bool orgDisplayTabIcons;
		private bool curDisplayTabIcons;

		/// <summary>
		/// Used for clients to display tab icons.
		/// </summary>
		public bool DisplayTabIcons
		{
			get { return curDisplayTabIcons; }
			set { curDisplayTabIcons = value; }
		}

		private bool orgDisplayViewIcons;
		private bool curDisplayViewIcons;

        /// <summary>
		/// Used for clients to display view icons.
		/// </summary>
		public bool DisplayViewIcons
		{
			get { return curDisplayViewIcons; }
			set { curDisplayViewIcons = value; }
		}
		#endregion

		public ProjectOptions()
		{
			#region Startup
			// Enum.Parse needs the stored text to match a StartupType member name; when the key is
			// absent the default "UseLast" is parsed.
			currentStartupProject = originalStartupProject = (StartupType) Enum.Parse(typeof(StartupType), AppSettings.ReadWorkbenchKey("Startup", "Project", "UseLast"));
			currentProjectFile = originalProjectFile = AppSettings.ReadWorkbenchKey("Startup", "StartupProjectFile", "");
			currentStartupDiagnostic = originalStartupDiagnostic = (StartupType) Enum.Parse(typeof(StartupType), AppSettings.ReadWorkbenchKey("Startup", "Diagnostic", "None"));
			currentDiagnosticFile = originalDiagnosticFile = AppSettings.ReadWorkbenchKey("Startup", "StartupDiagnosticFile", "");
			#endregion

			#region Display
			// Both display flags default to false when their keys are missing.
			curDisplayTabIcons = orgDisplayTabIcons = AppSettings.ReadWorkbenchKeyBoolean("Display", "TabIcons", false);
			curDisplayViewIcons = orgDisplayViewIcons = AppSettings.ReadWorkbenchKeyBoolean("Display", "ViewIcons", false);
			#endregion
		}

		/// <summary>
		/// Each option is checked on its own, so editing only StartupDiagnostic from None to
		/// UseLast writes just the "Diagnostic" key.
		/// </summary>
		public void Save()
		{
			#region Startup
			if (!originalStartupProject.Equals(currentStartupProject))
			{
				AppSettings.WriteWorkbenchKey("Startup", "Project", currentStartupProject.ToString());
				// Resetting the original after writing makes later calls treat this value as
				// already saved.
				originalStartupProject = currentStartupProject;
			}
			// string.Equals here is case-sensitive ordinal comparison, so changing "a.proj" to
			// "A.proj" counts as an edit and is written.
			if (!originalProjectFile.Equals(currentProjectFile))
			{
				AppSettings.WriteWorkbenchKey("Startup", "StartupProjectFile", currentProjectFile.ToString());
				originalProjectFile = currentProjectFile;
			}
			if (!originalStartupDiagnostic.Equals(currentStartupDiagnostic))
			{
				AppSettings.WriteWorkbenchKey("Startup", "Diagnostic", currentStartupDiagnostic.ToString());
				originalStartupDiagnostic = currentStartupDiagnostic;
			}
			if (!originalDiagnosticFile.Equals(currentDiagnosticFile))
			{
				AppSettings.WriteWorkbenchKey("Startup", "StartupDiagnosticFile", currentDiagnosticFile.ToString());
				originalDiagnosticFile = currentDiagnosticFile;
			}

			if (!orgDisplayTabIcons.Equals(curDisplayTabIcons))
			{
				// bool.ToString stores the flag as "True" or "False".
				AppSettings.WriteWorkbenchKey("Display", "TabIcons", curDisplayTabIcons.ToString());
				orgDisplayTabIcons = curDisplayTabIcons;
			}
			if (!orgDisplayViewIcons.Equals(curDisplayViewIcons))
			{
				AppSettings.WriteWorkbenchKey("Display", "ViewIcons", curDisplayViewIcons.ToString());
				orgDisplayViewIcons = curDisplayViewIcons;
			}
			#endregion
        }

		/// <summary>
		/// Each call builds a fresh instance that rereads the stored keys, so it sees only values
		/// that some instance has already saved.
		/// </summary>
		public static ProjectOptions Load() => new();
	}
}
