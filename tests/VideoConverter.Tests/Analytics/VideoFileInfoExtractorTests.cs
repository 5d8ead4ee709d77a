using System;
using System.IO;
using Analytics.Media;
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
                WriteSilentWave(path, 8000, 8000);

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

        /// <summary>One second of 8-bit mono PCM.</summary>
        private static void WriteSilentWave(string path, int sampleRate, int samples)
        {
            using (var writer = new BinaryWriter(File.Create(path)))
            {
                writer.Write("RIFF".ToCharArray());
                writer.Write(36 + samples);
                writer.Write("WAVEfmt ".ToCharArray());
                writer.Write(16);
                writer.Write((short)1);
                writer.Write((short)1);
                writer.Write(sampleRate);
                writer.Write(sampleRate);
                writer.Write((short)1);
                writer.Write((short)8);
                writer.Write("data".ToCharArray());
                writer.Write(samples);
                writer.Write(new byte[samples]);
            }
        }
    }
}
