using System;
using System.IO;
using System.Net;
using System.Text;

namespace ProblemHandler
{
    /// <summary>
    /// The user's e-mail and the log, as one multipart form for the report server.
    /// </summary>
    public class ReportUpload
    {
        private readonly HttpWebRequest request;
        private readonly byte[] body;

        public ReportUpload(string logPath, string email, string version)
        {
            if (version != null)
            {
                request = (HttpWebRequest)WebRequest.Create("http://reports.example/uploader.php?version=" + version);
            }
            else
            {
                request = (HttpWebRequest)WebRequest.Create("http://reports.example/uploader.php");
            }

            request.Method = "POST";
            var boundary = DateTime.Now.Ticks.ToString("x", System.Globalization.CultureInfo.InvariantCulture);
            request.ContentType = "multipart/form-data; boundary=" + boundary;

            var sb = new StringBuilder();
            string dashes = "--";
            string crlf = "\r\n";
            sb.Append(dashes).Append(boundary).Append(crlf);
            sb.Append("Content-Disposition: form-data; name=\"uploadedfile\"; filename=\"" + Guid.NewGuid().ToString() + "\"");
            sb.Append(crlf);
            sb.Append(crlf);

            sb.Append(email + "\n");
            using (StreamReader sr = new StreamReader(logPath))
            {
                sb.Append(sr.ReadToEnd());
            }

            sb.Append(dashes).Append(boundary).Append(crlf);

            body = Encoding.UTF8.GetBytes(sb.ToString());
            request.ContentLength = body.Length;
        }

        /// <summary>
        /// True when the server's answer says the file has been uploaded; a failed connection throws.
        /// </summary>
        public bool Send()
        {
            using (Stream requestStream = request.GetRequestStream())
            {
                requestStream.Write(body, 0, body.Length);
                requestStream.Close();
            }

            using (HttpWebResponse resp = (HttpWebResponse)request.GetResponse())
            {
                using (StreamReader sr = new StreamReader(resp.GetResponseStream()))
                {
                    string resultHtml = sr.ReadToEnd();
                    return resultHtml.Contains("has been uploaded");
                }
            }
        }
    }
}
