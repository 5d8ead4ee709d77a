/*
 * Groups tracking id strings under names, so callers pass a constant instead of a literal.
 */
namespace GAnalytics.GAnalytics
{
    public static class GATrackingBuckets
    {
        /// <summary>
        /// Being const, each value is copied at compile time into every assembly that reads it, so
        /// changing one also means rebuilding those assemblies.
        /// </summary>
        public const string FvcExperimentsTrackingID = "UA-00000000-1";

        public const string FakeUpdateTrackingID = "UA-00000000-2";
        public const string RealUpdateTrackingID = "UA-00000000-3";

        public const string FvdPremiumPackTrackingID = "UA-00000000-4";
        public const string FvdUseStatTrackingID = "UA-00000000-5";


        public const string FVCPackTrackingID = "UA-00000000-6";
        public const string FVCSubtitlesPackTrackingID = "UA-00000000-7";
        public const string FVCPackBannedKeysTrackingID = "UA-00000000-8";

        public const string FACrossTrackingID = "UA-00000000-9";

        public const string FVDSplitTestTrackingID = "UA-00000000-10";
        public const string FACTrackingID = "UA-00000000-11";
    }
}
