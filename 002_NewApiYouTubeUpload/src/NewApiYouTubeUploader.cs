/*
 * Uploads one local video file to YouTube as a resumable, chunked insert and reports progress and
 * the new video's id through events. Upload gets a credential from the provider, builds the
 * service and request, and keeps the request, file stream and cancellation source in fields. Stop
 * cancels the running request, Resume continues it with a new token, and Cancel also closes the
 * file. When a response arrives, the stream is closed and ResponseReceived fires. These calls
 * share one set of fields, so one instance handles one upload at a time.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Google.Apis.Auth.OAuth2;
using Google.Apis.Services;
using Google.Apis.Upload;
using Google.Apis.YouTube.v3;
using Google.Apis.YouTube.v3.Data;

namespace NewApiYouTubeUpload
{
    public class NewApiYouTubeUploader
    {
        /// <summary>
        /// Denominator for progress percentages; it is set to 0 after a failed upload so later
        /// progress reports 0.
        /// </summary>
        private long _fileSize;

        private VideosResource.InsertMediaUpload _videosInsertRequest;
        private CancellationTokenSource _tokenSource;
        private FileStream _fileStream;

        public event Action<int> ProgressChanged;
        public event Action<string> ResponseReceived;

        private readonly YouTubeAuthorizationProvider _youTubeAuthorizationProvider;
        /// <summary>
        /// The method is async void, so callers cannot await it, and a cancelled upload ends
        /// quietly instead of throwing.
        /// </summary>
        public async void Upload(string filePath, string videoTitle, string videoDescription, string[] tags, string privacyStatus)
        {
            UserCredential credential = _youTubeAuthorizationProvider.GetUserCredential();
            YouTubeService youtubeService = InitializeYouTubeService(credential);

            Video video = GetVideo(videoTitle, videoDescription, tags, privacyStatus);
            // The stream stays open after Upload returns, because the upload and Resume read from
            // it; it is closed by Cancel or by the response handler.
            _fileStream = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
            _fileSize = _fileStream.Length;

            _videosInsertRequest = youtubeService.Videos.Insert(video, "snippet,status", _fileStream, "video/*");
            _videosInsertRequest.ChunkSize = GetOptimalChunkSize(_fileSize);
            _videosInsertRequest.ProgressChanged += videosInsertRequest_ProgressChanged;
            _videosInsertRequest.ResponseReceived += videosInsertRequest_ResponseReceived;

            _tokenSource = new CancellationTokenSource();

            try
            {
                await _videosInsertRequest.UploadAsync(_tokenSource.Token);
            }
            catch (TaskCanceledException)
            {
            }
        }

        public NewApiYouTubeUploader(YouTubeAuthorizationProvider youTubeAuthorizationProvider, bool forceLogin)
        {
            _youTubeAuthorizationProvider = youTubeAuthorizationProvider;
            if (forceLogin)
                _youTubeAuthorizationProvider.ResetAuthorization();
        }

        private static int GetOptimalChunkSize(long fileSize)
        {
            const int MinimumChunkSize = 262144; //256K
            const int PercentageOfCompletition = 1; //Updates every 1%
            // Aims for a chunk per 1% of the file, rounded down to a multiple of 256K with 256K as
            // the floor. For example, 50,000,000 bytes gives 500,000, which rounds down to
            // 262,144; 104,857,600 gives exactly 1,048,576; 10 MB rounds down to 0 and is raised
            // to 262,144.
            long chunkSize = fileSize/(100/PercentageOfCompletition);
            return (int) Math.Max(MinimumChunkSize, chunkSize - chunkSize % MinimumChunkSize);
        }

        public async void Resume()
        {
            // Resumes only after Stop or Cancel has requested cancellation; otherwise the upload
            // is still running or was never started.
            if (_tokenSource == null || !_tokenSource.IsCancellationRequested)
                return;

            // A cancelled source can't be reused, so the resumed upload gets a new one that Stop
            // can cancel again.
            _tokenSource = new CancellationTokenSource(); 

            try
            {
                await _videosInsertRequest.ResumeAsync(_tokenSource.Token);
            }
            catch (TaskCanceledException)
            {
            }
        }

        private static YouTubeService InitializeYouTubeService(UserCredential credential)
        {
            return new YouTubeService(new BaseClientService.Initializer()
                {
                    HttpClientInitializer = credential,
                    ApplicationName = Assembly.GetExecutingAssembly().GetName().Name
                });
        }

        private static Video GetVideo(string videoTitle, string videoDescription, string[] tags, string privacyStatus)
        {
            return new Video
            {
                Snippet = new VideoSnippet
                {
                    Title = videoTitle,
                    Description = videoDescription,
                    Tags = tags,
                    CategoryId = "22"
                },
                Status = new VideoStatus
                {
                    PrivacyStatus = privacyStatus
                }
            };
        }

        /// <summary>
        /// Unlike Stop, this closes the file, so the upload cannot continue afterwards.
        /// </summary>
        public void Cancel()
        {
            Stop();
            if (_fileStream != null)
            {
                _fileStream.Dispose();
                _fileStream = null;
            }
        }

        public void Stop()
        {
            if (_tokenSource != null)
                _tokenSource.Cancel();
        }

        /// <summary>
        /// For example, 524,288 bytes sent of 1,048,576 gives 50. A file size of zero returns 0
        /// instead of dividing by zero.
        /// </summary>
        private int CalculatePercentage(long bytesSent)
        {
            if (_fileSize == 0)
                return 0;
            return (int) ((bytesSent*100)/_fileSize);
        }

        private void videosInsertRequest_ProgressChanged(IUploadProgress progress)
        {
            switch (progress.Status)
            {
                case UploadStatus.Uploading:
                    if (ProgressChanged != null)
                        ProgressChanged(CalculatePercentage(progress.BytesSent));
                    break;
                case UploadStatus.Failed:
                    // A failure caused by Stop or Cancel is not treated as an error, so Resume can
                    // still report real percentages.
                    if ((progress.Exception is TaskCanceledException) == false)
                    {
                        Console.WriteLine("An error prevented the upload from completing.\n{0}", progress.Exception);
                        _fileSize = 0;
                    }
                    break;
            }
        }

        /// <summary>
        /// Runs once the server has returned the created video; the id is passed on to subscribers.
        /// </summary>
        private void videosInsertRequest_ResponseReceived(Video video)
        {
            _fileStream.Dispose();
            _fileStream = null;
            if (ResponseReceived != null)
                ResponseReceived(video.Id);
        }
    }
}
