/*
 * Event that pairs a type string and a file id with a VideoFileInfoExtractor.MediaInfoData
 * instance. The file id and media info sit in readonly fields behind get-only properties, so none
 * of the three values can change after construction.
 */
using Analytics.Media;

namespace Analytics.Events
{
    public class MediaInfoEvent : IEvent
    {
        private readonly string _fileId;
        private readonly VideoFileInfoExtractor.MediaInfoData _mediaInfo;

        public MediaInfoEvent(string type, string fileId, VideoFileInfoExtractor.MediaInfoData mediaInfo)
        {
            _fileId = fileId;
            _mediaInfo = mediaInfo;
            Type = type;
        }

        public string FileId
        {
            get { return _fileId; }
        }

        public VideoFileInfoExtractor.MediaInfoData MediaInfo
        {
            get { return _mediaInfo; }
        }

        public string Type { get; }
    }
}
