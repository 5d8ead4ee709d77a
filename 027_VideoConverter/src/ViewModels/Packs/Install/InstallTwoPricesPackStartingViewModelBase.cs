/*
 * Shared base for purchase forms that offer a one-year price and an unlimited price. Either
 * constructor reads both prices and the currency once, formats the prices as invariant-culture
 * strings, and keeps the factory's activation view model. The two option flags are kept mutually
 * exclusive. Setting either flag writes a price from the provider into that activation view model.
 */
using System;
using System.Globalization;
using GAnalytics;

using Monetization.Payments;
using VideoConverter.ViewModels.GoldPackActivationViewModels;
using VideoConverter.ViewModels.Packs.Install.Wizard;

namespace VideoConverter.ViewModels.Packs.Install
{
    public abstract class InstallTwoPricesPackStartingViewModelBase : InstallPackStartingViewModel
    {
        private readonly ActivationViewModelBase _activationViewModel;

        private bool _secondOptionChecked;
        private bool _firstOptionChecked;

        /// <summary>
        /// Protected so that derived forms can read the raw prices, as the remove-branding form
        /// does for analytics.
        /// </summary>
        protected readonly IPackTwoPricesProvider _packPricesProvider;
        private readonly IOfferCurrencyProvider _offerCurrencyProvider;

        protected InstallTwoPricesPackStartingViewModelBase(
            IPackInstallViewModelsFactory viewModelFactory, 
            Action<ViewModelBase> changeViewModel,
            AnalyticsCollectorBase analyticsCollector, 
            IPackTwoPricesProvider packPricesProvider,
            IOfferCurrencyProvider offerCurrencyProvider,
            int windowWidth = 629, 
            int windowHeight = 505)
            : base(viewModelFactory, 
                changeViewModel,
                analyticsCollector,
                windowWidth: windowWidth,
                windowHeight: windowHeight)
        {
            _activationViewModel = viewModelFactory.ActivationViewModel;
            _packPricesProvider = packPricesProvider;

            _offerCurrencyProvider = offerCurrencyProvider;

            // The invariant culture keeps a dot as the decimal separator, so 29.95 becomes "29.95"
            // under any UI language.
            OneYearPrice = _packPricesProvider.GetOneYearPrice().ToString(CultureInfo.InvariantCulture);
            UnlimitedPrice = _packPricesProvider.GetUnlimitedPrice().ToString(CultureInfo.InvariantCulture);

            Currency = _offerCurrencyProvider.GetCurrency();
        }

        /// <summary>
        /// Same setup as the first constructor, except that it passes a legacy pack wizard to the
        /// base instead of a view-switching callback.
        /// </summary>
        protected InstallTwoPricesPackStartingViewModelBase(
            IPackInstallViewModelsFactory viewModelFactory,
            AnalyticsCollectorBase analyticsCollector,
            IPackTwoPricesProvider packPricesProvider,
            IOfferCurrencyProvider offerCurrencyProvider, 
            ILegacyPackWizard legacyPackWizard,
            int windowWidth = 629,
            int windowHeight = 505)
            : base(viewModelFactory, legacyPackWizard, analyticsCollector,
                windowWidth: windowWidth, 
                windowHeight: windowHeight)
        {
            _activationViewModel = viewModelFactory.ActivationViewModel;
            _packPricesProvider = packPricesProvider;

            _offerCurrencyProvider = offerCurrencyProvider;

            OneYearPrice = _packPricesProvider.GetOneYearPrice().ToString(CultureInfo.InvariantCulture);
            UnlimitedPrice = _packPricesProvider.GetUnlimitedPrice().ToString(CultureInfo.InvariantCulture);

            Currency = _offerCurrencyProvider.GetCurrency();
        }

        public string OneYearPrice { get; }

        public string UnlimitedPrice { get; }

        /// <summary>
        /// Virtual so that a derived form can relabel both options, as the remove-branding form
        /// does.
        /// </summary>
        public virtual string OnePriceTitle
        {
            get { return MiroVia.LblGoldPackOneYear; }
        }

        public virtual string UnlimitedPriceTitle
        {
            get { return MiroVia.LblGoldPackUnlimited; }
        }

        public Currency Currency { get; }


        /// <summary>
        /// Both flags start false; the derived forms here set SecondOptionChecked in their
        /// constructors. Setting either flag sets the other to its negation and raises both
        /// notifications, even when the value is unchanged.
        /// </summary>
        public bool FirstOptionChecked
        {
            get { return _firstOptionChecked; }
            set
            {
                _secondOptionChecked = (_firstOptionChecked = value) == false;
                _activationViewModel.Price = _packPricesProvider.GetOneYearPrice();
                OnPropertyChanged("FirstOptionChecked");
                OnPropertyChanged("SecondOptionChecked");
            }
        }

        public bool SecondOptionChecked
        {
            get { return _secondOptionChecked; }
            set
            {
                // For example, assigning true leaves FirstOptionChecked false and sets the
                // activation price to GetUnlimitedPrice().
                _firstOptionChecked = (_secondOptionChecked = value) == false;
                _activationViewModel.Price = _packPricesProvider.GetUnlimitedPrice();
                OnPropertyChanged("FirstOptionChecked");
                OnPropertyChanged("SecondOptionChecked");
            }
        }
    }
}
