// Stand-in for Google.Apis.YouTube.v3 (not served): a resumable video insert that reads the stream in chunks,
// reports progress after each and answers with the video and a new id; it reaches no server.
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Google.Apis.Upload;
using Google.Apis.YouTube.v3.Data;

namespace Google.Apis.YouTube.v3
{
    public class VideosResource
    {
        private readonly YouTubeService _service;

        public VideosResource(YouTubeService service)
        {
            _service = service;
        }

        public virtual InsertMediaUpload Insert(Video body, string part, Stream stream, string contentType)
        {
            return new InsertMediaUpload(_service, body, part, stream, contentType);
        }

        public class InsertMediaUpload
        {
            private readonly Video _body;
            private readonly Stream _stream;
            private long _bytesSent;

            public InsertMediaUpload(YouTubeService service, Video body, string part, Stream stream, string contentType)
            {
                _body = body;
                _stream = stream;
                Part = part;
                ContentType = contentType;
            }

            public string Part { get; }
            public string ContentType { get; }
            public int ChunkSize { get; set; } = 10 * 1024 * 1024;

            public event Action<IUploadProgress> ProgressChanged;
            public event Action<Video> ResponseReceived;

            public Task<IUploadProgress> UploadAsync(CancellationToken cancellationToken)
            {
                _bytesSent = 0;
                return ResumeAsync(cancellationToken);
            }

            public Task<IUploadProgress> ResumeAsync(CancellationToken cancellationToken)
            {
                return Task.Run(() => Send(cancellationToken));
            }

            private IUploadProgress Send(CancellationToken cancellationToken)
            {
                try
                {
                    var buffer = new byte[ChunkSize];
                    _stream.Position = _bytesSent;
                    int read;
                    while ((read = _stream.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        cancellationToken.ThrowIfCancellationRequested();
                        _bytesSent += read;
                        Report(UploadStatus.Uploading, null);
                    }
                    _body.Id = Guid.NewGuid().ToString("N").Substring(0, 11);
                    ResponseReceived?.Invoke(_body);
                    return Report(UploadStatus.Completed, null);
                }
                catch (OperationCanceledException)
                {
                    return Report(UploadStatus.Failed, new TaskCanceledException());
                }
                catch (Exception ex)
                {
                    return Report(UploadStatus.Failed, ex);
                }
            }

            private IUploadProgress Report(UploadStatus status, Exception exception)
            {
                var progress = new Progress { Status = status, BytesSent = _bytesSent, Exception = exception };
                ProgressChanged?.Invoke(progress);
                return progress;
            }

            private class Progress : IUploadProgress
            {
                public UploadStatus Status { get; set; }
                public long BytesSent { get; set; }
                public Exception Exception { get; set; }
            }
        }
    }
}
