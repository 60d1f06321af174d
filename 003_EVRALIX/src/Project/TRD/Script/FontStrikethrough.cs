/*
 * Strikethrough styles: None (0, the default), Single or Double.
 */
using System;

namespace EVRALIX.Project.TRD.Script
{
    public enum FontStrikethrough
    {
        None,
        Single,
        Double
    }
}
