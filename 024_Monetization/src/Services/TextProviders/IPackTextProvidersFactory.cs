/*
 * Creates the pack forms text provider, which also carries the payment button labels.
 */
using Monetization.Services.TextProviders.PackForms;

namespace Monetization.Services.TextProviders
{
    public interface IPackTextProvidersFactory
    {
        IPackFormsTextProvider CreatePackFormsTextProvider();
    }
}
