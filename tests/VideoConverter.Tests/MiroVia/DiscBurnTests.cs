using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Common.Tools;
using ConverterCommon.Models;
using ConverterCommon.Models.ConvertSettings;
using ConverterCommon.Models.Manager;
using ConverterCommon.Models.Tracks;
using ConverterCommon.ViewModels;
using DiscUtils.Iso9660;
using FMTransformBaseLib;
using FoxSDK;
using Microsoft.Win32;
using VideoConverter.Models;
using VideoConverter.Models.ConvertSettings;
using VideoConverter.Models.Manager;
using VideoConverter.Tests.Helpers;
using VideoConverter.Tools;
using VideoConverter.ViewModels;
using Xunit;
using Sizes = VideoConverter.Models.DiscSettings.DiscSizes;

namespace VideoConverter.Tests.MiroVia
{
    [Collection("Serial")]
    public class DiscBurnTests : IDisposable
    {
        private readonly string _path = @"Software\VideoConverter.Tests.MiroVia." + Guid.NewGuid().ToString("N");
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "disc-" + Guid.NewGuid().ToString("N"));
        private readonly string _out;
        private readonly Options _options;
        private AppServices _services;

        public DiscBurnTests()
        {
            Directory.CreateDirectory(_dir);
            _out = Path.Combine(_dir, "out");
            Directory.CreateDirectory(_out);
            var regedit = new Regedit(_path);
            SettingsBase.Regedit = regedit;
            _options = new Options(regedit);
            JoinSettings.Join = false;
            Track.Tracks.Clear();
        }

        public void Dispose()
        {
            Track.Tracks.Clear();
            FormatSettings.OutputPathCollection.Clear();
            _services?.Options.DeleteTempFolder();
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
            manager.Burner.Init(manager.Burner.ProjectType, "E:");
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

        /// <summary>
        /// The user drops two clips on the start's main window (an address pasted between them) and starts the disc job from
        /// its dialog with the destination, then watches the job's progress window (a modal window) until it ends, and then
        /// (while the dialog is up) does what follows: on a thread whose dispatcher runs the job. The DVD dialog opens its own
        /// WPF window, which can't open here: its model is shown through the navigator as the BD dialog's is.
        /// </summary>
        private ProgressViewModel RunDiscJob(string format, BurnActionEnum destination, Action<ProcessManagerBase> watch = null, string address = null,
            Action<ProcessManagerBase> then = null)
        {
            ProgressViewModel window = null;
            JobThread.Run(() =>
            {
                new Regedit(_path).SetValue("OutputDirectory", _out);
                var navigator = new RecordingNavigator();
                navigator.User = shown =>
                {
                    if (shown is BurnPropertiesViewModel dialog)
                    {
                        dialog.DestinationIndex = (int)destination;
                        dialog.ConvertCommand.Execute(null);
                    }
                    else if ((window = shown as ProgressViewModel) != null)
                    {
                        watch?.Invoke(window.Manager);
                        JobThread.RunUntil(() => window.IsCompleted);
                        then?.Invoke(window.Manager);
                    }
                };
                _services = new AppServices(new Regedit(_path));
                var mainViewModel = _services.CreateMainViewModel(navigator, null);
                var clips = new[] { "first", "second" }.Select(name => Path.Combine(_dir, name + ".ts")).ToList();
                clips.ForEach(clip => File.Copy(OneClipJobTestBase.MediaClip, clip));
                // the start's row is a WPF control: a plain row stands in for it
                Action<IEnumerable<string>> drop = files => new AdderFromFiles().AddFiles(files,
                    track => { mainViewModel.Tracks.Add(new ProjectTests.Row(track)); Track.Tracks.Add(track); }, null, null, null);
                drop(clips.Take(1));
                if (address != null)
                {
                    // an address pasted after the first file: its row comes once it is parsed
                    mainViewModel.AddFiles(new[] { address });
                    JobThread.RunUntil(() => Track.Tracks.Count == 2);
                }
                drop(clips.Skip(1));
                if (format == "BD")
                    mainViewModel.ChooseFormat(format);
                else
                    navigator.NavigateTo(mainViewModel.PropertiesViewModelFactory.Create(format, mainViewModel.SettingsList, mainViewModel, mainViewModel.WorkingProject));
            });
            Assert.True(window.IsCompleted);
            return window;
        }

        [Fact]
        public void TwoFilesBecomeAStreamEachInTheBdFolderAtTheCalculatedBitrate()
        {
            var window = RunDiscJob("BD", BurnActionEnum.SaveFolder);

            Assert.Equal(ProcessState.Finalizing, window.Manager.State);
            var sources = ((BDBurnManager)window.Manager).Converter.SourceQueue;
            Assert.Equal(new[] { "00000.m2ts", "00001.m2ts" }, Directory.GetFiles(Path.Combine(_out, "BD", "BDMV", "STREAM")).Select(Path.GetFileName).OrderBy(n => n));
            // the dialog's calculation fills the disc (its highest bitrate for two seconds), not the preset's bitrate
            Assert.All(sources, source => Assert.Equal(BDSettings.MaxVideoBitrate, source.VideoFormat.Bitrate));
        }

        [Fact]
        public void AServedAddressIsDownloadedAndAuthoredAtItsPlaceInTheListInABdFolder()
        {
            using (var server = WebJobTests.MediaServer())
            {
                var window = RunDiscJob("BD", BurnActionEnum.SaveFolder, address: server.Address + "video/third.mp4");

                Assert.Equal(ProcessState.Finalizing, window.Manager.State);
                string stream = Path.Combine(_out, "BD", "BDMV", "STREAM");
                Assert.Equal(new[] { "00000.m2ts", "00001.m2ts", "00002.m2ts" }, Directory.GetFiles(stream).Select(Path.GetFileName).OrderBy(n => n));
                // each clip is numbered by its title's place in the list; the disc row stays last
                var sources = ((BDBurnManager)window.Manager).Converter.SourceQueue;
                Assert.Equal(new[] { "first 00000.m2ts", "third 00001.m2ts", "second 00002.m2ts" }, sources.Select(s => s.Name + " " + Path.GetFileName(s.OutputPath)));
                Assert.Equal(ProcessState.Saved, window.Manager.TrackManagers.Last().State);
            }
        }

        [Fact]
        public void ABdBurnedToTheImageDeviceEndsBurned()
        {
            // the drive the user burns to is the stand-in's image device (no optical drive is listed here, so Burn saves the
            // folder): a copy of the disc is burned to it (the disc check of a Burn job shows WPF windows, which can't open here)
            string iso = Path.Combine(_dir, "burned.iso");
            new Regedit(_path).SetValue(BDSettings.DriveString, DravotoBurner.ImageDevice + iso);
            BurnManager manager = null;
            RunDiscJob("BD", BurnActionEnum.Burn, then: job =>
            {
                manager = (BurnManager)job;
                Assert.True(manager.BurnCopy(BurnManager.CheckDiscResult.Empty));
                JobThread.RunUntil(() => manager.Burner.BurnState != OperationState.Working);
            });

            Assert.Equal(OperationState.Completed, manager.Burner.BurnState);
            Assert.Equal(ProcessState.Burned, manager.TrackManagers.Last().State);
            using (var stream = File.OpenRead(iso))
            using (var image = new CDReader(stream, true))
                Assert.True(image.FileExists(@"BDMV\STREAM\00001.m2ts"));
        }

        [Fact]
        public void TwoFilesToABdImageLeaveOnlyTheImageInTheOutputFolderAndTheRowNamesIt()
        {
            var window = RunDiscJob("BD", BurnActionEnum.SaveISO);

            string iso = Path.Combine(_out, "BD.iso");
            Assert.Equal(new[] { iso }, Directory.GetFileSystemEntries(_out));
            Assert.Equal(iso, Assert.Single(window.Manager.TrackManagers).FileName);
            using (var stream = File.OpenRead(iso))
            using (var image = new CDReader(stream, true))
                Assert.True(image.FileExists(@"BDMV\STREAM\00001.m2ts"));
        }

        private static IEnumerable<object> Transforms(object transform)
        {
            var queue = transform as TransformQueue;
            return queue == null ? new[] { transform } : Enumerable.Range(0, queue.GetCount()).SelectMany(i => Transforms(queue.GetAt(i)));
        }

        [Fact]
        public void WithoutADriveTwoFilesAreSavedAsADvdFolderAtTheDvdFrameAndBurningItWithNoDiscFails()
        {
            // Burn with no optical drive saves the folder; the menu gets the first file's video at the DVD frame and frame rate
            object video = null;
            var window = RunDiscJob("DVD", BurnActionEnum.Burn,
                job => job.TrackManagerStateChanged += row => video = video ?? Track.Tracks[0].MediaSource.GetTrackTransform(16, 0));

            var manager = (DVDBurnManager)window.Manager;
            var frame = manager.DVDSettings.VideoFormat;
            var resize = Transforms(video).OfType<TransformResize>().Single();
            Assert.Equal(new[] { frame.Width, frame.Height }, new[] { resize.Width, resize.Height });
            Assert.Equal(frame.FrameRate, Transforms(video).OfType<TransformFrameRate>().Single().OutputFramerate);
            Assert.Equal(ProcessState.Converted, manager.State);
            Assert.Equal(OperationState.Finished, manager.Converter.SourceQueue[0].State);
            string videoTs = Path.Combine(_out, "DVD", "VIDEO_TS");
            Assert.Equal(new[] { "first", "second" }, File.ReadAllLines(Path.Combine(videoTs, "VIDEO_TS.IFO")));
            Assert.True(File.Exists(Path.Combine(videoTs, "VTS_02_1.VOB")));

            // a copy of the disc burned to the drive, where the stand-in has no disc
            JobThread.Run(() =>
            {
                Assert.True(manager.BurnCopy(BurnManager.CheckDiscResult.Empty));
                window.ShowProgress();
            });
            Assert.Equal(OperationState.Error, manager.Burner.BurnState);
            Assert.Equal(ProcessState.Error, manager.State);
            Assert.True(window.IsCompleted);
        }

        [Fact]
        public void AServedAddressIsDownloadedAndAuthoredAtItsPlaceInTheListInADvdFolder()
        {
            using (var server = WebJobTests.MediaServer())
            {
                // when its window opens the address is still to be downloaded: the job waits (a slow site's detection
                // outlasts the window's first look)
                ProcessState? atStart = null;
                var window = RunDiscJob("DVD", BurnActionEnum.SaveFolder, job => atStart = job.State, server.Address + "video/third.mp4");

                Assert.Equal(ProcessState.Waiting, atStart);
                Assert.Equal(ProcessState.Converted, window.Manager.State);
                string videoTs = Path.Combine(_out, "DVD", "VIDEO_TS");
                Assert.Equal(new[] { "first", "third", "second" }, File.ReadAllLines(Path.Combine(videoTs, "VIDEO_TS.IFO")));
                WebJobTests.AssertHoldsTheClip(Path.Combine(videoTs, "VTS_02_1.VOB"));
            }
        }

        [Fact]
        public void ADvdImageWithAServedAddressEndsItsWindowOnceWrittenWithItsTitlesInListOrder()
        {
            // a slow site: the window looks at the job while the address is still downloaded
            using (var server = WebJobTests.MediaServer(1500))
            {
                var window = RunDiscJob("DVD", BurnActionEnum.SaveISO, address: server.Address + "video/third.mp4");

                string iso = Path.Combine(_out, "DVD.iso");
                Assert.Equal(ProcessState.Converted, window.Manager.State);
                Assert.Equal(iso, window.Manager.TrackManagers.Last().FileName);
                Directory.Delete(((DVDBurnManager)window.Manager).Converter.SourceQueue[0].OutputPath, true);
                using (var stream = File.OpenRead(iso))
                using (var image = new CDReader(stream, true))
                using (var titles = new StreamReader(image.OpenFile(@"VIDEO_TS\VIDEO_TS.IFO", FileMode.Open)))
                    Assert.Equal(new[] { "first", "third", "second" }, titles.ReadToEnd().Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries));
            }
        }

        [Theory]
        [InlineData("DVD")]
        [InlineData("BD")]
        public void ADiscFolderWithAnAddressWhoseDownloadIsNoVideoEndsInErrorWithNoDisc(string format)
        {
            using (var server = new LocalHttpServer(r => (200, "no video")))
            {
                var window = RunDiscJob(format, BurnActionEnum.SaveFolder, address: server.Address + "video/third.mp4");

                Assert.Equal(ProcessState.Error, window.Manager.State);
                Assert.Equal(ProcessState.Error, window.Manager.TrackManagers.Last().State);
                Assert.Empty(Directory.GetFiles(_out, "*", SearchOption.AllDirectories));
            }
        }

        [Fact]
        public void TwoFilesToADvdImage()
        {
            var window = RunDiscJob("DVD", BurnActionEnum.SaveISO);

            var manager = (DVDBurnManager)window.Manager;
            Assert.Equal(ProcessState.Converted, manager.State);
            Assert.Equal(OperationState.Finished, manager.Burner.BurnState);
            // the disc was built in the temp folder's parent
            Directory.Delete(manager.Converter.SourceQueue[0].OutputPath, true);
            using (var stream = File.OpenRead(Path.Combine(_out, "DVD.iso")))
            using (var image = new CDReader(stream, true))
            {
                Assert.True(image.FileExists(@"VIDEO_TS\VTS_01_1.VOB"));
                Assert.True(image.FileExists(@"VIDEO_TS\VTS_02_1.VOB"));
            }
        }
    }
}
