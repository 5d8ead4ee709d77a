using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using Common.Tools;
using Common.Tools.HashCalculators;
using Common.Tools.License;
using ConverterCommon.Models;
using ConverterCommon.Models.ConvertSettings;
using ConverterCommon.Models.Manager;
using ConverterCommon.Models.Tracks;
using ConverterCommon.Services.Watermark;
using FMMediaSourceLib;
using FMTransformBaseLib;
using Microsoft.Win32;
using VideoConverter.Tools.LicenseManagers;
using Xunit;

namespace VideoConverter.Tests.MiroVia
{
    [Collection("Serial")]
    public class ConversionTests : IDisposable
    {
        private readonly string _path = @"Software\VideoConverter.Tests.MiroVia." + Guid.NewGuid().ToString("N");
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "conv-" + Guid.NewGuid().ToString("N"));
        private readonly Options _options;
        private readonly LicenseServer.LicenseServer _server = new LicenseServer.LicenseServer();
        private readonly string _logo;

        public ConversionTests()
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
            _server.Dispose();
            Registry.CurrentUser.DeleteSubKeyTree(_path, false);
            Directory.Delete(_dir, true);
        }

        private ConvertManager Manager(Func<bool> needToAddBranding)
        {
            FormatSettings.OutputDirectory = Path.Combine(_dir, "out");
            var settings = new FormatMP4Settings();
            return new ConvertManager(settings, _options, needToAddBranding, null, new LogoJoiner(_logo), new WatermarkService("MiroVia"),
                null, null, false, null, null);
        }

        private static void Poll(ConvertManager manager, int times = 1)
        {
            for (int i = 0; i < times; i++)
                manager.Converter.CheckConvertStatus(null, EventArgs.Empty);
        }

        [Fact]
        public void UnlicensedConversionIsBrandedReportsProgressPausesAndFinishes()
        {
            _options.RemoveBrandingLicenseKey = "AAAA-BBBB-CCCC-DDDD";
            var removeBranding = new RemoveBrandingLicenseManager(_options,
                new LicenseChecker("RemoveBranding", new WebClient(), new SoftwareHashCalculator(), _server.Address));
            var manager = Manager(() => !removeBranding.EnsureLicenseIsValid());
            int started = 0;
            manager.ConversionStartedEvent += () => started++;

            Assert.True(manager.Convert());
            Assert.Equal(1, started);
            Poll(manager);
            ConvertSource source = manager.Converter.SourceQueue[0];
            Assert.Equal(Path.Combine(_dir, "out", "clip.mp4"), source.OutputPath);
            Assert.Equal(ProcessState.CurrentConverting, manager.TrackManagers[0].State);
            var join = Assert.IsType<MediaSourceJoinClass>(source.MediaSourceJoin);
            Assert.Equal(_logo, ((MediaSourceImageClass)join.Sources[1].Source).FileName);
            var watermark = Assert.IsType<TransformQueueClass>(((MediaSource)join.Sources[0].Source).GetTrackTransform(16, 0));
            Assert.IsType<TransformSubtitleClass>(watermark.GetAt(0));

            Poll(manager, 2);
            Assert.Equal(25, manager.TrackManagers[0].Percent);
            Assert.Equal(25, manager.Progress);

            manager.Pause();
            Assert.Equal(ProcessState.Paused, manager.State);
            Assert.Equal(ProcessState.Paused, manager.TrackManagers[0].State);
            Poll(manager, 3);
            Assert.Equal(25, manager.TrackManagers[0].Percent);

            manager.Resume();
            // the engine stand-in writes no file: the output appears as the engine's would
            File.WriteAllBytes(source.OutputPath, new byte[1]);
            Poll(manager, 5);
            Assert.Equal(ProcessState.Finished, manager.State);
            Assert.Equal(ProcessState.Finished, manager.TrackManagers[0].State);
            Assert.Equal(100, manager.Progress);
        }

        [Fact]
        public void LicensedConversionIsNotBrandedAndCancelDeletesThePartialOutput()
        {
            var manager = Manager(() => false);

            Assert.True(manager.Convert());
            Poll(manager, 2);
            ConvertSource source = manager.Converter.SourceQueue[0];
            Assert.Null(source.MediaSourceJoin);
            File.WriteAllBytes(source.OutputPath, new byte[1]);

            manager.Cancel();
            Assert.Equal(ProcessState.Cancelling, manager.State);
            Poll(manager);
            Assert.Equal(ProcessState.Cancelled, manager.State);
            Assert.Equal(ProcessState.Cancelled, manager.TrackManagers[0].State);
            Assert.Equal(OperationState.Cancelled, manager.Converter.State);
            Assert.False(File.Exists(source.OutputPath));
        }

        [Fact]
        public void BrandedJobFailsWithoutItsLogo()
        {
            File.Delete(_logo);
            var manager = Manager(() => true);

            Assert.True(manager.Convert());
            Poll(manager);
            Assert.Equal(ProcessState.ErrorConversion, manager.TrackManagers[0].State);
            Poll(manager);
            Assert.Equal(ProcessState.Error, manager.State);
            Assert.Equal(ErrorType.ConversionError, manager.Converter.Error);
        }
    }
}
