/*
 * Sends each body as a single plain-text HTTP POST to a fixed URL and then waits for the response.
 */
using System.IO;
using System.Net;

namespace MigrationTool.Analytics.WebClient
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
            var request = (HttpWebRequest)WebRequest.Create(_url);
            request.Method = "POST";
            request.ContentType = "text/plain";
            request.ContentLength = data.Length;
            using (var stream = request.GetRequestStream())
            {
                stream.Write(data, 0, data.Length);
            }
            // Getting the response completes the request. It is disposed at once because its
            // content is not read, and an HTTP error status makes GetResponse throw a
            // WebException.
            using (request.GetResponse())
            {
            }
        }
    }
}
