using EVRALIX.Enums;

namespace EVRALIX.Project.Views
{
    /// <summary>
    /// The view shown first. Design (0) is the default.
    /// </summary>
    public enum DefaultViewType : byte
    {
        /// <summary>
        /// The design view is shown.
        /// </summary>
        [StringValue("Design")]
        Design = 0,

        /// <summary>
        /// The attachment view is shown.
        /// </summary>
        [StringValue("Attachment")]
        Attachment = 1,

        /// <summary>
        /// The panel view is shown.
        /// </summary>
        [StringValue("PanelView")]
        PanelView = 2,
    }
}
