using EVRALIX.Enums;

namespace EVRALIX.Workbench.Defaults
{
    /// <summary>
    /// ExplicitlyDefined is the zero value and therefore the default. Its StringValue "Explicitly"
    /// differs from its name, so matching on that string must use the attribute.
    /// </summary>
    public enum ParameterBehaviorSource
    {
        /// <summary>
        /// Explicitly defined.
        /// </summary>
        [DisplayValue("Explicitly Defined")]
        [StringValue("Explicitly")]
        ExplicitlyDefined,
        /// <summary>
        /// Defined by attribute.
        /// </summary>
        [DisplayValue("Defined By Attribute")]
        [StringValue("Attribute")]
        DefinedByAttribute
    }
}
