namespace Common.Presets
{
    public class AudioPreset
    {
        public string CodecSTR { get; set; }

        public PresetProperty<int> Bitrate { get; set; } = new PresetProperty<int>();

        public PresetProperty<int> SampleRate { get; set; } = new PresetProperty<int>();

        public PresetProperty<int> SampleSize { get; set; } = new PresetProperty<int>();

        public PresetProperty<int> Channels { get; set; } = new PresetProperty<int>();
    }
}
