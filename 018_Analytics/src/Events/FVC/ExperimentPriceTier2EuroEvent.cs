/*
 * Event holding a currency variant string; both senders here fall to their default case for it.
 */
namespace Analytics.Events.FVC
{
    public class ExperimentPriceTier2EuroEvent : IEvent
    {
        public ExperimentPriceTier2EuroEvent(string currencyVariant)
        {
            this.CurrencyVariant = currencyVariant;
        }

        public string CurrencyVariant { get; }
    }
}
