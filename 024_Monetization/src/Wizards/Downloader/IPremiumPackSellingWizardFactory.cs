/*
 * Creates a premium pack selling wizard for a given purchase form source.
 */
using Monetization.Payments;

namespace Monetization.Wizards.Downloader
{
    public interface IPremiumPackSellingWizardFactory
    {
        IPremiumPackSellingWizard CreateInstance(FvdPremiumPackPurchaseFormSource purchaseFormSource);
    }
}
