using System;
using Monetization.Payments;
using Monetization.Wizards.ExitOffer;
using Monetization.Wizards.Mega;

namespace Monetization.Wizards
{
    /// <summary>
    /// Starts the selling wizards: each start creates a new wizard from its factory.
    /// </summary>
    public class SellingWizardsManager : ISellingWizardsManager
    {
        private readonly IMegaPackSellingWizardFactory _megaPackSellingWizardFactory;
        private readonly IPackThroughExitOfferSellingWizardFactory _goldPackThroughExitOfferSellingWizardFactory;
        private readonly IAlreadyHaveKeyWizardFactory _alreadyHaveKeyWizardFactory;

        public SellingWizardsManager(IMegaPackSellingWizardFactory megaPackSellingWizardFactory,
            IPackThroughExitOfferSellingWizardFactory goldPackThroughExitOfferSellingWizardFactory,
            IAlreadyHaveKeyWizardFactory alreadyHaveKeyWizardFactory)
        {
            _megaPackSellingWizardFactory = megaPackSellingWizardFactory;
            _goldPackThroughExitOfferSellingWizardFactory = goldPackThroughExitOfferSellingWizardFactory;
            _alreadyHaveKeyWizardFactory = alreadyHaveKeyWizardFactory;
        }

        public IMegaPackSellingWizard MegaPackEverywhereSellingWizard { get; private set; }
        public IPackThroughExitOfferSellingWizard GoldPackThroughExitOfferSellingWizard { get; private set; }
        public IAlreadyHaveKeyWizard AlreadyHaveKeyWizard { get; private set; }

        public event Action MegaPackEverywhereSellingWizardCompleted;
        public event Action GoldPackThroughExitOfferSellingWizardCompleted;

        public void StartMegaPackEverywhereSellingWizard(MegaPackPurchaseFormSource source)
        {
            MegaPackEverywhereSellingWizard = _megaPackSellingWizardFactory.CreateInstance(source);
            MegaPackEverywhereSellingWizard.Completed += () => MegaPackEverywhereSellingWizardCompleted?.Invoke();
            MegaPackEverywhereSellingWizard.Start();
        }

        public void StartGoldPackThroughExitOfferSellingWizard()
        {
            GoldPackThroughExitOfferSellingWizard = _goldPackThroughExitOfferSellingWizardFactory.CreateInstance();
            GoldPackThroughExitOfferSellingWizard.Completed += () => GoldPackThroughExitOfferSellingWizardCompleted?.Invoke();
            GoldPackThroughExitOfferSellingWizard.Start();
        }

        public void StartAlreadyHaveKeyWizard()
        {
            AlreadyHaveKeyWizard = _alreadyHaveKeyWizardFactory.CreateInstance();
            AlreadyHaveKeyWizard.Start();
        }
    }
}
