/*
 * Exposes the super-sale wizard's UI service through its spy interface.
 */
using Monetization.Services.SuperSale;

namespace Monetization.Wizards
{
    public interface ISuperSalePackSellingWizardSpy
    {
        ISuperSalePackUiServiceSpy PackSaleUiService { get; }
    }
}
