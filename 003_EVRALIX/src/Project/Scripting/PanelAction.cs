/*
 * Int enum of panel actions with fixed values 0 to 2; each member pairs a short StringValue key
 * with a longer DisplayValue label.
 */
using CommunityToolkit.Mvvm.ComponentModel;

using EVRALIX.Enums;

namespace EVRALIX.Project.Scripting
{
    public enum PanelAction: int
    {
        /// <summary>
        /// The StringValue key differs from the member name here, so the key and the name are not
        /// interchangeable.
        /// </summary>
        [StringValue("OpenAt")]
        [DisplayValue("Open At Specified Position")]
        OpenAtSpecifiedPosition = 0,
        [StringValue("OpenCurrent")]
        [DisplayValue("Open At Current Position")]
        OpenCurrentPosition = 1,
        [StringValue("Close")]
        [DisplayValue("Close")]
        Close = 2,
    }
}
