/*
 * View right codes 4001 to 4018 as a ushort enum, each with display text, two defaults and
 * workbench flags. All 17 members have DefaultAdminValue true and IsWorkbench5 true.
 * DefaultBooleanValue is false for codes 4001 to 4011 and true for the zoom, fit, rotate and gray
 * scale members from 4012 to 4018.
 */
using EVRALIX.Enums;

namespace EVRALIX.Workbench.Configuration
{
    /// <summary>
    /// No member has code 4009, so 4008 is followed by 4010, and the member count of 17 is one less
    /// than the span of 18 codes.
    /// </summary>
    public enum ViewRights : ushort
    {
        /// <summary>
        /// The undock and close rights, 4001 and 4002, parallel PanelRights 5001 and 5002 for
        /// panels.
        /// </summary>
        [DisplayValue("Allow users to undock views.")]
        [DefaultBooleanValue(false)]
        [DefaultAdminValue(true)]
        [IsWorkbench5(true)]
        [IsWorkbench4(true)]
        AllowUsersToUndockViews = 4001,

        [DisplayValue("Allow users to close views.")]
        [DefaultBooleanValue(false)]
        [DefaultAdminValue(true)]
        [IsWorkbench5(true)]
        [IsWorkbench4(true)]
        AllowUsersToCloseViews = 4002,

        [DisplayValue("Show alternative views.")]
        [DefaultBooleanValue(false)]
        [DefaultAdminValue(true)]
        [IsWorkbench5(true)]
        [IsWorkbench4(true)]
        AllowAlternativeViews = 4003,

        [DisplayValue("Allow user to change views.")]
        [DefaultBooleanValue(false)]
        [DefaultAdminValue(true)]
        [IsWorkbench5(true)]
        [IsWorkbench4(true)]
        AllowChangeViews = 4004,

        /// <summary>
        /// The only member here with no IsWorkbench4 attribute; it carries IsWorkbench5 alone.
        /// </summary>
        [DisplayValue("Allow user to change default view for view window.")]
        [DefaultBooleanValue(false)]
        [DefaultAdminValue(true)]
        [IsWorkbench5(true)]
        AllowChangeDefaultView = 4005,

        [DisplayValue("Allow user to open view in new window.")]
        [DefaultBooleanValue(false)]
        [DefaultAdminValue(true)]
        [IsWorkbench5(true)]
        [IsWorkbench4(true)]
        AllowOpenViewInNewWindow = 4006,

        /// <summary>
        /// Showing alternative views (4003) and changing their list type (4007) are separate codes.
        /// </summary>
        [DisplayValue("Allow user to change alternative views list type.")]
        [DefaultBooleanValue(false)]
        [DefaultAdminValue(true)]
        [IsWorkbench5(true)]
        [IsWorkbench4(true)]
        AllowChangeAlternativeViewListType = 4007,

        [DisplayValue("Show tool tips button.")]
        [DefaultBooleanValue(false)]
        [DefaultAdminValue(true)]
        [IsWorkbench5(true)]
        [IsWorkbench4(true)]
        ShowToolTipsButton = 4008,

        [DisplayValue("Show item search.")]
        [DefaultBooleanValue(false)]
        [DefaultAdminValue(true)]
        [IsWorkbench5(true)]
        [IsWorkbench4(true)]
        ShowSearch = 4010,

        /// <summary>
        /// The last member with DefaultBooleanValue false; from 4012 on, both defaults are true.
        /// </summary>
        [DisplayValue("Show full screen button.")]
        [DefaultBooleanValue(false)]
        [DefaultAdminValue(true)]
        [IsWorkbench5(true)]
        [IsWorkbench4(true)]
        ShowFullScreenButton = 4011,

        /// <summary>
        /// The first of seven members, 4012 to 4018, whose DefaultBooleanValue is true, matching
        /// their DefaultAdminValue.
        /// </summary>
        [DisplayValue("Show zoom in/out buttons.")]
        [DefaultBooleanValue(true)]
        [DefaultAdminValue(true)]
        [IsWorkbench5(true)]
        [IsWorkbench4(true)]
        ShowZoomInOutButtons = 4012,

        [DisplayValue("Show zoom to fit width button.")]
        [DefaultBooleanValue(true)]
        [DefaultAdminValue(true)]
        [IsWorkbench5(true)]
        [IsWorkbench4(true)]
        ShowFitWidthButton = 4013,

        [DisplayValue("Show zoom to fit page button.")]
        [DefaultBooleanValue(true)]
        [DefaultAdminValue(true)]
        [IsWorkbench5(true)]
        [IsWorkbench4(true)]
        ShowFitPageButton = 4014,

        [DisplayValue("Show zoom menu.")]
        [DefaultBooleanValue(true)]
        [DefaultAdminValue(true)]
        [IsWorkbench5(true)]
        [IsWorkbench4(true)]
        ShowZoomMenu = 4015,

        [DisplayValue("Show zoom percent textbox.")]
        [DefaultBooleanValue(true)]
        [DefaultAdminValue(true)]
        [IsWorkbench5(true)]
        [IsWorkbench4(true)]
        ShowZoomPctTextBox = 4016,

        [DisplayValue("Show rotate view button.")]
        [DefaultBooleanValue(true)]
        [DefaultAdminValue(true)]
        [IsWorkbench5(true)]
        [IsWorkbench4(true)]
        ShowRotateViewButtons = 4017,

        /// <summary>
        /// This is the highest view code, so the next free code after it is 4019; 4009 is also
        /// unassigned.
        /// </summary>
        [DisplayValue("Show gray scale button.")]
        [DefaultBooleanValue(true)]
        [DefaultAdminValue(true)]
        [IsWorkbench5(true)]
        [IsWorkbench4(true)]
        SHowGrayScaleButton = 4018,
    }
}
