using BDWriter;
using Xunit;

namespace VideoConverter.Tests.BDWriter
{
    public class BDBitrateCalcTests
    {
        private const long Hour = 3600L * 1000000;

        private static (BDQualityType Quality, int Bitrate, int Width) Fit(long duration)
        {
            var calc = new BDBitrateCalc();
            calc.AddTitle(duration, 6600000, 256000, 1920, 1080, 1, 24, 1, 1);

            Assert.Equal(BDState.FM_OK, calc.CalcBitrates(BDMenuType.BD_MENU_TEXT));

            int bitrate, width, height, aspectX, aspectY, timeNum, timeDen;
            calc.GetTrackFormat(0, out bitrate, out width, out height, out aspectX, out aspectY, out timeNum, out timeDen);
            return (calc.Quality, bitrate, width);
        }

        [Fact]
        public void ShortTitleIsRaisedToTheMaximumBitrateAndRatedGreen()
        {
            var result = Fit(Hour / 6);

            Assert.Equal(BDQualityType.BD_GREEN, result.Quality);
            Assert.Equal(39000000, result.Bitrate);
            Assert.Equal(1920, result.Width);
        }

        [Theory]
        [InlineData(10, BDQualityType.BD_YELLOW, 1920)]
        [InlineData(20, BDQualityType.BD_RED, 1280)]
        [InlineData(100, BDQualityType.BD_BLACK, 1280)]
        public void LongerTitlesLoseBitrateThenResolution(int hours, BDQualityType quality, int width)
        {
            var result = Fit(hours * Hour);

            Assert.Equal(quality, result.Quality);
            Assert.Equal(width, result.Width);
            Assert.True(result.Bitrate < 6600000);
        }

        [Fact]
        public void NoTitlesIsAnInputError()
        {
            Assert.Equal(BDState.INPUT_PARAMS_ERROR, new BDBitrateCalc().CalcBitrates(BDMenuType.BD_MENU_MOTION));
        }
    }
}
