/*
 * Holds three suspect-update settings and tracks whether any of them changed since the flag was
 * last cleared. The public setters mark UpdateRequired only on a real change, and UpdateRequired
 * raises UpdateStateChanged only when its own value flips, so listeners hear the first change
 * rather than every one. ScanAttributes reads and WriteXml writes the same attribute names, and
 * reading bypasses the flag. Clone and UpdateFrom copy settings between instances.
 */
using System;
using System.Linq;
using EVRALIX.Xml;
using System.Xml;

namespace EVRALIX.DataConverters.DASH
{
	public class SuspectUpdateSettings : IXmlReaderScanAttributes, IDisposable
	{

        public event EventHandler? UpdateStateChanged;
        private void OnUpdateStateChanged(EventArgs e)
        {
            UpdateStateChanged?.Invoke(this, e);
        }

        #region properties
        /// <summary>
        /// Assigning the current value returns early, so only a real change raises the flag; e.g.
        /// assigning ComponentsAndFaultCodes to a fresh instance leaves UpdateRequired false.
        /// </summary>
        public SuspectUpdateType SuspectUpdates { get => _suspectUpdates; set { if (_suspectUpdates == value) return; else { _suspectUpdates = value; UpdateRequired = true; } } }
        private SuspectUpdateType _suspectUpdates = SuspectUpdateType.ComponentsAndFaultCodes;
        public FaultCodeType FaultCodeType { get => _faultCodeType; set { if (_faultCodeType == value) return; else { _faultCodeType = value; UpdateRequired = true; } } }
        private FaultCodeType _faultCodeType;
        public string FaultCodeAttribute { get => _faultCodeAttribute; set { if (_faultCodeAttribute == value) return; else { _faultCodeAttribute = value; UpdateRequired = true; } } }
        private string _faultCodeAttribute = "Fault Code";
        public bool UpdateRequired { get => _updateRequired; set { if (_updateRequired == value) return; else { _updateRequired = value; OnUpdateStateChanged(EventArgs.Empty); } } }
        private bool _updateRequired = false;


        /// <summary>
        /// Writes the field directly, so clearing raises no UpdateStateChanged; the next real
        /// change raises it again.
        /// </summary>
        public void ResetUpdateRequired() => _updateRequired = false;
        #endregion

        #region Dispose Support
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        public void Dispose(Boolean disposing)
        {
            // Removes every subscriber so this instance no longer holds references to listeners.
            if (disposing && UpdateStateChanged != null)
            {
                foreach (var d in UpdateStateChanged.GetInvocationList().Cast<EventHandler>())
                {
                    UpdateStateChanged -= d;
                }
            }
        }
        #endregion

        #region IXmlReaderScanAttributes implementation
        public void ScanAttributes(string name, string value)
        {
            // Case-sensitive match on the names WriteXml emits, and other names are ignored.
            // Fields are set directly, so loading neither sets UpdateRequired nor raises the
            // event.
            if (name.Equals("UpdateType"))
                _suspectUpdates = SuspectUpdateTypeClass.Parse(value);
            else if (name.Equals("FaultCodeType"))
                _faultCodeType = FaultCodeTypeClass.Parse(value);
            else if (name.Equals("attr"))
                _faultCodeAttribute = value;
        }

        public bool Import(MlReader reader, string NodeName)
        {
            return true;
        }

        public void WriteXml(XmlWriter writer)
        {
            writer.WriteStartElement("SuspectedUpdateSettings");
            writer.WriteAttributeString("UpdateType", SuspectUpdateTypeClass.ToXmlString(_suspectUpdates));
            writer.WriteAttributeString("FaultCodeType", FaultCodeTypeClass.ToXmlString(_faultCodeType));
            writer.WriteAttributeString("attr", _faultCodeAttribute);
            writer.WriteEndElement();
        }

        #endregion

        #region constructors
        public SuspectUpdateSettings()
        {
        }
        /// <summary>
        /// Copies only the three settings, so the clone starts with UpdateRequired false and no
        /// subscribers.
        /// </summary>
        private SuspectUpdateSettings(SuspectUpdateSettings original)
        {
            _suspectUpdates = original._suspectUpdates;
            _faultCodeType = original._faultCodeType;
            _faultCodeAttribute = original._faultCodeAttribute;
        }
        #endregion

        #region methods
        public SuspectUpdateSettings Clone() => new SuspectUpdateSettings(this);
        public void UpdateFrom(SuspectUpdateSettings source)
        {
            // Goes through the setters, so UpdateRequired is set only if some value differs from
            // the source.
            SuspectUpdates = source.SuspectUpdates;
            FaultCodeType = source.FaultCodeType;
            FaultCodeAttribute = source.FaultCodeAttribute;
        }
        #endregion
    }
}
