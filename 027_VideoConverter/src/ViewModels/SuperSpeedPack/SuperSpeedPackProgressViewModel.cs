using System;
using System.Windows.Input;
using VideoConverter.Commands;

namespace VideoConverter.ViewModels.SuperSpeedPack
{
    /// <summary>
    /// The Super Speed pack's offer on the conversion window: the conversion's estimated time left and progress,
    /// and the pack's install.
    /// </summary>
    public class SuperSpeedPackProgressViewModel : ViewModelBase
    {
        private readonly Action _installPack;
        private DelegateCommand _installPackCommand;
        private DelegateCommand _windowActivatedCommand;
        private DelegateCommand _windowDeactivatedCommand;

        public SuperSpeedPackProgressViewModel(Action installPack)
        {
            _installPack = installPack;
        }

        public TimeSpan Estimation { get; private set; }

        /// <summary>
        /// The conversion's progress, 0 to 1.
        /// </summary>
        public double Progress { get; private set; }

        public bool IsWindowActive { get; private set; }

        public ICommand InstallPackCommand
        {
            get { return _installPackCommand ?? (_installPackCommand = new DelegateCommand(() => _installPack?.Invoke())); }
        }

        public ICommand WindowActivatedCommand
        {
            get { return _windowActivatedCommand ?? (_windowActivatedCommand = new DelegateCommand(() => SetWindowActive(true))); }
        }

        public ICommand WindowDeactivatedCommand
        {
            get { return _windowDeactivatedCommand ?? (_windowDeactivatedCommand = new DelegateCommand(() => SetWindowActive(false))); }
        }

        public void SetProgressEstimation(TimeSpan estimation, double progress)
        {
            Estimation = estimation;
            Progress = progress;
            OnPropertyChanged("Estimation");
            OnPropertyChanged("Progress");
        }

        public void HandleConversionStarted()
        {
            SetProgressEstimation(TimeSpan.Zero, 0);
        }

        public void HandleWindowShown()
        {
            SetWindowActive(true);
        }

        private void SetWindowActive(bool isActive)
        {
            IsWindowActive = isActive;
            OnPropertyChanged("IsWindowActive");
        }
    }
}
