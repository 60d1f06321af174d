/*
 * Holds one revision entry: six text values, each paired with a label string, plus a date, with
 * change tracking and XML load and save. Every property setter stores a changed value and sets
 * UpdateRequired, and that setter raises UpdateStateChanged so an owner can mark itself dirty.
 * Import assigns the backing fields directly, so loading from XML neither sets the flag nor raises
 * the event. WriteXml emits the same node names Import recognizes. Dispose detaches every event
 * subscriber.
 */
using EVRALIX.Xml;
using System;
using System.Linq;
using System.Xml;

namespace EVRALIX.Project.TRD
{
    public class RevisionDetails : IXmlReader, IXmlWrite, IDisposable
    {
        /// <summary>
        /// All text fields start empty and Import turns null reads into empty strings, so getters
        /// return null only if a caller assigns null through a setter, which the equality check
        /// then stores.
        /// </summary>
        private string _revision = string.Empty;
        private string _revisionLabel = string.Empty;
        private string _pageOrParaNumber = string.Empty;
        private string _pageOrParaNumberLabel = string.Empty;
        /// <summary>
        /// Defaults to the clock time at construction, so an entry that is never imported or
        /// assigned a date is written with the time it was created.
        /// </summary>
        private DateTime _date = DateTime.Now;
        private string _dateLabel = string.Empty;
        private string _requestNumber = string.Empty;
        private string _requestNumberLabel = string.Empty;
        private string _reasonForChange = string.Empty;
        private string _reasonForChangeLabel = string.Empty;
        private string _changeNumber = string.Empty;
        private string _changeNumberLabel = string.Empty;
        /// <summary>
        /// Dirty flag, read and raised through UpdateRequired and cleared without notification by
        /// ResetUpdateRequired.
        /// </summary>
        private bool _updateRequired = false;

        /// <summary>
        /// Raised on every assignment to UpdateRequired, whether the new value is true or false and
        /// whether or not it differs from the old one.
        /// </summary>
        public event EventHandler? UpdateStateChanged;

        private void OnUpdateStateChanged(System.EventArgs e)
        {
            UpdateStateChanged?.Invoke(this, e);
        }

        /// <summary>
        /// Each setter follows one pattern: assigning "B" over "B" returns early and raises
        /// nothing, while assigning "B" over "A" stores it, sets UpdateRequired and raises
        /// UpdateStateChanged once. Strings are compared by value.
        /// </summary>
        public string Revision
        {
            get => _revision;

            set
            {
                if (_revision == value) return;

                _revision = value;
                UpdateRequired = true;
            }
        }

        public string RevisionLabel
        {
            get => _revisionLabel;

            set
            {
                if (_revisionLabel == value) return;

                _revisionLabel = value;
                UpdateRequired = true;
            }
        }

        /// <summary>
        /// DateTime equality compares ticks only, so a value that differs just in Kind counts as
        /// unchanged and is not stored.
        /// </summary>
        public DateTime Date
        {
            get => _date;

            set
            {
                if (_date == value) return;

                _date = value;
                UpdateRequired = true;
            }
        }

        public string DateLabel
        {
            get => _dateLabel;

            set
            {
                if (_dateLabel == value) return;

                _dateLabel = value;
                UpdateRequired = true;
            }
        }

        public string PageOrParaNumber
        {
            get => _pageOrParaNumber;

            set
            {
                if (_pageOrParaNumber == value) return;

                _pageOrParaNumber = value;
                UpdateRequired = true;
            }
        }

        public string PageOrParaNumberLabel
        {
            get => _pageOrParaNumberLabel;

            set
            {
                if (_pageOrParaNumberLabel == value) return;

                _pageOrParaNumberLabel = value;
                UpdateRequired = true;
            }
        }

        public string RequestNumber
        {
            get => _requestNumber;

            set
            {
                if (_requestNumber == value) return;

                _requestNumber = value;
                UpdateRequired = true;
            }
        }

        public string RequestNumberLabel
        {
            get => _requestNumberLabel;

            set
            {
                if (_requestNumberLabel == value) return;

                _requestNumberLabel = value;
                UpdateRequired = true;
            }
        }

        public string ReasonForChange
        {
            get => _reasonForChange;

            set
            {
                if (_reasonForChange == value) return;

                _reasonForChange = value;
                UpdateRequired = true;
            }
        }

        public string ReasonForChangeLabel
        {
            get => _reasonForChangeLabel;

            set
            {
                if (_reasonForChangeLabel == value) return;

                _reasonForChangeLabel = value;
                UpdateRequired = true;
            }
        }

        public string ChangeNumber
        {
            get => _changeNumber;

            set
            {
                if (_changeNumber == value) return;

                _changeNumber = value;
                UpdateRequired = true;
            }
        }

        public string ChangeNumberLabel
        {
            get => _changeNumberLabel;

            set
            {
                if (_changeNumberLabel == value) return;

                _changeNumberLabel = value;
                UpdateRequired = true;
            }
        }

        /// <summary>
        /// No equality check here, so assigning true while already true raises UpdateStateChanged
        /// again.
        /// </summary>
        public bool UpdateRequired
        {
            get => _updateRequired;

            set
            {
                _updateRequired = value;
                OnUpdateStateChanged(EventArgs.Empty);
            }
        }

        /// <summary>
        /// Clears the flag without raising UpdateStateChanged, so subscribers are not told the
        /// entry is clean again.
        /// </summary>
        public void ResetUpdateRequired()
        {
            _updateRequired = false;
        }

        public RevisionDetails()
        {
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Removes subscribers one delegate at a time so this object no longer references them.
        /// GetInvocationList returns a separate array, so removing handlers inside the loop does
        /// not disturb the iteration. With disposing false nothing happens.
        /// </summary>
        public void Dispose(bool disposing)
        {
            if (disposing && this.UpdateStateChanged != null)
            {
                foreach (var d in this.UpdateStateChanged.GetInvocationList().Cast<EventHandler>())
                {
                    this.UpdateStateChanged -= d;
                }
            }
        }

        /// <summary>
        /// Reads one child node by name and returns false for any name it does not handle, leaving
        /// that node to the caller. Values go straight to the backing fields, bypassing the
        /// setters, so a load leaves UpdateRequired and the event untouched. Name matching is exact
        /// and case-sensitive.
        /// </summary>
        public bool Import(MlReader reader, String NodeName)
        {
            // Text nodes that read as null become empty strings; Date goes through
            // ReadDateNodeValue with no such fallback.
            if (NodeName.Equals("PageOrParaNumber"))
                _pageOrParaNumber = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
            else if (NodeName.Equals("PageOrParaNumberLabel"))
                _pageOrParaNumberLabel = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
            else if (NodeName.Equals("Revision"))
                _revision = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
            else if (NodeName.Equals("RevisionLabel"))
                _revisionLabel = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
            else if (NodeName.Equals("Date"))
                _date = reader.ReadDateNodeValue(NodeName);
            else if (NodeName.Equals("DateLabel"))
                _dateLabel = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
            else if (NodeName.Equals("RequestNumber"))
                _requestNumber = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
            else if (NodeName.Equals("RequestNumberLabel"))
                _requestNumberLabel = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
            else if (NodeName.Equals("ReasonForChange"))
                _reasonForChange = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
            else if (NodeName.Equals("ReasonForChangeLabel"))
                _reasonForChangeLabel = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
            else if (NodeName.Equals("ChangeNumber"))
                _changeNumber = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
            else if (NodeName.Equals("ChangeNumberLabel"))
                _changeNumberLabel = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
            else
                return false;

            return true;
        }

        public void WriteXml(XmlWriter writer)
        {
            // Fields are written in this order under a single RevisionDetails element, the name
            // RevisionDetailsCollection.Import reads each entry by. The names must stay in step
            // with those Import accepts.
            writer.WriteStartElement("RevisionDetails");
            writer.WriteElementString("PageOrParaNumber", _pageOrParaNumber);
            writer.WriteElementString("PageOrParaNumberLabel", _pageOrParaNumberLabel);
            writer.WriteElementString("Revision", _revision);
            writer.WriteElementString("RevisionLabel", _revisionLabel);
            // Written on a 24-hour clock to whole seconds, so the text carries no fractional
            // seconds and no DateTime.Kind.
            writer.WriteElementString("Date", _date.ToString("yyyy-MM-dd HH:mm:ss"));
            writer.WriteElementString("DateLabel", _dateLabel);
            writer.WriteElementString("RequestNumber", _requestNumber);
            writer.WriteElementString("RequestNumberLabel", _requestNumberLabel);
            writer.WriteElementString("ReasonForChange", _reasonForChange);
            writer.WriteElementString("ReasonForChangeLabel", _reasonForChangeLabel);
            writer.WriteElementString("ChangeNumber", _changeNumber);
            writer.WriteElementString("ChangeNumberLabel", _changeNumberLabel);
            writer.WriteEndElement();
        }
    }
}
