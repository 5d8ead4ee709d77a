/*
 * Sends each offer analytics event to every registered sender, in the order the senders were
 * added. An instance comes from Create and is filled by chained With... calls. Offer events go
 * only to the offer sender list, and discount events only to the discount sender list. A sender
 * added through both methods receives both kinds of event. With no senders registered, every Send
 * call does nothing.
 */
using System.Collections.Generic;
using Monetization.Payments;

namespace Monetization.Services.AnalyticsSenders
{
    public class PackAnalyticsSender : IOfferAnalyticsSender, IDiscountOfferAnalyticsSender
    {
        private readonly List<IOfferAnalyticsSender> _offerAnalyticsSenders;
        private readonly List<IDiscountOfferAnalyticsSender> _discountOfferAnalyticsSenders;

        /// <summary>
        /// Private, so Create is the only way to get an instance.
        /// </summary>
        private PackAnalyticsSender()
        {
            _offerAnalyticsSenders = new List<IOfferAnalyticsSender>();
            _discountOfferAnalyticsSenders = new List<IDiscountOfferAnalyticsSender>();
        }

        public static PackAnalyticsSender Create()
        {
            return new PackAnalyticsSender();
        }

        /// <summary>
        /// Returns the same instance so registrations can be chained. Duplicates are kept, so a
        /// sender added twice gets each event twice.
        /// </summary>
        public PackAnalyticsSender WithOfferAnalyticsSender(IOfferAnalyticsSender sender)
        {
            _offerAnalyticsSenders.Add(sender);
            return this;
        }

        public PackAnalyticsSender WithDiscountOfferAnalyticsSender(IDiscountOfferAnalyticsSender sender)
        {
            _discountOfferAnalyticsSenders.Add(sender);
            return this;
        }
        
        public void SendShowOfferEvent(string packName, string source = null)
        {
            // List.ForEach runs in list order. If one sender throws, the senders after it are not
            // called for that event.
            _offerAnalyticsSenders.ForEach(sender => { sender.SendShowOfferEvent(packName, source); });
        }

        public void SendPaySelectedEvent(IOffer offer, string paymentSystem, string source = null)
        {
            _offerAnalyticsSenders.ForEach(sender => { sender.SendPaySelectedEvent(offer, paymentSystem, source); });
        }

        public void SendShowDiscountOfferEvent(string packName, string source = null)
        {
            _discountOfferAnalyticsSenders.ForEach(sender =>
            {
                sender.SendShowDiscountOfferEvent(packName, source);
            });
        }

        public void SendPaySelectedDiscountEvent(IOffer offer, string paymentSystem, string source = null)
        {
            _discountOfferAnalyticsSenders.ForEach(sender => {
                sender.SendPaySelectedDiscountEvent(offer, paymentSystem, source);
            });
        }
    }
}
