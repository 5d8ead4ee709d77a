using Analytics;
using Analytics.Events;
using Common.Tools;

namespace VideoConverter.Services
{
    /// <summary>
    /// Reports a pack key accepted in the program's activation window.
    /// </summary>
    public class KeyActivationStatisticsSender : IKeyActivationStatisticsSender
    {
        private readonly IAnalytics _analytics;
        private readonly string _applicationShortName;

        public KeyActivationStatisticsSender(IAnalytics analytics, string applicationShortName)
        {
            _analytics = analytics;
            _applicationShortName = applicationShortName;
        }

        public void SendKeyActivation(string key)
        {
            _analytics.HandleEvent(new LicenseKeyActivatedInCommonActivationWindowEvent(_applicationShortName));
        }
    }
}
