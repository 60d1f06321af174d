using System.ComponentModel;

namespace FlexNet;

/// <summary>
/// Result of initialising the native activation library (flxActCommonLibraryInit); success and
/// alreadyLoaded both leave the library usable.
/// </summary>
public enum InitReturnValues : uint
{
    [Description("The activation library could not be initialized.")]
    failed = 0,
    [Description("Success")]
    success = 1,
    [Description("The activation library is already loaded.")]
    alreadyLoaded = 2
}
