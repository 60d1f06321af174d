using System;
using System.Xml;
using EVRALIX.Project.Text;
using EVRALIX.Xml;

namespace EVRALIX.Workbench.Reports;

/// <summary>
/// Interface implemented by every class written by EVRALIX that can be saved into the XML document 
/// for a report type
/// </summary>
public interface IReportConfiguration : 
    IDisposable, IXmlReader, INameChanged
{
    #region Events

    /// <summary>
    /// Event handler getting called when the state of UpdateRequired changes
    /// </summary>
    event EventHandler UpdateStateChanged;

    #endregion

    #region Properties

    /// <summary>
    /// Gets and sets the ID that is preassigned to this report
    /// </summary>
    int ID { get; set; }

    /// <summary>
    /// Gets the report type for this report configuration
    /// </summary>
    ReportType ReportType { get; }

    /// <summary>
    /// Gets or sets a boolean value indicating whether this report
    /// is the default report type.
    /// </summary>
    bool IsDefault { get; set; }

    /// <summary>
    /// Gets or sets a boolean value that indicates whether an XML report is to
    /// be created after the session is finished or if one is to be created
    /// after each procedure run.
    /// </summary>
    bool SaveXmlReport { get; set; }

    /// <summary>
    /// Gets or sets a boolean value indicating whether the generated report
    /// should be displayed for the user to review in a new document reader.
    /// </summary>
    bool ViewReport { get; set; }

    /// <summary>
    /// Gets or sets the default storage location and file name for an XML
    /// report to be saved to, relative to the main workbench folder.
    /// </summary>
    string XmlReportLocation { get; set; }

    /// <summary>
    /// Gets or sets a boolean value indicating whether to save a copy of
    /// the report when it is generated, apart from viewing it.
    /// </summary>
    bool SaveReportDocument { get; set; }

    /// <summary>
    /// Gets or sets the report format to be generated
    /// </summary>
    ReportFormat ReportFormat { get; set; }

    /// <summary>
    /// Gets or sets the file format and location where the report will
    /// be saved when the SaveReportDocument property is true.
    /// </summary>
    string ReportDocumentLocation { get; set; }

    /// <summary>
    /// Gets or sets a boolean value indicating whether the configuration needs
    /// to be updated because some important property changed
    /// </summary>
    bool UpdateRequired { get; set; }

    #endregion

    #region Functions to implement

    /// <summary>
    /// Called internally when updating UpdateRequired to false to inform the send counterpart that is no
    /// longer required to be updated (in case it uses a counter).
    /// </summary>
    void ResetUpdateRequired();

    /// <summary>
    /// Called internally to dispose the object
    /// </summary>
    /// <param name="disposing"></param>
    void Dispose(
        bool disposing);

    /// <summary>
    /// Writes the XML document for the current report configuration
    /// </summary>
    /// <param name="writer"> XmlWriter object that is pointing at the beginning point
    /// of the report configuration. </param>
    void WriteXml(
      XmlWriter writer);

    #endregion
}
