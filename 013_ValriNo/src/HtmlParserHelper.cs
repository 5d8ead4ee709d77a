namespace ValriNo
{
    using System;
    using System.Net.Sockets;

    using GlobalSettings;

    using ValriNo.SupportedSite;

    /// <summary>
    /// The html parser helper.
    /// </summary>
    public static class HtmlParserHelper
    {
        #region Public Methods
        /// <summary>
        /// The try find.
        /// </summary>
        /// <param name="url">
        /// The url.
        /// </param>
        /// <param name="snifferEnabled">
        /// The sniffer enabled.
        /// </param>
        /// <returns>
        /// The <see cref="AbstractSite"/>.
        /// </returns>
        public static AbstractSite TryFind(ref string url, bool snifferEnabled)
        {
            Uri uri;
            if (!Uri.TryCreate(url, UriKind.Absolute, out uri))
            {
                url = "http://" + url;
                uri = new Uri(url);
            }
            
            // Matching is plain substring search on the host in this order, so the first hit wins;
            // "break" or "atom" can match unrelated hosts, and "vk" matches any host containing
            // those letters.
            if (uri.Host.Contains("myvideo"))
            {
                return new MyVideo();
            }

            if (uri.Host.Contains("xvideos"))
            {
                return new xVideos();
            }

            if (uri.Host.Contains("tube8"))
            {
                return new Tube8();
            }

            if (uri.Host.Contains("youjizz"))
            {
                return new YouJizz();
            }

            if (uri.Host.Contains("jizzhut"))
            {
                return new JizzHut();
            }

            if (uri.Host.Contains("redtube"))
            {
                return new RedTube();
            }

            if (uri.Host.Contains("xnxx"))
            {
                return new XNXX();
            }

            if (uri.Host.Contains("xhamster"))
            {
                return new xHamster();
            }

            if (uri.Host.Contains("photobucket"))
            {
                return new Photobucket();
            }

            if (uri.Host.Contains("break"))
            {
                return new Break();
            }

            if (uri.Host.Contains("dailymotion"))
            {
                return new Dailymotion();
            }

            if (uri.Host.Contains("liveleak"))
            {
                return new LiveLeak();
            }

            if (uri.Host.Contains("metacafe"))
            {
                return new Metacafe();
            }

            // Only this rule also checks the full address, so "ytsearch" anywhere in the URL
            // selects YouTube.
            if (uri.Host.Contains("www.youtube.com") || uri.Host.Contains("youtu.be")
                || uri.AbsoluteUri.Contains("ytsearch"))
            {
                return new YouTube();
            }

            if (uri.Host.Contains("veoh"))
            {
                return new Veoh();
            }

            if (uri.Host.Contains("pornotube"))
            {
                return new PornoTube();
            }

            if (uri.Host.Contains("facebook"))
            {
                return new Facebook();
            }

            if (uri.Host.Contains("stupidvideos"))
            {
                return new StupidVideos();
            }

            if (uri.Host.Contains("mtvmusic"))
            {
                return new MtvNetworkService();
            }

            if (uri.Host.Contains("mtv"))
            {
                return new MtvNetworkService();
            }

            if (uri.Host.Contains("nicovideo"))
            {
                return new NicoVideo();
            }

            if (uri.Host.Contains("youporn"))
            {
                return new YouPorn();
            }

            if (uri.Host.Contains("video.google"))
            {
                return new GoogleVideo();
            }

            if (uri.Host.Contains("hulu"))
            {
                return new Hulu();
            }

            if (uri.Host.Contains("rtl-now"))
            {
                return new RtlNow();
            }

            // Never reached: the same host test earlier already returned.
            if (uri.Host.Contains("video.google"))
            {
                return new GoogleVideo();
            }

            if (uri.Host.Contains("vevo"))
            {
                return new Vevo();
            }

            if (uri.Host.Contains("tubeplus"))
            {
                return new TunePlus();
            }

            if (uri.Host.Contains("comedycentral") || uri.Host.Contains("thedailyshow")
                || uri.Host.Contains("southparkstudios") || uri.Host.Contains("colbertnation")
                || uri.Host.Contains("atom") || uri.Host.Contains("jokes") || uri.Host.Contains("ultimatefighter")
                || uri.Host.Contains("tvland") || uri.Host.Contains("vh1"))
            {
                return new MtvNetworkService();
            }

            if (uri.Host.Contains("vkontakte") || uri.Host.Contains("vk"))
            {
                return new VKontakte();
            }

            if (uri.Host.Contains("rutube"))
            {
                return new Rutube();
            }

            if (uri.Host.Contains("video.mail.ru"))
            {
                return new VideoMail();
            }

            if (uri.Host.Contains("video.yandex.ru"))
            {
                return new VideoYandex();
            }

            if (uri.Host.Contains("movieclips"))
            {
                return new MovieClips();
            }

            if (uri.Host.Contains("howcast"))
            {
                return new Howcast();
            }

            if (uri.Host.Contains("myspace"))
            {
                return new MySpace();
            }

            if (uri.Host.Contains("vimeo"))
            {
                return new Vimeo();
            }

            if (uri.Host.Contains("ted.com"))
            {
                return new Ted();
            }

            if (uri.Host.Contains("say-move.org"))
            {
                return new Saymove();
            }

            if (uri.Host.Contains("video.fc2.com"))
            {
                return new VideoFc2();
            }

            if (uri.Host.Contains("himado.in"))
            {
                return new HimadoIn();
            }

            if (uri.Host.Contains("pandora.tv"))
            {
                return new Pandora();
            }

            if (uri.Host.Contains("pideo.net"))
            {
                return new Pideo();
            }

            if (uri.Host.Contains("56.com"))
            {
                return new _56com();
            }

            if (uri.Host.Contains("youku"))
            {
                return new YoukuNet();
            }

            if (uri.Host.Contains("pornhub"))
            {
                return new PornHub();
            }

            if (uri.Host.Contains("globotv"))
            {
                return new Globotv();
            }

            // Unknown hosts never fail here; they go to a generic handler chosen by the sniffer
            // flag.
            if (!snifferEnabled)
            {
                return new YouTubeFollower();
            }
            else
            {
                return new CaptureLibSite();
            }
        }
        #endregion

        #region Internal Methods

        /// <summary>
        /// Throws rather than returning a result: no DNS, proxy failure, or a refused connection to
        /// the target host and port all surface as exceptions.
        /// </summary>
        internal static void IsAlive(string url)
        {
            CheckInternet();
            var uri = new Uri(url);
            // The connection only proves reachability; the client is never closed here.
            var tcpClient = new TcpClient(uri.Host, uri.Port);
        }

        private static void CheckInternet()
        {
            try
            {
                // A failed name lookup is taken to mean no internet at all, whatever the cause.
                System.Net.Dns.GetHostEntry("www.google.com");
            }
            catch
            {
                throw new InternetNotConnectedException();
            }

            try
            {
                // The proxy is only tested when one is configured; an empty setting skips this.
                if (!string.IsNullOrEmpty(HttpGen.Instance().GlobalInfo.m_proxy))
                {
                    var request = HttpGen.Instance().CreateRequest("https://www.google.com");
                    // Ten seconds, in milliseconds.
                    request.Timeout = 10000;
                    HttpGen.Instance().GetResponse(request)?.Close();
                }
            }
            catch
            {
                // Any failure in this block, including a timeout, is reported as a proxy error.
                throw new ProxyErrorException();
            }
        }
        #endregion
    }
}
