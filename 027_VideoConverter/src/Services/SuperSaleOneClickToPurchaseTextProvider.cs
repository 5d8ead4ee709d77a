using Monetization.Payments;

namespace VideoConverter.Services
{
    public class SuperSaleOneClickToPurchaseTextProvider : ISuperSaleOneClickToPurchaseTextProvider
	{
        public SuperSaleOneClickToPurchaseTextProvider(IOfferCurrencyProvider offerCurrencyProvider,
                                                        IOffer superSaleOffer)
        {
            // Despite the name, this holds the full price label, sign followed by amount, for
            // example "$" and 19.95 give "$19.95".
            var currencySign = string.Format("{0}{1}", offerCurrencyProvider.GetCurrency().ToCurrencySign(),
                                             superSaleOffer.TotalPrice);

            // The button text is built once here, so later changes to currency or price do not
            // show until a new provider is created.
            ButtonText = string.Format(MiroVia.SuperSaleOneClickToPurchaseBannerButtonText, currencySign);
        }

        public string Header
        {
            get { return MiroVia.SuperSaleOneClickToPurchaseBannerHeader; }
        }

        public string Subheader
        {
            get { return MiroVia.SuperSaleOneClickToPurchaseBannerSubheader; }
        }

        public string ButtonText { get; private set; }

        public string Footer
        {
            get { return MiroVia.SuperSaleOneClickToPurchaseBannerFooter; }
        }
	}
}
