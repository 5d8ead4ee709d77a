using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Common.DravotoDialogs;
using Common.Tools;
using Common.Tools.HashCalculators;
using Common.Tools.License;
using ConverterCommon.Models;
using ConverterCommon.Models.ConvertSettings;
using ConverterCommon.Models.Manager;
using ConverterCommon.Models.Tracks;
using FMMediaSourceLib;
using FMTransformBaseLib;
using iTunesLib;
using Microsoft.Win32;
using VideoConverter.Models.Manager;
using VideoConverter.Tools.LicenseManagers;
using WelroTo;
using Xunit;
using VideoConverter.Tests.Helpers;
using VideoConverter.ViewModels;
using Regedit = Common.Tools.Regedit;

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

        [Theory]
        [InlineData("AVI", "clip.avi")]
        [InlineData("Android", "clip.mp4")]
        [InlineData("MP3", "clip.mp3")]
        public void AFormatOfTheConvertMenuWritesTheClipUnderItsExtension(string format, string output)
        {
            var window = ConvertFromMenu(format);
            Poll(window.Manager, 8);

            Assert.Equal(ProcessState.Finished, window.State);
            Assert.True(File.Exists(Path.Combine(_dir, "out", output)));
            window.Close();
        }

        [Fact]
        public void AnMp3OfASoundIsTheSoundAloneWithNoVideo()
        {
            string tune = Path.Combine(_dir, "tune.wav");
            SilentWave.Write(tune, 8000, 8000);
            Track.Tracks[0] = new AudioTrack { FileName = tune, Title = "tune", Duration = TimeSpan.FromSeconds(1) };

            var window = ConvertFromMenu("MP3");
            Poll(window.Manager, 8);

            ConvertSource source = ((ConvertManager)window.Manager).Converter.SourceQueue[0];
            Assert.Equal(File.ReadAllBytes(tune), File.ReadAllBytes(source.OutputPath));
            Assert.Null(source.VideoFormat);
            window.Close();
        }

        [Theory]
        [InlineData("MP4", "clip.mp4")]
        [InlineData("Android", "clip.mp4")]
        [InlineData("HTML5", "clip.mp4", "clip.ogv", "clip.webm")]
        public void WithTheJoinBoxTickedTwoTracksMakeOneOutputPerFormatNamedAfterTheFirst(string format, params string[] outputs)
        {
            Track.Tracks.Add(new VideoTrack { FileName = MediaClip, Title = "party", Duration = TimeSpan.FromSeconds(10) });
            JoinSettings.Join = true;

            var window = ConvertFromMenu(format);
            Poll(window.Manager, 30);

            Assert.Equal(ProcessState.Finished, window.State);
            string folder = Path.Combine(_dir, "out") + Path.DirectorySeparatorChar;
            var files = Directory.GetFiles(folder, "*", SearchOption.AllDirectories).OrderBy(f => f).ToList();
            Assert.Equal(outputs, files.Select(f => f.Substring(folder.Length).Replace('\\', '/')));
            // the engine stand-in writes the sources one after another (the branding's logo after them)
            byte[] clip = File.ReadAllBytes(MediaClip);
            Assert.All(files, file => Assert.Equal(clip.Concat(clip), File.ReadAllBytes(file).Take(2 * clip.Length)));
            window.Close();
        }

        [Fact]
        public void FlvOutputGetsAPageSizedToItsVideo()
        {
            // the clip's picture, as the engine reads it
            Track.Tracks[0].VideoFormat = new FormatCodecVideo { Width = 64, Height = 48 };
            var window = ConvertFromMenu("FLV");
            Poll(window.Manager, 8);

            Assert.Contains("<embed src=\"clip.flv\" type=\"video/x-flv\" width=\"64\" height=\"48\" />",
                File.ReadAllText(Path.Combine(_dir, "out", "clip.html")));
            window.Close();
        }

        [Fact]
        public void AnAppleJobAddsItsOutputToTheITunesLibraryWhenAsked()
        {
            new Regedit(_path).SetValue(FormatMP4Settings.ExportToiTunesString, true);
            Registry.ClassesRoot.CreateSubKey("iTunes").Close();
            try
            {
                var window = ConvertFromMenu("Apple");
                Poll(window.Manager, 8);
                var manager = (ConvertMP4Manager)window.Manager;

                Assert.True(SpinWait.SpinUntil(() => manager.ITunesProc == null, 10000));
                var library = new iTunesAppClass().LibraryPlaylist.Tracks.Cast<IITFileOrCDTrack>().Select(t => t.Location);
                Assert.Contains(Path.Combine(_dir, "out", "clip.mp4"), library);
                window.Close();
            }
            finally
            {
                Registry.ClassesRoot.DeleteSubKeyTree("iTunes", false);
            }
        }

        [Fact]
        public void WithoutITunesAnAppleJobShowsTheExportErrorAtItsEnd()
        {
            SettingsBase.Regedit = new Regedit(_path);
            FormatSettings.OutputDirectory = Path.Combine(_dir, "out");
            var dialogs = new Dialogs();
            var manager = new ConvertMP4Manager(new FormatMP4Settings { ExportToiTunes = true }, _options, () => false, null, null, null, null, false, null, null, dialogs);

            Assert.True(manager.Convert());
            Poll(manager, 8);

            Assert.Equal(ProcessState.Finished, manager.State);
            Assert.Equal(new[] { Common.QuavaLia.MsgTextErrInitiTunes }, dialogs.Texts);
        }

        [Fact]
        public void AFolderTypedInTheDialogThatCantBeMadeIsSaidAndNoJobStarts()
        {
            // under a file: the folder can't be made
            string folder = Path.Combine(_logo, "out");
            var dialogs = new Dialogs();
            var navigator = new RecordingNavigator
            {
                User = shown =>
                {
                    var dialog = (VideoFormatPropertiesViewModel)shown;
                    dialog.OutputPathTextChangedManual = true;
                    dialog.OutputPathCurrent = folder;
                    dialog.ConvertCommand.Execute(null);
                }
            };
            _services = new AppServices(new Regedit(_path)) { DialogShower = dialogs };

            var mainViewModel = _services.CreateMainViewModel(navigator, null);
            mainViewModel.Tracks.Add(new ProjectTests.Row(Track.Tracks[0]));
            mainViewModel.ChooseFormat("MP4");

            Assert.Equal(new[] { string.Format(Common.QuavaLia.MsgTextErrorCanNotCreateOutputDirectory, folder) }, dialogs.Texts);
            Assert.Single(navigator.Shown);
        }

        private sealed class Dialogs : IDravotoDialogShower
        {
            public readonly List<string> Texts = new List<string>();

            public DravotoDialogResult Show(string caption, string text) => Show(caption, text, DravotoDialogButton.OK, DravotoDialogIcon.Information);
            public DravotoDialogResult Show(string caption, string text, DravotoDialogIcon icon) => Show(caption, text, DravotoDialogButton.OK, icon);
            public DravotoDialogResult Show(string caption, string text, DravotoDialogButton button) => Show(caption, text, button, DravotoDialogIcon.Information);

            public DravotoDialogResult Show(string caption, string text, DravotoDialogButton button, DravotoDialogIcon icon)
            {
                Texts.Add(text);
                return DravotoDialogResult.OK;
            }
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
