/*
 * Describes an offer inside the shopping cart: its total price, pack image, per-item price
 * breakdown and subscription renewal text. The constructor computes the total price label and the
 * renewal text once. The image path and the price breakdown are rebuilt from the payment info on
 * every read. Every price is shown as the currency code, a space, and the amount with two decimals
 * in invariant culture, so 9.5 becomes "9.50" after the code.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using Monetization.Payments;
using Monetization.Services.TextProviders.AdditionalItems;
using Monetization.Services.TextProviders.Checkout;
using Monetization.Resources;

namespace Monetization.ViewModels
{
    public class ShoppingCartOfferDescriptionViewModel : ViewModelBase
    {
        private readonly IPaymentInfo _paymentInfo;
        private ICheckoutTextProvider _textProvider;
        private bool _isSubscriptionInfoVisible;
        private string _totalPrice;
        private readonly IAdditionalItemTextProviderFactory _additionalItemTextProviderFactory;

        public ShoppingCartOfferDescriptionViewModel(
            IPaymentInfo paymentInfo,
            ICheckoutTextProvider checkoutTextProvider,
            IAdditionalItemTextProviderFactory additionalItemTextProviderFactory)
        {
            _paymentInfo = paymentInfo;
            _additionalItemTextProviderFactory = additionalItemTextProviderFactory;

            TextProvider = checkoutTextProvider;

            // The total comes from Offer.TotalPrice, whereas the first breakdown row uses
            // Offer.Price.
            TotalPrice = BuildPriceLabel(
                paymentInfo,
                info => info.Offer.TotalPrice);

            // Visibility is decided from the offer type, not from whether the offer is a
            // SubscriptionOffer, which is what the renewal text below depends on.
            IsSubscriptionInfoVisible = _paymentInfo.Offer.Type.IsSubscription();

            // For any offer that is not a SubscriptionOffer, SubscriptionRenewInformation stays
            // null.
            if (paymentInfo.Offer is SubscriptionOffer subscriptionOffer)
            {
                // The renewal price uses the same code-plus-"0.00" format as the other prices.
                var priceWithCurrencyCode =
                    $"{subscriptionOffer.Currency.ToCurrencyCode()} {subscriptionOffer.RenewalPrice.ToString("0.00", CultureInfo.InvariantCulture)}";

                // The %price% and %date% placeholders in the footer are replaced. A null footer
                // short-circuits the whole chain and leaves the text null. The date uses the short
                // "d" pattern of the current UI culture.
                SubscriptionRenewInformation = checkoutTextProvider.CheckoutFooter
                    ?.Replace("%price%", priceWithCurrencyCode)
                    .Replace("%date%", GetSubscriptionRenewDate(subscriptionOffer).ToString("d", CultureInfo.CurrentUICulture));
            }
        }

        public bool IsSubscriptionInfoVisible
        {
            get => _isSubscriptionInfoVisible;
            set
            {
                _isSubscriptionInfoVisible = value;
                OnPropertyChanged(nameof(IsSubscriptionInfoVisible));
            }
        }

        public ICheckoutTextProvider TextProvider
        {
            get => _textProvider;
            set
            {
                _textProvider = value;
                OnPropertyChanged(nameof(TextProvider));
            }
        }

        public string SubscriptionRenewInformation { get; }

        /// <summary>
        /// Paths are relative to the view. Packs not listed here, such as KingLevel or Branding,
        /// get default.png.
        /// </summary>
        public string PackImagePath
        {
            get
            {
                switch (_paymentInfo.Offer.Pack)
                {
                    case PackType.Gold:
                        return "../../Images/Offers/gold.png";
                    case PackType.SuperSpeed:
                        return "../../Images/Offers/superspeed.png";
                    case PackType.MegaPack:
                        return "../../Images/Offers/mega_transparent.png";
                    case PackType.Subtitles:
                        return "../../Images/Offers/subtitles.png";
                    case PackType.Web:
                        return "../../Images/Offers/web.png";
                    case PackType.SuperSale:
                        return "../../Images/Offers/supersale.png";
                    default:
                        return "../../Images/Offers/default.png";
                }
            }
        }

        public string TotalPrice
        {
            get => _totalPrice;
            set
            {
                _totalPrice = value;
                OnPropertyChanged(nameof(TotalPrice));
            }
        }

        /// <summary>
        /// Returns an empty array when the offer has no additional items. Otherwise the first row
        /// holds the base price under the checkout title, followed by one row per additional item
        /// with that item's own title and description. For example, a base price of 20 with two
        /// items at 5 gives three rows: 20.00, 5.00 and 5.00.
        /// </summary>
        public PriceDetailViewModel[] PriceDetails
        {
            get
            {
                if (_paymentInfo.Offer.AdditionalItems.Any())
                {
                    var priceDetails = new List<PriceDetailViewModel>();
                    var basePrice = _paymentInfo.Offer.Price;
                    var basePriceDetail = new PriceDetailViewModel
                    {
                        Title = TextProvider.Title,
                        Price =
                            $"{_paymentInfo.Offer.Currency.ToCurrencyCode()} {basePrice.ToString("0.00", CultureInfo.InvariantCulture)}"
                    };
                    priceDetails.Add(basePriceDetail);

                    foreach (var additionalOfferItem in _paymentInfo.Offer.AdditionalItems)
                    {
                        // Text providers are looked up by the item's product, once for each item
                        // on every read of the property.
                        var textProvider = _additionalItemTextProviderFactory.GetTextProvider(additionalOfferItem.Product);

                        var priceDetail = new PriceDetailViewModel
                        {
                            Title = textProvider.Title,
                            Description = textProvider.Description,
                            Price =
                                $"{_paymentInfo.Offer.Currency.ToCurrencyCode()} {additionalOfferItem.Price.ToString("0.00", CultureInfo.InvariantCulture)}"
                        };
                        priceDetails.Add(priceDetail);
                    }

                    return priceDetails.ToArray();
                }
                else
                {
                    return new PriceDetailViewModel[0];
                }
            }
        }

        public string PriceDetailTitleText => Resources.Monetization.PriceDetailsStripeShopppingCartTitle;

        /// <summary>
        /// HavePriceDetails is a constant false, so this property is always false as well.
        /// </summary>
        public bool IsPreliminaryPriceVisible => HavePriceDetails;

        public bool HavePriceDetails => false;

        private static string BuildPriceLabel(
            IPaymentInfo paymentInfo,
            Expression<Func<IPaymentInfo, decimal>> pricePredicate)
        {
            // The expression is compiled into a delegate on every call and then invoked once.
            var price = pricePredicate.Compile().Invoke(paymentInfo);
            return $"{paymentInfo.Offer.Currency.ToCurrencyCode()} {price.ToString("0.00", CultureInfo.InvariantCulture)}";
        }

        /// <summary>
        /// The date is counted from the current local time. AddMonths keeps the day of the month
        /// but clamps it to the last day of a shorter month. Offer types not listed here return the
        /// current moment.
        /// </summary>
        private DateTime GetSubscriptionRenewDate(SubscriptionOffer subscriptionOffer)
        {
            switch (subscriptionOffer.Type)
            {
                case OfferType.Annual:
                    return DateTime.Now.AddYears(1);
                case OfferType.Monthly:
                    return DateTime.Now.AddMonths(1);
                case OfferType.SixMonths:
                    return DateTime.Now.AddMonths(6);
                case OfferType.SubscriptionWeekly:
                    return DateTime.Now.AddDays(7);
                default:
                    return DateTime.Now;
            }
        }
    }
}
