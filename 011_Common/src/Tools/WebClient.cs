using System;
using System.IO;
using System.Net;
using System.Text;
using Common.Interfaces;

namespace Common.Tools
{
    public class WebClient : IWebClient
    {
        public string GetString(Uri uri)
        {
            var request = (HttpWebRequest)WebRequest.Create(uri);
            request.Timeout = 10000;
            using (var response = request.GetResponse())
            using (var reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
            {
                return reader.ReadToEnd();
            }
        }

        public WebResponse Post(Uri uri, byte[] data, bool isJson)
        {
            var request = (HttpWebRequest)WebRequest.Create(uri);
            request.Method = "POST";
            request.ContentType = isJson ? "application/json" : "application/x-www-form-urlencoded";
            request.Timeout = 10000;
            request.ContentLength = data.Length;
            using (var stream = request.GetRequestStream())
            {
                stream.Write(data, 0, data.Length);
            }
            return request.GetResponse();
        }
    }
}
