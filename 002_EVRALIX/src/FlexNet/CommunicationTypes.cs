/*
 * Explicit values 0, 1 and 4; values 2 and 3 match no member.
 */
namespace FlexNet;

public enum CommunicationTypes
{
    none,
    licenseServer = 1,
    operationsServer = 4
}
