using AlvaLin;
using PrineLinSourceLib;
using WelroTo;

namespace ValriNo
{
    public static partial class DetectorHelper
    {
        /// <summary>
        /// Copies the duration (in seconds; the source gives microseconds) and the first video and audio track formats of an opened source.
        /// </summary>
        private static void ProcessOpen(MediaSourceFile mSource, DetectResult r)
        {
            r.duration = mSource.Duration / 1000000;
            var video = mSource.GetTrackCodecFormat((int)FM_TrackType.FM_TRACK_VIDEO, 0) as FormatCodecVideo;
            if (video != null)
                r.QualityInfo.m_video = new FormatCodecVideoAdapter(video);
            var audio = mSource.GetTrackCodecFormat((int)FM_TrackType.FM_TRACK_AUDIO, 0) as FormatCodecAudio;
            if (audio != null)
                r.QualityInfo.m_audio = new FormatCodecAudioAdapter(audio);
        }
    }
}
