// Stand-in for the MyDownloader.Core fork's Downloader: fetches the location over HTTP into a file, resuming with a range.
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Threading;
using AlvaLin;

namespace MyDownloader.Core
{
    public class Downloader : IDownloader
    {
        private const uint DestinationError = 0x12u;
        private readonly string _localFile;
        private Thread _thread;
        private volatile bool _paused;
        private long _fileSize = -1;
        private long _transfered;
        private double _rate;

        public Downloader(ResourceLocation location, string localFile)
        {
            ResourceLocation = location;
            _localFile = localFile;
        }

        internal Action<IDownloader> Ended;

        public ResourceLocation ResourceLocation { get; private set; }
        public uint Error { get; private set; }
        public long FileSize { get { return _fileSize < 0 ? _transfered : _fileSize; } }
        public long Transfered { get { return _transfered; } }
        public double Rate { get { return _rate; } }
        public int SpeedLimit { private get; set; }

        public double Progress
        {
            get { return _fileSize > 0 ? Math.Min(100.0, _transfered * 100.0 / _fileSize) : 0; }
        }

        public TimeSpan Left
        {
            get
            {
                return _rate > 0 && _fileSize > 0
                    ? TimeSpan.FromSeconds((_fileSize - _transfered) / _rate)
                    : TimeSpan.Zero;
            }
        }

        public void Start()
        {
            if (_thread != null && _thread.IsAlive)
                return;
            _paused = false;
            Error = 0;
            _thread = new Thread(Run) { IsBackground = true };
            _thread.Start();
        }

        public void Pause()
        {
            _paused = true;
            var thread = _thread;
            if (thread != null && thread != Thread.CurrentThread)
                thread.Join();
        }

        private void Run()
        {
            try
            {
                var request = (HttpWebRequest)WebRequest.Create(ResourceLocation.URL);
                var qualityInfo = ResourceLocation.QualityInfo;
                if (qualityInfo != null)
                {
                    request.CookieContainer = new CookieContainer();
                    request.CookieContainer.Add(SerializeableCookie.Convert(qualityInfo.m_cookie));
                    string userAgent;
                    if (qualityInfo.m_headers.TryGetValue(HttpRequestHeader.UserAgent, out userAgent))
                        request.UserAgent = userAgent;
                }
                if (_transfered > 0)
                    request.AddRange(_transfered);
                using (var response = (HttpWebResponse)request.GetResponse())
                using (var stream = response.GetResponseStream())
                {
                    bool resumed = response.StatusCode == HttpStatusCode.PartialContent;
                    if (!resumed)
                        _transfered = 0;
                    if (response.ContentLength >= 0)
                        _fileSize = _transfered + response.ContentLength;
                    FileStream file;
                    try
                    {
                        file = new FileStream(_localFile, resumed ? FileMode.Append : FileMode.Create, FileAccess.Write);
                    }
                    catch (Exception)
                    {
                        Error = DestinationError;
                        return;
                    }
                    using (file)
                        Copy(stream, file);
                }
                if (!_paused)
                {
                    _fileSize = _transfered;
                    _rate = 0;
                    Ended?.Invoke(this);
                }
            }
            catch (WebException e)
            {
                Error = ConnectionError.FromWebException(e);
                Ended?.Invoke(this);
            }
            catch (IOException)
            {
                Error = ConnectionError.UnknownError;
                Ended?.Invoke(this);
            }
        }

        private void Copy(Stream from, Stream to)
        {
            var buffer = new byte[64 * 1024];
            var watch = Stopwatch.StartNew();
            long startBytes = _transfered;
            int read;
            while (!_paused && (read = from.Read(buffer, 0, buffer.Length)) > 0)
            {
                to.Write(buffer, 0, read);
                _transfered += read;
                double seconds = watch.Elapsed.TotalSeconds;
                if (seconds > 0)
                    _rate = (_transfered - startBytes) / seconds;
                if (SpeedLimit > 0 && _rate > SpeedLimit * 1024.0)
                    Thread.Sleep(50);
            }
        }
    }
}
