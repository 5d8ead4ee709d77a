namespace VideoConverter
{
    public enum GiftExperimentVariants
    {
        NoGift,
        Gift
    }
}
