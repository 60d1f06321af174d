using EVRALIX.Enums;

namespace EVRALIX.Project.Design
{
    /// <summary>
    /// Enum identifying how the classification is defined.
    /// </summary>
    public enum ClassificationDefinedBy
    {
        /// <summary>
        /// Indicates the classification is explicitly defined in the ClassificationMetric. 
        /// </summary>
        [DisplayValue("Explicitly Defined")]
        [StringValue("ExplicitlyDefined")]
        ExplicitlyDefined,

        /// <summary>
        /// Indicates the classification is defined by the value of an attribute. 
        /// </summary>
        [DisplayValue("Defined By Attribute")]
        [StringValue("DefinedByAttribute")]
        DefinedByAttribute
    }
}
