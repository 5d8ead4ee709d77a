/*
 * Sends discount offer show and payment-choice analytics; source is optional and null by default.
 */
using Monetization.Payments;

namespace Monetization.Services.AnalyticsSenders
{
    public interface IDiscountOfferAnalyticsSender
    {
        void SendShowDiscountOfferEvent(string packName, string source = null);

        void SendPaySelectedDiscountEvent(IOffer offer, string paymentSystem, string source = null);
    }
}
