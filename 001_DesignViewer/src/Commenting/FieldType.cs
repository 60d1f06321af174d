using EVRALIX.Enums;

namespace DesignViewer.Commenting
{
    /// <summary>
    /// What a proposed value changes; written as the "field_type" attribute of a proposed value.
    /// </summary>
    public enum FieldType
    {
        Unknown = 0,

        /// <summary>A property of the entity, named by its field tag.</summary>
        [StringValue("property")]
        Property = 1,

        /// <summary>An attribute of the entity, named by its attribute name.</summary>
        [StringValue("attribute")]
        Attribute = 2,

        /// <summary>A comma-separated list of IDs, written as eXpressIDs.</summary>
        [StringValue("id_list")]
        IDList = 3,
    }
}
