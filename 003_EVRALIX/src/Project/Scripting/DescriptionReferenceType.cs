/*
 * Lists two byte-backed kinds of item a description can refer to, each with XML and display text.
 */
using CommunityToolkit.Mvvm.ComponentModel;

using EVRALIX.Enums;

namespace EVRALIX.Project.Scripting
{
    public enum DescriptionReferenceType : byte
    {
        [StringValue("Tests")]
        [DisplayValue("Tests")]
        Tests,
        [StringValue("FaultGroups")]
        [DisplayValue("Fault Groups")]
        FaultGroups,
    }
}
