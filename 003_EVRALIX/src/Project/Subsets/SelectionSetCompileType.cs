/*
 * Byte enum for how a selection set is compiled: by explicit selection (0) or by attributes (1).
 */
using System;

using EVRALIX.Enums;

namespace EVRALIX.Project.Subsets
{
    public enum SelectionSetCompileType : byte
    {
        [StringValue("ExplicitSelection")]
        [DisplayValue("Explicit Selection")]
        ExplicitSelection = 0,
        [StringValue("AttributeBased")]
        [DisplayValue("Attribute Based")]
        AttributeBased = 1,
    }
}
