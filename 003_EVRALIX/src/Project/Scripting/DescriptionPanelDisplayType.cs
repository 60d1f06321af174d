/*
 * Defines two byte-backed description panel modes, each tagged with an XML token and a user-facing
 * label.
 */
using System.ComponentModel;

using CommunityToolkit.Mvvm.ComponentModel;

using EVRALIX.Enums;

namespace EVRALIX.Project.Scripting
{
    public enum DescriptionPanelDisplayType : byte
    {
        [StringValue("Default")]
        [DisplayValue("Default Description")]
        Default,
        [StringValue("InfoPanel")]
        [DisplayValue("Info Panel")]
        InfoPanel
    }
}
