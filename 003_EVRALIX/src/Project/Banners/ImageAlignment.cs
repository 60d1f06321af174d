using EVRALIX.Enums;

namespace EVRALIX.Project.Banners
{
    /// <summary>
    /// Identifies the alignment of the image relative to the text.
    /// </summary>
    public enum ImageAlignment : byte
    {
        /// <summary> The image is to the left of the text. </summary>
        [StringValue("ImageBeforeText")]
        [Description("Image Before Text")]
        ImageBeforeText,

        /// <summary> The image is to the right of the text. </summary>
        [StringValue("TextBeforeImage")]
        [Description("Text Before Image")]
        TextBeforeImage
    }
}
