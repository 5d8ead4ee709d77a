/*
 * Describes one downloadable rendition of a video: its direct URL, format, size, codec details,
 * cookies and request headers. Building it from a URL snapshots the matching cookies from the
 * shared HttpGen cookie store and fills a fixed header set. GetHeaders and
 * SerializeableCookie.Convert turn these back into live request objects. Subclasses can override
 * GetVideoAndAudioQuality to fold in a separate audio stream, while the base returns itself
 * unchanged.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using GlobalSettings;
using System.Net;
using Interface;

namespace AlvaLin
{
    /// <summary>
    /// Хранит ссылку на закачку материала и рекомендуемое имя для сохранения скачанного файла.
    /// </summary>
    [Serializable]
    [XmlInclude(typeof(YouTubeQualityInfo))]
    public class QualityInfo
    {
        /// <summary>
        /// A null or empty URL throws. A relative or malformed URL makes the Uri constructor throw
        /// UriFormatException. Only the name, value, domain and path of each cookie are kept.
        /// </summary>
        public QualityInfo(string url)
        {
            if (String.IsNullOrEmpty(url))
            {
                throw new Exception("Url cannot be null!");
            }

            this.m_url = url;
            m_formatType = AlvaLin.FormatType.FLV;

            CookieCollection cookies = GlobalSettings.HttpGen.Instance().Cookie.GetCookies(new Uri(url));

            foreach (Cookie cookie in cookies)
            {
                SerializeableCookie newCookie = new SerializeableCookie()
                {
                    Name = cookie.Name,
                    Value = cookie.Value,
                    Domain = cookie.Domain,
                    Path = cookie.Path,
                };
                m_cookie.Add(newCookie);
            }
                       
            InitHeaderCollection();
        }

        /// <summary>
        /// The given cookie list is stored as is, so the caller and this object share one list.
        /// </summary>
        public QualityInfo(string url, List<SerializeableCookie> cookieList)
        {
            if (String.IsNullOrEmpty(url))
            {
                throw new Exception("Url cannot be null!");
            }

            this.m_url = url;
            m_formatType = AlvaLin.FormatType.FLV;

            m_cookie = cookieList;

            InitHeaderCollection();
        }

        /// <summary>
        /// Dictionary.Add throws on a repeated key, so this runs once per instance, and only from
        /// the two URL constructors.
        /// </summary>
        private void InitHeaderCollection()
        {
            m_headers.Add(HttpRequestHeader.UserAgent, "Mozilla/5.0 (Windows NT 6.1; WOW64; rv:7.0.1) Gecko/20100101 Firefox/7.0.1 DravotoVideoDownloader");
            m_headers.Add(HttpRequestHeader.Accept, "text/html,application/xhtml+xml,application/xml;q=0.9,*/*;q=0.8");
            m_headers.Add(HttpRequestHeader.AcceptEncoding, "gzip, deflate");
            m_headers.Add(HttpRequestHeader.AcceptLanguage, "ru-ru,ru;q=0.8,en-us;q=0.5,en;q=0.3");
            m_headers.Add(HttpRequestHeader.AcceptCharset, "windows-1251,utf-8;q=0.7,*;q=0.7");
        }

        /// <summary>
        /// Used by serializers. It adds no headers or cookies and leaves m_formatType null.
        /// </summary>
        public QualityInfo()
        {}

        /// <summary>
        /// Returns a fresh collection on each call, so callers may change it without touching
        /// m_headers.
        /// </summary>
        public WebHeaderCollection GetHeaders()
        {
            WebHeaderCollection collection = new WebHeaderCollection();

            foreach (var header in m_headers)
            {
                collection.Add(header.Key, header.Value);
            }

            return collection;
        }

        public string m_url; //Прямая ссылка
        public string m_pageUrl; //URL страницы
        public SiteID m_siteID; //Сайт
        public Protocol m_protocol;//Протокол с которым связаны файлы скачиваемые по прямой ссылке m_url
        public Int32 m_qualityID;
        public FormatType m_formatType;
        public Int64 m_size;
        public FormatCodecAudioAdapter m_audio = new FormatCodecAudioAdapter();
        public FormatCodecVideoAdapter m_video = new FormatCodecVideoAdapter();

        public RtmpConnectionInfo m_rtmpConnectionInfo;

        public bool UseDash;
        public HlsInfo HlsInfo;

        public List<SerializeableCookie> m_cookie = new List<SerializeableCookie>();

        public bool IPodQuality = false;//это свойство указывает, является ли квалити расчитанным на перекодирование в полфайла и отдачи плейеру, такие квалити будут отображаться с припиской Ipod

        public bool m_useMultiThreadDownload = true;

        public virtual void Visit(IQualityInfoVisitor visitor)
        {
            visitor.Visit(this);
        }

        /// <summary>
        /// The callback receives an audio bitrate and returns a size to fold into m_size. This base
        /// version ignores it.
        /// </summary>
        public virtual QualityInfo GetVideoAndAudioQuality(Func<int, long> audioSizeRecalculate)
        {
            return this;
        }

        public SerializableDictionary<HttpRequestHeader, string> m_headers = new SerializableDictionary<HttpRequestHeader,string>();

        /// <summary>
        /// Two qualities are equal when both video width and height match, whatever their URLs or
        /// formats. Two null references are equal, and null never equals an instance. For example,
        /// a 1280x720 MP4 and a 1280x720 FLV compare equal.
        /// </summary>
        public static bool operator==(QualityInfo info1, QualityInfo info2)
        {
            if (Object.ReferenceEquals(info1, info2))
            {
                return true;
            }
            if (Object.ReferenceEquals(info1, null) || Object.ReferenceEquals(info2, null))
            {
                return false;
            }            

            return (info1.m_video.Width == info2.m_video.Width) && (info1.m_video.Height == info2.m_video.Height);
        }

        public static bool operator != (QualityInfo info1, QualityInfo info2)
        {
            return !(info1 == info2);
        }
    }
}
