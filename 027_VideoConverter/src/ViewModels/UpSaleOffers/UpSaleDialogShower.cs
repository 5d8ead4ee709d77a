/*
 * Shows an up-sale view model inside a modal OK window and closes that window when the view model
 * reports an accept click. Show subscribes to the accept event, and the handler closes the window
 * and unsubscribes again.
 */
using System.Windows;
using Common.DravotoDialogs;
using Common.Services;
using VideoConverter.Views.UpSaleOffer;

namespace VideoConverter.ViewModels.UpSaleOffers
{
    public class UpSaleDialogShower : INotifyDialogShower
    {
        private readonly UpSaleDialogViewModel _upSaleDialogViewModel;
        private OkWindow _okWindow;

        public UpSaleDialogShower(UpSaleDialogViewModel upSaleDialogViewModel)
        {
            _upSaleDialogViewModel = upSaleDialogViewModel;
        }

        public void Show()
        {
            _okWindow = new OkWindow
            {
                DataContext = _upSaleDialogViewModel
            };
            // The subscription is made before the dialog is shown, so an accept click is always
            // heard.
            _upSaleDialogViewModel.OnAcceptButtonClicked += OnViewModelOnOnAcceptButtonClicked;
            DialogShowHelper.ShowWindowAsDialog(_okWindow);
        }

        private void OnViewModelOnOnAcceptButtonClicked()
        {
            // Closes the window created by the most recent Show, then unsubscribes so a later Show
            // does not attach the handler twice.
            _okWindow.Close();
            _upSaleDialogViewModel.OnAcceptButtonClicked -= OnViewModelOnOnAcceptButtonClicked;
        }
    }
}
