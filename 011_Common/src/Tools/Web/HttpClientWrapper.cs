using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace Common.Tools.Web
{
    public class HttpClientWrapper : IHttpClient
    {
        private readonly HttpClient _client = new HttpClient();

        public Task<HttpResponseMessage> PostAsync(Uri uri, HttpContent content)
        {
            return _client.PostAsync(uri, content);
        }
    }
}
