namespace Common.CodecProfiles
{
    /// <summary>
    /// Extra encoder options for one pass (PassIndex counts from 1).
    /// </summary>
    public class VideoCodecOptions
    {
        public int PassIndex { get; set; }

        public string Options { get; set; }
    }
}
