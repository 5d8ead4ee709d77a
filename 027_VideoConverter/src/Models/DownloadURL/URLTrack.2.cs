/*
 * Turns a parsed media-site link into a track. CreateURLTrack builds it from a parser whose
 * MediaInfo is a SingleVideoInfo, copying the duration and a cleaned-up title, and flagging
 * certain site IDs. FillProperties later asks Downloader for the quality to fetch under the given
 * settings. It copies that quality's bitrate, frame geometry, time base and audio parameters into
 * the track's formats. IsCalculating reports pending work while the parser is missing or
 * unfinished.
 */
using System;
using System.Text;
using AlvaLin;
using VideoConverter.Models.ConvertSettings;
using ConverterCommon.DataConverters;
using Common;

namespace VideoConverter.Models.DownloadURL
{
    public class URLTrack : ConverterCommon.Models.Tracks.URLTrackBase
    {
        public URLTrack(bool useCuda)
        {
            // Passed to Downloader in FillProperties when choosing the quality.
            _useCuda = useCuda;
        }

        public static URLTrack CreateURLTrack(string urlPath, MediaSiteParser parser, bool useCuda)
        {
            // Returns null when the parser is null or its MediaInfo is not a SingleVideoInfo, so
            // callers must check for null.
            if (parser?.MediaInfo as SingleVideoInfo == null)
                return null;
            URLTrack initURLTrack = new URLTrack(useCuda) { Parser = parser };
            initURLTrack.LinkInfo = parser.MediaInfo as SingleVideoInfo;
            initURLTrack.URLPath = urlPath;

            // m_duration is read as seconds; a zero value is replaced by
            // MicroSecsToTimeSpanConverter.Convert(1) so the duration is not zero.
            initURLTrack._duration = TimeSpan.FromSeconds(initURLTrack.LinkInfo.m_duration);

            if (initURLTrack._duration == TimeSpan.Zero)
                initURLTrack._duration = MicroSecsToTimeSpanConverter.Convert(1);

            initURLTrack._title = initURLTrack.LinkInfo.m_title;
            // The title is cut to 200 characters first; a blank title then becomes
            // QuavaLia.Untitled, and the by-ref call may change it further.
            if (initURLTrack._title != null && initURLTrack._title.Length > 200)
                initURLTrack._title = initURLTrack._title.Substring(0, 200);

            if (string.IsNullOrWhiteSpace(initURLTrack._title))
                initURLTrack._title = QuavaLia.Untitled;

            ConverterCommon.Models.ConverterBase.ContainsUnwantedSymbols(ref initURLTrack._title);

            initURLTrack.DetectResult = DetectResultType.Ok;

            // The listed site IDs set IsAdultVideo; any other ID leaves it at its default.
            switch (parser.SiteID)
            {
                case SiteID.Pornhub:
                case SiteID.WorldStarHipHop:
                case SiteID.ADaily:
                case SiteID.UOL:
                case SiteID.Fanpop:
                case SiteID.YouTube:
                case SiteID.PornoXO:
                case SiteID.YouPorn:
                case SiteID.PornHD:
                case SiteID.XVideos:
                    initURLTrack.IsAdultVideo = true;
                    break;

                default:
                    //nothing to do
                    break;
            }
            return initURLTrack;
        }

        public override void FillProperties(ConverterCommon.Models.ConvertSettings.SettingsBase cProps)
        {
            QualityInfo defQualityInfo = Downloader.QualityInfoToDownloadStatic(this, cProps, _useCuda);
            // When no quality is found, the formats are left unchanged.
            if (defQualityInfo == null)
                return;
            if (defQualityInfo.m_video != null)
            {
                int width = defQualityInfo.m_video.Width;
                int height = defQualityInfo.m_video.Height;
                VideoFormat.Bitrate = VideoFormatWithAspect.Bitrate = defQualityInfo.m_video.Bitrate;


                // Non-positive sample aspect values are replaced by 1:1 in the returned
                // QualityInfo itself, before they are used below.
                if (defQualityInfo.m_video.AspectX <= 0 || defQualityInfo.m_video.AspectY <= 0)
                {
                    defQualityInfo.m_video.AspectX = defQualityInfo.m_video.AspectY = 1;
                }
                VideoFormatWithAspect.InitBySampleAspect(defQualityInfo.m_video.Width,
                    defQualityInfo.m_video.Height, defQualityInfo.m_video.AspectX,
                    defQualityInfo.m_video.AspectY);

                //Deal with pixel aspect change
                if (defQualityInfo.m_video.AspectX > 0 && defQualityInfo.m_video.AspectY > 0 &&
                    defQualityInfo.m_video.FrameAspectX > 0 && defQualityInfo.m_video.FrameAspectY > 0
                    )
                {
                    // Stretches the shorter side so width:height matches the frame aspect, using
                    // integer division; for example 720×576 at 16:9 gives 576 × 16 / 9 = 1024 >
                    // 720, so width becomes 1024.
                    if (width < height * defQualityInfo.m_video.FrameAspectX / defQualityInfo.m_video.FrameAspectY)
                        width = height * defQualityInfo.m_video.FrameAspectX / defQualityInfo.m_video.FrameAspectY;
                    else if (height < width * defQualityInfo.m_video.FrameAspectY / defQualityInfo.m_video.FrameAspectX)
                        height = width * defQualityInfo.m_video.FrameAspectY / defQualityInfo.m_video.FrameAspectX;
                }

                // VideoFormat gets the corrected display size with square pixels, while
                // VideoFormatWithAspect keeps the stored size and its sample aspect.
                VideoFormat.InitBySampleAspect(width, height, 1, 1);

                // Both parts must be positive to be used; otherwise both formats fall back to
                // 1/25.
                if (defQualityInfo.m_video.TimeBaseNum > 0 && defQualityInfo.m_video.TimeBaseDen > 0)
                {
                    VideoFormat.TimeBaseDen = VideoFormatWithAspect.TimeBaseDen = defQualityInfo.m_video.TimeBaseDen;
                    VideoFormat.TimeBaseNum = VideoFormatWithAspect.TimeBaseNum = defQualityInfo.m_video.TimeBaseNum;
                }
                else
                {
                    VideoFormat.TimeBaseDen = VideoFormatWithAspect.TimeBaseDen = 25;
                    VideoFormat.TimeBaseNum = VideoFormatWithAspect.TimeBaseNum = 1;
                }
            }
            if (defQualityInfo.m_audio != null)
            {
                // Created on demand so the six audio fields can be copied into it.
                if (AudioFormat == null)
                {
                    AudioFormat = new WelroTo.FormatCodecAudio();
                }
                AudioFormat.Bitrate = defQualityInfo.m_audio.Bitrate;
                AudioFormat.Channels = defQualityInfo.m_audio.Channels;
                AudioFormat.CodecBSTR = defQualityInfo.m_audio.CodecBSTR;
                AudioFormat.FrameSize = defQualityInfo.m_audio.FrameSize;
                AudioFormat.SampleRate = defQualityInfo.m_audio.SampleRate;
                AudioFormat.SampleFormat = defQualityInfo.m_audio.SampleFormat;
            }
        }

        public override bool IsCalculating()
        {
            // True while no parser is attached or the parser has not finished.
            return Parser == null || Parser.IsCompleted == false;
        }
    }
}
