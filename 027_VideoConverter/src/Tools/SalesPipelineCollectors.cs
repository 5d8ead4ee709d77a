/*
 * Provides lazily created, shared analytics senders for the gold pack and remove-branding sales
 * flows and for a gold pack advertising case on the main window. Each getter builds its sender on
 * the first call and returns the same instance afterward. Each sender wraps a sessioned collector
 * in a sender gated on whether statistics are installed. That sender is then wrapped in a
 * condition that holds only while the gold pack is not activated.
 */
using GAnalytics;
using GAnalytics.GAnalytics;
using Common;
using GAnalytics.Parameters;

namespace VideoConverter.Tools
{
    public class SalesPipelineCollectors
    {
        private static GAnalytics.GAnalytics.IGAnalyticsCollector _goldPackSalesPipelineGAnalyticsCollector = null;

        private static GAnalytics.GAnalytics.IGAnalyticsCollector _removeBrandingSalesPipelineGAnalyticsCollector = null;

        private static GAnalytics.GAnalytics.ConditionDelayedGAnalyticsSender<GAnalytics.Parameters.OnceSendParameter> _goldPackAdvertisingFvcMainWindowGAnalyticsCollector = null;
        
        public static GAnalytics.GAnalytics.IGAnalyticsCollector GetForGoldPackSalesPipeline()
        {
            // The user ID, application name, version and statistics flag are read once, when the
            // sender is created. The activation condition is a lambda, so it reads the current
            // option each time it is evaluated.
            return _goldPackSalesPipelineGAnalyticsCollector ??
                   (_goldPackSalesPipelineGAnalyticsCollector = new CondititonAnalyticsSender(new UserAllowedAnalyticsSender(
                       SessionedGAnalyticsCollector.Create("UA-XXXXXXXX-X", Common.ApplicationSettings.Instance.UserID.ToString(), ApplicationSettings.Instance.CurrentApplicationShortName, Common.ApplicationSettings.Instance.Version), ApplicationSettings.Instance.IsStatisticsInstalled),
                                   () => !ConverterCommon.Models.Options.Instance.GoldPackActivated)
                       );
        }

        public static GAnalytics.GAnalytics.ConditionDelayedGAnalyticsSender<OnceSendParameter> GetForGoldPackAdvertisingFvcOnMainWindow()
        {
            // Unlike the other two, this sender adds a delayed collector layer and is typed with
            // OnceSendParameter.
            return _goldPackAdvertisingFvcMainWindowGAnalyticsCollector ?? 
                (_goldPackAdvertisingFvcMainWindowGAnalyticsCollector = new ConditionDelayedGAnalyticsSender<OnceSendParameter>(new DelayedGAnalyticsCollector(
                    new UserAllowedAnalyticsSender(SessionedGAnalyticsCollector.Create("UA-XXXXXXXX-X",
                    ApplicationSettings.Instance.UserID.ToString(), ApplicationSettings.Instance.CurrentApplicationShortName, ApplicationSettings.Instance.Version), 
                    ApplicationSettings.Instance.IsStatisticsInstalled)),
                () => !ConverterCommon.Models.Options.Instance.GoldPackActivated));
        }

        public static GAnalytics.GAnalytics.IGAnalyticsCollector GetForRemoveBrandingSalesPipeline()
        {
            // This pipeline is also gated on GoldPackActivated, not on a separate remove-branding
            // flag.
            return _removeBrandingSalesPipelineGAnalyticsCollector ??
                   (_removeBrandingSalesPipelineGAnalyticsCollector = new CondititonAnalyticsSender(new UserAllowedAnalyticsSender(
                       SessionedGAnalyticsCollector.Create("UA-XXXXXXXX-X", Common.ApplicationSettings.Instance.UserID.ToString(), ApplicationSettings.Instance.CurrentApplicationShortName, Common.ApplicationSettings.Instance.Version), ApplicationSettings.Instance.IsStatisticsInstalled),
                                   () => !ConverterCommon.Models.Options.Instance.GoldPackActivated)
                       );
        }
    }
}
