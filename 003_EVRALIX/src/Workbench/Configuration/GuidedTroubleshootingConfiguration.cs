/*
 * Holds the show/hide flags and caption texts for a guided troubleshooting display, and tracks
 * whether any of them has changed. A property setter ignores a value equal to the current one.
 * Otherwise it stores the new value and sets UpdateRequired, which raises UpdateStateChanged for
 * listeners. ResetUpdateRequired clears that flag without telling anyone. The state is saved two
 * ways: Read and Write move it through a project stream in one fixed order after a version number,
 * and Import and WriteXml move it through XML elements that share the same names. Read and Import
 * assign the fields directly, so loading raises no event.
 */
using System;
using System.Linq;
using System.Xml;
using EVRALIX.Xml;
using EVRALIX.Serialization;

namespace EVRALIX.Workbench.Configuration
{
	/// <summary>
	/// Configuration for the GUI Display
	/// </summary>
	public class GuidedTroubleshootingConfiguration : IDSISerializer, IXmlReader, IDisposable
	{
		private bool _showUUT;
		private bool _showSerialNumber;
		private bool _showDetectedFailure;
		private string _uutLabel;
		private string _serialNumberLabel;
		private string _detectedFailureLabel;
		private string _currentTestLabel;
		/// <summary>
		/// Dirty flag, set through the UpdateRequired property and cleared by ResetUpdateRequired.
		/// </summary>
		private bool _updateRequired;

		public event EventHandler? UpdateStateChanged;
		private void OnUpdateStateChanged(EventArgs e)
		{
			// The delegate is copied first, so a handler removed between the null check and the
			// call cannot cause a null reference.
			EventHandler? temp = UpdateStateChanged;
			temp?.Invoke(this, e);
		}

		public bool ShowUUT
		{
			get
			{
				return _showUUT;
			}
			set
			{
				// Returning on an equal value keeps a repeated assignment from marking the
				// configuration dirty or raising the event.
				if (_showUUT == value)
					return;

				_showUUT = value;
				UpdateRequired = true;
			}
		}

		public bool ShowSerialNumber
		{
			get
			{
				return _showSerialNumber;
			}
			set
			{
				if (_showSerialNumber == value)
					return;

				_showSerialNumber = value;
				UpdateRequired = true;
			}
		}

		public bool ShowDetectedFailure
		{
			get
			{
				return _showDetectedFailure;
			}
			set
			{
				if (_showDetectedFailure == value)
					return;

				_showDetectedFailure = value;
				UpdateRequired = true;
			}
		}

		public string UutLabel
		{
			get
			{
				return _uutLabel;
			}
			set
			{
				// Strings compare by value here, so assigning the same text again does nothing. A
				// null value is stored as given.
				if (_uutLabel == value)
					return;

				_uutLabel = value;
				UpdateRequired = true;
			}
		}

		public string SerialNumberLabel
		{
			get
			{
				return _serialNumberLabel;
			}
			set
			{
				if (_serialNumberLabel == value)
					return;

				_serialNumberLabel = value;
				UpdateRequired = true;
			}
		}

		public string DetectedFailureLabel
		{
			get
			{
				return _detectedFailureLabel;
			}
			set
			{
				if (_detectedFailureLabel == value)
					return;

				_detectedFailureLabel = value;
				UpdateRequired = true;
			}
		}

		public string CurrentTestLabel
		{
			get
			{
				return _currentTestLabel;
			}
			set
			{
				if (_currentTestLabel == value)
					return;

				_currentTestLabel = value;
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
				// The event fires on every assignment, including false and an unchanged value.
				_updateRequired = value;
				OnUpdateStateChanged(EventArgs.Empty);
			}
		}

		public void ResetUpdateRequired()
		{
			_updateRequired = false;
		}

		private void Member_UpdateStateChanged(object? sender, EventArgs e)
		{
			UpdateRequired = true;
		}

		public GuidedTroubleshootingConfiguration()
		{
			// By default only the detected-failure line is shown, and each caption has its stock
			// text.
			_showUUT = false;
			_showSerialNumber = false;
			_showDetectedFailure = true;
			_uutLabel = "UUT:";
			_serialNumberLabel = "Serial Number:";
			_detectedFailureLabel = "Detected Failure:";
			_currentTestLabel = "Current Step:";
			_updateRequired = false;
		}

		/// <summary>
		/// Version number that Write puts out ahead of the fields and Read consumes first.
		/// </summary>
		private static readonly short FILEVER = 100;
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
					// GetInvocationList returns a separate array, so removing handlers inside the
					// loop does not disturb the iteration. Afterwards the event holds no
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
			// Fields are read in exactly the order Write puts them out. Adding or moving a field
			// means changing both methods together, or later values land in the wrong fields.
			_showUUT = reader.ReadBoolean();
			_showSerialNumber = reader.ReadBoolean();
			_showDetectedFailure = reader.ReadBoolean();
			_uutLabel = reader.ReadString();
			_serialNumberLabel = reader.ReadString();
			_detectedFailureLabel = reader.ReadString();
			_currentTestLabel = reader.ReadString();
		}

		public int Write(ProjectWriter writer)
		{
			writer.Write(FILEVER);
			int total = 0;  //not length of file, not how much written by this routine
			writer.Write(_showUUT);
			writer.Write(_showSerialNumber);
			writer.Write(_showDetectedFailure);
			total += writer.WriteString(_uutLabel);
			total += writer.WriteString(_serialNumberLabel);
			total += writer.WriteString(_detectedFailureLabel);
			total += writer.WriteString(_currentTestLabel);
			// The result is 5 plus whatever the four WriteString calls return. The version and
			// boolean writes add nothing to total.
			return (5 + total);
		}

		public bool Import(MlReader reader, string NodeName)
		{

			// Names are matched case-sensitively against the element names WriteXml produces. An
			// unknown name changes nothing and returns false, so the caller can route that node
			// elsewhere.
			if (NodeName.Equals("ShowUUT"))
			{
				_showUUT = reader.ReadBooleanNodeValue(NodeName);
			}
			else if (NodeName.Equals("ShowSerialNumber"))
			{
				_showSerialNumber = reader.ReadBooleanNodeValue(NodeName);
			}
			else if (NodeName.Equals("ShowDetectedFailure"))
			{
				_showDetectedFailure = reader.ReadBooleanNodeValue(NodeName);
			}
			else if (NodeName.Equals("UutLabel"))
			{
				// A missing text value becomes an empty string, so the label is non-null after
				// import.
				_uutLabel = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
			}
			else if (NodeName.Equals("SerialNumberLabel"))
			{
				_serialNumberLabel = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
			}
			else if (NodeName.Equals("DetectedFailureLabel"))
			{
				_detectedFailureLabel = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
			}
			else if (NodeName.Equals("CurrentTestLabel"))
			{
				_currentTestLabel = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
			}
			else
			{
				return false;
			}
			return true;
		}

		public void WriteXml(XmlWriter writer)
		{
			writer.WriteStartElement("GuidedTroubleshootingConfiguration");
			// bool.ToString writes True or False as the element text.
			writer.WriteElementString("ShowUUT", _showUUT.ToString());
			writer.WriteElementString("ShowSerialNumber", _showSerialNumber.ToString());
			writer.WriteElementString("ShowDetectedFailure", _showDetectedFailure.ToString());
			writer.WriteElementString("UutLabel", _uutLabel);
			writer.WriteElementString("SerialNumberLabel", _serialNumberLabel);
			writer.WriteElementString("DetectedFailureLabel", _detectedFailureLabel);
			writer.WriteElementString("CurrentTestLabel", _currentTestLabel);
			writer.WriteEndElement();
		}
	}
}
