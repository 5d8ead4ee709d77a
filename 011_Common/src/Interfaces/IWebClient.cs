using System;
using System.Net;

namespace Common.Interfaces
{
    public interface IWebClient
    {
        string GetString(Uri uri);

        /// <summary>
        /// Sends the bytes as the body of a POST request; the caller closes the response.
        /// </summary>
        WebResponse Post(Uri uri, byte[] data, bool isJson);
    }
}
