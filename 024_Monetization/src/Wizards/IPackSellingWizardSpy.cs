/*
 * Exposes a pack selling wizard's UI service through its spy interface.
 */
using Monetization.Services;

namespace Monetization.Wizards
{
    public interface IPackSellingWizardSpy
    {
        IPackSaleUiServiceSpy PackSaleUiService { get; }
    }
}
