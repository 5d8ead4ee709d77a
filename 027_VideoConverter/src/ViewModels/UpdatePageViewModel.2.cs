using Common.Advertising.Pages;
using Common.Advertising.Pages.ViewModel;
using ConverterCommon.Models;
using ElnoRia;
using Common.Tools;
using System;
using Common;
using GAnalytics;
using System.Reflection;

namespace VideoConverter.ViewModels
{
    public partial class UpdatePageViewModel : UpdatePageBase
    {
        public override string NewVersionIsAvailable
        {
            get { return MiroVia.NewVersionIsAvailable; }
        }

        public UpdatePageViewModel(
            IOptions options,
            IRegedit regedit,
            bool isBusiness,
            ApplicationSettings applicationSettings,
            GAnalytics.AnalyticsCollectorBase analyticsCollector)
            : base(applicationSettings, analyticsCollector)
        {
            _options = options;
            _regedit = regedit;
            _isBusiness = isBusiness;
        }

        /// <summary>
        /// On the third showing, the other offers' display counters are reset as well.
        /// </summary>
        public override void Show()
        {
            base.Show();
            if (_applicationSettings.UpdateAlreadyShownTimes == 3)
                SetRegeditCounters();
        }

        public override String ImageSource
        {
            get
            {
                return "/MiroVia;component/Resources/New-converter.png";
            }
        }
        public override String TextForeground
        {
            get
            {
                return "#FFc56638";
            }
        }

        /// <summary>
        /// The counters are reset before the download starts, so they are already cleared if the
        /// download ends the current session.
        /// </summary>
        protected override void DownloadLatestVersion()
        {
            SetRegeditCounters();
            base.DownloadLatestVersion();
        }

        protected override UpdateStatus GetUpdateStatus(System.Globalization.CultureInfo culture)
        {
            // The business and non-business editions check for updates under different application
            // types, each using the running assembly's version.
            if (!_isBusiness)
            {
                return AppUpdater.CheckForUpdate(AppType.VideoConverter,
                   Assembly.GetExecutingAssembly().GetName().Version,
                   _options.CultureInfo);
            }
            else
            {
                return AppUpdater.CheckForUpdate(AppType.BusinessVideoConverter,
                    Assembly.GetExecutingAssembly().GetName().Version,
                    _options.CultureInfo);
            }
        }

        /// <summary>
        /// Sets the display counters back to zero for the other applications' promotions (in the
        /// registry) and for the in-app pack and sale offers (in the options).
        /// </summary>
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
