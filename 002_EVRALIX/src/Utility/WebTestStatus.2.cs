/*
 * Result of a web check: exists, missing, no host, or not HTTP.
 */
namespace EVRALIX.Utility;

public enum WebTestStatus
{
    Exists = 0,
    NotExists = 1,
    NoHost = 2,
    NotHttp = 3,
}
