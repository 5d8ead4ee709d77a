/*
 * Process-wide table of download progress per stream, keyed by the string form of the stream's
 * GetHashCode. A writer records progress with SetProgress and a reader polls GetProgress with the
 * same stream object. A null stream is ignored on write and reads as 0, as does a stream that was
 * never written.
 */
using System.Collections.Generic;
using System.IO;

namespace Interface
{
    public static class RtmpProgressProvider
    {
        static Dictionary<string, double> stream2progress = new Dictionary<string, double>();

        public static void SetProgress(Stream stream, double progress)
        {
            if (stream != null)
            {
                var streamHashCode = stream.GetHashCode().ToString();
                if (stream2progress.ContainsKey(streamHashCode) == false)
                {
                    stream2progress[streamHashCode] = 0;
                }
                stream2progress[streamHashCode] = progress;
            }
        }

        public static double GetProgress(Stream stream)
        {
            double result = 0;

            if (stream != null)
            {
                var streamHashCode = stream.GetHashCode().ToString();

                if (stream2progress.ContainsKey(streamHashCode) == true)
                {
                    result = stream2progress[streamHashCode];
                }
            }

            return result;
        }
    }
}
