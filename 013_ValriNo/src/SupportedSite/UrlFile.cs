using System;
using System.IO;
using System.Text.RegularExpressions;
using AlvaLin;

namespace ValriNo.SupportedSite
{
    /// <summary>
    /// An address that is itself the media file: one link, named after the file.
    /// </summary>
    public class UrlFile : ISite
    {
        private static readonly Regex MediaExtension = new Regex(@"\.(mp4|m4v|flv|webm|mkv|3gp|mov|mpg|mp3|m4a|aac)$", RegexOptions.IgnoreCase);

        /// <summary>
        /// A local file, or an address whose path ends in a media file's extension.
        /// </summary>
        public static bool IsMediaAddress(string url)
        {
            Uri uri;
            return File.Exists(url) || (Uri.TryCreate(url, UriKind.Absolute, out uri) && MediaExtension.IsMatch(uri.AbsolutePath));
        }

        public SiteID SiteID
        {
            get { return SiteID.URL_FILE; }
        }

        public uint Parse(string url, out AbstractInfo info)
        {
            var quality = new QualityInfo(url);
            Uri uri;
            string path = Uri.TryCreate(url, UriKind.Absolute, out uri) ? uri.LocalPath : url;
            string extension = Path.GetExtension(path).TrimStart('.').ToLowerInvariant();
            for (int format = FormatType.FLV; format <= FormatType.MKV; format++)
            {
                if (((FormatType)format).ToString() == extension)
                    quality.m_formatType = format;
            }
            DetectorHelper.AssingProtocol(ref quality.m_protocol, url);

            var video = new SingleVideoInfo { m_url = url, m_siteID = SiteID, m_title = Path.GetFileNameWithoutExtension(path) };
            video.AddVideoLinkInfo(quality);
            info = video;
            return 0;
        }
    }
}
