/*
 * Presents a set of purchase offers, tracks which one is selected, and turns button commands into
 * events that carry the selected offer. The constructor checks that the offer types are distinct,
 * picks a price layout from the offer count, loads its texts from the text provider and then sets
 * IsVisible. The IsVisible setter selects the LifeTime offer through SelectedOfferType. Setting
 * SelectedOfferType first rewrites the description texts and then replaces SelectedOffer, raising
 * change notifications for bindings. The payment commands mark the model busy before raising their
 * event, hiding the model clears that flag, and one split test makes IsBusy always read false.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

using System.Windows.Input;
using Common.Commands;
using Common.Services;
using Monetization.Model;
using Monetization.Payments;
using Monetization.Services.TextProviders.PackFeatures;
using Monetization.Services.TextProviders.PackForms;
using SplitTesting;
using SplitTesting.Tests;
using Common.ViewModels;



namespace Monetization.ViewModels
{
    public class OfferViewModel : ViewModelBase, IOfferViewModel
    {
        #region Events

        /// <summary>
        /// Each payment event is raised after IsBusy has been set to true, and its handler receives
        /// the offer selected at the moment of the click.
        /// </summary>
        public event Action<IOffer> OnPayPalButtonClicked;
        public event Action<IOffer> OnPayWithCardButtonClicked;
        public event Action<IOffer> OnPayWithCardFromPriceLabelClicked;
        /// <summary>
        /// Unlike the payment events, this one carries no offer and leaves IsBusy untouched.
        /// </summary>
        public event Action OnAlreadyHaveKeyButtonClicked;

        #endregion Events

        #region Fields

        private readonly IPackFormsTextProvider _formsTextProvider;
        private bool _isVisible;
        /// <summary>
        /// Backing value for IsBusy; the public getter can report false regardless of what is
        /// stored here.
        /// </summary>
        private bool _isBusy = false;
        private readonly OfferwallTunnel _offerwallTunnel;
        private List<PackFeature> _packFeatures;
        #endregion Fields
        
       

        /// <summary>
        /// Starts as TwoButtons. Because it is a get-only auto-property, only the constructor can
        /// change it, and the constructor only ever changes it to OneButton.
        /// </summary>
        public PaymentButtonCountsVariants PaymentButtonCountsVariant { get; } =
            PaymentButtonCountsVariants.TwoButtons;
      
        public OfferViewModel(IEnumerable<IOffer> offers,
                              IPackFormsTextProvider formsTextProvider,
                              IOfferFeatureProvider offerFeatureProvider,
                              OfferwallTunnel offerwallTunnel)
        {
           
            _formsTextProvider = formsTextProvider;
            _offerwallTunnel = offerwallTunnel;

            if (offers == null)
            {
                throw new ArgumentNullException(nameof(offers));
            }

            // If the caller passed an array, that same instance is used and later stored in
            // Offers; any other sequence is enumerated exactly once here.
            var offersArray = offers as IOffer[] ?? offers.ToArray();
            // Duplicate check by type: for offers typed LifeTime, Yearly, LifeTime the length is 3
            // but the distinct count is 2, so construction throws.
            if (offersArray.Length != offersArray.Select(o => o.Type).Distinct().Count())
            {
                throw new ArgumentException("Offers should have distinct types");
            }

            // Layout comes from the count alone: 3 gives ThreePrices, 4 gives FourPrices, and
            // every other count, including 0, 1, 2 or 5, falls back to TwoPrices.
            switch (offersArray.Length)
            {
                case 3:
                    OfferPricesViewType = OfferPricesViewType.ThreePrices;
                    break;
                case 4:
                    OfferPricesViewType = OfferPricesViewType.FourPrices;
                    break;
                default:
                    OfferPricesViewType = OfferPricesViewType.TwoPrices;
                    break;
            }

            // Only the initial value; the IsVisible assignment at the end of the constructor
            // overwrites it with the LifeTime description.
            DescriptionLabelText = formsTextProvider.PurchaseBodyDescriptionText;
            AdditionalDescriptionLabelText = formsTextProvider.PurchaseBodyAdditionalDescriptionText;
            Offers = offersArray;
            // Null when no LifeTime offer exists; SelectedOfferType would then throw on read.
            SelectedOffer = Offers.FirstOrDefault(o => o.Type == OfferType.LifeTime);
            PayPalButtonText = formsTextProvider.PayPalButtonText;
            PayWithCardButtonText = formsTextProvider.PayWithCardButtonText;
            // The feature list is always requested for the Offerwall type, whatever types the
            // offers have. Assigning through the property also raises the IsPackFeaturesVisible
            // notification.
            PackFeatures = offerFeatureProvider.Provide(OfferType.Offerwall, _offerwallTunnel);
            ExtraFeaturesTitleLabelText = formsTextProvider.ExtraFeaturesTitle;
            TitleLabelText = formsTextProvider.PurchaseBodyTopText;

            // Only the first offer's pack decides. Empty Offers yields null, so two buttons
            // remain. A first pack of Buy2GetThe3rdInHalfPrice keeps two buttons, while
            // AudioToolbox switches to one.
            if (IsNeedToShowSingleBuyButton(Offers.FirstOrDefault()?.Pack)) PaymentButtonCountsVariant = PaymentButtonCountsVariants.OneButton;

            IsFSExperimentEnabled = true;
          

            // Must run last: the IsVisible setter selects LifeTime, which reads the text provider
            // and Offers, so both have to be assigned first. If no offer has type LifeTime, First
            // throws here and construction fails.
            IsVisible = true;
        }


        #region Commands

        /// <summary>
        /// Each read builds a new DelegateCommand instance, whereas PackStateViewModel caches its
        /// close command.
        /// </summary>
        public ICommand PayPalCommand {
            get
            {
                return new DelegateCommand(PayPalCommandExecute);
            }
        }

        public ICommand PayWithCardCommand
        {
            get
            {
                return new DelegateCommand(PayWithCardCommandExecute);
            }
        }

        public ICommand PayWithCardFromPriceCommand
        {
            get
            {  
                return new DelegateCommand(PayWithCardFromPriceCommandExecute);
            }
        }

        public ICommand AlreadyHaveKeyCommand
        {
            get
            {
                return new DelegateCommand(AlreadyHaveKeyCommandExecute);
            }
        }

        #endregion Commands

        #region Properties

        public OfferPricesViewType OfferPricesViewType { get; }

        public bool IsFSExperimentEnabled { get; }

        public string TitleLabelText { get; }

        public string TimerElapsedLabel { get; set; }

        public string DescriptionLabelText { get; private set; }

        public string AdditionalDescriptionLabelText { get; private set; }

        public string DescriptionLabelTextRedPart { get; private set; }

        public string DescriptionLabelTextBlackPart { get; private set; }

        public string ExtraFeaturesTitleLabelText { get; }

        public string PayPalButtonText { get; }

        public string PayWithCardButtonText { get; }

        /// <summary>
        /// The link is hidden when the StayOpenThreePriceOfferV2 split test is added and rolled
        /// with the Enabled group. This is the same condition that forces IsBusy to read false.
        /// </summary>
        public bool AlreadyHaveKeyLinkVisible => !SplitTests.Get<StayOpenThreePriceOfferV2SplitTest>().
                                                              AddedAndRolledWith(StayOpenThreePriceOfferV2SplitTest.Groups.Enabled);

        public bool ImprovedOffersVisible =>  ImprovedOffers.IsEnabled;

        public IEnumerable<IOffer> Offers { get; }

        public IOffer SelectedOffer { get; private set; }

        public OfferType SelectedOfferType
        {
            get { return SelectedOffer.Type; }

            // The texts are updated before the offer changes. If no offer has the requested type,
            // SelectOffer throws after the description texts have already been replaced.
            set
            {
                UpdateDescriptionTexts(value);
                SelectOffer(value);
            }
        }

        /// <summary>
        /// Becoming visible always resets the selection to LifeTime; becoming hidden clears the
        /// busy flag so a reopened window does not start busy.
        /// </summary>
        public bool IsVisible
        {
            get { return _isVisible; }

            set
            {
                _isVisible = value;
                // Every assignment of true reselects LifeTime, even if the model was already
                // visible, so any earlier user selection is discarded.
                if (_isVisible) SelectedOfferType = OfferType.LifeTime;
                if(!_isVisible) IsBusy = false;
                OnPropertyChanged(nameof(IsVisible));
                // OfferPricesViewType is fixed after construction; this notification only makes
                // bindings read it again whenever visibility is set.
                OnPropertyChanged(nameof(OfferPricesViewType));
            }
        }

        #region MegaSaleSplitTest

        public string MegaSaleImagePath
        {
            get
            {
                // These are the languages that have a bubble image. Any other resolved language
                // falls back to en, so an unsupported culture yields the mega_sale_bubble_en.png
                // path.
                var languages = new[] { "en", "es", "fr", "ja" };
                var currentLanguage = LanguageMapper.ResolveLanguage(CultureInfo.CurrentUICulture);
                if (!languages.Contains(currentLanguage))
                {
                    currentLanguage = "en";
                }

                return $"../../Images/mega_sale_bubble_{currentLanguage}.png";
            }
        }

        #endregion
      
        public bool IsBusy
        {
            get
            {
                // While this split test is enabled, the getter returns false, but the setter still
                // stores the value and raises the notification.
                if (SplitTests.Get<StayOpenThreePriceOfferV2SplitTest>().
                    AddedAndRolledWith(StayOpenThreePriceOfferV2SplitTest.Groups.Enabled))
                    return false;

                return _isBusy;
            }
            set
            {
                _isBusy = value;
                OnPropertyChanged(nameof(IsBusy));
            }
        }

        #region Offerwall
        /// <summary>
        /// This is a derived value. It has no setter of its own and is refreshed through the
        /// notification raised by the PackFeatures setter.
        /// </summary>
        public bool IsPackFeaturesVisible => PackFeatures != null && PackFeatures.Count > 0;
        #endregion

        public List<PackFeature> PackFeatures
        {
            get
            {
                return _packFeatures;
            }
            set
            {
                _packFeatures = value;
                OnPropertyChanged(nameof(PackFeatures));
                OnPropertyChanged(nameof(IsPackFeaturesVisible));
            }
        }


        #endregion Properties

        #region Methods

        /// <summary>
        /// IsBusy is set before the event is raised, so handlers and bindings already see the busy
        /// state when they run.
        /// </summary>
        private void PayPalCommandExecute()
        {
            IsBusy = true;
            OnPayPalButtonClicked?.Invoke(SelectedOffer);
        }

        private void PayWithCardFromPriceCommandExecute()
        {
            IsBusy = true;
            OnPayWithCardFromPriceLabelClicked?.Invoke(SelectedOffer);
        }
        private void PayWithCardCommandExecute()
        {
            IsBusy = true;
            OnPayWithCardButtonClicked?.Invoke(SelectedOffer);
        }

        private void AlreadyHaveKeyCommandExecute()
        {
            OnAlreadyHaveKeyButtonClicked?.Invoke();
        }

        private void SelectOffer(OfferType offerType)
        {
            // Because the constructor enforces distinct types, at most one offer can match. First
            // throws InvalidOperationException when none does.
            SelectedOffer = Offers.First(o => o.Type == offerType);
            OnPropertyChanged(nameof(SelectedOfferType));
            OnPropertyChanged(nameof(SelectedOffer));
        }

        /// <summary>
        /// A null pack returns false. Buy2GetThe3rdInHalfPrice is the only value that returns
        /// false. Every other value, listed or reaching default, returns true.
        /// </summary>
        private static bool IsNeedToShowSingleBuyButton(PackType? packType)
        {
            if (!packType.HasValue) return false;
            switch (packType)
            {
                case PackType.Custom:
                case PackType.Dummy:
                case PackType.TroubleshootBannerPack:
                case PackType.SmartTrialPack:
                case PackType.NoCloudPopUpUpgradeOfferPack:
                case PackType.ThreePreSale:
                case PackType.AudioToolbox:
                case PackType.UnlimitedExplore:
                case PackType.ToolboxForBackgroundPrice:
                    return true;

                case PackType.Buy2GetThe3rdInHalfPrice:
                    return false;

                default:
                    return true;
            }
        }

        /// <summary>
        /// LifeTime splits its text into a red part with a trailing space and a black part; the
        /// other listed types show no red part. For unlisted types only the main text changes and
        /// the red and black parts keep their previous values.
        /// </summary>
        private void UpdateDescriptionTexts(OfferType type)
        {
            switch (type)
            {
                case OfferType.LifeTime:
                    DescriptionLabelText = _formsTextProvider.DescriptionTextForUnlimitedOffer;
                    // The appended space separates the red part from the black part when the two
                    // are displayed together.
                    DescriptionLabelTextRedPart = _formsTextProvider.DescriptionTextForUnlimitedOfferRedPart + " ";
                    DescriptionLabelTextBlackPart = _formsTextProvider.DescriptionTextForUnlimitedOfferBlackPart;
                    break;
                // For Weekly, Monthly and Yearly, the black part is the same string as the main
                // text and the red part is empty.
                case OfferType.Weekly:
                    DescriptionLabelText = _formsTextProvider.DescriptionTextForWeekSubscriptionOffer;
                    DescriptionLabelTextRedPart = string.Empty;
                    DescriptionLabelTextBlackPart = _formsTextProvider.DescriptionTextForWeekSubscriptionOffer;
                    break;
                case OfferType.Monthly:
                    DescriptionLabelText = _formsTextProvider.DescriptionTextForMonthSubscriptionOffer;
                    DescriptionLabelTextRedPart = string.Empty;
                    DescriptionLabelTextBlackPart = _formsTextProvider.DescriptionTextForMonthSubscriptionOffer;
                    break;
                case OfferType.Yearly:
                    DescriptionLabelText = _formsTextProvider.DescriptionTextForOneYearOffer;
                    DescriptionLabelTextRedPart = string.Empty;
                    DescriptionLabelTextBlackPart = _formsTextProvider.DescriptionTextForOneYearOffer;
                    break;
                default:
                    DescriptionLabelText = _formsTextProvider.PurchaseBodyDescriptionText;
                    break;
            }

            // All three notifications are raised even in the default branch, where only the main
            // text changed.
            OnPropertyChanged(nameof(DescriptionLabelText));
            OnPropertyChanged(nameof(DescriptionLabelTextRedPart));
            OnPropertyChanged(nameof(DescriptionLabelTextBlackPart));
        }

        #endregion Methods
    }
}
