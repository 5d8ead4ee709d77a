using System.Collections.Generic;
using System.IO;
using SubtitleDownloaderLib;
using Xunit;

namespace VideoConverter.Tests.SubtitleDownloaderLib
{
    public class ClosedCaptionTests
    {
        [Fact]
        public void ATimedTextTrackIsSavedAsSrtWithItsTimes()
        {
            var dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(dir);
            var track = Path.Combine(dir, "track.xml");
            File.WriteAllText(track,
                "<transcript><text start=\"1.5\" dur=\"2.25\">Hello &amp;amp; welcome</text>" +
                "<text start=\"61.02\" dur=\"0.5\">Bye</text></transcript>");
            var info = new SubtitleInfo
            {
                Type = SubtitleType.CLOSED_CAPTION, Language = "English", PageUrl = track,
                FilePath = Path.Combine(dir, "out.srt")
            };

            Assert.Equal(Errors.OK, new SubtitleDownloader().parseSubtitles(new List<SubtitleInfo> { info }, OutputFormatType.SRT));

            var lines = File.ReadAllLines(info.FilePath);
            Assert.Equal("00:00:01,500 --> 00:00:03,750", lines[1]);
            Assert.Equal("Hello & welcome", lines[2]);
            Assert.Equal("00:01:01,020 --> 00:01:01,520", lines[5]);
            Directory.Delete(dir, true);
        }
    }
}
