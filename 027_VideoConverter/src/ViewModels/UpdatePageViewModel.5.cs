using System;
using System.Globalization;
using System.Reflection;
using Common;
using Common.Advertising;
using Common.Advertising.Pages.ViewModel;
using Common.Tools;
using ConverterCommon.Models;
using ElnoRia;
using GAnalytics;

namespace VideoConverter.ViewModels
{
    public partial class UpdatePageViewModel : UpdatePageBase
    {
        public UpdatePageViewModel(IOptions options,
                                   IRegedit regedit,
                                   bool isBusiness,
                                   ApplicationSettings applicationSettings,
                                   AnalyticsCollectorBase analyticsCollector)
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
            // On exactly the third time the notice is shown, the ad counters are reset as well;
            // other counts leave them unchanged.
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

        protected override void DownloadLatestVersion()
        {
            // The counters are reset before the download starts, so pack and sale banners count
            // from zero again after an update.
            SetRegeditCounters();
            base.DownloadLatestVersion();
        }

        protected override UpdateStatus GetUpdateStatus(CultureInfo culture)
        {
            // Business and regular builds check different update channels, both using the running
            // assembly's version and the culture from options, not the culture parameter.
            if (!_isBusiness)
                return AppUpdater.CheckForUpdate(AppType.MiroVia, Assembly.GetExecutingAssembly().GetName().Version,
                            _options.CultureInfo);

            return AppUpdater.CheckForUpdate(AppType.MiroViaBusiness, Assembly.GetExecutingAssembly().GetName().Version,
                _options.CultureInfo);
        }

        /// <summary>
        /// Resets the shown counters of the cross-promotion banners in the registry and of the pack
        /// and sale banners in options.
        /// </summary>
        private void SetRegeditCounters()
        {
            using (var registrySession = _regedit.OpenSession())
            {
                registrySession.SetValue("DravotoAudioConverter_alreadyShowNum", 0);
                registrySession.SetValue("DravotoMusicBox_alreadyShowNum", 0);
                registrySession.SetValue("DravotoVideoDownloader_alreadyShowNum", 0);
                registrySession.SetValue("DravotoYouTubeToMP3Boom_alreadyShowNum", 0);
            }
            _options.GoldPackAlreadyShownTimes = 0;
            _options.SubtitlesPackAlreadyShownTimes = 0;
            _options.SuperSaleAlreadyShownTimes = 0;
        }
    }
}
