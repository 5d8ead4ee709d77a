namespace VideoConverter.ViewModels.GoldPackActivationViewModels
{
  using System;
  using Common;
  using Common.Services;
  using Common.Tools;
  using Common.DravotoDialogs;
  using Common.Tools.Web;

  /// <summary>
  /// Base for the pack key screens of the two-price offers: the offer screen sets the price and the payment, which this
  /// screen opens; it checks the entered key through the pack's payment checker, stores an accepted key and reports it.
  /// </summary>
  public abstract class PaymentActivationViewModel : ActivationViewModelBase
  {
    protected IPackPaymentChecker _packPaymentChecker;
    protected readonly IUrlOpener _urlOpener;
    private readonly int _minimalDonateInDollars;
    private readonly IKeyActivationStatisticsSender _keyActivationStatisticsSender;
    private readonly ILicenseKeySetter _licenseKeySetter;
    private string _key;
    private KeyValidationResult _keyValidationResult = new KeyValidationResult();

    protected PaymentActivationViewModel(double price, IUrlOpener urlOpener, int minimalDonateInDollars,
      IPackPaymentChecker packPaymentChecker, IKeyActivationStatisticsSender keyActivationStatisticsSender,
      ILicenseKeySetter licenseKeySetter)
    {
      Price = price;
      _urlOpener = urlOpener;
      _minimalDonateInDollars = minimalDonateInDollars;
      _packPaymentChecker = packPaymentChecker;
      _keyActivationStatisticsSender = keyActivationStatisticsSender;
      _licenseKeySetter = licenseKeySetter;
    }

    public string Key
    {
      get { return _key; }
      set
      {
        if (_key == value) return;
        _key = value;
        _keyValidationResult = _packPaymentChecker.CheckKey(value);
        OnPropertyChanged("Key");
        OnPropertyChanged("IsKeyValid");
        OnPropertyChanged("IsKeyBlackListed");
      }
    }

    public bool IsKeyValid
    {
      get { return _keyValidationResult.CanAcceptKey; }
    }

    public bool IsKeyBlackListed
    {
      get { return _keyValidationResult.IsKeyBlackListed; }
    }

    public bool DonateAmountIsTooSmall
    {
      get { return Price < _minimalDonateInDollars; }
    }

    public override KeyValidationResult KeyValidationResult
    {
      get { return _keyValidationResult; }
    }

    public virtual string ThankYouText
    {
      get { return MiroVia.TbThanks; }
    }

    /// <summary>
    /// Opens the payment the offer screen chose; the key is entered on the next step.
    /// </summary>
    public override void Activate()
    {
      if (WebPayment != null)
      {
        _urlOpener.OpenUrl(new Uri(WebPayment.GenerateLink()));
      }
    }

    /// <summary>
    /// Only a key the checker accepts is stored and reported; completion is raised either way.
    /// </summary>
    public override void AcceptLicence()
    {
      if (IsKeyValid)
      {
        _licenseKeySetter.SetLicenseKey(Key);
        _keyActivationStatisticsSender.SendKeyActivation(Key);
        SendAnalytics();
        ShowSuccessDialog();
      }
      OnActivationCompleted(this, EventArgs.Empty);
    }

    protected virtual double GetFinalPrice()
    {
      return Price;
    }

    protected virtual void SendAnalytics()
    {
    }

    protected virtual void ShowSuccessDialog()
    {
      DravotoDialog.Show(MiroVia.MsgGoldPackActivatedTitle, MiroVia.MsgGoldPackActivatedText, DravotoDialogIcon.Info);
    }
  }
}
