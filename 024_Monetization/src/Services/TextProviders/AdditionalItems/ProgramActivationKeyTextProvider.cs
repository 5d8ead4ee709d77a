/*
 * Supplies the shopping-cart title and description for the program activation key add-on, read
 * from the Monetization resources on every access.
 */
namespace Monetization.Services.TextProviders.AdditionalItems
{
    public class ProgramActivationKeyTextProvider : IAdditionalItemTextProvider
    {
        public string Title { get { return Resources.Monetization.ProgramActivationKeyStripeShoppingCartTitle; } }

        public string Description { get { return Resources.Monetization.ProgramActivationKeyStripeShoppingCartDescription; } }
    }
}
