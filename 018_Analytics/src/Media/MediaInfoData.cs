/*
 * Carries one file's media details plus the user, session, application and parameters version, so
 * serializing it yields a single analytics payload.
 */
using Analytics.Events;

namespace Analytics.Media
{
    /// <summary>
    /// Main purpose of MediaInfoData class is to store media info for sending it to analytics service
    /// </summary>
    public class MediaInfoData : MediaInfoEvent
    {
        readonly string _userId;
        readonly string _sessionId;
        readonly string _application;
        readonly int _parametersVersion;
        readonly string _type;

        /// <summary>
        /// The type, file id and extracted info go to the MediaInfoEvent base;
        /// VideoFileInfoExtractor.MediaInfoData is the nested extractor result, not this class.
        /// </summary>
        public MediaInfoData(string userId, string sessionId, string fileId, string application, int parametersVersion, string type, VideoFileInfoExtractor.MediaInfoData mediaInfo) : base(type, fileId, mediaInfo)
        {
            _userId = userId;
            _sessionId = sessionId;
            _application = application;
            _parametersVersion = parametersVersion;
            _type = type;
        }

        public string UserId => _userId;

        public string SessionId => _sessionId;

        public string Application => _application;

        public int ParametersVersion => _parametersVersion;

        public string Type => _type;
    }
}
