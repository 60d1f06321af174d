/*
 * Lists where a report data field takes its content from: design values, a Word template, a
 * formatted text field or an explicit definition, with Unknown as the zero value.
 */
using EVRALIX.Enums;

namespace EVRALIX.DataConverters.MSWordReports.Enums
{

    /// <summary>
    /// Values are written out, and Unknown = 0 is what default(DataFieldSource) gives.
    /// </summary>
    public enum DataFieldSource
    {
        [StringValue("Unknown")]
        [DisplayValue("Unknown")]
        Unknown = 0,
        [StringValue("DesignDataField")]
        [DisplayValue("The data field is from the design values.")]
        DesignDataField = 1,
        [StringValue("TemplateField")]
        [DisplayValue("The data field is a MS Word document to format design data.")]
        TemplateField = 2,    // Data field is a DataFieldTemplate.
        [StringValue("FormattedTextField")]
        [DisplayValue("The data field is a formatted text field to format design data.")]
        FormattedTextField = 3,
        [StringValue("Explicit")]
        [DisplayValue("The data field is explicitly defined.")]
        Explicit = 4,           // Data field is explicitly defined (hard-coded).
    }
}
