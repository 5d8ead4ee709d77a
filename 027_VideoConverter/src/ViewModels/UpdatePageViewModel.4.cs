using System.Globalization;
using System.Reflection;
using Common.Advertising.Pages.ViewModel;
using Common.Tools;
using ConverterCommon.Models;
using ElnoRia;
using GAnalytics;

namespace VideoConverter.ViewModels
{
    public partial class UpdatePageViewModel : UpdatePageBase
    {
        public UpdatePageViewModel(IOptions options, IRegedit regedit, bool isBusiness, Common.ApplicationSettings applicationSettings, AnalyticsCollectorBase analyticsCollector)
            : base(applicationSettings, analyticsCollector)
        {
            _options = options;
            _regedit = regedit;
            _isBusiness = isBusiness;
        }
        public override string NewVersionIsAvailable
        {
            get
            {
                return MiroVia.NewVersionIsAvailable;
            }
        }

        public override void Show()
        {
            base.Show();
            // Counters are reset only when the page is shown with the counter exactly at 3.
            if (_applicationSettings.UpdateAlreadyShownTimes == 3)
            {
                SetRegeditCounters();
            }
        }

        public override string ImageSource
        {
            get
            {
                return "/MiroVia;component/Resources/New-converter.png";
            }
        }

        public override string TextForeground
        {
            get
            {
                return "#FFc56638";
            }
        }

        protected override void DownloadLatestVersion()
        {
            // Counters are reset before the download starts, so they are cleared even if the base
            // download fails.
            SetRegeditCounters();
            base.DownloadLatestVersion();
        }

        /// <summary>
        /// The culture argument is ignored; the options culture is used instead.
        /// </summary>
        protected override UpdateStatus GetUpdateStatus(CultureInfo culture)
        {
            // Business builds check the business edition channel, all others the consumer edition,
            // both using this assembly's version.
            if (_isBusiness)
            {
                return AppUpdater.CheckForUpdate(AppType.FVCBusiness, Assembly.GetExecutingAssembly().GetName().Version, _options.CultureInfo);
            }

            return AppUpdater.CheckForUpdate(AppType.FVC, Assembly.GetExecutingAssembly().GetName().Version, _options.CultureInfo);
        }

        /// <summary>
        /// Resets the promotion show counters in the registry and in options to zero so those
        /// offers can appear again after the update.
        /// </summary>
        private void SetRegeditCounters()
        {
            using (IRegistrySession _session = _regedit.OpenSession())
            {
                _session.SetValue("DravotoAudioConverter_alreadyShowNum", 0);
                _session.SetValue("DravotoMusicBox_alreadyShowNum", 0);
                _session.SetValue("DravotoVideoDownloader_alreadyShowNum", 0);
                _session.SetValue("DravotoYouTubeToMP3Boom_alreadyShowNum", 0);
            }

            _options.GoldPackAlreadyShownTimes = 0;
            _options.SubtitlesPackAlreadyShownTimes = 0;
            _options.SuperSaleAlreadyShownTimes = 0;
        }
    }
}
