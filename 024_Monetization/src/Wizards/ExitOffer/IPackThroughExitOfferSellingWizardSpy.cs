/*
 * Gives access to the exit-offer wizard's UI service through its spy interface.
 */
using Monetization.Services.KingLevel;

namespace Monetization.Wizards.ExitOffer
{
    public interface IPackThroughExitOfferSellingWizardSpy
    {
        IExitOfferSaleUiServiceSpy PackSaleUiService { get; }
    }
}
