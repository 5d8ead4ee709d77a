/*
 * Drives the ordinary conversion progress window: it reports elapsed time since the start and,
 * when not in business mode, builds a rotating advertising panel. InitAdvertising creates three
 * post requesters and two analytics collectors. It wraps them in an ordered list of advertising
 * pages and shows that list again each time it raises UpdateAdvertising. On close, both collector
 * fields are cleared and each collector is drained on its own foreground thread, so closing the
 * window does not block while pending analytics work completes.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Common;
using Common.Advertising;
using Common.Advertising.Pages.ViewModel;
using Common.Advertising.ViewModel;
using Common.Services;
using Common.Statistics;
using Common.Tools;
using ConverterCommon.DataConverters;
using ConverterCommon.ViewModels;
using GAnalytics.GAnalytics;
using GAnalytics.Parameters;
using GoCartMonad;
using VideoConverter.ViewModels.Packs.Advertising;

namespace VideoConverter.ViewModels.ProgressViewModels {

    internal sealed partial class ConversionProgressViewModel : ProgressViewModel {

        /// <summary>
        /// Both collectors are still null if InitAdvertising never ran, for example in business
        /// mode, so DisposeCollector can receive a null field here.
        /// </summary>
        protected override void OnCloseInternal() {
            DisposeCollector(ref _gAnalyticsCollector);
            DisposeCollector(ref _gAnalyticsCollectorForGoldPack);
        }

        protected override List<ProgressTextLineViewModelBase> CreateProgressTextLineViewModelsList() {
            return TextLineViewModelFactory.CreateProgressTextLineViewModelsList(Manager, false, Options, Manager.ConvertProperties.Format, () => IsBindingsEnabled, Analytics);
        }

        /// <summary>
        /// The elapsed wall-clock time since StartTime is formatted through the shared converter
        /// and raised only when bindings are enabled.
        /// </summary>
        protected override void ShowProgressTime() {
            ProgressTime = TimeSpanToStringConverter.Convert(DateTime.Now - StartTime, false);
            OnPropertyChanged("ProgressTime", IsBindingsEnabled);
        }

        private void OnBeforeProgressViewShow() {
            // Business mode gets no advertising, so the panel and both analytics collectors are
            // never created.
            if (!_isBusiness) {
                InitAdvertising();
            }
        }

        private void InitAdvertising() {
            // Each product has its own requester that differs by adv_name; only the music box
            // request also sends api_version 2.
            var advertisingPostRequesterMusicBox = AdvertisingPostRequester
                .Create()
                .AddParameter("type_program", _applicationShortName)
                .AddParameter("adv_name", "music_box_ios_conversion_window")
                .AddParameter("api_version", "2");

            var advertisingPostRequesterGoldPack = AdvertisingPostRequester
                .Create()
                .AddParameter("type_program", _applicationShortName)
                .AddParameter("adv_name", "gold_pack_conversion_window");

            var advertisingPostRequesterSubtitlePack = AdvertisingPostRequester
                .Create()
                .AddParameter("type_program", _applicationShortName)
                .AddParameter("adv_name", "subtitles_pack_conversion_window");

            // The gold pack page reports to its own collector, while the music box and subtitles
            // pages share this one.
            _gAnalyticsCollector = _advertisingGAnalyticsCollector.CreateForConversion();
            _gAnalyticsCollectorForGoldPack = _advertisingGAnalyticsCollector.CreateForGoldPackOnConversion();

            // The pages are passed in a fixed order, with a null page last as the fallback. The
            // two pack pages receive a callback that runs work on the thread pool via new
            // Task(method).Start().
            var externalAdvertisingMainPageViewModel = new OrderedAdvertisingPageViewModel(new List<IAdvertisingPage>
            {
                new GoldPackAdvertisingOnConversionViewModel(
                    Options.GoldPackOnConversionWindowShowCounter,
                    new SomePackAdvertisingProvider(Options.GoldPackOnConversionWindowVersionProvider, 
                        advertisingPostRequesterGoldPack, 
                        Options.GoldPackOnConversionWindowShowCounter, _country),
                    _gAnalyticsCollectorForGoldPack,
                    Options, _licenseManagers.GoldPackLicenseManager, SellingWizardsManager, _isBusiness, method => new Task(method).Start()),
                new YouTubeBoomBannerAdvertisingViewModel(Options.AdvertisingOnConversionWindowShowCounter, 
                    new MusicBoxAdvertisingProviderWithBannerAndLink(new DefaultProcessStarter(),
                        advertisingPostRequesterMusicBox, 
                        Options.MusicBoxAdvertisingOnConversionWindowVersionProvider, 
                        Options.AdvertisingOnConversionWindowShowCounter, 
                        _country), 
                    _gAnalyticsCollector, 
                    (s, s1) => new MusicBoxEventHit(s), 
                    (s1, s2) => new MusicBoxEventHit(s1, s2)),
                new SubtitlesPackAdvertisingOnConversionViewModel(Options.SubtitlesPackOnConversionWindowShowCounter,
                    new SomePackAdvertisingProvider(Options.SubtitlesPackOnConversionWindowVersionProvider, 
                        advertisingPostRequesterSubtitlePack, 
                        Options.SubtitlesPackOnConversionWindowShowCounter, _country),
                    _gAnalyticsCollector, 
                    _licenseManagers.SubtitlePackLicenseManager, SellingWizardsManager, _isBusiness, method => new Task(method).Start()),
                new NullAdvertisingPageViewModel()
            });

            // Each UpdateAdvertising event calls Show again, so the displayed page can be
            // re-chosen after the start.
            externalAdvertisingMainPageViewModel.UpdateAdvertising += (sender, args) => {
                externalAdvertisingMainPageViewModel.Show();
            };

            // The first page is shown before the view model is published through the property.
            externalAdvertisingMainPageViewModel.Show();

            ExternalAdvertisingMainPageViewModel = externalAdvertisingMainPageViewModel;
        }

        /// <summary>
        /// Taking a local copy and nulling the field first means a later call sees null instead of
        /// the same collector, while the thread still holds the original.
        /// </summary>
        private void DisposeCollector(ref DelayedGAnalyticsCollector delayedGAnalyticsCollector) {
            var collectorToDispose = delayedGAnalyticsCollector;

            delayedGAnalyticsCollector = null;

            // IsBackground is false, so the process is kept alive until WaitWorkCompleted returns.
            new Thread(() =>
            {
                collectorToDispose.Do(collector => collector.WaitWorkCompleted());
            }) { IsBackground = false }.Start();
        }

    }

}
