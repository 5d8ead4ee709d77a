namespace Common.Presets
{
    /// <summary>
    /// One output format: container, video and audio settings. A new preset changes nothing.
    /// </summary>
    public class Preset
    {
        public Preset()
        {
        }

        /// <summary>
        /// A deep copy: changing the copy leaves the preset it was made from as it was.
        /// </summary>
        public Preset(Preset preset)
        {
            Newtonsoft.Json.JsonConvert.PopulateObject(Newtonsoft.Json.JsonConvert.SerializeObject(preset), this);
        }

        public string Name { get; set; }

        public string GroupName { get; set; }

        public FormatFilePreset FormatFile { get; set; } = new FormatFilePreset();

        public VideoPreset Video { get; set; } = new VideoPreset();

        public AudioPreset Audio { get; set; } = new AudioPreset();
    }
}
