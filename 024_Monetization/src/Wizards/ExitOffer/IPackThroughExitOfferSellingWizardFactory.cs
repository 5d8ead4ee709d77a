/*
 * Factory for exit-offer selling wizards, whose CreateInstance takes no arguments.
 */
namespace Monetization.Wizards.ExitOffer
{
    public interface IPackThroughExitOfferSellingWizardFactory
    {
        IPackThroughExitOfferSellingWizard CreateInstance();
    }
}
