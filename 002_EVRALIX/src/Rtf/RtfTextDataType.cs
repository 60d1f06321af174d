/*
 * Internal kinds of RTF text content: plain text, hyperlink or raw.
 */
namespace EVRALIX.Rtf;

enum RtfTextDataType
{
    Text,
    HyperLink,
    Raw
}
