namespace Common.Presets
{
    public class VideoPreset
    {
        /// <summary>
        /// The GUID of the video codec profile.
        /// </summary>
        public string CodecProfile { get; set; }

        public FrameRect FrameRect { get; set; } = new FrameRect();

        public FrameRateProperty FrameRate { get; set; } = new FrameRateProperty();

        public PresetProperty<int> Bitrate { get; set; } = new PresetProperty<int>();
    }
}
