/*
 * Backs the super-sale offer panel, showing the pack set and both prices from the injected model
 * with the currency sign from the currency provider in front. It picks a localized corner image
 * once, at construction, from the given culture. The pay commands set IsBusy and raise events that
 * carry the offer, while hiding the panel through IsVisible clears IsBusy. Button texts are read
 * from the pack forms text provider on each access.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using Common.Commands;
using Common.ViewModels;
using Monetization.Model;
using Monetization.Model.FVC;
using Monetization.Payments;
using Monetization.Services.TextProviders;
using Monetization.Services.TextProviders.PackForms;
using SplitTesting;
using SplitTesting.Tests;

namespace Monetization.ViewModels
{
    public class SuperSaleOfferViewModel : ViewModelBase,ISingleOfferViewModel
    {
        private readonly IOfferCurrencyProvider _offerCurrencyProvider;
        private readonly SuperSalePacksSetModel _superSalePackSetModel;
        /// <summary>
        /// Two-letter ISO language codes that have their own corner image; matching against the
        /// culture's code is case-sensitive.
        /// </summary>
        private readonly List<string> _cornerLanguages = new List<string>
        {
            "pt", "de", "es", "fr", "it", "ja", "ru"
        };
        private readonly CultureInfo _cultureInfo;
        private string _cornerImagePath;
        private bool _isVisible;
        private bool _isBusy;

        private readonly IPackFormsTextProvider _packFormsTextProvider;

        public PaymentButtonCountsVariants PaymentButtonCountsVariant { get; }
        public SuperSalePacksSet PacksSet => _superSalePackSetModel.SuperSalePacksSet;
        public string CornerImagePath
        {
            get { return _cornerImagePath; }
            set
            {
                _cornerImagePath = value;
                OnPropertyChanged();
            }
        }


        /// <summary>
        /// Maps the culture's two-letter language to an image path, with the code upper-cased as
        /// the file name suffix: for "de" the list matches and the result is
        /// "/Resources/ic_cornerDE.png", while an unlisted language such as "en" keeps
        /// "/Resources/ic_corner.png".
        /// </summary>
        private string LocalizedCornerImage()
        {
            var currentLanguage = _cultureInfo.TwoLetterISOLanguageName;

            var result = "/Resources/ic_corner.png";
            var hasLocalizedValue = _cornerLanguages.Contains(currentLanguage);

            if (hasLocalizedValue)
            {
                result = string.Format("/Resources/ic_corner{0}.png", currentLanguage.ToUpper());
            }

            return result;
        }

        public SuperSaleOfferViewModel(IOffer offer, IOfferCurrencyProvider offerCurrencyProvider,
            IPackFormsTextProvider packFormsTextProvider,
            SuperSalePacksSetModel superSalePackSetModel,
            CultureInfo cultureInfo)
        {
            Offer = offer;
            _offerCurrencyProvider = offerCurrencyProvider;
            _packFormsTextProvider = packFormsTextProvider;
            _superSalePackSetModel = superSalePackSetModel;
            _cultureInfo = cultureInfo;
            // Fixed here; unlike the discount and exit offer view models, this one never switches
            // to a single button.
            PaymentButtonCountsVariant = PaymentButtonCountsVariants.TwoButtons;

            // Computed once, so later culture changes do not update the image unless
            // CornerImagePath is set again.
            CornerImagePath = LocalizedCornerImage();
        }

        public bool IsVisible
        {
            get { return _isVisible; }
            set
            {
                _isVisible = value;
                if (!_isVisible)
                {
                    // Hiding clears busy so that a started payment does not leave the panel busy
                    // when it is shown again; the setter has no equality check, so every write
                    // notifies.
                    IsBusy = false;
                }
                OnPropertyChanged();
            }
        }

        public bool IsBusy
        {
            get { return _isBusy; }
            set
            {
                _isBusy = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Built on every read with no separator: a currency sign S and a model price P give the
        /// string "SP"; neither price raises a change notification.
        /// </summary>
        public string Price => $"{_offerCurrencyProvider.GetCurrency().ToCurrencySign()}{_superSalePackSetModel.Price}";
        public string DiscountPrice => $"{_offerCurrencyProvider.GetCurrency().ToCurrencySign()}{_superSalePackSetModel.DiscountPrice}";

        public ICommand PayPalCommand
        {
            get { return new DelegateCommand(PayPalCommandExecute); }
        }

        public ICommand PayWithCardCommand
        {
            get { return new DelegateCommand(PayWithCardCommandExecute); }
        }

        public ICommand AlreadyHaveKeyCommand
        {
            get { return new DelegateCommand(AlreadyHaveKeyCommandExecute); }
        }

        public event Action<IOffer> OnPayPalButtonClicked;
        public event Action<IOffer> OnPayWithCardButtonClicked;
        public event Action<IOffer> OnPayWithCardFromPriceLabelClicked;
        public event Action OnAlreadyHaveKeyButtonClicked;

        public IOffer Offer { get; }
        public string PayPalButtonText => _packFormsTextProvider.PayPalButtonText;
        public string PayWithCardButtonText => _packFormsTextProvider.PayWithCardButtonText;
        
        private void PayPalCommandExecute()
        {
            // Busy is set before subscribers run so the view reflects the pending payment; it is
            // cleared by hiding the panel or by an outside write.
            IsBusy = true;
            OnPayPalButtonClicked?.Invoke(Offer);
        }

        private void PayWithCardCommandExecute()
        {
            IsBusy = true;
            OnPayWithCardButtonClicked?.Invoke(Offer);
        }

        private void AlreadyHaveKeyCommandExecute()
        {
            OnAlreadyHaveKeyButtonClicked?.Invoke();
        }
    }
}
