/*
 * Holds nineteen on/off switches for menus, toolbars, panes and session commands, all enabled by
 * default, and tracks whether any of them has changed. Each property setter skips an unchanged
 * value. Otherwise it sets UpdateRequired, which raises UpdateStateChanged to listeners, and
 * ResetUpdateRequired clears the flag without an event. The backing fields are public, so code
 * that writes them directly changes the state without marking it dirty or notifying anyone.
 * Persistence is binary only: Write emits a version number followed by the flags in a fixed order,
 * and Read consumes them in that same order.
 */
using System;
using System.Linq;
using EVRALIX.Xml;
using EVRALIX.Serialization;


namespace EVRALIX.Workbench.Configuration
{
	/// <summary>
	/// Configuration for the GUI Display
	/// </summary>
	public class MenuConfiguration : IDSISerializer, IDisposable
	{
		/// <summary>
		/// These backing fields are public. Assigning one directly bypasses its property, so
		/// neither UpdateRequired nor UpdateStateChanged reacts to the change.
		/// </summary>
		public bool _mainMenuDisplay;
		public bool _mainMenuSelection;
		public bool _rightClickMenuSelection;
		public bool _rightClickMenuDisplay;
		public bool _standardToolbarSelection;
		public bool _documentsList;
		public bool _guidedTroubleshooting;
		public bool _isolationSequence;
		public bool _suspectList;
		public bool _testResults;
		public bool _properties;
		public bool _diagnosticFlowDiagram;
		public bool _toolsMenu;
		public bool _testExecutiveSimulator;
		public bool _options;
		public bool _reportsMenu;
		public bool _sessionReport;
		public bool _saveSession;
		public bool _loadSession;
		/// <summary>
		/// Also public, so setting it here marks the configuration dirty without raising the event
		/// that the UpdateRequired setter raises.
		/// </summary>
		public bool _updateRequired;

		public event EventHandler? UpdateStateChanged;
		private void OnUpdateStateChanged(EventArgs e)
		{
			// Copying the delegate means a handler removed between the null check and the call
			// cannot cause a null reference.
			EventHandler? temp = UpdateStateChanged;
			temp?.Invoke(this, e);
		}

  

		public bool MainMenuDisplay
		{
			get
			{
				return _mainMenuDisplay;
			}
			set
			{
				// Returning on an equal value keeps a repeated assignment from marking the
				// configuration dirty or notifying listeners.
				if (_mainMenuDisplay == value)
					return;

				_mainMenuDisplay = value;
				UpdateRequired = true;
			}
		}

		public bool MainMenuSelection
		{
			get
			{
				return _mainMenuSelection;
			}
			set
			{
				if (_mainMenuSelection == value)
					return;

				_mainMenuSelection = value;
				UpdateRequired = true;
			}
		}

		public bool RightClickMenuSelection
		{
			get
			{
				return _rightClickMenuSelection;
			}
			set
			{
				if (_rightClickMenuSelection == value)
					return;

				_rightClickMenuSelection = value;
				UpdateRequired = true;
			}
		}

		public bool RightClickMenuDisplay
		{
			get
			{
				return _rightClickMenuDisplay;
			}
			set
			{
				if (_rightClickMenuDisplay == value)
					return;

				_rightClickMenuDisplay = value;
				UpdateRequired = true;
			}
		}

		public bool StandardToolbarSelection
		{
			get
			{
				return _standardToolbarSelection;
			}
			set
			{
				if (_standardToolbarSelection == value)
					return;

				_standardToolbarSelection = value;
				UpdateRequired = true;
			}
		}

		public bool DocumentsList
		{
			get
			{
				return _documentsList;
			}
			set
			{
				if  (_documentsList == value)
					return;

				_documentsList = value;
				UpdateRequired = true;
			}
		}

		public bool GuidedTroubleshooting
		{
			get
			{
				return _guidedTroubleshooting;
			}
			set
			{
				if (_guidedTroubleshooting == value)
					return;

				_guidedTroubleshooting = value;
				UpdateRequired = true;
			}
		}

		public bool IsolationSequence
		{
			get
			{
				return _isolationSequence;
			}
			set
			{
				if (_isolationSequence == value)
					return;

				_isolationSequence = value;
				UpdateRequired = true;
			}
		}

		public bool SuspectList
		{
			get
			{
				return _suspectList;
			}
			set
			{
				if (_suspectList == value)
					return;

				_suspectList = value;
				UpdateRequired = true;
			}
		}

		public bool TestResults
		{
			get
			{
				return _testResults;
			}
			set
			{
				if (_testResults == value)
					return;

				_testResults = value;
				UpdateRequired = true;
			}
		}

		public bool Properties
		{
			get
			{
				return _properties;
			}
			set
			{
				if (_properties == value)
					return;

				_properties = value;
				UpdateRequired = true;
			}
		}

		public bool DiagnosticFlowDiagram
		{
			get
			{
				return _diagnosticFlowDiagram;
			}
			set
			{
				if (_diagnosticFlowDiagram == value)
					return;

				_diagnosticFlowDiagram = value;
				UpdateRequired = true;
			}
		}

		public bool ToolsMenu
		{
			get
			{
				return _toolsMenu;
			}
			set
			{
				if (_toolsMenu == value)
					return;

				_toolsMenu = value;
				UpdateRequired = true;
			}
		}

		public bool TestExecutiveSimulator
		{
			get
			{
				return _testExecutiveSimulator;
			}
			set
			{
				if (_testExecutiveSimulator == value)
					return;

				_testExecutiveSimulator = value;
				UpdateRequired = true;
			}
		}

		public bool Options
		{
			get
			{
				return _options;
			}
			set
			{
				if (_options == value)
					return;

				_options = value;
				UpdateRequired = true;
			}
		}

		public bool ReportsMenu
		{
			get
			{
				return _reportsMenu;
			}
			set
			{
				if (_reportsMenu == value)
					return;

				_reportsMenu = value;
				UpdateRequired = true;
			}
		}

		public bool SessionReport
		{
			get
			{
				return _sessionReport;
			}
			set
			{
				if (_sessionReport == value)
					return;

				_sessionReport = value;
				UpdateRequired = true;
			}
		}

		public bool SaveSession
		{
			get
			{
				return _saveSession;
			}
			set
			{
				if (_saveSession == value)
					return;

				_saveSession = value;
				UpdateRequired = true;
			}
		}

		public bool LoadSession
		{
			get
			{
				return _loadSession;
			}
			set
			{
				if (_loadSession == value)
					return;

				_loadSession = value;
				UpdateRequired = true;
			}
		}

		public bool UpdateRequired
		{
			get
			{
				return _updateRequired;
			}
			set
			{
				// The event is raised on every assignment, including false and an unchanged value.
				_updateRequired = value;
				OnUpdateStateChanged(EventArgs.Empty);
			}
		}

		public void ResetUpdateRequired()
		{
			// Clears only the field. No UpdateStateChanged is raised, unlike assigning false
			// through UpdateRequired.
			_updateRequired = false;
		}


		/// <summary>
		/// Every switch starts enabled. _updateRequired is not assigned here and keeps its default
		/// of false.
		/// </summary>
		public MenuConfiguration()
		{
			_mainMenuDisplay = true;
			_mainMenuSelection = true;
			_rightClickMenuSelection = true;
			_rightClickMenuDisplay = true;
			_standardToolbarSelection = true;
			_documentsList = true;
			_guidedTroubleshooting = true;
			_isolationSequence = true;
			_suspectList = true;
			_testResults = true;
			_properties = true;
			_diagnosticFlowDiagram = true;
			_toolsMenu = true;
			_testExecutiveSimulator = true;
			_options = true;
			_reportsMenu = true;
			_sessionReport = true;
			_saveSession = true;
			_loadSession = true;
		}

		/// <summary>
		/// Version written ahead of the flags. This type uses 101, while the other two
		/// configuration types in this folder use 100.
		/// </summary>
		private static readonly short FILEVER = 101;

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		public void Dispose(bool disposing)
		{
			if (disposing)
			{
				// dispose managed resources
				if (UpdateStateChanged != null)
				{
					// GetInvocationList returns a separate array, so removing each handler inside
					// the loop does not disturb the iteration. After the loop the event holds no
					// subscribers.
					Delegate[] temp = UpdateStateChanged.GetInvocationList();
					foreach (EventHandler del in temp)
					{
						UpdateStateChanged -= del;
					}
				}
			}
			//NOTE: no unmanaged resources, so no need for unmanaged clean up code because there is none
		}

		public void Read(ProjectReader reader)
		{
			Int16 FileVer = reader.ReadInt16();
			// Nineteen booleans are read in the same order Write emits them. A flag inserted or
			// moved in one method but not the other shifts every later value into the wrong field.
			_mainMenuDisplay = reader.ReadBoolean();
			_mainMenuSelection = reader.ReadBoolean();
			_rightClickMenuSelection = reader.ReadBoolean();
			_rightClickMenuDisplay = reader.ReadBoolean();
			_standardToolbarSelection = reader.ReadBoolean();
			_documentsList = reader.ReadBoolean();
			_guidedTroubleshooting = reader.ReadBoolean();
			_isolationSequence = reader.ReadBoolean();
			_suspectList = reader.ReadBoolean();
			_testResults = reader.ReadBoolean();
			_properties = reader.ReadBoolean();
			_diagnosticFlowDiagram = reader.ReadBoolean();
			_toolsMenu = reader.ReadBoolean();
			_testExecutiveSimulator = reader.ReadBoolean();
			_options = reader.ReadBoolean();
			_reportsMenu = reader.ReadBoolean();
			_sessionReport = reader.ReadBoolean();
			_saveSession = reader.ReadBoolean();
			_loadSession = reader.ReadBoolean();
		}

		public int Write(ProjectWriter writer)
		{
			// The version goes first so that Read can consume it before the flags.
			writer.Write(FILEVER);
			writer.Write(_mainMenuDisplay);
			writer.Write(_mainMenuSelection);
			writer.Write(_rightClickMenuSelection);
			writer.Write(_rightClickMenuDisplay);
			writer.Write(_standardToolbarSelection);
			writer.Write(_documentsList);
			writer.Write(_guidedTroubleshooting);
			writer.Write(_isolationSequence);
			writer.Write(_suspectList);
			writer.Write(_testResults);
			writer.Write(_properties);
			writer.Write(_diagnosticFlowDiagram);
			writer.Write(_toolsMenu);
			writer.Write(_testExecutiveSimulator);
			writer.Write(_options);
			writer.Write(_reportsMenu);
			writer.Write(_sessionReport);
			writer.Write(_saveSession);
			writer.Write(_loadSession);
			
			// The return value is always 21, whatever the flag values. The other two configuration
			// writers instead add string results to a base of 5.
			return (21);
		}
	}
}
