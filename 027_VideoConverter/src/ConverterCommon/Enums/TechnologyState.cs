namespace ConverterCommon.Enums
{
    /// <summary>
    /// Whether a hardware acceleration (CUDA, DXVA) can serve a conversion line, and whether it did.
    /// </summary>
    public enum TechnologyState
    {
        NoWayToUse,
        UseAndApply,
        UseButNotApply
    }
}
