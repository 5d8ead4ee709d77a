/*
 * Mega pack wizard that handles offer, close and enter-key results, with HandlePayFromPrice for
 * paying straight from an offer's price.
 */
using System;
using Monetization.Model;
using Monetization.Payments;
using Monetization.ResultHandlers;

namespace Monetization.Wizards.Mega
{
    public interface IMegaPackSellingWizard : IOfferResultHandler, ICloseHandler, IEnterKeyResultHandler
    {
        event Action Completed;

        void HandlePayFromPrice(IOffer offer);

        void Start();
    }
}
