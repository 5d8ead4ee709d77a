/*
 * Holds the video key length and the base URLs to which a video key is appended.
 */
using System.Collections.Generic;

namespace SubtitleDownloaderLib
{
    static class Constants
    {
        static int m_keyLength = 11;
        static string m_closedCaptionListUrl = "http://video.google.com/timedtext?type=list&v=";
        static string m_annotationUrl = "http://www.google.com/reviews/y/read2?video_id=";

        public static string ClosedCaptionListUrl
        {
            get
            {
                return m_closedCaptionListUrl;
            }
        }

        public static string AnnotationUrl
        {
            get
            {
                return m_annotationUrl;
            }
        }

        public static int KeyLength
        {
            get
            {
                return m_keyLength;
            }
        }

        /// <summary>
        /// Only closed captions are listed, so detection fetches just that source. Static
        /// initializers run in textual order, so the URL field must stay declared above this
        /// dictionary or null would be stored.
        /// </summary>
        public static Dictionary<SubtitleType, string> DetectUrls = new Dictionary<SubtitleType, string>()
        {
            {SubtitleType.CLOSED_CAPTION, m_closedCaptionListUrl}
        };
    }
}
