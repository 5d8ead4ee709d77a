using System;
using System.Collections.Generic;
using BDWriter;
using Common.Presets;
using VideoConverter.Models;
using VideoConverter.Models.ConvertSettings;
using VideoConverter.Tools;
using WelroTo;
using Xunit;

namespace VideoConverter.Tests.MiroVia
{
    public class OutputBDPropertiesCalcTests
    {
        private class Disc : IBDSettings
        {
            public DiscSettings.DiscSizes DiscSize { get; set; }
            public BDMenuType MenuType { get; set; } = BDMenuType.StillIllustration;
            public BurnActionEnum BurnAction { get; set; }
            public string OutputDirectory { get; set; }
            public string OutputPath { get { return OutputDirectory; } }
            public string Format { get { return "BD"; } }
            public Preset LoadPreset() { return new Preset(); }
        }

        private static FormatCodecVideo Video(int width, int height)
        {
            var video = new FormatCodecVideo { Bitrate = 8000000, TimeBaseNum = 1, TimeBaseDen = 25 };
            video.InitByFrameAspect(width, height, 16, 9);
            return video;
        }

        private static BDQualityType Fit(DiscSettings.DiscSizes size, bool join, out List<FormatCodecVideo> videos, params (int Width, int Height, double Hours)[] titles)
        {
            var inVideos = new List<FormatCodecVideo>();
            var inAudios = new List<FormatCodecAudio>();
            var durations = new List<TimeSpan>();
            foreach (var t in titles)
            {
                inVideos.Add(Video(t.Width, t.Height));
                inAudios.Add(null);
                durations.Add(TimeSpan.FromHours(t.Hours));
            }
            List<FormatCodecAudio> audios;
            return OutputBDPropertiesCalc.OutputBDProperties(new Disc { DiscSize = size }, inAudios, inVideos, out audios, out videos, durations, false, join);
        }

        [Fact]
        public void LongTitleLosesQualityOnAStandardDiscButNotOnADoubleLayerOne()
        {
            List<FormatCodecVideo> videos;
            var standard = Fit(DiscSettings.DiscSizes.BDStandard, false, out videos, (1920, 1080, 10));
            var doubleLayer = Fit(DiscSettings.DiscSizes.BDDoubleLayer, false, out videos, (1920, 1080, 10));

            Assert.Equal(BDQualityType.BD_YELLOW, standard);
            Assert.Equal(BDQualityType.BD_GREEN, doubleLayer);
            Assert.Equal("libx264", videos[0].CodecBSTR);
        }

        [Fact]
        public void JoinedTitlesAreRatedAsOneTitleOfTheirTotalLengthAndWidestFrame()
        {
            List<FormatCodecVideo> separate, joined;
            var alone = Fit(DiscSettings.DiscSizes.BDStandard, false, out separate, (1280, 720, 6), (1920, 1080, 6));
            var together = Fit(DiscSettings.DiscSizes.BDStandard, true, out joined, (1280, 720, 6), (1920, 1080, 6));

            Assert.Equal(2, separate.Count);
            Assert.Single(joined);
            Assert.Equal(1920, joined[0].Width);
            Assert.Equal(Fit(DiscSettings.DiscSizes.BDStandard, false, out separate, (1920, 1080, 12)), together);
        }
    }
}
