/*
 * Defines menu right codes 2000 to 2022 as a ushort enum, one per menu or menu option named in the
 * display texts. Each member carries three attributes from EVRALIX.Enums: a DisplayValue text, a
 * DefaultBooleanValue and a DefaultAdminValue. Unlike the project, toolbar and view rights, no
 * member here carries IsWorkbench4 or IsWorkbench5.
 */
using EVRALIX.Enums;

namespace EVRALIX.Workbench.Configuration
{
    /// <summary>
    /// Codes are explicit and contiguous, so reordering members leaves each code unchanged. The
    /// thousands digit, 2, matches Menu's position in RightsType, just as the Project, Toolbar,
    /// View and Panel right codes match theirs.
    /// </summary>
    public enum MenuRights : ushort
    {
        /// <summary>
        /// This is the only member whose DefaultBooleanValue is true; every member, this one
        /// included, has DefaultAdminValue true.
        /// </summary>
        [DisplayValue("Show main menu.")]
        [DefaultBooleanValue(true)]
        [DefaultAdminValue(true)]
        MainMenuDisplay = 2000,

        /// <summary>
        /// This member and StandardToolbarSelection each sit one code above the Display member they
        /// switch: 2001 after 2000, and 2004 after 2003.
        /// </summary>
        [DisplayValue("Show user menu option to turn main menu on/off.")]
        [DefaultBooleanValue(false)]
        [DefaultAdminValue(true)]
        MainMenuSelection = 2001,

        [DisplayValue("Show main menu as right click menu.")]
        [DefaultBooleanValue(false)]
        [DefaultAdminValue(true)]
        RightClickMenuDisplay = 2002,

        [DisplayValue("Show standard toolbar")]
        [DefaultBooleanValue(false)]
        [DefaultAdminValue(true)]
        StandardToolbarDisplay = 2003,

        [DisplayValue("Show user menu option to turn standard toolbar on/off")]
        [DefaultBooleanValue(false)]
        [DefaultAdminValue(true)]
        StandardToolbarSelection = 2004,

        [DisplayValue("Show user menu option to open documents lists.")]
        [DefaultBooleanValue(false)]
        [DefaultAdminValue(true)]
        DocumentsList = 2005,

        [DisplayValue("Show user menu option to open/close guided troubleshooting.")]
        [DefaultBooleanValue(false)]
        [DefaultAdminValue(true)]
        GuidedTroubleshooting = 2006,

        [DisplayValue("Show user menu option to open/close isolation sequence.")]
        [DefaultBooleanValue(false)]
        [DefaultAdminValue(true)]
        IsolationSequence = 2007,

        [DisplayValue("Show user menu option to open/close suspect list.")]
        [DefaultBooleanValue(false)]
        [DefaultAdminValue(true)]
        SuspectList = 2008,

        [DisplayValue("Show user menu option to open/close manual test entry dialog.")]
        [DefaultBooleanValue(false)]
        [DefaultAdminValue(true)]
        TestResults = 2009,

        [DisplayValue("Show user menu option to open/close properties panel.")]
        [DefaultBooleanValue(false)]
        [DefaultAdminValue(true)]
        Properties = 2010,

        [DisplayValue("Show user menu option to open/close diagnostic flow diagram.")]
        [DefaultBooleanValue(false)]
        [DefaultAdminValue(true)]
        DiagnosticFlowDiagram = 2011,

        /// <summary>
        /// ToolsMenu and, later, ReportsMenu cover whole menus, while most of the members around
        /// them cover single menu options.
        /// </summary>
        [DisplayValue("Show tools menu.")]
        [DefaultBooleanValue(false)]
        [DefaultAdminValue(true)]
        ToolsMenu = 2012,

        /// <summary>
        /// Shares its name and display text with ToolbarRights.TestExecutiveSimulator, but the two
        /// belong to separate enum types with codes 2013 and 3021.
        /// </summary>
        [DisplayValue("Show user menu option to open test executive simulator.")]
        [DefaultBooleanValue(false)]
        [DefaultAdminValue(true)]
        TestExecutiveSimulator = 2013,

        [DisplayValue("Show user menu option to open EVRALIX Workbench options.")]
        [DefaultBooleanValue(false)]
        [DefaultAdminValue(true)]
        Options = 2014,

        [DisplayValue("Show reports menu.")]
        [DefaultBooleanValue(false)]
        [DefaultAdminValue(true)]
        ReportsMenu = 2015,

        [DisplayValue("Show user menu option to open session report.")]
        [DefaultBooleanValue(false)]
        [DefaultAdminValue(true)]
        SessionReport = 2016,

        [DisplayValue("Show user menu option to save session.")]
        [DefaultBooleanValue(false)]
        [DefaultAdminValue(true)]
        SaveSession = 2017,

        [DisplayValue("Show user menu option to load session.")]
        [DefaultBooleanValue(false)]
        [DefaultAdminValue(true)]
        LoadSession = 2018,

        /// <summary>
        /// DiagnosticView, TestView and DesignView, codes 2019 to 2021, cover the three view states
        /// named in their display texts.
        /// </summary>
        [DisplayValue("Show user menu option to set view state to diagnostic view.")]
        [DefaultBooleanValue(false)]
        [DefaultAdminValue(true)]
        DiagnosticView = 2019,

        [DisplayValue("Show user menu option to set view state to test coverage view.")]
        [DefaultBooleanValue(false)]
        [DefaultAdminValue(true)]
        TestView = 2020,

        [DisplayValue("Show user menu option to set view state to original design view.")]
        [DefaultBooleanValue(false)]
        [DefaultAdminValue(true)]
        DesignView = 2021,

        /// <summary>
        /// This is the highest menu code, so the next free code in this block is 2023.
        /// </summary>
        [DisplayValue("Show user menu option to open/close suspected connections list.")]
        [DefaultBooleanValue(false)]
        [DefaultAdminValue(true)]
        SuspectedConnections = 2022,
    }
}
