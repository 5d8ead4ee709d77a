/*
 * Creates a mega pack selling wizard for a given purchase form source.
 */
using Monetization.Payments;

namespace Monetization.Wizards.Mega
{
    public interface IMegaPackSellingWizardFactory
    {
        IMegaPackSellingWizard CreateInstance(MegaPackPurchaseFormSource purchaseFormSource);
    }
}
