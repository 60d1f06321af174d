/*
 * Holds the descriptive fields of the unit under test (model, version, unit ID, location, comment)
 * and moves them between three forms: XML through Import and WriteXml, a versioned binary stream
 * through Read and Write, and report rows through ToReportArray and ToReportRecordArray. Beyond
 * storage, the only behaviour is UnitIDChanged, which the UnitID setter raises when the value
 * changes. Import and Clone write the backing field directly, so they never raise that event. Read
 * goes through the property, so it can raise the event. Both report methods emit rows in one fixed
 * order and skip any header that is missing or hidden.
 */
namespace EVRALIX.Workbench.Session
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Xml;

    using EVRALIX.Project;
    using EVRALIX.Project.Tests.Results;
    using EVRALIX.Reports;
    using EVRALIX.Serialization;
    using EVRALIX.Workbench.Reports;
    using EVRALIX.Workbench.Session.Report;
    using EVRALIX.Xml;

    /// <summary>
    /// Stores information about the system
    /// </summary>
    public class SystemInfo : IXmlReader, IDSISerializer
    {
        /// <summary>
        /// File version
        /// </summary>
        private static readonly short FILEVER = 100;

        /// <summary>
        /// Backing field for UnitID; writing it directly skips the change notification.
        /// </summary>
        private string _unitID = string.Empty;

        /// <summary>
        /// Event handler for unit id changed
        /// </summary>
        public event EventHandler UnitIDChanged;

        /// <summary>
        /// Raises the unit id changed event
        /// </summary>
        protected virtual void OnUnitIDChanged(EventArgs e)
        {
            this.UnitIDChanged?.Invoke(this, e);
        }

        /// <summary>
        /// Gets or sets system model
        /// </summary>
        public string Model { get; set; } = string.Empty;

        /// <summary>
        /// Gets or sets system version
        /// </summary>
        public string Version { get; set; } = string.Empty;

        /// <summary>
        /// Gets or sets the unit id
        /// </summary>
        public string UnitID
        {
            get => this._unitID;
            set
            {
                // Uses string equality, so assigning an equal string raises nothing; only a real
                // change reaches OnUnitIDChanged.
                if (this._unitID == value)
                {
                    return;
                }

                this._unitID = value;
                // Raised after the field is updated, so handlers read the new value.
                this.OnUnitIDChanged(EventArgs.Empty);
            }
        }

        /// <summary>
        /// Gets or sets the system location
        /// </summary>
        public string Location { get; set; } = string.Empty;

        /// <summary>
        /// Gets or sets the system comments
        /// </summary>
        public string Comment { get; set; } = string.Empty;

        /// <summary>
        /// Creates a clone of this system info
        /// </summary>
        public SystemInfo Clone()
        {
            // Copies _unitID through the field, so building the clone raises no UnitIDChanged, and
            // handlers subscribed to this instance are not carried over to the copy.
            return new SystemInfo
                       {
                           Model = this.Model,
                           Version = this.Version,
                           _unitID = this._unitID,
                           Location = this.Location,
                           Comment = this.Comment,
                       };
        }

        /// <summary>
        /// Imports a node with a matching name
        /// </summary>
        public bool Import(MlReader reader, string NodeName)
        {
            // Names are compared case-sensitively, and a missing text value becomes an empty
            // string for every field.
            if (NodeName.Equals("Model"))
            {
                this.Model = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
            }
            else if (NodeName.Equals("Version"))
            {
                this.Version = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
            }
            else if (NodeName.Equals("UnitID"))
            {
                // Assigned to the field rather than the property, so loading from XML does not
                // raise UnitIDChanged.
                this._unitID = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
            }
            else if (NodeName.Equals("Location"))
            {
                this.Location = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
            }
            else if (NodeName.Equals("Comment"))
            {
                this.Comment = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
            }
            else
            {
                // Unknown names return false, leaving the node for the caller to handle.
                return false;
            }

            return true;
        }

        /// <summary>
        /// Write system info to xml
        /// </summary>
        public void WriteXml(XmlWriter writer)
        {
            // The element names match the ones Import checks, so output written here reads back
            // field for field.
            writer.WriteStartElement("SystemInfo");

            writer.WriteElementString("Model", this.Model);
            writer.WriteElementString("Version", this.Version);
            writer.WriteElementString("UnitID", this._unitID);
            writer.WriteElementString("Location", this.Location);
            writer.WriteElementString("Comment", this.Comment);

            writer.WriteEndElement();
        }

        /// <summary>
        /// Gets the system info as a report array of report records
        /// </summary>
        public ReportRecord[] ToReportArray(SessionReportOptions options, TestResultsCollection results)
        {
            List<ReportRecord> list = [];

            // When DisplayUUT is off the result is an empty array, whatever the individual headers
            // say.
            if (options.GeneralOptions.DisplayUUT)
            {
                // A header adds a row only if it exists in options.Headers and its Display flag is
                // set, and rows keep the order model, version, unit ID, location, comment; for
                // example, with only UUTModel and UUTComment displayed the array holds two
                // records, model first.
                SessionHeaderOption model = options.Headers.FindHeaderByName("UUTModel");
                if (model != null && model.Display)
                {
                    list.Add(results.GetReportRecord(model, "Part Number", this.Model));
                }

                SessionHeaderOption version = options.Headers.FindHeaderByName("UUTVersion");
                if (version != null && version.Display)
                {
                    list.Add(results.GetReportRecord(version, "Version", this.Version));
                }

                SessionHeaderOption unitID = options.Headers.FindHeaderByName("UUTUnitID");
                if (unitID != null && unitID.Display)
                {
                    list.Add(results.GetReportRecord(unitID, "Unit ID", this.UnitID));
                }

                SessionHeaderOption location = options.Headers.FindHeaderByName("UUTLocation");
                if (location != null && location.Display)
                {
                    list.Add(results.GetReportRecord(location, "Location", this.Location));
                }

                SessionHeaderOption comment = options.Headers.FindHeaderByName("UUTComment");
                if (comment != null && comment.Display)
                {
                    list.Add(results.GetReportRecord(comment, "Comment", this.Comment));
                }
            }

            return list.ToArray();
        }

        /// <summary>
        /// Returns the session's system info as a ListRecord array in order to simplify report generation
        /// and selectively override specific fields of the session header
        /// </summary>
        public ListRecord[] ToReportRecordArray(SessionReportOptions options, TestResultsCollection results)
        {
            // Unlike ToReportArray, this ignores GeneralOptions.DisplayUUT and filters only by
            // each header's own Display flag, in the same fixed row order.
            List<ListRecord> list = [];

            SessionHeaderOption model = options.Headers.FindHeaderByName("UUTModel");
            if (model != null && model.Display)
            {
                list.Add(results.GetListRecord(model, "Part Number", this.Model));
            }

            SessionHeaderOption version = options.Headers.FindHeaderByName("UUTVersion");
            if (version != null && version.Display)
            {
                list.Add(results.GetListRecord(version, "Version", this.Version));
            }

            SessionHeaderOption unitID = options.Headers.FindHeaderByName("UUTUnitID");
            if (unitID != null && unitID.Display)
            {
                list.Add(results.GetListRecord(unitID, "Unit ID", this.UnitID));
            }

            SessionHeaderOption location = options.Headers.FindHeaderByName("UUTLocation");
            if (location != null && location.Display)
            {
                list.Add(results.GetListRecord(location, "Location", this.Location));
            }

            SessionHeaderOption comment = options.Headers.FindHeaderByName("UUTComment");
            if (comment != null && comment.Display)
            {
                list.Add(results.GetListRecord(comment, "Comment", this.Comment));
            }

            return list.ToArray();
        }

        /// <summary>
        /// Reads the data into memory
        /// </summary>
        public void Read(ProjectReader reader)
        {
            // The version short written by Write is read and discarded; the strings then follow in
            // the same order Write used.
            _ = reader.ReadInt16();

            this.Model = reader.ReadString();
            this.Version = reader.ReadString();
            // Set through the property, so a unit ID that differs from the current one raises
            // UnitIDChanged during the read.
            this.UnitID = reader.ReadString();
            this.Location = reader.ReadString();
            this.Comment = reader.ReadString();
        }

        /// <summary>
        /// Writes the data to the file
        /// </summary>
        public int Write(ProjectWriter writer)
        {
            // The version goes first as an Int16, two bytes, which Read skips.
            writer.Write(FILEVER);

            int bytes = writer.WriteString(this.Model);
            bytes += writer.WriteString(this.Version);
            bytes += writer.WriteString(this.UnitID);
            bytes += writer.WriteString(this.Location);
            bytes += writer.WriteString(this.Comment);

            // Adds the two version bytes to the summed string byte counts; for example, strings
            // totalling 40 bytes give 42.
            return 2 + bytes;
        }
    }
}
