using System;
using System.Windows.Input;
using Common.Advertising;
using Common.Advertising.Pages.ViewModel;
using Common.Services;
using Common.Tools.License;
using GAnalytics.GAnalytics;
using GAnalytics.Parameters;
using VideoConverter.Commands;

namespace VideoConverter.ViewModels.Packs.Advertising
{
    /// <summary>
    /// A pack's banner on the conversion window: shown, unless the program is a business one or the pack is licensed, when the
    /// advertising server has a new version of it and it was shown fewer times than the server allows; Install starts the pack's purchase.
    /// </summary>
    public abstract class SomePackAdvertisingOnConversionViewModel : ViewModelBase, IAdvertisingPage
    {
        private readonly IAdvertisingShowCounter _advertisingShowCounter;
        private readonly IAdvertisingProvider _advertisingProvider;
        private readonly IDelayedGAnalyticsCollector<OnceSendParameter> _collector;
        private readonly ILicenseManager _licenseManager;
        private readonly Func<string, IParameter> _createEvent;
        private readonly Func<string, string, IParameter> _createLabeledEvent;
        private readonly bool _isBusiness;
        private readonly Action _install;
        private bool _needToShow;
        private ICommand _installCommand;

        protected SomePackAdvertisingOnConversionViewModel(IAdvertisingShowCounter advertisingShowCounter, IAdvertisingProvider advertisingProvider,
            IDelayedGAnalyticsCollector<OnceSendParameter> collector, ILicenseManager licenseManager, Func<string, IParameter> createEvent,
            Func<string, string, IParameter> createLabeledEvent, bool isBusiness, Action install, Action<Action> checkShowRunner,
            IFileCountSurveyDetector fileCountSurveyDetector)
        {
            _advertisingShowCounter = advertisingShowCounter;
            _advertisingProvider = advertisingProvider;
            _collector = collector;
            _licenseManager = licenseManager;
            _createEvent = createEvent;
            _createLabeledEvent = createLabeledEvent;
            _isBusiness = isBusiness;
            _install = install;
            checkShowRunner(CheckShow);
        }

        public event EventHandler UpdateAdvertising;

        public ICommand InstallCommand
        {
            get { return _installCommand ?? (_installCommand = new DelegateCommand(Install)); }
        }

        public bool NeedToShow()
        {
            return _needToShow;
        }

        public void Show()
        {
            _advertisingShowCounter.Increment();
            _collector.Add(new OnceSendParameter(_createEvent("Show")).ShouldSend());
        }

        public void UnShow()
        {
        }

        private void CheckShow()
        {
            _needToShow = !_isBusiness && !_licenseManager.EnsureLicenseIsValid() && _advertisingProvider.CheckShow();
            if (_needToShow)
                UpdateAdvertising?.Invoke(this, EventArgs.Empty);
        }

        private void Install()
        {
            _collector.Add(new OnceSendParameter(_createLabeledEvent("Click", "Install")).ShouldSend());
            _install();
        }
    }
}
