namespace Common.Presets
{
    /// <summary>
    /// One output format: container, video and audio settings. A new preset changes nothing.
    /// </summary>
    public class Preset
    {
        public string Name { get; set; }

        public string GroupName { get; set; }

        public FormatFilePreset FormatFile { get; set; } = new FormatFilePreset();

        public VideoPreset Video { get; set; } = new VideoPreset();

        public AudioPreset Audio { get; set; } = new AudioPreset();
    }
}
