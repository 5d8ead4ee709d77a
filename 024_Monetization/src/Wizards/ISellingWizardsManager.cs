/*
 * Entry point holding three wizards: mega pack, gold pack through exit offer, and already have
 * key. Each has its own start method, and the first two report completion through manager-level
 * events.
 */
using System;
using Monetization.Payments;
using Monetization.Wizards.ExitOffer;
using Monetization.Wizards.Mega;

namespace Monetization.Wizards
{
    public interface ISellingWizardsManager
    {
        IMegaPackSellingWizard MegaPackEverywhereSellingWizard { get; }
        IPackThroughExitOfferSellingWizard GoldPackThroughExitOfferSellingWizard { get; }
        IAlreadyHaveKeyWizard AlreadyHaveKeyWizard { get; }

        /// <summary>
        /// Takes the purchase form source, the same argument
        /// IMegaPackSellingWizardFactory.CreateInstance needs.
        /// </summary>
        void StartMegaPackEverywhereSellingWizard(MegaPackPurchaseFormSource source);
        void StartGoldPackThroughExitOfferSellingWizard();
        void StartAlreadyHaveKeyWizard();

        event Action MegaPackEverywhereSellingWizardCompleted;
        event Action GoldPackThroughExitOfferSellingWizardCompleted;
    }
}
