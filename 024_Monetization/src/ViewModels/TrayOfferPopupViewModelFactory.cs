/*
 * Creates a fresh tray offer popup view model on every call, with no shared state.
 */
namespace Monetization.ViewModels
{
    public class TrayOfferPopupViewModelFactory : ITrayOfferPopupViewModelFactory
    {
        public ITrayOfferPopupViewModel CreateInstance()
        {
            return new TrayOfferPopupViewModel();
        }
    }
}
