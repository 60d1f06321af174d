using System;

namespace FlexNet;

/// <summary>
/// Trust bits the native library reports for a trusted-storage licence; fullyTrusted has all
/// three set.
/// </summary>
[Flags]
public enum TrustFlags : uint
{
    trustRestore = 0x1,
    trustHost = 0x2,
    trustTime = 0x4,
    fullyTrusted = trustRestore | trustHost | trustTime
}
