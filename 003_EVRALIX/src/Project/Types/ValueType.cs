/*
 * Kinds of value, each member carrying the text used for it in XML.
 */
using System;
using EVRALIX.Enums;

namespace EVRALIX.Project.Types
{
    public enum ValueType : byte
    {
        [StringValue("PrimitiveValue")]
        Primitive = 0,

        [StringValue("CustomValue")]
        Custom = 1,
    }
}
