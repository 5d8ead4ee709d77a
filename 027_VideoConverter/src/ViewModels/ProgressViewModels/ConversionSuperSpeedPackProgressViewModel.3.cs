/*
 * Drives the progress window for a conversion that offers the Super Speed Pack, passing window and
 * lifecycle events on to a nested pack view model and keeping a remaining-time estimate. The
 * constructor hooks the base class's before-show, pause, resume and progress events, which start,
 * pause and resume the conversion time estimator. ShowProgressTime computes the estimate, stores
 * it in shared state, hands it with a progress fraction to the pack view model and formats the
 * Estimation text. InstallSuperSpeedPack turns the stored estimate and elapsed time into payment
 * parameters before running the pack's install command, and OnClose clears those parameters again.
 */
using ConverterCommon.Models;
using ConverterCommon.Models.ConvertSettings;
using ConverterCommon.Models.Manager;
using ConverterCommon.ViewModels;
using Common.DravotoDialogs;
using Common.Services;
using Common.Tools;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using VideoConverter.Common.Services;
using VideoConverter.Components.DravotoOstTray;
using VideoConverter.Models;
using VideoConverter.Commands;
using VideoConverter.ViewModels.SuperSpeedPack;
using VideoConverter.Extensions.Controls.ConvertProgress;
using System.Windows.Input;
using VideoConverter.Services;
using Monetization.Wizards;
using VideoConverter.Models.Analytics;
using Analytics;

namespace VideoConverter.ViewModels.ProgressViewModels
{
    /// <summary>
    /// Represents View Model of the Converting Process Window that displays the process of conversion of the Super Speed Pack.
    /// </summary>
    sealed partial class ConversionSuperSpeedPackProgressViewModel : ProgressViewModel
    {
        /// <summary>
        /// Receives extra payment parameters in InstallSuperSpeedPack; OnClose clears them.
        /// </summary>
        private readonly IPaymentParametersBuilder _paymentParametersBuilder;
        /// <summary>
        /// Holds the latest estimate from ShowProgressTime for InstallSuperSpeedPack to read; until
        /// the first estimate it is TimeSpan.Zero, so the reported remaining minutes would be 0.
        /// </summary>
        private TimeSpan _estimationTimeSpan;

        public ConversionSuperSpeedPackProgressViewModel(ProcessManagerBase manager,
            IOptions options,
            SuperSpeedPack.SuperSpeedPackProgressViewModel superSpeedPackProgressViewModel,
            ISettings settings,
            IDravotoDialogShower dialogShower,
            IPaymentParametersBuilder paymentParametersBuilder,
            Action updateProgressStateAction,
            IAnalytics analytics,
            AfterConversionNotificationUiService afterConversionNotificationUiService,
            INavigator navigator,
            ISellingWizardsManager sellingWizardsManager)
            : base(manager, options, settings, dialogShower, updateProgressStateAction, analytics, afterConversionNotificationUiService, navigator, sellingWizardsManager, analytics)
        {
            SuperSpeedPackProgressViewModel = superSpeedPackProgressViewModel;
            this._paymentParametersBuilder = paymentParametersBuilder;
            // These subscriptions are what tie the estimator and the pack view model to the base
            // class's conversion lifecycle.
            this.BeforeProgressViewShow += OnBeforeProgressViewShow;
            this.Paused += OnPause;
            this.Resumed += OnResume;
            this.ProgressChanged += OnProgressChanged;
        }

        #region PROPERTIES

        private ICommand _installSuperSpeedPackCommand;
        public ICommand InstallSuperSpeedPackCommand
        {
            get
            {
                // Created on first read and cached, so every binding gets the same command
                // instance.
                return this._installSuperSpeedPackCommand ??
                    (this._installSuperSpeedPackCommand = new DelegateCommand(InstallSuperSpeedPack));
            }
        }

        private ICommand _windowDeactivatedCommand;
        public ICommand WindowDeactivatedCommand
        {
            get
            {
                return this._windowDeactivatedCommand ??
                    (this._windowDeactivatedCommand = new DelegateCommand(WindowDeactivated));
            }
        }

        private ICommand _windowActivatedCommand;
        public ICommand WindowActivatedCommand
        {
            get
            {
                return this._windowActivatedCommand ??
                    (this._windowActivatedCommand = new DelegateCommand(WindowActivated));
            }
        }

        private ICommand _windowLoadedCommand;
        public ICommand WindowLoadedCommand
        {
            get
            {
                return this._windowLoadedCommand ??
                    (this._windowLoadedCommand = new DelegateCommand(WindowLoaded));
            }
        }

        private  ViewModels.SuperSpeedPack.SuperSpeedPackProgressViewModel _superSpeedPackProgressViewModel;
        public ViewModels.SuperSpeedPack.SuperSpeedPackProgressViewModel SuperSpeedPackProgressViewModel
        {
            get
            {
                return this._superSpeedPackProgressViewModel;
            }
            set
            {
                this._superSpeedPackProgressViewModel = value;
                // Change notification is passed the current IsBindingsEnabled flag.
                OnPropertyChanged("SuperSpeedPackProgressViewModel", this.IsBindingsEnabled);
            }
        }

        private string _estimation;
        /// <summary>
        /// Gets/Sets time of remaining estimation of converting of the current file.
        /// </summary>
        public string Estimation
        {
            get
            {
                return this._estimation;
            }
            set
            {
                this._estimation = value;
                OnPropertyChanged("Estimation", this.IsBindingsEnabled);
            }
        }

        #endregion

        #region METHODS

        public override void OnClose()
        {
            // Clearing here keeps this window's parameters out of any later payment flow.
            this._paymentParametersBuilder.CleanAdditionalParameters();
            // Zero remaining time with fraction 1 marks the pack view model's progress as
            // finished, the same reset OnProgressChanged does at 100.
            this._superSpeedPackProgressViewModel?.SetProgressEstimation(TimeSpan.Zero, 1);
        }

        protected override List<ProgressTextLineViewModelBase> CreateProgressTextLineViewModelsList()
        {
            return TextLineViewModelFactory.CreateProgressTextLineViewModelsList(this.Manager,
                true,
                this.Options,
                this.Manager.ConvertProperties.Format,
                () => this.IsBindingsEnabled,
                this.Analytics
                );
        }

        protected override void ShowProgressTime()
        {
            // Without an estimator, both the pack view model and Estimation keep their previous
            // values.
            if (this.ConversionTimeEstimator != null)
            {
                this._estimationTimeSpan = this.ConversionTimeEstimator.GetEstimation(this.StartTime, this.Manager.DoubleProgress);
                // DoubleProgress is on a 0 to 100 scale, so it is divided by 100 for the fraction,
                // e.g. 45 becomes 0.45.
                this.SuperSpeedPackProgressViewModel?.SetProgressEstimation(this._estimationTimeSpan, this.Manager.DoubleProgress / 100);
                // Hours is the hour component of the TimeSpan, so 1:02:03 gives "01:02:03" while
                // 2:03 gives "02:03".
                string format = _estimationTimeSpan.Hours > 0
                    ? @"hh\:mm\:ss"
                    : @"mm\:ss";
                this.Estimation = _estimationTimeSpan.ToString(format);
            }
        }

        private void OnBeforeProgressViewShow()
        {
            // The pack view model is notified before the estimator starts, so the estimate's clock
            // begins just as the view appears.
            this.SuperSpeedPackProgressViewModel?.HandleConversionStarted();
            this.ConversionTimeEstimator?.StartEstimation();
        }

        private void WindowDeactivated()
        {
            // Unlike WindowLoaded this dereferences the pack view model directly, so it must have
            // been set.
            this.SuperSpeedPackProgressViewModel.WindowDeactivatedCommand.Execute(null);
        }

        private void WindowActivated()
        {
            this.SuperSpeedPackProgressViewModel.WindowActivatedCommand.Execute(null);
        }

        private void WindowLoaded()
        {
            this.SuperSpeedPackProgressViewModel?.HandleWindowShown();
        }

        private void OnPause()
        {
            this.ConversionTimeEstimator?.PauseEstimation();
        }

        private void OnResume()
        {
            this.ConversionTimeEstimator?.ResumeEstimation();
        }

        private void OnProgressChanged()
        {
            // Completion resets the pack view model's estimate to zero remaining and full
            // progress.
            if (this.InternalProgress == 100)
            {
                this._superSpeedPackProgressViewModel?.SetProgressEstimation(TimeSpan.Zero, 1);
            }
        }

        private void InstallSuperSpeedPack()
        {
            // Suppresses the base class's conversion window analytics once the user starts the
            // install.
            this.NeedToSendConversionWindowAnalytics = false;
            // Math.Round uses banker's rounding by default, so 7.6 minutes gives 8 and 2.5 gives
            // 2.
            var minutesRemaining = Convert.ToInt32(Math.Round(this._estimationTimeSpan.TotalMinutes));
            var videoDurationSegment = VideoTimeMetricSegmentSelector.GetSegmentByTime(minutesRemaining);
            // Whole minutes since StartTime, e.g. 12 minutes 40 seconds rounds to 13.
            var elapsedFromConvertStarted = Convert.ToInt32(Math.Round((DateTime.Now - this.StartTime).TotalMinutes));
            this._paymentParametersBuilder.SetAdditionalParameter("TimeElapsedSinceConversionStarted", elapsedFromConvertStarted.ToString());
            this._paymentParametersBuilder.SetAdditionalParameter("LastEstimation", minutesRemaining.ToString());
            this._paymentParametersBuilder.SetAdditionalParameter("LastEstimationSegment", videoDurationSegment);
             
            // The parameters are set first so they are already in the builder when the install
            // command runs.
            this.SuperSpeedPackProgressViewModel.InstallPackCommand.Execute(null);
        }

        #endregion
    }
}
