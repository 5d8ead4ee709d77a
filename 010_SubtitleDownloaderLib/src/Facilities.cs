/*
 * Provides HTTP helpers and SRT timestamp formatting for the library. makeRequest builds the
 * request with an optional proxy and credentials; request reads the whole response body as text,
 * and checkInternetConnection only checks that a response arrives. These methods return null or
 * false instead of throwing.
 */
using System;
using System.Net;
using System.IO;

namespace SubtitleDownloaderLib
{
    partial class Facilities
    {
        static string GOOGLE = "http://www.google.com";
        static string MICROSOFT = "http://www.microsoft.com";
        static string APPLE = "http://www.apple.com/";

        /// <summary>
        /// A proxy is used only when proxyUrl is non-empty, and credentials only when login and
        /// password are both non-null. GetResponse throws for failing status codes and network
        /// errors, which the catch turns into null.
        /// </summary>
        private static HttpWebResponse makeRequest(string url, string proxyUrl, string login, string password)
        {
            try
            {
                WebProxy proxy = null;
                HttpWebRequest webRequest = null;

                HttpWebResponse webResponse = null;

                if (!String.IsNullOrEmpty(proxyUrl))
                {
                    proxy = new WebProxy(proxyUrl);
                }

                if (proxy != null && login != null && password != null)
                {
                    proxy.Credentials = new NetworkCredential(login, password);
                }

                webRequest = (HttpWebRequest)HttpWebRequest.Create(url);
                webRequest.Proxy = proxy;
                webRequest.UserAgent = "Mozilla/4.0 (compatible; MSIE 7.0; Windows NT 6.0)";

                webResponse = (HttpWebResponse)webRequest.GetResponse();

                return webResponse;
            }
            catch
            {
                return null;
            }
        }

        public static string request(string url, string proxyUrl, string login, string password)
        {
            try
            {
                HttpWebResponse webResponse = null;
                StreamReader reader = null;
                Stream stream = null;
                string content = null;

                // A null response means the request failed, so callers receive null rather than an
                // empty string.
                if ((webResponse = makeRequest(url, proxyUrl, login, password)) == null)
                {
                    return null;
                }

                stream = webResponse.GetResponseStream();
                // StreamReader defaults to UTF-8 and switches only when a byte order mark says
                // otherwise.
                reader = new StreamReader(stream);
                content = reader.ReadToEnd();

                webResponse.Close();
                stream.Close();
                reader.Close();

                return content;
            }
            catch
            {
                return null;
            }
        }

        public static bool checkInternetConnection(string proxyUrl, string login, string password)
        {
            try
            {
                // Success means any response arrived from the first host constant; the response is
                // closed at once since its body is not needed.
                HttpWebResponse webResponse = makeRequest(GOOGLE, proxyUrl, login, password);
                if (webResponse == null)
                {
                    return false;
                }

                webResponse.Close();
                return true;
            }
            catch
            {
                return false;
            }
        }

        public static string convertMillisecsToSRT(int milliSecs)
        {
            // Zero and negative inputs give null, which SRT.convertToOutputFormat treats as a
            // missing time.
            if (milliSecs <= 0)
            {
                return null;
            }

            try
            {
                // Hours, minutes and seconds are zero-padded: 3723045 ms gives 01:02:03,045. Days
                // are not included, so durations of 24 hours or more wrap.
                TimeSpan time = TimeSpan.FromMilliseconds(milliSecs);
                return string.Format("{0:00}:{1:00}:{2:00},{3}", time.Hours, time.Minutes,
                    time.Seconds, Convert.ToString(time.Milliseconds).PadLeft(3, '0'));
            }
            catch
            {
                return null;
            }
        }
    }
}
