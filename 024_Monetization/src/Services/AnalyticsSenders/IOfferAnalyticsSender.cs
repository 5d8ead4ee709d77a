/*
 * Sends offer show and payment-choice analytics in the same shape as the discount offer sender;
 * source defaults to null.
 */
using Monetization.Payments;

namespace Monetization.Services.AnalyticsSenders
{
    public interface IOfferAnalyticsSender
    {
        void SendShowOfferEvent(string packName, string source = null);
        void SendPaySelectedEvent(IOffer offer, string paymentSystem, string source = null);
    }
}
