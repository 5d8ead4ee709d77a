/*
 * Drives the progress window for conversions that use the super speed pack. It shows a
 * remaining-time estimate instead of elapsed time and forwards window events and progress to the
 * pack's own view model. The constructor hooks the show, pause, resume and progress events to the
 * optional ConversionTimeEstimator, which therefore starts, pauses and resumes with the
 * conversion. Each ShowProgressTime call stores the latest estimate in _estimationTimeSpan.
 * InstallSuperSpeedPack later reads that value and sends it with the elapsed time as payment
 * parameters, and OnCloseInternal clears those parameters. Both closing and reaching 100% reset
 * the pack's estimate to zero time at full progress.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Input;
using Analytics;
using Common.DravotoDialogs;
using Common.Services;
using Common.Tools;
using ConverterCommon.Models;
using ConverterCommon.Models.ConvertSettings;
using ConverterCommon.Models.Manager;
using ConverterCommon.ViewModels;
using Monetization.Wizards;
using VideoConverter.Commands;
using VideoConverter.Models.Analytics;
using VideoConverter.ViewModels.SuperSpeedPack;

namespace VideoConverter.ViewModels.ProgressViewModels {

    internal sealed partial class ConversionSuperSpeedPackProgressViewModel : ProgressViewModel {

        public ConversionSuperSpeedPackProgressViewModel(
            ProcessManagerBase manager, IOptions options, SuperSpeedPackProgressViewModel superSpeedPackProgressViewModel, ISettings settings,
            IDravotoDialogShower dialogShower, IPaymentParametersBuilder paymentParametersBuilder, Action updateProgressStateAction, IAnalytics analytics,
            INavigator navigator, ISellingWizardsManager sellingWizardsManager, CultureInfo currentCulture, SurveySuggestionViewModel surveySuggestionViewModel,
            SurveyDeterminator surveyDeterminator)
            : base(manager, options, settings, dialogShower, updateProgressStateAction, analytics, navigator, sellingWizardsManager) {

            // The setter is used rather than the field so that the property change is raised.
            SuperSpeedPackProgressViewModel = superSpeedPackProgressViewModel;

            _paymentParametersBuilder = paymentParametersBuilder;
            _currentCulture = currentCulture;

            // The events are subscribed here, before anything can raise them, so the estimator
            // starts with the window and tracks pauses.
            BeforeProgressViewShow += OnBeforeProgressViewShow;

            Paused += OnPause;
            Resumed += OnResume;
            ProgressChanged += OnProgressChanged;
        }

        /// <summary>
        /// The command is created on first access and then cached, so bindings always get the same
        /// instance; the next three commands work the same way.
        /// </summary>
        public ICommand InstallSuperSpeedPackCommand {
            get { return _installSuperSpeedPackCommand ?? (_installSuperSpeedPackCommand = new DelegateCommand(InstallSuperSpeedPack)); }
        }

        public ICommand WindowDeactivatedCommand { get { return _windowDeactivatedCommand ?? (_windowDeactivatedCommand = new DelegateCommand(WindowDeactivated)); } }

        public ICommand WindowActivatedCommand { get { return _windowActivatedCommand ?? (_windowActivatedCommand = new DelegateCommand(WindowActivated)); } }

        public ICommand WindowLoadedCommand { get { return _windowLoadedCommand ?? (_windowLoadedCommand = new DelegateCommand(WindowLoaded)); } }

        public SuperSpeedPackProgressViewModel SuperSpeedPackProgressViewModel {
            get { return _superSpeedPackProgressViewModel; }
            set {
                _superSpeedPackProgressViewModel = value;
                OnPropertyChanged("SuperSpeedPackProgressViewModel", IsBindingsEnabled);
            }
        }

        public string Estimation {
            get { return _estimation; }
            set {
                _estimation = value;
                OnPropertyChanged("Estimation", IsBindingsEnabled);
            }
        }

        /// <summary>
        /// The payment parameters added by InstallSuperSpeedPack are removed, and the pack view is
        /// set to zero remaining time at a fraction of 1.
        /// </summary>
        protected override void OnCloseInternal() {
            _paymentParametersBuilder.CleanAdditionalParameters();
            _superSpeedPackProgressViewModel?.SetProgressEstimation(TimeSpan.Zero, 1);
        }

        protected override List<ProgressTextLineViewModelBase> CreateProgressTextLineViewModelsList() {
            return TextLineViewModelFactory.CreateProgressTextLineViewModelsList(Manager, true, Options, Manager.ConvertProperties.Format, () => IsBindingsEnabled, Analytics);
        }

        /// <summary>
        /// This does nothing without an estimator, and _estimationTimeSpan then stays at its
        /// default of zero.
        /// </summary>
        protected override void ShowProgressTime() {
            if (ConversionTimeEstimator != null) {
                _estimationTimeSpan = ConversionTimeEstimator.GetEstimation(StartTime, Manager.DoubleProgress);
                // DoubleProgress is a percentage, so dividing by 100 gives the 0 to 1 fraction;
                // for example, 42.5 becomes 0.425.
                SuperSpeedPackProgressViewModel?.SetProgressEstimation(_estimationTimeSpan, Manager.DoubleProgress / 100);

                // This uses the hours component rather than total hours. For example, 1:05:30
                // shows as "01:05:30" and 0:04:30 shows as "04:30".
                var format = _estimationTimeSpan.Hours > 0 ? @"hh\:mm\:ss" : @"mm\:ss";
                Estimation = _estimationTimeSpan.ToString(format);
            }
        }

        private void OnBeforeProgressViewShow() {
            SuperSpeedPackProgressViewModel?.HandleConversionStarted();
            ConversionTimeEstimator?.StartEstimation();
        }

        private void WindowDeactivated() {
            SuperSpeedPackProgressViewModel.WindowDeactivatedCommand.Execute(null);
        }

        private void WindowActivated() {
            SuperSpeedPackProgressViewModel.WindowActivatedCommand.Execute(null);
        }

        private void WindowLoaded() {
            SuperSpeedPackProgressViewModel?.HandleWindowShown();
        }

        private void OnPause() {
            ConversionTimeEstimator?.PauseEstimation();
        }

        private void OnResume() {
            ConversionTimeEstimator?.ResumeEstimation();
        }

        /// <summary>
        /// Completion is handled the same way as closing, so the pack view shows zero time
        /// remaining at full progress.
        /// </summary>
        private void OnProgressChanged() {
            if (InternalProgress == 100) {
                _superSpeedPackProgressViewModel?.SetProgressEstimation(TimeSpan.Zero, 1);
            }
        }

        /// <summary>
        /// TwoLetterISOLanguageName is lower case (for example "de"), so the comparison ignores
        /// case to match "DE". The empty setter discards any value that is written.
        /// </summary>
        public bool IsExtendedWidth {
            get {
                var currentCultureLanguage = _currentCulture.TwoLetterISOLanguageName;
                return new[] { "DE", "FR", "RU" }.Any(l => string.Compare(l, currentCultureLanguage, StringComparison.CurrentCultureIgnoreCase) == 0);
            }
            set { }
        }

        private void InstallSuperSpeedPack() {
            // Conversion window analytics are switched off before the install flow runs.
            NeedToSendConversionWindowAnalytics = false;

            // Math.Round uses banker's rounding here, so 12.5 minutes becomes 12 and 13.5 becomes
            // 14.
            var estimationInMinutes = Convert.ToInt32(Math.Round(_estimationTimeSpan.TotalMinutes));
            var minuteSegment = VideoTimeMetricSegmentSelector.GetSegmentByTime(estimationInMinutes);

            var ourTimeElapsed = Convert.ToInt32(Math.Round((DateTime.Now - StartTime).TotalMinutes));
            // All three values are set before InstallPackCommand runs, so they are already present
            // when the install starts.
            _paymentParametersBuilder.SetAdditionalParameter("TimeElapsedSinceConversionStarted", ourTimeElapsed.ToString());
            _paymentParametersBuilder.SetAdditionalParameter("LastEstimation", estimationInMinutes.ToString());
            _paymentParametersBuilder.SetAdditionalParameter("LastEstimationSegment", minuteSegment);

            SuperSpeedPackProgressViewModel.InstallPackCommand.Execute(null);
        }

    }

}
