/*
 * Stands for annotation tracks, but detection returns NOT_IMPLEMENTED without filling subInfos and
 * parsing returns null, so callers keep the input entry unchanged.
 */
using System.Collections.Generic;

namespace SubtitleDownloaderLib
{
    class Annotation : SubtitleBase
    {
        public static Errors detectSubtitleInfo(string content, string videoKey, ref List<SubtitleInfo> subInfos)
        {
            return Errors.NOT_IMPLEMENTED;
        }

        public override SubtitleInfo parseSubtitles(SubtitleInfo subInfo)
        {
            return null;
        }
    }
}
