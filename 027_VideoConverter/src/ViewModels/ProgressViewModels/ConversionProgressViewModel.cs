/*
 * Tracks a conversion's progress and runs the advertising shown beside it.
 * OnBeforeProgressViewShow skips advertising for business builds. Otherwise it creates two delayed
 * analytics collectors and a list of pack advertising pages. It wraps the list in an ordered page
 * view model that is shown at once and again on each UpdateAdvertising. OnCloseInternal takes both
 * collectors out of their fields and flushes them on a separate thread. Progress text lines and
 * elapsed time are built the same way as in the super speed pack variant, except for the flag
 * passed to the factory.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Common;
using Common.Advertising.GAnalytics;
using Common.Advertising.Pages.ViewModel;
using Common.Advertising.ViewModel;
using Common.DravotoDialogs;
using Common.Services;
using Common.Tools;
using ConverterCommon.Models.ConvertSettings;
using ConverterCommon.Models.Manager;
using ConverterCommon.Services;
using ConverterCommon.ViewModels;
using GoCartMonad;
using Monetization.Wizards;
using VideoConverter.Models.ConvertSettings;
using VideoConverter.ViewModels.Packs.Advertising;
using VideoConverter.Commands;
using VideoConverter.Services;
using GAnalytics;
using ICommand = System.Windows.Input.ICommand;

namespace VideoConverter.ViewModels.ProgressViewModels
{
    sealed partial class ConversionProgressViewModel : ProgressViewModel
    {
        /// <summary>
        /// Both collector fields are nulled before their flush finishes, so closing does not wait
        /// for pending analytics work.
        /// </summary>
        protected override void OnCloseInternal()
        {
            DisposeCollector(ref _gAnalyticsCollector);
            DisposeCollector(ref _gAnalyticsCollectorForGoldPack);
        }

        protected override List<ProgressTextLineViewModelBase> CreateProgressTextLineViewModelsList()
        {
            // The second argument is false here, where the super speed pack progress view model
            // passes true. The binding state is passed as a lambda, so it is read when used rather
            // than now.
            return TextLineViewModelFactory.CreateProgressTextLineViewModelsList(Manager, false, Options,
                Manager.ConvertProperties.Format, () => IsBindingsEnabled, Analytics, _packRegistry, _dravotoPlayer);
        }

        protected override void ShowProgressTime()
        {
            // Elapsed time is wall-clock time since StartTime, so time spent paused is included.
            ProgressTime = ConverterCommon.DataConverters.TimeSpanToStringConverter.Convert(DateTime.Now - StartTime, false);
            OnPropertyChanged("ProgressTime", IsBindingsEnabled);
        }

        private void OnBeforeProgressViewShow()
        {
            // Business builds get no advertising, and the collector fields stay unset.
            if (!_isBusiness)
            {
                InitAdvertising();
            }
        }

        private void InitAdvertising()
        {
            AdvertisingPostRequester.Create()
                .AddParameter("type_program", _applicationShortName)
                .AddParameter("adv_name", "music_box_ios_conversion_window")
                .AddParameter("api_version", "2");

            var goldPackRequester = AdvertisingPostRequester.Create()
                .AddParameter("type_program", _applicationShortName)
                .AddParameter("adv_name", "gold_pack_conversion_window");

            var subtitlesPackRequester = AdvertisingPostRequester.Create()
                .AddParameter("type_program", _applicationShortName)
                .AddParameter("adv_name", "subtitles_pack_conversion_window");

            _gAnalyticsCollector = _advertisingGAnalyticsCollector.CreateForConversion();
            _gAnalyticsCollectorForGoldPack = _advertisingGAnalyticsCollector.CreateForGoldPackOnConversion();

            // Under the build toggle the page list is empty. Otherwise its order is gold pack,
            // subtitles pack, then a null page. Each pack provider shares its show counter with
            // its page.
            var advertisingPages = Toggling.Configuration.IsEnabled<Toggling.FoundlingBuildConfigToggle>()
                ? new List<IAdvertisingPage>()
                : new List<IAdvertisingPage>
                {
                    new GoldPackAdvertisingOnConversionViewModel(Options.GoldPackOnConversionWindowShowCounter,
                        new SomePackAdvertisingProvider(Options.GoldPackOnConversionWindowVersionProvider,
                            goldPackRequester, Options.GoldPackOnConversionWindowShowCounter, _country),
                        _gAnalyticsCollectorForGoldPack, Options, _licenseManagers.GoldPackLicenseManager, SellingWizardsManager, _isBusiness,
                        method => new Task(method).Start(), _fileCountSurveyDetector),
                    new SubtitlesPackAdvertisingOnConversionViewModel(Options.SubtitlesPackOnConversionWindowShowCounter,
                        new SomePackAdvertisingProvider(Options.SubtitlesPackOnConversionWindowVersionProvider,
                            subtitlesPackRequester, Options.SubtitlesPackOnConversionWindowShowCounter, _country),
                        _gAnalyticsCollector, _licenseManagers.SubtitlePackLicenseManager, SellingWizardsManager, _isBusiness,
                        method => new Task(method).Start(), _fileCountSurveyDetector),
                    new NullAdvertisingPageViewModel(),
                };

            // The handler captures the local variable, so each UpdateAdvertising re-shows this
            // same instance.
            var externalAdvertisingMainPageViewModel = new OrderedAdvertisingPageViewModel(advertisingPages);
            externalAdvertisingMainPageViewModel.UpdateAdvertising +=
                (sender, args) => externalAdvertisingMainPageViewModel.Show();

            externalAdvertisingMainPageViewModel.Show();

            // The property is assigned only after the first Show call has run.
            ExternalAdvertisingMainPageViewModel = externalAdvertisingMainPageViewModel;
        }

        private void DisposeCollector(ref GAnalytics.GAnalytics.DelayedGAnalyticsCollector delayedGAnalyticsCollector)
        {
            // The field is copied and then cleared, so the caller's field is null at once while
            // the copy is flushed.
            var collectorToDispose = delayedGAnalyticsCollector;
            delayedGAnalyticsCollector = null;
            // A foreground thread (IsBackground false) keeps the process alive until
            // WaitWorkCompleted returns, so queued analytics can still be sent while the
            // application exits.
            new Thread(() =>
            {
                collectorToDispose.Do(collector => collector.WaitWorkCompleted());
            }){IsBackground = false}.Start();
        }
    }
}
