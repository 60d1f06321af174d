using Avalonia.Controls;

namespace EVRALIX
{
    /// <summary>
    /// On/off switch named as the value editor of the true/false properties shown in a property
    /// grid; it looks like, and is styled as, the standard ToggleSwitch.
    /// </summary>
    public class EVRALIXToggleSwitch : ToggleSwitch
    {
        protected override Type StyleKeyOverride => typeof(ToggleSwitch);
    }
}
