/*
 * Holds a customer mailing address as two name lines and six address lines, tracks whether any of
 * them has been edited, and converts the address to and from XML. Each public setter stores a
 * changed value and sets UpdateRequired, and that setter raises UpdateStateChanged so a listener
 * can react to edits. Import fills the backing fields directly, one child element per call, so
 * loading never marks the object as changed or raises the event. WriteXml emits the same element
 * names that Import accepts, and ToArray turns the name lines into report records.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using EVRALIX.Xml;

namespace EVRALIX.Workbench.Customer
{
    public class MailingAddress : IXmlReader, IDisposable
    {
        /// <summary>
        /// Raised on every assignment to UpdateRequired, even one that leaves the flag unchanged;
        /// ResetUpdateRequired does not raise it.
        /// </summary>
        public event EventHandler? UpdateStateChanged;
        private void OnUpdateStateChanged(EventArgs e)
        {
            if (UpdateStateChanged != null)
                UpdateStateChanged(this, e);
        }

        private string _name1 = string.Empty;
        public string Name1
        {
            get => _name1;
            set
            {
                // Strings compare by value here, so assigning identical text leaves UpdateRequired
                // untouched; the other seven setters follow the same pattern.
                if (_name1 != value)
                {
                    _name1 = value;
                    this.UpdateRequired = true;
                }
            }
        }
        private string _name2 = string.Empty;
        public string Name2
        {
            get => _name2;
            set
            {
                if (_name2 != value)
                {
                    _name2 = value;
                    this.UpdateRequired = true;
                }
            }
        }

        private string _address1 = string.Empty;
        public string Address1
        {
            get => _address1;
            set
            {
                if (_address1 != value)
                {
                    _address1 = value;
                    this.UpdateRequired = true;
                }
            }
        }
        private string _address2 = string.Empty;
        public string Address2
        {
            get => _address2;
            set
            {
                if (_address2 != value)
                {
                    _address2 = value;
                    this.UpdateRequired = true;
                }
            }
        }

        private string _address3 = string.Empty;
        public string Address3
        {
            get => _address3;
            set
            {
                if (_address3 != value)
                {
                    _address3 = value;
                    this.UpdateRequired = true;
                }
            }
        }
        private string _address4 = string.Empty;
        public string Address4
        {
            get => _address4;
            set
            {
                if (_address4 != value)
                {
                    _address4 = value;
                    this.UpdateRequired = true;
                }
            }
        }

        private string _address5 = string.Empty;
        public string Address5
        {
            get => _address5;
            set
            {
                if (_address5 != value)
                {
                    _address5 = value;
                    this.UpdateRequired = true;
                }
            }
        }
        private string _address6 = string.Empty;
        public string Address6
        {
            get => _address6;
            set
            {
                if (_address6 != value)
                {
                    _address6 = value;
                    this.UpdateRequired = true;
                }
            }
        }

        private bool _updateRequired = false;
        public bool UpdateRequired // when a parent object loads a child object, do not force the parent object to update!
        {
            get => _updateRequired;
            set
            {
                // Each changed value assigns true again, so listeners hear about every edit and
                // not only the first.
                _updateRequired = value;
                OnUpdateStateChanged(EventArgs.Empty);
            }
        }
        /// <summary>
        /// Clears the flag silently: unlike assigning false to UpdateRequired, no
        /// UpdateStateChanged event is raised.
        /// </summary>
        public void ResetUpdateRequired()
        {
            _updateRequired = false;
        }

        public MailingAddress()
        {
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// With disposing true, every subscribed handler is removed, so this object no longer holds
        /// references to the subscribers; with false, nothing is done.
        /// </summary>
        public void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (UpdateStateChanged != null)
                {
                    // GetInvocationList returns a separate array, so removing handlers from the
                    // event while looping over it is allowed.
                    foreach (EventHandler? item in UpdateStateChanged.GetInvocationList().Cast<EventHandler>())
                    {
                        UpdateStateChanged -= item;
                    }
                }
            }
        }

        /// <summary>
        /// Returns true when NodeName is one of the eight known field names and its text was
        /// stored, and false for any other name. Matching is ordinal and case-sensitive, and a
        /// missing text value is stored as an empty string.
        /// </summary>
        public bool Import(MlReader reader, string NodeName)
        {
            if (NodeName.Equals("Name1"))
            {
                this._name1 = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
            }
            else if (NodeName.Equals("Name2"))
            {
                this._name2 = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
            }
            else if (NodeName.Equals("Address1"))
            {
                this._address1 = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
            }
            else if (NodeName.Equals("Address2"))
            {
                this._address2 = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
            }
            else if (NodeName.Equals("Address3"))
            {
                this._address3 = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
            }
            else if (NodeName.Equals("Address4"))
            {
                this._address4 = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
            }
            else if (NodeName.Equals("Address5"))
            {
                this._address5 = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
            }
            else if (NodeName.Equals("Address6"))
            {
                this._address6 = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
            }
            else
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Writes all eight child elements inside a MailingAddress element, including empty ones,
        /// using the names that Import matches.
        /// </summary>
        public void WriteXml(System.Xml.XmlWriter writer)
        {
            writer.WriteStartElement("MailingAddress");
            writer.WriteElementString("Name1", _name1);
            writer.WriteElementString("Name2", _name2);
            writer.WriteElementString("Address1", _address1);
            writer.WriteElementString("Address2", _address2);
            writer.WriteElementString("Address3", _address3);
            writer.WriteElementString("Address4", _address4);
            writer.WriteElementString("Address5", _address5);
            writer.WriteElementString("Address6", _address6);
            writer.WriteEndElement();
        }

        /// <summary>
        /// Builds report records from the two name lines. If both are set, they appear as Name1 and
        /// Name2. If only one is set, it appears alone under the label Name. If both are empty, the
        /// array is empty. Example: Name1 "A" and Name2 "" give one record ("Name", "A").
        /// </summary>
        public EVRALIX.Workbench.Reports.ReportRecord[] ToArray()
        {
            // Adaptive reduction when a name line is empty, consolidate the information in the non empty name line
            List<EVRALIX.Workbench.Reports.ReportRecord> records = new(8);
            if (string.IsNullOrEmpty(_name1) || string.IsNullOrEmpty(_name2))
            {
                if (!string.IsNullOrEmpty(_name1))
                {
                    records.Add(new EVRALIX.Workbench.Reports.ReportRecord("Name", _name1, true));
                }
                if (!string.IsNullOrEmpty(_name2))
                {
                    records.Add(new EVRALIX.Workbench.Reports.ReportRecord("Name", _name2, true));
                }
            }
            else
            {
                records.Add(new EVRALIX.Workbench.Reports.ReportRecord("Name1", _name1, true));
                records.Add(new EVRALIX.Workbench.Reports.ReportRecord("Name2", _name2, true));
            }
            
            return records.ToArray();
        }
    }
}
