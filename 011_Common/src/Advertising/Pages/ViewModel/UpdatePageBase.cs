using System;
using System.Globalization;
using System.Windows.Input;
using Common.Commands;
using Common.Tools.Web;
using Common.ViewModels;
using ElnoRia;
using GAnalytics;

namespace Common.Advertising.Pages.ViewModel
{
    /// <summary>
    /// The banner that offers the program's new version when the update server has one; Download runs the online installer,
    /// or opens the new version's download address when there is none.
    /// </summary>
    public abstract class UpdatePageBase : ViewModelBase, IAdvertisingPage
    {
        protected readonly ApplicationSettings _applicationSettings;
        protected readonly AnalyticsCollectorBase _analyticsCollector;
        private readonly Action _runOnlineInstaller;
        private ICommand _downloadCommand;
        private UpdateStatus? _updateStatus;

        protected UpdatePageBase(ApplicationSettings applicationSettings, AnalyticsCollectorBase analyticsCollector, Action runOnlineInstaller = null)
        {
            _applicationSettings = applicationSettings;
            _analyticsCollector = analyticsCollector;
            _runOnlineInstaller = runOnlineInstaller;
        }

        public event EventHandler UpdateAdvertising;

        public abstract string NewVersionIsAvailable { get; }

        public abstract string ImageSource { get; }

        public abstract string TextForeground { get; }

        public ICommand DownloadCommand => _downloadCommand ?? (_downloadCommand = new DelegateCommand(DownloadLatestVersion));

        /// <summary>
        /// The update server is asked once; the banner chosen again later answers from its first reply.
        /// </summary>
        public bool NeedToShow()
        {
            if (_updateStatus == null)
                _updateStatus = GetUpdateStatus(new CultureInfo(_applicationSettings.Culture));
            return _updateStatus == UpdateStatus.NewVersion;
        }

        /// <summary>
        /// Counts the showings in the settings.
        /// </summary>
        public virtual void Show()
        {
            _applicationSettings.UpdateAlreadyShownTimes++;
        }

        public virtual void UnShow()
        {
        }

        protected abstract UpdateStatus GetUpdateStatus(CultureInfo culture);

        protected virtual void DownloadLatestVersion()
        {
            if (_runOnlineInstaller != null)
            {
                _runOnlineInstaller();
            }
            else if (!string.IsNullOrEmpty(AppUpdater.UpdateInformation?.DownloadURL))
            {
                new UrlOpener().OpenUrl(new Uri(AppUpdater.UpdateInformation.DownloadURL));
            }
        }

        protected virtual void OnUpdateAdvertising()
        {
            UpdateAdvertising?.Invoke(this, EventArgs.Empty);
        }
    }
}
