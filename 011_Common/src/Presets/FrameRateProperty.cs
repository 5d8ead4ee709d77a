namespace Common.Presets
{
    /// <summary>
    /// A preset's frame rate: a fixed Value, or the source's rate kept within Min and Max frames
    /// per second.
    /// </summary>
    public class FrameRateProperty
    {
        public FrameRateStruct Value;

        public double Min { get; set; }

        public double Max { get; set; }
    }
}
