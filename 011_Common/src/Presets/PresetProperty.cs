namespace Common.Presets
{
    /// <summary>
    /// A preset value: a fixed Value, or when it is zero, the source's value kept within Min and
    /// Max (zero means no limit).
    /// </summary>
    public class PresetProperty<T>
    {
        public T Value { get; set; }

        public T Min { get; set; }

        public T Max { get; set; }
    }
}
