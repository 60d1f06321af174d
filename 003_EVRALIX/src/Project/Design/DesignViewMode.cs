/*
 * Numbers the three view modes of a design, 0 to 2, stored in a byte, each with a DisplayValue
 * label.
 */
using EVRALIX.Enums;

namespace EVRALIX.Project.Design
{
    public enum DesignViewMode : byte
    {
        [DisplayValue("Design View")]
        DesignView = 0,

        [DisplayValue("Diagnostic Status View")]
        DiagnosticView = 1,

        [DisplayValue("Test Coverage View")]
        TestView = 2 
    }
}
