using System;
using System.Windows.Input;
using VideoConverter.Commands;

namespace VideoConverter.ViewModels
{
    /// <summary>
    /// Base of the settings dialogs of a format: Convert starts the job with the chosen settings, Cancel closes without it.
    /// </summary>
    public abstract class ConvertPropertiesViewModel : ViewModelBase, IDisposable
    {
        private ICommand _convertCommand;
        private ICommand _cancelCommand;

        public ICommand ConvertCommand => _convertCommand ?? (_convertCommand = new DelegateCommand(StartProcess));

        public ICommand CancelCommand => _cancelCommand ?? (_cancelCommand = new DelegateCommand(Cancel));

        public virtual string WindowTitle => string.Empty;

        public abstract void ShowProperties();

        protected abstract void StartProcess();

        protected virtual void Cancel()
        {
        }

        public virtual void Dispose()
        {
        }
    }
}
