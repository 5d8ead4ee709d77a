/*
 * Holds the current step of a pack install dialog and raises a property change whenever it is
 * replaced. The factory constructor gives the factory a callback that assigns Current, so the
 * steps it creates move the dialog on themselves. Activation completion on the factory's shared
 * activation view model is raised again here, with this object as the sender.
 */
using System;
using System.Runtime.CompilerServices;
using VideoConverter.ViewModels.GoldPackActivationViewModels;

namespace VideoConverter.ViewModels.Packs.Install
{
    public class InstallPackMainViewModel : ViewModelBase
    {
        /// <summary>
        /// For a wizard that sets Current itself (LegacyPackWizard).
        /// </summary>
        public InstallPackMainViewModel()
        {
        }

        public InstallPackMainViewModel(Func<Action<ViewModelBase>, IPackInstallViewModelsFactory> createInstallViewModelsFactory)
        {
            var viewModelsFactory = createInstallViewModelsFactory(next => { Current = next; });
            viewModelsFactory.ActivationViewModel.ActivationCompleted += OnActivationCompleted;
            Current = viewModelsFactory.CreateStartingViewModel();
        }

        private ViewModelBase _current;

        public ViewModelBase Current
        {
            get { return _current; }
            set
            {
                _current = value;
                OnPropertyChanged("Current");
            }
        }

        public event EventHandler ActivationCompleted;

        private void OnActivationCompleted(object sender, EventArgs args)
        {
            // Copied to a local so that a handler removed between the null check and the call
            // cannot cause a null reference.
            var handler = ActivationCompleted;

            if (handler != null)
            {
                handler(this, args);
            }
        }
    }
}
