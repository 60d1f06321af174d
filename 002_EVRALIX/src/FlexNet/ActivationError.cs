/*
 * Groups a major activation error code with minor and system error numbers.
 */
namespace FlexNet;

public struct ActivationError
{
    public ActivationErrors majorError;

    public uint minorErrorNo;

    public uint systemErrorNo;
}
