/*
 * Byte enum naming an item's source: explicit text, a design attribute or an item attribute.
 */
namespace EVRALIX.Project.TRD
{
    public enum ItemSource : byte
    {
        ExplicitText,
        DesignAttribute,
        ItemAttribute,
    }
}
