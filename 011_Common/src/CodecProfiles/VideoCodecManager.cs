using System.Collections.Generic;
using System.Linq;

namespace Common.CodecProfiles
{
    /// <summary>
    /// The encoders' limits: one VideoCodec per encoder name, and the limits and frame rates that hold for any encoder.
    /// </summary>
    public class VideoCodecManager : VideoCodec
    {
        public List<VideoCodec> VideoCodecs { get; } = new List<VideoCodec>();

        public VideoCodec VideoCodecByCodecSTR(string codecSTR)
        {
            return VideoCodecs.FirstOrDefault(c => c.CodecSTR == codecSTR);
        }
    }
}
