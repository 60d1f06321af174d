/*
 * Holds on/off flags for which toolbar buttons are shown, and adds extension methods that read
 * per-member marker attributes from ToolbarRights values through reflection.
 */
using System.Reflection;

namespace EVRALIX.Workbench.Configuration
{
    public class ToolbarConfiguration
    {
        public bool ViewStateButton { get; set; }
        public bool GuidedTroubleshootingButton { get; set; }
        public bool StartMonitorButton { get; set; }
        public bool MonitorControllerButton { get; set; }
        public bool TestResultsButton { get; set; }
        public bool PanelLayoutButton { get; set; }

        /// <summary>
        /// MonitorControllerButton is not assigned here, so it keeps the bool default of false
        /// while the other five flags start true.
        /// </summary>
        public ToolbarConfiguration()
        {
            ViewStateButton = true;
            GuidedTroubleshootingButton = true;
            StartMonitorButton = true;
            TestResultsButton = true;
            PanelLayoutButton = true;
        }
    }

    public static class ToolbarRightsClass
    {
        /// <summary>
        /// Finds the enum member's field by its name and returns the IsWorkbench5 value of the
        /// first IsWorkbench5Attribute on it; a member without that attribute yields false.
        /// </summary>
        public static bool IsWorkbench5(this ToolbarRights val)
        {
            var fieldInfo = val.GetType().GetField(val.ToString());
            // An undefined value such as (ToolbarRights)999 prints as "999", which names no field,
            // so the method returns false.
            if (fieldInfo == null) return false;
            var attributes = (IsWorkbench5Attribute[])fieldInfo.GetCustomAttributes(typeof(IsWorkbench5Attribute), false);
            return attributes.Length > 0 && attributes[0].IsWorkbench5;
        }
        /// <summary>
        /// Uses the same lookup as IsWorkbench5 but reads IsWorkbench4Attribute.
        /// </summary>
        public static bool IsWorkbench4(this ToolbarRights val)
        {
            var fieldInfo = val.GetType().GetField(val.ToString());
            if (fieldInfo == null) return false;
            var attributes = (IsWorkbench4Attribute[])fieldInfo.GetCustomAttributes(typeof(IsWorkbench4Attribute), false);
            return attributes.Length > 0 && attributes[0].IsWorkbench4;
        }
    }
}
