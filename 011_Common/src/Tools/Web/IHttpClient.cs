using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace Common.Tools.Web
{
    public interface IHttpClient
    {
        Task<HttpResponseMessage> PostAsync(Uri uri, HttpContent content);
    }
}
