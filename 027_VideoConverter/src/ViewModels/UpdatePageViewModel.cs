using ConverterCommon.Models;
using ElnoRia;
using System;
using System.Globalization;
using System.Reflection;
using Common;
using Common.Advertising.Pages;
using Common.Advertising.Pages.ViewModel;
using Common.Tools;
using Common.Tools.AvailableDomain;
using GAnalytics;

namespace VideoConverter.ViewModels
{
    public partial class UpdatePageViewModel : UpdatePageBase
    {
        private readonly IOptions _options;
        private readonly IRegedit _regedit;
        private readonly bool _isBusiness;

        public UpdatePageViewModel(IOptions options, IRegedit regedit, bool isBusiness,
            ApplicationSettings applicationSettings, AnalyticsCollectorBase analyticsCollector,
            Action runOnlineInstaller)
            : base(applicationSettings, analyticsCollector, runOnlineInstaller)
        {
            _options = options;
            _regedit = regedit;
            _isBusiness = isBusiness;
        }

        public override string NewVersionIsAvailable => MiroVia.NewVersionIsAvailable;
        public override void Show()
        {
            // On the third showing, all promotion counters are reset as well.
            base.Show();
            if (_applicationSettings.UpdateAlreadyShownTimes == 3)
                SetRegeditCounters();
        }

        public override string ImageSource => "/MiroVia;component/Resources/New-converter.png";
        public override string TextForeground => "#FFc56638";

        protected override void DownloadLatestVersion()
        {
            // Counters are reset before the download starts, so they are cleared even if the
            // download does not finish.
            SetRegeditCounters();
            base.DownloadLatestVersion();
        }

        protected override UpdateStatus GetUpdateStatus(CultureInfo culture)
        {
            // Business and standard builds check for updates under separate application types,
            // both using the running assembly's version and the UI culture from options.
            return _isBusiness
                ? AppUpdater.CheckForUpdate(AppType.DravotoVideoConverterBusiness,
                    Assembly.GetExecutingAssembly().GetName().Version, _options.CultureInfo,
                    () => AvailableDomain.Get())
                : AppUpdater.CheckForUpdate(AppType.DravotoVideoConverter,
                    Assembly.GetExecutingAssembly().GetName().Version, _options.CultureInfo, () => AvailableDomain.Get());
        }

        /// <summary>
        /// Resets the shown counts for other product promotions in the registry, along with the
        /// in-app pack and sale counters, back to 0.
        /// </summary>
        private void SetRegeditCounters()
        {
            using (var session = _regedit.OpenSession())
            {
                session.SetValue(@"DravotoAudioConverter_alreadyShowNum", 0);
                session.SetValue(@"DravotoMusicBox_alreadyShowNum", 0);
                session.SetValue(@"DravotoVideoDownloader_alreadyShowNum", 0);
                session.SetValue(@"DravotoYouTubeToMP3Boom_alreadyShowNum", 0);
            }
            _options.GoldPackAlreadyShownTimes = 0;
            _options.SubtitlesPackAlreadyShownTimes = 0;
            _options.SuperSaleAlreadyShownTimes = 0;
        }
    }
}
