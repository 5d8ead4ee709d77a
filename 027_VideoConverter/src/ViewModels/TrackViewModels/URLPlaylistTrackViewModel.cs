/*
 * The view model for a playlist fetched from a URL. Setting Track hooks each child video's parser
 * and starts detecting it asynchronously. DetectedURL then either records the site type and
 * duration, or shows one error dialog and deletes the playlist item. Title falls back to the
 * parser URL while no track is set, and the edit button is always shown while rename is always
 * hidden.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows;
using Common;
using Common.DravotoDialogs;
using GAnalytics.Common;
using Common.Services;
using ConverterCommon.Enums;
using ConverterCommon.Models.Tracks;
using ConverterCommon.Services;
using ConverterCommon.Tools;
using ConverterCommon.ViewModels;
using AlvaLin;
using ConverterCommon.DataConverters;
using VideoConverter.Commands;
using VideoConverter.Models.DownloadURL;
using VideoConverter.Tools;
using ConverterCommon.Models;
using NLog;
using Common.Tools;
using VideoConverter.Views.TrackClientWatermark;
using VideoConverter.Services;
using VideoConverter.Models;
using Analytics.Events.FVC;
using Toggling;
using Monetization;
using Monetization.Wizards;
using Analytics;

namespace VideoConverter.ViewModels.TrackViewModels
{
	public partial class URLPlaylistTrackViewModel : UrlTrackViewModel
	{
		public URLPlaylistTrackViewModel(URLPlayListTrack parentTrack, string parentTitle, string defaultImageUrl, bool join, IAnalyticsCollectorProvider collectorProvider, IEnvironmentProvider environmentProvider,
			ApplicationSettings applicationSettings, ITrackClientWatermarkUiService trackClientWatermarkUiService, WatermarkEditorViewModel watermarkEditorViewModel, IAnalytics analytics,
            ISellingWizardsManager sellingWizardsManager, ILicenseValidator megaPackLicenseValidator)
            : base(parentTrack, parentTitle, defaultImageUrl, join, collectorProvider, environmentProvider, applicationSettings, trackClientWatermarkUiService, watermarkEditorViewModel, analytics,
            sellingWizardsManager, megaPackLicenseValidator)
		{
			// Going through the setter rather than the field is what starts detection for every
			// video in the playlist.
			Track = parentTrack;
		}

		public URLPlayListTrack Track
		{
			get { return _track; }
			set
			{
				_track = value;

				foreach (URLTrack urlTrack in _track.VideoTracks)
				{
					// C# foreach gives each pass its own urlTrack, so each handler reports for its
					// own video.
					urlTrack.Parser.DetectedUrl += (sender, result) => DetectedURL(urlTrack, result);
					urlTrack.Parser.DetectUrlAsync();
				}
			}
		}

		public override string Title
		{
			get
			{
				// Before a track exists, the URL is shown and writes to the title are dropped.
				return _track == null ? Parser.Url : base.Title;
			}
			set
			{
				if (_track != null)
				{
					base.Title = value;
				}
			}
		}

		public override string Duration
		{
			get
			{
				return TimeSpanToStringConverter.Convert(Track.Duration,includeMs: false);
			}
		}

		/// <summary>
		/// True when every video has a parser object; an empty playlist also gives true.
		/// </summary>
		private bool IsAllVideosParsed => Track.VideoTracks.All(x => x.Parser != null);

		public bool IsLoadingInfoMessageVisible => FoundlingBuildConfigToggle.IsEnabledStatic && !IsAllVideosParsed;

		public override bool IsEditButtonVisible
		{
			get
			{
				return true;
			}
		}

        public override bool IsRenameButtonVisible
        {
            get
            {
                return false;
            }
        }

		private void DetectedURL(URLTrack track, MediaSiteParser.ParsingResult result)
		{
			if (result == MediaSiteParser.ParsingResult.Success)
			{
				// FFmpegDetect success counts as a supported site; any other successful operation
				// counts as a known media site.
				if (track.Parser.Operation == MediaSiteParser.OperationType.FFmpegDetect)
				{
					track.DetectResult = URLTrackBase.DetectResultType.SupportedSite;
				}
				else
				{
					track.DetectResult = URLTrackBase.DetectResultType.KnownMediaSite;
				}

				// The duration is taken from the parsed info in seconds; for example, 95 becomes
				// 00:01:35. It is compared with the old value so that Duration is raised only on a
				// real change.
				var duration = ((Track)track).Duration;
				((Track)track).Duration = TimeSpan.FromSeconds((track.Parser.MediaInfo as SingleVideoInfo).m_duration);

				if (duration != ((Track)track).Duration)
				{
					OnPropertyChanged("Duration");
				}
			}
			else
			{
				// Windows count minus dialog count equals 1 only when exactly one non-dialog
				// window is open. For example, a main window with two dialogs gives 3 - 2 = 1,
				// while a second non-dialog window suppresses both the message and the delete.
				int dialogCount = Application.Current.Windows.OfType<DravotoDialogView>().Count();

				var shower = new DravotoDialogShower();
				if (Application.Current.Windows.Count - dialogCount == 1)
				{
					string title = null, text = null;

					switch (result)
					{
						case MediaSiteParser.ParsingResult.AnotherSite:
							title = QuavaLia.MsgTitleSiteNotSupported;
							text = QuavaLia.MsgTextSiteNotSupported;
							break;
						case MediaSiteParser.ParsingResult.Failed:
						case MediaSiteParser.ParsingResult.YtdlpIssue:
						case MediaSiteParser.ParsingResult.YtdlpParsingIssue:
						case MediaSiteParser.ParsingResult.YtdlpDownloadIssue:
						case MediaSiteParser.ParsingResult.YtdlpNotfoundIssue:
							title = QuavaLia.MsgTitleGetInfoFailed;
							text = QuavaLia.MsgTextGetInfoFailed;
							break;
						case MediaSiteParser.ParsingResult.InternetProblems:
							title = QuavaLia.MsgTitleConnectionError;
							text = QuavaLia.MsgTextConnectionError;
							break;
						case MediaSiteParser.ParsingResult.InvalidRegionError:
							title = QuavaLia.MsgTitleWrongCountry;
							text = QuavaLia.MsgTextWrongCountry;
							break;
						case MediaSiteParser.ParsingResult.NoLinks:
							title = QuavaLia.MsgTitleNoVideo;
							text = QuavaLia.MsgTextNoVideo;
							break;
						// A cancelled parse returns at once, so the playlist item is not deleted.
						case MediaSiteParser.ParsingResult.CancelParsing:
							return;

					}

					if (title != null)
					{
						shower.Show(title, text);
					}
					// After any other failure the item removes itself; a result with no matching
					// case is deleted without a dialog.
					DeleteCommand.Execute(this);
				}
			}
		}
	}
}
