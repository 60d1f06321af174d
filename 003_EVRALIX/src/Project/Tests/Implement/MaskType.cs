/*
 * Byte enum for a mask's number format: Binary (1) or Hex (2), with 0 meaning Unspecified, the
 * default.
 */
using EVRALIX.Enums;

namespace EVRALIX.Project.Tests.Implement
{
    public enum MaskType : byte
    {
        [StringValue("Unspecified")]
        [DisplayValue("<Unspecified>")]
        Unspecified = 0,
        [StringValue("Binary")]
        [DisplayValue("The mask format is binary.")]
        Binary = 1,
        [StringValue("Hex")]
        [DisplayValue("The mask format is hexdecimal.")]
        Hex = 2,
    }
}
