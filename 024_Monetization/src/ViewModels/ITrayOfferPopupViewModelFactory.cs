/*
 * Factory that returns a tray offer popup view model from CreateInstance.
 */
namespace Monetization.ViewModels
{
    public interface ITrayOfferPopupViewModelFactory
    {
        ITrayOfferPopupViewModel CreateInstance();
    }
}
