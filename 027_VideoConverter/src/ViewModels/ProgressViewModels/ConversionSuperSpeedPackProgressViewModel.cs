/*
 * Drives the conversion progress window that offers the super speed pack. Window activation,
 * deactivation and load commands are forwarded to a child SuperSpeedPackProgressViewModel. Events
 * from the base class start, pause and resume an optional ConversionTimeEstimator. Each
 * progress-time tick recomputes the remaining-time estimate, formats it into Estimation and passes
 * it, with the progress fraction, to the child. The install command stores elapsed time and the
 * last estimate as payment parameters before running the child's install command. Those parameters
 * are cleared again on close.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Analytics;
using Common.DravotoDialogs;
using Common.Models;
using Common.Services;
using Common.Tools;
using ConverterCommon.Models;
using ConverterCommon.Models.ConvertSettings;
using ConverterCommon.Models.Manager;
using ConverterCommon.Services;
using ConverterCommon.ViewModels;
using WelroTo;
using GoCartMonad;
using Monetization.Services;
using Monetization.Wizards;
using VideoConverter.Commands;
using VideoConverter.Models.Analytics;
using VideoConverter.Models.Manager;
using VideoConverter.Properties;
using VideoConverter.Services;
using VideoConverter.ViewModels.SuperSpeedPack;
using ICommand = System.Windows.Input.ICommand;

namespace VideoConverter.ViewModels.ProgressViewModels
{
    sealed partial class ConversionSuperSpeedPackProgressViewModel : ProgressViewModel
    {
        /// <summary>
        /// The constructor wires all event handlers. The local SetFailed marks _conversionFailed
        /// for both a failed conversion and a failed download.
        /// </summary>
        public ConversionSuperSpeedPackProgressViewModel(ProcessManagerBase manager, IOptions options,
            SuperSpeedPackProgressViewModel superSpeedPackProgressViewModel, ISettings settings,
            IDravotoDialogShower dialogShower, IPaymentParametersBuilder paymentParametersBuilder,
            Action updateProgressStateAction,
            IAnalytics analytics, INavigator navigator, ISellingWizardsManager sellingWizardsManager,
            CultureInfo currentCulture, IPresenter slowSpeedAttentionPopupPresenter,
            ISlowSpeedAttentionPopupVisibilityProvider slowSpeedAttentionPopupVisibilityProvider,
            IDravotoPlayer dravotoPlayer, IPackRegistry packRegistry)
            : base(manager, options, settings, dialogShower, updateProgressStateAction, analytics, navigator,
                sellingWizardsManager, dravotoPlayer, packRegistry)
        {
            // Set through the property so that a change notification is raised.
            SuperSpeedPackProgressViewModel = superSpeedPackProgressViewModel;
            _paymentParametersBuilder = paymentParametersBuilder;
            _currentCulture = currentCulture;
            _slowSpeedAttentionPopupPresenter = slowSpeedAttentionPopupPresenter;
            _slowSpeedAttentionPopupVisibilityProvider = slowSpeedAttentionPopupVisibilityProvider;
            _dravotoPlayer = dravotoPlayer;
            _packRegistry = packRegistry;
            BeforeProgressViewShow += OnBeforeProgressViewShow;
            Paused += OnPause;
            Resumed += OnResume;
            ProgressChanged += OnProgressChanged;
            ConversionFailedCompleted += SetFailed;
            DownloadFailedCompleted += SetFailed;

            void SetFailed()
            {
                _conversionFailed = true;
            }
        }

        public ICommand InstallSuperSpeedPackCommand
        {
            // Each command is created on first access and reused on later reads.
            get { return _installSuperSpeedPackCommand ?? (_installSuperSpeedPackCommand = new DelegateCommand(InstallSuperSpeedPack)); }
        }

        public ICommand WindowDeactivatedCommand
        {
            get { return _windowDeactivatedCommand ?? (_windowDeactivatedCommand = new DelegateCommand(WindowDeactivated)); }
        }

        public ICommand WindowActivatedCommand
        {
            get { return _windowActivatedCommand ?? (_windowActivatedCommand = new DelegateCommand(WindowActivated)); }
        }

        public ICommand WindowLoadedCommand
        {
            get { return _windowLoadedCommand ?? (_windowLoadedCommand = new DelegateCommand(WindowLoaded)); }
        }

        public SuperSpeedPackProgressViewModel SuperSpeedPackProgressViewModel
        {
            get { return _superSpeedPackProgressViewModel; }
            set
            {
                _superSpeedPackProgressViewModel = value;
                OnPropertyChanged("SuperSpeedPackProgressViewModel", IsBindingsEnabled);
            }
        }

        public string Estimation
        {
            get { return _estimation; }
            set
            {
                _estimation = value;
                OnPropertyChanged("Estimation", IsBindingsEnabled);
            }
        }

        protected override void OnCloseInternal()
        {
            _paymentParametersBuilder.CleanAdditionalParameters();
            // On close the child is told there is no time left and progress is complete, the same
            // values sent when progress reaches 100.
            _superSpeedPackProgressViewModel?.SetProgressEstimation(TimeSpan.Zero, 1);
        }

        protected override List<ProgressTextLineViewModelBase> CreateProgressTextLineViewModelsList()
        {
            // This variant passes true as the second flag, where the plain conversion progress
            // view model passes false.
            return TextLineViewModelFactory.CreateProgressTextLineViewModelsList(Manager, true, Options,
                Manager.ConvertProperties.Format, () => IsBindingsEnabled, Analytics, _packRegistry, _dravotoPlayer);
        }

        protected override void ShowProgressTime()
        {
            ProgressTime = ConverterCommon.DataConverters.TimeSpanToStringConverter.Convert(DateTime.Now - StartTime, false);
            OnPropertyChanged("ProgressTime", IsBindingsEnabled);
            if (ConversionTimeEstimator != null)
            {
                // The estimate is recomputed on every tick. DoubleProgress is a percentage, and it
                // is divided by 100 to give the child a fraction, so 42.5 becomes 0.425.
                _estimationTimeSpan = ConversionTimeEstimator.GetEstimation(StartTime, Manager.DoubleProgress);
                _superSpeedPackProgressViewModel?.SetProgressEstimation(_estimationTimeSpan, Manager.DoubleProgress / 100);
                // Hours are shown only when the hour component is nonzero: 1:05:30 gives
                // "01:05:30" and 0:04:07 gives "04:07".
                var format = _estimationTimeSpan.Hours > 0 ? @"hh\:mm\:ss" : @"mm\:ss";
                Estimation = _estimationTimeSpan.ToString(format);
            }
        }

        private void OnBeforeProgressViewShow()
        {
            // The child is notified first, and then the estimator starts timing.
            _superSpeedPackProgressViewModel?.HandleConversionStarted();
            ConversionTimeEstimator?.StartEstimation();
        }

        private void WindowDeactivated()
        {
            SuperSpeedPackProgressViewModel.WindowDeactivatedCommand.Execute(null);
        }

        private void WindowActivated()
        {
            SuperSpeedPackProgressViewModel.WindowActivatedCommand.Execute(null);
        }

        private void WindowLoaded()
        {
            _superSpeedPackProgressViewModel?.HandleWindowShown();
        }

        private void OnPause()
        {
            ConversionTimeEstimator?.PauseEstimation();
        }

        private void OnResume()
        {
            ConversionTimeEstimator?.ResumeEstimation();
        }

        private void OnProgressChanged()
        {
            // Completion is detected only at exactly 100, and then the child gets zero remaining
            // time and a full fraction.
            if (InternalProgress == 100)
            {
                _superSpeedPackProgressViewModel?.SetProgressEstimation(TimeSpan.Zero, 1);
            }
        }

        public bool IsExtendedWidth
        {
            get
            {
                var currentCultureLanguage = _currentCulture.TwoLetterISOLanguageName;
                // The comparison is case-insensitive, so a culture language of "de" matches "DE".
                // The setter ignores any value.
                return new[] {"DE", "FR", "RU"}.Any(l => string.Compare(l, currentCultureLanguage, StringComparison.CurrentCultureIgnoreCase) == 0);
            }
            set { }
        }

        private void InstallSuperSpeedPack()
        {
            // Stops conversion-window analytics from being sent once the user chooses to install.
            NeedToSendConversionWindowAnalytics = false;
            
            // The estimate is rounded to whole minutes. Math.Round rounds midpoints to even, so
            // 7.67 minutes gives 8 and 2.5 minutes gives 2.
            var estimation = Convert.ToInt32(Math.Round(_estimationTimeSpan.TotalMinutes));
            var segment = VideoTimeMetricSegmentSelector.GetSegmentByTime(estimation);

            // This value holds whole elapsed minutes, rounded the same way as the estimate.
            var secondsPassed = Convert.ToInt32(Math.Round((DateTime.Now - StartTime).TotalMinutes));
            // These parameters stay in the builder until CleanAdditionalParameters runs in
            // OnCloseInternal.
            _paymentParametersBuilder.SetAdditionalParameter("TimeElapsedSinceConversionStarted", secondsPassed.ToString());
            _paymentParametersBuilder.SetAdditionalParameter("LastEstimation", estimation.ToString());
            _paymentParametersBuilder.SetAdditionalParameter("LastEstimationSegment", segment);
            SuperSpeedPackProgressViewModel.InstallPackCommand.Execute(null);
        }
    }
}
