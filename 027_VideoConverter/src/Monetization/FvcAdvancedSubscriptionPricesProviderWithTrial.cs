using Monetization.Payments;
using Monetization.Payments.PriceProvidersInterfaces;

namespace VideoConverter.Monetization
{
    /// <summary>
    /// Every price, period length and unit is looked up by key in remote settings; when the key is
    /// missing the default shown in the same call is used.
    /// </summary>
    public class FvcAdvancedSubscriptionPricesProviderWithTrial : 
        ISubscriptionPricesProvider, ICrossedOutSubscriptionPricesProvider, 
        IDiscountPriceProvider, IAdditionalItemPriceProvider,
        ITrialPricesProvider, ICrossedOutTrialPricesProvider
    {
        private readonly IPriceExtractor _priceExtractor;

        private readonly DefaultPrices _defaultPrices;

        private const string InitialShortPeriodPriceKey = "InitialShortPeriodPrice";
        private const string InitialLongPeriodPriceKey = "InitialLongPeriodPrice";
        private const string ShortPeriodPriceKey = "ShortPeriodPrice";
        private const string LongPeriodPriceKey = "LongPeriodPrice";
        private const string UnlimitedPeriodPriceKey = "UnlimitedPeriodPrice";
        private const string TrialPeriodPriceKey = "TrialPeriodPrice";
        private const string InitialTrialPeriodPriceKey = "InitialTrialPeriodPrice";

        private const string CrossedOutShortPeriodPriceKey = "CrossedOutShortPeriodPrice"; 
        private const string CrossedOutLongPeriodPriceKey = "CrossedOutLongPeriodPrice"; 
        private const string CrossedOutUnlimitedPeriodPriceKey = "CrossedOutUnlimitedPeriodPrice"; 
        private const string CrossedOutTrialPeriodPriceKey = "CrossedOutTrialPeriodPrice";

        private const string ShortPeriodLengthKey = "ShortPeriodLength";
        private const string ShortPeriodUnitKey = "ShortPeriodUnit";
        private const string LongPeriodLengthKey = "LongPeriodLength";
        private const string LongPeriodUnitKey = "LongPeriodUnit";
        private const string TrialPeriodLengthKey = "TrialPeriodLength";
        private const string TrialPeriodUnitKey = "TrialPeriodUnit";

        private const string DiscountPriceKey = "DiscountPrice";
        private const string DiscountKey = "Discount";

        private const string AdditionalItemPriceKey = "AdditionalItemPrice";

        public FvcAdvancedSubscriptionPricesProviderWithTrial(IPriceExtractor priceExtractor, DefaultPrices defaultPrices)
        {
            _priceExtractor = priceExtractor;
            _defaultPrices = defaultPrices;
        }

        public decimal GetShortPeriodPrice()
        {
            return _priceExtractor.GetValue(ShortPeriodPriceKey, _defaultPrices.DefaultShortPeriodPrice);
        }

        public decimal GetLongPeriodPrice()
        {
            return _priceExtractor.GetValue(LongPeriodPriceKey, _defaultPrices.DefaultLongPeriodPrice);
        }

        public decimal GetUnlimitedPeriodPrice()
        {
            return _priceExtractor.GetValue(UnlimitedPeriodPriceKey, _defaultPrices.DefaultUnlimitedPeriodPrice);
        }

        public decimal GetInitialShortPeriodPrice()
        {
            return _priceExtractor.GetValue(InitialShortPeriodPriceKey, _defaultPrices.DefaultInitialShortPeriodPrice);
        }

        public decimal GetInitialLongPeriodPrice()
        {
            return _priceExtractor.GetValue(InitialLongPeriodPriceKey, _defaultPrices.DefaultInitialLongPeriodPrice);
        }

        public decimal GetCrossedOutShortPeriodPrice()
        {
            return _priceExtractor.GetValue(CrossedOutShortPeriodPriceKey,
                                            _defaultPrices.DefaultCrossedOutShortPeriodPrice);
        }

        public decimal GetCrossedOutLongPeriodPrice()
        {
            return _priceExtractor.GetValue(CrossedOutLongPeriodPriceKey,
                                            _defaultPrices.DefaultCrossedOutLongPeriodPrice);
        }

        public decimal GetCrossedOutUnlimitedPeriodPrice()
        {
            return _priceExtractor.GetValue(CrossedOutUnlimitedPeriodPriceKey,
                                            _defaultPrices.DefaultCrossedOutUnlimitedPeriodPrice);
        }

        public int GetShortPeriodLength()
        {
            // Length values come back as the default's numeric type and are cast to int, so a
            // fractional remote value such as 2.5 is truncated to 2.
            return (int)_priceExtractor.GetValue(ShortPeriodLengthKey, _defaultPrices.DefaultShortPeriodLength);
        }

        public int GetLongPeriodLength()
        {
            return (int)_priceExtractor.GetValue(LongPeriodLengthKey, _defaultPrices.DefaultLongPeriodLength);
        }

        public string GetShortPeriodUnit()
        {
            return _priceExtractor.GetValue(ShortPeriodUnitKey, _defaultPrices.DefaultShortPeriodUnit);
        }

        public string GetLongPeriodUnit()
        {
            return _priceExtractor.GetValue(LongPeriodUnitKey, _defaultPrices.DefaultLongPeriodUnit);
        }

        public decimal GetDiscountPrice()
        {
            return _priceExtractor.GetValue(DiscountPriceKey, _defaultPrices.DefaultDiscountPrice);
        }

        public int GetDiscount()
        {
            // Discount is read as int directly, unlike the lengths, which go through a cast.
            return _priceExtractor.GetValue(DiscountKey, _defaultPrices.DefaultDiscount);
        }

        public decimal GetAdditionalItemPrice()
        {
            // Unlike most prices, the fallbacks for the additional item and trial prices are fixed
            // here rather than taken from DefaultPrices.
            return _priceExtractor.GetValue(AdditionalItemPriceKey, 0.5m);
        }

        public decimal GetInitialTrialPeriodPrice()
        {
            // Fallback initial trial price is 0.95.
            return _priceExtractor.GetValue(InitialTrialPeriodPriceKey, 0.95m);
        }

        public decimal GetTrialPeriodPrice()
        {
            // Fallback recurring trial price is 39.
            return _priceExtractor.GetValue(TrialPeriodPriceKey, 39m);
        }

        public int GetTrialPeriodLength()
        {
            // Trial length, unit and crossed-out price fall back to the short period defaults, so
            // without remote values a trial is priced and timed like the short plan.
            return (int)_priceExtractor.GetValue(TrialPeriodLengthKey, _defaultPrices.DefaultShortPeriodLength);
        }

        public string GetTrialPeriodUnit()
        {
            return _priceExtractor.GetValue(TrialPeriodUnitKey, _defaultPrices.DefaultShortPeriodUnit);
        }

        public decimal GetCrossedOutTrialPeriodPrice()
        {
            return _priceExtractor.GetValue(CrossedOutTrialPeriodPriceKey,
                                            _defaultPrices.DefaultCrossedOutShortPeriodPrice);
        }
    }
}
