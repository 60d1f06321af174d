/*
 * Picture formats, each mapped by its RtfControlWord attribute, e.g. Png to pngblip.
 */
namespace EVRALIX.Rtf;

[RtfEnumAsControlWord(RtfEnumConversion.UseAttribute)]
public enum RtfImageFormat
{
    [RtfControlWord("pngblip")]
    Png,

    [RtfControlWord("jpegblip")]
    Jpeg,

    [RtfControlWord("wmetafile8")]
    Wmf
}
