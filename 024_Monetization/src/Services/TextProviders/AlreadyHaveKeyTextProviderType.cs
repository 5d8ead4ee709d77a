/*
 * Chooses the text set requested from IAlreadyHaveKeyTextProvidersFactory.Create.
 */
namespace Monetization.Services.TextProviders
{
    public enum AlreadyHaveKeyTextProviderType
    {
        CommonActivationWindow,
        SuperSale,
        SuperSpeed
    }
}
