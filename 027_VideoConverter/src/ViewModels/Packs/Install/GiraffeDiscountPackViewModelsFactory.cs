/*
 * Factory for the two screens of a discounted pack install flow. The first is a starting view
 * model with two prices, a PayPal payment and a card payment. The second is an enter-key view
 * model built by the injected enter-key factory. The factory holds every dependency and passes
 * itself into both created view models. Together with the changeViewModel callback, this lets them
 * reach ActivationViewModel and switch the shown view model.
 */
using System;
using Common.Tools;
using Common.ViewModels;
using Monetization.Payments;
using VideoConverter.Models.Analytics;
using VideoConverter.Services;
using VideoConverter.ViewModels.GoldPackActivationViewModels;

namespace VideoConverter.ViewModels.Packs.Install
{
    public class GiraffeDiscountPackViewModelsFactory : IPackInstallViewModelsFactory
    {
        private readonly IGiraffePackResourcesProvider _resourceProvider;
        private readonly IWebPayment _payPalWebPayment;
        private readonly IWebPayment _cardWebPayment;
        private readonly Action<ViewModelBase> _changeViewModel;
        private readonly IGiraffeAdapterEnterKeyViewModelFactory _enterKeyViewModelFactory;
        private readonly PackTwoPricesProvider _packTwoPricesProvider;
        private readonly IPackAnalyticsSender _packAnalyticsSender;
        private readonly IOfferCurrencyProvider _currencyProvider;

        public GiraffeDiscountPackViewModelsFactory(ActivationViewModelBase activationViewModel, Action<ViewModelBase> changeViewModel, IGiraffeAdapterEnterKeyViewModelFactory enterKeyViewModelFactory, PackTwoPricesProvider packTwoPricesProvider, IGiraffePackResourcesProvider resourceProvider, IWebPayment payPalWebPayment, IWebPayment cardWebPayment, IPackAnalyticsSender packAnalyticsSender, IOfferCurrencyProvider currencyProvider)
        {
            ActivationViewModel = activationViewModel;
            _resourceProvider = resourceProvider;
            _payPalWebPayment = payPalWebPayment;
            _cardWebPayment = cardWebPayment;
            _changeViewModel = changeViewModel;
            _packAnalyticsSender = packAnalyticsSender;
            // Only the currency provider is null-checked; a null here fails at construction
            // instead of inside the starting view model. The other dependencies are stored as
            // given.
            _currencyProvider = currencyProvider ?? throw new ArgumentNullException(nameof(currencyProvider));
            _enterKeyViewModelFactory = enterKeyViewModelFactory;
            _packTwoPricesProvider = packTwoPricesProvider;
        }

        public ActivationViewModelBase ActivationViewModel { get; }

        public ViewModelBase CreateStartingViewModel()
        {
            // The two IWebPayment values differ only by their position in the argument list.
            // Swapping them in either constructor call would swap the PayPal and card payments
            // without any compile error.
            return new GiraffeInstallPackStartingViewModel(this, _changeViewModel, _packTwoPricesProvider, _resourceProvider, _payPalWebPayment, _cardWebPayment, _packAnalyticsSender, currencyProvider: _currencyProvider);
        }

        public ViewModelBase CreateEnterKeyViewModel()
        {
            // Creation is delegated to the injected factory, which receives this factory as its
            // argument.
            return _enterKeyViewModelFactory.CreateEnterKeyViewModel(this);
        }
    }
}
