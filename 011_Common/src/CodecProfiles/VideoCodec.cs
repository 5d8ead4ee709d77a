using System.Collections.Generic;
using Common.Presets;

namespace Common.CodecProfiles
{
    /// <summary>
    /// An encoder's limits: frame size, bitrate (bits per second) and the frame rates it takes.
    /// </summary>
    public class VideoCodec
    {
        public string CodecSTR { get; set; }

        public List<FrameRateStruct> FrameRates { get; set; } = new List<FrameRateStruct>();

        public int MinWidth { get; set; }

        public int MinHeight { get; set; }

        public int MaxWidth { get; set; }

        public int MaxHeight { get; set; }

        public int MaxBitrate { get; set; }
    }
}
