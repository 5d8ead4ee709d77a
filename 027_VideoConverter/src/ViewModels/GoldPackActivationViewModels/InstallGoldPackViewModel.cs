/*
 * Drives the gold pack dialog: choosing a price, opening a payment link, and entering and
 * activating a license key. The constructor seeds the price with "9" and starts a
 * GoldPackDefaultPriceLoader. If the loader's result arrives, it replaces that price, and either
 * outcome drops the loader. Typing a key revalidates it through LicenseChecker. CloseCommand saves
 * and activates only a valid key before asking the view to close.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.Windows.Input;
using Common;
using Common.Commands;
using Common.Statistics;
using ConverterCommon.Models;
using ConverterCommon.Statistics;
using ConverterCommon.Tools;
using VideoConverter.Tools;

namespace VideoConverter.ViewModels.GoldPackActivationViewModels
{
    public class InstallGoldPackViewModel : ViewModelBase
    {
        /// <summary>
        /// Passed as the button identifier to PayPalPaymentLinkGenerator, together with the final
        /// price and the UI culture name.
        /// </summary>
        private const string VideoConverterPayPalButton = "YOUR_PAYPAL_BUTTON_ID";
        private static readonly Uri DefaultPriceUri = new Uri("http://www.vendor.example/files/fvc_gold/default_goldpack_price");

        private string _customPrice;
        private bool _isPaymentSent;
        private string _key;
        private bool _isKeyValid;
        private bool _donateAmountIsTooSmall;
        private GoldPackDefaultPriceLoader _defaultPriceLoader;
        private ICommand _buyCommand;
        private ICommand _closeCommand;
        private ICommand _getKeyCommand;
        private ICommand _insertKeyCommand;

        public InstallGoldPackViewModel()
        {
            // Set before the loader starts, so the field holds a price even if the download fails
            // or never completes.
            CustomPrice = "9";
            _defaultPriceLoader = new GoldPackDefaultPriceLoader();
            _defaultPriceLoader.Completed += DefaultPriceLoaderOnCompleted;
            _defaultPriceLoader.ErrorOccured += DefaultPriceLoaderOnErrorOccured;
            // The loader raises its events on a worker thread, so the Completed handler assigns
            // CustomPrice from that thread.
            _defaultPriceLoader.StartAsync(DefaultPriceUri);
        }

        public string CustomPrice
        {
            get { return _customPrice; }
            set
            {
                if (_customPrice == value) return;
                _customPrice = value;
                try
                {
                    // Whole numbers below 2 count as too small, and text that int.Parse rejects,
                    // such as "", null or "2.5", also sets the flag. Example: "1" sets it true and
                    // "2" sets it false.
                    DonateAmountIsTooSmall = int.Parse(_customPrice) < 2;
                }
                catch
                {
                    DonateAmountIsTooSmall = true;
                }
                OnPropertyChanged("CustomPrice");
            }
        }

        public bool DonateAmountIsTooSmall
        {
            get { return _donateAmountIsTooSmall; }
            set
            {
                if (_donateAmountIsTooSmall == value) return;
                _donateAmountIsTooSmall = value;
                OnPropertyChanged("DonateAmountIsTooSmall");
            }
        }

        public bool IsPaymentSent
        {
            get { return _isPaymentSent; }
            private set
            {
                if (_isPaymentSent == value) return;
                _isPaymentSent = value;
                OnPropertyChanged("IsPaymentSent");
            }
        }

        public string Key
        {
            get { return _key; }
            set
            {
                if (_key == value) return;
                _key = value;
                // Validity is recomputed before the Key change is announced, so listeners to Key
                // already see the matching IsKeyValid.
                UpdateIsKeyValid();
                OnPropertyChanged("Key");
            }
        }

        public bool IsKeyValid
        {
            get { return _isKeyValid; }
            private set
            {
                if (_isKeyValid == value) return;
                _isKeyValid = value;
                OnPropertyChanged("IsKeyValid");
            }
        }

        public ICommand BuyCommand
        {
            // Each command is created on its first read and reused afterwards.
            get { return _buyCommand ?? (_buyCommand = new DelegateCommand(BuyCommandExecute)); }
        }
        public ICommand CloseCommand
        {
            get { return _closeCommand ?? (_closeCommand = new DelegateCommand(CloseCommandExecute)); }
        }
        public ICommand GetKeyCommand
        {
            get { return _getKeyCommand ?? (_getKeyCommand = new DelegateCommand(GetKeyCommandExecute)); }
        }
        public ICommand InsertKeyCommand
        {
            get { return _insertKeyCommand ?? (_insertKeyCommand = new DelegateCommand(InsertKeyCommandExecute)); }
        }

        /// <summary>
        /// The empty default delegate lets CloseRequest be invoked without a null check.
        /// </summary>
        public event EventHandler CloseRequest = delegate { };

        private void CloseCommandExecute()
        {
            // Only a key that LicenseChecker accepted is stored, written to the registry, reported
            // in two statistics messages and confirmed with a dialog. The view is asked to close
            // in both branches.
            if (IsKeyValid)
            {
                Options.Instance.LicenseKey = Key;
                Options.Instance.WriteToRegistry();
                LicenseChecker.UpdateLicense();
                // The activation message carries the key and the final price, which adds 0.99 to
                // the entered amount.
                new FvcStatisticsCollectorBuilder()
                    .WithStatisticsSender(StatisticsSenders.Instance.GoldPack)
                    .SetGoldPackActivationThroughDonate(key: Key, price: GetFinalPrice())
                    .GetCollector()
                    .SendMessage();
                new StatisticsCollectorBuilder()
                    .WithStatisticsSender(StatisticsSenders.Instance.Advertising)
                    .SetAdvertisingFields(
                        productName: "GoldPack",
                        openCounter: Options.Instance.GoldPackAlreadyShownTimes)
                    .GetCollector()
                    .SendMessage();
                DravotoDialog.Show(MiroVia.MsgGoldPackActivatedTitle, MiroVia.MsgGoldPackActivatedText,
                    DravotoDialogIcon.Successful);
            }
            CloseRequest(this, new EventArgs());
        }

        private void BuyCommandExecute()
        {
            var goldPackLink = PayPalPaymentLinkGenerator.Generate(VideoConverterPayPalButton, GetFinalPrice(), Options.Instance.CultureInfo.Name);
            try
            {
                Process.Start(goldPackLink);
                // Set only after Process.Start returns; if it throws, a warning dialog is shown
                // and the flag keeps its value.
                IsPaymentSent = true;
            }
            catch (Exception)
            {
                DravotoDialog.Show(QuavaLia.AboutTitleWarning, MiroVia.MsgPaymentError,
                    DravotoDialogIcon.Warning);
            }
        }
        /// <summary>
        /// GetKey and InsertKey only flip IsPaymentSent, to false and true respectively.
        /// </summary>
        private void GetKeyCommandExecute()
        {
            IsPaymentSent = false;
        }
        private void InsertKeyCommandExecute()
        {
            IsPaymentSent = true;
        }
        private void UpdateIsKeyValid()
        {
            IsKeyValid = LicenseChecker.CheckKey(Key);
        }

        /// <summary>
        /// Parses with double.TryParse in the current culture, turns negatives into zero and adds
        /// 0.99. Examples: "9" gives 9.99 and "-3" gives 0.99. Unparsable text leaves 0, so it also
        /// gives 0.99.
        /// </summary>
        private double GetFinalPrice()
        {
            double parsedPrice;
            double.TryParse(CustomPrice, out parsedPrice);
            if(parsedPrice < 0.0)
            {
                parsedPrice = 0.0;
            }
            return parsedPrice + 0.99;
        }

        private void DefaultPriceLoaderOnErrorOccured(object sender, EventArgs eventArgs)
        {
            UnsubscribeFromPriceLoader();
        }
        private void DefaultPriceLoaderOnCompleted(object sender, EventArgs eventArgs)
        {
            // The downloaded integer is formatted with the invariant culture, so it goes through
            // the same int.Parse check as typed text.
            CustomPrice = _defaultPriceLoader.Result.ToString(CultureInfo.InvariantCulture);
            UnsubscribeFromPriceLoader();
        }

        /// <summary>
        /// Called after either outcome. It detaches both handlers and clears the field, so each
        /// view model uses its loader once.
        /// </summary>
        private void UnsubscribeFromPriceLoader()
        {
            _defaultPriceLoader.Completed -= DefaultPriceLoaderOnCompleted;
            _defaultPriceLoader.ErrorOccured -= DefaultPriceLoaderOnErrorOccured;
            _defaultPriceLoader = null;
        }
    }
}
