/*
 * Runs a conversion progress window that also offers a speed-up pack. It forwards conversion
 * start, window load and activation, pause, resume and progress events to a nested
 * SuperSpeedPackProgressViewModel and to ConversionTimeEstimator. It keeps a formatted
 * remaining-time estimate for display. The constructor wires these handlers to base-class events.
 * Installing the pack first stores the latest estimate, elapsed minutes and a segment as payment
 * parameters, then runs the nested model's install command. OnClose clears those parameters.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using Analytics;
using Analytics.Events.FVC.SplitTests.SuperSpeedOneClick;
using Analytics.Events.FVC.Wizard;
using Common.DravotoDialogs;
using Common.Services;
using Common.Tools;
using ConverterCommon.Models;
using ConverterCommon.Models.ConvertSettings;
using ConverterCommon.Models.Enums;
using ConverterCommon.Models.Manager;
using ConverterCommon.ViewModels;
using Monetization;
using Monetization.Services.PayOffers;
using Monetization.Services.TextProviders;
using Monetization.Wizards;
using SplitTesting;
using SplitTesting.Tests;
using VideoConverter.Commands;
using VideoConverter.Models.Analytics;
using VideoConverter.Services;
using VideoConverter.ViewModels.SuperSpeedPack;
using VideoConverter.ViewModels.SuperSpeedPack.Providers;

namespace VideoConverter.ViewModels.ProgressViewModels
{
    internal sealed partial class ConversionSuperSpeedPackProgressViewModel : ProgressViewModel
    {
        /// <summary>
        /// Several handlers call the nested model through null-conditional access, but
        /// WindowDeactivated, WindowActivated and InstallSuperSpeedPack do not. Those three need a
        /// non-null SuperSpeedPackProgressViewModel.
        /// </summary>
        public ConversionSuperSpeedPackProgressViewModel(ProcessManagerBase manager, IOptions options, SuperSpeedPackProgressViewModel superSpeedPackProgressViewModel,
            ISettings settings, IDravotoDialogShower dialogShower, IPaymentParametersBuilder paymentParametersBuilder, Action updateProgressStateAction, IAnalytics analytics,
            AfterConversionNotificationUiService afterConversionNotificationUiService, INavigator navigator, ISellingWizardsManager sellingWizardsManager,
            ISuperSpeedConversionWindowTextProvider superSpeedConversionWindowTextProvider)
            : base(manager, options, settings, dialogShower,updateProgressStateAction, analytics, afterConversionNotificationUiService, navigator, sellingWizardsManager)
        {
            SuperSpeedPackProgressViewModel = superSpeedPackProgressViewModel;
            SuperSpeedConversionWindowTextProvider = superSpeedConversionWindowTextProvider;
            _paymentParametersBuilder = paymentParametersBuilder;

            BeforeProgressViewShow += OnBeforeProgressViewShow;
            Paused += OnPause;
            Resumed += OnResume;
            ProgressChanged += OnProgressChanged;
        }

        #region Commands

        /// <summary>
        /// Each command is created on first read and cached in its backing field, so every binding
        /// gets the same instance.
        /// </summary>
        public ICommand InstallSuperSpeedPackCommand
        {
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

        #endregion
        #region Properties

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

        #endregion

        public override void OnClose()
        {
            // Removes the additional parameters stored by InstallSuperSpeedPack, then gives the
            // nested model zero remaining time at fraction 1.0.
            _paymentParametersBuilder.CleanAdditionalParameters();
            SuperSpeedPackProgressViewModel?.SetProgressEstimation(TimeSpan.Zero, 1.0);
        }

        protected override List<ProgressTextLineViewModelBase> CreateProgressTextLineViewModelsList()
        {
            // The lambda is passed instead of the current value, so IsBindingsEnabled is read each
            // time the factory's line models call it.
            return TextLineViewModelFactory.CreateProgressTextLineViewModelsList(Manager, true, Options, Manager.ConvertProperties.Format, () => IsBindingsEnabled, Analytics);
        }

        protected override void ShowProgressTime()
        {
            // When there is no estimator, nothing is recomputed and Estimation keeps its previous
            // text.
            if (ConversionTimeEstimator != null)
            {
                // DoubleProgress is a percentage, but the nested model takes a fraction, hence the
                // division by 100. For example, 45 becomes 0.45.
                _estimationTimeSpan = ConversionTimeEstimator.GetEstimation(StartTime, Manager.DoubleProgress);
                SuperSpeedPackProgressViewModel?.SetProgressEstimation(_estimationTimeSpan, Manager.DoubleProgress / 100);
                // Only the Hours component picks the mask. For example, 1:05:03 shows as
                // "01:05:03" and 0:04:07 as "04:07". A span of 1.00:10:00 has Hours 0, so it shows
                // as "10:00" with the day dropped.
                var mask = _estimationTimeSpan.Hours > 0 ? @"hh\:mm\:ss" : @"mm\:ss";
                Estimation = _estimationTimeSpan.ToString(mask);
            }
        }

        private void OnBeforeProgressViewShow()
        {
            // The nested model is told the conversion started before the estimator starts timing.
            SuperSpeedPackProgressViewModel?.HandleConversionStarted();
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
            SuperSpeedPackProgressViewModel?.HandleWindowShown();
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
            // Only an exact value of 100 counts as finished. The nested model then gets the same
            // zero-time, full-progress state that OnClose sets.
            if (InternalProgress == 100)
            {
                _superSpeedPackProgressViewModel?.SetProgressEstimation(TimeSpan.Zero, 1.0);
            }
        }

        private void InstallSuperSpeedPack()
        {
            NeedToSendConversionWindowAnalytics = false;

            // Math.Round uses banker's rounding by default. For example, 2.5 minutes gives 2, 3.5
            // gives 4 and 2.4 gives 2. The same rounded value feeds both the segment and the
            // LastEstimation parameter.
            int estimationMinutes = Convert.ToInt32(Math.Round(_estimationTimeSpan.TotalMinutes));
            var segment = VideoTimeMetricSegmentSelector.GetSegmentByTime(estimationMinutes);

            // Elapsed minutes come from local wall-clock time since StartTime, so they still
            // include any paused intervals.
            int timeElapsed = Convert.ToInt32(Math.Round((DateTime.Now - StartTime).TotalMinutes));
            _paymentParametersBuilder.SetAdditionalParameter("TimeElapsedSinceConversionStarted", timeElapsed.ToString());
            _paymentParametersBuilder.SetAdditionalParameter("LastEstimation", estimationMinutes.ToString());
            _paymentParametersBuilder.SetAdditionalParameter("LastEstimationSegment", segment);

            // The click event is sent only when this split test was added, and it carries the
            // user's group for that test.
            if (SplitTests.WasAdded<SuperSpeedOneClickSplitTest>())
            {
                Analytics.HandleEvent(new ClickOfferOnConversionWindowEvent(SplitTests.GetSplitTestGroupFor<SuperSpeedOneClickSplitTest>()));
            }

            // Runs last, so all three payment parameters are already set when the nested install
            // command executes.
            SuperSpeedPackProgressViewModel.InstallPackCommand.Execute(null);
        }
    }
}
