/*
 * Factory for discount-offer view models. The regular factory checks its offer and its two text
 * providers once, at construction, and throws ArgumentNullException for any null argument. After
 * that, each call to CreateDiscountOfferViewModel builds a new view model from those same three
 * objects. GetStub returns a separate factory that needs no dependencies and produces a view model
 * that is always invisible.
 */
using System;
using Monetization.Payments;
using Monetization.Services.TextProviders;
using Monetization.ViewModels;

namespace Monetization.Services
{
    public class DiscountOfferViewModelFactory : IDiscountOfferViewModelFactory
    {
        public DiscountOfferViewModelFactory( IOffer offer, IDiscountOfferTextProvider discountOfferTextProvider,
            IPaymentsButtonTextProvider paymentsButtonTextProvider )
        {
            _offer = offer ?? throw new ArgumentNullException( nameof( offer ) );
            _discountOfferTextProvider = discountOfferTextProvider ??
                                         throw new ArgumentNullException( nameof( discountOfferTextProvider ) );
            _paymentsButtonTextProvider = paymentsButtonTextProvider ??
                                          throw new ArgumentNullException( nameof( paymentsButtonTextProvider ) );
        }

        public IDiscountOfferViewModel CreateDiscountOfferViewModel()
        {
            // Each call returns a fresh instance. The offer and text providers are shared by every
            // view model this factory creates.
            return new DiscountOfferViewModel( _offer, _discountOfferTextProvider, _paymentsButtonTextProvider );
        }

        public static IDiscountOfferViewModelFactory GetStub()
        {
            return new DiscountOfferViewModelStubFactory();
        }

        private readonly IOffer _offer;
        private readonly IDiscountOfferTextProvider _discountOfferTextProvider;
        private readonly IPaymentsButtonTextProvider _paymentsButtonTextProvider;
    }

    /// <summary>
    /// Stub factory with no state, used where no discount offer should appear.
    /// </summary>
    internal class DiscountOfferViewModelStubFactory : IDiscountOfferViewModelFactory
    {
        public IDiscountOfferViewModel CreateDiscountOfferViewModel()
        {
            return new AlwaysInvisibleDiscountOfferViewModel();
        }
    }
}
