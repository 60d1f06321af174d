/*
 * Numbers the kinds of entity a template data field can format, from Unknown at 0 through 16, each
 * member tagged with a StringValue key and a DisplayValue label. Values are written out and
 * consecutive, with no gaps between 0 and 16.
 */
using EVRALIX.Enums;


namespace EVRALIX.DataConverters.MSWordReports.Enums
{
    /// <summary>
    /// Template type for the data field.
    /// </summary>
    public enum TemplateType
    {
        [StringValue("Unknown")]
        [DisplayValue("Unknown")]
        Unknown = 0,
        /// <summary>
        /// Entity templates run 1 to 10: items, functions, failure modes, nets, ports, repair item
        /// groups, fault groups, maintenance actions, tests and test groups.
        /// </summary>
        [StringValue("ItemTemplate")]
        [DisplayValue("The data field is a MS Word document to format an item.")]
        ItemTemplate = 1,

        [StringValue("FunctionTemplate")]
        [DisplayValue("The data field is a MS Word document to format a function.")]
        FunctionTemplate = 2,

        [StringValue("FailureModeTemplate")]
        [DisplayValue("The data field is a MS Word document to format a failure mode.")]
        FailureModeTemplate = 3,

        [StringValue("NetTemplate")]
        [DisplayValue("The data field is a MS Word document to format a net.")]
        NetTemplate = 4,

        [StringValue("PortTemplate")]
        [DisplayValue("The data field is a MS Word document to format a port.")]
        PortTemplate = 5,

        [StringValue("RepairItemGroupTemplate")]
        [DisplayValue("The data field is a MS Word document to format a repair item group.")]
        RepairItemGroupTemplate = 6,

        [StringValue("FaultGroupTemplate")]
        [DisplayValue("The data field is a MS Word document to format a root failure group.")]
        FaultGroupTemplate = 7,

        [StringValue("MaintenenanceActionTemplate")]
        [DisplayValue("The data field is a MS Word document to format a maintenance action.")]
        MaintenenanceActionTemplate = 8,

        [StringValue("TestTemplate")]
        [DisplayValue("The data field is a MS Word document to format a test.")]
        TestTemplate = 9,

        [StringValue("TestGroupTemplate")]
        [DisplayValue("The data field is a MS Word document to format a test group.")]
        TestGroupTemplate = 10,

        /// <summary>
        /// Step templates take 11 and 12, between the entity templates and the view templates.
        /// </summary>
        [StringValue("DetectionStepsTemplate")]
        [DisplayValue("The data field is a MS Word document to format all detection steps.")]
        DetectionStepsTemplate = 11,

        [StringValue("DetectionStepsTemplate")]
        [DisplayValue("The data field is a MS Word document to format all detection steps.")]
        IsolationStepsTemplate = 12,

        /// <summary>
        /// The StringValue keys for 13 and 14 are the singular DesignViewTemplate and
        /// ImageViewTemplate, not the plural member names.
        /// </summary>
        [StringValue("DesignViewTemplate")]
        [DisplayValue("The data field is a MS Word document to format a design view.")]
        DesignViewsTemplate = 13,

        [StringValue("ImageViewTemplate")]
        [DisplayValue("The data field is a MS Word document to format an image view.")]
        ImageViewsTemplate = 14,

        /// <summary>
        /// Reference image and reference document templates close the list at 15 and 16.
        /// </summary>
        [StringValue("ReferenceImageTemplate")]
        [DisplayValue("The data field is a MS Word document to format a reference image.")]
        ReferenceImageTemplate = 15,

        [StringValue("ReferenceDocumentTemplate")]
        [DisplayValue("The data field is a MS Word document to format a reference document.")]
        ReferenceDocumentTemplate = 16        
    }
}
