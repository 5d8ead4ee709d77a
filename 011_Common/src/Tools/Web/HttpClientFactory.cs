using System.Net.Http;

namespace Common.Tools.Web
{
    /// <summary>
    /// A new client per request; it goes through the system's proxy settings.
    /// </summary>
    public class HttpClientFactory : IHttpClientFactory
    {
        public HttpClient CreateClient()
        {
            return new HttpClient();
        }
    }
}
