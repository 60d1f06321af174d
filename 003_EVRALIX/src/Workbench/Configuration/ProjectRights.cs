/*
 * Project right codes 1000 to 1007, each tagged with display text, two defaults and the
 * IsWorkbench5 and IsWorkbench4 flags. The flags split the members: the three mode rights are true
 * only for IsWorkbench4, the scan and edit rights only for IsWorkbench5, and the startup rule for
 * both.
 */
using EVRALIX.Enums;

namespace EVRALIX.Workbench.Configuration
{
    public enum ProjectRights : ushort
    {
        /// <summary>
        /// Unlike every other project right, its DefaultAdminValue is false, so both of its
        /// defaults are false.
        /// </summary>
        [DisplayValue("Startup in default mode when project has only one diagnostic.")]
        [DefaultBooleanValue(false)]
        [DefaultAdminValue(false)]
        [IsWorkbench5(true)]
        [IsWorkbench4(true)]
        StartupInDefaultModeWhenOneDiagnostic = 1000,

        /// <summary>
        /// Interactive, Guided and Monitor match members of OperatingMode; None and Custom have no
        /// Allow right here.
        /// </summary>
        [DisplayValue("Allow Interative Mode.")]
        [DefaultBooleanValue(false)]
        [DefaultAdminValue(true)]
        [IsWorkbench5(false)]
        [IsWorkbench4(true)]
        AllowInteractiveMode = 1001,

        [DisplayValue("Allow Guided Mode.")]
        [DefaultBooleanValue(false)]
        [DefaultAdminValue(true)]
        [IsWorkbench5(false)]
        [IsWorkbench4(true)]
        AllowGuidedMode = 1002,

        [DisplayValue("Allow Monitor Mode.")]
        [DefaultBooleanValue(false)]
        [DefaultAdminValue(true)]
        [IsWorkbench5(false)]
        [IsWorkbench4(true)]
        AllowMonitorMode = 1003,

        /// <summary>
        /// The escaped quotes put literal quotation marks around the option name in the display
        /// text.
        /// </summary>
        [DisplayValue("Show \"Scan for Projects\" option in project menu.")]
        [DefaultBooleanValue(false)]
        [DefaultAdminValue(true)]
        [IsWorkbench5(true)]
        [IsWorkbench4(false)]
        ShowProjectScan = 1004,

        [DisplayValue("Show \"Scan for Projects and Sessions\" option in project menu.")]
        [DefaultBooleanValue(false)]
        [DefaultAdminValue(true)]
        [IsWorkbench5(true)]
        [IsWorkbench4(false)]
        ShowProjectSessionScan = 1005,

        [DisplayValue("Allow User to edit project database configuration.")]
        [DefaultBooleanValue(false)]
        [DefaultAdminValue(true)]
        [IsWorkbench5(true)]
        [IsWorkbench4(false)]
        AllowEditProjectDatabaseConfiguration = 1006,

        [DisplayValue("Allow User to edit project TCP/IP connections.")]
        [DefaultBooleanValue(false)]
        [DefaultAdminValue(true)]
        [IsWorkbench5(true)]
        [IsWorkbench4(false)]
        AllowEditConnections = 1007,
    }
}
