using System;
using System.IO;
using Common.Tools;
using Common.Tools.HashCalculators;
using Common.Tools.License;
using ConverterCommon.Models;
using ConverterCommon.Models.ConvertSettings;
using ConverterCommon.Models.Manager;
using FMMediaSourceLib;
using FMTransformBaseLib;
using VideoConverter.Tools.LicenseManagers;
using Xunit;

namespace VideoConverter.Tests.MiroVia
{
    [Collection("Serial")]
    public class ConversionTests : OneClipJobTestBase
    {
        private readonly LicenseServer.LicenseServer _server = new LicenseServer.LicenseServer();

        public override void Dispose()
        {
            _server.Dispose();
            base.Dispose();
        }

        private ConvertManager Manager(Func<bool> needToAddBranding)
        {
            return NewManager(new FormatSettings("MP4"), needToAddBranding);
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
            Poll(manager, 5);
            Assert.Equal(ProcessState.Finished, manager.State);
            Assert.Equal(ProcessState.Finished, manager.TrackManagers[0].State);
            Assert.Equal(100, manager.Progress);
            Assert.True(File.Exists(source.OutputPath));
        }

        [Fact]
        public void LicensedConversionIsNotBrandedAndCancelDeletesThePartialOutput()
        {
            var manager = Manager(() => false);

            Assert.True(manager.Convert());
            Poll(manager, 5);
            ConvertSource source = manager.Converter.SourceQueue[0];
            Assert.Null(source.MediaSourceJoin);
            Assert.True(File.Exists(source.OutputPath));

            manager.Cancel();
            Assert.Equal(ProcessState.Cancelling, manager.State);
            Poll(manager);
            Assert.Equal(ProcessState.Cancelled, manager.State);
            Assert.Equal(ProcessState.Cancelled, manager.TrackManagers[0].State);
            Assert.Equal(OperationState.Cancelled, manager.Converter.State);
            Assert.False(File.Exists(source.OutputPath));
        }

        [Fact]
        public void AnOutputLeftFromAnEarlierRunIsKeptAndTheJobTakesANewName()
        {
            Directory.CreateDirectory(Path.Combine(_dir, "out"));
            File.WriteAllBytes(Path.Combine(_dir, "out", "clip.avi"), new byte[1]);

            var window = ConvertFromMenu("AVI");

            Assert.Equal(Path.Combine(_dir, "out", "clip (1).avi"), window.TextLines[0].FileName);
            window.Close();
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
