/*
 * Holds one panel's dock location and a flag that marks it as changed. The location is first read
 * from workbench settings, and it can also be read from or written to XML as a DockLocation
 * element. Setting the location through the property sets the flag and raises UpdateStateChanged,
 * so a container can react. XML import and ResetUpdateRequired change the state without raising
 * the event.
 */
using System;
using System.Xml;
using EVRALIX.Project.Views;
using EVRALIX.Settings;
using EVRALIX.Xml;

namespace EVRALIX.Workbench.PanelDefaults
{
    public abstract class AbstractPanelDefaults: IXmlReader, IDisposable
    {
        private DockLocation _dockLocation;
        /// <summary>
        /// Changed flag; setting it through UpdateRequired notifies listeners, while
        /// ResetUpdateRequired clears it without notice.
        /// </summary>
        private bool _updateRequired;

        public abstract string Name { get; }
        public abstract string LocationKey { get; }
        public abstract DockLocation DefaultLocationKey { get; }

        public event EventHandler? UpdateStateChanged;
        private void OnUpdateStateChanged(EventArgs e)
        {
            UpdateStateChanged?.Invoke(this, e);
        }

        public DockLocation DockLocation
        {
            get => _dockLocation;
            set
            {
                // Assigning the current value does nothing, so it neither sets the flag nor raises
                // the event.
                if (_dockLocation == value) { return; }

                _dockLocation = value;
                UpdateRequired = true;
            }
        }

        public bool UpdateRequired
        {
            get => _updateRequired;
            set
            {
                // The event fires on every assignment, including false or a value equal to the
                // current one.
                _updateRequired = value;
                OnUpdateStateChanged(EventArgs.Empty);
            }
        }

        public void ResetUpdateRequired()
        {
            _updateRequired = false;
        }
        private void Member_UpdateStateChanged(object sender, EventArgs e)
        {
            UpdateRequired = true;
        }

        public AbstractPanelDefaults()
        {
            // Looks up this panel's key under the PanelDefaults section, falling back to the
            // panel's default location written as XML text.
            string dockLocationDefault = AppSettings.ReadWorkbenchKey("PanelDefaults", LocationKey, DefaultLocationKey.ToXmlString());
            // This goes through the property, so a stored value that differs from the field's
            // initial value leaves UpdateRequired true; nothing has subscribed yet, so no listener
            // hears it.
            DockLocation = DockLocationClass.ParseString(dockLocationDefault);
        }
        public bool Import(MlReader reader, string NodeName)
        {
            // Returns true only for the DockLocation node, so the caller can offer other nodes to
            // other readers; a missing text value is parsed from an empty string.
            if (NodeName.Equals("DockLocation"))
            {
                // Writes the field directly, so a loaded location does not mark the panel as
                // changed.
                _dockLocation = DockLocationClass.ParseString(reader.ReadTextNodeValue(NodeName) ?? string.Empty);
            }
            else
            {
                return false;
            }
            return true;
        }

        public void WriteXml(XmlWriter writer)
        {
            writer.WriteElementString("DockLocation", _dockLocation.ToXmlString());
        }
     

        #region IDisposable Support
        private bool disposedValue;

        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    // Removes every subscriber, one at a time, taken from a snapshot of the
                    // invocation list.
                    if (UpdateStateChanged != null) { foreach (EventHandler e in UpdateStateChanged.GetInvocationList()) { UpdateStateChanged -= e; } }
                }

                disposedValue = true;
            }
        }
        // This code added to correctly implement the disposable pattern.
        public void Dispose()
        {
            // Do not change this code.  Put cleanup code in Dispose(bool disposing) above.
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion

    }
}
