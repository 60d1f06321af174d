using System;
using Avalonia.Controls;

namespace EVRALIX.Project
{
    /// <summary>
    /// The on/off editor named by the [Editor] attribute of the boolean settings (ProjectDatabase):
    /// a ToggleSwitch drawn with the standard ToggleSwitch theme.
    /// </summary>
    public class EVRALIXToggleSwitch : ToggleSwitch
    {
        protected override Type StyleKeyOverride => typeof(ToggleSwitch);
    }
}
