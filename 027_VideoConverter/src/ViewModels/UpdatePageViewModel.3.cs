using System;
using System.Reflection;
using Common;
using Common.Advertising.Pages.ViewModel;
using Common.Tools;
using ConverterCommon.Models;
using ElnoRia;
using GAnalytics;

namespace VideoConverter.ViewModels
{
	public partial class UpdatePageViewModel : UpdatePageBase
	{
		public UpdatePageViewModel(IOptions options, IRegedit regedit, 
			bool isBusiness, ApplicationSettings applicationSettings, AnalyticsCollectorBase analyticsCollector) 
			: base(applicationSettings, analyticsCollector)
		{
			_options = options;
			_regedit = regedit;
			_isBusiness = isBusiness;
		}

		public override string NewVersionIsAvailable
		{
			get { return MiroVia.NewVersionIsAvailable; }
		}

		public override void Show()
		{
			base.Show();

			// On exactly the third showing, the cross-promotion counters are reset once.
			if (_applicationSettings.UpdateAlreadyShownTimes == 3)
			{
				SetRegeditCounters();
			}
		}

		public override string ImageSource
		{
			get { return "/MiroVia;component/Resources/New-converter.png"; }
		}

		public override string TextForeground
		{
			get { return "#FFc56638"; }
		}

		/// <summary>
		/// The counters are reset before the download begins so other offers start again from zero.
		/// </summary>
		protected override void DownloadLatestVersion()
		{
			SetRegeditCounters();
			base.DownloadLatestVersion();
		}

		protected override UpdateStatus GetUpdateStatus(System.Globalization.CultureInfo culture)
		{
			// Consumer and business builds query different update channels with the same assembly
			// version and culture.
			if (!_isBusiness)
			{
#pragma warning disable 618
				return AppUpdater.CheckForUpdate(AppType.ConverterConsumer, Assembly.GetExecutingAssembly().GetName().Version, _options.CultureInfo);
#pragma warning restore 618
			}

			return AppUpdater.CheckForUpdate(AppType.ConverterBusiness, Assembly.GetExecutingAssembly().GetName().Version, _options.CultureInfo);
		}

		private void SetRegeditCounters()
		{
			using (IRegistrySession session = _regedit.OpenSession())
			{
				session.SetValue("DravotoAudioConverter_alreadyShowNum", 0);
				session.SetValue("DravotoMusicBox_alreadyShowNum", 0);
				session.SetValue("DravotoVideoDownloader_alreadyShowNum", 0);
				session.SetValue("DravotoYouTubeToMP3Boom_alreadyShowNum", 0);
			}

			_options.GoldPackAlreadyShownTimes = 0;
			_options.SubtitlesPackAlreadyShownTimes = 0;
			_options.SuperSaleAlreadyShownTimes = 0;
		}
	}
}
