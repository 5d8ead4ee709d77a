using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using NLog;
using ValriNo;
using ValriNo.SupportedSite;

namespace AlvaLin
{
    /// <summary>
    /// Turns one address into media info: the site parser reads it, then the detector checks its links.
    /// </summary>
    public class MediaSiteParser
    {
        public enum ParsingResult
        {
            Success,
            InternetProblems,
            NoLinks,
            ParseError,
            Failed = ParseError,
            AnotherSite,
            InvalidRegionError,
            CancelParsing,
            YtdlpIssue,
            YtdlpParsingIssue,
            YtdlpDownloadIssue,
            YtdlpNotfoundIssue
        }

        public enum OperationType
        {
            Parse,
            Detect,
            FFmpegDetect
        }

        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        private readonly ISiteParser _parameters;
        private volatile bool _isCompleted;
        private volatile bool _cancelled;

        /// <summary>
        /// A media file's address is taken as it is; any other address goes to the sniffer.
        /// </summary>
        public MediaSiteParser(string url)
            : this(UrlFile.IsMediaAddress(url) ? new FileParser(url, url) : (ISiteParser)new SnifferSiteParser(url))
        {
            Url = url;
        }

        public MediaSiteParser(ISiteParser parameters)
        {
            _parameters = parameters;
        }

        /// <summary>
        /// Raised when DetectUrlAsync has finished, with LastError, on the synchronization context current when it was called
        /// (a pool thread where there was none).
        /// </summary>
        public event EventHandler<ParsingResult> DetectedUrl;

        public string Url { get; private set; }

        public AbstractInfo MediaInfo { get; private set; }

        public SiteID SiteID
        {
            get { return _parameters.SiteID; }
        }

        public bool IsCompleted
        {
            get { return _isCompleted; }
        }

        public ParsingResult LastError { get; private set; }

        public uint Error { get; private set; }

        public OperationType Operation { get; private set; }

        public void Open()
        {
            _isCompleted = false;
            ThreadPool.QueueUserWorkItem(_ => Parse());
        }

        public void DetectUrlAsync()
        {
            _isCompleted = false;
            var context = SynchronizationContext.Current ?? new SynchronizationContext();
            ThreadPool.QueueUserWorkItem(_ =>
            {
                Parse();
                context.Post(__ => DetectedUrl?.Invoke(this, LastError), null);
            });
        }

        public void Cancel()
        {
            _cancelled = true;
        }

        private void Parse()
        {
            try
            {
                Operation = OperationType.Parse;
                _parameters.GenerateSite();
                var info = _parameters.ParseSite(0, null);
                Error = _parameters.Error;
                if (info == null || Error != 0)
                {
                    LastError = Error == ParserError.CAPTURELIB_EMPTY_LIST ? ParsingResult.NoLinks : ParsingResult.ParseError;
                    return;
                }

                var video = info as SingleVideoInfo;
                if (video != null && !_cancelled)
                {
                    DetectMode mode;
                    AutoDetectHelper.Detect(video, out mode);
                    Operation = mode == DetectMode.FFMPEG ? OperationType.FFmpegDetect : OperationType.Detect;
                    var detector = new Detector();
                    detector.Open(video, mode);
                    while (!detector.isCompleted && !_cancelled)
                        Thread.Sleep(100);
                    if (video.VideoLink.Count == 0)
                    {
                        LastError = ParsingResult.NoLinks;
                        return;
                    }
                }

                MediaInfo = info;
                LastError = ParsingResult.Success;
            }
            catch (WebException ex)
            {
                Logger.Warn("Parsing failed: " + ex.Message);
                Error = ConnectionError.FromWebException(ex);
                LastError = ParsingResult.InternetProblems;
            }
            catch (SocketException ex)
            {
                Logger.Warn("Parsing failed: " + ex.Message);
                Error = ConnectionError.FromSocketException(ex);
                LastError = ParsingResult.InternetProblems;
            }
            catch (Exception ex)
            {
                Logger.Warn("Parsing failed: " + ex.Message);
                LastError = ParsingResult.ParseError;
            }
            finally
            {
                _isCompleted = true;
            }
        }
    }
}
