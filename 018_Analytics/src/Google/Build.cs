/*
 * Gives a new Google Analytics form-content builder on every property access.
 */
using Analytics.Google.DSL;

namespace Analytics.Google
{
    static class Build
    {
        public static FormUrlEncodedContentForGoogleAnalyticsBuilder HttpContentForGoogleAnalytics =>
            new FormUrlEncodedContentForGoogleAnalyticsBuilder();
    }
}
