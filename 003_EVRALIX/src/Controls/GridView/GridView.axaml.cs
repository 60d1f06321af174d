/*
 * Declares the enums and delegate types shared by the grid view code. GridContentsType lists kinds
 * of grid contents, each tagged with a DisplayValue text. GridDataType lists the kinds of cell
 * data, and GridViewType lists three view kinds. The two delegates fix callback signatures: one
 * takes a DynamicRow, a column name and a string value and returns nothing, and the other turns an
 * object into a string.
 */
using Avalonia;
using Avalonia.Controls;
using System;

namespace EVRALIX.Controls.GridView
{
    /// <summary>
    /// Members are numbered from None = 0 in declaration order, so inserting or reordering members
    /// shifts the numbers of all that follow. The attribute is written as Enums.DisplayValue
    /// because this file has no using for EVRALIX.Enums, and the name resolves through the
    /// enclosing EVRALIX namespace.
    /// </summary>
    public enum GridContentsType
    {
        [Enums.DisplayValue("None")]
        None,
        [Enums.DisplayValue("Objects")]
        Objects,
        [Enums.DisplayValue("IoObjects")]
        IoObjects,
        [Enums.DisplayValue("Ports")]
        Ports,
        [Enums.DisplayValue("Output Functions")]
        Functions,
        [Enums.DisplayValue("Failure Modes")]
        FailureModes,
        [Enums.DisplayValue("Nets")]
        Nets,
        [Enums.DisplayValue("Object States")]
        ObjectStates,
        [Enums.DisplayValue("Test Groups")]
        TestGroups,
        /// <summary>
        /// TestsDetails and Tests both carry the text Tests, so that text alone does not tell them
        /// apart.
        /// </summary>
        [Enums.DisplayValue("Tests")]
        TestsDetails,
        [Enums.DisplayValue("Tests")]
        Tests,
        [Enums.DisplayValue("Repair Item Fault Groups")]
        RepairItemFaultGroups,
        [Enums.DisplayValue("Root Failure Fault Groups")]
        RootFailureFaultGroups,
        [Enums.DisplayValue("View Categories")]
        ViewCategories,
        [Enums.DisplayValue("View Details")]
        ViewDetails,
        [Enums.DisplayValue("Overlay References")]
        OverlayReferences,
        [Enums.DisplayValue("View Panel Layouts")]
        ViewPanelLayouts,
        [Enums.DisplayValue("Document References")]
        DocumentReferences,
        [Enums.DisplayValue("Test Result References")]
        TestResultReferences,
        [Enums.DisplayValue("Report Configurations")]
        ReportConfigurations,
        [Enums.DisplayValue("Info Designs")]
        InfoDesigns,
        [Enums.DisplayValue("Dependency Matrix Converters")]
        DependencyMatrixConverters,
        [Enums.DisplayValue("Messages")]
        Messages,
        [Enums.DisplayValue("Message Sets")]
        MessageSets,
        /// <summary>
        /// MaintenanceProcedures carries the text Fault Groups, which does not follow its member
        /// name.
        /// </summary>
        [Enums.DisplayValue("Fault Groups")]
        MaintenanceProcedures,
        [Enums.DisplayValue("DASH Converter")]
        DASHConverter,
        [Enums.DisplayValue("RALNEREL Diagnostic Spreadsheet")]
        RALNERELDiagnosticSpreadsheet,
        [Enums.DisplayValue("Images")]
        ImagesFolder,
        [Enums.DisplayValue("Image")]
        Image,
        [Enums.DisplayValue("Application")]
        Application,
    }

    public enum GridDataType
    {
        String,
        Color,
        Enum,
		Boolean,
		Double,
        Integer,
        Time,
        Cost,
        Reliability,
        Point,
        Size,
        ViewType,
    }

    public enum GridViewType
    {
        Objects,
        Nets,
        Tests,
    }

    public delegate void SetCellValueToString(DynamicRow dynamic, string columnName, string value);
    public delegate string ToStringDelegate(object value);
}
