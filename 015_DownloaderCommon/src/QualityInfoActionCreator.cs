/*
 * Visitor that turns a quality description into the action that downloads it and leaves the result
 * in DownloadAction. A plain QualityInfo yields a single DownloadAction that writes straight to
 * the target path. A YouTubeQualityInfo yields separate video and audio downloads into temporary
 * paths, grouped in a DownloadActionCompositor. That group is wrapped in a
 * ConvertAfterDownloadAction together with a mix action that combines both files into the target
 * path through ffmpeg. The constructor only stores dependencies, and each Visit call overwrites
 * DownloadAction.
 */
using System;
using DownloaderCommon.Actions;
using DownloaderCommon.ErrorHandlers;
using AlvaLin;
using MyDownloader.Core;

namespace DownloaderCommon
{
    public class QualityInfoActionCreator : IQualityInfoVisitor
    {
        public QualityInfoActionCreator(SingleVideoInfo videoInfo, IErrorHandler errorHandler, bool isPersistent, IDownloader downloader, String path, IMediaPathCreator mediaPathCreator, int segmentCount, IFileOperations fileOperations)
        {
            _videoInfo = videoInfo;
            _errorHandler = errorHandler;
            _isPersistent = isPersistent;
            _downloader = downloader;
            _path = path;
            _mediaPathCreator = mediaPathCreator;
            _segmentCount = segmentCount;
            _fileOperations = fileOperations;
        }

        public void Visit(YouTubeQualityInfo youTubeQualityInfo)
        {
            String videoPath = _mediaPathCreator.CreateRandomPathInTempFolder();
            String audioPath = _mediaPathCreator.CreateRandomPathInTempFolder();
            // Paths already stored on the quality info are reused, so a repeated visit writes to
            // the same temporary files; the two fresh random paths are kept only on the first
            // visit.
            if (youTubeQualityInfo.PathLocator == null)
            {
                youTubeQualityInfo.PathLocator = new PathLocator(videoPath, audioPath);
            }
            else
            {
                videoPath = youTubeQualityInfo.PathLocator.VideoPath;
                audioPath = youTubeQualityInfo.PathLocator.AudioPath;
            }

            IDownloadAction videoAction =
                new DownloadAction(
                    _videoInfo,
                    youTubeQualityInfo,
                    videoPath,
                    _errorHandler,
                    _segmentCount,
                    _fileOperations,
                    _isPersistent,
                    _downloader);

            // The audio download gets a new SingleVideoInfo and the best audio quality, and is not
            // given the persistence flag or the downloader that the video download receives.
            IDownloadAction audioAction =
                new DownloadAction(
                    new SingleVideoInfo(),
                    youTubeQualityInfo.GetBestAudioQuality(),
                    audioPath,
                    _errorHandler,
                    _segmentCount,
                    _fileOperations);

            // Mixes the two temporary files into _path using the quality's format type; a new
            // FfmpegHelper is created here instead of being passed in.
            IStatefulProcess mixAction = new VideoAudioMixAction(
                videoPath,
                audioPath,
                _path,
                new FfmpegHelper(),
                youTubeQualityInfo.m_formatType);

            DownloadAction = new ConvertAfterDownloadAction(
                mixAction,
                new DownloadActionCompositor()
                    {
                        videoAction,
                        audioAction
                    });
        }

        public void Visit(QualityInfo qualityInfo)
        {
            DownloadAction = new DownloadAction(_videoInfo, qualityInfo, _path, _errorHandler, _segmentCount, _fileOperations, _isPersistent, _downloader);
        }

        /// <summary>
        /// Null until one of the Visit overloads has run.
        /// </summary>
        public IDownloadAction DownloadAction { get; private set; }

        private readonly SingleVideoInfo _videoInfo;
        private readonly IErrorHandler _errorHandler;
        private readonly bool _isPersistent;
        private readonly IDownloader _downloader;
        private readonly String _path;
        private readonly IMediaPathCreator _mediaPathCreator;
        private readonly int _segmentCount;
        private readonly IFileOperations _fileOperations;
    }
}
