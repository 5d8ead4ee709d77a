/*
 * Backs a gift popup whose text provider is given at construction but may be replaced later
 * without any notification. Its continue command, recreated on each read, only raises
 * ContinuePressed.
 */
using System;
using System.Windows.Input;
using Common.Commands;
using Monetization.Services.TextProviders;

namespace Monetization.ViewModels
{
    public class UnlimitedDownloadsGiftPopupViewModel : ViewModelBase, IGiftViewModel
    {
        public  IGiftTextProvider TextProvider { get; set; }
        public event Action ContinuePressed;
        public UnlimitedDownloadsGiftPopupViewModel(IGiftTextProvider textProvider)
        {
            TextProvider = textProvider;
        }

        public ICommand ContinueCommand
        {
            get { return new DelegateCommand(() => ContinuePressed?.Invoke()); }

        }

    }
}
