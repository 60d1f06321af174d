/*
 * Answer a callback returns: continueRequest is 0, cancelRequest is 1.
 */
namespace FlexNet;

public enum CallbackReturn
{
    continueRequest,
    cancelRequest
}
