/*
 * Exit-offer wizard that handles offer, close and enter-key results. It reports acceptance,
 * decline and completion as separate events.
 */
using System;
using Monetization.ResultHandlers;

namespace Monetization.Wizards.ExitOffer
{
   public interface IPackThroughExitOfferSellingWizard : IOfferResultHandler, ICloseHandler, IEnterKeyResultHandler
    {
        event Action Completed;
        event Action OfferDeclined;
        event Action OfferAccepted;
        void Start();
    }
}
