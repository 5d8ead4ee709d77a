/*
 * Builds a download track from a site parser's single-video info and later fills its video and
 * audio formats from the quality the downloader picks. CreateURLTrack must be used to set Parser,
 * LinkInfo and URLPath; the constructor alone leaves them unset. FillProperties depends on those
 * values and on the CUDA flag given at construction. IsCalculating reports progress from the same
 * Parser.
 */
using ConverterCommon.Models.Tracks;
using Common;
using Common.Tools;
using ConverterCommon.Models;
using ConverterCommon.Models.ConvertSettings;
using ConverterCommon.DataConverters;
using AlvaLin;
using WelroTo;
using System;
using System.Linq;
using Downloader = VideoConverter.Models.DownloadURL.Downloader;
using DetectResultType = ConverterCommon.Models.Tracks.URLTrackBase.DetectResultType;

namespace VideoConverter.Models.DownloadURL
{
	#region class URLTrack
	/// <summary> Track to be downloaded. </summary>
	public class URLTrack : URLTrackBase, IParseble
	{
		#region Class Methods

		/// <summary>
		/// The CUDA flag is only stored here; FillProperties passes it to the downloader when
		/// choosing a quality.
		/// </summary>
		public URLTrack(bool useCuda)
		{
			_useCuda = useCuda;
		}

		/// <summary> Create track. </summary>
		public static URLTrack CreateURLTrack(String urlPath, MediaSiteParser parser, bool useCuda)
		{
			// Returns null when there is no parser or its media info is not a SingleVideoInfo, so
			// callers must check for null.
			if ((parser == null) || !(parser.MediaInfo is SingleVideoInfo))
				return null;

			URLTrack track = new URLTrack(useCuda)
			{
				Parser = parser,
				LinkInfo = parser.MediaInfo as SingleVideoInfo,
				URLPath = urlPath
			};
			
			// A zero duration is replaced with one microsecond, so the track never reports a zero
			// length.
			track._duration = TimeSpan.FromSeconds(track.LinkInfo.m_duration);
			if (track._duration == TimeSpan.Zero)
				track._duration = MicroSecsToTimeSpanConverter.Convert(1);

			// set initial title
			track._title = track.LinkInfo.m_title;
			// The null-conditional comparison is false for a null title, so only titles over 200
			// characters are cut.
			if (track._title?.Length > 200)
				track._title = track._title.Substring(0, 200);
			// This runs after truncation, so a null or blank title gets the placeholder name.
			if (String.IsNullOrWhiteSpace(track._title))
				track._title = QuavaLia.Untitled;
			ConverterBase.ContainsUnwantedSymbols(ref track._title);
			
			track.DetectResult = DetectResultType.OK;

			// Site IDs not listed here leave both flags at their defaults.
			switch(parser.SiteID)
			{
				case SiteID.BDSM:
				case SiteID.CliphuntlerComBDSM:
				case SiteID.CliphuntlerComBDSM_loops:
				case SiteID.CliphuntlerComTOP:
				case SiteID.CliphuntlerComBlonde:
				case SiteID.CliphuntlerComBrunette:
				case SiteID.CliphuntlerComClips:
				case SiteID.CliphuntlerComCumshot:
				case SiteID.CliphuntlerComShemale:
				case SiteID.CliphuntlerCombonus:
				case SiteID.EPYX_OVER_18:
					track.IsAdultVideo = true;
					break;
				case SiteID.YOUTUBE_COM:
					track.HasNewCodec = true;
					break;
			}

			return track;
		}
		#endregion
		#region Base Class Member Overrides

		public override void FillProperties(SettingsBase cProps)
		{
			// If no quality is chosen, the method returns and the existing formats stay unchanged.
			AlvaLin.QualityInfo vi = Downloader.QualityInfoToDownloadStatic(this, cProps, _useCuda);
			if (vi == null)
				return;

			// video
			if (vi.m_video != null)
			{
				int w = vi.m_video.Width;
				int h = vi.m_video.Height;
				VideoFormat.Bitrate = VideoFormatWithAspect.Bitrate = vi.m_video.Bitrate;

				if ((vi.m_video.AspectX <= 0) || (vi.m_video.AspectY <= 0))
					vi.m_video.AspectX = vi.m_video.AspectY = 1;
				VideoFormatWithAspect.InitBySampleAspect(vi.m_video.Width, vi.m_video.Height, vi.m_video.AspectX, vi.m_video.AspectY);

				// Integer math grows the short side to match the frame aspect: for 720x576 at
				// 16:9, 576*16/9 = 1024, so w becomes 1024.
				if (vi.m_video.AspectX > 0 && vi.m_video.AspectY > 0 && vi.m_video.FrameAspectX > 0 && vi.m_video.FrameAspectY > 0)
				{
					if (w < h * vi.m_video.FrameAspectX / vi.m_video.FrameAspectY)
						w = h * vi.m_video.FrameAspectX / vi.m_video.FrameAspectY;
					else if (h < w * vi.m_video.FrameAspectY / vi.m_video.FrameAspectX)
						h = w * vi.m_video.FrameAspectY / vi.m_video.FrameAspectX;
				}
				// VideoFormat gets the display size with square pixels, while
				// VideoFormatWithAspect keeps the stored size and its sample aspect.
				VideoFormat.InitBySampleAspect(w, h, 1, 1);
				// An explicit time base comes first, then the frame rate rounded to an integer
				// over 1, then 25/1.
				if (vi.m_video.TimeBaseNum > 0 && vi.m_video.TimeBaseDen > 0)
				{
					VideoFormat.TimeBaseDen = VideoFormatWithAspect.TimeBaseDen = vi.m_video.TimeBaseDen;
					VideoFormat.TimeBaseNum = VideoFormatWithAspect.TimeBaseNum = vi.m_video.TimeBaseNum;
				}
				else if (vi.m_video.FrameRate > 0)
				{
					VideoFormat.TimeBaseDen = VideoFormatWithAspect.TimeBaseDen = Convert.ToInt32(vi.m_video.FrameRate);
					VideoFormat.TimeBaseNum = VideoFormatWithAspect.TimeBaseNum = 1;
				}
				else
				{
					VideoFormat.TimeBaseDen = VideoFormatWithAspect.TimeBaseDen = 25;
					VideoFormat.TimeBaseNum = VideoFormatWithAspect.TimeBaseNum = 1;
				}
			}

			// audio
			FormatCodecAudioAdapter audio = vi.m_audio;
			if (vi is YouTubeQualityInfo ytqi)
			{
				// Only switches to the best audio stream when some audio entry has a nonzero codec
				// ID and one has a positive bitrate; otherwise the audio attached to the chosen
				// quality is kept.
				if (ytqi._audioInfos.Any(i => (i.m_audio.CodecID) != 0))
					audio = ytqi.GetBestAudioQuality()?.m_audio ?? audio;
			}
			if (audio != null)
			{
				// An existing AudioFormat is reused and overwritten field by field.
				if (AudioFormat == null)
					AudioFormat = new FormatCodecAudio();

				AudioFormat.Bitrate		= audio.Bitrate;
				AudioFormat.Channels	= audio.Channels;
				AudioFormat.CodecBSTR	= audio.CodecBSTR;
				AudioFormat.FrameSize	= audio.FrameSize;
				AudioFormat.SampleRate	= audio.SampleRate;
				AudioFormat.SampleFormat = (FM_SampleFormat)audio.SampleFormat;
			}
		}

		///  Is track currently downloaded?
		public override bool IsCalculating()
		{
			// A track without a parser counts as still calculating.
			return Parser == null || !Parser.IsCompleted;
		}
		#endregion		
	}
	#endregion
}
