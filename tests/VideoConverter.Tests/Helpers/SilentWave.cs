using System.IO;

namespace VideoConverter.Tests.Helpers
{
    /// <summary>
    /// A silent wave file, the plainest sound MediaInfo and the engine's stand-in read.
    /// </summary>
    public static class SilentWave
    {
        /// <summary>Samples of silent 8-bit mono PCM.</summary>
        public static void Write(string path, int sampleRate, int samples)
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
