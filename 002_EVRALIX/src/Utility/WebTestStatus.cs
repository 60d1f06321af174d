/*
 * Outcomes of WebTest.Status: found, unreachable host, non-200 answer or unusable URL.
 */
namespace EVRALIX.Utility;

public enum WebTestStatus
{
    Exists,
    NoHost,
    NotExists,
    NotHttp
}
