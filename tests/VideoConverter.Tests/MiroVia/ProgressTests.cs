using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using Common.Experiments.Tools;
using Common.Tools;
using ConverterCommon.Models;
using ConverterCommon.Models.ConversionEstimation;
using ConverterCommon.Models.ConvertSettings;
using ConverterCommon.Models.Manager;
using ConverterCommon.Models.Tracks;
using ConverterCommon.Services.Watermark;
using ConverterCommon.ViewModels;
using Microsoft.Win32;
using VideoConverter.ViewModels.ProgressTestLineViewModels;
using VideoConverter.ViewModels.ProgressViewModels;
using VideoConverter.ViewModels.SuperSpeedPack;
using Xunit;

namespace VideoConverter.Tests.MiroVia
{
    [Collection("Serial")]
    public class ProgressTests : IDisposable
    {
        private readonly string _path = @"Software\VideoConverter.Tests.MiroVia." + Guid.NewGuid().ToString("N");
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "prog-" + Guid.NewGuid().ToString("N"));
        private readonly string _logo;
        private readonly Options _options;
        private readonly PaymentParametersBuilder _payment = new PaymentParametersBuilder();
        private int _installs;
        private int _updates;

        public ProgressTests()
        {
            Directory.CreateDirectory(_dir);
            _options = new Options(new Regedit(_path));
            _logo = Path.Combine(_dir, "logo.png");
            using (var bitmap = new Bitmap(16, 8))
                bitmap.Save(_logo, ImageFormat.Png);
            string clip = Path.Combine(_dir, "clip.avi");
            File.WriteAllBytes(clip, new byte[16]);
            JoinSettings.Join = false;
            Track.Tracks.Clear();
            Track.Tracks.Add(new VideoTrack { FileName = clip, Title = "clip", Duration = TimeSpan.FromSeconds(10) });
        }

        public void Dispose()
        {
            Track.Tracks.Clear();
            Registry.CurrentUser.DeleteSubKeyTree(_path, false);
            Directory.Delete(_dir, true);
        }

        // an unlicensed (branded) job over the engine stand-in, in the conversion window with the Super Speed offer
        private ConversionSuperSpeedPackProgressViewModel StartWindow(out ConvertManager manager, out SuperSpeedPackProgressViewModel offer)
        {
            FormatSettings.OutputDirectory = Path.Combine(_dir, "out");
            var settings = new FormatMP4Settings();
            manager = new ConvertManager(settings, _options, () => true, null, new LogoJoiner(_logo), new WatermarkService("MiroVia"),
                null, null, false, null, null);
            offer = new SuperSpeedPackProgressViewModel(() => _installs++);
            var window = new ConversionSuperSpeedPackProgressViewModel(manager, _options, offer, settings, null, _payment, () => _updates++,
                null, null, null, new CultureInfo("de-DE"), null, null, null, null) { ConversionTimeEstimator = new ConversionTimeEstimator() };
            Assert.True(manager.Convert());
            window.ShowProgress();
            return window;
        }

        private static void Poll(ConvertManager manager, int times)
        {
            for (int i = 0; i < times; i++)
                manager.Converter.CheckConvertStatus(null, EventArgs.Empty);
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

            // the engine stand-in writes no file: the output appears as the engine's would
            File.WriteAllBytes(output, new byte[1]);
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
    }
}
