using System;
using System.IO;
using System.Threading;
using Common.Tools;
using ConverterCommon.Models;
using ConverterCommon.Models.ConvertSettings;
using ConverterCommon.Models.Manager;
using ConverterCommon.Models.Tracks;
using ConverterCommon.Services.Watermark;
using FoxSDK;
using Microsoft.Win32;
using VideoConverter.Models;
using VideoConverter.Models.Converter;
using VideoConverter.Models.Manager;
using Xunit;
using Sizes = VideoConverter.Models.DiscSettings.DiscSizes;

namespace VideoConverter.Tests.MiroVia
{
    [Collection("Serial")]
    public class DiscBurnTests : IDisposable
    {
        private readonly string _path = @"Software\VideoConverter.Tests.MiroVia." + Guid.NewGuid().ToString("N");
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "disc-" + Guid.NewGuid().ToString("N"));
        private readonly Options _options;

        public DiscBurnTests()
        {
            Directory.CreateDirectory(_dir);
            var regedit = new Regedit(_path);
            SettingsBase.Regedit = regedit;
            _options = new Options(regedit);
            JoinSettings.Join = false;
            Track.Tracks.Clear();
        }

        public void Dispose()
        {
            Track.Tracks.Clear();
            DravotoBurner.CreateBurner().FoxBurner.Medium = null;
            // the disc settings write themselves back when finalized: that happens while their key is still there
            GC.Collect();
            GC.WaitForPendingFinalizers();
            Registry.CurrentUser.DeleteSubKeyTree(_path, false);
            Directory.Delete(_dir, true);
        }

        private void AddClip(double hours)
        {
            Track.Tracks.Add(new VideoTrack { FileName = OneClipJobTestBase.MediaClip, Title = "clip", Duration = TimeSpan.FromHours(hours) });
        }

        private static void InsertDisc(BurnManager manager, MediumType type)
        {
            manager.Burner.FoxBurner.Medium = new MediumInfo { TypeCode = type };
            manager.Burner.CheckDiscProperties();
        }

        [Fact]
        public void DvdLayerCheckAcceptsABiggerDiscAndASmallerOneOnlyWhenTheJobStillFitsInFullQuality()
        {
            AddClip(12);
            var settings = new DVDSettings { DVDSize = Sizes.DVDDoubleLayer };
            var manager = new DVDBurnManager(settings, _options, () => false, null, null, null, null, null);

            InsertDisc(manager, MediumType.DVDPlusR);
            Assert.False(manager.CheckDiscLayer());
            settings.DVDSize = Sizes.DVDMini;
            Assert.True(manager.CheckDiscLayer());

            settings.DVDSize = Sizes.DVDDoubleLayer;
            InsertDisc(manager, MediumType.DVDPlusRDL);
            Assert.True(manager.CheckDiscLayer());
        }

        [Fact]
        public void BdChecksRefuseAStandardDiscForADoubleLayerJobAndAJobBiggerThanTheDisc()
        {
            AddClip(1);
            var settings = new BDSettings { DiscSize = Sizes.BDDoubleLayer, OutputDirectory = _dir, DiscName = "Holiday" };
            var manager = new BDBurnManager(settings, _options, () => false, null, null, null, null, null);
            manager.Converter.Tracks.Add(Track.Tracks[0]);
            long size = 0;
            Assert.True(manager.Converter.PrepareToConvert(1, ref size));

            InsertDisc(manager, MediumType.BDR);
            Assert.Equal(DravotoBurner.DiscType.BluRay, manager.Burner.CurrentDiscType);
            Assert.False(manager.CheckDiscLayer());
            Assert.True(manager.CheckDiscSize());

            Track.Tracks[0].Duration = TimeSpan.FromHours(400);
            Assert.True(manager.Converter.PrepareToConvert(1, ref size));
            Assert.False(manager.CheckDiscSize());
            InsertDisc(manager, MediumType.BDRDL);
            Assert.True(manager.CheckDiscLayer());
        }

        [Fact]
        public void BdJobRemuxesTheConvertedStreamIntoTheDiscFolder()
        {
            // the remux reports in order, as on the program's dispatcher (a pooled context may run its last progress after its end)
            var previous = SynchronizationContext.Current;
            SynchronizationContext.SetSynchronizationContext(new InOrderContext());
            AddClip(1);
            var settings = new BDSettings { OutputDirectory = _dir, DiscName = "Holiday" };
            var converter = new BDConverter(settings, _options, () => false, null, null, new WatermarkService("MiroVia"), null, null);
            converter.Tracks.Add(Track.Tracks[0]);
            long size = 0;
            Assert.True(converter.PrepareToConvert(1, ref size));
            converter.Convert();
            converter.CheckConvertStatus(null, EventArgs.Empty);
            ConvertSource source = converter.SourceQueue[0];
            string stream = Path.Combine(_dir, "Holiday", "Holiday.m2ts");
            Assert.Equal(stream, source.OutputPath);

            for (int i = 0; i < 200 && source.State == OperationState.Running; i++)
            {
                converter.CheckConvertStatus(null, EventArgs.Empty);
                Thread.Sleep(20);
            }

            string clip = Path.Combine(_dir, "Holiday", "BDMV", "STREAM", "00000.m2ts");
            Assert.Equal(OperationState.Finished, source.State);
            Assert.Equal(clip, source.OutputPath);
            // the clip's programme (PAT, PMT, video and sound: 24 packets) in 192-byte packets
            Assert.Equal(24 * 192, new FileInfo(clip).Length);
            Assert.False(File.Exists(stream));
            SynchronizationContext.SetSynchronizationContext(previous);
        }

        private class InOrderContext : SynchronizationContext
        {
            public override void Post(SendOrPostCallback d, object state)
            {
                var previous = Current;
                SetSynchronizationContext(this);
                d(state);
                SetSynchronizationContext(previous);
            }
        }
    }
}
