/*
 * Names eight kinds of script item, implicitly numbered 0 through 7 in declaration order.
 */
namespace EVRALIX.DataConverters.MSWordReports.DataFields
{
    public enum ScriptItemType
    {
        HeaderTemplate,
        FooterTemplate,
        DocumentTemplate,
        Margins,
        Orientation,
        PageSize,
        Columns,
        Break
    }
}
