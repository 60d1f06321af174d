/*
 * Panel right codes 5001 and 5002, each with display text, DefaultBooleanValue false,
 * DefaultAdminValue true and no IsWorkbench flags.
 */
using EVRALIX.Enums;

namespace EVRALIX.Workbench.Configuration
{
    public enum PanelRights : ushort
    {
        [DisplayValue("Allow users to undock panels.")]
        [DefaultBooleanValue(false)]
        [DefaultAdminValue(true)]
        AllowUsersToUndockPanels = 5001,

        [DisplayValue("Allow users to close panels.")]
        [DefaultBooleanValue(false)]
        [DefaultAdminValue(true)]
        AllowUsersToClosePanels = 5002,
    }
}
