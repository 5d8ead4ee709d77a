using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Threading;
using Analytics;
using Common;
using ConverterCommon.Models;
using AlvaLin;

namespace VideoConverter.Models.DownloadURL
{
    public partial class Downloader
    {
        /// <summary> Share of a source's progress taken by an audio-only download before its audio is extracted. </summary>
        private const long ExtractAudioPercent = 90;

        private readonly IOptions _options;
        private readonly ApplicationSettings _applicationSettings;
        private readonly IAnalytics _analytics;
        private readonly List<DownloadSource> _downloadSourceQueue;
        private readonly BackgroundWorker _pauseResumeWorker;
        private DispatcherTimer _timer;
        private int _currentTrackIndex;
        private MediaSiteParser.ParsingResult _lastParserError;
        private DownloadError _lastDownloaderError;
    }
}
