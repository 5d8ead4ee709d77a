namespace SplitTesting.Tests
{
    /// <summary>
    /// On while FVCImprovedOffersWS608SplitTest is added and rolled into Enabled.
    /// </summary>
    public static class ImprovedOffers
    {
        public static bool IsEnabled => SplitTests.Get<FVCImprovedOffersWS608SplitTest>().AddedAndRolledWith(FVCImprovedOffersWS608SplitTest.Groups.Enabled);
    }
}
