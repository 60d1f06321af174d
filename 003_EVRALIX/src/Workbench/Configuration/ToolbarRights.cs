/*
 * Toolbar right codes 3001 to 3021 as a ushort enum, covering buttons and menu items named in the
 * display texts. All 21 members have DefaultBooleanValue false and DefaultAdminValue true, and
 * they differ only in the IsWorkbench5 and IsWorkbench4 flags. Nine members are true for both
 * flags, nine only for IsWorkbench5 and three only for IsWorkbench4. No member is false for both.
 */
using EVRALIX.Enums;

namespace EVRALIX.Workbench.Configuration
{
    /// <summary>
    /// The thousands digit, 3, matches Toolbar's position in RightsType. Codes are explicit, so
    /// member order does not change them.
    /// </summary>
    public enum ToolbarRights : ushort
    {
        [DisplayValue("Show view display state button in diagnostic toolbar.")]
        [DefaultBooleanValue(false)]
        [DefaultAdminValue(true)]
        [IsWorkbench5(true)]
        [IsWorkbench4(true)]
        ViewStateButton = 3001,

        /// <summary>
        /// One of the three IsWorkbench4-only members, along with MonitorControlButton and
        /// SuspectedConnectionsMenuItem.
        /// </summary>
        [DisplayValue("Show guided troubleshooting menu item in diagnostic toolbar.")]
        [DefaultBooleanValue(false)]
        [DefaultAdminValue(true)]
        [IsWorkbench5(false)]
        [IsWorkbench4(true)]
        GuidedTroubleshootingButton = 3002,

        [DisplayValue("Show start monitor button in diagnostic toolbar.")]
        [DefaultBooleanValue(false)]
        [DefaultAdminValue(true)]
        [IsWorkbench5(true)]
        [IsWorkbench4(true)]
        StartMonitorButton = 3003,

        /// <summary>
        /// IsWorkbench4-only, while the monitor menu options that follow, 3005 to 3007, are true
        /// for both flags.
        /// </summary>
        [DisplayValue("Show monitor control button/menu in diagnostic toolbar.")]
        [DefaultBooleanValue(false)]
        [DefaultAdminValue(true)]
        [IsWorkbench5(false)]
        [IsWorkbench4(true)]
        MonitorControlButton = 3004,

        [DisplayValue("Show open monitor control option in monitor control menu.")]
        [DefaultBooleanValue(false)]
        [DefaultAdminValue(true)]
        [IsWorkbench5(true)]
        [IsWorkbench4(true)]
        OpenMonitorControlMenuOption = 3005,

        [DisplayValue("Show open last test results option in monitor control menu.")]
        [DefaultBooleanValue(false)]
        [DefaultAdminValue(true)]
        [IsWorkbench5(true)]
        [IsWorkbench4(true)]
        LastTestResultsMenuOption = 3006,

        [DisplayValue("Show browse test results option in monitor control menu.")]
        [DefaultBooleanValue(false)]
        [DefaultAdminValue(true)]
        [IsWorkbench5(true)]
        [IsWorkbench4(true)]
        MonitorBrowseTestResults = 3007,

        [DisplayValue("Show test results button in diagnostic toolbar.")]
        [DefaultBooleanValue(false)]
        [DefaultAdminValue(true)]
        [IsWorkbench5(true)]
        [IsWorkbench4(true)]
        TestResultsButton = 3008,

        [DisplayValue("Show panel layout button in diagnostic toolbar.")]
        [DefaultBooleanValue(false)]
        [DefaultAdminValue(true)]
        [IsWorkbench5(true)]
        [IsWorkbench4(true)]
        PanelLayoutButton = 3009,

        /// <summary>
        /// Codes 3010 to 3014 begin the IsWorkbench5-only group, which continues at 3016, 3017,
        /// 3019 and 3021. Codes 3015 and 3018 between them are true for both flags.
        /// </summary>
        [DisplayValue("Show documents list menu item in reports menu.")]
        [DefaultBooleanValue(false)]
        [DefaultAdminValue(true)]
        [IsWorkbench5(true)]
        [IsWorkbench4(false)]
        DocumentsListMenuItem = 3010,

        [DisplayValue("Show properties menu item in reports menu.")]
        [DefaultBooleanValue(false)]
        [DefaultAdminValue(true)]
        [IsWorkbench5(true)]
        [IsWorkbench4(false)]
        PropertiesMenuItem = 3011,

        [DisplayValue("Show action log menu menu item.")]
        [DefaultBooleanValue(false)]
        [DefaultAdminValue(true)]
        [IsWorkbench5(true)]
        [IsWorkbench4(false)]
        ActionLogMenuItem = 3012,

        [DisplayValue("Show troubleshooting ticket button in diagnostic toolbar.")]
        [DefaultBooleanValue(false)]
        [DefaultAdminValue(true)]
        [IsWorkbench5(true)]
        [IsWorkbench4(false)]
        TroubleshootingTicketButton = 3013,

        [DisplayValue("Show resoultion history menu item in diagnostic toolbar.")]
        [DefaultBooleanValue(false)]
        [DefaultAdminValue(true)]
        [IsWorkbench5(true)]
        [IsWorkbench4(false)]
        ResolutionHistoryMenuItem = 3014,

        /// <summary>
        /// True for both flags, although its neighbours 3014 and 3016 are IsWorkbench5-only.
        /// </summary>
        [DisplayValue("Show color legend button in diagnostic toolbar.")]
        [DefaultBooleanValue(false)]
        [DefaultAdminValue(true)]
        [IsWorkbench5(true)]
        [IsWorkbench4(true)]
        ColorLegendButton = 3015,

        [DisplayValue("Show diagnostic flow diagram menu item.")]
        [DefaultBooleanValue(false)]
        [DefaultAdminValue(true)]
        [IsWorkbench5(true)]
        [IsWorkbench4(false)]
        DiagnosticFlowDiagramMenuItem = 3016,

        [DisplayValue("Show isolation sequence for test results menu item.")]
        [DefaultBooleanValue(false)]
        [DefaultAdminValue(true)]
        [IsWorkbench5(true)]
        [IsWorkbench4(false)]
        IsolationSequenceMenuItem = 3017,

        /// <summary>
        /// Also true for both flags; like MonitorBrowseTestResults at 3007, its display text names
        /// a browse option.
        /// </summary>
        [DisplayValue("Show browse for test results for test results menu item.")]
        [DefaultBooleanValue(false)]
        [DefaultAdminValue(true)]
        [IsWorkbench5(true)]
        [IsWorkbench4(true)]
        TestResultsBrowser = 3018,

        [DisplayValue("Show suspect list button in diagnostic toolbar.")]
        [DefaultBooleanValue(false)]
        [DefaultAdminValue(true)]
        [IsWorkbench5(true)]
        [IsWorkbench4(false)]
        SuspectListButton = 3019,

        /// <summary>
        /// The only IsWorkbench4-only member above 3004, placed right after the IsWorkbench5-only
        /// suspect list button.
        /// </summary>
        [DisplayValue("Show suspected connections menu item in suspect list dropdown menu.")]
        [DefaultBooleanValue(false)]
        [DefaultAdminValue(true)]
        [IsWorkbench5(false)]
        [IsWorkbench4(true)]
        SuspectedConnectionsMenuItem = 3020,

        /// <summary>
        /// Same name and display text as MenuRights.TestExecutiveSimulator, but the code here is
        /// 3021 and the code there is 2013, so the two never compare equal as codes.
        /// </summary>
        [DisplayValue("Show user menu option to open test executive simulator.")]
        [DefaultBooleanValue(false)]
        [DefaultAdminValue(true)]
        [IsWorkbench5(true)]
        [IsWorkbench4(false)]
        TestExecutiveSimulator = 3021,
    }
}
