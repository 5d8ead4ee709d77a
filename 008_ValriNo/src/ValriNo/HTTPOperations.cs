/*
 * Fetches web content over HTTP, with requests and responses obtained from HttpGen.Instance().
 * RequestSource, reached through the Instance singleton or the IHttpOperations interface,
 * downloads a page as text and handles gzip/deflate bodies and the response charset. The static
 * Redirect reads a redirect target without following it. SendFormRequestWithCookies posts form
 * data with two fixed cookies. Caller-supplied headers are copied onto the request by
 * Misc.SetHeadersToWebRequest.
 */
using System;
using System.Net;
using System.IO;
using System.IO.Compression;
using System.Text;
using System.Text.RegularExpressions;
using GlobalSettings;


namespace ValriNo
{
    public interface IHttpOperations
    {
        /// <summary>
        /// Returns the decoded response body. Headers, when given, replace the built-in defaults,
        /// and authKey is sent as is as the Authorization header.
        /// </summary>
        string RequestSource(string url, WebHeaderCollection headers = null, string authKey = null);
    }

    public class HTTPOperations : IHttpOperations
    {
        /// <summary>
        /// With the constructor private, the only instance is _instance, handed out by Instance.
        /// </summary>
        private HTTPOperations()
        {
        }

        public static HTTPOperations Instance
        {
            get { return _instance; }
        }

        public string RequestSource(string url, WebHeaderCollection headers = null, string authKey = null)
        {
            var resultString = "";
            var myHttpWebRequest = HttpGen.Instance().CreateRequest(url);

            // Supplied headers replace the defaults entirely, so with a collection given no
            // default User-Agent, Accept or Accept-Encoding is set.
            if (headers != null)
            {
                Misc.SetHeadersToWebRequest(myHttpWebRequest, headers);
            }
            else
            {
                myHttpWebRequest.UserAgent = "Mozilla/5.0 (Windows NT 6.1; WOW64; rv:10.0.2) Gecko/20100101 Firefox/10.0.2 DravotoVideoDownloader";
                myHttpWebRequest.Accept = "text/html,application/xhtml+xml,application/xml;q=0.9,*/*;q=0.8";
                // Accept-Encoding is set by hand here, so the body can arrive compressed and is
                // unpacked below according to Content-Encoding.
                myHttpWebRequest.Headers[HttpRequestHeader.AcceptEncoding] = "gzip, deflate";
            }
            // Added after both branches, so it applies with or without caller headers. A null or
            // empty key sends no Authorization header.
            if (!string.IsNullOrEmpty(authKey))
            {
                myHttpWebRequest.Headers.Add(HttpRequestHeader.Authorization, authKey);
            }


            using (var myHttpWebResponse = HttpGen.Instance().GetResponse(myHttpWebRequest))
            {
                var enc = Encoding.UTF8;
                // A Content-Type such as "text/html; charset=windows-1251" selects that encoding,
                // and without a charset UTF-8 is used. A charset name the platform does not know
                // makes Encoding.GetEncoding throw.
                var siteEncMatch = Regex.Match(myHttpWebResponse.ContentType,
                                               @"charset=([a-zA-Z0-9-]+)",
                                               RegexOptions.IgnoreCase);
                if (siteEncMatch.Success)
                {
                    var siteEnc = siteEncMatch.Groups[1].ToString();
                    enc = Encoding.GetEncoding(siteEnc);
                }

                var myReceiveStream = myHttpWebResponse.GetResponseStream();
                // Gzip is checked before deflate. The chosen wrapper decompresses while the reader
                // reads, and disposing the StreamReader below closes the whole stream chain.
                if (myHttpWebResponse.ContentEncoding.ToLower().Contains("gzip"))
                { myReceiveStream = new GZipStream(myReceiveStream, CompressionMode.Decompress); }
                else if (myHttpWebResponse.ContentEncoding.ToLower().Contains("deflate"))
                { myReceiveStream = new DeflateStream(myReceiveStream, CompressionMode.Decompress); }


                using (var myStreamReader = new StreamReader(myReceiveStream, enc))
                {
                    resultString = myStreamReader.ReadToEnd();
                }
            }

            return resultString;
        }

        /// <summary>
        /// Sends one request and sets outputUrl to the Location header exactly as the server sent
        /// it, which may be relative, for any listed 3xx status. For any other status it sets
        /// outputUrl to the literal "not redirected", so callers must compare against that text.
        /// </summary>
        public static void Redirect(string inputUrl, ref string outputUrl)
        {
            var myHttpWebRequest = HttpGen.Instance().CreateRequest(inputUrl); //create the request
            myHttpWebRequest.UserAgent =
                "Mozilla/4.0 (compatible; MSIE 6.0; Windows NT 5.1) DravotoVideoDownloader";
            myHttpWebRequest.Accept =
                "text/html, application/xhtml+xml, image/gif, image/x-xbitmap, image/jpeg, image/pjpeg, application/x-shockwave-flash, application/vnd.ms-excel, application/vnd.ms-powerpoint, application/msword, */*";
            // Without this the redirect would be followed and the final response would not carry a
            // 3xx status, so the Location branch would not be taken.
            myHttpWebRequest.AllowAutoRedirect = false;

            var myHttpWebResponse = HttpGen.Instance().GetResponse(myHttpWebRequest);
            if (myHttpWebResponse.StatusCode == HttpStatusCode.Found ||
                myHttpWebResponse.StatusCode == HttpStatusCode.MultipleChoices ||
                myHttpWebResponse.StatusCode == HttpStatusCode.Redirect ||
                myHttpWebResponse.StatusCode == HttpStatusCode.MovedPermanently ||
                myHttpWebResponse.StatusCode == HttpStatusCode.Moved ||
                myHttpWebResponse.StatusCode == HttpStatusCode.Found ||
                myHttpWebResponse.StatusCode == HttpStatusCode.SeeOther ||
                myHttpWebResponse.StatusCode == HttpStatusCode.RedirectKeepVerb ||
                myHttpWebResponse.StatusCode == HttpStatusCode.UseProxy ||
                myHttpWebResponse.StatusCode == HttpStatusCode.RedirectMethod ||
                myHttpWebResponse.StatusCode == HttpStatusCode.TemporaryRedirect)
            {
                outputUrl = myHttpWebResponse.Headers["Location"];
            }
            else
            {
                outputUrl = "not redirected";
            }

            // The response is not in a using block and is closed here by hand.
            myHttpWebResponse.Close();
        }


        /// <summary>
        /// POSTs a form to url with the given referer, writes a body only when isKeys is true, and
        /// returns the response text in htmlDoc.
        /// </summary>
        public static void SendFormRequestWithCookies(string url, ref string htmlDoc, String referer,
                                                      String data, bool isKeys)
        {
            var myHttpWebRequest = HttpGen.Instance().CreateRequest(url); //create the request

            myHttpWebRequest.Method = "POST";
            myHttpWebRequest.AllowAutoRedirect = true;
            myHttpWebRequest.Referer = referer;

            myHttpWebRequest.UserAgent =
                "Mozilla/4.0 (compatible; MSIE 6.0; Windows NT 5.1) DravotoVideoDownloader";
            myHttpWebRequest.Accept =
                "image/gif, image/x-xbitmap, image/jpeg, image/pjpeg, application/x-shockwave-flash, application/vnd.ms-excel, application/vnd.ms-powerpoint, application/msword, */*";
            myHttpWebRequest.ContentType = "application/x-www-form-urlencoded";
            // CookieContainer is used without a null check, so the request from HttpGen must
            // already have one. Both cookies are fixed names and values for one fixed domain.
            myHttpWebRequest.CookieContainer.Add(new Cookie("age_check", "1", "/", ".youporn.com"));
            myHttpWebRequest.CookieContainer.Add(new Cookie("screen_width", "1920", "/", ".youporn.com"));
            if (isKeys)
            {
                // ASCII encoding turns any non-ASCII character into '?', so data must already be
                // URL-encoded. ContentLength is left unset on this path, and the written body is
                // buffered by HttpWebRequest.
                var encoding = new ASCIIEncoding();
                var inputData = encoding.GetBytes(data);

                var stream = myHttpWebRequest.GetRequestStream();
                stream.Write(inputData, 0, inputData.Length);
                stream.Close();
            }
            else
            {
                // With no body, a POST still needs an explicit Content-Length of 0.
                myHttpWebRequest.ContentLength = 0;
            }


            var myHttpWebResponse = HttpGen.Instance().GetResponse(myHttpWebRequest);
            // The response is always decoded as UTF-8, and unlike RequestSource the charset is not
            // read from Content-Type and no decompression is applied.
            var myStreamReader = new StreamReader(myHttpWebResponse.GetResponseStream(), Encoding.UTF8);
            htmlDoc = myStreamReader.ReadToEnd();

            myStreamReader.Close();
            myHttpWebResponse.Close();
        }


        #region Fields

        /// <summary>
        /// Created eagerly when the class is first used, and shared by every caller of Instance.
        /// </summary>
        private static HTTPOperations _instance = new HTTPOperations();

        #endregion
    }
}
