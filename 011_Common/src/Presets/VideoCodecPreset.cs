using System.Collections.Generic;
using Common.CodecProfiles;

namespace Common.Presets
{
    public class VideoCodecPreset
    {
        public List<VideoCodecOptions> Options { get; set; } = new List<VideoCodecOptions>();

        public int PassCount { get; set; }

        public string CodecSTR { get; set; }
    }
}
