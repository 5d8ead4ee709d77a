namespace Common.Presets
{
    /// <summary>
    /// How a picture is fitted into the output frame. The engine-side names (Cut, Ignore,
    /// NormalStandard) are the same modes as CropFill, Fill and UniformFill.
    /// </summary>
    public enum Stretch
    {
        EnvelopStretch,
        CropFill,
        Fill,
        UniformFill,
        Cut = CropFill,
        Ignore = Fill,
        NormalStandard = UniformFill
    }
}
