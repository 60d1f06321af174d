using System;

namespace EVRALIX.Rtf;

/// <summary>
/// The RTF control word (without the backslash) that an enum member is written as, when its enum
/// is marked RtfEnumConversion.UseAttribute.
/// </summary>
[AttributeUsage(AttributeTargets.Field, AllowMultiple = false)]
sealed class RtfControlWordAttribute(string name) : Attribute
{
    public string Name { get; } = name;
}
