/*
 * Reports the web pack's purchase-form steps to IAnalytics, building a new event per call as the
 * speed-pack sender does, but with web-pack event types.
 */
using Analytics;
using Analytics.Events.FVC;

namespace VideoConverter.Models.Analytics
{
    public class WebPackAnalyticsSender : IPackAnalyticsSender
    {
        private readonly IAnalytics _analytics;

        public WebPackAnalyticsSender(IAnalytics analytics)
        {
            _analytics = analytics;
        }

        public void SendShowPurchaseForm()
        {
            _analytics.HandleEvent(new GiraffeWebPackShowFormEvent());
        }

        public void SendPayPalChoice()
        {
            // These labels carry no suffix, unlike the speed-pack sale labels.
            _analytics.HandleEvent(new GiraffeWebPackSaleEvent("paypal"));
        }

        public void SendCardChoice()
        {
            _analytics.HandleEvent(new GiraffeWebPackSaleEvent("card"));
        }
    }
}
