/*
 * Sends a byte payload as a text/plain HTTP POST to the URL given at construction, one request per
 * call.
 */
using System.IO;
using System.Net;

namespace GAnalytics
{
    public class PostRequest : IWebClient
    {
        private readonly System.Uri _url;

        public PostRequest(System.Uri url)
        {
            _url = url;
        }

        public void Post(byte[] data)
        {
            var httpWebRequest = (HttpWebRequest) WebRequest.Create(_url);
            httpWebRequest.Method = "POST";
            httpWebRequest.ContentType = "text/plain";
            httpWebRequest.ContentLength = data.Length;

            using (var stream = httpWebRequest.GetRequestStream())
            {
                stream.Write(data, 0, data.Length);
            }

            // Fetching and disposing the response completes the request and frees the connection;
            // HTTP error statuses surface as a WebException.
            using (var response = httpWebRequest.GetResponse())
            {
            }
        }
    }
}
