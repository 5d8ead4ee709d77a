/*
 * Wraps a single-video result from a site parser as a downloadable track. CreateURLTrack copies
 * the duration and title from the parser's media info. FillProperties then copies video and audio
 * format details from the quality option that Downloader picks. The track reports itself as still
 * calculating until the parser completes.
 */
using System;
using Common.QuavaLia;
using Common.Logs;
using ConverterCommon.DataConverters;
using ConverterCommon.Exceptions;
using ConverterCommon.Images;
using ConverterCommon.Models;
using ConverterCommon.Models.ConvertSettings;
using ConverterCommon.Models.Devices;
using ConverterCommon.Models.Subtitles;
using ConverterCommon.Models.Tracks;
using ConverterCommon.Naming;
using AlvaLin;
using AlvaLin.PluginManager;
using AlvaLin.Stats;
using AlvaLin.SupportedSite;
using WelroTo;
using VideoConverter.Models.Analytics;

namespace VideoConverter.Models.DownloadURL {
    public class URLTrack : URLTrackBase, IParseble {
        public URLTrack(bool useCuda) {
            this._useCuda = useCuda;
        }

        public static URLTrack CreateURLTrack(string urlPath, MediaSiteParser parser, bool useCuda) {
            // Returns null when the parser is null or its media info is not a SingleVideoInfo.
            if (parser?.MediaInfo as SingleVideoInfo == null)
                return null;

            var track = new URLTrack(useCuda) {Parser = parser, LinkInfo = parser.MediaInfo as SingleVideoInfo, URLPath = urlPath};
            track._duration = TimeSpan.FromSeconds(track.LinkInfo.m_duration);
            // A zero duration is replaced by Convert(1), so a zero length is not kept.
            if (track._duration == TimeSpan.Zero) {
                track._duration = MicroSecsToTimeSpanConverter.Convert(1);
            }
            track._title = track.LinkInfo.m_title;
            // The null-conditional check lets a null title fall through to the blank-title
            // fallback below.
            if (track._title?.Length > 200)
                track._title = track._title.Substring(0, 200);

            if (string.IsNullOrWhiteSpace(track._title))
                track._title = QuavaLia.Untitled;

            // The title is passed by ref, so this call may rewrite it in place.
            ConverterBase.ContainsUnwantedSymbols(ref track._title);

            track.DetectResult = DetectResultType.detectSucceded;
            // The range test relies on the numeric order of the SiteID values between the two
            // bounds.
            if (parser.SiteID == SiteID.PornHub || (parser.SiteID >= SiteID.XVideos && parser.SiteID <= SiteID.RedTube)) {
                track.IsAdultVideo = true;
            }
            return track;
        }

        public override void FillProperties(SettingsBase cProps) {
            var qi = Downloader.QualityInfoToDownloadStatic(this, cProps, this._useCuda);
            // With no quality info, the existing formats are left unchanged.
            if (qi == null)
                return;
            

            if (qi.m_video != null) {
                // bitrate
                VideoFormat.Bitrate = VideoFormatWithAspect.Bitrate = qi.m_video.Bitrate;
                // aspect & frame size
                int width = qi.m_video.Width, height = qi.m_video.Height;

                // A non-positive sample aspect is reset to 1:1 on the quality info itself before
                // it is used.
                if (qi.m_video.AspectX <= 0 || qi.m_video.AspectY <= 0) {
                    qi.m_video.AspectX = qi.m_video.AspectY = 1;
                }

                VideoFormatWithAspect.InitBySampleAspect(qi.m_video.Width, qi.m_video.Height, qi.m_video.AspectX, qi.m_video.AspectY);

                if (qi.m_video.AspectX > 0 && qi.m_video.AspectY > 0 && qi.m_video.FrameAspectX > 0 && qi.m_video.FrameAspectY > 0) {
                    // The frame is widened or heightened to match the frame aspect, using integer
                    // division. For example, 720x576 at 16:9 gives 576*16/9 = 1024, which exceeds
                    // 720, so the width becomes 1024.
                    if (width < height*qi.m_video.FrameAspectX/qi.m_video.FrameAspectY) {
                        width = height*qi.m_video.FrameAspectX/qi.m_video.FrameAspectY;
                    } else if (height < width*qi.m_video.FrameAspectY/qi.m_video.FrameAspectX) {
                        height = width*qi.m_video.FrameAspectY/qi.m_video.FrameAspectX;
                    }
                }

                // VideoFormat gets the adjusted size with square pixels, while
                // VideoFormatWithAspect keeps the original size and sample aspect.
                VideoFormat.InitBySampleAspect(width, height, 1, 1);

                // fps
                if (qi.m_video.TimeBaseNum > 0 && qi.m_video.TimeBaseDen > 0) {
                    VideoFormat.TimeBaseDen = VideoFormatWithAspect.TimeBaseDen = qi.m_video.TimeBaseDen;
                    VideoFormat.TimeBaseNum = VideoFormatWithAspect.TimeBaseNum = qi.m_video.TimeBaseNum;
                } else { // default fps
                    // Without a valid time base, both formats fall back to a time base of 1/25.
                    VideoFormat.TimeBaseDen = VideoFormatWithAspect.TimeBaseDen = 25;
                    VideoFormat.TimeBaseNum = VideoFormatWithAspect.TimeBaseNum = 1;
                }
            }

            // audio
            if (qi.m_audio != null) {
                if (AudioFormat == null) {
                  // The audio format is created on demand so the field assignments below have a
                  // target.
                  AudioFormat = new FormatCodecAudio();  
                } 
                AudioFormat.Bitrate = qi.m_audio.Bitrate;
                AudioFormat.Channels = qi.m_audio.Channels;
                AudioFormat.CodecBSTR = qi.m_audio.CodecBSTR;
                AudioFormat.FrameSize = qi.m_audio.FrameSize;
                AudioFormat.SampleRate = qi.m_audio.SampleRate;
                AudioFormat.SampleFormat = qi.m_audio.SampleFormat;
            }
        }

        public override bool IsCalculating() {
            // A track with no parser counts as still calculating.
            return Parser==null || !Parser.IsCompleted;
        }
    }
}
