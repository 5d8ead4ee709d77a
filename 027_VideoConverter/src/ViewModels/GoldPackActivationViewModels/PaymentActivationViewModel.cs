/*
 * Drives a pack purchase screen. It keeps the donation amount as text and checks it against a
 * minimum, validates a typed key, and either opens a payment link or installs the key. The
 * constructor subscribes to the price loader and starts loading. Whichever of PriceLoaded or
 * ErrorOccured comes first unsubscribes both handlers, so a loaded price can replace the default
 * only once. Subclasses supply key checking, installing and statistics through three abstract
 * hooks, which the Key setter and AcceptLicence call.
 */
namespace VideoConverter.ViewModels.GoldPackActivationViewModels
{
  using System.Globalization;
  using Common;
  using Common.Tools;
  using ConverterCommon.Tools;
  using Tools;

  public abstract class PaymentActivationViewModel : ActivationViewModelBase
  {
    private string _price;
    private string _key;
    private bool _isKeyValid;
    private bool _donateAmountIsTooSmall;

    private readonly IPackPriceLoader _priceLoader;
    private readonly IWebPayment _webPayment;
    private readonly IProcessStarter _processStarter;
    private readonly int _minimalDonateInDollars;
    private bool _isKeyBlackListed;
    private KeyValidationResult _keyValidationResult;

    #region Constructors

    protected PaymentActivationViewModel(IPackPriceLoader priceLoader,
                                         IWebPayment webPayment,
                                         IProcessStarter processStarter,
                                         int minimalDonateInDollars)
    {
      // The Price setter runs before the minimum is stored, so this first check compares 9 with 0
      // and leaves DonateAmountIsTooSmall false.
      Price = "9";

      _priceLoader = priceLoader;
      _webPayment = webPayment;
      _processStarter = processStarter;
      _minimalDonateInDollars = minimalDonateInDollars;

      // Handlers are attached before LoadPriceAsync is called, so an outcome raised during that
      // call is still handled.
      _priceLoader.PriceLoaded += PriceLoaded;
      _priceLoader.ErrorOccured += ErrorOccuredWhenPriceLoading;

      _priceLoader.LoadPriceAsync();
    }

    protected PaymentActivationViewModel(IPackPriceLoader priceLoader,
                                         IWebPayment webPayment,
                                         int minimalDonateInDollars)
      : this(priceLoader, webPayment, new DefaultProcessStarter(), minimalDonateInDollars)
    {
    }
    #endregion

    #region Properties

    /// <summary>
    /// Holds the donation amount as typed. Any text that int.Parse rejects, such as "9.5" or an
    /// empty string, marks the amount too small. With a minimum of 5, "4" gives true and "5" gives
    /// false.
    /// </summary>
    public string Price
    {
      get { return _price; }
      set
      {
        if (_price == value) return;
        _price = value;
        try
        {
          DonateAmountIsTooSmall = IsDonateAmountTooSmall(int.Parse(_price));
        }
        catch
        {
          DonateAmountIsTooSmall = true;
        }
        OnPropertyChanged("Price");
      }
    }

    public bool IsKeyBlackListed
    {
      get { return _isKeyBlackListed; }
      set
      {
        if (_isKeyBlackListed == value) return;
        _isKeyBlackListed = value;
        OnPropertyChanged("IsKeyBlackListed");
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

    public string Key
    {
      get { return _key; }
      set
      {
        if (_key == value) return;
        _key = value;
        // The result is stored before the flags change, so handlers of IsKeyValid,
        // IsKeyBlackListed and the later Key notification all read the new KeyValidationResult.
        _keyValidationResult = IsKeyPassValidation(Key);
        IsKeyValid = _keyValidationResult.IsKeyValid;
        IsKeyBlackListed = _keyValidationResult.IsKeyBlackListed;
        // Statistics are sent each time Key changes to a different value that validates.
        if (IsKeyValid)
        {
          SendKeyValidStatistics();
        }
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

    public override KeyValidationResult KeyValidationResult
    {
      get { return _keyValidationResult; }
    }
    #endregion

    public override void AcceptLicence()
    {
      // Installs only a valid key, but raises ActivationCompleted in every case so the screen can
      // close.
      if (IsKeyValid) InstallKey();
      OnActivationCompleted(this, new System.EventArgs());
    }

    public override void Activate()
    {
      try
      {
        // Any failure while building the link or starting the process shows the payment error
        // dialog instead of propagating.
        _processStarter.StartProcess(_webPayment.GenerateLink(GetFinalPrice()));
      }
      catch (System.Exception)
      {
        DravotoDialog.Show(QuavaLia.AboutTitleWarning, MiroVia.MsgPaymentError, DravotoDialogIcon.Error);
      }
    }

    /// <summary>
    /// Parses Price, treats unparsable text as 0 and clamps negatives to 0, then adds 0.99. So "9"
    /// gives 9.99, and "-3" or "abc" gives 0.99.
    /// </summary>
    protected double GetFinalPrice()
    {
      double price;
      double.TryParse(Price, out price);
      if (price < 0) price = 0;
      return price + 0.99;
    }

    protected abstract void InstallKey();
    protected abstract KeyValidationResult IsKeyPassValidation(string key);
    protected abstract void SendKeyValidStatistics();

    private bool IsDonateAmountTooSmall(int donateAmount)
    {
      return donateAmount < _minimalDonateInDollars;
    }

    #region Privates

    private void ErrorOccuredWhenPriceLoading(object sender, System.EventArgs eventArgs)
    {
      UnsubscribeFromPriceLoader();
    }

    private void PriceLoaded(object sender, PriceLoadedEventArgs e)
    {
      Price = e.Price.ToString(CultureInfo.InvariantCulture);
      UnsubscribeFromPriceLoader();
    }

    private void UnsubscribeFromPriceLoader()
    {
      _priceLoader.PriceLoaded -= PriceLoaded;
      _priceLoader.ErrorOccured -= ErrorOccuredWhenPriceLoading;
    }
    #endregion
  }
}
