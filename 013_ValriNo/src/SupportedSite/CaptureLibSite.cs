using System;
using System.IO;
using System.Net;
using System.Text.RegularExpressions;
using AlvaLin;
using GlobalSettings;

namespace ValriNo.SupportedSite
{
    /// <summary>
    /// Any other address: a media response is taken as it is; a page quoting one media link gives it as one video, and a page
    /// quoting more gives a list of them, a video per link.
    /// </summary>
    public class CaptureLibSite : ISite
    {
        private static readonly Regex MediaLink = new Regex(
            @"(?<=[""'])[^""'<>\s]+?\.(?:mp4|m4v|flv|webm|mkv|3gp|mov|mpg|mp3|m4a|aac)(?:\?[^""'<>\s]*)?(?=[""'])",
            RegexOptions.IgnoreCase);

        public SiteID SiteID
        {
            get { return SiteID.CAPTURELIB_SITE; }
        }

        public uint Parse(string url, out AbstractInfo info)
        {
            info = null;
            var request = HttpGen.Instance().CreateRequest(url);
            string page;
            using (var response = (HttpWebResponse)request.GetResponse())
            {
                string type = response.ContentType ?? string.Empty;
                if (type.StartsWith("video/") || type.StartsWith("audio/"))
                    return new UrlFile().Parse(url, out info);
                using (var reader = new StreamReader(response.GetResponseStream()))
                    page = reader.ReadToEnd();
            }

            var video = new SingleVideoInfo { m_url = url, m_siteID = SiteID };
            var list = new ListVideoInfo { m_url = url, m_siteID = SiteID };
            string title = null;
            if (Misc.GetHtmlElement(page, "<title>", "</title>", ref title))
                video.m_title = list.m_title = title.Trim();
            var baseUri = new Uri(url);
            foreach (Match match in MediaLink.Matches(page))
            {
                string link = new Uri(baseUri, match.Value).AbsoluteUri;
                if (list.m_videoInfo.Exists(v => v.m_url == link))
                    continue;
                AbstractInfo linkInfo;
                new UrlFile().Parse(link, out linkInfo);
                list.m_videoInfo.Add((SingleVideoInfo)linkInfo);
            }
            if (list.m_videoInfo.Count > 1)
            {
                info = list;
                return 0;
            }
            list.m_videoInfo.ForEach(v => video.AddVideoLinkInfo(v.VideoLink[0]));
            info = video;
            return video.VideoLink.Count == 0 ? ParserError.CAPTURELIB_EMPTY_LIST : 0;
        }
    }
}
