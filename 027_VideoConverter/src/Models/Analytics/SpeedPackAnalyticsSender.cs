/*
 * Reports the speed pack's purchase-form steps to IAnalytics, creating a new event object on each
 * call.
 */
using Analytics;
using Analytics.Events.FVC;

namespace VideoConverter.Models.Analytics
{
    public class SpeedPackAnalyticsSender : IPackAnalyticsSender
    {
        private readonly IAnalytics _analytics;

        public SpeedPackAnalyticsSender(IAnalytics analytics)
        {
            _analytics = analytics;
        }

        public void SendShowPurchaseForm()
        {
            _analytics.HandleEvent(new GiraffeSpeedPackShowFormEvent());
        }

        public void SendPayPalChoice()
        {
            // The two sale events differ only in their label string, one for PayPal and one for
            // card.
            _analytics.HandleEvent(new GiraffeSpeedPackSaleEvent("paypal_45%"));
        }

        public void SendCardChoice()
        {
            _analytics.HandleEvent(new GiraffeSpeedPackSaleEvent("card_45%"));
        }
    }
}
