/*
 * Sends a UTF-8 body as an HTTP POST and returns the response body as a UTF-8 string. GetResponse
 * writes the request and PostInternal reads the reply. Post rewraps any WebException with the URL
 * so the error names the endpoint that failed.
 */
using System;
using System.Net;
using System.Text;
using System.Diagnostics.CodeAnalysis;
using System.IO;


namespace MigrationTool.Utils
{
    [ExcludeFromCodeCoverage]
    public class HttpClientWrapper : IHttpClient
    {
        public string Post(string url, string body)
        {
            try
            {
                return PostInternal(url, body);
            }
            catch (WebException exc)
            {
                // Only WebException is rewrapped. An invalid URL instead raises UriFormatException
                // from the Uri constructor, which passes through unchanged and still matches
                // Migrator's FormatException filter.
                throw new WebException("Fail to make POST request at url " + url, exc);
            }
        }

        private string PostInternal(string url, string body)
        {
            var response = GetResponse(new Uri(url), Encoding.UTF8.GetBytes(body));
            var responseStream = response.GetResponseStream();
            if (responseStream == null)
            {
                throw new WebException("ResponseStream is null for " + url);
            }
            using (var reader = new StreamReader(responseStream, Encoding.UTF8))
            {
                return reader.ReadToEnd();
            }
        }

        private WebResponse GetResponse(Uri uri, byte[] byteData)
        {
            var request = (HttpWebRequest)WebRequest.Create(uri);
            request.Method = "POST";
            request.ContentType = "application/x-www-form-urlencoded";
            // Timeout is in milliseconds, so 10000 allows ten seconds.
            request.Timeout = 10000;
            
            var postData = byteData;
            // ContentLength must be set before GetRequestStream is called, and it counts bytes
            // rather than characters.
            request.ContentLength = postData.Length;
            var stream = request.GetRequestStream();

            stream.Write(postData, 0, postData.Length);
            stream.Close();

            // HttpWebRequest.GetResponse throws WebException for error status codes and timeouts,
            // and Post then rewraps it.
            return request.GetResponse();
        }
    }
}
