using System.Net.Http;

namespace Common.Tools.Web
{
    public interface IHttpClientFactory
    {
        HttpClient CreateClient();
    }
}
