using EVRALIX.Enums;

namespace EVRALIX.Project.Banners
{
    /// <summary>
    /// Identifies the scaling of the image to select.
    /// </summary>
    public enum ImageScaling : byte
    {
        /// <summary>
        /// None is 0 and is the default. The two scaling modes keep the aspect ratio and fit to a
        /// set height, and ZoomToFit also crops.
        /// </summary>
        [StringValue("None")]
        [Description("None")]
        None,

        /// <summary> Scale the image keeping its aspect ratio to the specified height. </summary>
        [StringValue("ScaleToFit")]
        [Description("Scale To Fit")]
        ScaleToFit,

        /// <summary> Scale and crop the image keeping its aspect ratio to the specified height. </summary>
        [StringValue("ZoomToFit")]
        [Description("Zoom To Fit")]
        ZoomToFit
    }
}
