namespace Common.Presets
{
    public class FrameRect
    {
        public PresetProperty<int> Width { get; set; } = new PresetProperty<int>();

        public PresetProperty<int> Height { get; set; } = new PresetProperty<int>();

        public Stretch Stretch { get; set; }
    }
}
