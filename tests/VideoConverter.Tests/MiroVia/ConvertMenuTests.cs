using System;
using System.IO;
using Common.Tools;
using ConverterCommon.Models.Manager;
using ConverterCommon.Models.Tracks;
using VideoConverter.Tests.Helpers;
using Xunit;

namespace VideoConverter.Tests.MiroVia
{
    /// <summary>
    /// The start's format menu: which dialog opens, what its job is named and how its rows end.
    /// </summary>
    [Collection("Serial")]
    public class ConvertMenuTests : OneClipJobTestBase
    {
        [Fact]
        public void AnMp4JobAfterAnAndroidJobIsNamedForItsOwnTrack()
        {
            Track.Tracks[0].Title = "holiday";
            ConvertFromMenu("Android").Close();
            Track.Tracks[0].Title = "party";

            var window = ConvertFromMenu("MP4");

            Assert.Equal(Path.Combine(_dir, "out", "party.mp4"), window.TextLines[0].FileName);
            window.Close();
        }

        [Fact]
        public void AFormatChosenWithNoTrackOpensNoDialog()
        {
            Track.Tracks.Clear();
            var navigator = new RecordingNavigator();
            _services = new AppServices(new Regedit(_path));
            var mainViewModel = _services.CreateMainViewModel(navigator, null);

            mainViewModel.ChooseFormat("Apple");
            mainViewModel.ChooseFormat("HTML5");

            Assert.Empty(navigator.Shown);
        }

        [Fact]
        public void CancelEndsTheRowsStillWaiting()
        {
            Track.Tracks.Add(new VideoTrack { FileName = MediaClip, Title = "clip", Duration = TimeSpan.FromSeconds(10) });
            var window = ConvertFromMenu("MP4");
            Poll(window.Manager);

            window.CancelCommand.Execute(null);
            Poll(window.Manager);

            Assert.Equal(2, window.TextLines.Count);
            Assert.All(window.TextLines, line => Assert.Equal(ProcessState.Cancelled, line.ProcessState));
            window.Close();
        }
    }
}
