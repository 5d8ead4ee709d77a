namespace VideoConverter.ViewModels.GoldPackActivationViewModels
{
  using System;
  using Common.Tools;
  using ConverterCommon.Tools;

  public abstract class ActivationViewModelBase : ViewModelBase, IPackActivation
  {
    private double _price;

    public event EventHandler ActivationCompleted;

    /// <summary>
    /// The price of the offer the user chose; the two-price offer screens set it.
    /// </summary>
    public double Price
    {
      get { return _price; }
      set
      {
        _price = value;
        OnPropertyChanged("Price");
      }
    }

    /// <summary>
    /// The payment of the offer the user chose; the offer screens set it before Activate.
    /// </summary>
    public IWebPayment WebPayment { get; set; }

    public abstract void Activate();
    public abstract void AcceptLicence();

    /// <summary>
    /// The sender is passed through unchanged, and nothing is raised when there are no subscribers.
    /// </summary>
    protected void OnActivationCompleted(object sender, EventArgs e)
    {
      if (ActivationCompleted != null) ActivationCompleted(sender, e);
    }

    public abstract KeyValidationResult KeyValidationResult { get; }
  }
}
