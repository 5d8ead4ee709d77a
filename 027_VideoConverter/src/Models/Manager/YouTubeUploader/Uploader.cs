using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using ConverterCommon.Models.Manager;
using NewApiYouTubeUpload;
using NLog;
using VideoConverter.Models.ConvertSettings;

namespace VideoConverter.Models.Manager.YouTubeUploader
{
    /// <summary>
    /// Uploads the job's videos to YouTube one at a time through NewApiYouTubeUploader. Each queued
    /// source reports its state and percent by its index in UploadSourceQueue; the job is done when
    /// TrackCount sources have ended.
    /// </summary>
    public class Uploader
    {
        private static readonly Logger _logger = LogManager.GetCurrentClassLogger();

        private readonly YouTubeSettings _settings;
        private readonly YouTubeAuthorizationProvider _authorizationProvider;
        private readonly NewApiYouTubeUploader _uploader;
        private readonly SynchronizationContext _context;
        private readonly object _sync = new object();
        private int _currentIndex = -1;
        private long _uploadedDuration;
        private int _trackCount;

        public Uploader(YouTubeSettings settings)
        {
            _settings = settings;
            _context = SynchronizationContext.Current;
            // The consent page opens in the user's browser; the answer comes back to the local redirect page.
            _authorizationProvider = new YouTubeAuthorizationProvider(url => Process.Start(url));
            _uploader = new NewApiYouTubeUploader(_authorizationProvider, !settings.RememberLoginPassword);
            _uploader.ProgressChanged += percent => Post(() => UploaderProgressChanged(percent));
            _uploader.ResponseReceived += videoId => Post(() => UploaderResponseReceived(videoId));
        }

        public event Action<int> UploadFinished;

        public event Action<int> StateChanged;

        public event Action<int> PercentChanged;

        public event Action<string, string> PlayListLinkCreated;

        public List<UploadSource> UploadSourceQueue { get; } = new List<UploadSource>();

        public OperationState State { get; private set; }

        public double Progress { get; private set; }

        /// <summary>
        /// Microseconds of all the job's uploads; progress is weighted by it.
        /// </summary>
        public long TotalDuration { get; set; }

        /// <summary>
        /// The job's uploads; lowered when a conversion or download fails, the job ends once as many have ended.
        /// </summary>
        public int TrackCount
        {
            get { return _trackCount; }
            set
            {
                _trackCount = value;
                if (State == OperationState.Working)
                    CheckFinished();
            }
        }

        public GoogleAuthorizationResult Authorize()
        {
            return _authorizationProvider.Authorize();
        }

        public void Init(long totalDuration)
        {
            UploadSourceQueue.Clear();
            TotalDuration = totalDuration;
            TrackCount = 0;
            Progress = 0;
            _uploadedDuration = 0;
            _currentIndex = -1;
            State = OperationState.None;
        }

        /// <summary>
        /// Queues a video of a job of trackCount uploads and starts it when nothing is uploading;
        /// false (the source queued in error) when its file is missing.
        /// </summary>
        public bool Upload(UploadSource source, bool first, int trackCount)
        {
            TrackCount = trackCount;
            source.State = OperationState.Wait;
            UploadSourceQueue.Add(source);
            if (first || State == OperationState.None)
                State = OperationState.Working;

            if (!File.Exists(source.FileName))
            {
                _logger.Error("Upload: file not found " + source.FileName);
                source.State = OperationState.Error;
                CheckFinished();
                return false;
            }

            if (_currentIndex == -1 && State == OperationState.Working)
                StartNextUpload();
            return true;
        }

        public void Stop()
        {
            if (State != OperationState.Working)
                return;
            _uploader.Stop();
            State = OperationState.Paused;
            SetCurrentState(OperationState.Paused);
        }

        public void Resume()
        {
            if (State != OperationState.Paused)
                return;
            State = OperationState.Working;
            SetCurrentState(OperationState.Working);
            _uploader.Resume();
        }

        public void Cancel()
        {
            if (State != OperationState.Working && State != OperationState.Paused)
                return;
            _uploader.Cancel();
            SetCurrentState(OperationState.Cancelled);
            _currentIndex = -1;
            State = OperationState.Cancelled;
        }

        private void StartNextUpload()
        {
            _currentIndex = UploadSourceQueue.FindIndex(s => s.State == OperationState.Wait);
            if (_currentIndex == -1)
                return;
            UploadSource source = UploadSourceQueue[_currentIndex];
            SetCurrentState(OperationState.Working);
            string privacyStatus = _settings.YoutubeIsPrivate ? "private" : "public";
            _uploader.Upload(source.FileName, source.Name, string.Empty, new string[0], privacyStatus);
        }

        private void SetCurrentState(OperationState state)
        {
            if (_currentIndex < 0 || _currentIndex >= UploadSourceQueue.Count)
                return;
            UploadSourceQueue[_currentIndex].State = state;
            StateChanged?.Invoke(_currentIndex);
        }

        private void UploaderProgressChanged(int percent)
        {
            if (_currentIndex < 0 || UploadSourceQueue[_currentIndex].State != OperationState.Working)
                return;
            UploadSource source = UploadSourceQueue[_currentIndex];
            source.Percent = percent;
            if (TotalDuration > 0)
                Progress = 100d * (_uploadedDuration + source.Duration * percent / 100d) / TotalDuration;
            PercentChanged?.Invoke(_currentIndex);
        }

        private void UploaderResponseReceived(string videoId)
        {
            if (_currentIndex < 0)
                return;
            int index = _currentIndex;
            UploadSource source = UploadSourceQueue[index];
            source.VideoID = videoId;
            source.Percent = 100;
            source.State = OperationState.Done;
            _uploadedDuration += source.Duration;
            if (TotalDuration > 0)
                Progress = 100d * _uploadedDuration / TotalDuration;
            UploadFinished?.Invoke(index);
            StartNextUpload();
            CheckFinished();
        }

        /// <summary>
        /// The job ends when TrackCount uploads have ended: done, or in error when one failed.
        /// </summary>
        private void CheckFinished()
        {
            int ended = UploadSourceQueue.Count(s => s.State == OperationState.Done || s.State == OperationState.Error);
            if (_currentIndex != -1 || ended < TrackCount)
                return;
            State = UploadSourceQueue.Any(s => s.State == OperationState.Error) ? OperationState.Error : OperationState.Done;
        }

        /// <summary>
        /// The upload's callbacks run one at a time, on the thread that made the uploader when it has a context.
        /// </summary>
        private void Post(Action action)
        {
            Action serialized = () =>
            {
                lock (_sync)
                    action();
            };
            if (_context != null)
                _context.Post(_ => serialized(), null);
            else
                serialized();
        }
    }
}
