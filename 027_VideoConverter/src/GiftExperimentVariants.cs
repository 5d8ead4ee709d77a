namespace VideoConverter
{
    /// <summary>
    /// Named as the product updater reads them (Content\gift).
    /// </summary>
    public enum GiftExperimentVariants
    {
        Without_Gift,
        With_Gift
    }
}
