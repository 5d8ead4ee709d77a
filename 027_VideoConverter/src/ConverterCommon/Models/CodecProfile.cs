using Common.Presets;

namespace ConverterCommon.Models
{
    /// <summary>
    /// A video codec a preset names by its CUID, and the encoder behind it.
    /// </summary>
    public class CodecProfile
    {
        public string CUID { get; set; }

        public string CodecSTR { get; set; }

        public VideoCodecPreset VideoCodecPreset(bool useCuda)
        {
            return new VideoCodecPreset { CodecSTR = CodecSTR };
        }
    }
}
