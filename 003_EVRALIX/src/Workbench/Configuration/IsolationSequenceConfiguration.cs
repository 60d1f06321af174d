/*
 * Keeps the show/hide flags and captions for cost, time and result value, and tracks whether any
 * of them has changed. A setter that receives a new value stores it and sets UpdateRequired, which
 * raises UpdateStateChanged. ResetUpdateRequired clears the flag silently. Read and Write carry
 * the state through a project stream after a version number, and Import and WriteXml carry it
 * through XML elements with the same names. Both loading paths assign fields directly and raise no
 * event.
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
	public class IsolationSequenceConfiguration : IDSISerializer, IXmlReader, IDisposable
	{
		private bool _showCost;
		private bool _showTime;
		private bool _showResultValue;
		private string _costLabel;
		private string _timeLabel;
		private string _resultValueLabel;
		/// <summary>
		/// Dirty flag, set through UpdateRequired and cleared without an event by
		/// ResetUpdateRequired.
		/// </summary>
		private bool _updateRequired;

		public event EventHandler? UpdateStateChanged;
		private void OnUpdateStateChanged(EventArgs e)
		{
			// Copying the delegate guards against it becoming null between the check and the call.
			EventHandler? temp = UpdateStateChanged;
			temp?.Invoke(this, e);
		}

		public bool ShowCost
		{
			get
			{
				return _showCost;
			}
			set
			{
				// An equal value returns early, so a repeated assignment neither marks the
				// configuration dirty nor notifies listeners.
				if (_showCost == value)
					return;

				_showCost = value;
				UpdateRequired = true;
			}
		}

		public bool ShowTime
		{
			get
			{
				return _showTime;
			}
			set
			{
				if (_showTime == value)
					return;

				_showTime = value;
				UpdateRequired = true;
			}
		}
		public bool ShowResultValue
		{
			get
			{
				return _showResultValue;
			}
			set
			{
				if (_showResultValue == value)
					return;

				_showResultValue = value;
				UpdateRequired = true;
			}
		}
		public string CostLabel
		{
			get
			{
				return _costLabel;
			}
			set
			{
				if (_costLabel == value)
					return;

				_costLabel = value;
				UpdateRequired = true;
			}
		}

		public string TimeLabel
		{
			get
			{
				return _timeLabel;
			}
			set
			{
				if (_timeLabel == value)
					return;

				_timeLabel = value;
				UpdateRequired = true;
			}
		}

		public string ResultValueLabel
		{
			get
			{
				return _resultValueLabel;
			}
			set
			{
				if (_resultValueLabel == value)
					return;

				_resultValueLabel = value;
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
				// Raised on every assignment, even when the value is false or unchanged.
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

		public IsolationSequenceConfiguration()
		{
			// All three values start hidden, but each still has a caption ready for when it is
			// shown.
			_showCost = false;
			_showTime = false;
			_showResultValue = false;
			_costLabel = "Cost";
			_timeLabel = "Time";
			_resultValueLabel = "Result Value";
			_updateRequired = false;
		}

		/// <summary>
		/// Version number written before the fields and read back first by Read.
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
					// The handlers are taken from a copied array, so unsubscribing inside the loop
					// is allowed. Afterwards nothing is left attached to the event.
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
			// Fields must be read in the same order Write emits them. Changing one method without
			// the other shifts later values into the wrong fields.
			_showCost = reader.ReadBoolean();
			_showTime = reader.ReadBoolean();
			_showResultValue = reader.ReadBoolean();
			_costLabel = reader.ReadString();
			_timeLabel = reader.ReadString();
			_resultValueLabel = reader.ReadString();
		}

		public int Write(ProjectWriter writer)
		{
			writer.Write(FILEVER);
			int total = 0;  //not length of file, not how much written by this routine
			writer.Write(_showCost);
			writer.Write(_showTime);
			writer.Write(_showResultValue);
			total += writer.WriteString(_costLabel);
			total += writer.WriteString(_timeLabel);
			total += writer.WriteString(_resultValueLabel);
			
			// The result is 5 plus the summed results of the three WriteString calls. The version
			// and flags add nothing to total.
			return (5 + total);
		}

		public bool Import(MlReader reader, string NodeName)
		{

			// Case-sensitive matching against the names WriteXml writes. Any other name changes
			// nothing and returns false.
			if (NodeName.Equals("ShowCost"))
			{
				_showCost = reader.ReadBooleanNodeValue(NodeName);
			}
			else if (NodeName.Equals("ShowTime"))
			{
				_showTime = reader.ReadBooleanNodeValue(NodeName);
			}
			else if (NodeName.Equals("ShowResultValue"))
			{
				_showResultValue = reader.ReadBooleanNodeValue(NodeName);
			}
			else if (NodeName.Equals("CostLabel"))
			{
				// A null text value is replaced by an empty string so the label never becomes null
				// through import.
				_costLabel = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
			}
			else if (NodeName.Equals("TimeLabel"))
			{
				_timeLabel = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
			}
			else if (NodeName.Equals("ResultValueLabel"))
			{
				_resultValueLabel = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
			}
			else
			{
				return false;
			}
			return true;
		}

		public void WriteXml(XmlWriter writer)
		{
			writer.WriteStartElement("IsolationSequenceConfiguration");
			// Booleans are written as True or False inside the IsolationSequenceConfiguration
			// element.
			writer.WriteElementString("ShowCost", _showCost.ToString());
			writer.WriteElementString("ShowTime", _showTime.ToString());
			writer.WriteElementString("ShowResultValue", _showResultValue.ToString());
			writer.WriteElementString("CostLabel", _costLabel);
			writer.WriteElementString("TimeLabel", _timeLabel);
			writer.WriteElementString("ResultValueLabel", _resultValueLabel);
			writer.WriteEndElement();
		}
	}
}
