using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Threading;
using Common.Advertising.GAnalytics;
using Common.Advertising.ViewModel;
using Common.Experiments.Tools;
using Common.Tools;
using ConverterCommon.Models;
using ConverterCommon.Models.ConversionEstimation;
using ConverterCommon.Models.ConvertSettings;
using ConverterCommon.Models.Manager;
using ConverterCommon.Models.Tracks;
using ConverterCommon.ViewModels;
using GAnalytics.GAnalytics;
using GAnalytics.Parameters;
using VideoConverter.Tests.Helpers;
using VideoConverter.ViewModels.Packs.Advertising;
using VideoConverter.ViewModels.ProgressTestLineViewModels;
using VideoConverter.ViewModels.ProgressViewModels;
using VideoConverter.ViewModels.SuperSpeedPack;
using Xunit;

namespace VideoConverter.Tests.MiroVia
{
    [Collection("Serial")]
    public class ProgressTests : OneClipJobTestBase
    {
        private readonly PaymentParametersBuilder _payment = new PaymentParametersBuilder();
        private int _installs;
        private int _updates;

        // an unlicensed (branded) job over the engine stand-in, in the conversion window with the Super Speed offer
        private ConversionSuperSpeedPackProgressViewModel StartWindow(out ConvertManager manager, out SuperSpeedPackProgressViewModel offer)
        {
            var settings = new FormatSettings("MP4");
            manager = NewManager(settings, () => true);
            offer = new SuperSpeedPackProgressViewModel(() => _installs++);
            var window = new ConversionSuperSpeedPackProgressViewModel(manager, _options, offer, settings, null, _payment, () => _updates++,
                null, null, null, new CultureInfo("de-DE"), null, null, null, null) { ConversionTimeEstimator = new ConversionTimeEstimator() };
            Assert.True(manager.Convert());
            window.ShowProgress();
            return window;
        }

        [Fact]
        public void WindowFollowsTheConversionThroughPauseToItsResult()
        {
            var window = StartWindow(out var manager, out var offer);
            var line = Assert.IsType<ProgressTextLineViewModel>(Assert.Single(window.TextLines));
            string output = Path.Combine(_dir, "out", "clip.mp4");
            Assert.Equal("clip", line.Name);
            Assert.Equal(output, line.FileName);

            Poll(manager, 3);
            Assert.Equal(ProcessState.CurrentConverting, line.ProcessState);
            Assert.Equal(25, line.Percent);
            Assert.Equal(25, window.InternalProgress);
            Assert.Equal(0.25, offer.Progress);
            Assert.NotNull(window.Estimation);

            window.Pause();
            Assert.Equal(ProcessState.Paused, window.State);
            Poll(manager, 2);
            Assert.Equal(ProcessState.Paused, line.ProcessState);
            Assert.Equal(25, line.Percent);
            window.Resume();

            // the offer's install hands the estimate to the payment page
            window.InstallSuperSpeedPackCommand.Execute(null);
            Assert.Equal(1, _installs);
            Assert.Equal("0-5", _payment.GetAdditionalParameters()["LastEstimationSegment"]);

            Poll(manager, 5);
            window.CheckProgress(null, EventArgs.Empty);
            Assert.Equal(ProcessState.Finished, line.ProcessState);
            Assert.Equal(LineState.Cut, line.State);
            Assert.Equal(100, line.Percent);
            Assert.True(line.SuccessButtonVisibility);
            Assert.Equal(1.0, offer.Progress);
            Assert.True(window.IsCompleted);
            Assert.Equal(1, _updates);

            window.Close();
            Assert.Empty(_payment.GetAdditionalParameters());
        }

        [Fact]
        public void TheWindowsPauseHoldsTheJobAndItsCancelEndsIt()
        {
            var window = ConvertFromMenu("MP4");
            var line = window.TextLines[0];
            Poll(window.Manager, 3);
            Assert.Equal(25, line.Percent);

            window.PauseCommand.Execute(null);
            Poll(window.Manager, 2);
            Assert.Equal(ProcessState.Paused, window.State);
            Assert.Equal(25, line.Percent);

            window.CancelCommand.Execute(null);
            Poll(window.Manager);
            window.CheckProgress(null, EventArgs.Empty);
            Assert.Equal(ProcessState.Cancelled, window.State);
            Assert.True(window.IsCompleted);
            window.CloseCommand.Execute(null);
        }

        /// <summary>A web file under 128 KiB counts 1 µs: before a very long video the job's progress is near zero, and the time
        /// left shown is the most a time holds (an MP3 job: the estimated size of so long an output is none).</summary>
        [Fact]
        public void TheTimeLeftOfAJobWhoseProgressIsNearZeroIsShown()
        {
            Track.Tracks.Insert(0, new VideoTrack { FileName = MediaClip, Title = "short", Duration = TimeSpan.FromTicks(10) });
            Track.Tracks[1].Duration = TimeSpan.FromDays(3650);
            var window = (ConversionSuperSpeedPackProgressViewModel)ConvertFromMenu("MP3");

            Poll(window.Manager, 3);
            Assert.Equal(TimeSpan.MaxValue.ToString(@"hh\:mm\:ss"), window.Estimation);
            window.Close();
        }

        [Fact]
        public void FailedConversionEndsTheWindowWithoutAResultToOpen()
        {
            File.Delete(_logo);
            var window = StartWindow(out var manager, out _);
            var line = window.TextLines[0];

            Poll(manager, 2);
            window.CheckProgress(null, EventArgs.Empty);
            Assert.Equal(ProcessState.ErrorConversion, line.ProcessState);
            Assert.False(line.SuccessButtonVisibility);
            Assert.Equal(ProcessState.Error, window.State);
            Assert.True(window.IsCompleted);
            Assert.Equal(1, _updates);
        }

        [Fact]
        public void PlainWindowShowsTheAnnouncedPackBannerWhileFollowingTheConversion()
        {
            // the server answers once the window is up, as a remote one does: an answer the window's own first showing overtakes is lost
            var shown = new ManualResetEventSlim();
            using (var server = new LocalHttpServer(request =>
            {
                shown.Wait(5000);
                return (200, request.Body.Contains("gold_pack") ? "version=2\nshow_count=3" : "version=0\nshow_count=3");
            }))
            {
                Common.AdvertisingPostRequester.Url = server.Address + "advertising";
                var services = new AppServices(new Regedit(_path));
                FormatSettings.OutputDirectory = Path.Combine(_dir, "out");
                var settings = new FormatSettings("MP4");
                var manager = new ConvertManager(settings, _options, () => false, null, null, null, null, null, false, null, null);
                var hits = new Hits();
                var window = new ConversionProgressViewModel(manager, _options, services.LicenseManagers, new AdvertisingGAnalyticsCollector(hits), false,
                    settings, null, () => _updates++, null, null, null, null, "DE", "FVC", null, null);
                Assert.True(manager.Convert());
                window.ShowProgress();
                shown.Set();

                // the unlicensed Gold Pack's banner shows once the server announces a new version of it; the Subtitles Pack's version is not new
                var pages = Assert.IsType<OrderedAdvertisingPageViewModel>(window.ExternalAdvertisingMainPageViewModel);
                for (int i = 0; i < 100 && !(pages.CurrentPage is GoldPackAdvertisingOnConversionViewModel && !_options.GoldPackOnConversionWindowShowCounter.IsShowsLessThan(1)); i++)
                    Thread.Sleep(50);
                Assert.IsType<GoldPackAdvertisingOnConversionViewModel>(pages.CurrentPage);
                Assert.Contains(server.Requests, r => r.Body.Contains("adv_name=gold_pack_conversion_window") && r.Body.Contains("lng=DE"));
                Assert.False(_options.GoldPackOnConversionWindowShowCounter.IsShowsLessThan(1));

                var line = Assert.IsType<ProgressTextLineViewModel>(Assert.Single(window.TextLines));
                Assert.False(line.IsSuperSpeedPackFormVisible);
                Poll(manager, 8);
                window.CheckProgress(null, EventArgs.Empty);
                Assert.Equal(ProcessState.Finished, line.ProcessState);
                Assert.True(window.IsCompleted);
                Assert.Equal(1, _updates);
                Assert.NotNull(window.ProgressTime);

                // closing sends the banner's showing
                window.Close();
                for (int i = 0; i < 100 && hits.Count == 0; i++)
                    Thread.Sleep(50);
                Assert.Equal(1, hits.Count);
            }
        }

        private sealed class Hits : IGAnalyticsCollector
        {
            private readonly List<IParameter> _sent = new List<IParameter>();

            public int Count { get { lock (_sent) return _sent.Count; } }

            public void Send(IParameter parameter)
            {
                lock (_sent) _sent.Add(parameter);
            }
        }
    }
}
