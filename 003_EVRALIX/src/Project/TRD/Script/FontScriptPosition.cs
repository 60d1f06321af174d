/*
 * Byte enum for text baseline position; Normal is 0, the default.
 */
namespace EVRALIX.Project.TRD.Script
{
    public enum FontScriptPosition : byte 
    {
        Normal,
        Superscript,
        Subscript
    }
}
