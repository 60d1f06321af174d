using System;

namespace EVRALIX.Rtf;

/// <summary>
/// Marks an enum whose members are written as RTF control words, and tells where the word comes
/// from; Prefix goes before the word (e.g. fprq followed by the value).
/// </summary>
[AttributeUsage(AttributeTargets.Enum, AllowMultiple = false)]
sealed class RtfEnumAsControlWordAttribute(RtfEnumConversion conversion) : Attribute
{
    public RtfEnumConversion Conversion { get; } = conversion;

    public string Prefix { get; set; }
}
