/*
 * Groups the collector providers the rest of the program asks for, one per feature area, behind
 * get-only properties. The constructor takes thirteen IAnalyticsCollectorProvider arguments and
 * one IDelayedAnalyticsCollectorProvider and stores each one unchanged. Nothing is created,
 * checked or called here, so a null argument stays null until a caller reads that property.
 */
namespace GAnalytics.Common
{
    public class AnalyticsCollectorsProvider
    {
        /// <summary>
        /// Arguments are matched by position, and thirteen of the fourteen share one type, so
        /// swapping two of them at a call site still compiles but hands out the wrong provider
        /// under each of those names.
        /// </summary>
        public AnalyticsCollectorsProvider(
                IAnalyticsCollectorProvider goldPackAnalyticsCollectorProvider,
                IAnalyticsCollectorProvider goldPackParametrizedCollectorProvider,
                IAnalyticsCollectorProvider subtitlesPackAnalyticsCollectorProvider,
                IAnalyticsCollectorProvider unblockMp3PackAnalyticsCollectorProvider,
                IAnalyticsCollectorProvider removeBrandingAnalyticsCollectorProvider,
                IAnalyticsCollectorProvider superSalePackAnalyticsCollectorProvider,
                IAnalyticsCollectorProvider webPackAnalyticsCollectorProvider,
                IAnalyticsCollectorProvider fvcExperimentsAnalyticsCollectorProvider,
                IAnalyticsCollectorProvider customPresetsAnalyticsCollectorProvider,
                IAnalyticsCollectorProvider amplitudeAnalyticsCollectorProvider,
                IAnalyticsCollectorProvider bannedKeysAnalyticsCollectorProvider,
                IDelayedAnalyticsCollectorProvider megaPackDelayedAnalyticsCollectorProvider,
                IAnalyticsCollectorProvider megaPackAnalyticsCollectorProvider,
                IAnalyticsCollectorProvider feedbackAnalyticsCollectorProvider
        )
        {
            // Assignment order does not matter; each property is written exactly once, here.
            this.GoldPackAnalyticsCollectorProvider = goldPackAnalyticsCollectorProvider;
            this.GoldPackParametrizedCollectorProvider = goldPackParametrizedCollectorProvider;
            this.SubtitlesPackAnalyticsCollectorProvider = subtitlesPackAnalyticsCollectorProvider;
            this.UnblockMp3PackAnalyticsCollectorProvider = unblockMp3PackAnalyticsCollectorProvider;
            this.RemoveBrandingAnalyticsCollectorProvider = removeBrandingAnalyticsCollectorProvider;
            this.SuperSalePackAnalyticsCollectorProvider = superSalePackAnalyticsCollectorProvider;
            this.WebPackAnalyticsCollectorProvider = webPackAnalyticsCollectorProvider;
            this.FvcExperimentsAnalyticsCollectorProvider = fvcExperimentsAnalyticsCollectorProvider;
            this.CustomPresetsAnalyticsCollectorProvider = customPresetsAnalyticsCollectorProvider;
            this.AmplitudeAnalyticsCollectorProvider = amplitudeAnalyticsCollectorProvider;
            this.BannedKeysAnalyticsCollectorProvider = bannedKeysAnalyticsCollectorProvider;
            this.MegaPackDelayedAnalyticsCollectorProvider = megaPackDelayedAnalyticsCollectorProvider;
            this.MegaPackAnalyticsCollectorProvider = megaPackAnalyticsCollectorProvider;
            this.FeedbackAnalyticsCollectorProvider = feedbackAnalyticsCollectorProvider;
        }

        /// <summary>
        /// The only property of the delayed type. Its GetInstance returns an
        /// IDelayedGAnalyticsCollectorWithMapping, which queues records and sends them on SendAll;
        /// every other property's provider returns an AnalyticsCollectorBase.
        /// </summary>
        public IDelayedAnalyticsCollectorProvider MegaPackDelayedAnalyticsCollectorProvider { get; }
        public IAnalyticsCollectorProvider MegaPackAnalyticsCollectorProvider { get; }

        /// <summary>
        /// Each property returns the provider given for it. Whether GetInstance builds a new
        /// collector or reuses one depends on that provider, so callers cannot rely on either.
        /// </summary>
        public IAnalyticsCollectorProvider GoldPackAnalyticsCollectorProvider { get; }
        public IAnalyticsCollectorProvider GoldPackParametrizedCollectorProvider { get; }
        public IAnalyticsCollectorProvider SubtitlesPackAnalyticsCollectorProvider { get; }
        public IAnalyticsCollectorProvider UnblockMp3PackAnalyticsCollectorProvider { get; }
        public IAnalyticsCollectorProvider RemoveBrandingAnalyticsCollectorProvider { get; }
        public IAnalyticsCollectorProvider SuperSalePackAnalyticsCollectorProvider { get; }
        public IAnalyticsCollectorProvider WebPackAnalyticsCollectorProvider { get; }
        public IAnalyticsCollectorProvider FvcExperimentsAnalyticsCollectorProvider { get; }
        public IAnalyticsCollectorProvider CustomPresetsAnalyticsCollectorProvider { get; }
        public IAnalyticsCollectorProvider AmplitudeAnalyticsCollectorProvider { get; }
        public IAnalyticsCollectorProvider BannedKeysAnalyticsCollectorProvider { get; }
        public IAnalyticsCollectorProvider FeedbackAnalyticsCollectorProvider { get; }
    }
}
