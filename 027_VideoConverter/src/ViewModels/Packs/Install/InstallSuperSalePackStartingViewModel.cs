/*
 * Purchase form for the super sale pack set, built on the single-offer base in two-button mode. It
 * picks a corner image from the culture's two-letter language code. It shows regular and
 * discounted prices from the pack set model, each prefixed with the offer currency sign. It
 * returns the stored PayPal and card payments to the base. Analytics for each payment choice go
 * through its own reference to the collector that was passed to the base.
 */
using System.Collections.Generic;
using System.Globalization;
using GAnalytics;
using GAnalytics.Common;
using Common.ViewModels;
using VideoConverter.Models.Packs;

using Monetization;
using Common.Tools;
using Monetization.Model.FVC;
using Monetization.Payments;
using System;

namespace VideoConverter.ViewModels.Packs.Install
{
    public class InstallSuperSalePackStartingViewModel : InstallGoldPackStartingViewModelBase
    {
        /// <summary>
        /// Two-letter language codes that have a localized corner image. Contains compares them
        /// case-sensitively with TwoLetterISOLanguageName.
        /// </summary>
        private readonly List<string> CornerLanguages = new List<string>(){"pt", "de", "es", "fr", "it", "ja", "ru"};

        private readonly IWebPayment _unlimitedPayPalWebPayment;
        private readonly IWebPayment _unlimitedCardWebPayment;
        private readonly CultureInfo _cultureInfo;
        private readonly SuperSalePacksSetModel _superSalePacksSetModel;
        private readonly IOfferCurrencyProvider _offerCurrencyProvider;
        private readonly IAnalyticsCollector _analyticsCollector;
        
        private string _cornerImagePath;

        public InstallSuperSalePackStartingViewModel(
            SuperSalePacksSetModel superSalePacksSetModel,
            IOfferCurrencyProvider offerCurrencyProvider,
            IPackInstallViewModelsFactory viewModelFactory,
            Action<ViewModelBase> changeViewModel,
            AnalyticsCollectorBase analyticsCollector,
            IWebPayment unlimitedPayPalWebPayment,
            IWebPayment unlimitedCardWebPayment,
            CultureInfo cultureInfo) 
            : base(viewModelFactory, changeViewModel, analyticsCollector)
        {
            _superSalePacksSetModel = superSalePacksSetModel;
            _offerCurrencyProvider = offerCurrencyProvider;
            // This is the same collector object given to the base, kept here typed as
            // IAnalyticsCollector for the statistics hooks.
            _analyticsCollector = analyticsCollector;
            _unlimitedPayPalWebPayment = unlimitedPayPalWebPayment;
            _unlimitedCardWebPayment = unlimitedCardWebPayment;
            _cultureInfo = cultureInfo;
            IsTwoButtonPaymentMode = true;
            // The path is computed once here, and nothing else in this class recomputes it.
            CornerImagePath = LocalizedCornerImage();
        }

        /// <summary>
        /// The setter raises the notification on every assignment, even when the value is
        /// unchanged.
        /// </summary>
        public string CornerImagePath
        {
            get
            {
                return _cornerImagePath;
            }
            set
            {
                _cornerImagePath = value;
                OnPropertyChanged("CornerImagePath");
            }
        }

        private string LocalizedCornerImage()
        {
            var culture = _cultureInfo.TwoLetterISOLanguageName;
            string suffix = "";
            string result = "/Resources/ic_corner.png";
            // For example, "de" gives "/Resources/ic_cornerDE.png". "en", or any code not in the
            // list, falls back to "/Resources/ic_corner.png".
            if (CornerLanguages.Contains(culture))
            {
                suffix = culture.ToUpper();
                result = string.Format("/Resources/ic_corner{0}.png", suffix);
            }
            return result;
        }

        protected override IWebPayment GetPayPalPayment()
        {
            return _unlimitedPayPalWebPayment;
        }

        protected override IWebPayment GetFastSpringPayment()
        {
            return _unlimitedCardWebPayment;
        }

        protected override void SendActivateStatistics()
        {
            _analyticsCollector.Send(ApplicationEvents.VIDEO_SUPER_SALE_PACK_BUY_PACK_START);
        }

        protected override void SendActivateByCardStatistics()
        {
            _analyticsCollector.Send(ApplicationEvents.VIDEO_SUPER_SALE_PACK_BUY_PACK_START_BY_CARD);
        }
        
        public string Price
        {
            // Recomputed on each read, with no change notification. Sign and price are joined
            // without a space, so "$" and 19.99 give "$19.99", with the number formatted in the
            // current culture.
            get { return string.Format("{0}{1}", _offerCurrencyProvider.GetCurrency().ToCurrencySign(), _superSalePacksSetModel.Price); }
        }

        public string DiscountPrice
        {
            get { return string.Format("{0}{1}", _offerCurrencyProvider.GetCurrency().ToCurrencySign(), _superSalePacksSetModel.DiscountPrice); }
        }

        public SuperSalePacksSet PacksSet
        {
            get { return _superSalePacksSetModel.SuperSalePacksSet; }
        }
    }
}
