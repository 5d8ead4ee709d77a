using System;
using System.IO;
using Analytics.Media;
using VideoConverter.Tests.Helpers;
using Xunit;

namespace VideoConverter.Tests.Analytics
{
    public class VideoFileInfoExtractorTests
    {
        [Fact]
        public void ReadsTheMediaInfoOfARealFile()
        {
            var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".wav");
            try
            {
                SilentWave.Write(path, 8000, 8000);

                var info = VideoFileInfoExtractor.GetMediaInfo(path);

                Assert.NotNull(info);
                Assert.Equal("Wave", info.GetGeneralValue("Format"));
                Assert.Equal("8000", info.GetAudioValue("SamplingRate"));
                Assert.Equal("", info.GetVideoValue("Format"));
            }
            finally
            {
                File.Delete(path);
            }
        }
    }
}
