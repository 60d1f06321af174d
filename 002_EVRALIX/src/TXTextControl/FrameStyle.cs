/*
 * Frame line styles with fixed values 0x20 and 0x40, not sequential.
 */
namespace EVRALIX.TXTextControl;

public enum FrameStyle
{
    Single = 0x20,
    Double = 0x40
}
