/*
 * View models for a PayPal activation screen where the user enters a donation amount and then a
 * license key. The abstract base keeps a price string and a key, and recalculates the too-small
 * and key-valid flags each time either one changes. Its constructor starts an asynchronous price
 * load, and the first result or error ends the subscription. Activate opens a payment link for the
 * final price. AcceptLicence installs the key through the subclass hook only when the key is
 * valid, and then raises completion whether or not it installed one. The two subclasses differ in
 * which option key and license checker they use.
 */
using System;
using ConverterCommon.Models;
using ConverterCommon.Statistics;
using ConverterCommon.Tools;
using VideoConverter.Tools;
using Common;
using Common.Statistics;
using Common.Tools;

namespace VideoConverter.ViewModels.GoldPackActivationViewModels
{
    public abstract class PayPalActivationViewModel : ActivationViewModelBase
    {
        private readonly IPackPriceLoader _priceLoader;
        private readonly IPayPalPayment _payPalPayment;
        private readonly IProcessStarter _processStarter;
        /// <summary>
        /// Lowest accepted amount, in whole dollars; a Price below it sets DonateAmountIsTooSmall.
        /// </summary>
        private readonly int _minimalDonateInDollars;

        private string _price;
        private string _key;
        private bool _isKeyValid;
        private bool _donateAmountIsTooSmall;

        protected abstract void InstallKey();
        protected abstract bool IsKeyPassValidation(string key);

        protected PayPalActivationViewModel(IPackPriceLoader priceLoader, IPayPalPayment payPalPayment,
                                            IProcessStarter processStarter, int minimalDonateInDollars)
        {
            // This is assigned before the fields below, so the too-small check here runs against a
            // minimum of 0.
            Price = "9";
            _priceLoader = priceLoader;
            _payPalPayment = payPalPayment;
            _processStarter = processStarter;
            _minimalDonateInDollars = minimalDonateInDollars;

            // The handlers are attached before LoadPriceAsync is called, so a result raised during
            // that call is not missed.
            _priceLoader.PriceLoaded += PriceLoaded;
            _priceLoader.ErrorOccured += ErrorOccuredWhenPriceLoading;
            _priceLoader.LoadPriceAsync();
        }

        protected PayPalActivationViewModel(IPackPriceLoader priceLoader, 
                                            IPayPalPayment payPalPayment, int minimalDonateInDollars)
            : this(priceLoader, payPalPayment, new DefaultProcessStarter(), minimalDonateInDollars)
        {}

        public string Price
        {
            get { return _price; }
            set
            {
                if(_price == value) return;
                _price = value;

                try
                {
                    // int.Parse throws on text such as "12.5", empty text or null, and the catch
                    // then marks the amount too small. For example, "4" with a minimum of 5 gives
                    // true.
                    DonateAmountIsTooSmall = IsDonateAmountTooSmall(int.Parse(_price));
                }
                catch
                {
                    DonateAmountIsTooSmall = true;
                }
                
                OnPropertyChanged("Price");
            }
        }

        public bool DonateAmountIsTooSmall
        {
            get { return _donateAmountIsTooSmall; }
            set
            {
                if(_donateAmountIsTooSmall == value) return;
                _donateAmountIsTooSmall = value;
                OnPropertyChanged("DonateAmountIsTooSmall");
            }
        }

        public string Key
        {
            get { return _key; }
            set
            {
                if(_key == value) return;
                _key = value;
                // The subclass validator runs on every change, so IsKeyValid is notified before
                // Key.
                IsKeyValid = IsKeyPassValidation(Key);
                OnPropertyChanged("Key");
            }
        }

        public bool IsKeyValid
        {
            get { return _isKeyValid; }
            private set
            {
                if(_isKeyValid == value) return;
                _isKeyValid = value;
                OnPropertyChanged("IsKeyValid");
            }
        }

        public override void AcceptLicence()
        {
            if(IsKeyValid)
            {
                InstallKey();
            }

            // Completion is raised even when the key was invalid and nothing was installed.
            OnActivationCompleted(this, new EventArgs());
        }

        public override void Activate()
        {
            try
            {
                // Any exception from building the link or starting the process shows the warning
                // dialog instead of propagating.
                _processStarter.StartProcess(_payPalPayment.GenerateLink(GetFinalPrice()));
            }
            catch(Exception)
            {
                DravotoDialog.Show(QuavaLia.AboutTitleWarning, MiroVia.MsgPaymentError, DravotoDialogIcon.Warning);
            }
        }

        protected double GetFinalPrice()
        {
            double donateAmount;
            // If parsing fails, donateAmount stays 0. This parse accepts decimals, unlike the
            // int.Parse check in Price.
            double.TryParse(Price, out donateAmount);

            if(donateAmount < 0) donateAmount = 0;

            // For example, "9" gives 9.99, while "abc" or "-3" gives 0.99.
            return donateAmount + 0.99;
        }

        private bool IsDonateAmountTooSmall(int donateAmount)
        {
            return donateAmount < _minimalDonateInDollars;
        }

        private void ErrorOccuredWhenPriceLoading(object sender, EventArgs eventArgs)
        {
            UnsubscribeFromPriceLoader();
        }

        private void PriceLoaded(object sender, PriceLoadedEventArgs e)
        {
            // The price is formatted with the invariant culture, and assigning it reruns the
            // too-small check against the real minimum.
            Price = e.Price.ToString(System.Globalization.CultureInfo.InvariantCulture);
            UnsubscribeFromPriceLoader();
        }

        private void UnsubscribeFromPriceLoader()
        {
            // Unsubscribing makes the price load one-shot, so later events from the loader no
            // longer change Price.
            _priceLoader.PriceLoaded -= PriceLoaded;
            _priceLoader.ErrorOccured -= ErrorOccuredWhenPriceLoading;
        }
    }

    public class PayPalActivationViewModelGoldPack : PayPalActivationViewModel
    {
        public PayPalActivationViewModelGoldPack(IPackPriceLoader priceLoader, IPayPalPayment payPalPayment,
                                                 int minimalDonateInDollars)
            : base(priceLoader, payPalPayment, minimalDonateInDollars)
        {}

        protected override void InstallKey()
        {
            // The key is stored and persisted, and the checker is refreshed before the statistics
            // message and the confirmation dialog.
            Options.Instance.LicenseKey = Key;
            Options.Instance.WriteToRegistry();
            Options.Instance.GoldPackLicenseChecker.UpdateLicense();

            new FvcStatisticsCollectorBuilder()
                .WithStatisticsSender(StatisticsSenders.Instance.GoldPack)
                .SetGoldPackActivationThroughDonate(Key, GetFinalPrice())
                .GetCollector()
                .SendMessage();

            DravotoDialog.Show(MiroVia.MsgGoldPackActivatedTitle, MiroVia.MsgGoldPackActivatedText, DravotoDialogIcon.Info);
        }

        protected override bool IsKeyPassValidation(string key)
        {
            // Key validation is handed entirely to the gold pack license checker.
            return Options.Instance.GoldPackLicenseChecker.CheckKey(key);
        }
    }

    public class PayPalActivationViewModelSubtitlesPack : PayPalActivationViewModel
    {
        public PayPalActivationViewModelSubtitlesPack(IPackPriceLoader priceLoader, IPayPalPayment payPalPayment,
                                                      int minimalDonateInDollars)
            : base(priceLoader, payPalPayment, minimalDonateInDollars)
        {}

        protected override void InstallKey()
        {
            // The key is stored in the subtitles pack option and checked by the subtitles pack
            // checker, but the rest follows the gold pack steps.
            Options.Instance.SubtitlesPackLicenseKey = Key;
            Options.Instance.WriteToRegistry();

            Options.Instance.SubtitlesPackLicenseChecker.UpdateLicense();

            // This reports through the GoldPack statistics sender and the gold pack donation
            // record, as the gold pack variant does.
            new FvcStatisticsCollectorBuilder()
                .WithStatisticsSender(StatisticsSenders.Instance.GoldPack)
                .SetGoldPackActivationThroughDonate(Key, GetFinalPrice())
                .GetCollector()
                .SendMessage();

            DravotoDialog.Show(MiroVia.MsgSubtitlesPackActivatedTitle, MiroVia.MsgSubtitlesPackActivatedText, DravotoDialogIcon.Info);
        }

        protected override bool IsKeyPassValidation(string key)
        {
            // Key validation is handed entirely to the subtitles pack license checker.
            return Options.Instance.SubtitlesPackLicenseChecker.CheckKey(key);
        }
    }
}
