/*
 * Groups a TRD's two detail objects with a set of script strings and rolls the children's change
 * tracking up into one UpdateRequired flag. The constructor subscribes to each child's
 * UpdateStateChanged, and any such notification marks this object and raises its own event, so an
 * owner hears about nested edits. Import fills the existing child instances from XML, and WriteXml
 * writes both children inside one element.
 */
using EVRALIX.Xml;
using System;
using System.Linq;
using System.Xml;

namespace EVRALIX.Project.TRD
{
    public class TRDDefinition : IXmlReader, IXmlWrite, IDisposable
    {
        private bool _updateRequired = false;

        public bool UpdateRequired
        {
            get => _updateRequired;

            set
            {
                _updateRequired = value;
                OnUpdateStateChanged(EventArgs.Empty);
            }
        }

        public void ResetUpdateRequired()
        {
            _updateRequired = false;
        }

        public event EventHandler? UpdateStateChanged;

        private void OnUpdateStateChanged(EventArgs e)
        {
            UpdateStateChanged?.Invoke(this, e);
        }

        /// <summary>
        /// The script properties are plain auto-properties: setting them leaves UpdateRequired
        /// alone, and neither Import nor WriteXml here reads or writes them.
        /// </summary>
        public string TRDDocumentScript { get; set; } = string.Empty;

        public string CoverSheetScript { get; set; } = string.Empty;

        public string ApprovalSheetScript { get; set; } = string.Empty;

        public string RevisionSummarySheetScript { get; set; } = string.Empty;

        public string UUTDataSummarySheetScript { get; set; } = string.Empty;

        public string MinimumDataRequirementsScript { get; set; } = string.Empty;

        public string UUTDescriptiveInformationScript { get; set; } = string.Empty;

        public string TheoryOfOperationScript { get; set; } = string.Empty;

        public string OperatingInstructionsScript { get; set; } = string.Empty;

        public string UUUDrawingCoverSheetScript { get; set; } = string.Empty;

        /// <summary>
        /// Private setters keep these instances fixed, so the handlers attached in the constructor
        /// stay attached; Import fills them in place through ReadObjectData rather than replacing
        /// them.
        /// </summary>
        public TRDDetails TRDDetails { get; private set; } = new TRDDetails();
        public UUTDetails UUTDetails { get; private set; } = new UUTDetails();

        public TRDDefinition()
        {
            TRDDetails.UpdateStateChanged += Child_UpdateStateChanged;
            UUTDetails.UpdateStateChanged += Child_UpdateStateChanged;
        }

        /// <summary>
        /// Marks this object on any child notification, even a child assigning false to its own
        /// UpdateRequired, because child setters raise the event on every assignment.
        /// </summary>
        private void Child_UpdateStateChanged(object? sender, EventArgs e)
        {
            UpdateRequired = true;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Clears only this object's subscribers; the children, and their handlers pointing back at
        /// this object, are left as they are.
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

        public bool Import(MlReader reader, String NodeName)
        {
            if (NodeName.Equals("TRDDetails"))
                reader.ReadObjectData(TRDDetails, NodeName);
            else if (NodeName.Equals("UUTDetails"))
                reader.ReadObjectData(UUTDetails, NodeName);
            else
                return false;

            return true;
        }

        public void WriteXml(XmlWriter writer)
        {
            // The wrapper element is named TRDDetails, the same name as the child node Import
            // looks for.
            writer.WriteStartElement("TRDDetails");
            TRDDetails.WriteXml(writer);
            UUTDetails.WriteXml(writer);
            writer.WriteEndElement();
        }
    }
}
