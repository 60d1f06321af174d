/*
 * Checks a URL with a blocking HTTP HEAD request through one HttpClient that all calls share.
 * Status sorts the outcome into four cases, and Exists is true only for WebTestStatus.Exists.
 * RemoteFileExists repeats the request and turns every failure into false.
 */
namespace EVRALIX.Utility;

using System;
using System.Net.Http;
using System.Net.Sockets;

public class WebTest
{
    private readonly static HttpClient httpClient = new();

    public static bool Exists(string url)
    {
        var res = Status(url);
        return res == WebTestStatus.Exists;
    }

    public static WebTestStatus Status(string url)
    {
        try
        {
            var request = new HttpRequestMessage(HttpMethod.Head, url);
            // Blocks the calling thread until the response arrives. Only 200 counts as found, so
            // 404, 405 or any other final status gives NotExists.
            var response = httpClient.SendAsync(request).GetAwaiter().GetResult();
            return response.StatusCode == System.Net.HttpStatusCode.OK ? WebTestStatus.Exists : WebTestStatus.NotExists;
        }
        catch (HttpRequestException httpRequestEx)
        {
            // A socket failure, such as a failed name lookup or a refused connection, means no
            // host. An exception that carries a status code means the server did answer.
            if (httpRequestEx.InnerException is SocketException)
            {
                return WebTestStatus.NoHost;
            }
            return httpRequestEx.StatusCode.HasValue ? WebTestStatus.NotExists : WebTestStatus.NoHost;
        }
        catch (UriFormatException)
        {
            return WebTestStatus.NotHttp;
        }
        catch (InvalidOperationException)
        {
            // A relative URL fails on send because the client has no base address, and it ends up
            // here.
            return WebTestStatus.NotHttp;
        }
        catch
        {
            // Anything else, such as a timeout, counts as no host.
            return WebTestStatus.NoHost;
        }
    }

    public static bool RemoteFileExists(string url)
    {
        try
        {
            var request = new HttpRequestMessage(HttpMethod.Head, url);
            var response = httpClient.SendAsync(request).GetAwaiter().GetResult();
            return response.StatusCode == System.Net.HttpStatusCode.OK;
        }
        catch
        {
            return false;
        }
    }
}
