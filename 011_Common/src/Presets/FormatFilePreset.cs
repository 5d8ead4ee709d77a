namespace Common.Presets
{
    public class FormatFilePreset
    {
        public string Format { get; set; }

        public string Extension { get; set; }
    }
}
