/*
 * Backs a tray offer popup with a waiting time and two commands that raise SpeedUp or OfferClosed
 * for subscribers. It raises property change notifications itself instead of inheriting a base
 * view model, and WaitingTime notifies on every write.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using Common.Annotations;
using Common.Commands;

namespace Monetization.ViewModels
{
    public class TrayOfferPopupViewModel : ITrayOfferPopupViewModel
    {
        private TimeSpan _waitingTime;

        public event Action OfferClosed;
        public event Action SpeedUp;

        public ICommand CloseCommand => new DelegateCommand(CloseCommandExecute);
        public ICommand SpeedUpCommand => new DelegateCommand(SpeedUpCommandExecute);

        public TimeSpan WaitingTime 
        { 
            get { return _waitingTime; }
            set
            {
                _waitingTime = value;
                OnPropertyChanged();
            }
        }

        public TrayOfferPopupViewModel()
        {
            // Starts from a fixed time of 0 hours, 25 minutes and 17 seconds until a caller sets
            // another value.
            WaitingTime = new TimeSpan(0,25,17);
        }

        private void SpeedUpCommandExecute()
        {
            SpeedUp?.Invoke();
        }

        private void CloseCommandExecute()
        {
            OfferClosed?.Invoke();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            // The caller's member name fills propertyName, so setters need not pass it.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
