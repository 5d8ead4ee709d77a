/*
 * Sends purchase-form analytics through a shared collector, using three ApplicationEvents values
 * chosen by whoever constructs it instead of fixed ones. Showing the form, choosing PayPal and
 * choosing a card each send their own configured event, so one class can serve different packs
 * when it is built with different events.
 */
using GAnalytics;
using GAnalytics.Common;


namespace VideoConverter.Models.Analytics
{
    public class PackAnalyticsSender : IPackAnalyticsSender
    {
        private readonly AnalyticsCollectorBase _analyticsCollectorBase;
        private readonly ApplicationEvents _showPurchaseFormEvent;
        private readonly ApplicationEvents _choisePayPalEvent;
        private readonly ApplicationEvents _choiseCardEvent;

        /// <summary>
        /// Each event is stored as given, so passing the same value twice makes two methods report
        /// identically.
        /// </summary>
        public PackAnalyticsSender(AnalyticsCollectorBase analyticsCollector, ApplicationEvents showPurchaseFormEvent, 
            ApplicationEvents choisePayPalEvent, ApplicationEvents choiseCardEvent)
        {
            _analyticsCollectorBase = analyticsCollector;
            _showPurchaseFormEvent = showPurchaseFormEvent;
            _choisePayPalEvent = choisePayPalEvent;
            _choiseCardEvent = choiseCardEvent;
        }

        public void SendShowPurchaseForm()
        {
            _analyticsCollectorBase.Send(_showPurchaseFormEvent);
        }

        public void SendPayPalChoice()
        {
            _analyticsCollectorBase.Send(_choisePayPalEvent);
        }

        public void SendCardChoice()
        {
            _analyticsCollectorBase.Send(_choiseCardEvent);
        }
    }
}
